/*
 * Serializes a NianBoss. EnemyBossReadWriter handles the inherited boss data, and then in Quest or
 * Game scope 36 NianBoss settings follow in the fixed order Write emits them. Single values use
 * BinaryReader and BinaryWriter directly, WeaponType is stored as an Int32, the particle path as a
 * length-prefixed string, and PounceDistanceToTimeRatio as two floats. Sound ids and curves go
 * through BinaryContentManager.Singleton. Because the directly written values are untagged, a
 * change in order or type on one side must be matched on the other.
 */
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Types;
using Paris.Game.Actor;
using Paris.Game.System;
using Paris.Game.Effects;
using System;
using System.Collections.Generic;
using System.IO;

namespace ParisSerializer
{
    /// <summary>
    /// Shares EnemyBossReadWriter as its base with MedusaBossReadWriter, so both bosses start their
    /// data with what that base class reads and writes.
    /// </summary>
    public class NianBossReadWriter : EnemyBossReadWriter
    {
        public override string LinkedClass()
		{
            return "Paris.Game.Actor.NianBoss";
        }

        public override int VERSION
		{
            get { return -980766308; }
        }

        /// <summary>
        /// Accepts an existing NianBoss to fill in place, or creates one when obj is null. An
        /// object of another type fails at the cast, after base.Read has already consumed the base
        /// data.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new NianBoss();
            }

            // The inherited boss data comes first in the stream, so this call must happen before
            // the scope block below.
            base.Read(reader, ref obj);
            NianBoss _Actor = (NianBoss)obj;

            // The fixed-size part of this block is 24 floats (22 single values plus the Vector2's
            // X and Y), 3 Int32s and 2 bools, so 24×4 + 3×4 + 2×1 = 110 bytes. The particle path
            // string and the 4 sound ids and 3 curves handled by BinaryContentManager add a
            // variable amount on top.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // AttackCountThresholdHealthy
                _Actor.AttackCountThresholdHealthy = reader.ReadInt32();
                
                // CanonDamageSpeedThreshold
                _Actor.CanonDamageSpeedThreshold = reader.ReadSingle();
                
                // CanonForce
                _Actor.CanonForce = reader.ReadSingle();
                
                // CanonHitWallDamage
                _Actor.CanonHitWallDamage = reader.ReadInt32();
                
                // CanonHitWallDamageType
                _Actor.CanonHitWallDamageType = (WeaponType)reader.ReadInt32();
                
                // CanonParticleSystemProjectPath
                _Actor.CanonParticleSystemProjectPath = reader.ReadString();
                
                // CanonShootDuration
                _Actor.CanonShootDuration = reader.ReadSingle();
                
                // CanPounceGroundToGround
                _Actor.CanPounceGroundToGround = reader.ReadBoolean();
                
                // DashPrepareCurveSpeed
                _Actor.DashPrepareCurveSpeed = reader.ReadSingle();
                
                // DashPushback
                _Actor.DashPushback = reader.ReadSingle();
                
                // DashSpeed
                _Actor.DashSpeed = reader.ReadSingle();
                
                // DashStartSound
                _Actor.DashStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                
                // DashWaitOffScreen
                _Actor.DashWaitOffScreen = reader.ReadSingle();
                
                // InterruptPauseOnHurt
                _Actor.InterruptPauseOnHurt = reader.ReadBoolean();
                
                // JumpSound
                _Actor.JumpSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                
                // PauseBetweenPoucesDesperate
                _Actor.PauseBetweenPoucesDesperate = reader.ReadSingle();
                
                // PauseBetweenPoucesHealthy
                _Actor.PauseBetweenPoucesHealthy = reader.ReadSingle();
                
                // PauseSelectAttackDuration
                _Actor.PauseSelectAttackDuration = reader.ReadSingle();
                
                // PounceCurveX
                _Actor.PounceCurveX = (ParisCurve)BinaryContentManager.Singleton.Read(reader);
                
