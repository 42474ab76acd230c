/*
 * Reads and writes the BeelzebubBoss tuning fields as one fixed-order binary block. The block
 * comes after whatever EnemyBossReadWriter handles for the inherited fields. Read and Write must
 * visit the same fields, in the same order and at the same width. Plain numbers, booleans and
 * strings go straight through BinaryReader and BinaryWriter. SoundID, Range and ParisCurve values
 * are handed to BinaryContentManager.Singleton in both directions. Both methods gate the block on
 * the same SerializingScope test, so a stream holds these fields only when it was written under
 * one of those two scopes.
 */
using System;
using System.IO;
using Paris.Game.Actor;
using System.Collections.Generic;
using Paris.Engine;
using static Paris.Engine.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    /// <summary>
    /// Extends the enemy boss serializer. Each override calls the base first, so inherited data
    /// always sits ahead of the boss-specific data.
    /// </summary>
    public class BeelzebubBossReadWriter : EnemyBossReadWriter
    {
        /// <summary>
        /// Names the same type that Read constructs and that Read and Write cast to.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.BeelzebubBoss";
        }
        public override int VERSION
        {
            get { return -1200319148; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            
            // A null obj means the caller wants a new boss built. A non-null obj is filled in
            // place, and the ref parameter hands back whichever instance was used.
            if (obj == null)
                obj = new BeelzebubBoss();
            // Base data is read first because Write also calls base.Write first. Swapping the
            // order here would read inherited bytes into boss fields.
            base.Read(reader, ref obj);
            // The cast throws InvalidCastException if a caller passes an object of another type.
            var o = (BeelzebubBoss)obj;
            // Must match the condition in Write exactly. If a stream was written under a scope
            // that skipped this block but is read under a scope that expects it, every later read
            // is misaligned.
            if (ParisObject.SerializingScope == PropertyScope.serializable || ParisObject.SerializingScope == PropertyScope.property_tool)
            {
                // The content manager reads the nested value with its own reader. The cast throws
                // if that value is not a SoundID.
                o.AscendSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.BoulderDistanceToTimeRatio = reader.ReadSingle();
                o.BoulderFallAcceleration = reader.ReadSingle();
                o.ColumnParticleSystemProjectPath = reader.ReadString();
                o.DashStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.DescendSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.DigAttackWaitDuration = reader.ReadSingle();
                o.DigColumnAnticTime = reader.ReadSingle();
                o.DigColumnDamage = reader.ReadSingle();
                o.DigColumnLifespan = reader.ReadSingle();
                // A Range is not a primitive, so it goes through the content manager like the
                // sounds do. The writer's own bytes decide how far the stream advances.
                o.DigColumnsCount = (Range)BinaryContentManager.Singleton.Read(reader);//RangeReadWriter
                o.DigColumnSpacing = reader.ReadSingle();
                o.DigColumnSpawnDelay = reader.ReadSingle();
                o.DigColumnSpeed = reader.ReadSingle();
                // FetidShieldDamage is stored as an Int32, while DigColumnDamage and
                // SwarmSummonDamage are singles. Each read width must follow the property's type,
                // or every field after it shifts.
                o.FetidShieldDamage = reader.ReadInt32();
                o.FetidShieldDistanceToEdgeForDirChange = reader.ReadSingle();
                o.FetidShieldDuration = reader.ReadSingle();
                // A Vector2 takes two consecutive 4-byte singles, X then Y. For example, a speed
                // of (3, -2) is stored as 3f followed by -2f and rebuilt here from those two
                // values.
                var FetidShieldMovementAcceleration_x = reader.ReadSingle();
                var FetidShieldMovementAcceleration_y = reader.ReadSingle();
                o.FetidShieldMovementAcceleration = new Vector2(FetidShieldMovementAcceleration_x, FetidShieldMovementAcceleration_y);
                var FetidShieldMovementSpeed_x = reader.ReadSingle();
                var FetidShieldMovementSpeed_y = reader.ReadSingle();
                o.FetidShieldMovementSpeed = new Vector2(FetidShieldMovementSpeed_x, FetidShieldMovementSpeed_y);
                o.FetidShieldMovementSwitchDirectionTime = reader.ReadSingle();
                // ReadString returns "" rather than null for paths that were null when written,
                // because Write stores null as an empty string.
                o.FetidShieldParticleSystemProjectPath = reader.ReadString();
                o.FetidShieldPushback = reader.ReadSingle();
                o.FireflyMoveSpeed = reader.ReadSingle();
                o.FireflyWaitOffScreen = reader.ReadSingle();
                o.FlameProjectileAcceleration = reader.ReadSingle();
                o.FlameProjectileInitialSpeed = reader.ReadSingle();
                o.FlameProjectileMaxSpeed = reader.ReadSingle();
                o.FlameProjectilesSpawnDistanceFromEdges = reader.ReadSingle();
                o.FlameProjectilesToSpawn = reader.ReadInt32();
                o.FliesSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                // ReadBoolean consumes a single byte, matching BinaryWriter.Write(bool).
                o.InterruptPauseOnHurt = reader.ReadBoolean();
                o.PaladinStealReleaseDamageThreshold = reader.ReadInt32();
                o.PaladinStealSuckInDuration = reader.ReadSingle();
                o.PaladinStealSuckInForce = reader.ReadSingle();
                o.PaladinStealSuckInParticleSystemProjectPath = reader.ReadString();
                o.PauseSelectAttackDuration = reader.ReadSingle();
                o.ProjectileShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.ReleasePaladinSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.ShovelBlockChance = reader.ReadSingle();
                o.ShovelSlapPlayerTooCloseDistance = reader.ReadSingle();
                o.ShovelSlapPlayerTooCloseTime = reader.ReadSingle();
                o.ShovelSlapPushback = reader.ReadSingle();
                o.ShovelSlapRepeatDelay = reader.ReadSingle();
                o.SwarmParticleSystemProjectPath = reader.ReadString();
                o.SwarmRotationAcceleration = reader.ReadSingle();
                o.SwarmRotationSpeed = reader.ReadSingle();
                o.SwarmRotationSwitchDirectionTime = reader.ReadSingle();
                o.SwarmSummonDamage = reader.ReadSingle();
                o.SwarmSummonDuration = reader.ReadSingle();
                o.SwarmSummonPushback = reader.ReadSingle();
                o.SwoopUpBaseDuration = reader.ReadSingle();
                // The X and Y curves are separate nested values read one after the other. They
                // must stay in the order Write saves them.
                o.SwoopUpCurveX = (ParisCurve)BinaryContentManager.Singleton.Read(reader);//ParisCurveReadWriter
                o.SwoopUpCurveY = (ParisCurve)BinaryContentManager.Singleton.Read(reader);//ParisCurveReadWriter
                o.SwoopUpDistanceToTimeRatio = reader.ReadSingle();
                // Last field of the block. A new field must be added at the same position in both
                // this list and the Write list.
                o.VacuumSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            
            // Inherited fields are written before the boss block, mirroring Read. writeType is
            // only forwarded and is not used in this class.
            base.Write(writer, obj, writeType);
            var o = (BeelzebubBoss)obj;
            // Same scope test as Read, so the block is either written and read in both places or
            // skipped in both.
            if (ParisObject.SerializingScope == PropertyScope.serializable || ParisObject.SerializingScope == PropertyScope.property_tool)
            {
                // The content manager writes each nested value in the format its registered
                // read-writer expects, which Read's content-manager call then consumes.
                BinaryContentManager.Singleton.Save(writer, o.AscendSound); //SoundIDReadWriter
                writer.Write(o.BoulderDistanceToTimeRatio);
                writer.Write(o.BoulderFallAcceleration);
                // BinaryWriter cannot write a null string, so null is stored as "" and reads back
                // as an empty path.
                writer.Write(o.ColumnParticleSystemProjectPath == null ? "" : o.ColumnParticleSystemProjectPath);
                BinaryContentManager.Singleton.Save(writer, o.DashStartSound); //SoundIDReadWriter
                BinaryContentManager.Singleton.Save(writer, o.DescendSound); //SoundIDReadWriter
                writer.Write(o.DigAttackWaitDuration);
                writer.Write(o.DigColumnAnticTime);
                writer.Write(o.DigColumnDamage);
                writer.Write(o.DigColumnLifespan);
                BinaryContentManager.Singleton.Save(writer, o.DigColumnsCount); //RangeReadWriter
                writer.Write(o.DigColumnSpacing);
                writer.Write(o.DigColumnSpawnDelay);
                writer.Write(o.DigColumnSpeed);
                // The Write overload is chosen by the property's compile-time type, so this writes
                // four bytes for an int. Changing a property's type changes the stream width and
                // needs the matching reader call changed too.
                writer.Write(o.FetidShieldDamage);
                writer.Write(o.FetidShieldDistanceToEdgeForDirChange);
                writer.Write(o.FetidShieldDuration);
                // Vector2 components are written X before Y, the order Read rebuilds them in.
                writer.Write(o.FetidShieldMovementAcceleration.X);
                writer.Write(o.FetidShieldMovementAcceleration.Y);
                writer.Write(o.FetidShieldMovementSpeed.X);
                writer.Write(o.FetidShieldMovementSpeed.Y);
                writer.Write(o.FetidShieldMovementSwitchDirectionTime);
                writer.Write(o.FetidShieldParticleSystemProjectPath == null ? "" : o.FetidShieldParticleSystemProjectPath);
                writer.Write(o.FetidShieldPushback);
                writer.Write(o.FireflyMoveSpeed);
                writer.Write(o.FireflyWaitOffScreen);
                writer.Write(o.FlameProjectileAcceleration);
                writer.Write(o.FlameProjectileInitialSpeed);
                writer.Write(o.FlameProjectileMaxSpeed);
                writer.Write(o.FlameProjectilesSpawnDistanceFromEdges);
                writer.Write(o.FlameProjectilesToSpawn);
                BinaryContentManager.Singleton.Save(writer, o.FliesSoundLoop); //SoundIDReadWriter
                writer.Write(o.InterruptPauseOnHurt);
                writer.Write(o.PaladinStealReleaseDamageThreshold);
                writer.Write(o.PaladinStealSuckInDuration);
                writer.Write(o.PaladinStealSuckInForce);
                writer.Write(o.PaladinStealSuckInParticleSystemProjectPath == null ? "" : o.PaladinStealSuckInParticleSystemProjectPath);
                writer.Write(o.PauseSelectAttackDuration);
                BinaryContentManager.Singleton.Save(writer, o.ProjectileShootSound); //SoundIDReadWriter
                BinaryContentManager.Singleton.Save(writer, o.ReleasePaladinSound); //SoundIDReadWriter
                writer.Write(o.ShovelBlockChance);
                writer.Write(o.ShovelSlapPlayerTooCloseDistance);
                writer.Write(o.ShovelSlapPlayerTooCloseTime);
                writer.Write(o.ShovelSlapPushback);
                writer.Write(o.ShovelSlapRepeatDelay);
                writer.Write(o.SwarmParticleSystemProjectPath == null ? "" : o.SwarmParticleSystemProjectPath);
                writer.Write(o.SwarmRotationAcceleration);
                writer.Write(o.SwarmRotationSpeed);
                writer.Write(o.SwarmRotationSwitchDirectionTime);
                writer.Write(o.SwarmSummonDamage);
                writer.Write(o.SwarmSummonDuration);
                writer.Write(o.SwarmSummonPushback);
                writer.Write(o.SwoopUpBaseDuration);
                // Curves are saved X first, then Y, matching the read order.
                BinaryContentManager.Singleton.Save(writer, o.SwoopUpCurveX); //ParisCurveReadWriter
                BinaryContentManager.Singleton.Save(writer, o.SwoopUpCurveY); //ParisCurveReadWriter
                writer.Write(o.SwoopUpDistanceToTimeRatio);
                BinaryContentManager.Singleton.Save(writer, o.VacuumSoundLoop); //SoundIDReadWriter
            }
        }
        public override List<string> GetDependencies(object obj)
        {
            var l = base.GetDependencies(obj);
            // Adds this writer's assembly-qualified name to the list the base chain produced and
            // returns that same list.
            l.Add(typeof(BeelzebubBossReadWriter).AssemblyQualifiedName);
            return l;
        }
    }
}
