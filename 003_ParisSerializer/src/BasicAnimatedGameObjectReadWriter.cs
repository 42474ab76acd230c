/*
 * Serializes a BasicAnimatedGameObject by appending eight Instance-scoped fields to the
 * GameObject2d layout. Every field here is gated on ParisObject.SerializingScope being All or
 * Instance, so under Class scope nothing beyond the base fields is written or read.
 * CurrentAnimation and CurrentPalette are nested objects handed to BinaryContentManager.Singleton,
 * while the rest are plain strings, Booleans, an Int32 and a Single. Write and Read list the
 * fields in the same alphabetical order, and that order is the file format.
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
  public class BasicAnimatedGameObjectReadWriter : GameObject2dReadWriter
    {     
      public override string LinkedClass()
      {
          return "Paris.Engine.GameObject.BasicAnimatedGameObject";
      }

      public override int VERSION
      {
          get
          {
              return -1954464005;
          }
      }

      public override void Read(BinaryReader reader, ref object obj)
      {
          if (obj == null)
          {
              // A new BasicAnimatedGameObject is created only when the caller passes null;
              // otherwise the given object is filled in place.
              obj = new Paris.Engine.GameObject.BasicAnimatedGameObject();
          }

          base.Read(reader, ref obj);

            Paris.Engine.GameObject.BasicAnimatedGameObject casted_obj = (Paris.Engine.GameObject.BasicAnimatedGameObject)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // AnimationSet comes back as "" if it was null when written.
              casted_obj.AnimationSet = reader.ReadString();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // The content manager reads the nested object, and the cast to AnimationID fails
              // with an InvalidCastException if an object of another type sits at this position in
              // the stream.
              casted_obj.CurrentAnimation = (AnimationID)BinaryContentManager.Singleton.Read(reader);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // CurrentPalette is read the same way and cast to PaletteID.
              casted_obj.CurrentPalette = (PaletteID)BinaryContentManager.Singleton.Read(reader);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // The remaining fields are fixed-size: each Boolean is one byte, InitialFrame four
              // bytes and Rotation a four-byte Single, in that order.
              casted_obj.HorizontalFlip = reader.ReadBoolean();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              casted_obj.InitialFrame = reader.ReadInt32();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              casted_obj.Rotation = reader.ReadSingle();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              casted_obj.UseRandomFrame = reader.ReadBoolean();
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              casted_obj.VerticalFlip = reader.ReadBoolean();
            }
            }
      public override void Write(BinaryWriter writer, object obj, bool writeType)
      {
          
            // Base fields are written first, mirroring the base.Read call that precedes this
            // class's fields on load.
            base.Write(writer, obj, writeType);

            Paris.Engine.GameObject.BasicAnimatedGameObject casted_obj = (Paris.Engine.GameObject.BasicAnimatedGameObject)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // A null AnimationSet becomes an empty string because BinaryWriter cannot write
              // null.
              writer.Write(((casted_obj.AnimationSet == null ) ? "" : casted_obj.AnimationSet));
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // The nested ID is saved through the content manager so that Read can restore it
              // with the matching Singleton.Read call.
              BinaryContentManager.Singleton.Save(writer, casted_obj.CurrentAnimation, null);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              BinaryContentManager.Singleton.Save(writer, casted_obj.CurrentPalette, null);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              // Under Instance or All scope the tail after the nested IDs is 1 + 4 + 4 + 1 + 1 =
              // 11 bytes: HorizontalFlip, InitialFrame, Rotation, UseRandomFrame, VerticalFlip.
              writer.Write(casted_obj.HorizontalFlip);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              writer.Write(casted_obj.InitialFrame);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              writer.Write(casted_obj.Rotation);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              writer.Write(casted_obj.UseRandomFrame);
            }
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Instance)
            {
              writer.Write(casted_obj.VerticalFlip);
            }
            }
        public override List<string> GetDependencies (object obj)
        {
          Paris.Engine.GameObject.BasicAnimatedGameObject casted_obj = (Paris.Engine.GameObject.BasicAnimatedGameObject)obj;
          
          // The list from GameObject2dReadWriter is extended with this writer's assembly-qualified
          // name.
          List<string> deps = base.GetDependencies(obj);
          
          deps.Add(typeof(BasicAnimatedGameObjectReadWriter).AssemblyQualifiedName);

                return deps; 
        }

    }
}