                // PounceCurveY
                _Actor.PounceCurveY = (ParisCurve)BinaryContentManager.Singleton.Read(reader);
                
                // PounceDistanceToTimeRatio
                float __PounceDistanceToTimeRatio_X = reader.ReadSingle();
                // Y is read right after X, the same order in which Write emits the two halves of
                // the Vector2.
                float __PounceDistanceToTimeRatio_Y = reader.ReadSingle();
                // The two floats become one Vector2, replacing any earlier
                // PounceDistanceToTimeRatio.
                _Actor.PounceDistanceToTimeRatio = new Vector2(__PounceDistanceToTimeRatio_X, __PounceDistanceToTimeRatio_Y);
                
                // PounceDownCurveSpeed
                _Actor.PounceDownCurveSpeed = reader.ReadSingle();
                
                // PounceDownCurveY
                _Actor.PounceDownCurveY = (ParisCurve)BinaryContentManager.Singleton.Read(reader);
                
                // PounceMinDist
                _Actor.PounceMinDist = reader.ReadSingle();
                
                // PouncePushback
                _Actor.PouncePushback = reader.ReadSingle();
                
                // PounceUpCurveSpeed
                _Actor.PounceUpCurveSpeed = reader.ReadSingle();
                
                // ProjectileShootSound
                _Actor.ProjectileShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                
                // RainProjectileAcceleration
                _Actor.RainProjectileAcceleration = reader.ReadSingle();
                
                // RainProjectileFallDelay
                _Actor.RainProjectileFallDelay = reader.ReadSingle();
                
                // RainProjectileInitialSpeed
                _Actor.RainProjectileInitialSpeed = reader.ReadSingle();
                
                // RainProjectileMaxSpeed
                _Actor.RainProjectileMaxSpeed = reader.ReadSingle();
                
                // RainProjectileSpawnDelay
                _Actor.RainProjectileSpawnDelay = reader.ReadSingle();
                
                // TailSlapPlayerTooCloseDistance
                _Actor.TailSlapPlayerTooCloseDistance = reader.ReadSingle();
                
                // TailSlapPlayerTooCloseTime
                _Actor.TailSlapPlayerTooCloseTime = reader.ReadSingle();
                
                // TailSlapRepeatDelay
                _Actor.TailSlapRepeatDelay = reader.ReadSingle();
                
                // WaterCanonSoundLoop
                _Actor.WaterCanonSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        /// <summary>
        /// writeType only reaches the base class. The NianBoss fields are written the same way
        /// regardless of it.
        /// </summary>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            // The cast fails with InvalidCastException for a non-NianBoss object, but only after
            // base.Write has already written the base data.
            NianBoss _NianBoss = (NianBoss)obj;

