/*
 * Converts a RavenousBoss actor to and from a binary stream, building on the EnemyBoss
 * reader/writer. Read and Write each run the base class first for inherited state. They then
 * handle this type's own tuning values, but only while the shared static
 * ParisObject.SerializingScope is LevelState or LevelSceneStatic; in any other scope nothing
 * beyond the base data is touched. Plain numbers go through BinaryReader and BinaryWriter
 * directly, Vector2 values are split into an X float then a Y float, and sounds, curves, ranges
 * and render priorities are handed to BinaryContentManager.Singleton. The stream stores no field
 * names, so Write and Read must list the same values in the same order and run under the same
 * scope.
 */
using System;
using Paris;
using Paris.Engine;
using Paris.Engine.Types;
using Paris.Engine.Data;
using Paris.Engine.Menu;
using Paris.Engine.Audio;
using Paris.Game;
using Paris.Game.Data;
using Paris.Game.Actor;
using Paris.Game.Menu;
using Paris.Game.Levels;
using Microsoft.Xna.Framework.Graphics; 
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;


using ParisSerializer;

namespace ParisSerializer {
/// <summary>
/// Reader/writer for Paris.Game.Actor.RavenousBoss
/// </summary>
public class RavenousBossReadWriter : EnemyBossReadWriter
{
    /// <summary>
    /// Linked class. This reader/writer is meant to read/write this class.
    /// </summary>
    public override string LinkedClass()
    {
        // This names the same type that Read constructs and that both Read and Write cast obj to,
        // so the string and those casts must change together.
        return "Paris.Game.Actor.RavenousBoss";
    }
    
    /// <summary>
    /// Version. Increment this number when adding new fields.
    /// </summary>
    public override int VERSION {
        get {
            // Read and Write in this class never check this value themselves; it is a fixed
            // constant returned on every get, and whatever compares it lives outside this class.
            return 917532845;
        }
    }
    
