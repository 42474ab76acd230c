// Stand-in for the game's engine, which is not part of this code.
// A layer of tiles: a grid of Width x Height cells of TileScale pixels, cut from a tileset.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics.Playfield
{
    public class TileLayer : Layer
    {
        /// <summary>Rows of tiles (TileMap[row][column]); a cell without a tile is null.</summary>
        public Tile[][] TileMap;
        public int Width;
        public int Height;
        public int TileScale = 16;
        public TilesetInfo Tileset;
        public List<ReloadableTexture> TilesetTextures = new List<ReloadableTexture>();
        public Color ColorTint = Color.White;
        public bool AutoGenerateCollisions;
        public float Priority;

        /// <summary>Size of the layer in tiles.</summary>
        public Vector2 Size
        {
            get { return new Vector2(Width, Height); }
        }

        public float GetLayerPriority()
        {
            return Priority;
        }

        /// <summary>The layer's extent in pixels.</summary>
        public Rectangle GetLayerRect()
        {
            return new Rectangle(0, 0, Width * TileScale, Height * TileScale);
        }

        /// <summary>Where a tile is cut from in the tileset picture.</summary>
        public Rectangle GetTileRect(int tileID)
        {
            int size = Tileset != null && Tileset.TileSize > 0 ? Tileset.TileSize : TileScale;
            int columns = Tileset != null && Tileset.ImageWidth >= size ? Tileset.ImageWidth / size : 1;
            return new Rectangle(tileID % columns * size, tileID / columns * size, size, size);
        }

        /// <summary>Tile cell (column, row) of a position in pixels; clamped to the layer when asked.</summary>
        public Vector2 ConvertCoordToTile(Vector2 coord, Vector2 offset = default(Vector2), bool clamp = true)
        {
            Vector2 tile = new Vector2((float)Math.Floor((coord.X - offset.X) / TileScale), (float)Math.Floor((coord.Y - offset.Y) / TileScale));
            if (clamp)
            {
                tile = Vector2.Clamp(tile, Vector2.Zero, new Vector2(Math.Max(0, Width - 1), Math.Max(0, Height - 1)));
            }
            return tile;
        }

        /// <summary>Position in pixels of the centre of a tile cell (the Looper and the Wizard take half a tile off it).</summary>
        public Vector2 ConvertTileToCoord(Vector2 tile, Vector2 offset = default(Vector2), bool clamp = true)
        {
            if (clamp)
            {
                tile = Vector2.Clamp(tile, Vector2.Zero, new Vector2(Math.Max(0, Width - 1), Math.Max(0, Height - 1)));
            }
            return tile * TileScale + new Vector2(TileScale / 2f) + offset;
        }

        /// <summary>
        /// The rows of tiles under a zone in pixels. With createIfNull the layer's own tiles are
        /// given (missing ones are made first); without, copies of them (an empty tile where none is).
        /// </summary>
        public Tile[][] GetTiles(Rectangle zone, bool createIfNull)
        {
            if (TileMap == null || TileScale <= 0)
            {
                return new Tile[0][];
            }
            int x0 = Math.Max(0, (int)Math.Floor(zone.Left / (double)TileScale));
            int x1 = Math.Min(Width - 1, (int)Math.Floor((zone.Right - 1) / (double)TileScale));
            int y0 = Math.Max(0, (int)Math.Floor(zone.Top / (double)TileScale));
            int y1 = Math.Min(Height - 1, (int)Math.Floor((zone.Bottom - 1) / (double)TileScale));
            Tile[][] rows = new Tile[Math.Max(0, y1 - y0 + 1)][];
            for (int y = y0; y <= y1; y++)
            {
                Tile[] row = new Tile[Math.Max(0, x1 - x0 + 1)];
                for (int x = x0; x <= x1; x++)
                {
                    if (TileMap[y] == null)
                    {
                        TileMap[y] = new Tile[Width];
                    }
                    Tile tile = TileMap[y][x];
                    if (createIfNull)
                    {
                        if (tile == null)
                        {
                            tile = TileMap[y][x] = new Tile();
                        }
                        row[x - x0] = tile;
                    }
                    else
                    {
                        row[x - x0] = tile != null ? tile.Clone() : new Tile();
                    }
                }
                rows[y - y0] = row;
            }
            return rows;
        }

        /// <summary>Gives every tile under a zone (pixels) the tile id.</summary>
        public void SetTilesId(Rectangle zone, int tileID)
        {
            foreach (Tile[] row in GetTiles(zone, true))
            {
                foreach (Tile tile in row)
                {
                    tile.TileID = tileID;
                }
            }
        }
    }
}
