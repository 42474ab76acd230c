// Stand-in for the game's engine, which is not part of this code.
// The game's fonts by index. With no font art, every font measures text with a fixed cell.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Data;

namespace Paris.Engine.Graphics.Font
{
    public class FontList
    {
        /// <summary>Size of one character cell in pixels.</summary>
        public static readonly Vector2 CellSize = new Vector2(8f, 8f);

        private static FontList _current;
        private static bool _loadTried;

        public List<FontListItem> Items = new List<FontListItem>();

        /// <summary>The engine's font list, loaded from EngineSettings.GameFontList when that names one.</summary>
        public static FontList Current
        {
            get
            {
                if (_current == null && !_loadTried && EngineSettings.Singleton != null && ContextManager.Singleton != null)
                {
                    _loadTried = true;
                    string path = EngineSettings.Singleton.GameFontList;
                    if (!string.IsNullOrEmpty(path))
                    {
                        _current = ContextManager.Singleton.LoadContent<FontList>(path);
                    }
                }
                return _current;
            }
            set { _current = value; }
        }

        public static int GetFontIndex(string name)
        {
            FontList list = Current;
            if (list == null || string.IsNullOrEmpty(name))
            {
                return 0;
            }
            for (int i = 0; i < list.Items.Count; i++)
            {
                string path = list.Items[i].Path ?? "";
                if (Path.GetFileNameWithoutExtension(path.Replace('\\', '/')) == name)
                {
                    return i;
                }
            }
            return 0;
        }

        public static GameFont GetFont(int index)
        {
            return new GameFont();
        }

        /// <summary>Size of a text: widest line times the cell width, number of lines times the cell height.</summary>
        public static Vector2 Measure(int font, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return Vector2.Zero;
            }
            string[] lines = text.Split('\n');
            int widest = 0;
            foreach (string line in lines)
            {
                widest = Math.Max(widest, line.TrimEnd('\r').Length);
            }
            return new Vector2(widest * CellSize.X, lines.Length * CellSize.Y);
        }
    }
}
