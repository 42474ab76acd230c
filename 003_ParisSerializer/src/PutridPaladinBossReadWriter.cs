/*
 * Reads and writes a PutridPaladinBoss to a binary stream. Read and Write each call the
 * EnemyBossReadWriter base first, then handle this boss's own fields. Those fields are stored only
 * when ParisObject.SerializingScope is Schema or Editor, and Read takes them in exactly the order
 * Write emits them, so the two methods define one fixed record layout. Numbers and strings go
 * straight through BinaryReader and BinaryWriter, while sound, weapon and render-priority IDs pass
 * through the shared BinaryContentManager.Singleton.
 */
namespace ParisSerializer
{
    using Paris.Engine;
    using Paris.Engine.Audio;
    using Paris.Engine.Data;
    using Paris.Game.Actor;
    using Paris.Game.System;
    using System.Collections.Generic;
    using System.IO;

    public class PutridPaladinBossReadWriter : EnemyBossReadWriter
    {
        public override int VERSION
        {
            get
            {
                return 1913136036;
            }
        }

        /// <summary>
        /// When the caller passes null, a new PutridPaladinBoss is created and handed back through
        /// the ref parameter, so a caller can either fill an existing object or receive a fresh
        /// one.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new PutridPaladinBoss();
            }
            // Base fields come first in the stream, because Write also calls base.Write before
            // anything else; changing the order on only one side would shift every later read.
            base.Read(reader, ref obj);
            PutridPaladinBoss boss = (PutridPaladinBoss)obj;
            // Outside the Schema and Editor scopes nothing more is read. Write applies the same
            // test, so both sides must run under the same scope or the reader will misalign.
            if (((ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Schema) || (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)))
            {
                // ID values are decoded by the content manager and cast to the expected type; the
                // cast throws if the object read is not of that type.
                boss.BackdashSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                // Properties appear in alphabetical order of name, so a new property has to go at
                // the same position in both Read and Write.
                boss.BeamDuration = reader.ReadSingle();
                boss.BeamSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.BeamStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.BreakWeaponChargeSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.CombatActionWeightAttack = reader.ReadInt32();
                boss.CombatActionWeightDodge = reader.ReadInt32();
                boss.CombatActionWeightJump = reader.ReadInt32();
                boss.CycleWeaponSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                // Write stores a null path as an empty string, so a boss saved with no heal effect
                // path comes back with "" rather than null.
                boss.HealFXPath = reader.ReadString();
                boss.HealRatio = reader.ReadSingle();
                boss.HealSpellSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.HealWait = reader.ReadSingle();
                boss.JumpChance = reader.ReadSingle();
                boss.JumpSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.LandSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.LightningDamage = reader.ReadInt32();
                // WeaponType is stored as its raw int value rather than through the content
                // manager, so renumbering that enum changes how saved data reads back.
                boss.LightningDamageType = (WeaponType)reader.ReadInt32();
                boss.LightningDuration = reader.ReadSingle();
                boss.LightningSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.OpenSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.OutroStaggeredDuration = reader.ReadSingle();
                boss.ParrySound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.ProjectileSpeed = reader.ReadSingle();
                boss.ShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.SquireEjectedFromPaladinSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.SquireLandSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                boss.SquireLookUpDuration = reader.ReadSingle();
                boss.ThrowWeaponDelayFromLastAttack = reader.ReadSingle();
                boss.TrailPriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
                boss.WeaponBreakAttackCountThreshold = reader.ReadInt32();
                boss.WeaponBreakDurationCut = reader.ReadSingle();
                boss.WeaponBreakDurationImpact = reader.ReadSingle();
                boss.WeaponBreakDurationPierce = reader.ReadSingle();
                boss.WeaponCut = (WeaponID)BinaryContentManager.Singleton.Read(reader);
                boss.WeaponImpact = (WeaponID)BinaryContentManager.Singleton.Read(reader);
                boss.WeaponPierce = (WeaponID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        /// <summary>
        /// Writes the base data, then this boss's fields in the order Read expects; writeType is
        /// passed only to the base.
        /// </summary>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            PutridPaladinBoss boss = (PutridPaladinBoss)obj;
            if (((ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Schema) || (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)))
            {
                BinaryContentManager.Singleton.Save(writer, boss.BackdashSound, null);
                writer.Write(boss.BeamDuration);
                BinaryContentManager.Singleton.Save(writer, boss.BeamSoundLoop, null);
                BinaryContentManager.Singleton.Save(writer, boss.BeamStartSound, null);
                BinaryContentManager.Singleton.Save(writer, boss.BreakWeaponChargeSound, null);
                writer.Write(boss.CombatActionWeightAttack);
                writer.Write(boss.CombatActionWeightDodge);
                writer.Write(boss.CombatActionWeightJump);
                BinaryContentManager.Singleton.Save(writer, boss.CycleWeaponSound, null);
                // A null path becomes an empty string here, because BinaryWriter.Write(string)
                // cannot take null.
                writer.Write(((boss.HealFXPath == null) ? "" : boss.HealFXPath));
                writer.Write(boss.HealRatio);
                BinaryContentManager.Singleton.Save(writer, boss.HealSpellSound, null);
                writer.Write(boss.HealWait);
                writer.Write(boss.JumpChance);
                BinaryContentManager.Singleton.Save(writer, boss.JumpSound, null);
                BinaryContentManager.Singleton.Save(writer, boss.LandSound, null);
                writer.Write(boss.LightningDamage);
                // The enum is cast to int so it is written as four bytes, which ReadInt32 in Read
                // mirrors.
                writer.Write((int)boss.LightningDamageType);
                writer.Write(boss.LightningDuration);
                BinaryContentManager.Singleton.Save(writer, boss.LightningSound, null);
                BinaryContentManager.Singleton.Save(writer, boss.OpenSound, null);
                writer.Write(boss.OutroStaggeredDuration);
                BinaryContentManager.Singleton.Save(writer, boss.ParrySound, null);
                writer.Write(boss.ProjectileSpeed);
                BinaryContentManager.Singleton.Save(writer, boss.ShootSound, null);
                BinaryContentManager.Singleton.Save(writer, boss.SquireEjectedFromPaladinSound, null);
                BinaryContentManager.Singleton.Save(writer, boss.SquireLandSound, null);
                writer.Write(boss.SquireLookUpDuration);
                writer.Write(boss.ThrowWeaponDelayFromLastAttack);
                BinaryContentManager.Singleton.Save(writer, boss.TrailPriority, null);
                writer.Write(boss.WeaponBreakAttackCountThreshold);
                writer.Write(boss.WeaponBreakDurationCut);
                writer.Write(boss.WeaponBreakDurationImpact);
                writer.Write(boss.WeaponBreakDurationPierce);
                BinaryContentManager.Singleton.Save(writer, boss.WeaponCut, null);
                BinaryContentManager.Singleton.Save(writer, boss.WeaponImpact, null);
                BinaryContentManager.Singleton.Save(writer, boss.WeaponPierce, null);
            }
        }

        /// <summary>
        /// Adds to the base list this read-writer's assembly-qualified name and that of WeaponType,
        /// the one enum this class writes as a plain int.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(PutridPaladinBossReadWriter).AssemblyQualifiedName);
            dependencies.Add(typeof(WeaponType).AssemblyQualifiedName);
            return dependencies;
        }

        /// <summary>
        /// Full name of the game class this read-writer is paired with: the same type Read
        /// constructs when given null.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.PutridPaladinBoss";
        }
    }
}
