/*
 * Converts a BabaYagaBoss to and from a binary stream. Read fills an instance, creating one when
 * none is given, and Write emits the same fields in the same order; each first lets
 * EnemyBossReadWriter handle the inherited part. Which fields travel depends on the shared static
 * ParisObject.SerializingScope. Server and Common scope include a positional block, Client and
 * Common scope include a large tuning block, and under Common both appear, Server block first.
 * This class writes raw values with no names or lengths, so writer and reader must run under the
 * same scope with identical field order and types. GetDependencies extends the base list with this
 * class's assembly-qualified name.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Game.Actor;
using Paris.Engine.Audio;
using static Paris.Engine.GameObjectAttributes;
using System.IO;
using System.Collections.Generic;

namespace ParisSerializer
{
	/// <summary>
	/// Tied to BabaYagaBoss through LinkedClass. Inheriting EnemyBossReadWriter means this class's
	/// fields always sit after whatever the base reads or writes.
	/// </summary>
	public class BabaYagaBossReadWriter : EnemyBossReadWriter
	{
		/// <summary>
		/// Type.ToString gives the full type name, namespace included, so the returned string names
		/// exactly the BabaYagaBoss type and not a same-named class elsewhere.
		/// </summary>
		public override string LinkedClass() { return typeof (BabaYagaBoss).ToString(); }
		/// <summary>
		/// A fixed constant, not computed from the field list, so adding, removing or reordering
		/// fields below leaves it unchanged unless it is edited by hand.
		/// </summary>
		public override int VERSION { get { return 844798102; } }

		/// <summary>
		/// obj is passed by ref so that a freshly created BabaYagaBoss can be handed back to the
		/// caller when the caller passes null.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			// Creating the instance before base.Read means the base never receives null and fills
			// the inherited fields on this concrete BabaYagaBoss.
			if (obj == null)
			{
				obj = new BabaYagaBoss();
			}
	
			// Inherited fields come first in the stream, so the base must consume its bytes before
			// any field below is read; swapping the order would misalign every following value.
			base.Read(reader, ref obj);

			// The cast throws InvalidCastException if obj was supplied as anything other than a
			// BabaYagaBoss.
			BabaYagaBoss o = (BabaYagaBoss)obj;

			// Server-or-Common block: three floats plus a rectangle stored as four Int32 values,
			// 3*4 + 4*4 = 28 bytes. Under Client scope this block is absent from the stream, and
			// Write skips it under the same test.
			if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.Common ||
				   Paris.Engine.ParisObject.SerializingScope == PropertyScope.Server)
			{
				o.DashTrioBottomYPosition = reader.ReadSingle();
				o.DashTrioMiddleYPosition = reader.ReadSingle();
				o.DashTrioTopYPosition = reader.ReadSingle();
				// The rectangle is stored as X, Y, Width, Height and rebuilt in that order. For
				// example, values 10, 20, 300, 40 give a track whose left edge is 10 and whose
				// right edge is 310.
				int denominator_Phase1And2TargetMovementTrack_X = reader.ReadInt32();
				int denominator_Phase1And2TargetMovementTrack_Y = reader.ReadInt32();
				int denominator_Phase1And2TargetMovementTrack_Width = reader.ReadInt32();
				int denominator_Phase1And2TargetMovementTrack_Height = reader.ReadInt32();
				o.Phase1And2TargetMovementTrack = new Rectangle(denominator_Phase1And2TargetMovementTrack_X,
				                                            denominator_Phase1And2TargetMovementTrack_Y,
				                                            denominator_Phase1And2TargetMovementTrack_Width,
				                                            denominator_Phase1And2TargetMovementTrack_Height);
			}

			// Client-or-Common block, read right after the Server block when the scope is Common.
			// Each read method must match the static type of the property Write used at the same
			// position, because BinaryWriter picks its overload from that type; a float read as
			// Int32 would reinterpret the same 4 bytes.
			if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.Common ||
			    Paris.Engine.ParisObject.SerializingScope == PropertyScope.Client)
			{
				o.AttackRepeatLimit = reader.ReadInt32();
				o.BlockChanceAfterHurt = reader.ReadSingle();
				o.BlockDurationMax = reader.ReadSingle();
				o.BlockDurationMin = reader.ReadSingle();
				o.CirclingAttackDirectionReverseInterval = reader.ReadSingle();
				o.CirclingAttackOrbitDistanceThreshold = reader.ReadSingle();
				o.CirclingAttackOrbitGrowthAccel = reader.ReadSingle();
				o.CirclingAttackOrbitGrowthMaxSpeed = reader.ReadSingle();
				o.CirclingAttackOrbitTargetInterpolateAccel = reader.ReadSingle();
				o.CirclingAttackOrbitTargetInterpolateMaxSpeed = reader.ReadSingle();
				o.CirclingAttackRadiusChangeInterval = reader.ReadSingle();
				o.CirclingAttackRadiusMaxPhase1 = reader.ReadSingle();
				o.CirclingAttackRadiusMaxPhase2 = reader.ReadSingle();
				o.CirclingAttackRadiusMinPhase1 = reader.ReadSingle();
				o.CirclingAttackRadiusMinPhase2 = reader.ReadSingle();
				o.CirclingAttackRotationAccel = reader.ReadSingle();
				o.CirclingAttackRotationMaxSpeed = reader.ReadSingle();
				// Sound IDs go through the shared BinaryContentManager instead of a fixed-size
				// read, so that manager decides their encoding. The result is cast back to SoundID
				// and must pair with the Save call at the same position in Write.
				o.CloneSplittingSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				o.CrySound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				o.DashTrioAccel = reader.ReadSingle();
				o.DashTrioDamage = reader.ReadInt32();
				o.DashTrioEndRecovery = reader.ReadSingle();
				o.DashTrioMaxSpeed = reader.ReadSingle();
				o.DashTrioRepeatCountMax = reader.ReadInt32();
				o.DashTrioRepeatCountMin = reader.ReadInt32();
				o.DashTrioStartMarginX = reader.ReadInt32();
				o.DashTrioStartWait = reader.ReadSingle();
				o.DashTrioStopMarginX = reader.ReadInt32();
				o.FallWarningSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				o.GiantScepterAimShiftPaladin = reader.ReadSingle();
				o.GiantScepterAimShiftPaladinHigh = reader.ReadSingle();
				o.GiantScepterAimShiftSquire = reader.ReadSingle();
				o.GiantScepterAttackDelay = reader.ReadSingle();
				o.GiantScepterCount = reader.ReadInt32();
				o.GiantScepterEndRecovery = reader.ReadSingle();
				o.GiantScepterFallAccel = reader.ReadSingle();
				o.GiantScepterFallMaxSpeed = reader.ReadSingle();
				o.GiantScepterHorizontalDecel = reader.ReadSingle();
				o.GiantScepterHorizontalSpeedMax = reader.ReadSingle();
				o.GiantScepterHorizontalSpeedMin = reader.ReadSingle();
				o.GiantScepterInterval = reader.ReadSingle();
				o.GiantScepterStartWait = reader.ReadSingle();
				o.GiantScepterVerticalSpeedStart = reader.ReadSingle();
				o.GroundImpactSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				o.LastFormAttackWarningSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				o.LastFormDisappearSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				o.LastFormThrowScytheSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				o.MortarStompAccel = reader.ReadSingle();
				o.MortarStompBounceImpulse = reader.ReadSingle();
				o.MortarStompDamage = reader.ReadInt32();
				o.MortarStompLandRecovery = reader.ReadSingle();
				o.MortarStompMaxSpeed = reader.ReadSingle();
				o.MortarStompRepeatCountMax = reader.ReadInt32();
				o.MortarStompRepeatCountMin = reader.ReadInt32();
				o.MortarStompRepeatTransitionSpeed = reader.ReadSingle();
				o.MortarStompRiseBackAccel = reader.ReadSingle();
				o.MortarStompRiseBackMaxSpeed = reader.ReadSingle();
				o.MortarStompRiseBackRecovery = reader.ReadSingle();
				o.MortarStompRiseBackY = reader.ReadInt32();
				o.MortarStompStartWait = reader.ReadSingle();
				o.MortarStompStartY = reader.ReadInt32();
				o.PestleAttackCooldownDuration = reader.ReadSingle();
				o.PestleAttackDamage = reader.ReadInt32();
				o.PestleAttackDecel = reader.ReadSingle();
				// PestleAttackRange is stored as X then Y, two floats or 8 bytes, and recombined
				// into a Vector2 here.
				float denominator_PestleAttackRange_X = reader.ReadSingle();
				float denominator_PestleAttackRange_Y = reader.ReadSingle();
				o.PestleAttackRange = new Vector2(denominator_PestleAttackRange_X,
				                              denominator_PestleAttackRange_Y);
				o.Phase1AttackDelayMax = reader.ReadSingle();
				o.Phase1AttackDelayMin = reader.ReadSingle();
				o.Phase1AttackReturnTransitionAccel = reader.ReadSingle();
				o.Phase1AttackReturnTransitionMaxSpeed = reader.ReadSingle();
				o.Phase1AttackReturnTransitionRecovery = reader.ReadSingle();
				o.Phase1AttackTransitionAccel = reader.ReadSingle();
				o.Phase1AttackTransitionDelay = reader.ReadSingle();
				o.Phase1AttackTransitionMaxSpeed = reader.ReadSingle();
				o.Phase1InitialRetargetDelay = reader.ReadSingle();
				o.Phase1RetargetDelay = reader.ReadSingle();
				o.Phase1RetargetRandomness = reader.ReadSingle();
				o.Phase1RetargetRandomnessDelay = reader.ReadSingle();
				o.Phase2AttackAfterGoOffSideTransitionDuration = reader.ReadSingle();
				o.Phase2AttackDelayMax = reader.ReadSingle();
				o.Phase2AttackDelayMin = reader.ReadSingle();
				o.Phase2AttackGoOffSideAccel = reader.ReadSingle();
				o.Phase2AttackGoOffSideMaxSpeed = reader.ReadSingle();
				o.Phase2AttackGoOffSideRecovery = reader.ReadSingle();
				o.Phase2AttackReturnTransitionAccel = reader.ReadSingle();
				o.Phase2AttackReturnTransitionMaxSpeed = reader.ReadSingle();
				o.Phase2AttackReturnTransitionRecovery = reader.ReadSingle();
				o.Phase2AttackTransitionDelay = reader.ReadSingle();
				o.Phase2InitialRetargetDelay = reader.ReadSingle();
				o.Phase2RequiredHPRatio = reader.ReadSingle();
				o.Phase2RetargetDelay = reader.ReadSingle();
				o.Phase2RetargetRandomness = reader.ReadSingle();
				o.Phase2RetargetRandomnessDelay = reader.ReadSingle();
				o.Phase3RequiredHPRatio = reader.ReadSingle();
				o.ShroomDropCount = reader.ReadSingle();
				o.ShroomDropEndRecovery = reader.ReadSingle();
				o.ShroomDropFlyingSpeed = reader.ReadSingle();
				o.ShroomDropInterval = reader.ReadSingle();
				o.ShroomDropProjectileFallAccel = reader.ReadSingle();
				o.ShroomDropProjectileFallMaxSpeed = reader.ReadSingle();
				o.ShroomDropSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
				o.ShroomDropStartWait = reader.ReadSingle();
				o.ShroomDropStartX = reader.ReadInt32();
				o.ShroomDropStartY = reader.ReadInt32();
				o.StompTrioDamage = reader.ReadInt32();
				o.StompTrioRepeatCountMax = reader.ReadInt32();
				o.StompTrioRepeatCountMin = reader.ReadInt32();
			}

		}
		/// <summary>
		/// Mirrors Read field for field. Any property added, removed, reordered or retyped here
		/// needs the same change in Read, or every later value in the stream shifts. writeType is
		/// only passed on to the base.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, bool writeType)
		{
			// Base fields are written first, matching the order in which Read consumes them.
			base.Write(writer, obj, writeType);

			BabaYagaBoss o = (BabaYagaBoss)obj;

			// Same scope test as in Read. The scope in force when writing must equal the scope in
			// force when reading, or the reader expects blocks that are not there.
			if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.Common ||
				   Paris.Engine.ParisObject.SerializingScope == PropertyScope.Server)
			{
				writer.Write(o.DashTrioBottomYPosition);
				writer.Write(o.DashTrioMiddleYPosition);
				writer.Write(o.DashTrioTopYPosition);
				// The rectangle is split into X, Y, Width, Height, the same order Read passes them
				// to the Rectangle constructor.
				Microsoft.Xna.Framework.Rectangle denominator_Phase1And2TargetMovementTrack = o.Phase1And2TargetMovementTrack;
				writer.Write(denominator_Phase1And2TargetMovementTrack.X);
				writer.Write(denominator_Phase1And2TargetMovementTrack.Y);
				writer.Write(denominator_Phase1And2TargetMovementTrack.Width);
				writer.Write(denominator_Phase1And2TargetMovementTrack.Height);
			}

			// Under Common scope this block follows the Server block directly, exactly as Read
			// expects.
			if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.Common ||
			    Paris.Engine.ParisObject.SerializingScope == PropertyScope.Client)
			{
				writer.Write(o.AttackRepeatLimit);
				writer.Write(o.BlockChanceAfterHurt);
				writer.Write(o.BlockDurationMax);
				writer.Write(o.BlockDurationMin);
				writer.Write(o.CirclingAttackDirectionReverseInterval);
				writer.Write(o.CirclingAttackOrbitDistanceThreshold);
				writer.Write(o.CirclingAttackOrbitGrowthAccel);
				writer.Write(o.CirclingAttackOrbitGrowthMaxSpeed);
				writer.Write(o.CirclingAttackOrbitTargetInterpolateAccel);
				writer.Write(o.CirclingAttackOrbitTargetInterpolateMaxSpeed);
				writer.Write(o.CirclingAttackRadiusChangeInterval);
				writer.Write(o.CirclingAttackRadiusMaxPhase1);
				writer.Write(o.CirclingAttackRadiusMaxPhase2);
				writer.Write(o.CirclingAttackRadiusMinPhase1);
				writer.Write(o.CirclingAttackRadiusMinPhase2);
				writer.Write(o.CirclingAttackRotationAccel);
				writer.Write(o.CirclingAttackRotationMaxSpeed);
				// Boxed to object for the content manager's Save. Read uses
				// BinaryContentManager.Singleton.Read at the same position and casts the result
				// back to SoundID.
				BinaryContentManager.Singleton.Save(writer, (object)o.CloneSplittingSound);
				BinaryContentManager.Singleton.Save(writer, (object)o.CrySound);
				writer.Write(o.DashTrioAccel);
				writer.Write(o.DashTrioDamage);
				writer.Write(o.DashTrioEndRecovery);
				writer.Write(o.DashTrioMaxSpeed);
				writer.Write(o.DashTrioRepeatCountMax);
				writer.Write(o.DashTrioRepeatCountMin);
				writer.Write(o.DashTrioStartMarginX);
				writer.Write(o.DashTrioStartWait);
				writer.Write(o.DashTrioStopMarginX);
				BinaryContentManager.Singleton.Save(writer, (object)o.FallWarningSound);
				writer.Write(o.GiantScepterAimShiftPaladin);
				writer.Write(o.GiantScepterAimShiftPaladinHigh);
				writer.Write(o.GiantScepterAimShiftSquire);
				writer.Write(o.GiantScepterAttackDelay);
				writer.Write(o.GiantScepterCount);
				writer.Write(o.GiantScepterEndRecovery);
				writer.Write(o.GiantScepterFallAccel);
				writer.Write(o.GiantScepterFallMaxSpeed);
				writer.Write(o.GiantScepterHorizontalDecel);
				writer.Write(o.GiantScepterHorizontalSpeedMax);
				writer.Write(o.GiantScepterHorizontalSpeedMin);
				writer.Write(o.GiantScepterInterval);
				writer.Write(o.GiantScepterStartWait);
				writer.Write(o.GiantScepterVerticalSpeedStart);
				BinaryContentManager.Singleton.Save(writer, (object)o.GroundImpactSound);
				BinaryContentManager.Singleton.Save(writer, (object)o.LastFormAttackWarningSound);
				BinaryContentManager.Singleton.Save(writer, (object)o.LastFormDisappearSound);
				BinaryContentManager.Singleton.Save(writer, (object)o.LastFormThrowScytheSound);
				writer.Write(o.MortarStompAccel);
				writer.Write(o.MortarStompBounceImpulse);
				writer.Write(o.MortarStompDamage);
				writer.Write(o.MortarStompLandRecovery);
				writer.Write(o.MortarStompMaxSpeed);
				writer.Write(o.MortarStompRepeatCountMax);
				writer.Write(o.MortarStompRepeatCountMin);
				writer.Write(o.MortarStompRepeatTransitionSpeed);
				writer.Write(o.MortarStompRiseBackAccel);
				writer.Write(o.MortarStompRiseBackMaxSpeed);
				writer.Write(o.MortarStompRiseBackRecovery);
				writer.Write(o.MortarStompRiseBackY);
				writer.Write(o.MortarStompStartWait);
				writer.Write(o.MortarStompStartY);
				writer.Write(o.PestleAttackCooldownDuration);
				writer.Write(o.PestleAttackDamage);
				writer.Write(o.PestleAttackDecel);
				// Written as X then Y, matching the two ReadSingle calls in Read.
				Vector2 denominator_PestleAttackRange = o.PestleAttackRange;
				writer.Write(denominator_PestleAttackRange.X);
				writer.Write(denominator_PestleAttackRange.Y);
				writer.Write(o.Phase1AttackDelayMax);
				writer.Write(o.Phase1AttackDelayMin);
				writer.Write(o.Phase1AttackReturnTransitionAccel);
				writer.Write(o.Phase1AttackReturnTransitionMaxSpeed);
				writer.Write(o.Phase1AttackReturnTransitionRecovery);
				writer.Write(o.Phase1AttackTransitionAccel);
				writer.Write(o.Phase1AttackTransitionDelay);
				writer.Write(o.Phase1AttackTransitionMaxSpeed);
				writer.Write(o.Phase1InitialRetargetDelay);
				writer.Write(o.Phase1RetargetDelay);
				writer.Write(o.Phase1RetargetRandomness);
				writer.Write(o.Phase1RetargetRandomnessDelay);
				writer.Write(o.Phase2AttackAfterGoOffSideTransitionDuration);
				writer.Write(o.Phase2AttackDelayMax);
				writer.Write(o.Phase2AttackDelayMin);
				writer.Write(o.Phase2AttackGoOffSideAccel);
				writer.Write(o.Phase2AttackGoOffSideMaxSpeed);
				writer.Write(o.Phase2AttackGoOffSideRecovery);
				writer.Write(o.Phase2AttackReturnTransitionAccel);
				writer.Write(o.Phase2AttackReturnTransitionMaxSpeed);
				writer.Write(o.Phase2AttackReturnTransitionRecovery);
				writer.Write(o.Phase2AttackTransitionDelay);
				writer.Write(o.Phase2InitialRetargetDelay);
				writer.Write(o.Phase2RequiredHPRatio);
				writer.Write(o.Phase2RetargetDelay);
				writer.Write(o.Phase2RetargetRandomness);
				writer.Write(o.Phase2RetargetRandomnessDelay);
				writer.Write(o.Phase3RequiredHPRatio);
				writer.Write(o.ShroomDropCount);
				writer.Write(o.ShroomDropEndRecovery);
				writer.Write(o.ShroomDropFlyingSpeed);
				writer.Write(o.ShroomDropInterval);
				writer.Write(o.ShroomDropProjectileFallAccel);
				writer.Write(o.ShroomDropProjectileFallMaxSpeed);
				BinaryContentManager.Singleton.Save(writer, (object)o.ShroomDropSound);
				writer.Write(o.ShroomDropStartWait);
				writer.Write(o.ShroomDropStartX);
				writer.Write(o.ShroomDropStartY);
				writer.Write(o.StompTrioDamage);
				writer.Write(o.StompTrioRepeatCountMax);
				writer.Write(o.StompTrioRepeatCountMin);
			}
		}

		/// <summary>
		/// Starts from the base list and appends one entry, so a chain of read-writers yields the
		/// base entries first and the most derived one last. Nothing here removes duplicates.
		/// </summary>
		public override List<string> GetDependencies(object obj)
		{
			List<string> list = base.GetDependencies(obj);

			// AssemblyQualifiedName includes the assembly name as well as the type name, so the
			// entry pins down the read-writer type beyond its namespace.
			list.Add(typeof(BabaYagaBossReadWriter).AssemblyQualifiedName);

			return list;

		}
	}
}
