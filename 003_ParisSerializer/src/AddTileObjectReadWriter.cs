/*
 * Reads and writes an AddTileObject as a binary stream by extending the GameObject2d
 * reader-writer: the base fields go first, then TileType and Zone, both only when
 * ParisObject.SerializingScope is All or Instance. Read and Write must run under the same scope,
 * because the stream has no markers and a skipped field would shift every later value.
 * GetDependencies extends the base list with this writer's type and the TileIds enum.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using Paris.System;
using Paris.Engine.Graphics.Animations;
using System.IO;
using Paris.Engine.Graphics;
using Paris.Engine.Effects;
using Paris.Engine.GameObject;
using Paris.Engine.Physic;
using Paris.Engine.Gameplay;
using Paris.Engine.Data;
using Paris.Engine.System;



namespace ParisSerializer
{
  public class AddTileObjectReadWriter : GameObject2dReadWriter
    {     
      public override string LinkedClass()
      {
          return "Paris.Engine.GameObject.AddTileObject";
      }

      public override int VERSION
      {
          get
          {
              return 1254111466;
          }
      }

      public override void Read(BinaryReader reader, ref object obj)
      {
          // A caller may pass an existing object to fill; only a null one gets a fresh
          // AddTileObject, which the base Read then populates through the same reference.
          if (obj == null)
          {
              obj = new Paris.Engine.GameObject.AddTileObject();
          }

          base.Read(reader, ref obj);

            Paris.Engine.GameObject.AddTileObject casted_obj = (Paris.Engine.GameObject.AddTileObject)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // The enum travels as its Int32 value, matching the (int) cast in Write.
              casted_obj.TileType = (TileIds)reader.ReadInt32();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // Zone takes four Int32 values in X, Y, Width, Height order; a zone at (10, 20)
              // sized 32 by 16 is stored as 10, 20, 32, 16.
              int x_ = reader.ReadInt32();

int y_ = reader.ReadInt32();

int width_ = reader.ReadInt32();

int height_ = reader.ReadInt32();
casted_obj.Zone = (new Microsoft.Xna.Framework.Rectangle(x_, y_, width_, height_));
            }
            }
      public override void Write(BinaryWriter writer, object obj, bool writeType)
      {
          
            base.Write(writer, obj, writeType);

            Paris.Engine.GameObject.AddTileObject casted_obj = (Paris.Engine.GameObject.AddTileObject)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              writer.Write((int)(casted_obj.TileType));
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              writer.Write(casted_obj.Zone.X);

writer.Write(casted_obj.Zone.Y);

writer.Write(casted_obj.Zone.Width);

writer.Write(casted_obj.Zone.Height);
            }
            }
        public override List<string> GetDependencies (object obj)
        {
          Paris.Engine.GameObject.AddTileObject casted_obj = (Paris.Engine.GameObject.AddTileObject)obj;
          
          // The base writer's entries come first, then this writer's name and the enum type.
          List<string> deps = base.GetDependencies(obj);
          
          deps.Add(typeof(AddTileObjectReadWriter).AssemblyQualifiedName);

deps.Add(typeof(TileIds).AssemblyQualifiedName);

                return deps; 
        }

    }
}
