/*
 * Handles binary serialization for BoeoeggBoss, appending a block of boss tuning values after the
 * EnemyBossReadWriter data. Read and Write walk the same field list in the same order. They use
 * ReadInt32/ReadSingle/ReadBoolean against the matching writer.Write overloads for primitives, and
 * BinaryContentManager.Singleton for SoundID and ParisCurve values. The block is present only when
 * SerializingScope is serializable or property_tool, and both methods test that condition the same
 * way, so a reader and writer working under different scopes disagree about where the block ends.
 */
using System.IO;
using Paris.Game.Actor;
using System.Collections.Generic;
using Paris.Engine;
using static Paris.Engine.GameObjectAttributes;
using Microsoft.Xna.Framework;
using Paris.Engine.Types;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    /// <summary>
    /// Each override defers to the enemy boss serializer first, so inherited fields always come
    /// before the Boeoegg-specific ones in the stream.
    /// </summary>
    public class BoeoeggBossReadWriter : EnemyBossReadWriter
    {
        public override string LinkedClass()
        {
            // Names the same type that Read constructs and that both methods cast to.
            return "Paris.Game.Actor.BoeoeggBoss";
        }
        public override int VERSION
        {
            get { return -1310558713; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            
            // A null obj makes Read construct the boss. Otherwise the supplied instance is filled,
            // and the ref parameter returns it either way.
            if (obj == null)
                obj = new BoeoeggBoss();
            // Base fields must be consumed before this block because Write emits them first.
            base.Read(reader, ref obj);
            var o = (BoeoeggBoss)obj;
            // Must stay identical to the check in Write. A mismatch leaves the stream position
            // wrong for everything after this block.
            if (ParisObject.SerializingScope == PropertyScope.serializable || ParisObject.SerializingScope == PropertyScope.property_tool)
            {
                // Both attack thresholds are Int32 values, four bytes each, read in the order
                // Desperate then Healthy. Swapping the two reads would silently exchange their
                // values, since the widths match.
                o.AttackCountThresholdDesperate = reader.ReadInt32();
                o.AttackCountThresholdHealthy = reader.ReadInt32();
                // Sounds are nested values read by the content manager. The cast throws if the
                // stored object is not a SoundID.
                o.BallFormSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.BallRevertSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.BallSpinningSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.BounceSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.ExplodeBouldersAcceleration = reader.ReadSingle();
                o.ExplodeBouldersInitialSpeed = reader.ReadSingle();
                o.ExplodeBouldersMaxSpeed = reader.ReadSingle();
                o.ExplodeHPLostThreshold = reader.ReadSingle();
                o.ExplodeSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.InterruptPauseOnHurt = reader.ReadBoolean();
                o.JumpBallPushback = reader.ReadSingle();
                // The jump curves are read X then Y as two separate nested values.
                o.JumpCurveX = (ParisCurve)BinaryContentManager.Singleton.Read(reader);//ParisCurveReadWriter
                o.JumpCurveY = (ParisCurve)BinaryContentManager.Singleton.Read(reader);//ParisCurveReadWriter
                o.JumpDuration = reader.ReadSingle();
                o.JumpHeight = reader.ReadSingle();
                o.PauseSelectAttackDuration = reader.ReadSingle();
                o.ProjectileAbortDamageThreshold = reader.ReadSingle();
                o.ProjectileBallShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.ProjectileDelayBetweenWaves = reader.ReadSingle();
                // Each flag is one byte, matching BinaryWriter.Write(bool).
                o.ProjectilesAreBallsSpawnedInOrder = reader.ReadBoolean();
                o.ProjectilesAreSpearsSpawnedInOrder = reader.ReadBoolean();
                // Max is stored before Min for every count pair here. Reversing the two calls
                // would not fail, but it would swap each pair's bounds, for example giving Max 2
                // and Min 5 when 5 and 2 were written.
                o.ProjectilesBallsCountMax = reader.ReadInt32();
                o.ProjectilesBallsCountMin = reader.ReadInt32();
                o.ProjectilesBallsGravity = reader.ReadSingle();
                o.ProjectilesBallsThrowDelay = reader.ReadSingle();
                o.ProjectilesBouldersCountMax = reader.ReadInt32();
                o.ProjectilesBouldersCountMin = reader.ReadInt32();
                o.ProjectilesBouldersThrowDelay = reader.ReadSingle();
                o.ProjectileShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.ProjectileSpearShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.ProjectilesSpearsCountMax = reader.ReadInt32();
                o.ProjectilesSpearsCountMin = reader.ReadInt32();
                o.ProjectilesSpearsSpeed = reader.ReadSingle();
                o.ProjectilesSpearsThrowDelay = reader.ReadSingle();
                // The Desperate and Healthy variants are separate Int32 fields, always in that
                // order.
                o.ProjectilesWavesCountDesperate = reader.ReadInt32();
                o.ProjectilesWavesCountHealthy = reader.ReadInt32();
                o.RollAcceleration = reader.ReadSingle();
                // RollCount values are Int32, but the neighbouring roll distances and speeds are
                // singles. Each read must keep the property's width.
                o.RollCountDesperate = reader.ReadInt32();
                o.RollCountHealthy = reader.ReadInt32();
                o.RollDistanceToEdgeForDirChange = reader.ReadSingle();
                o.RollMinimumDistanceToEdge = reader.ReadSingle();
                o.RollSpeed = reader.ReadSingle();
                o.RollVerticalSpeedImpulse = reader.ReadSingle();
                o.StompPlayerCloseAttackDelay = reader.ReadSingle();
                o.StompPlayerCloseDistance = reader.ReadSingle();
                o.StompPushback = reader.ReadSingle();
                o.ThrowStateSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                o.ThrowStateStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);//SoundIDReadWriter
                // The walk durations are four singles in the order Max Desperate, Max Healthy, Min
                // Desperate, Min Healthy. This is the last field of the block, and new fields need
                // the same slot in Write.
                o.WalkDurationMaxDesperate = reader.ReadSingle();
                o.WalkDurationMaxHealthy = reader.ReadSingle();
                o.WalkDurationMinDesperate = reader.ReadSingle();
                o.WalkDurationMinHealthy = reader.ReadSingle();
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            
            // Base data is written first to mirror Read. writeType is only forwarded.
            base.Write(writer, obj, writeType);
            var o = (BoeoeggBoss)obj;
            // Same condition as Read, so both sides agree on whether the block exists.
            if (ParisObject.SerializingScope == PropertyScope.serializable || ParisObject.SerializingScope == PropertyScope.property_tool)
            {
                // writer.Write picks its overload from each property's type. An int property
                // writes four bytes, which ReadInt32 in Read expects at this position.
                writer.Write(o.AttackCountThresholdDesperate);
                writer.Write(o.AttackCountThresholdHealthy);
                // Sound and curve values are saved through the content manager, which Read's
                // content-manager calls then consume.
                BinaryContentManager.Singleton.Save(writer, o.BallFormSound); //SoundIDReadWriter
                BinaryContentManager.Singleton.Save(writer, o.BallRevertSound); //SoundIDReadWriter
                BinaryContentManager.Singleton.Save(writer, o.BallSpinningSoundLoop); //SoundIDReadWriter
                BinaryContentManager.Singleton.Save(writer, o.BounceSound); //SoundIDReadWriter
                writer.Write(o.ExplodeBouldersAcceleration);
                writer.Write(o.ExplodeBouldersInitialSpeed);
                writer.Write(o.ExplodeBouldersMaxSpeed);
                writer.Write(o.ExplodeHPLostThreshold);
                BinaryContentManager.Singleton.Save(writer, o.ExplodeSound); //SoundIDReadWriter
                writer.Write(o.InterruptPauseOnHurt);
                writer.Write(o.JumpBallPushback);
                // Curves are saved X first, then Y, matching the read order.
                BinaryContentManager.Singleton.Save(writer, o.JumpCurveX); //ParisCurveReadWriter
                BinaryContentManager.Singleton.Save(writer, o.JumpCurveY); //ParisCurveReadWriter
                writer.Write(o.JumpDuration);
                writer.Write(o.JumpHeight);
                writer.Write(o.PauseSelectAttackDuration);
                writer.Write(o.ProjectileAbortDamageThreshold);
                BinaryContentManager.Singleton.Save(writer, o.ProjectileBallShootSound); //SoundIDReadWriter
                writer.Write(o.ProjectileDelayBetweenWaves);
                writer.Write(o.ProjectilesAreBallsSpawnedInOrder);
                writer.Write(o.ProjectilesAreSpearsSpawnedInOrder);
                // Max is written before Min, the order Read relies on.
                writer.Write(o.ProjectilesBallsCountMax);
                writer.Write(o.ProjectilesBallsCountMin);
                writer.Write(o.ProjectilesBallsGravity);
                writer.Write(o.ProjectilesBallsThrowDelay);
                writer.Write(o.ProjectilesBouldersCountMax);
                writer.Write(o.ProjectilesBouldersCountMin);
                writer.Write(o.ProjectilesBouldersThrowDelay);
                BinaryContentManager.Singleton.Save(writer, o.ProjectileShootSound); //SoundIDReadWriter
                BinaryContentManager.Singleton.Save(writer, o.ProjectileSpearShootSound); //SoundIDReadWriter
                writer.Write(o.ProjectilesSpearsCountMax);
                writer.Write(o.ProjectilesSpearsCountMin);
                writer.Write(o.ProjectilesSpearsSpeed);
                writer.Write(o.ProjectilesSpearsThrowDelay);
                writer.Write(o.ProjectilesWavesCountDesperate);
                writer.Write(o.ProjectilesWavesCountHealthy);
                writer.Write(o.RollAcceleration);
                writer.Write(o.RollCountDesperate);
                writer.Write(o.RollCountHealthy);
                writer.Write(o.RollDistanceToEdgeForDirChange);
                writer.Write(o.RollMinimumDistanceToEdge);
                writer.Write(o.RollSpeed);
                writer.Write(o.RollVerticalSpeedImpulse);
                writer.Write(o.StompPlayerCloseAttackDelay);
                writer.Write(o.StompPlayerCloseDistance);
                writer.Write(o.StompPushback);
                BinaryContentManager.Singleton.Save(writer, o.ThrowStateSoundLoop); //SoundIDReadWriter
                BinaryContentManager.Singleton.Save(writer, o.ThrowStateStartSound); //SoundIDReadWriter
                // Final writes of the block. They must end at the same field as Read, or the next
                // object in the stream starts at the wrong offset.
                writer.Write(o.WalkDurationMaxDesperate);
                writer.Write(o.WalkDurationMaxHealthy);
                writer.Write(o.WalkDurationMinDesperate);
                writer.Write(o.WalkDurationMinHealthy);
            }
        }
        public override List<string> GetDependencies(object obj)
        {
            var l = base.GetDependencies(obj);
            // Adds this writer's assembly-qualified name to the base list and returns that list.
            l.Add(typeof(BoeoeggBossReadWriter).AssemblyQualifiedName);
            return l;
        }
    }
}
