/*
 * Serializes an AnimatedGameObject on top of the GameObject2d layout, with its fields gated by
 * ParisObject.SerializingScope. FaceRightOnStart belongs to Instance scope, AnimationColor and
 * AnimationSet belong to Class scope, and All keeps all three. Write emits exactly what Read
 * consumes, in the same order, so both must see the same scope value. FXReadWriter builds on this
 * class, so any change here also shifts its stream.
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
  public class AnimatedGameObjectReadWriter : GameObject2dReadWriter
    {     
      public override string LinkedClass()
      {
          return "Paris.Engine.GameObject.AnimatedGameObject";
      }

      public override int VERSION
      {
          get
          {
              return 1514125507;
          }
      }

      public override void Read(BinaryReader reader, ref object obj)
      {
          if (obj == null)
          {
              obj = new Paris.Engine.GameObject.AnimatedGameObject();
          }

          base.Read(reader, ref obj);

            Paris.Engine.GameObject.AnimatedGameObject casted_obj = (Paris.Engine.GameObject.AnimatedGameObject)obj;
            // Under Instance scope only this one Boolean follows the base fields; under Class
            // scope the four colour bytes and the string follow instead.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              casted_obj.FaceRightOnStart = reader.ReadBoolean();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // The colour is four single bytes in R, G, B, A order, read back into a new Color.
              byte r_ = reader.ReadByte();

byte g_ = reader.ReadByte();

byte b_ = reader.ReadByte();

byte a_ = reader.ReadByte();
casted_obj.AnimationColor = (new Microsoft.Xna.Framework.Color(r_, g_, b_, a_));
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // A null AnimationSet was written as an empty string, so it comes back as "" rather
              // than null.
              casted_obj.AnimationSet = reader.ReadString();
            }
            }
      public override void Write(BinaryWriter writer, object obj, bool writeType)
      {
          
            base.Write(writer, obj, writeType);

            Paris.Engine.GameObject.AnimatedGameObject casted_obj = (Paris.Engine.GameObject.AnimatedGameObject)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              writer.Write(casted_obj.FaceRightOnStart);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              writer.Write(casted_obj.AnimationColor.R);

writer.Write(casted_obj.AnimationColor.G);

writer.Write(casted_obj.AnimationColor.B);

writer.Write(casted_obj.AnimationColor.A);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Class)
            {
              // BinaryWriter throws on a null string, so null is replaced by an empty one.
              writer.Write(((casted_obj.AnimationSet == null ) ? "" : casted_obj.AnimationSet));
            }
            }
        public override List<string> GetDependencies (object obj)
        {
          Paris.Engine.GameObject.AnimatedGameObject casted_obj = (Paris.Engine.GameObject.AnimatedGameObject)obj;
          
          // The base list comes first and this writer's assembly-qualified name is appended.
          List<string> deps = base.GetDependencies(obj);
          
          deps.Add(typeof(AnimatedGameObjectReadWriter).AssemblyQualifiedName);

                return deps; 
        }

    }
}
