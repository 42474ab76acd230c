/*
 * Serializes an AnimatedTrigger as the full Trigger layout followed by one Class-scoped string,
 * AnimationSet. When ParisObject.SerializingScope is Instance the string is neither written nor
 * read, so the stream ends with the Trigger fields; with All or Class it is the last value. Read
 * and Write must share the scope for the layout to line up.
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
  public class AnimatedTriggerReadWriter : TriggerReadWriter
    {     
      public override string LinkedClass()
      {
          return "Paris.Engine.Gameplay.AnimatedTrigger";
      }

      public override int VERSION
      {
          get
          {
              return -1667046548;
          }
      }

      public override void Read(BinaryReader reader, ref object obj)
      {
          if (obj == null)
          {
              // Only a null argument gets a new AnimatedTrigger; the base Trigger and GameObject2d
              // reads then fill that same object.
              obj = new Paris.Engine.Gameplay.AnimatedTrigger();
          }

          base.Read(reader, ref obj);

            Paris.Engine.Gameplay.AnimatedTrigger casted_obj = (Paris.Engine.Gameplay.AnimatedTrigger)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              casted_obj.AnimationSet = reader.ReadString();
            }
            }
      public override void Write(BinaryWriter writer, object obj, bool writeType)
      {
          
            base.Write(writer, obj, writeType);

            Paris.Engine.Gameplay.AnimatedTrigger casted_obj = (Paris.Engine.Gameplay.AnimatedTrigger)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // Null is stored as an empty string because BinaryWriter rejects null strings.
              writer.Write(((casted_obj.AnimationSet == null ) ? "" : casted_obj.AnimationSet));
            }
            }
        public override List<string> GetDependencies (object obj)
        {
          Paris.Engine.Gameplay.AnimatedTrigger casted_obj = (Paris.Engine.Gameplay.AnimatedTrigger)obj;
          
          // The list from TriggerReadWriter comes first, then this writer's name.
          List<string> deps = base.GetDependencies(obj);
          
          deps.Add(typeof(AnimatedTriggerReadWriter).AssemblyQualifiedName);

                return deps; 
        }

    }
}
