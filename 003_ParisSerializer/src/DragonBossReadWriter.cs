/*
 * Converts a DragonBoss object to and from a flat binary stream, layered on the enemy-boss
 * reader-writer it extends. Read creates the object when none is given, lets the base class fill
 * inherited fields, then reads this class's fields. Write mirrors that exact order. Both methods
 * branch on the shared static ParisObject.SerializingScope. Design scope covers both blocks,
 * Client only the summon positions, and SimulationServer only the tuning block. The writer and the
 * reader must therefore run under the same scope, or the byte offsets will not line up.
 * GetDependencies adds this reader-writer's type name to the list built by the base class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Game;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParisSerializer
{
    /// <summary>
    /// Handles DragonBoss fields only; inherited fields are delegated to the base reader-writer
    /// before and after each call.
    /// </summary>
    public class DragonBossReadWriter : EnemyBossReadWriter
    {
        /// <summary>
        /// Full type name of the game class whose instances this reader-writer handles.
        /// </summary>
        public override string LinkedClass()
        {
			return "Paris.Game.Actor.DragonBoss";
        }

        /// <summary>
        /// Constant returned unchanged on every call; neither Read nor Write in this class consults
        /// it.
        /// </summary>
        public override int VERSION
        {
			get { return -115134312; }
        }

        /// <summary>
        /// Fills obj from the stream, in the same field order Write produced, so each value lands
        /// in the property it came from.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            // A caller may pass an existing instance to be filled in place; only a null reference
            // gets a fresh DragonBoss.
            if (obj == null)
                obj = new Paris.Game.Actor.DragonBoss();
            // The base fields come first in the stream because Write calls the base writer before
            // anything else, so this call must precede the dragon-specific reads.
            base.Read(reader, ref obj);
			Paris.Game.Actor.DragonBoss cObj = (Paris.Game.Actor.DragonBoss)obj;

			// The summon positions are present only for Design or Client scope; under
			// SimulationServer the stream holds no count here, so nothing is read.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Design || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client)
			{
				// The Int32 count prefix tells how many X/Y float pairs follow; a count of zero,
				// or a negative one, reads no pairs.
				int summonEnemyPositionsCount = reader.ReadInt32();
				for (int i = 0; i < summonEnemyPositionsCount; i++)
				{
					PropertyVector2 summonEnemyPositionsTemp = new PropertyVector2();
					summonEnemyPositionsTemp.X = reader.ReadSingle();
					summonEnemyPositionsTemp.Y = reader.ReadSingle();
					// Entries are appended to whatever the list already holds; the list is not
					// cleared first.
					cObj.SummonEnemyPositions.Add(summonEnemyPositionsTemp);
				}
			}

			// The tuning block exists for Design or SimulationServer scope, so under Design scope
			// both blocks are read in sequence.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Design || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.SimulationServer)
			{
				cObj.AirDropDesperateCount = reader.ReadInt32();
				cObj.AirDropEndDuration = reader.ReadSingle();
				cObj.AirDropHealthyCount = reader.ReadInt32();
				cObj.AirDropOffsetA = reader.ReadSingle();
				cObj.AirDropOffsetB = reader.ReadSingle();
				cObj.AirDropProjectileAccelY = reader.ReadSingle();
				cObj.AirDropProjectileInitialDelay = reader.ReadSingle();
				cObj.AirDropProjectileMaxSpeedY = reader.ReadSingle();
				// ReadString reads a length-prefixed string; a path that was null when written
				// comes back as an empty string, not null.
				cObj.AirDropProjectilePath = reader.ReadString();
				cObj.AirDropProjectileRepeatDelay = reader.ReadSingle();
				// Sounds go through the content manager's own encoding rather than a fixed-size
				// primitive, and the returned object is cast back to SoundID.
				cObj.AirDropSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				cObj.AirDropUnhealthyACount = reader.ReadInt32();
				cObj.AirDropUnhealthyB1Count = reader.ReadInt32();
				cObj.AirDropUnhealthyB2Count = reader.ReadInt32();
				cObj.BreathOfFireAttackDurationDesperate = reader.ReadSingle();
				cObj.BreathOfFireAttackDurationUnhealthy = reader.ReadSingle();
				// A Vector3 is stored as three separate floats in X, Y, Z order and rebuilt here
				// from those floats.
				float breathOfFireAttackOffset_X = reader.ReadSingle();
				float breathOfFireAttackOffset_Y = reader.ReadSingle();
				float breathOfFireAttackOffset_Z = reader.ReadSingle();
				cObj.BreathOfFireAttackOffset = new Vector3(breathOfFireAttackOffset_X, breathOfFireAttackOffset_Y, breathOfFireAttackOffset_Z);
				cObj.BreathOfFireBeamDamage = reader.ReadSingle();
				cObj.BreathOfFireBlastSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				cObj.BreathOfFireFireballSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				cObj.BreathOfFireIntroDuration = reader.ReadSingle();
				float breathOfFireIntroOffset_X = reader.ReadSingle();
				float breathOfFireIntroOffset_Y = reader.ReadSingle();
				float breathOfFireIntroOffset_Z = reader.ReadSingle();
				cObj.BreathOfFireIntroOffset = new Vector3(breathOfFireIntroOffset_X, breathOfFireIntroOffset_Y, breathOfFireIntroOffset_Z);
				cObj.BreathOfFireOutroDuration = reader.ReadSingle();
				cObj.BreathOfFireProjectileAimShiftPaladin = reader.ReadSingle();
				cObj.BreathOfFireProjectileAimShiftPaladinHigh = reader.ReadSingle();
				cObj.BreathOfFireProjectileAimShiftRandom = reader.ReadSingle();
				cObj.BreathOfFireProjectileAimShiftSquire = reader.ReadSingle();
				cObj.BreathOfFireProjectileFallAccel = reader.ReadSingle();
				cObj.BreathOfFireProjectileFallMaxSpeed = reader.ReadSingle();
				cObj.BreathOfFireProjectileHorizontalDecel = reader.ReadSingle();
				cObj.BreathOfFireProjectileHorizontalSpeedMax = reader.ReadSingle();
				cObj.BreathOfFireProjectileInitialDelay = reader.ReadSingle();
				cObj.BreathOfFireProjectilePath = reader.ReadString();
				cObj.BreathOfFireProjectileRepeatDelayDesperate = reader.ReadSingle();
				cObj.BreathOfFireProjectileRepeatDelayUnhealthy = reader.ReadSingle();
				cObj.BreathOfFireProjectileVerticalSpeedStart = reader.ReadSingle();
				cObj.GroundPoundEndDuration = reader.ReadSingle();
				cObj.GroundPoundProjectileAccelX = reader.ReadSingle();
				cObj.GroundPoundProjectileDesperateCount = reader.ReadInt32();
				cObj.GroundPoundProjectileHealthyCount = reader.ReadInt32();
				cObj.GroundPoundProjectileInitialDelay = reader.ReadSingle();
				cObj.GroundPoundProjectileMaxSpeedX = reader.ReadSingle();
				float groundPoundProjectileOffset_X = reader.ReadSingle();
				float groundPoundProjectileOffset_Y = reader.ReadSingle();
				// Vector2 offsets take two floats, X then Y, unlike the three-float Vector3
				// offsets above.
				cObj.GroundPoundProjectileOffset = new Vector2(groundPoundProjectileOffset_X, groundPoundProjectileOffset_Y);
				cObj.GroundPoundProjectilePath = reader.ReadString();
				cObj.GroundPoundProjectileRepeatDelay = reader.ReadSingle();
				cObj.GroundPoundProjectileUnhealthyCount = reader.ReadInt32();
				cObj.GroundPoundSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				cObj.IdleDuration = reader.ReadSingle();
				cObj.IntroIdleDuration = reader.ReadSingle();
				// The phase thresholds are read as plain floats, with no range check on the stored
				// values.
				cObj.Phase2RequiredHPRatio = reader.ReadSingle();
				cObj.Phase3RequiredHPRatio = reader.ReadSingle();
				cObj.RoarDesperateSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				cObj.RoarSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				cObj.SummonEnemyEndDuration = reader.ReadSingle();
				cObj.SummonEnemyPath = reader.ReadString();
				cObj.SummoningBeginSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				cObj.TailAttackDamage = reader.ReadSingle();
				cObj.TailAttackEndDuration = reader.ReadSingle();
				cObj.TailAttackFromHurtChance = reader.ReadSingle();
				cObj.TailAttackFromHurtGrudgeDuration = reader.ReadSingle();
				cObj.TailAttackProximityActivateDuration = reader.ReadSingle();
				cObj.TailAttackProximityClearDuration = reader.ReadSingle();
				cObj.TailAttackRange = reader.ReadSingle();
				cObj.WindParticlePath = reader.ReadString();
				cObj.WingFlapEndExtraWindDuration = reader.ReadSingle();
				cObj.WingFlapParticleSpawnOffset = reader.ReadSingle();
				cObj.WingFlapProjectileAccelerationXScale = reader.ReadSingle();
				// Range values are decoded by the content manager and cast back, matching the Save
				// calls in Write.
				cObj.WingFlapProjectileCount = (Range)BinaryContentManager.Singleton.Read(reader);
				cObj.WingFlapProjectileGridAlignment = reader.ReadInt32();
				cObj.WingFlapProjectileInitialDelay = reader.ReadSingle();
				cObj.WingFlapProjectileMaxSpeedX = (Range)BinaryContentManager.Singleton.Read(reader);
				cObj.WingFlapProjectilePathBlock = reader.ReadString();
				cObj.WingFlapProjectilePathDeflectable = reader.ReadString();
				cObj.WingFlapProjectilePathSword = reader.ReadString();
				cObj.WingFlapProjectileRangeScatter = (Range)BinaryContentManager.Singleton.Read(reader);
				cObj.WingFlapProjectileRangeY = (Range)BinaryContentManager.Singleton.Read(reader);
				cObj.WingFlapProjectileRepeatDelay = (Range)BinaryContentManager.Singleton.Read(reader);
				cObj.WingFlapRampDownDuration = reader.ReadSingle();
				cObj.WingFlapRampUpDuration = reader.ReadSingle();
				cObj.WingFlapSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader);
				float wingFlapWeatherWindForce_X = reader.ReadSingle();
				float wingFlapWeatherWindForce_Y = reader.ReadSingle();
				cObj.WingFlapWeatherWindForce = new Vector2(wingFlapWeatherWindForce_X, wingFlapWeatherWindForce_Y);
				// Last field of the block; the stream position after it belongs to whatever the
				// caller reads next.
				cObj.WingFlapWindPassiveSpeed = reader.ReadSingle();
			}
        }

        /// <summary>
        /// Writes the base fields first, then this class's blocks, keeping the field order and
        /// scope tests identical to Read.
        /// </summary>
        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            // The writeType flag is passed only to the base writer; this method writes no type
            // information of its own.
            base.Write(writer, obj, writeType);
			Paris.Game.Actor.DragonBoss cObj = (Paris.Game.Actor.DragonBoss)obj;

			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Design || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Client)
			{
				// Count first, then the pairs; two positions take 4 + 2 × (4 + 4) = 20 bytes.
				int summonEnemyPositionsCount = cObj.SummonEnemyPositions.Count;
				writer.Write(summonEnemyPositionsCount);
				for (int i = 0; i < cObj.SummonEnemyPositions.Count; i++)
				{
					writer.Write(cObj.SummonEnemyPositions[i].X);
					writer.Write(cObj.SummonEnemyPositions[i].Y);
				}
			}

			// Same scope condition as the matching block in Read, so a Design-scope write contains
			// both blocks back to back.
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Design || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.SimulationServer)
			{
				writer.Write(cObj.AirDropDesperateCount);
				writer.Write(cObj.AirDropEndDuration);
				writer.Write(cObj.AirDropHealthyCount);
				writer.Write(cObj.AirDropOffsetA);
				writer.Write(cObj.AirDropOffsetB);
				writer.Write(cObj.AirDropProjectileAccelY);
				writer.Write(cObj.AirDropProjectileInitialDelay);
				writer.Write(cObj.AirDropProjectileMaxSpeedY);
				// BinaryWriter.Write(string) throws on null, so a null path is written as an empty
				// string and reads back as "".
				writer.Write((cObj.AirDropProjectilePath == null) ? "" : cObj.AirDropProjectilePath);
				writer.Write(cObj.AirDropProjectileRepeatDelay);
				// Counterpart of the content-manager Read for this SoundID; the two calls must
				// stay in the same position on both sides.
				BinaryContentManager.Singleton.Save(writer, cObj.AirDropSound);
				writer.Write(cObj.AirDropUnhealthyACount);
				writer.Write(cObj.AirDropUnhealthyB1Count);
				writer.Write(cObj.AirDropUnhealthyB2Count);
				writer.Write(cObj.BreathOfFireAttackDurationDesperate);
				writer.Write(cObj.BreathOfFireAttackDurationUnhealthy);
				// Vector components are written one by one, X, Y, Z, matching the three ReadSingle
				// calls in Read.
				writer.Write(cObj.BreathOfFireAttackOffset.X);
				writer.Write(cObj.BreathOfFireAttackOffset.Y);
				writer.Write(cObj.BreathOfFireAttackOffset.Z);
				writer.Write(cObj.BreathOfFireBeamDamage);
				BinaryContentManager.Singleton.Save(writer, cObj.BreathOfFireBlastSound);
				BinaryContentManager.Singleton.Save(writer, cObj.BreathOfFireFireballSound);
				writer.Write(cObj.BreathOfFireIntroDuration);
				writer.Write(cObj.BreathOfFireIntroOffset.X);
				writer.Write(cObj.BreathOfFireIntroOffset.Y);
				writer.Write(cObj.BreathOfFireIntroOffset.Z);
				writer.Write(cObj.BreathOfFireOutroDuration);
				writer.Write(cObj.BreathOfFireProjectileAimShiftPaladin);
				writer.Write(cObj.BreathOfFireProjectileAimShiftPaladinHigh);
				writer.Write(cObj.BreathOfFireProjectileAimShiftRandom);
				writer.Write(cObj.BreathOfFireProjectileAimShiftSquire);
				writer.Write(cObj.BreathOfFireProjectileFallAccel);
				writer.Write(cObj.BreathOfFireProjectileFallMaxSpeed);
				writer.Write(cObj.BreathOfFireProjectileHorizontalDecel);
				writer.Write(cObj.BreathOfFireProjectileHorizontalSpeedMax);
				writer.Write(cObj.BreathOfFireProjectileInitialDelay);
				writer.Write((cObj.BreathOfFireProjectilePath == null) ? "" : cObj.BreathOfFireProjectilePath);
				writer.Write(cObj.BreathOfFireProjectileRepeatDelayDesperate);
				writer.Write(cObj.BreathOfFireProjectileRepeatDelayUnhealthy);
				writer.Write(cObj.BreathOfFireProjectileVerticalSpeedStart);
				writer.Write(cObj.GroundPoundEndDuration);
				writer.Write(cObj.GroundPoundProjectileAccelX);
				writer.Write(cObj.GroundPoundProjectileDesperateCount);
				writer.Write(cObj.GroundPoundProjectileHealthyCount);
				writer.Write(cObj.GroundPoundProjectileInitialDelay);
				writer.Write(cObj.GroundPoundProjectileMaxSpeedX);
				writer.Write(cObj.GroundPoundProjectileOffset.X);
				writer.Write(cObj.GroundPoundProjectileOffset.Y);
				writer.Write((cObj.GroundPoundProjectilePath == null) ? "" : cObj.GroundPoundProjectilePath);
				writer.Write(cObj.GroundPoundProjectileRepeatDelay);
				writer.Write(cObj.GroundPoundProjectileUnhealthyCount);
				BinaryContentManager.Singleton.Save(writer, cObj.GroundPoundSound);
				writer.Write(cObj.IdleDuration);
				writer.Write(cObj.IntroIdleDuration);
				writer.Write(cObj.Phase2RequiredHPRatio);
				writer.Write(cObj.Phase3RequiredHPRatio);
				BinaryContentManager.Singleton.Save(writer, cObj.RoarDesperateSound);
				BinaryContentManager.Singleton.Save(writer, cObj.RoarSound);
				writer.Write(cObj.SummonEnemyEndDuration);
				writer.Write((cObj.SummonEnemyPath == null) ? "" : cObj.SummonEnemyPath);
				BinaryContentManager.Singleton.Save(writer, cObj.SummoningBeginSound);
				writer.Write(cObj.TailAttackDamage);
				writer.Write(cObj.TailAttackEndDuration);
				writer.Write(cObj.TailAttackFromHurtChance);
				writer.Write(cObj.TailAttackFromHurtGrudgeDuration);
				writer.Write(cObj.TailAttackProximityActivateDuration);
				writer.Write(cObj.TailAttackProximityClearDuration);
				writer.Write(cObj.TailAttackRange);
				writer.Write((cObj.WindParticlePath == null) ? "" : cObj.WindParticlePath);
				writer.Write(cObj.WingFlapEndExtraWindDuration);
				writer.Write(cObj.WingFlapParticleSpawnOffset);
				writer.Write(cObj.WingFlapProjectileAccelerationXScale);
				// Range fields are saved through the content manager, not as raw floats.
				BinaryContentManager.Singleton.Save(writer, cObj.WingFlapProjectileCount);
				writer.Write(cObj.WingFlapProjectileGridAlignment);
				writer.Write(cObj.WingFlapProjectileInitialDelay);
				BinaryContentManager.Singleton.Save(writer, cObj.WingFlapProjectileMaxSpeedX);
				writer.Write((cObj.WingFlapProjectilePathBlock == null) ? "" : cObj.WingFlapProjectilePathBlock);
				writer.Write((cObj.WingFlapProjectilePathDeflectable == null) ? "" : cObj.WingFlapProjectilePathDeflectable);
				writer.Write((cObj.WingFlapProjectilePathSword == null) ? "" : cObj.WingFlapProjectilePathSword);
				BinaryContentManager.Singleton.Save(writer, cObj.WingFlapProjectileRangeScatter);
				BinaryContentManager.Singleton.Save(writer, cObj.WingFlapProjectileRangeY);
				BinaryContentManager.Singleton.Save(writer, cObj.WingFlapProjectileRepeatDelay);
				writer.Write(cObj.WingFlapRampDownDuration);
				writer.Write(cObj.WingFlapRampUpDuration);
				BinaryContentManager.Singleton.Save(writer, cObj.WingFlapSoundLoop);
				writer.Write(cObj.WingFlapWeatherWindForce.X);
				writer.Write(cObj.WingFlapWeatherWindForce.Y);
				writer.Write(cObj.WingFlapWindPassiveSpeed);
			}
        }

        /// <summary>
        /// Takes the base class's list and appends this reader-writer's assembly-qualified name.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
			List<string> rtn = base.GetDependencies(obj);
            rtn.Add(typeof(DragonBossReadWriter).AssemblyQualifiedName);
            return rtn;
        }
    }
}
