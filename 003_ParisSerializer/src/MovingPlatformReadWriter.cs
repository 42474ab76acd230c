/*
 * Extends platform serialization with a moving platform's timing and camera-lock settings, stored
 * only in LevelEditor and Gameplay scopes. Each method first delegates to the platform
 * reader-writer, then reads or writes its own fields in one fixed order. That order is the only
 * thing that ties a value in the stream to a property.
 */
namespace ParisSerializer
{
  using System.Collections.Generic;
  using System.IO;
  using Paris.Engine;

  public class MovingPlatformReadWriter : PlatformReadWriter
  {
    public override string LinkedClass()
    {
      return "Paris.Game.Actor.Platforms.MovingPlatform";
    }

    public override int VERSION
    {
      get { return -1325856246; }
    }

    public override void Read(BinaryReader reader, ref object obj)
    {
      if (obj == null) {
        obj = new Paris.Game.Actor.Platforms.MovingPlatform();
      }

      base.Read(reader, ref obj);
      var finalObj = (Paris.Game.Actor.Platforms.MovingPlatform)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        finalObj.InitialDelay = reader.ReadSingle();
        finalObj.LockCamera = reader.ReadBoolean();
        // The camera offset is stored as two floats, X then Y, and rebuilt into a Vector2 here.
        float v12 = reader.ReadSingle();
        float v22 = reader.ReadSingle();
        finalObj.LockCameraOffset = new Microsoft.Xna.Framework.Vector2(v12, v22);
        finalObj.PauseDuration = reader.ReadSingle();
        finalObj.WaitForPlayer = reader.ReadBoolean();
      }
    }

    public override void Write(BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      var finalObj = (Paris.Game.Actor.Platforms.MovingPlatform)obj;

      // In Gameplay scope this block adds 18 bytes after the base data: 4 for InitialDelay, 1 for
      // LockCamera, 4 each for offset X and Y, 4 for PauseDuration and 1 for WaitForPlayer.
      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        writer.Write(finalObj.InitialDelay);
        writer.Write(finalObj.LockCamera);
        writer.Write(finalObj.LockCameraOffset.X);
        writer.Write(finalObj.LockCameraOffset.Y);
        writer.Write(finalObj.PauseDuration);
        writer.Write(finalObj.WaitForPlayer);
      }
    }

    public override List<string> GetDependencies(object obj)
    {
      var deps = base.GetDependencies(obj);
      deps.Add(typeof(MovingPlatformReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
