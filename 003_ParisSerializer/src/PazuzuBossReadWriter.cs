/*
 * Converts a Paris.Game.Actor.PazuzuBoss to and from a binary stream, adding its own fields after
 * the ones EnemyBossReadWriter handles. Read and Write each call the base first, so the base's
 * bytes come first in the stream. Then, only when the static ParisObject.SerializingScope is
 * AllProperties or NonCatProperties, they handle one fixed sequence of floats, ints, vectors and
 * BinaryContentManager values. Read must take the fields in exactly the order Write produces them,
 * and the scope must give the same answer on both sides, because nothing in the stream marks where
 * one field ends. GetDependencies extends the base's list with this read-writer's
 * assembly-qualified name.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;


using Paris.Engine;
using Paris.Engine.Types;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    /// <summary>
    /// Holds no state of its own; each member overrides the base read-writer, and the handled type
    /// is fixed by LinkedClass and by the casts in Read and Write.
    /// </summary>
    public class PazuzuBossReadWriter : EnemyBossReadWriter
    {
        /// <summary>
        /// Returns the full name of the game class this read-writer handles; it names the same type
        /// that Read constructs and that both Read and Write cast to.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.PazuzuBoss";
        }

        /// <summary>
        /// A fixed integer reported for this read-writer; it does not depend on the object or on
        /// the serializing scope.
        /// </summary>
        public override int VERSION
        {
            get
            {
                return 268860123;
            }
        }

        /// <summary>
        /// Fills obj from the stream, or first creates a fresh PazuzuBoss when obj is null; obj is
        /// passed by ref so a newly created instance reaches the caller.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Game.Actor.PazuzuBoss();
            // Base fields come first in the stream because Write calls base.Write first, so they
            // must be read before this class's block, or every value below would be shifted.
            base.Read(reader, ref obj);
            // This cast throws InvalidCastException if the caller passed a non-null object of
            // another type.
            Paris.Game.Actor.PazuzuBoss AsMyClass = (Paris.Game.Actor.PazuzuBoss)obj;

            // For any other scope the block is skipped, and these properties keep whatever the
            // instance already held; Write uses the same test, so reader and writer must run under
            // matching scopes.
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AllProperties ||
                Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.NonCatProperties)
            {
                // BinaryContentManager decodes a value in a format it manages and returns it as
                // object, hence the SoundID cast; Write stores it with Save at the same position.
                AsMyClass.AppearOnScreenSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                // From BounceDecelX through BounceVerticalReboundMultiplier the stream holds 2
                // floats, a Vector3, 3 floats and another Vector3: 11 floats, or 44 bytes.
                AsMyClass.BounceDecelX = reader.ReadSingle();
                AsMyClass.BounceDownAttackImpulseY = reader.ReadSingle();
                // Vector3 values are stored as three separate 4-byte floats, X then Y then Z, 12
                // bytes in all, and rebuilt here from those components.
                float BounceHorizontalReboundMultiplier_X = reader.ReadSingle();
                float BounceHorizontalReboundMultiplier_Y = reader.ReadSingle();
                float BounceHorizontalReboundMultiplier_Z = reader.ReadSingle();
                AsMyClass.BounceHorizontalReboundMultiplier = new Microsoft.Xna.Framework.Vector3(BounceHorizontalReboundMultiplier_X, BounceHorizontalReboundMultiplier_Y, BounceHorizontalReboundMultiplier_Z);
                AsMyClass.BounceImpulseX = reader.ReadSingle();
                AsMyClass.BounceNormalAttackImpulseY = reader.ReadSingle();
                AsMyClass.BounceVerticalReboundMinSpeedX = reader.ReadSingle();
                float BounceVerticalReboundMultiplier_X = reader.ReadSingle();
                float BounceVerticalReboundMultiplier_Y = reader.ReadSingle();
                float BounceVerticalReboundMultiplier_Z = reader.ReadSingle();
                AsMyClass.BounceVerticalReboundMultiplier = new Microsoft.Xna.Framework.Vector3(BounceVerticalReboundMultiplier_X, BounceVerticalReboundMultiplier_Y, BounceVerticalReboundMultiplier_Z);
                // CoilBackPriority goes through BinaryContentManager like the sound values and is
                // then cast to RenderPriorityID.
                AsMyClass.CoilBackPriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.CoilRollAngleSpeed = reader.ReadSingle();
                AsMyClass.CoilRollBaseY = reader.ReadSingle();
                AsMyClass.CoilRollPositionSpeed = reader.ReadSingle();
                AsMyClass.CoilRollRadius = reader.ReadSingle();
                AsMyClass.FireballSpawnSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.FireDropAppearDuration = reader.ReadSingle();
                // Vector2 values take two floats, 8 bytes, with X before Y.
                float FireDropArcRadiusScale_X = reader.ReadSingle();
                float FireDropArcRadiusScale_Y = reader.ReadSingle();
                AsMyClass.FireDropArcRadiusScale = new Microsoft.Xna.Framework.Vector2(FireDropArcRadiusScale_X, FireDropArcRadiusScale_Y);
                AsMyClass.FireDropBaseY = reader.ReadSingle();
                AsMyClass.FireDropPostWaitDuration = reader.ReadSingle();
                // The projectile count is an Int32 in the stream; reading it with ReadSingle would
                // consume the same 4 bytes but misread them.
                AsMyClass.FireDropProjectileCount = reader.ReadInt32();
                AsMyClass.FireDropProjectileFallAccel = reader.ReadSingle();
                AsMyClass.FireDropProjectileFallMaxSpeed = reader.ReadSingle();
                AsMyClass.FireDropProjectileInitialDelay = reader.ReadSingle();
                AsMyClass.FireDropProjectileInterval = reader.ReadSingle();
                // FirstPartSpacing, LastPartSpacing and PartSpacing are Int32 values, not floats,
                // and are not stored next to each other.
                AsMyClass.FirstPartSpacing = reader.ReadInt32();
                AsMyClass.FlyOffSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                float GiantIdleOffset_X = reader.ReadSingle();
                float GiantIdleOffset_Y = reader.ReadSingle();
                float GiantIdleOffset_Z = reader.ReadSingle();
                AsMyClass.GiantIdleOffset = new Microsoft.Xna.Framework.Vector3(GiantIdleOffset_X, GiantIdleOffset_Y, GiantIdleOffset_Z);
                AsMyClass.LastPartSpacing = reader.ReadInt32();
                AsMyClass.PartSpacing = reader.ReadInt32();
                // The two HP ratios are plain floats; no range is checked here, so any written
                // value comes back unchanged.
                AsMyClass.Phase2RequiredHPRatio = reader.ReadSingle();
                AsMyClass.Phase3RequiredHPRatio = reader.ReadSingle();
                AsMyClass.PlungeFallDuration = reader.ReadSingle();
                AsMyClass.PlungeFallWidth = reader.ReadSingle();
                AsMyClass.PlungeIdleWaveScaleMax = reader.ReadSingle();
                AsMyClass.PlungeIdleWaveSpeed = reader.ReadSingle();
                AsMyClass.PlungeRiseDuration = reader.ReadSingle();
                AsMyClass.PlungeRiseHeight = reader.ReadSingle();
                AsMyClass.PlungeRiseWidth = reader.ReadSingle();
                AsMyClass.ScorpionStingAngleEnd = reader.ReadSingle();
                AsMyClass.ScorpionStingBaseY = reader.ReadSingle();
                AsMyClass.ScorpionStingEndRatio = reader.ReadSingle();
                AsMyClass.ScorpionStingHoldDuration = reader.ReadSingle();
                AsMyClass.ScorpionStingMoveDuration = reader.ReadSingle();
                AsMyClass.ScorpionStingOutroDuration = reader.ReadSingle();
                float ScorpionStingRadiusScale_X = reader.ReadSingle();
                float ScorpionStingRadiusScale_Y = reader.ReadSingle();
                AsMyClass.ScorpionStingRadiusScale = new Microsoft.Xna.Framework.Vector2(ScorpionStingRadiusScale_X, ScorpionStingRadiusScale_Y);
                AsMyClass.ScorpionStingSpiralRadiusEnd = reader.ReadSingle();
                AsMyClass.ScorpionStingSpiralRadiusStart = reader.ReadSingle();
                AsMyClass.ScorpionStingWarningBounceRatio = reader.ReadSingle();
                AsMyClass.ScorpionStingWarningDuration = reader.ReadSingle();
                // Five BinaryContentManager sound values in a row, in the same order as the five
                // Save calls in Write.
                AsMyClass.StatueBreakSound1 = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.StatueBreakSound2 = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.TailAttackImpactSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.TailAttackWarningSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.WindAttackSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);
                AsMyClass.WingPushAppearDuration = reader.ReadSingle();
                AsMyClass.WingPushArcAngleEnd = reader.ReadSingle();
                AsMyClass.WingPushBaseY = reader.ReadSingle();
                AsMyClass.WingPushIdleWaveScaleMax = reader.ReadSingle();
                AsMyClass.WingPushIdleWaveSpeed = reader.ReadSingle();
                AsMyClass.WingPushLoopCount = reader.ReadInt32();
                AsMyClass.WingPushOutroDuration = reader.ReadSingle();
                // Vector2 stored as X then Y and rebuilt from the two floats.
                float WingPushParticleSpawnOffset_X = reader.ReadSingle();
                float WingPushParticleSpawnOffset_Y = reader.ReadSingle();
                AsMyClass.WingPushParticleSpawnOffset = new Microsoft.Xna.Framework.Vector2(WingPushParticleSpawnOffset_X, WingPushParticleSpawnOffset_Y);
                AsMyClass.WingPushPassiveSpeed = reader.ReadSingle();
                float WingPushRadiusScale_X = reader.ReadSingle();
                float WingPushRadiusScale_Y = reader.ReadSingle();
                AsMyClass.WingPushRadiusScale = new Microsoft.Xna.Framework.Vector2(WingPushRadiusScale_X, WingPushRadiusScale_Y);
            }
        }

        /// <summary>
        /// Writes obj in the layout Read expects: first the base fields through base.Write, then,
        /// under the same scope test, this class's fields in the same order; writeType is only
        /// forwarded to the base.
        /// </summary>
        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            // This cast throws InvalidCastException if obj is not a PazuzuBoss.
            Paris.Game.Actor.PazuzuBoss AsMyClass = (Paris.Game.Actor.PazuzuBoss)obj;
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.AllProperties ||
                Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.NonCatProperties)
            {
                // Save encodes the value in the form that BinaryContentManager.Read decodes at the
                // matching position in Read.
                BinaryContentManager.Singleton.Save(writer, AsMyClass.AppearOnScreenSound);
                writer.Write(AsMyClass.BounceDecelX);
                writer.Write(AsMyClass.BounceDownAttackImpulseY);
                // Each vector component is written on its own, X, Y, Z, matching the three
                // ReadSingle calls in Read.
                writer.Write(AsMyClass.BounceHorizontalReboundMultiplier.X);
                writer.Write(AsMyClass.BounceHorizontalReboundMultiplier.Y);
                writer.Write(AsMyClass.BounceHorizontalReboundMultiplier.Z);
                writer.Write(AsMyClass.BounceImpulseX);
                writer.Write(AsMyClass.BounceNormalAttackImpulseY);
                writer.Write(AsMyClass.BounceVerticalReboundMinSpeedX);
                writer.Write(AsMyClass.BounceVerticalReboundMultiplier.X);
                writer.Write(AsMyClass.BounceVerticalReboundMultiplier.Y);
                writer.Write(AsMyClass.BounceVerticalReboundMultiplier.Z);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.CoilBackPriority);
                writer.Write(AsMyClass.CoilRollAngleSpeed);
                writer.Write(AsMyClass.CoilRollBaseY);
                writer.Write(AsMyClass.CoilRollPositionSpeed);
                writer.Write(AsMyClass.CoilRollRadius);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.FireballSpawnSound);
                writer.Write(AsMyClass.FireDropAppearDuration);
                writer.Write(AsMyClass.FireDropArcRadiusScale.X);
                writer.Write(AsMyClass.FireDropArcRadiusScale.Y);
                writer.Write(AsMyClass.FireDropBaseY);
                writer.Write(AsMyClass.FireDropPostWaitDuration);
                // Written with the Int32 overload, 4 bytes, and read back with ReadInt32.
                writer.Write(AsMyClass.FireDropProjectileCount);
                writer.Write(AsMyClass.FireDropProjectileFallAccel);
                writer.Write(AsMyClass.FireDropProjectileFallMaxSpeed);
                writer.Write(AsMyClass.FireDropProjectileInitialDelay);
                writer.Write(AsMyClass.FireDropProjectileInterval);
                writer.Write(AsMyClass.FirstPartSpacing);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.FlyOffSound);
                writer.Write(AsMyClass.GiantIdleOffset.X);
                writer.Write(AsMyClass.GiantIdleOffset.Y);
                writer.Write(AsMyClass.GiantIdleOffset.Z);
                writer.Write(AsMyClass.LastPartSpacing);
                writer.Write(AsMyClass.PartSpacing);
                writer.Write(AsMyClass.Phase2RequiredHPRatio);
                writer.Write(AsMyClass.Phase3RequiredHPRatio);
                writer.Write(AsMyClass.PlungeFallDuration);
                writer.Write(AsMyClass.PlungeFallWidth);
                writer.Write(AsMyClass.PlungeIdleWaveScaleMax);
                writer.Write(AsMyClass.PlungeIdleWaveSpeed);
                writer.Write(AsMyClass.PlungeRiseDuration);
                writer.Write(AsMyClass.PlungeRiseHeight);
                writer.Write(AsMyClass.PlungeRiseWidth);
                writer.Write(AsMyClass.ScorpionStingAngleEnd);
                writer.Write(AsMyClass.ScorpionStingBaseY);
                writer.Write(AsMyClass.ScorpionStingEndRatio);
                writer.Write(AsMyClass.ScorpionStingHoldDuration);
                writer.Write(AsMyClass.ScorpionStingMoveDuration);
                writer.Write(AsMyClass.ScorpionStingOutroDuration);
                writer.Write(AsMyClass.ScorpionStingRadiusScale.X);
                writer.Write(AsMyClass.ScorpionStingRadiusScale.Y);
                writer.Write(AsMyClass.ScorpionStingSpiralRadiusEnd);
                writer.Write(AsMyClass.ScorpionStingSpiralRadiusStart);
                writer.Write(AsMyClass.ScorpionStingWarningBounceRatio);
                writer.Write(AsMyClass.ScorpionStingWarningDuration);
                // The five sound values follow in the order in which Read takes them.
                BinaryContentManager.Singleton.Save(writer, AsMyClass.StatueBreakSound1);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.StatueBreakSound2);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.TailAttackImpactSound);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.TailAttackWarningSound);
                BinaryContentManager.Singleton.Save(writer, AsMyClass.WindAttackSoundLoop);
                writer.Write(AsMyClass.WingPushAppearDuration);
                writer.Write(AsMyClass.WingPushArcAngleEnd);
                writer.Write(AsMyClass.WingPushBaseY);
                writer.Write(AsMyClass.WingPushIdleWaveScaleMax);
                writer.Write(AsMyClass.WingPushIdleWaveSpeed);
                // The loop count is an Int32, written between two floats.
                writer.Write(AsMyClass.WingPushLoopCount);
                writer.Write(AsMyClass.WingPushOutroDuration);
                writer.Write(AsMyClass.WingPushParticleSpawnOffset.X);
                writer.Write(AsMyClass.WingPushParticleSpawnOffset.Y);
                writer.Write(AsMyClass.WingPushPassiveSpeed);
                writer.Write(AsMyClass.WingPushRadiusScale.X);
                writer.Write(AsMyClass.WingPushRadiusScale.Y);
            }
        }

        /// <summary>
        /// Returns the list from the base class with this read-writer's assembly-qualified type
        /// name appended, so this name comes after any names the base added.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> tmp = base.GetDependencies(obj);
            tmp.Add(typeof(PazuzuBossReadWriter).AssemblyQualifiedName);
            return tmp;
        }
    }
}
