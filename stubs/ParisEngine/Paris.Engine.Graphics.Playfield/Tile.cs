// Stand-in for the game's engine, which is not part of this code.
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Physic;

namespace Paris.Engine.Graphics.Playfield
{
    /// <summary>One cell of a tile layer: the tile drawn there and the collision it gives.</summary>
    public class Tile
    {
        private int _tileID;
        private PlayfieldFlag? _mask;

        /// <summary>The tile's id; on the collision layer it also says the collision (see TileIds).</summary>
        public int TileID
        {
            get { return _tileID; }
            set
            {
                _tileID = value;
                _mask = null;
            }
        }

        /// <summary>The collision the tile gives: set, or else the one of its id.</summary>
        public PlayfieldFlag Mask
        {
            get { return _mask ?? MaskOf(_tileID); }
            set { _mask = value; }
        }

        public static PlayfieldFlag MaskOf(int tileID)
        {
            switch ((TileIds)tileID)
            {
                case TileIds.Solid:
                    return PlayfieldFlag.Solid;
                case TileIds.Platform:
                case (TileIds)9: // The game's ladder tops (Ladder) and floor covers (BabaYagaBoss): one-way floors.
                    return PlayfieldFlag.Platform;
                default:
                    return PlayfieldFlag.None;
            }
        }
        /// <summary>How the tile is drawn flipped.</summary>
        public SpriteEffects Effect { get; set; }

        public Tile()
        {
        }

        public Tile(int tileID)
        {
            TileID = tileID;
        }

        public bool CollidableWithTile(PlayfieldFlag kinds)
        {
            return (Mask & kinds) != 0;
        }

        public Tile Clone()
        {
            return new Tile(TileID) { _mask = _mask, Effect = Effect };
        }
    }
}
