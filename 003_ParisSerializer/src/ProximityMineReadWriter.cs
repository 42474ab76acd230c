/*
 * Writes and reads a proximity mine's client-only settings after the obstacle fields handled by
 * the base reader-writer. These are the activation and explosion sounds, the activation and
 * warning animations, the detection radius, the projectile name and speed, and the warning
 * duration. Nothing from this class is stored in Gameplay scope, so a Gameplay stream holds only
 * the inherited data.
 */
namespace ParisSerializer
{
  using System.Collections.Generic;
  using System.IO;
  using Paris.Engine;
  using Paris.Engine.Audio;
  using Paris.Engine.Graphics.Animations;

  public class ProximityMineReadWriter : ObstacleReadWriter
  {
    public override string LinkedClass()
    {
      return "Paris.Game.Actor.Obstacle.ProximityMine";
    }

    public override int VERSION
    {
      get { return -1922103788; }
    }

    public override void Read(BinaryReader reader, ref object obj)
    {
      // A null obj is replaced by a new ProximityMine before base.Read, so the cast after it
      // holds.
      if (obj == null) {
        obj = new Paris.Game.Actor.Obstacle.ProximityMine();
      }

      base.Read(reader, ref obj);
      var finalObj = (Paris.Game.Actor.Obstacle.ProximityMine)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        // Sound and animation IDs go through the content manager, and floats and strings go
        // through the BinaryReader. They are interleaved in the same order Write uses.
        finalObj.ActivateSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.AnimationActivate = (AnimationID)BinaryContentManager.Singleton.Read(reader);
        finalObj.AnimationWarning = (AnimationID)BinaryContentManager.Singleton.Read(reader);
        finalObj.DetectionRadius = reader.ReadSingle();
        finalObj.ExplodeSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.Projectile = reader.ReadString();
        finalObj.ProjectileSpeed = reader.ReadSingle();
        finalObj.WarningDuration = reader.ReadSingle();
      }
    }

    public override void Write(BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      var finalObj = (Paris.Game.Actor.Obstacle.ProximityMine)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        BinaryContentManager.Singleton.Save(writer, finalObj.ActivateSound, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.AnimationActivate, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.AnimationWarning, null);
        writer.Write(finalObj.DetectionRadius);
        BinaryContentManager.Singleton.Save(writer, finalObj.ExplodeSound, null);
        // A null Projectile is written as an empty string, a single zero length byte, so it reads
        // back as "" rather than null.
        writer.Write(finalObj.Projectile == null ? "" : finalObj.Projectile);
        writer.Write(finalObj.ProjectileSpeed);
        writer.Write(finalObj.WarningDuration);
      }
    }

    public override List<string> GetDependencies(object obj)
    {
      var deps = base.GetDependencies(obj);
      deps.Add(typeof(ProximityMineReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