    /// <summary>
    /// Read a RavenousBoss from a BinaryReader.
    /// </summary>
    /// <param name='reader'>A BinaryReader.</param>
    /// <param name='obj'>The object to read.</param>
    public override void Read(BinaryReader reader, ref System.Object obj) {
        // A null obj means the caller has no instance yet. A fresh RavenousBoss is created here so
        // that base.Read and the reads below fill the same object, and the ref parameter hands the
        // new instance back to the caller.
        if (obj == null) {
            obj = new global::Paris.Game.Actor.RavenousBoss(); 
        }
        
        // The base reads its own fields first because Write emits them first; reading this type's
        // fields before the base would start at the wrong byte offset.
        base.Read(reader, ref obj);
        // The explicit cast throws InvalidCastException if a non-null obj of some other type was
        // passed in.
        global::Paris.Game.Actor.RavenousBoss casted = (global::Paris.Game.Actor.RavenousBoss)obj;
        
        // This test must match the one in Write exactly, and SerializingScope must hold the same
        // value during reading as it did during writing. If Write ran in one of these two scopes
        // and Read in another, these bytes would be left unread and whatever reads next would
        // start in the middle of them. In other scopes both sides skip the whole block.
        if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LevelState || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LevelSceneStatic) {
            // ReadSingle and ReadInt32 each consume four bytes and ReadBoolean one. The order
            // below follows Write line for line, and both lists are in alphabetical order of
            // property name, which makes it easier to slot a new property into the same place in
            // both.
            casted.AttackDelay = reader.ReadSingle();
            // Vector2 values are stored as two consecutive floats, X first. For example, a
            // BackdashImpulse of (3, -1.5) occupies the eight bytes right after AttackDelay's
            // four, and the next lines rebuild it as new Vector2(3, -1.5).
            float backdashImpulseX = reader.ReadSingle();
            float backdashImpulseY = reader.ReadSingle(); 
            // The impulse is assigned as a new Vector2 built from the two floats, so both
            // components are set together from the bytes just read.
            casted.BackdashImpulse = new Microsoft.Xna.Framework.Vector2(backdashImpulseX, backdashImpulseY);
            // Sound IDs are not read with a BinaryReader primitive. BinaryContentManager.Singleton
            // reads a value in its own format from the same reader, and the cast fails if the
            // returned object is not a SoundID.
            casted.BackdashSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            casted.BattleCrySound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            // Integer weights and counts use ReadInt32 to match the four-byte integers that Write
            // emits at the same positions.
            casted.CombatActionWeightAttackPhase1 = reader.ReadInt32();
            casted.CombatActionWeightAttackPhase2 = reader.ReadInt32();
            casted.CombatActionWeightDodgePhase1 = reader.ReadInt32();
            casted.CombatActionWeightUnblockableAttack = reader.ReadInt32();
            casted.ConsecutiveAttacks = reader.ReadInt32();
            // Floats such as damage, pushback, speeds, durations and delays are read with
            // ReadSingle. Write casts each of them to System.Single, so both sides agree on four
            // bytes per value.
            casted.DiveAttackDamage = reader.ReadSingle();
            casted.DiveAttackPushback = reader.ReadSingle();
            float diveOtherSideAccelerationX = reader.ReadSingle();
            float diveOtherSideAccelerationY = reader.ReadSingle(); 
            casted.DiveOtherSideAcceleration = new Microsoft.Xna.Framework.Vector2(diveOtherSideAccelerationX, diveOtherSideAccelerationY);
            casted.DiveOtherSideHeight = reader.ReadSingle();
            casted.DiveOtherSideInitialSpeed = reader.ReadSingle();
            casted.DiveOtherSideMaxSpeed = reader.ReadSingle();
            casted.DiveOtherSideWait = reader.ReadSingle();
            casted.DiveOtherSideWeight = reader.ReadInt32();
            casted.DiveSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            casted.DiveThrowProjectileCount = reader.ReadInt32();
            float diveToPlayerAccelerationX = reader.ReadSingle();
            float diveToPlayerAccelerationY = reader.ReadSingle(); 
            casted.DiveToPlayerAcceleration = new Microsoft.Xna.Framework.Vector2(diveToPlayerAccelerationX, diveToPlayerAccelerationY);
            casted.DiveToPlayerInitialSpeed = reader.ReadSingle();
            casted.DiveToPlayerMaxSpeed = reader.ReadSingle();
            casted.DiveToPlayerWeight = reader.ReadInt32();
            // This is another content-manager value. Like every such call, it must line up with
            // the Save at the same position in Write, between DiveToPlayerWeight and
            // EndingHorsemanAppearPauseDuration.
            casted.EndingEnergyRefilleSoundLoop = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            casted.EndingHorsemanAppearPauseDuration = reader.ReadSingle();
            casted.EndingHorsemanLeaveDuration = reader.ReadSingle();
            casted.EndingHorsemanPostTalkWaitDuration = reader.ReadSingle();
            casted.EndingHorsemanTalkDuration = reader.ReadSingle();
            casted.EndingHorsemanTalkWaitDuration = reader.ReadSingle();
            casted.EndingRefillEnergyPointsPerSecond = reader.ReadSingle();
            casted.EndingSpearDestructionDuration = reader.ReadSingle();
            casted.EndingVictoryDuration = reader.ReadSingle();
            casted.EndingWeaponDropDuration = reader.ReadSingle();
            casted.FinalFormBattleCrySound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormHammerAttackCount = reader.ReadInt32();
            casted.FinalFormHammerFallAcceleration = reader.ReadSingle();
            casted.FinalFormHammerFallDelay = reader.ReadSingle();
            casted.FinalFormHammerFallInitialSpeed = reader.ReadSingle();
            casted.FinalFormHammerFallMaxSpeed = reader.ReadSingle();
            // Curves go through the same content-manager call, and the manager decides how many
            // bytes a curve takes. The position of every later field therefore depends on it
            // reading exactly what Save wrote.
            casted.FinalFormHammerMoveCurveX = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormHammerMoveCurveY = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormHammerMoveSpeed = reader.ReadSingle();
            casted.FinalFormHammersBufferDistanceInBetween = reader.ReadSingle();
            casted.FinalFormHandMoveCurveX = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormHandMoveCurveY = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormHandMoveSpeed = reader.ReadSingle();
            casted.FinalFormHeadHighPositionY = reader.ReadSingle();
            casted.FinalFormHeadMoveCurveY = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormHeadMoveSpeed = reader.ReadSingle();
            casted.FinalFormMaxHP = reader.ReadInt32();
            casted.FinalFormSpearHorizontalAttackCurve = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormSpearHorizontalAttackSpeed = reader.ReadSingle();
            casted.FinalFormSpearHorizontalMoveInPositionCurveX = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormSpearHorizontalMoveInPositionCurveY = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormSpearHorizontalMoveInPositionSpeed = reader.ReadSingle();
            casted.FinalFormSpearHorizontalRecoveryCurveX = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormSpearHorizontalRecoveryCurveY = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormSpearHorizontalRecoverySpeed = reader.ReadSingle();
            casted.FinalFormSpearVerticalAttackCurve = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormSpearVerticalAttackSpeed = reader.ReadSingle();
            casted.FinalFormSpearVerticalMoveInPositionCurveX = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormSpearVerticalMoveInPositionCurveY = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormSpearVerticalMoveInPositionSpeed = reader.ReadSingle();
            casted.FinalFormSpearVerticalRecoveryCurveX = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormSpearVerticalRecoveryCurveY = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.FinalFormSpearVerticalRecoverySpeed = reader.ReadSingle();
            casted.FinalFormSwordProjectileSpeed = reader.ReadSingle();
            casted.FinalFormSwordsPostAttackDelay = reader.ReadSingle();
            casted.FinalFormSwordsPreAttackDelay = reader.ReadSingle();
            casted.FinalFormTransitionIntroBlackScreenDuration = reader.ReadSingle();
            casted.FinalFormTransitionIntroFadeInDuration = reader.ReadSingle();
            casted.FinalFormTransitionIntroPauseDuration = reader.ReadSingle();
            float handUpPositionLeftX = reader.ReadSingle();
            float handUpPositionLeftY = reader.ReadSingle(); 
            casted.HandUpPositionLeft = new Microsoft.Xna.Framework.Vector2(handUpPositionLeftX, handUpPositionLeftY);
            float handUpPositionRightX = reader.ReadSingle();
            float handUpPositionRightY = reader.ReadSingle(); 
            casted.HandUpPositionRight = new Microsoft.Xna.Framework.Vector2(handUpPositionRightX, handUpPositionRightY);
            // This reads a single byte, and BinaryReader treats any non-zero byte as true.
            casted.InterruptPauseOnHurt = reader.ReadBoolean();
            casted.LandSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            casted.LightningSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            // OrbitDirection is an integer read with ReadInt32, while the orbit settings after it
            // are all floats.
            casted.OrbitDirection = reader.ReadInt32();
            casted.OrbitDistanceThreshold = reader.ReadSingle();
            casted.OrbitGrowthAccel = reader.ReadSingle();
            casted.OrbitGrowthMaxSpeed = reader.ReadSingle();
            casted.OrbitRadius = reader.ReadSingle();
            casted.OrbitRadiusSpears = reader.ReadSingle();
            casted.OrbitRotationAccel = reader.ReadSingle();
            casted.OrbitRotationMaxSpeed = reader.ReadSingle();
            casted.OrbitTargetInterpolateAccel = reader.ReadSingle();
            casted.OrbitTargetInterpolateMaxSpeed = reader.ReadSingle();
            casted.PauseSelectAttackDuration = reader.ReadSingle();
            // ProjectileCount is read as a Range object through the content manager, not as a
            // single integer, so its size in the stream is set by the manager's format and not by
            // this class.
            casted.ProjectileCount = (global::Paris.Engine.Types.Range)BinaryContentManager.Singleton.Read(reader);
            casted.ProjectileSpeed = reader.ReadSingle();
            float spearHandPositionLeftX = reader.ReadSingle();
            float spearHandPositionLeftY = reader.ReadSingle(); 
            casted.SpearHandPositionLeft = new Microsoft.Xna.Framework.Vector2(spearHandPositionLeftX, spearHandPositionLeftY);
            float spearHandPositionRightX = reader.ReadSingle();
            float spearHandPositionRightY = reader.ReadSingle(); 
            casted.SpearHandPositionRight = new Microsoft.Xna.Framework.Vector2(spearHandPositionRightX, spearHandPositionRightY);
            float swordHandUpPositionLeftX = reader.ReadSingle();
            float swordHandUpPositionLeftY = reader.ReadSingle(); 
            casted.SwordHandUpPositionLeft = new Microsoft.Xna.Framework.Vector2(swordHandUpPositionLeftX, swordHandUpPositionLeftY);
            float swordHandUpPositionRightX = reader.ReadSingle();
            float swordHandUpPositionRightY = reader.ReadSingle(); 
            casted.SwordHandUpPositionRight = new Microsoft.Xna.Framework.Vector2(swordHandUpPositionRightX, swordHandUpPositionRightY);
            casted.SwordThrowSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            casted.ThrowWeaponDelayFromLastAttack = reader.ReadSingle();
            // TrailPriority is cast to RenderPriorityID after the content-manager read, following
            // the same pattern as the sounds and curves.
            casted.TrailPriority = (global::Paris.Engine.Data.RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
            casted.UnblockableAttackCountThreshold = reader.ReadInt32();
            casted.WallAttachCurveSpeed = reader.ReadSingle();
            casted.WallAttachCurveX = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            casted.WallAttachCurveY = (global::Paris.Engine.Types.ParisCurve)BinaryContentManager.Singleton.Read(reader);
            // This is the last field of the block, after which the reader sits at whatever the
            // caller wrote next. A new property must be added at matching positions in both this
            // list and Write's.
            casted.WallAttachedWaitDuration = reader.ReadSingle();
        }
    }
    
