/*
 * Serializes the common GameObject2d fields that the AddTileObject, AnimatedGameObject,
 * BasicAnimatedGameObject and Trigger writers build on. After the ParisObject base fields it
 * stores the child list, Id, InstanceRenderPriority, Name, Position and StartActive under Instance
 * scope, and ClassRenderPriority under Class scope. Children and both render priorities are nested
 * objects routed through BinaryContentManager.Singleton. Every subclass writer calls this Read and
 * Write first, so a change to this layout moves the position of every derived field.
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
  public class GameObject2dReadWriter : ParisObjectReadWriter
    {     
      public override string LinkedClass()
      {
          return "Paris.Engine.GameObject2d";
      }

      public override int VERSION
      {
          get
          {
              return 1970442466;
          }
      }

      public override void Read(BinaryReader reader, ref object obj)
      {
          if (obj == null)
          {
              // A new GameObject2d is made only for a null argument; subclass writers pass their
              // own instance in, so it is not replaced here.
              obj = new Paris.Engine.GameObject2d();
          }

          base.Read(reader, ref obj);

            Paris.Engine.GameObject2d casted_obj = (Paris.Engine.GameObject2d)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // The child count comes first; each child is then read through the content manager
              // and appended, so an existing Children list keeps its items.
              int count = reader.ReadInt32();
              for (int i = 0; i < count; i++)
              {
                Paris.Engine.GameObject2d child = (Paris.Engine.GameObject2d)BinaryContentManager.Singleton.Read(reader);

casted_obj.Children.Add(child);
              }
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // The Id is stored as its Guid string; new Guid throws a FormatException if the
              // string is empty or malformed.
              casted_obj.Id = new System.Guid( reader.ReadString());
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              casted_obj.InstanceRenderPriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              casted_obj.Name = reader.ReadString();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              float x_ = reader.ReadSingle();

float y_ = reader.ReadSingle();

float z_ = reader.ReadSingle();
// Position is three Singles in X, Y, Z order; (100, 50, 0) is stored as 100, 50, 0.
casted_obj.Position = (new Microsoft.Xna.Framework.Vector3(x_, y_, z_));
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              casted_obj.StartActive = reader.ReadBoolean();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // ClassRenderPriority is the only Class-scoped field and the last one, so under
              // Class scope it directly follows the ParisObject base fields.
              casted_obj.ClassRenderPriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
            }
            }
      public override void Write(BinaryWriter writer, object obj, bool writeType)
      {
          
            base.Write(writer, obj, writeType);

            Paris.Engine.GameObject2d casted_obj = (Paris.Engine.GameObject2d)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // The count is written before the children so Read knows how many nested objects to
              // pull from the stream.
              writer.Write(casted_obj.Children.Count);

for(int i = 0; i < casted_obj.Children.Count; i++)
{
	BinaryContentManager.Singleton.Save(writer, casted_obj.Children[i], null);
}
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // Guid.ToString uses the hyphenated format, which the Guid string constructor in
              // Read parses back.
              writer.Write(casted_obj.Id.ToString());
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              BinaryContentManager.Singleton.Save(writer, casted_obj.InstanceRenderPriority, null);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // Null names are saved as empty strings because BinaryWriter rejects null.
              writer.Write(((casted_obj.Name == null ) ? "" : casted_obj.Name));
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              writer.Write(casted_obj.Position.X);

writer.Write(casted_obj.Position.Y);

writer.Write(casted_obj.Position.Z);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              writer.Write(casted_obj.StartActive);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // Under All scope this is the final value written for a GameObject2d, after
              // StartActive.
              BinaryContentManager.Singleton.Save(writer, casted_obj.ClassRenderPriority, null);
            }
            }
        public override List<string> GetDependencies (object obj)
        {
          Paris.Engine.GameObject2d casted_obj = (Paris.Engine.GameObject2d)obj;
          
          // This writer's name is appended to the list from ParisObjectReadWriter.
          List<string> deps = base.GetDependencies(obj);
          
          deps.Add(typeof(GameObject2dReadWriter).AssemblyQualifiedName);

                return deps; 
        }

    }
}
