// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>A cast member showing a picture, which can scroll (wrapping around when IsWrapped).</summary>
    public class TextureCutsceneCast : CutsceneCast
    {
        public bool IsWrapped;
        public string TexturePath;

        /// <summary>How far the picture has scrolled.</summary>
        public Vector2 ScrollOffset;

        public override void Reset()
        {
            base.Reset();
            ScrollOffset = Vector2.Zero;
        }
    }
}
