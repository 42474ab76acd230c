// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics.Playfield
{
    public class TileAnimationInfo
    {
        public float Delay;
        public int FrameCount;
        public string Name;
        public Point Size;
        public int TileIndex;
    }
}
