// Stand-in for the game's engine, which is not part of this code.
// The ground of a scene: its layers, the collision tile layer and the objects' layer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Physic;

namespace Paris.Engine.Graphics.Playfield
{
    public class Playfield
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>The groups of layers a flash can colour.</summary>
        public enum FlashLayers
        {
            Background,
            Background0,
            Terrain,
            Foreground,
            Overlay,
            CameraInternalPlayfield,
        }

        /// <summary>A colour flash running over some layers.</summary>
        public class Flash
        {
            public FlashLayers Layers;
            public Color StartColor;
            public Color EndColor;
            public float StartAlpha;
            public float EndAlpha;
            public float Duration;
            public float Time;

            public Color CurrentColor
            {
                get
                {
                    float t = Duration > 0f ? MathHelper.Clamp(Time / Duration, 0f, 1f) : 1f;
                    return Color.Lerp(StartColor, EndColor, t) * MathHelper.Lerp(StartAlpha, EndAlpha, t);
                }
            }
        }

        public List<Layer> LayerList { get; set; } = new List<Layer>();
        private TileLayer _collisionLayer;
        private GameObjectLayer _goLayer;

        /// <summary>The collision tiles: when not set, the tile layer named "Collision".</summary>
        public TileLayer CollisionLayer
        {
            get { return _collisionLayer ?? LayerList.OfType<TileLayer>().FirstOrDefault(l => l.Name == "Collision"); }
            set { _collisionLayer = value; }
        }

        /// <summary>The objects' layer: when not set, the first object layer.</summary>
        public GameObjectLayer GOLayer
        {
            get { return _goLayer ?? LayerList.OfType<GameObjectLayer>().FirstOrDefault(); }
            set { _goLayer = value; }
        }
        public List<Flash> Flashes { get; } = new List<Flash>();

        /// <summary>The area objects move in, in pixels.</summary>
        public Rectangle Bounds
        {
            get
            {
                if (GOLayer != null && GOLayer.OverrideCollisionBounds.HasValue)
                    return GOLayer.OverrideCollisionBounds.Value;
                if (GOLayer != null && !GOLayer.CollisionLayerBounds.IsEmpty)
                    return GOLayer.CollisionLayerBounds;
                if (CollisionLayer != null)
                    return CollisionLayer.GetLayerRect();
                return Rectangle.Empty;
            }
        }

        /// <summary>Reads the playfield stored at path; a scene without one gets an empty playfield.</summary>
        public static Playfield Load(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string file = Path.Combine(ContextManager.ContentFolder, path.Replace('\\', '/'));
                if (File.Exists(file + ".pbn"))
                    return ContextManager.ReadContent<Playfield>(file);
                Log.Warn("No playfield '{0}': the scene gets an empty one", path);
            }
            return new Playfield();
        }

        public void StartFlash(FlashLayers layers, Color startColor, Color endColor, float startAlpha, float endAlpha, float duration)
        {
            Flashes.RemoveAll(f => f.Layers == layers);
            Flashes.Add(new Flash { Layers = layers, StartColor = startColor, EndColor = endColor, StartAlpha = startAlpha, EndAlpha = endAlpha, Duration = duration });
        }

        public void Tick(float deltaTime)
        {
            foreach (Flash flash in Flashes)
                flash.Time += deltaTime;
            Flashes.RemoveAll(f => f.Time >= f.Duration);
            foreach (Layer layer in LayerList)
                layer.Tick(deltaTime);
        }

        public void Render()
        {
            foreach (Layer layer in LayerList)
            {
                if (!layer.Hidden)
                    layer.Render();
            }
        }

        /// <summary>The collision kinds of the collision layer's tiles under a rectangle (pixels).</summary>
        public PlayfieldFlag GetMask(Rectangle rect)
        {
            TileLayer layer = CollisionLayer;
            if (layer == null || layer.TileMap == null || layer.TileScale <= 0)
                return PlayfieldFlag.None;
            int scale = layer.TileScale;
            int x0 = Math.Max(0, FloorDiv(rect.Left, scale));
            int x1 = Math.Min(layer.Width - 1, FloorDiv(rect.Right - 1, scale));
            int y0 = Math.Max(0, FloorDiv(rect.Top, scale));
            int y1 = Math.Min(layer.Height - 1, FloorDiv(rect.Bottom - 1, scale));
            PlayfieldFlag mask = PlayfieldFlag.None;
            for (int y = y0; y <= y1; y++)
            {
                Tile[] row = layer.TileMap[y];
                if (row == null)
                    continue;
                for (int x = x0; x <= x1 && x < row.Length; x++)
                {
                    if (row[x] != null)
                        mask |= row[x].Mask;
                }
            }
            return mask;
        }

        /// <summary>Yields the rectangles (pixels) of the collision tiles under rect whose kind is in filter.</summary>
        public IEnumerable<Rectangle> GetTileRects(Rectangle rect, PlayfieldFlag filter)
        {
            TileLayer layer = CollisionLayer;
            if (layer == null || layer.TileMap == null || layer.TileScale <= 0)
                yield break;
            int scale = layer.TileScale;
            int x0 = Math.Max(0, FloorDiv(rect.Left, scale));
            int x1 = Math.Min(layer.Width - 1, FloorDiv(rect.Right - 1, scale));
            int y0 = Math.Max(0, FloorDiv(rect.Top, scale));
            int y1 = Math.Min(layer.Height - 1, FloorDiv(rect.Bottom - 1, scale));
            for (int y = y0; y <= y1; y++)
            {
                Tile[] row = layer.TileMap[y];
                if (row == null)
                    continue;
                for (int x = x0; x <= x1 && x < row.Length; x++)
                {
                    if (row[x] != null && (row[x].Mask & filter) != 0)
                        yield return new Rectangle(x * scale, y * scale, scale, scale);
                }
            }
        }

        public PlayfieldFlag GetTileMask(int column, int row)
        {
            TileLayer layer = CollisionLayer;
            if (layer == null || layer.TileMap == null || row < 0 || row >= layer.Height || column < 0 || column >= layer.Width)
                return PlayfieldFlag.None;
            Tile tile = layer.TileMap[row] != null && column < layer.TileMap[row].Length ? layer.TileMap[row][column] : null;
            return tile != null ? tile.Mask : PlayfieldFlag.None;
        }

        /// <summary>Puts tiles of one kind over a zone (pixels) of the collision layer.</summary>
        public void SetTiles(Rectangle zone, TileIds tileType)
        {
            if (CollisionLayer != null)
                CollisionLayer.SetTilesId(zone, (int)tileType);
        }

        private static int FloorDiv(int a, int b)
        {
            return (int)Math.Floor(a / (double)b);
        }
    }
}
