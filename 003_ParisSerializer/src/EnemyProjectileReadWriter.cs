/*
 * Serializes an enemy projectile's homing speed and spell name on top of the animated-projectile
 * data handled by the base reader-writer. Read and Write both run the base class first, so the
 * stream holds the inherited fields followed by these two. Both fields are stored only in
 * LevelEditor and Client_Only scopes, and Read must run under the same SerializingScope as the
 * Write that made the data, or every later value is misread.
 */
namespace ParisSerializer
{
  using System.Collections.Generic;
  using System.IO;
  using Paris.Engine;

  public class EnemyProjectileReadWriter : AnimatedProjectileReadWriter
  {
    public override string LinkedClass()
    {
      return "Paris.Game.Actor.Projectiles.EnemyProjectile";
    }

    public override int VERSION
    {
      get { return 1796577497; }
    }

    public override void Read(BinaryReader reader, ref object obj)
    {
      // A null obj is replaced by a new EnemyProjectile before base.Read, so the cast after it
      // succeeds.
      if (obj == null) {
        obj = new Paris.Game.Actor.Projectiles.EnemyProjectile();
      }

      base.Read(reader, ref obj);
      var finalObj = (Paris.Game.Actor.Projectiles.EnemyProjectile)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        finalObj.HomingSpeed = reader.ReadSingle();
        finalObj.Spell = reader.ReadString();
      }
    }

    public override void Write(BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      var finalObj = (Paris.Game.Actor.Projectiles.EnemyProjectile)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        writer.Write(finalObj.HomingSpeed);
        // A null Spell is stored as an empty string, so it reads back as "" rather than null.
        writer.Write(finalObj.Spell == null ? "" : finalObj.Spell);
      }
    }

    public override List<string> GetDependencies(object obj)
    {
      var deps = base.GetDependencies(obj);
      deps.Add(typeof(EnemyProjectileReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
