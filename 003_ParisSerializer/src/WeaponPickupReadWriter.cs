/*
 * Serializes a weapon pickup's fields after the shared pickup data. A Gameplay block holds whether
 * it overrides the equipped weapon and which weapon it grants. A Client_Only block then holds its
 * ground-hit sound and a blacksmith-spawn flag. The stream order is base fields, then the Gameplay
 * block, then the Client_Only block, with LevelEditor scope carrying both.
 */
namespace ParisSerializer
{
  using System.Collections.Generic;
  using System.IO;
  using Paris.Engine;
  using Paris.Engine.Audio;
  using Paris.Game.System;

  public class WeaponPickupReadWriter : PickupReadWriter
  {
    public override string LinkedClass()
    {
      return "Paris.Game.Actor.Pickups.WeaponPickup";
    }

    public override int VERSION
    {
      get { return 233235102; }
    }

    public override void Read(BinaryReader reader, ref object obj)
    {
      if (obj == null) {
        obj = new Paris.Game.Actor.Pickups.WeaponPickup();
      }

      base.Read(reader, ref obj);
      var finalObj = (Paris.Game.Actor.Pickups.WeaponPickup)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        finalObj.OverrideEquippedWeapon = reader.ReadBoolean();
        // The weapon ID is decoded by the content manager and cast to WeaponID, so a different
        // type at this position would throw on the cast.
        finalObj.WeaponID = (WeaponID)BinaryContentManager.Singleton.Read(reader);
      }

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        finalObj.HitGroundSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.SpawnBlacksmithWeapon = reader.ReadBoolean();
      }
    }

    public override void Write(BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      var finalObj = (Paris.Game.Actor.Pickups.WeaponPickup)obj;

      // The flag is written before the weapon ID and must stay first, since Read takes it first.
      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Gameplay) {
        writer.Write(finalObj.OverrideEquippedWeapon);
        BinaryContentManager.Singleton.Save(writer, finalObj.WeaponID, null);
      }

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        BinaryContentManager.Singleton.Save(writer, finalObj.HitGroundSound, null);
        writer.Write(finalObj.SpawnBlacksmithWeapon);
      }
    }

    public override List<string> GetDependencies(object obj)
    {
      // Adds this reader-writer's assembly-qualified name to the list returned by the pickup
      // reader-writer.
      var deps = base.GetDependencies(obj);
      deps.Add(typeof(WeaponPickupReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
