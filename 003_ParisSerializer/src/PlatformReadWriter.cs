/*
 * Serializes the platform data shared by moving and transporter platforms. Movement direction and
 * distance go in a Gameplay block, then animation, collision box, acceleration, speed and size go
 * in a Client_Only block. Both blocks follow the animated-object fields written by the base
 * reader-writer, and subclasses append their own fields after these.
 */
namespace ParisSerializer
{
  using System.Collections.Generic;
  using System.IO;
  using Paris.Engine;
  using Paris.Engine.Graphics.Animations;
  using Direction = Paris.Game.Actor.Platforms.Platform.Direction;

  public class PlatformReadWriter : AnimatedGameObjectReadWriter
  {
    public override string LinkedClass()
    {
      return "Paris.Game.Actor.Platforms.Platform";
    }

    public override int VERSION
    {
      get { return 1352538525; }
    }

    public override void Read(BinaryReader reader, ref object obj)
    {
      // No instance is created here, so obj must already hold a Platform by the time of the cast.
      // The moving and transporter reader-writers ensure this by creating one before calling in.
      base.Read(reader, ref obj);
      var finalObj = (Paris.Game.Actor.Platforms.Platform)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        // The direction enum is stored as its Int32 value and cast back without a range check. An
        // unknown number yields an undefined Direction value rather than an error.
        finalObj.MoveDirection = (Direction)reader.ReadInt32();
        finalObj.MoveDistance = reader.ReadSingle();
      }

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        finalObj.Animation = (AnimationID)BinaryContentManager.Singleton.Read(reader);
        int r1 = reader.ReadInt32();
        int r2 = reader.ReadInt32();
        int r3 = reader.ReadInt32();
        int r4 = reader.ReadInt32();
        finalObj.CustomCollisionBox = new Microsoft.Xna.Framework.Rectangle(r1, r2, r3, r4);
        finalObj.MoveAcceleration = reader.ReadSingle();
        finalObj.MoveSpeed = reader.ReadSingle();
        // Size is an Int32, unlike the float fields around it, so its write must stay an int.
        finalObj.Size = reader.ReadInt32();
      }
    }

    public override void Write(BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      var finalObj = (Paris.Game.Actor.Platforms.Platform)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        writer.Write((int)finalObj.MoveDirection);
        writer.Write(finalObj.MoveDistance);
      }

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        BinaryContentManager.Singleton.Save(writer, finalObj.Animation, null);
        writer.Write(finalObj.CustomCollisionBox.X);
        writer.Write(finalObj.CustomCollisionBox.Y);
        writer.Write(finalObj.CustomCollisionBox.Width);
        writer.Write(finalObj.CustomCollisionBox.Height);
        writer.Write(finalObj.MoveAcceleration);
        writer.Write(finalObj.MoveSpeed);
        writer.Write(finalObj.Size);
      }
    }

    public override List<string> GetDependencies(object obj)
    {
      var deps = base.GetDependencies(obj);
      deps.Add(typeof(PlatformReadWriter).AssemblyQualifiedName);
      // Direction's assembly-qualified name is added as well, since the stream stores values of
      // that enum.
      deps.Add(typeof(Direction).AssemblyQualifiedName);
      return deps;
    }
  }
}
