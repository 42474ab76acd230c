// Stand-in for the game's engine, which is not part of this code.
// A tileset: its picture, tile size, each tile's collision and the animated tiles.
using System;
using System.Collections.Generic;

namespace Paris.Engine.Graphics.Playfield
{
    public class TilesetInfo
    {
        public int[] Collisions = new int[0];
        public int ImageHeight;
        public string ImagePath;
        public int ImageWidth;
        public List<TileAnimationInfo> TileAnimations = new List<TileAnimationInfo>();
        public int TileSize;
    }
}
