/*
 * Serializes a Trigger as the GameObject2d layout plus an instance zone, a list of target handles
 * and a class zone. InstanceZone and Targets are stored under All or Instance scope, and ClassZone
 * under All or Class. Targets are stored only as Guid strings, and Read rebuilds each one as a new
 * GameObjectHandle. AnimatedTriggerReadWriter extends this layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
  public class TriggerReadWriter : GameObject2dReadWriter
    {     
      public override string LinkedClass()
      {
          return "Paris.Engine.Gameplay.Trigger";
      }

      public override int VERSION
      {
          get
          {
              return -1912504206;
          }
      }

      public override void Read(BinaryReader reader, ref object obj)
      {
          if (obj == null)
          {
              // Only a null argument gets a new Trigger; a subclass writer passes its own instance
              // down.
              obj = new Paris.Engine.Gameplay.Trigger();
          }

          base.Read(reader, ref obj);

            Paris.Engine.Gameplay.Trigger casted_obj = (Paris.Engine.Gameplay.Trigger)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // Both zones use four Int32 values in X, Y, Width, Height order.
              int x_ = reader.ReadInt32();

int y_ = reader.ReadInt32();

int width_ = reader.ReadInt32();

int height_ = reader.ReadInt32();
casted_obj.InstanceZone = (new Microsoft.Xna.Framework.Rectangle(x_, y_, width_, height_));
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // The target count comes first, then one Guid string per target; new Guid throws a
              // FormatException on an empty or malformed entry.
              int count = reader.ReadInt32();
              for (int i = 0; i < count; i++)
              {
                GameObjectHandle target = new GameObjectHandle();
// Each target is a handle built from the parsed Guid and appended to the existing Targets list.
target= (new GameObjectHandle( new System.Guid( reader.ReadString())));

casted_obj.Targets.Add(target);
              }
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              int x_ = reader.ReadInt32();

int y_ = reader.ReadInt32();

int width_ = reader.ReadInt32();

int height_ = reader.ReadInt32();
casted_obj.ClassZone = (new Microsoft.Xna.Framework.Rectangle(x_, y_, width_, height_));
            }
            }
      public override void Write(BinaryWriter writer, object obj, bool writeType)
      {
          
            base.Write(writer, obj, writeType);

            Paris.Engine.Gameplay.Trigger casted_obj = (Paris.Engine.Gameplay.Trigger)obj;
            // Write keeps InstanceZone and Targets in one block, while Read uses two blocks with
            // the same condition, so the byte order is identical.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              writer.Write(casted_obj.InstanceZone.X);

writer.Write(casted_obj.InstanceZone.Y);

writer.Write(casted_obj.InstanceZone.Width);

writer.Write(casted_obj.InstanceZone.Height);
writer.Write(casted_obj.Targets.Count);

for(int i = 0; i < casted_obj.Targets.Count; i++)
{
	// Only each handle's Id is written, as the Guid string that Read parses back.
	writer.Write(casted_obj.Targets[i].Id.ToString());
}
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // With Instance scope the stream stops after the targets; with Class scope it goes
              // straight from the base fields to these 16 bytes.
              writer.Write(casted_obj.ClassZone.X);

writer.Write(casted_obj.ClassZone.Y);

writer.Write(casted_obj.ClassZone.Width);

writer.Write(casted_obj.ClassZone.Height);
            }
            }
        public override List<string> GetDependencies (object obj)
        {
          Paris.Engine.Gameplay.Trigger casted_obj = (Paris.Engine.Gameplay.Trigger)obj;
          
          // This writer's name is appended after the GameObject2d dependencies.
          List<string> deps = base.GetDependencies(obj);
          
          deps.Add(typeof(TriggerReadWriter).AssemblyQualifiedName);

                return deps; 
        }

    }
}
