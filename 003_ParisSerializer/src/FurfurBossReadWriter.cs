/*
 * Moves a FurfurBoss's own tuning values to and from a binary stream, on top of the inherited part
 * that EnemyBossReadWriter handles. Read and Write each call the base first. They then handle two
 * blocks chosen by the static ParisObject.SerializingScope: the position lists, fly movement and
 * goblin patrol zone go under DESIGNER or SHARED, and the attack timings, damage, paths, sounds
 * and offsets go under DESIGNER or GAMECODE. The stream has no field tags, so Read must take
 * values in exactly the order and types Write produced them, under the same scope value.
 * GetDependencies adds this read-writer's assembly-qualified type name to the base list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using static Paris.Engine.GameObjectAttributes;

namespace ParisSerializer
{
    public class FurfurBossReadWriter : EnemyBossReadWriter
    {
        #region Methods
        /// <summary>
        /// Names the game class this read-writer handles as a full type-name string rather than
        /// through typeof.
        /// </summary>
        public override string LinkedClass() { return "Paris.Game.Actor.FurfurBoss"; }
        /// <summary>
        /// Constant returned on every call; nothing in this file compares or checks it.
        /// </summary>
        public override int VERSION { get { return -1576958562; } }
        /// <summary>
        /// Fills obj from the stream. A null obj is replaced by a new FurfurBoss, which goes back
        /// to the caller through the ref parameter; otherwise the caller's instance is filled in
        /// place. The cast after base.Read throws InvalidCastException if obj is not then a
        /// FurfurBoss.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new FurfurBoss();
            // Inherited fields come first in the stream, as Write also calls the base before
            // writing its own fields. Changing that order in only one of the two methods would
            // misalign every later read.
            base.Read(reader, ref obj);
            FurfurBoss Info = (FurfurBoss)obj;

            
            // SHARED reads only this block and GAMECODE only the later one, while DESIGNER reads
            // both in this order. Any other scope value reads nothing past the base data.
            if(ParisObject.SerializingScope == PropertyScope.DESIGNER || ParisObject.SerializingScope == PropertyScope.SHARED)
            {
                // Lists are stored as an Int32 count followed by X then Y as Single for each item,
                // so a count of 2 takes 4 + 2×8 = 20 bytes. A count of zero or below reads no
                // items. Items are added with Add, so anything the list already holds stays ahead
                // of them.
                int diamondSummonPositionsCount = reader.ReadInt32();
                for (int i = 0; i < diamondSummonPositionsCount; i++)
                {
                    PropertyVector2 diamondSummonPositionsItem = new PropertyVector2();
                    diamondSummonPositionsItem.X = reader.ReadSingle();
                    diamondSummonPositionsItem.Y = reader.ReadSingle();
                    Info.DiamondSummonPositions.Add(diamondSummonPositionsItem);
                }

                // Three Singles in the order accel, angular speed, max speed, as Write stores
                // them.
                Info.FlyMovementAccel = reader.ReadSingle();

                Info.FlyMovementAngularSpeed = reader.ReadSingle();

                Info.FlyMovementMaxSpeed = reader.ReadSingle();

                // The patrol zone is stored as four Int32 values, X, Y, Width, Height, and rebuilt
                // with the XNA Rectangle constructor in that same argument order.
                int goblinCannonPatrolZoneX = reader.ReadInt32();
                int goblinCannonPatrolZoneY = reader.ReadInt32();
                int goblinCannonPatrolZoneWidth = reader.ReadInt32();
                int goblinCannonPatrolZoneHeight = reader.ReadInt32();
                Info.GoblinCannonPatrolZone = new Microsoft.Xna.Framework.Rectangle(goblinCannonPatrolZoneX, goblinCannonPatrolZoneY, goblinCannonPatrolZoneWidth, goblinCannonPatrolZoneHeight);

                // Same count-then-pairs layout as the diamond positions. This list ends the SHARED
                // block, and under DESIGNER the GAMECODE block follows it directly.
                int starClonePositionsCount = reader.ReadInt32();
                for (int i = 0; i < starClonePositionsCount; i++)
                {
                    PropertyVector2 starClonePositionsItem = new PropertyVector2();
                    starClonePositionsItem.X = reader.ReadSingle();
                    starClonePositionsItem.Y = reader.ReadSingle();
                    Info.StarClonePositions.Add(starClonePositionsItem);
                }

            }
            // The second block, present for DESIGNER and GAMECODE. Under GAMECODE alone it comes
            // right after the base data.
            if(ParisObject.SerializingScope == PropertyScope.DESIGNER || ParisObject.SerializingScope == PropertyScope.GAMECODE)
            {
                Info.CircleInitialAppearDuration = reader.ReadSingle();

                Info.CircleLaserDamage = reader.ReadSingle();

                // Values such as RenderPriorityID, Range and SoundID go through
                // BinaryContentManager.Singleton, which returns an object. The cast throws
                // InvalidCastException if that object is not of the named type, and Write must use
                // BinaryContentManager.Singleton.Save at the same position.
                Info.CircleLaserPriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);

                Info.CircleLaserRotationSpeed = reader.ReadSingle();

                Info.CircleLaserStartOffset = reader.ReadSingle();

                Info.CirclePostTimeLimitWait = reader.ReadSingle();

                Info.CircleTimeLimit = reader.ReadSingle();

                Info.DiamondSummonInitialDelay = (Range)BinaryContentManager.Singleton.Read(reader);

                
                // Strings are length-prefixed by BinaryWriter and BinaryReader. Write stores a
                // null path as an empty string, so a path that was null reads back as an empty
                // string, not null.
                Info.DiamondSummonJokePath = reader.ReadString();

                
                Info.DiamondSummonPath = reader.ReadString();

                
                Info.DiamondSummonPath2 = reader.ReadString();

                
                Info.DiamondSummonPath3 = reader.ReadString();

                
                Info.DiamondSummonPath4 = reader.ReadString();

                
                Info.DiamondSummonPath5 = reader.ReadString();

                Info.DiamondTimeLimit = reader.ReadSingle();

                Info.GoblinCannonFlyAcrossAccel = reader.ReadSingle();

                Info.GoblinCannonFlyAcrossMaxSpeed = reader.ReadSingle();

                Info.GoblinCannonFlyUpDownAccel = reader.ReadSingle();

                Info.GoblinCannonFlyUpDownDelay = reader.ReadSingle();

                Info.GoblinCannonFlyUpDownMaxSpeed = reader.ReadSingle();

                // An Int32 among Singles; reading it with ReadSingle would take the same four
                // bytes but read them as a float, giving a wrong value.
                Info.GoblinCannonFlyUpDownRepetitions = reader.ReadInt32();

                Info.GoblinCannonProjectileAccel = reader.ReadSingle();

                // A Range read through BinaryContentManager, like DiamondSummonInitialDelay above,
                // rather than as raw primitives.
                Info.GoblinCannonProjectileCount = (Range)BinaryContentManager.Singleton.Read(reader);

                Info.GoblinCannonProjectileDamage = reader.ReadSingle();

                Info.GoblinCannonProjectileInitialDelay = reader.ReadSingle();

                Info.GoblinCannonProjectileMaxSpeed = reader.ReadSingle();

                
                Info.GoblinCannonProjectilePath = reader.ReadString();

                Info.GoblinCannonProjectileRepeatDelay = reader.ReadSingle();

                // Each sound ID in this block is read through BinaryContentManager and cast back
                // to SoundID.
                Info.JetpackSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.LaserBeamLoopSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.LaserBeamStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.LaserBeamStopSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                // OverlayOffset is a Vector2 stored as two Singles, X then Y.
                float overlayOffsetX = reader.ReadSingle();
                float overlayOffsetY = reader.ReadSingle();
                Info.OverlayOffset = new Microsoft.Xna.Framework.Vector2(overlayOffsetX, overlayOffsetY);

                Info.Phase2RequiredHPRatio = reader.ReadSingle();

                Info.ReturnTransitionAccel = reader.ReadSingle();

                Info.ReturnTransitionInitialDelay = reader.ReadSingle();

                Info.ReturnTransitionMaxSpeed = reader.ReadSingle();

                Info.RouletteMoveSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.RouletteStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.RouletteStopSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.SpinAppearDuration = reader.ReadSingle();

                Info.SpinCycleDecelDelay = reader.ReadSingle();

                Info.SpinCycleDecelDuration = reader.ReadSingle();

                Info.SpinRadius = reader.ReadSingle();

                // Read as a Rectangle of four Int32s, the same way as GoblinCannonPatrolZone.
                int spinSealShieldBoxSizeX = reader.ReadInt32();
                int spinSealShieldBoxSizeY = reader.ReadInt32();
                int spinSealShieldBoxSizeWidth = reader.ReadInt32();
                int spinSealShieldBoxSizeHeight = reader.ReadInt32();
                Info.SpinSealShieldBoxSize = new Microsoft.Xna.Framework.Rectangle(spinSealShieldBoxSizeX, spinSealShieldBoxSizeY, spinSealShieldBoxSizeWidth, spinSealShieldBoxSizeHeight);

                Info.SpinSettleDuration = reader.ReadSingle();

                // Each Vector3 takes three Singles, X, Y, Z. The accel vector comes before the
                // max-speed vector.
                float squareFlyToPositionAccelX = reader.ReadSingle();
                float squareFlyToPositionAccelY = reader.ReadSingle();
                float squareFlyToPositionAccelZ = reader.ReadSingle();
                Info.SquareFlyToPositionAccel = new Microsoft.Xna.Framework.Vector3(squareFlyToPositionAccelX, squareFlyToPositionAccelY, squareFlyToPositionAccelZ);

                float squareFlyToPositionMaxSpeedX = reader.ReadSingle();
                float squareFlyToPositionMaxSpeedY = reader.ReadSingle();
                float squareFlyToPositionMaxSpeedZ = reader.ReadSingle();
                Info.SquareFlyToPositionMaxSpeed = new Microsoft.Xna.Framework.Vector3(squareFlyToPositionMaxSpeedX, squareFlyToPositionMaxSpeedY, squareFlyToPositionMaxSpeedZ);

                // An Int32, unlike the SquareTimeLimit Single that follows it.
                Info.SquareMaxAttackCount = reader.ReadInt32();

                Info.SquareTimeLimit = reader.ReadSingle();

                
                Info.StarClonePath = reader.ReadString();

                Info.StarCloneProjectileAccel = reader.ReadSingle();

                Info.StarCloneProjectileFirstCloneDelay = reader.ReadSingle();

                Info.StarCloneProjectileMaxSpeed = reader.ReadSingle();

                Info.StarCloneProjectileNextCloneDelay = reader.ReadSingle();

                
                Info.StarCloneProjectilePath = reader.ReadString();

                Info.StarCloneProjectileReloadDelay = reader.ReadSingle();

                // StarDamageDealtToBossOnClear and TriangleDamageLimit are Int32 while
                // StarScepterDamage is a Single. Each reader call must match the field's type as
                // written.
                Info.StarDamageDealtToBossOnClear = reader.ReadInt32();

                Info.StarScepterDamage = reader.ReadSingle();

                Info.StarSpellSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.StarTimeLimit = reader.ReadSingle();

                Info.TriangleDamageLimit = reader.ReadInt32();

                Info.TriangleSpellSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                Info.TriangleTimeLimit = reader.ReadSingle();

                Info.WeakenedLoopSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                // The last value this class stores; nothing is read after it.
                Info.WingFlapSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

            }
        }

        /// <summary>
        /// Mirror of Read: the base first, then the same two scope-gated blocks in the same field
        /// order. writeType is only passed on to the base. A new field has to be added at the
        /// matching position in both methods.
        /// </summary>
        public override void Write(BinaryWriter writer, Object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            FurfurBoss Info = (FurfurBoss)obj;

            
            if(ParisObject.SerializingScope == PropertyScope.DESIGNER || ParisObject.SerializingScope == PropertyScope.SHARED)
            {
                // The count is written before the items so Read knows how many X/Y pairs follow.
                writer.Write(Info.DiamondSummonPositions.Count);
                for (int i = 0; i < Info.DiamondSummonPositions.Count; i++)
                {
                    writer.Write(Info.DiamondSummonPositions[i].X);
                    writer.Write(Info.DiamondSummonPositions[i].Y);
                }
                writer.Write(Info.FlyMovementAccel);
                writer.Write(Info.FlyMovementAngularSpeed);
                writer.Write(Info.FlyMovementMaxSpeed);
                // Rectangle fields are written as four Int32s in the order Read passes them to the
                // constructor.
                writer.Write(Info.GoblinCannonPatrolZone.X);
                writer.Write(Info.GoblinCannonPatrolZone.Y);
                writer.Write(Info.GoblinCannonPatrolZone.Width);
                writer.Write(Info.GoblinCannonPatrolZone.Height);
                // The second list uses the same count-then-pairs layout and ends the SHARED block.
                writer.Write(Info.StarClonePositions.Count);
                for (int i = 0; i < Info.StarClonePositions.Count; i++)
                {
                    writer.Write(Info.StarClonePositions[i].X);
                    writer.Write(Info.StarClonePositions[i].Y);
                }
            }
            if(ParisObject.SerializingScope == PropertyScope.DESIGNER || ParisObject.SerializingScope == PropertyScope.GAMECODE)
            {
                writer.Write(Info.CircleInitialAppearDuration);
                writer.Write(Info.CircleLaserDamage);
                // Each value sent to BinaryContentManager.Singleton.Save is given null as the
                // third argument. Read takes these back through
                // BinaryContentManager.Singleton.Read.
                BinaryContentManager.Singleton.Save(writer, Info.CircleLaserPriority, null);
                writer.Write(Info.CircleLaserRotationSpeed);
                writer.Write(Info.CircleLaserStartOffset);
                writer.Write(Info.CirclePostTimeLimitWait);
                writer.Write(Info.CircleTimeLimit);
                BinaryContentManager.Singleton.Save(writer, Info.DiamondSummonInitialDelay, null);
                
                // BinaryWriter.Write(string) throws ArgumentNullException on null, so a null path
                // is swapped for an empty string before writing.
                writer.Write((Info.DiamondSummonJokePath == null ? "" : Info.DiamondSummonJokePath));
                
                writer.Write((Info.DiamondSummonPath == null ? "" : Info.DiamondSummonPath));
                
                writer.Write((Info.DiamondSummonPath2 == null ? "" : Info.DiamondSummonPath2));
                
                writer.Write((Info.DiamondSummonPath3 == null ? "" : Info.DiamondSummonPath3));
                
                writer.Write((Info.DiamondSummonPath4 == null ? "" : Info.DiamondSummonPath4));
                
                writer.Write((Info.DiamondSummonPath5 == null ? "" : Info.DiamondSummonPath5));
                writer.Write(Info.DiamondTimeLimit);
                writer.Write(Info.GoblinCannonFlyAcrossAccel);
                writer.Write(Info.GoblinCannonFlyAcrossMaxSpeed);
                writer.Write(Info.GoblinCannonFlyUpDownAccel);
                writer.Write(Info.GoblinCannonFlyUpDownDelay);
                writer.Write(Info.GoblinCannonFlyUpDownMaxSpeed);
                // Written as an Int32, matching the ReadInt32 in Read.
                writer.Write(Info.GoblinCannonFlyUpDownRepetitions);
                writer.Write(Info.GoblinCannonProjectileAccel);
                BinaryContentManager.Singleton.Save(writer, Info.GoblinCannonProjectileCount, null);
                writer.Write(Info.GoblinCannonProjectileDamage);
                writer.Write(Info.GoblinCannonProjectileInitialDelay);
                writer.Write(Info.GoblinCannonProjectileMaxSpeed);
                
                writer.Write((Info.GoblinCannonProjectilePath == null ? "" : Info.GoblinCannonProjectilePath));
                writer.Write(Info.GoblinCannonProjectileRepeatDelay);
                BinaryContentManager.Singleton.Save(writer, Info.JetpackSound, null);
                BinaryContentManager.Singleton.Save(writer, Info.LaserBeamLoopSound, null);
                BinaryContentManager.Singleton.Save(writer, Info.LaserBeamStartSound, null);
                BinaryContentManager.Singleton.Save(writer, Info.LaserBeamStopSound, null);
                // Vector2 components are written X then Y.
                writer.Write(Info.OverlayOffset.X);
                writer.Write(Info.OverlayOffset.Y);
                writer.Write(Info.Phase2RequiredHPRatio);
                writer.Write(Info.ReturnTransitionAccel);
                writer.Write(Info.ReturnTransitionInitialDelay);
                writer.Write(Info.ReturnTransitionMaxSpeed);
                BinaryContentManager.Singleton.Save(writer, Info.RouletteMoveSound, null);
                BinaryContentManager.Singleton.Save(writer, Info.RouletteStartSound, null);
                BinaryContentManager.Singleton.Save(writer, Info.RouletteStopSound, null);
                writer.Write(Info.SpinAppearDuration);
                writer.Write(Info.SpinCycleDecelDelay);
                writer.Write(Info.SpinCycleDecelDuration);
                writer.Write(Info.SpinRadius);
                // Rectangle components are written in the same X, Y, Width, Height order as the
                // patrol zone.
                writer.Write(Info.SpinSealShieldBoxSize.X);
                writer.Write(Info.SpinSealShieldBoxSize.Y);
                writer.Write(Info.SpinSealShieldBoxSize.Width);
                writer.Write(Info.SpinSealShieldBoxSize.Height);
                writer.Write(Info.SpinSettleDuration);
                // Vector3 components are written X, Y, Z, first the accel vector and then the
                // max-speed vector.
                writer.Write(Info.SquareFlyToPositionAccel.X);
                writer.Write(Info.SquareFlyToPositionAccel.Y);
                writer.Write(Info.SquareFlyToPositionAccel.Z);
                writer.Write(Info.SquareFlyToPositionMaxSpeed.X);
                writer.Write(Info.SquareFlyToPositionMaxSpeed.Y);
                writer.Write(Info.SquareFlyToPositionMaxSpeed.Z);
                writer.Write(Info.SquareMaxAttackCount);
                writer.Write(Info.SquareTimeLimit);
                
                // The same null-to-empty substitution as the other path strings.
                writer.Write((Info.StarClonePath == null ? "" : Info.StarClonePath));
                writer.Write(Info.StarCloneProjectileAccel);
                writer.Write(Info.StarCloneProjectileFirstCloneDelay);
                writer.Write(Info.StarCloneProjectileMaxSpeed);
                writer.Write(Info.StarCloneProjectileNextCloneDelay);
                
                writer.Write((Info.StarCloneProjectilePath == null ? "" : Info.StarCloneProjectilePath));
                writer.Write(Info.StarCloneProjectileReloadDelay);
                writer.Write(Info.StarDamageDealtToBossOnClear);
                writer.Write(Info.StarScepterDamage);
                BinaryContentManager.Singleton.Save(writer, Info.StarSpellSound, null);
                writer.Write(Info.StarTimeLimit);
                writer.Write(Info.TriangleDamageLimit);
                BinaryContentManager.Singleton.Save(writer, Info.TriangleSpellSound, null);
                writer.Write(Info.TriangleTimeLimit);
                BinaryContentManager.Singleton.Save(writer, Info.WeakenedLoopSound, null);
                // The last value written, matching the last read in Read.
                BinaryContentManager.Singleton.Save(writer, Info.WingFlapSound, null);
            }
        }

        /// <summary>
        /// Takes the list from the base and adds this read-writer's assembly-qualified type name to
        /// it. The cast throws InvalidCastException if obj is not a FurfurBoss.
        /// </summary>
        public override List<string> GetDependencies(Object obj)
        {
            FurfurBoss Info = (FurfurBoss)obj;
            List<string> result = base.GetDependencies(obj);

            result.Add(typeof(FurfurBossReadWriter).AssemblyQualifiedName);
            return result;
        }
        #endregion
    }

}
