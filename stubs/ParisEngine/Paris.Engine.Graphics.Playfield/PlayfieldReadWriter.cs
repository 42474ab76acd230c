// Stand-in for the game's engine, which is not part of this code.
// The engine's own ReadWriter for playfields (the serializer has none): the layers in order, each
// with its kind, then which layers are the collision layer and the objects' layer.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics.Playfield
{
    public class PlayfieldReadWriter : BinaryReadWriter
    {
        private const byte PLAIN_LAYER = 0;
        private const byte TILE_LAYER = 1;
        private const byte OBJECT_LAYER = 2;

        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.Playfield.Playfield";
        }

        public override int VERSION
        {
            get { return 1; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Playfield();
            base.Read(reader, ref obj);
            Playfield playfield = (Playfield)obj;
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                byte kind = reader.ReadByte();
                Layer layer = kind == TILE_LAYER ? new TileLayer() : kind == OBJECT_LAYER ? new GameObjectLayer() : new Layer();
                layer.Name = reader.ReadString();
                layer.Hidden = reader.ReadBoolean();
                if (layer is TileLayer tiles)
                {
                    tiles.Width = reader.ReadInt32();
                    tiles.Height = reader.ReadInt32();
                    tiles.TileScale = reader.ReadInt32();
                    tiles.AutoGenerateCollisions = reader.ReadBoolean();
                    tiles.Priority = reader.ReadSingle();
                    tiles.TileMap = new Tile[tiles.Height][];
                    for (int y = 0; y < tiles.Height; y++)
                    {
                        tiles.TileMap[y] = new Tile[tiles.Width];
                        for (int x = 0; x < tiles.Width; x++)
                        {
                            int id = reader.ReadInt32();
                            tiles.TileMap[y][x] = id < 0 ? null : new Tile(id);
                        }
                    }
                    tiles.Tileset = (TilesetInfo)BinaryContentManager.Singleton.Read(reader);
                }
                else if (layer is GameObjectLayer objects)
                {
                    objects.CollisionLayerBounds = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
                }
                playfield.LayerList.Add(layer);
            }
            int collisionIndex = reader.ReadInt32();
            int objectsIndex = reader.ReadInt32();
            playfield.CollisionLayer = collisionIndex >= 0 ? (TileLayer)playfield.LayerList[collisionIndex] : null;
            playfield.GOLayer = objectsIndex >= 0 ? (GameObjectLayer)playfield.LayerList[objectsIndex] : null;
            // An objects' layer given no bounds has the collision layer's extent.
            if (playfield.GOLayer != null && playfield.GOLayer.CollisionLayerBounds.IsEmpty && playfield.CollisionLayer != null)
                playfield.GOLayer.CollisionLayerBounds = playfield.CollisionLayer.GetLayerRect();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType = true)
        {
            base.Write(writer, obj, writeType);
            Playfield playfield = (Playfield)obj;
            writer.Write(playfield.LayerList.Count);
            foreach (Layer layer in playfield.LayerList)
            {
                writer.Write(layer is TileLayer ? TILE_LAYER : layer is GameObjectLayer ? OBJECT_LAYER : PLAIN_LAYER);
                writer.Write(layer.Name ?? "");
                writer.Write(layer.Hidden);
                if (layer is TileLayer tiles)
                {
                    writer.Write(tiles.Width);
                    writer.Write(tiles.Height);
                    writer.Write(tiles.TileScale);
                    writer.Write(tiles.AutoGenerateCollisions);
                    writer.Write(tiles.Priority);
                    for (int y = 0; y < tiles.Height; y++)
                    {
                        for (int x = 0; x < tiles.Width; x++)
                        {
                            Tile tile = tiles.TileMap != null && tiles.TileMap[y] != null ? tiles.TileMap[y][x] : null;
                            writer.Write(tile != null ? tile.TileID : -1);
                        }
                    }
                    BinaryContentManager.Singleton.Save(writer, tiles.Tileset, null);
                }
                else if (layer is GameObjectLayer objects)
                {
                    Rectangle r = objects.CollisionLayerBounds;
                    writer.Write(r.X);
                    writer.Write(r.Y);
                    writer.Write(r.Width);
                    writer.Write(r.Height);
                }
            }
            writer.Write(playfield.LayerList.IndexOf(playfield.CollisionLayer));
            writer.Write(playfield.LayerList.IndexOf(playfield.GOLayer));
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(PlayfieldReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
