/*
 * Serializes the Paladin's client-only presentation data after the player fields handled by the
 * base reader-writer: its sounds, render priorities, action prompt texts and offset, and its
 * deflect time. Most values are content IDs whose encoding is left to
 * BinaryContentManager.Singleton. Read gets them back as objects and casts them to SoundID or
 * RenderPriorityID. Read and Write list the same sixteen properties in the same order, so a
 * property added to one must be added to the other at the same position.
 */
namespace ParisSerializer
{
  using System.Collections.Generic;
  using System.IO;
  using Paris.Engine;
  using Paris.Engine.Audio;
  using Paris.Engine.Data;

  public class PaladinReadWriter : PlayerReadWriter
  {
    public override string LinkedClass()
    {
      return "Paris.Game.Actor.Paladin";
    }

    public override int VERSION
    {
      get { return -197361984; }
    }

    public override void Read(BinaryReader reader, ref object obj)
    {
      // Creating the Paladin before base.Read hands the base an already-typed object, so the cast
      // after it succeeds.
      if (obj == null) {
        obj = new Paris.Game.Actor.Paladin();
      }

      base.Read(reader, ref obj);
      var finalObj = (Paris.Game.Actor.Paladin)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        // Each Read call consumes exactly what the matching Save call produced, and its result is
        // cast back to the property's type. A value of another type stored at this position would
        // fail the cast.
        finalObj.BackStepSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.BreakWeaponChargeSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.CrouchSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.CycleWeaponSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        float v12 = reader.ReadSingle();
        float v22 = reader.ReadSingle();
        finalObj.EnterPaladinActionOffset = new Microsoft.Xna.Framework.Vector2(v12, v22);
        // The texts are read as strings and wrapped in new LocID values. Write stores each text's
        // CollectionID.ID, which must therefore be in the form ReadString expects.
        finalObj.EnterPaladinActionText = new Paris.Engine.System.Localisation.LocID(reader.ReadString());
        finalObj.ExitPaladinActionText = new Paris.Engine.System.Localisation.LocID(reader.ReadString());
        finalObj.ExplodeSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.FistAttackSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.FistHitSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.InactivePriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
        finalObj.IntroLandSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.MeleeAttackDeflectTime = reader.ReadSingle();
        finalObj.OpenSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.ParrySound = (SoundID)BinaryContentManager.Singleton.Read(reader);
        finalObj.TrailPriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
      }
    }

    public override void Write(BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      var finalObj = (Paris.Game.Actor.Paladin)obj;

      if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.LevelEditor || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client_Only) {
        // Save receives null as its third argument for every field here. The order of these calls
        // must match the reads above one for one.
        BinaryContentManager.Singleton.Save(writer, finalObj.BackStepSound, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.BreakWeaponChargeSound, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.CrouchSound, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.CycleWeaponSound, null);
        writer.Write(finalObj.EnterPaladinActionOffset.X);
        writer.Write(finalObj.EnterPaladinActionOffset.Y);
        // The LocID is cast to CollectionID to reach the ID that gets written.
        writer.Write(((Paris.Engine.System.CollectionID)finalObj.EnterPaladinActionText).ID);
        writer.Write(((Paris.Engine.System.CollectionID)finalObj.ExitPaladinActionText).ID);
        BinaryContentManager.Singleton.Save(writer, finalObj.ExplodeSound, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.FistAttackSound, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.FistHitSound, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.InactivePriority, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.IntroLandSound, null);
        writer.Write(finalObj.MeleeAttackDeflectTime);
        BinaryContentManager.Singleton.Save(writer, finalObj.OpenSound, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.ParrySound, null);
        BinaryContentManager.Singleton.Save(writer, finalObj.TrailPriority, null);
      }
    }

    public override List<string> GetDependencies(object obj)
    {
      var deps = base.GetDependencies(obj);
      deps.Add(typeof(PaladinReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
