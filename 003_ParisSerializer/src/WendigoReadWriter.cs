/*
 * Serializes the wendigo boss on top of the boss enemy serializer. The Map group is a single flag
 * marking whether it ends the stage. The Prefab group holds the large tuning set for its blizzard,
 * block, ram, slash, stomp and psychosis attacks, along with sound IDs, curves and asset paths.
 * Primitives go straight through the reader and writer, while ranges, curves and sound IDs pass
 * through the shared content manager. Read and Write list the Prefab fields in the same order, so
 * adding, removing or reordering a field on one side shifts every later field unless the other
 * side changes too.
 */
namespace ParisSerializer {

	public class WendigoReadWriter : ParisSerializer.EnemyBossReadWriter {

		public override string LinkedClass() {
			return "Paris.Game.Actor.Wendigo";
		}

		public override int VERSION {
			get {
				return 524568314;
			}
		}

		public override void Read(System.IO.BinaryReader reader, ref object obj) {
			// A null obj yields a fresh wendigo; otherwise the existing one is filled in, so
			// fields outside the active scope keep their current values.
			if (obj == null){
				obj = new Paris.Game.Actor.Wendigo();
			}
			// Boss base fields come before the wendigo's own, matching the base.Write call at the
			// top of Write.
			base.Read(reader, ref obj);
			Paris.Game.Actor.Wendigo objAs = (Paris.Game.Actor.Wendigo)obj;
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Map) {
				// Read only when scope is All or Map, mirroring the single bool that Write emits
				// under the same test.
				objAs.IsEndOfStageBoss = reader.ReadBoolean();
			}
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Prefab) {
				objAs.BlizzardBossPushback = reader.ReadSingle();
				objAs.BlizzardEndExtraWindDuration = reader.ReadSingle();
				objAs.BlizzardParticleSpawnOffset = reader.ReadSingle();
				objAs.BlizzardProjectileAccelerationXScale = reader.ReadSingle();
				// Range values are decoded by the content manager and cast back; the cast throws
				// if the stored value is of another type.
				objAs.BlizzardProjectileCount = (Paris.Engine.Types.Range)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				// Grid alignment is a 32-bit int placed between content-manager values, so its
				// four bytes must stay at exactly this position on both sides.
				objAs.BlizzardProjectileGridAlignment = reader.ReadInt32();
				objAs.BlizzardProjectileInitialDelay = reader.ReadSingle();
				objAs.BlizzardProjectileMaxSpeedX = (Paris.Engine.Types.Range)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				// The three projectile paths are read in Block, Deflectable, Sword order, the same
				// order in which Write emits them.
				objAs.BlizzardProjectilePathBlock = reader.ReadString();
				objAs.BlizzardProjectilePathDeflectable = reader.ReadString();
				objAs.BlizzardProjectilePathSword = reader.ReadString();
				objAs.BlizzardProjectileRangeScatter = (Paris.Engine.Types.Range)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.BlizzardProjectileRangeY = (Paris.Engine.Types.Range)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.BlizzardProjectileRepeatDelay = (Paris.Engine.Types.Range)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.BlizzardRampDownDuration = reader.ReadSingle();
				objAs.BlizzardRampUpDuration = reader.ReadSingle();
				objAs.BlizzardSoundLoop = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				{
					// The wind vector is stored as two raw floats, X then Y, rather than through
					// the content manager. Both components are read into locals before the Vector2
					// is constructed.
					float blizzardWeatherWindForce_x = reader.ReadSingle();
					float blizzardWeatherWindForce_y = reader.ReadSingle();
					objAs.BlizzardWeatherWindForce = new Microsoft.Xna.Framework.Vector2(blizzardWeatherWindForce_x, blizzardWeatherWindForce_y);
				}
				objAs.BlizzardWindPassiveSpeed = reader.ReadSingle();
				objAs.BlockActiveDuration = reader.ReadSingle();
				objAs.BlockAfterHurtChance = reader.ReadSingle();
				objAs.BlockCooldownDuration = reader.ReadSingle();
				objAs.BlockRememberHurtDuration = reader.ReadSingle();
				objAs.HorsemanSpearSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				// The desperate idle duration is read before the healthy one; the Ram and Stomp
				// repeat counts follow the same Desperate-then-Healthy order.
				objAs.IdleDurationDespearate = reader.ReadSingle();
				objAs.IdleDurationHealthy = reader.ReadSingle();
				objAs.IntroFirstAttackDelay = reader.ReadSingle();
				objAs.IntroRoarSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.NormalLandSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.Phase2RequiredHPRatio = reader.ReadSingle();
				objAs.PsychosisEffectDelay = reader.ReadSingle();
				objAs.PsychosisPostDuration = reader.ReadSingle();
				objAs.PsychosisRoarSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				// The spell is stored as a plain string, so an absent spell round-trips as an
				// empty string.
				objAs.PsychosisSpell = reader.ReadString();
				objAs.RamAccel = reader.ReadSingle();
				objAs.RamAnticSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				// Ram damage is an int while slash damage below is a float. Each must be read with
				// its matching call: both take four bytes, but their encodings differ.
				objAs.RamDamage = reader.ReadInt32();
				objAs.RamHitWallPlayerStunDuration = reader.ReadSingle();
				objAs.RamHitWallSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.RamLoopSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.RamMaxSpeed = reader.ReadSingle();
				objAs.RamRepeatCountDesperate = reader.ReadInt32();
				objAs.RamRepeatCountHealthy = reader.ReadInt32();
				{
					// The activation zone is four ints in X, Y, Width, Height order, 16 bytes in
					// all, matching the four separate writes of the Rectangle's fields.
					int slashActivationZone_x = reader.ReadInt32();
					int slashActivationZone_y = reader.ReadInt32();
					int slashActivationZone_width = reader.ReadInt32();
					int slashActivationZone_height = reader.ReadInt32();
					objAs.SlashActivationZone = new Microsoft.Xna.Framework.Rectangle(slashActivationZone_x, slashActivationZone_y, slashActivationZone_width, slashActivationZone_height);
				}
				objAs.SlashAfterHurtChance = reader.ReadSingle();
				objAs.SlashCooldownDuration = reader.ReadSingle();
				objAs.SlashDamage = reader.ReadSingle();
				objAs.SlashProximityActivateDuration = reader.ReadSingle();
				objAs.SlashProximityClearDuration = reader.ReadSingle();
				// Both stomp curves are decoded by the content manager, X before Y.
				objAs.StompCurveX = (Paris.Engine.Types.ParisCurve)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.StompCurveY = (Paris.Engine.Types.ParisCurve)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.StompDamage = reader.ReadInt32();
				objAs.StompDuration = reader.ReadSingle();
				objAs.StompHeight = reader.ReadSingle();
				objAs.StompJumpSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.StompLandSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				objAs.StompPlayerStunDuration = reader.ReadSingle();
				objAs.StompPostLandingDuration = reader.ReadSingle();
				// Stomp pushback is an int, even though the blizzard pushback at the top of this
				// block is a float.
				objAs.StompPushback = reader.ReadInt32();
				objAs.StompRepeatCountDesperate = reader.ReadInt32();
				objAs.StompRepeatCountHealthy = reader.ReadInt32();
				// Last wendigo field; Write ends with the same path, written as empty when it was
				// null.
				objAs.WindParticlePath = reader.ReadString();
			}
		}

		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType) {
			// Base fields are written first so that Read, which calls base.Read first, finds them
			// at the same offsets.
			base.Write(writer, obj, writeType);
			Paris.Game.Actor.Wendigo objAs = (Paris.Game.Actor.Wendigo)obj;
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Map) {
				writer.Write(objAs.IsEndOfStageBoss);
			}
			if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Prefab) {
				writer.Write(objAs.BlizzardBossPushback);
				writer.Write(objAs.BlizzardEndExtraWindDuration);
				writer.Write(objAs.BlizzardParticleSpawnOffset);
				writer.Write(objAs.BlizzardProjectileAccelerationXScale);
				// Each Save here pairs with a BinaryContentManager.Singleton.Read at the same
				// position in Read.
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.BlizzardProjectileCount, null);
				writer.Write(objAs.BlizzardProjectileGridAlignment);
				writer.Write(objAs.BlizzardProjectileInitialDelay);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.BlizzardProjectileMaxSpeedX, null);
				// Null strings are swapped for empty ones because BinaryWriter rejects null, which
				// is why Read never yields null for these paths.
				writer.Write((objAs.BlizzardProjectilePathBlock == null) ? "" : objAs.BlizzardProjectilePathBlock);
				writer.Write((objAs.BlizzardProjectilePathDeflectable == null) ? "" : objAs.BlizzardProjectilePathDeflectable);
				writer.Write((objAs.BlizzardProjectilePathSword == null) ? "" : objAs.BlizzardProjectilePathSword);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.BlizzardProjectileRangeScatter, null);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.BlizzardProjectileRangeY, null);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.BlizzardProjectileRepeatDelay, null);
				writer.Write(objAs.BlizzardRampDownDuration);
				writer.Write(objAs.BlizzardRampUpDuration);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.BlizzardSoundLoop, null);
				// The vector's components are written separately as X then Y, the order Read uses
				// to rebuild the Vector2.
				writer.Write(objAs.BlizzardWeatherWindForce.X);
				writer.Write(objAs.BlizzardWeatherWindForce.Y);
				writer.Write(objAs.BlizzardWindPassiveSpeed);
				writer.Write(objAs.BlockActiveDuration);
				writer.Write(objAs.BlockAfterHurtChance);
				writer.Write(objAs.BlockCooldownDuration);
				writer.Write(objAs.BlockRememberHurtDuration);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.HorsemanSpearSound, null);
				writer.Write(objAs.IdleDurationDespearate);
				writer.Write(objAs.IdleDurationHealthy);
				writer.Write(objAs.IntroFirstAttackDelay);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.IntroRoarSound, null);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.NormalLandSound, null);
				writer.Write(objAs.Phase2RequiredHPRatio);
				writer.Write(objAs.PsychosisEffectDelay);
				writer.Write(objAs.PsychosisPostDuration);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.PsychosisRoarSound, null);
				writer.Write((objAs.PsychosisSpell == null) ? "" : objAs.PsychosisSpell);
				writer.Write(objAs.RamAccel);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.RamAnticSound, null);
				writer.Write(objAs.RamDamage);
				writer.Write(objAs.RamHitWallPlayerStunDuration);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.RamHitWallSound, null);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.RamLoopSound, null);
				writer.Write(objAs.RamMaxSpeed);
				writer.Write(objAs.RamRepeatCountDesperate);
				writer.Write(objAs.RamRepeatCountHealthy);
				// The Rectangle is written field by field; Read rebuilds it with the constructor
				// taking X, Y, Width, Height.
				writer.Write(objAs.SlashActivationZone.X);
				writer.Write(objAs.SlashActivationZone.Y);
				writer.Write(objAs.SlashActivationZone.Width);
				writer.Write(objAs.SlashActivationZone.Height);
				writer.Write(objAs.SlashAfterHurtChance);
				writer.Write(objAs.SlashCooldownDuration);
				writer.Write(objAs.SlashDamage);
				writer.Write(objAs.SlashProximityActivateDuration);
				writer.Write(objAs.SlashProximityClearDuration);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.StompCurveX, null);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.StompCurveY, null);
				writer.Write(objAs.StompDamage);
				writer.Write(objAs.StompDuration);
				writer.Write(objAs.StompHeight);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.StompJumpSound, null);
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, objAs.StompLandSound, null);
				writer.Write(objAs.StompPlayerStunDuration);
				writer.Write(objAs.StompPostLandingDuration);
				// Written as an int to match the ReadInt32 call in Read.
				writer.Write(objAs.StompPushback);
				writer.Write(objAs.StompRepeatCountDesperate);
				writer.Write(objAs.StompRepeatCountHealthy);
				writer.Write((objAs.WindParticlePath == null) ? "" : objAs.WindParticlePath);
			}
		}

		public override System.Collections.Generic.List<string> GetDependencies(object obj) {
			// Only this serializer's type name is added; the Range, curve and sound types used
			// above are not listed here.
			System.Collections.Generic.List<string> final = base.GetDependencies(obj);
			final.Add(typeof(WendigoReadWriter).AssemblyQualifiedName);
			return final;
		}
	}
}
