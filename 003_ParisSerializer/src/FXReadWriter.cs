/*
 * Serializes an FX effect by extending the AnimatedGameObject layout with seven Class-scoped
 * fields. The stream holds, in order, the GameObject2d fields, the AnimatedGameObject fields, then
 * DieOnAnimationFinish, DieOnTimeLimit, ParallaxFactor, Persistent, StartAnimation, TimeLimitMax
 * and TimeLimitMin. Under Instance scope all seven are skipped on both sides. StartAnimation is
 * the only nested object and goes through BinaryContentManager.Singleton.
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
  public class FXReadWriter : AnimatedGameObjectReadWriter
    {     
      public override string LinkedClass()
      {
          return "Paris.Engine.Effects.FX";
      }

      public override int VERSION
      {
          get
          {
              return 685487473;
          }
      }

      public override void Read(BinaryReader reader, ref object obj)
      {
          if (obj == null)
          {
              // Only a null argument creates a new FX; the chained base reads then fill that
              // instance before its own fields are read.
              obj = new Paris.Engine.Effects.FX();
          }

          base.Read(reader, ref obj);

            Paris.Engine.Effects.FX casted_obj = (Paris.Engine.Effects.FX)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // Each field below has its own scope check with the same All-or-Class condition, so
              // they are kept or skipped together.
              casted_obj.DieOnAnimationFinish = reader.ReadBoolean();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              casted_obj.DieOnTimeLimit = reader.ReadBoolean();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // ParallaxFactor is two Single values, X then Y.
              float x_ = reader.ReadSingle();

float y_ = reader.ReadSingle();
casted_obj.ParallaxFactor = (new Microsoft.Xna.Framework.Vector2(x_, y_));
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              casted_obj.Persistent = reader.ReadBoolean();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // The nested AnimationID is read by the content manager and cast; it must sit
              // exactly where Write saved it.
              casted_obj.StartAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // TimeLimitMax is read before TimeLimitMin because Write stores them in that order;
              // changing the order on one side alone would swap the values.
              casted_obj.TimeLimitMax = reader.ReadSingle();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              casted_obj.TimeLimitMin = reader.ReadSingle();
            }
            }
      public override void Write(BinaryWriter writer, object obj, bool writeType)
      {
          
            // Writing the base layout first matches Read, which also calls base.Read before
            // reading the FX fields.
            base.Write(writer, obj, writeType);

            Paris.Engine.Effects.FX casted_obj = (Paris.Engine.Effects.FX)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              writer.Write(casted_obj.DieOnAnimationFinish);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              writer.Write(casted_obj.DieOnTimeLimit);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // A factor of (0.5, 1) is stored as the Singles 0.5 then 1.
              writer.Write(casted_obj.ParallaxFactor.X);

writer.Write(casted_obj.ParallaxFactor.Y);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              writer.Write(casted_obj.Persistent);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // StartAnimation is saved through the shared content manager rather than inline.
              BinaryContentManager.Singleton.Save(writer, casted_obj.StartAnimation, null);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              writer.Write(casted_obj.TimeLimitMax);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // Under All or Class scope the FX part takes 1 + 1 + 8 + 1 bytes, then whatever
              // StartAnimation needs, then 4 + 4 bytes for the two limits.
              writer.Write(casted_obj.TimeLimitMin);
            }
            }
        public override List<string> GetDependencies (object obj)
        {
          Paris.Engine.Effects.FX casted_obj = (Paris.Engine.Effects.FX)obj;
          
          // This writer's name is appended to the dependencies collected by
          // AnimatedGameObjectReadWriter and its own bases.
          List<string> deps = base.GetDependencies(obj);
          
          deps.Add(typeof(FXReadWriter).AssemblyQualifiedName);

                return deps; 
        }

    }
}