            // CanonParticleSystemProjectPath is written as "" when null, because
            // BinaryWriter.Write(string) throws on null. An empty path takes a single byte, the
            // zero length prefix, and it reads back as "" rather than null.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
            {
                // AttackCountThresholdHealthy
                writer.Write(_NianBoss.AttackCountThresholdHealthy);
                
                // CanonDamageSpeedThreshold
                writer.Write(_NianBoss.CanonDamageSpeedThreshold);
                
                // CanonForce
                writer.Write(_NianBoss.CanonForce);
                
                // CanonHitWallDamage
                writer.Write(_NianBoss.CanonHitWallDamage);
                
                // _NianBoss.CanonHitWallDamageType is of type WeaponType
                // CanonHitWallDamageType
                writer.Write((int)_NianBoss.CanonHitWallDamageType);
                
                // CanonParticleSystemProjectPath
                writer.Write(((_NianBoss.CanonParticleSystemProjectPath) == null ? "" : _NianBoss.CanonParticleSystemProjectPath));
                
                // CanonShootDuration
                writer.Write(_NianBoss.CanonShootDuration);
                
                // CanPounceGroundToGround
                writer.Write(_NianBoss.CanPounceGroundToGround);
                
                // DashPrepareCurveSpeed
                writer.Write(_NianBoss.DashPrepareCurveSpeed);
                
                // DashPushback
                writer.Write(_NianBoss.DashPushback);
                
                // DashSpeed
                writer.Write(_NianBoss.DashSpeed);
                
                // DashStartSound
                BinaryContentManager.Singleton.Save(writer, _NianBoss.DashStartSound, null);
                
                // DashWaitOffScreen
                writer.Write(_NianBoss.DashWaitOffScreen);
                
                // InterruptPauseOnHurt
                writer.Write(_NianBoss.InterruptPauseOnHurt);
                
                // JumpSound
                BinaryContentManager.Singleton.Save(writer, _NianBoss.JumpSound, null);
                
                // PauseBetweenPoucesDesperate
                writer.Write(_NianBoss.PauseBetweenPoucesDesperate);
                
                // PauseBetweenPoucesHealthy
                writer.Write(_NianBoss.PauseBetweenPoucesHealthy);
                
                // PauseSelectAttackDuration
                writer.Write(_NianBoss.PauseSelectAttackDuration);
                
                // PounceCurveX
                BinaryContentManager.Singleton.Save(writer, _NianBoss.PounceCurveX, null);
                
                // PounceCurveY
                BinaryContentManager.Singleton.Save(writer, _NianBoss.PounceCurveY, null);
                
                // PounceDistanceToTimeRatio
                writer.Write(_NianBoss.PounceDistanceToTimeRatio.X);
                // Y is written directly after X, and Read rebuilds the Vector2 from them in the
                // same order.
                writer.Write(_NianBoss.PounceDistanceToTimeRatio.Y);
                
                // PounceDownCurveSpeed
                writer.Write(_NianBoss.PounceDownCurveSpeed);
                
                // PounceDownCurveY
                BinaryContentManager.Singleton.Save(writer, _NianBoss.PounceDownCurveY, null);
                
                // PounceMinDist
                writer.Write(_NianBoss.PounceMinDist);
                
                // PouncePushback
                writer.Write(_NianBoss.PouncePushback);
                
                // PounceUpCurveSpeed
                writer.Write(_NianBoss.PounceUpCurveSpeed);
                
                // ProjectileShootSound
                BinaryContentManager.Singleton.Save(writer, _NianBoss.ProjectileShootSound, null);
                
                // RainProjectileAcceleration
                writer.Write(_NianBoss.RainProjectileAcceleration);
                
                // RainProjectileFallDelay
                writer.Write(_NianBoss.RainProjectileFallDelay);
                
                // RainProjectileInitialSpeed
                writer.Write(_NianBoss.RainProjectileInitialSpeed);
                
                // RainProjectileMaxSpeed
                writer.Write(_NianBoss.RainProjectileMaxSpeed);
                
                // RainProjectileSpawnDelay
                writer.Write(_NianBoss.RainProjectileSpawnDelay);
                
                // TailSlapPlayerTooCloseDistance
                writer.Write(_NianBoss.TailSlapPlayerTooCloseDistance);
                
                // TailSlapPlayerTooCloseTime
                writer.Write(_NianBoss.TailSlapPlayerTooCloseTime);
                
                // TailSlapRepeatDelay
                writer.Write(_NianBoss.TailSlapRepeatDelay);
                
                // WaterCanonSoundLoop
                BinaryContentManager.Singleton.Save(writer, _NianBoss.WaterCanonSoundLoop, null);
            }
        }
		
		/// <summary>
		/// Returns the base list with two names added: this read-writer first, then WeaponType.
		/// </summary>
		public override List<String> GetDependencies(object obj)
		{
            List<String> list = base.GetDependencies(obj);
            list.Add(typeof(NianBossReadWriter).AssemblyQualifiedName);
            // WeaponType is listed because CanonHitWallDamageType is stored as its raw Int32.
            // Casting the number back does not check that it names a defined WeaponType member, so
            // an unknown value loads without error.
            list.Add(typeof(WeaponType).AssemblyQualifiedName);
            return list;
		}

    }
}
