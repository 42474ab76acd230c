// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.Engine.Menu.Control;

namespace Paris.Engine.Menu
{
    /// <summary>A folder or file of the debug level select.</summary>
    public class LevelSelectionItem : SelectionItem
    {
        public LevelSelectionItem(string name, bool isDirectory)
        {
            Name = name;
            IsDirectory = isDirectory;
        }

        public string Name { get; private set; }

        public bool IsDirectory { get; private set; }

        /// <summary>The font of the debug level select's rows.</summary>
        internal int DebugLevelSelectFont { get; set; }

        public override void Render(Vector2 pos, bool selected, bool centered, float renderPriority)
        {
            Renderer.Singleton.DrawTextAligned(DebugLevelSelectFont, pos + Position2D, ToString(), selected ? Color.Yellow : Color.White, Color.Black, Renderer.Alignment.Left, 1f, renderPriority);
        }

        public override string ToString()
        {
            return IsDirectory ? Name + "/" : Name;
        }
    }
}
