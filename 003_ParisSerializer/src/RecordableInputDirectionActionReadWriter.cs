/*
 * Serializes a RecordableInputDirectionAction with exactly the InputDirectionAction layout,
 * because it adds no fields of its own. Read only creates the instance when given null and then
 * passes it to the base Read, and Write delegates entirely to the base. The class still has its
 * own LinkedClass name and VERSION value, and its dependency list adds this writer's name.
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
  public class RecordableInputDirectionActionReadWriter : InputDirectionActionReadWriter
    {     
      public override string LinkedClass()
      {
          return "Paris.System.Input.RecordableInputDirectionAction";
      }

      public override int VERSION
      {
          get
          {
              return -2120941543;
          }
      }

      public override void Read(BinaryReader reader, ref object obj)
      {
          if (obj == null)
          {
              // Creating the derived type before base.Read means the object passed down is already
              // a RecordableInputDirectionAction.
              obj = new Paris.System.Input.RecordableInputDirectionAction();
          }

          base.Read(reader, ref obj);

            Paris.System.Input.RecordableInputDirectionAction casted_obj = (Paris.System.Input.RecordableInputDirectionAction)obj;
            }
      public override void Write(BinaryWriter writer, object obj, bool writeType)
      {
          
            base.Write(writer, obj, writeType);

            Paris.System.Input.RecordableInputDirectionAction casted_obj = (Paris.System.Input.RecordableInputDirectionAction)obj;
            }
        public override List<string> GetDependencies (object obj)
        {
          Paris.System.Input.RecordableInputDirectionAction casted_obj = (Paris.System.Input.RecordableInputDirectionAction)obj;
          
          // The base dependencies come first, followed by this writer's name.
          List<string> deps = base.GetDependencies(obj);
          
          deps.Add(typeof(RecordableInputDirectionActionReadWriter).AssemblyQualifiedName);

                return deps; 
        }

    }
}
