/*
 * Serializes an AnimationID as whatever BaseAnimationCollectionIDReadWriter writes, followed by
 * its ID string. The ID is reached through the CollectionID type and is written and read with no
 * SerializingScope check.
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
  public class AnimationIDReadWriter : BaseAnimationCollectionIDReadWriter
    {     
      public override string LinkedClass()
      {
          return "Paris.Engine.Graphics.Animations.AnimationID";
      }

      public override int VERSION
      {
          get
          {
              return -1345427714;
          }
      }

      public override void Read(BinaryReader reader, ref object obj)
      {
          if (obj == null)
          {
              obj = new Paris.Engine.Graphics.Animations.AnimationID();
          }

          base.Read(reader, ref obj);

            // The ID is set through a CollectionID cast, so the property used is the one declared
            // on CollectionID.
            Paris.Engine.Graphics.Animations.AnimationID casted_obj = (Paris.Engine.Graphics.Animations.AnimationID)obj;
          {
            ((CollectionID)casted_obj).ID = reader.ReadString();
          }
            }
      public override void Write(BinaryWriter writer, object obj, bool writeType)
      {
          
            base.Write(writer, obj, writeType);

            Paris.Engine.Graphics.Animations.AnimationID casted_obj = (Paris.Engine.Graphics.Animations.AnimationID)obj;
          {
            // A null ID is written as an empty string, so reading it back yields "" rather than
            // null.
            writer.Write(((((CollectionID)casted_obj).ID == null ) ? "" : ((CollectionID)casted_obj).ID));
          }
            }
        public override List<string> GetDependencies (object obj)
        {
          Paris.Engine.Graphics.Animations.AnimationID casted_obj = (Paris.Engine.Graphics.Animations.AnimationID)obj;
          
          // This writer's name is appended after the base writer's dependencies.
          List<string> deps = base.GetDependencies(obj);
          
          deps.Add(typeof(AnimationIDReadWriter).AssemblyQualifiedName);

                return deps; 
        }

    }
}