    /// <summary>
    /// Write a RavenousBoss to a BinaryWriter.
    /// </summary>
    /// <param name='writer'>A BinaryWriter.</param>
    /// <param name='obj'>The object to write.</param>
    /// <param name='writeType'>Write the type of the object. Use this flag when writing to a file.</param>
    public override void Write(BinaryWriter writer, System.Object obj, bool writeType) {
        // The base writes its own fields, and handles writeType, before anything of this type,
        // which is the layout Read expects when it calls base.Read first. This method only passes
        // writeType through and does not use it itself.
        base.Write(writer, obj, writeType);
        
        // Unlike Read, Write never creates an object: obj must already be a RavenousBoss, or the
        // cast throws InvalidCastException.
        global::Paris.Game.Actor.RavenousBoss casted = (global::Paris.Game.Actor.RavenousBoss)obj;
        
        // This is the same scope test as in Read. If the scope is neither LevelState nor
        // LevelSceneStatic, only the base data reaches the stream.
        if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LevelState || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LevelSceneStatic) {
            // The System.Single casts select BinaryWriter.Write(float), which emits four bytes to
            // match ReadSingle in Read.
            writer.Write((System.Single)casted.AttackDelay);
            // Each Vector2 is written as its X float and then its Y float, eight bytes in all,
            // mirroring the two ReadSingle calls that rebuild it.
            writer.Write(casted.BackdashImpulse.X);
            writer.Write(casted.BackdashImpulse.Y);
            // Values that are not primitives, such as sounds, curves, the projectile range and the
            // trail priority, are boxed to object and handed to
            // BinaryContentManager.Singleton.Save. The matching Singleton.Read call in Read
            // consumes that output.
            BinaryContentManager.Singleton.Save(writer, (object)casted.BackdashSound);
            BinaryContentManager.Singleton.Save(writer, (object)casted.BattleCrySound);
            // No cast is used here, so the property's type picks the overload. Read takes this
            // value back with ReadInt32, so it must occupy four bytes.
            writer.Write(casted.CombatActionWeightAttackPhase1);
            writer.Write(casted.CombatActionWeightAttackPhase2);
            writer.Write(casted.CombatActionWeightDodgePhase1);
            writer.Write(casted.CombatActionWeightUnblockableAttack);
            writer.Write(casted.ConsecutiveAttacks);
            writer.Write((System.Single)casted.DiveAttackDamage);
            writer.Write((System.Single)casted.DiveAttackPushback);
            writer.Write(casted.DiveOtherSideAcceleration.X);
            writer.Write(casted.DiveOtherSideAcceleration.Y);
            writer.Write((System.Single)casted.DiveOtherSideHeight);
            writer.Write((System.Single)casted.DiveOtherSideInitialSpeed);
            writer.Write((System.Single)casted.DiveOtherSideMaxSpeed);
            writer.Write((System.Single)casted.DiveOtherSideWait);
            writer.Write(casted.DiveOtherSideWeight);
            BinaryContentManager.Singleton.Save(writer, (object)casted.DiveSound);
            writer.Write(casted.DiveThrowProjectileCount);
            writer.Write(casted.DiveToPlayerAcceleration.X);
            writer.Write(casted.DiveToPlayerAcceleration.Y);
            writer.Write((System.Single)casted.DiveToPlayerInitialSpeed);
            writer.Write((System.Single)casted.DiveToPlayerMaxSpeed);
            writer.Write(casted.DiveToPlayerWeight);
            BinaryContentManager.Singleton.Save(writer, (object)casted.EndingEnergyRefilleSoundLoop);
            writer.Write((System.Single)casted.EndingHorsemanAppearPauseDuration);
            writer.Write((System.Single)casted.EndingHorsemanLeaveDuration);
            writer.Write((System.Single)casted.EndingHorsemanPostTalkWaitDuration);
            writer.Write((System.Single)casted.EndingHorsemanTalkDuration);
            writer.Write((System.Single)casted.EndingHorsemanTalkWaitDuration);
            writer.Write((System.Single)casted.EndingRefillEnergyPointsPerSecond);
            writer.Write((System.Single)casted.EndingSpearDestructionDuration);
            writer.Write((System.Single)casted.EndingVictoryDuration);
            writer.Write((System.Single)casted.EndingWeaponDropDuration);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormBattleCrySound);
            writer.Write(casted.FinalFormHammerAttackCount);
            writer.Write((System.Single)casted.FinalFormHammerFallAcceleration);
            writer.Write((System.Single)casted.FinalFormHammerFallDelay);
            writer.Write((System.Single)casted.FinalFormHammerFallInitialSpeed);
            writer.Write((System.Single)casted.FinalFormHammerFallMaxSpeed);
            // Curves are saved through the content manager one after another, X before Y, the same
            // order Read uses to fill the X and Y curve properties.
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormHammerMoveCurveX);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormHammerMoveCurveY);
            writer.Write((System.Single)casted.FinalFormHammerMoveSpeed);
            writer.Write((System.Single)casted.FinalFormHammersBufferDistanceInBetween);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormHandMoveCurveX);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormHandMoveCurveY);
            writer.Write((System.Single)casted.FinalFormHandMoveSpeed);
            writer.Write((System.Single)casted.FinalFormHeadHighPositionY);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormHeadMoveCurveY);
            writer.Write((System.Single)casted.FinalFormHeadMoveSpeed);
            writer.Write(casted.FinalFormMaxHP);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormSpearHorizontalAttackCurve);
            writer.Write((System.Single)casted.FinalFormSpearHorizontalAttackSpeed);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormSpearHorizontalMoveInPositionCurveX);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormSpearHorizontalMoveInPositionCurveY);
            writer.Write((System.Single)casted.FinalFormSpearHorizontalMoveInPositionSpeed);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormSpearHorizontalRecoveryCurveX);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormSpearHorizontalRecoveryCurveY);
            writer.Write((System.Single)casted.FinalFormSpearHorizontalRecoverySpeed);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormSpearVerticalAttackCurve);
            writer.Write((System.Single)casted.FinalFormSpearVerticalAttackSpeed);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormSpearVerticalMoveInPositionCurveX);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormSpearVerticalMoveInPositionCurveY);
            writer.Write((System.Single)casted.FinalFormSpearVerticalMoveInPositionSpeed);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormSpearVerticalRecoveryCurveX);
            BinaryContentManager.Singleton.Save(writer, (object)casted.FinalFormSpearVerticalRecoveryCurveY);
            writer.Write((System.Single)casted.FinalFormSpearVerticalRecoverySpeed);
            writer.Write((System.Single)casted.FinalFormSwordProjectileSpeed);
            writer.Write((System.Single)casted.FinalFormSwordsPostAttackDelay);
            writer.Write((System.Single)casted.FinalFormSwordsPreAttackDelay);
            writer.Write((System.Single)casted.FinalFormTransitionIntroBlackScreenDuration);
            writer.Write((System.Single)casted.FinalFormTransitionIntroFadeInDuration);
            writer.Write((System.Single)casted.FinalFormTransitionIntroPauseDuration);
            // The hand, spear-hand and sword-hand positions each write X then Y, left before
            // right, matching the pairs of ReadSingle calls in Read.
            writer.Write(casted.HandUpPositionLeft.X);
            writer.Write(casted.HandUpPositionLeft.Y);
            writer.Write(casted.HandUpPositionRight.X);
            writer.Write(casted.HandUpPositionRight.Y);
            // BinaryWriter.Write(bool) emits a single byte, one for true and zero for false, which
            // ReadBoolean reads back.
            writer.Write(casted.InterruptPauseOnHurt);
            BinaryContentManager.Singleton.Save(writer, (object)casted.LandSound);
            BinaryContentManager.Singleton.Save(writer, (object)casted.LightningSound);
            writer.Write(casted.OrbitDirection);
            writer.Write((System.Single)casted.OrbitDistanceThreshold);
            writer.Write((System.Single)casted.OrbitGrowthAccel);
            writer.Write((System.Single)casted.OrbitGrowthMaxSpeed);
            writer.Write((System.Single)casted.OrbitRadius);
            writer.Write((System.Single)casted.OrbitRadiusSpears);
            writer.Write((System.Single)casted.OrbitRotationAccel);
            writer.Write((System.Single)casted.OrbitRotationMaxSpeed);
            writer.Write((System.Single)casted.OrbitTargetInterpolateAccel);
            writer.Write((System.Single)casted.OrbitTargetInterpolateMaxSpeed);
            writer.Write((System.Single)casted.PauseSelectAttackDuration);
            // ProjectileCount goes through Save as an object rather than through writer.Write,
            // matching the Range cast on the reading side.
            BinaryContentManager.Singleton.Save(writer, (object)casted.ProjectileCount);
            writer.Write((System.Single)casted.ProjectileSpeed);
            writer.Write(casted.SpearHandPositionLeft.X);
            writer.Write(casted.SpearHandPositionLeft.Y);
            writer.Write(casted.SpearHandPositionRight.X);
            writer.Write(casted.SpearHandPositionRight.Y);
            writer.Write(casted.SwordHandUpPositionLeft.X);
            writer.Write(casted.SwordHandUpPositionLeft.Y);
            writer.Write(casted.SwordHandUpPositionRight.X);
            writer.Write(casted.SwordHandUpPositionRight.Y);
            BinaryContentManager.Singleton.Save(writer, (object)casted.SwordThrowSound);
            writer.Write((System.Single)casted.ThrowWeaponDelayFromLastAttack);
            // TrailPriority is saved as an object and cast back to RenderPriorityID on the reading
            // side.
            BinaryContentManager.Singleton.Save(writer, (object)casted.TrailPriority);
            writer.Write(casted.UnblockableAttackCountThreshold);
            writer.Write((System.Single)casted.WallAttachCurveSpeed);
            BinaryContentManager.Singleton.Save(writer, (object)casted.WallAttachCurveX);
            BinaryContentManager.Singleton.Save(writer, (object)casted.WallAttachCurveY);
            // The block ends here. Any property added to this class must go in the same relative
            // position here and in Read, or every field after it shifts.
            writer.Write((System.Single)casted.WallAttachedWaitDuration);
        }
    }
    
    /// <summary>
    /// Get the dependencies of the object, including this reader/writer.
    /// </summary>
    public override List<string> GetDependencies(object obj) {
        List<string> result = base.GetDependencies(obj);
        // The assembly-qualified name of this reader/writer is added after the base list, so the
        // dependencies hold the base ones and then this type.
        result.Add(typeof(RavenousBossReadWriter).AssemblyQualifiedName);
        // The returned list is the one base.GetDependencies produced, with this type's name
        // appended. List.Add does not check for duplicates, so if the base list already held the
        // same name it would appear twice.
        return result;
    }
}
}
