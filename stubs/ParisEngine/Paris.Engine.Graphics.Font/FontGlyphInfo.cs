// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics.Font
{
    public class FontGlyphInfo
    {
        public int OffsetY;
        public Rectangle OutlineZone;
        public Rectangle ShaderZone;
        public Rectangle Zone;
    }
}
