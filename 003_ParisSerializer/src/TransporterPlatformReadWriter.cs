/*
 * Adds a transporter platform's return-trip settings to the data written by the platform
 * reader-writer. The return delay sits in a Gameplay block. The moving animation, direction-change
 * flag, return acceleration and speed, and the two movement sounds sit in a Client_Only block
 * after it. Because PlatformReadWriter.Read creates no object, this class's null check is what
 * supplies the TransporterPlatform it fills.
 */
namespace ParisSerializer
{
  using System.Collections.Generic;
  using System.IO;
  using Paris.Engine;
  using Paris.Engine.Audio;
  using Paris.Engine.Graphics.Animations;

  public class TransporterPlatformReadWriter : PlatformReadWriter
  {
    public override string LinkedClass()
    {
      return "Paris.Game.Actor.Platforms.TransporterPlatform";
    }

    public override int VERSION
    {
      get { return 1498655510; }
    }

    public override void Read(BinaryReader reader, ref object obj)
    {
      if (obj == null) {
        obj = new Paris.Game.Actor.Platforms.TransporterPlatform();
      }

      base.Read(reader, ref obj);
      var finalObj = (Paris.Game.Actor.Platforms.TransporterPlatform)obj;

      // In LevelEditor scope both blocks are read, Gameplay first, matching the order of the two
      // blocks in Write.
      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        finalObj.MoveBackDelay = reader.ReadSingle();
      }

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        // AnimationMoving and the sounds are content IDs read through the manager. The flag is one
        // byte, and the acceleration and speed are 4-byte floats.
        finalObj.AnimationMoving = (AnimationID)BinaryContentManager.Singleton.Read(reader);
        finalObj.ChangeDirectionOnPlayerLanding = reader.ReadBoolean();
        finalObj.MoveBackAcceleration = reader.ReadSingle();
        finalObj.MoveBackSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.MoveBackSpeed = reader.ReadSingle();
        finalObj.MoveSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
      }
    }

    public override void Write(BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      var finalObj = (Paris.Game.Actor.Platforms.TransporterPlatform)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        writer.Write(finalObj.MoveBackDelay);
      }

      // In Client_Only scope only this block follows the base data. Dropping a call here without
      // dropping the matching read above shifts every later value.
      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        BinaryContentManager.Singleton.Save(writer, finalObj.AnimationMoving, null);
        writer.Write(finalObj.ChangeDirectionOnPlayerLanding);
        writer.Write(finalObj.MoveBackAcceleration);
        BinaryContentManager.Singleton.Save(writer, finalObj.MoveBackSound, null);
        writer.Write(finalObj.MoveBackSpeed);
        BinaryContentManager.Singleton.Save(writer, finalObj.MoveSound, null);
      }
    }

    public override List<string> GetDependencies(object obj)
    {
      var deps = base.GetDependencies(obj);
      deps.Add(typeof(TransporterPlatformReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
