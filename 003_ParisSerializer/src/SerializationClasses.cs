/*
 * Binary reader-writers that save and load the tunable properties of several game actors, each
 * paired with one game type by its full name. Every Read and Write calls its base class first, so
 * the stream holds base-class data followed by the derived class's own fields, and both sides must
 * visit the same fields in the same order. Field groups are gated on the static
 * ParisObject.SerializingScope, which must hold the same value when a stream is read as when it
 * was written. Strings, floats and ints go straight through BinaryReader and BinaryWriter, while
 * sounds and ranges go through BinaryContentManager.Singleton. GetDependencies builds a list of
 * reader-writer type names: each base adds its entries first and each derived class appends its
 * own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BinaryReader = System.IO.BinaryReader;
using BinaryWriter = System.IO.BinaryWriter;
using Paris.Engine;
using Paris.Engine.Audio;
namespace ParisSerializer
{
  /// <summary>
  /// Stores the CharonBoss tuning values on top of what EnemyBossReadWriter stores, so an object's
  /// layout is the EnemyBoss part followed by the block below.
  /// </summary>
  public class CharonBossReadWriter : EnemyBossReadWriter
  {
    /// <summary>
    /// The paired game type is given as a namespace-qualified string rather than a Type, so this
    /// literal must be kept in step by hand if that type is renamed or moved.
    /// </summary>
    public override string LinkedClass() 
    { 
      return "Paris.Game.Actor.CharonBoss"; 
    }
    public override int VERSION 
    { 
      get { return -151199037; } 
    }

    /// <summary>
    /// Reads into the given object, or creates a fresh CharonBoss when obj is null; creating it
    /// before base.Read lets the base readers fill the inherited fields of the right concrete
    /// instance.
    /// </summary>
    public override void Read(System.IO.BinaryReader reader, ref object obj)
    {
      if (obj == null) obj = new Paris.Game.Actor.CharonBoss();
      // Consumes the inherited EnemyBoss block first, which leaves the stream positioned at the
      // first CharonBoss field.
      base.Read(reader, ref obj);
      // The cast throws if a caller passes in an object that is not a CharonBoss.
      Paris.Game.Actor.CharonBoss actual_obj = ((Paris.Game.Actor.CharonBoss)(obj));
      // The whole CharonBoss block is on the stream only for the All and CoreEngine scopes; under
      // PropertyEditor nothing is read here, matching Write.
      if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CoreEngine)
      {
        actual_obj.BoatOfPainBackAndForthCount = reader.ReadInt32();
        actual_obj.BoatOfPainBoatMoveAccel = reader.ReadSingle();
        actual_obj.BoatOfPainBoatMoveMaxSpeed = reader.ReadSingle();
        actual_obj.BoatOfPainBossOffsetRight = reader.ReadSingle();
        // Strings are length-prefixed; a null path saved by Write comes back as an empty string,
        // never as null.
        actual_obj.BoatOfPainSpikeObstaclePath = reader.ReadString();
        actual_obj.BoatOfPainSpikeOffsetLeft = reader.ReadSingle();
        // The content manager returns an object, and the cast to SoundID fails if the value at
        // this position is not a SoundID, which is what happens when this field order drifts from
        // Write.
        actual_obj.BridgeCrumbleSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.BridgeShakeIntroSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.BridgeShakeLoopSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.HandAttackBoatOffsetY = reader.ReadSingle();
        actual_obj.HandAttackBridgeOffsetY = reader.ReadSingle();
        actual_obj.HandAttackCountDesperate = reader.ReadInt32();
        actual_obj.HandAttackCountHealthy = reader.ReadInt32();
        actual_obj.HandAttackExtraDelayPerHand = reader.ReadSingle();
        actual_obj.HandAttackFallDuration = reader.ReadSingle();
        actual_obj.HandAttackGrappleBossInterventionDelay = reader.ReadSingle();
        actual_obj.HandAttackGrappleDamageAmount = reader.ReadInt32();
        actual_obj.HandAttackGrappleDamageInterval = reader.ReadSingle();
        actual_obj.HandAttackGrappleMashLimit = reader.ReadInt32();
        actual_obj.HandAttackGrappleTimeLimit = reader.ReadSingle();
        actual_obj.HandAttackObstaclePath = reader.ReadString();
        actual_obj.HandAttackRiseDuration = reader.ReadSingle();
        actual_obj.HandAttackSweepAccel = reader.ReadSingle();
        actual_obj.HandAttackSweepDelay = reader.ReadSingle();
        actual_obj.HandAttackSweepDuration = reader.ReadSingle();
        actual_obj.HandAttackSweepMaxSpeed = reader.ReadSingle();
        actual_obj.HandAttackWarningBoatOffsetY = reader.ReadSingle();
        actual_obj.HandAttackWarningBridgeOffsetY = reader.ReadSingle();
        actual_obj.HandAttackWarningDuration = reader.ReadSingle();
        actual_obj.HandRiseSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.HopDuration = reader.ReadSingle();
        actual_obj.HopIntensity = reader.ReadSingle();
        actual_obj.HopRecoveryAfterEndSwordplay = reader.ReadSingle();
        actual_obj.IntroWaitDuration = reader.ReadSingle();
        actual_obj.JumpSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.LandSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.PaddlePokeAttackDamage = reader.ReadInt32();
        actual_obj.PaddlePokeBoatChaseAccel = reader.ReadSingle();
        actual_obj.PaddlePokeBoatChaseMaxSpeed = reader.ReadSingle();
        actual_obj.PaddlePokeRepeatCount = reader.ReadInt32();
        actual_obj.PerchActivatedSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.PerchDurationDesperate = reader.ReadSingle();
        actual_obj.PerchDurationHealthy = reader.ReadSingle();
        actual_obj.PerchEnterSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.PerchExitSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.PerchReactionDamageThreshold = reader.ReadSingle();
        actual_obj.PerchReactionTimeWindow = reader.ReadSingle();
        actual_obj.Phase2RequiredHPRatio = reader.ReadSingle();
        actual_obj.PostAttackWaitDuration = reader.ReadSingle();
        actual_obj.SoulRainPostAttackWait = reader.ReadSingle();
        actual_obj.SoulRainProjectileFallAccel = reader.ReadSingle();
        actual_obj.SoulRainProjectileFallMaxSpeed = reader.ReadSingle();
        actual_obj.SoulRainProjectileHorizontalSpacing = reader.ReadInt32();
        actual_obj.SoulRainProjectileInterval = reader.ReadSingle();
        actual_obj.SoulRainProjectilePath = reader.ReadString();
        actual_obj.SoulRainProjectileWaveCount = reader.ReadInt32();
        actual_obj.SummonBoatOfPainSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.SummonSoulRainSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.SummonSoulRainSoundLoop = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.SummonWavesSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.SwordplayAttackCountDesperate = reader.ReadInt32();
        actual_obj.SwordplayAttackCountHealthy = reader.ReadInt32();
        actual_obj.SwordplayTimeLimit = reader.ReadSingle();
        actual_obj.WaveAttackAccel = reader.ReadSingle();
        actual_obj.WaveAttackCount = reader.ReadInt32();
        actual_obj.WaveAttackInitialDelay = reader.ReadSingle();
        // The wave interval is a Range read through the content manager, pairing with the Save of
        // the same property in Write.
        actual_obj.WaveAttackInterval = (Paris.Engine.Types.Range)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.WaveAttackMaxSpeed = reader.ReadSingle();
        actual_obj.WaveAttackPostAttackWait = reader.ReadSingle();
        actual_obj.WaveAttackProjectilePath = reader.ReadString();
        // The spawn offset is stored as three consecutive floats in X, Y, Z order, 12 bytes in
        // all; they are read into locals and then combined into one XNA Vector3.
        float temp_xna_WaveSpawnOffsetX = reader.ReadSingle();
        float temp_xna_WaveSpawnOffsetY = reader.ReadSingle();
        float temp_xna_WaveSpawnOffsetZ = reader.ReadSingle();
        actual_obj.WaveSpawnOffset = new Microsoft.Xna.Framework.Vector3(temp_xna_WaveSpawnOffsetX,temp_xna_WaveSpawnOffsetY,temp_xna_WaveSpawnOffsetZ);
      }
    }

    /// <summary>
    /// Writes the inherited data first and then, for the All and CoreEngine scopes, every
    /// CharonBoss field in the order Read consumes it; writeType is only passed on to the base.
    /// </summary>
    public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      Paris.Game.Actor.CharonBoss actual_obj = ((Paris.Game.Actor.CharonBoss)(obj));
      // Must test the same scopes as Read; if one side handles a block the other skips, every
      // later value is read from the wrong offset.
      if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CoreEngine)
      {
        writer.Write(actual_obj.BoatOfPainBackAndForthCount);
        writer.Write(actual_obj.BoatOfPainBoatMoveAccel);
        writer.Write(actual_obj.BoatOfPainBoatMoveMaxSpeed);
        writer.Write(actual_obj.BoatOfPainBossOffsetRight);
        // BinaryWriter.Write(string) rejects null, so a missing path is stored as an empty string:
        // a null BoatOfPainSpikeObstaclePath goes out as a zero-length string and reads back as
        // "".
        writer.Write(actual_obj.BoatOfPainSpikeObstaclePath == null ? "" : actual_obj.BoatOfPainSpikeObstaclePath);
        writer.Write(actual_obj.BoatOfPainSpikeOffsetLeft);
        // Sound and range values are handed to the content manager with a null third argument;
        // each Save here has a matching BinaryContentManager.Read at the same position in Read.
        BinaryContentManager.Singleton.Save(writer, actual_obj.BridgeCrumbleSound, null);
        BinaryContentManager.Singleton.Save(writer, actual_obj.BridgeShakeIntroSound, null);
        BinaryContentManager.Singleton.Save(writer, actual_obj.BridgeShakeLoopSound, null);
        writer.Write(actual_obj.HandAttackBoatOffsetY);
        writer.Write(actual_obj.HandAttackBridgeOffsetY);
        writer.Write(actual_obj.HandAttackCountDesperate);
        writer.Write(actual_obj.HandAttackCountHealthy);
        writer.Write(actual_obj.HandAttackExtraDelayPerHand);
        writer.Write(actual_obj.HandAttackFallDuration);
        writer.Write(actual_obj.HandAttackGrappleBossInterventionDelay);
        writer.Write(actual_obj.HandAttackGrappleDamageAmount);
        writer.Write(actual_obj.HandAttackGrappleDamageInterval);
        writer.Write(actual_obj.HandAttackGrappleMashLimit);
        writer.Write(actual_obj.HandAttackGrappleTimeLimit);
        writer.Write(actual_obj.HandAttackObstaclePath == null ? "" : actual_obj.HandAttackObstaclePath);
        writer.Write(actual_obj.HandAttackRiseDuration);
        writer.Write(actual_obj.HandAttackSweepAccel);
        writer.Write(actual_obj.HandAttackSweepDelay);
        writer.Write(actual_obj.HandAttackSweepDuration);
        writer.Write(actual_obj.HandAttackSweepMaxSpeed);
        writer.Write(actual_obj.HandAttackWarningBoatOffsetY);
        writer.Write(actual_obj.HandAttackWarningBridgeOffsetY);
        writer.Write(actual_obj.HandAttackWarningDuration);
        BinaryContentManager.Singleton.Save(writer, actual_obj.HandRiseSound, null);
        writer.Write(actual_obj.HopDuration);
        writer.Write(actual_obj.HopIntensity);
        writer.Write(actual_obj.HopRecoveryAfterEndSwordplay);
        writer.Write(actual_obj.IntroWaitDuration);
        BinaryContentManager.Singleton.Save(writer, actual_obj.JumpSound, null);
        BinaryContentManager.Singleton.Save(writer, actual_obj.LandSound, null);
        writer.Write(actual_obj.PaddlePokeAttackDamage);
        writer.Write(actual_obj.PaddlePokeBoatChaseAccel);
        writer.Write(actual_obj.PaddlePokeBoatChaseMaxSpeed);
        writer.Write(actual_obj.PaddlePokeRepeatCount);
        BinaryContentManager.Singleton.Save(writer, actual_obj.PerchActivatedSound, null);
        writer.Write(actual_obj.PerchDurationDesperate);
        writer.Write(actual_obj.PerchDurationHealthy);
        BinaryContentManager.Singleton.Save(writer, actual_obj.PerchEnterSound, null);
        BinaryContentManager.Singleton.Save(writer, actual_obj.PerchExitSound, null);
        writer.Write(actual_obj.PerchReactionDamageThreshold);
        writer.Write(actual_obj.PerchReactionTimeWindow);
        writer.Write(actual_obj.Phase2RequiredHPRatio);
        writer.Write(actual_obj.PostAttackWaitDuration);
        writer.Write(actual_obj.SoulRainPostAttackWait);
        writer.Write(actual_obj.SoulRainProjectileFallAccel);
        writer.Write(actual_obj.SoulRainProjectileFallMaxSpeed);
        writer.Write(actual_obj.SoulRainProjectileHorizontalSpacing);
        writer.Write(actual_obj.SoulRainProjectileInterval);
        writer.Write(actual_obj.SoulRainProjectilePath == null ? "" : actual_obj.SoulRainProjectilePath);
        writer.Write(actual_obj.SoulRainProjectileWaveCount);
        BinaryContentManager.Singleton.Save(writer, actual_obj.SummonBoatOfPainSound, null);
        BinaryContentManager.Singleton.Save(writer, actual_obj.SummonSoulRainSound, null);
        BinaryContentManager.Singleton.Save(writer, actual_obj.SummonSoulRainSoundLoop, null);
        BinaryContentManager.Singleton.Save(writer, actual_obj.SummonWavesSound, null);
        writer.Write(actual_obj.SwordplayAttackCountDesperate);
        writer.Write(actual_obj.SwordplayAttackCountHealthy);
        writer.Write(actual_obj.SwordplayTimeLimit);
        writer.Write(actual_obj.WaveAttackAccel);
        writer.Write(actual_obj.WaveAttackCount);
        writer.Write(actual_obj.WaveAttackInitialDelay);
        BinaryContentManager.Singleton.Save(writer, actual_obj.WaveAttackInterval, null);
        writer.Write(actual_obj.WaveAttackMaxSpeed);
        writer.Write(actual_obj.WaveAttackPostAttackWait);
        writer.Write(actual_obj.WaveAttackProjectilePath == null ? "" : actual_obj.WaveAttackProjectilePath);
        // Components go out as X, Y, Z, the order Read rebuilds the vector from.
        writer.Write(actual_obj.WaveSpawnOffset.X);
        writer.Write(actual_obj.WaveSpawnOffset.Y);
        writer.Write(actual_obj.WaveSpawnOffset.Z);
      }
    }
    /// <summary>
    /// Returns the base's dependency list with this reader-writer's assembly-qualified name
    /// appended; for CharonBoss the list ends with the EnemyBossReadWriter name followed by the
    /// CharonBossReadWriter name.
    /// </summary>
    public override List<string> GetDependencies(object obj)
    {
      List<string> deps = base.GetDependencies(obj);
      deps.Add(typeof(CharonBossReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
namespace ParisSerializer
{
  /// <summary>
  /// Adds no fields of its own, so a CharonHand's stream is exactly what EnemyReadWriter handles;
  /// this class supplies only the concrete type to create, its link name and its dependency entry.
  /// </summary>
  public class CharonHandReadWriter : EnemyReadWriter
  {
    public override string LinkedClass() 
    { 
      return "Paris.Game.Actor.CharonHand"; 
    }
    public override int VERSION 
    { 
      get { return -1556779248; } 
    }

    public override void Read(System.IO.BinaryReader reader, ref object obj)
    {
      // When obj is null a new CharonHand is built here, so the base reader fills an instance of
      // the right type.
      if (obj == null) obj = new Paris.Game.Actor.CharonHand();
      base.Read(reader, ref obj);
      Paris.Game.Actor.CharonHand actual_obj = ((Paris.Game.Actor.CharonHand)(obj));
    }

    public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      Paris.Game.Actor.CharonHand actual_obj = ((Paris.Game.Actor.CharonHand)(obj));
    }
    /// <summary>
    /// The base list comes back with this reader-writer's name appended last.
    /// </summary>
    public override List<string> GetDependencies(object obj)
    {
      List<string> deps = base.GetDependencies(obj);
      deps.Add(typeof(CharonHandReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
namespace ParisSerializer
{
  /// <summary>
  /// Adds no fields, so a CharonSpike is stored exactly as ObstacleReadWriter stores an obstacle;
  /// only the created type, link name and dependency entry differ.
  /// </summary>
  public class CharonSpikeReadWriter : ObstacleReadWriter
  {
    public override string LinkedClass() 
    { 
      return "Paris.Game.Actor.Obstacle.CharonSpike"; 
    }
    public override int VERSION 
    { 
      get { return 388076515; } 
    }

    public override void Read(System.IO.BinaryReader reader, ref object obj)
    {
      // When obj is null a CharonSpike is built before the obstacle reader fills in the inherited
      // data.
      if (obj == null) obj = new Paris.Game.Actor.Obstacle.CharonSpike();
      base.Read(reader, ref obj);
      Paris.Game.Actor.Obstacle.CharonSpike actual_obj = ((Paris.Game.Actor.Obstacle.CharonSpike)(obj));
    }

    public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      Paris.Game.Actor.Obstacle.CharonSpike actual_obj = ((Paris.Game.Actor.Obstacle.CharonSpike)(obj));
    }
    /// <summary>
    /// The base list comes back with this reader-writer's name appended last.
    /// </summary>
    public override List<string> GetDependencies(object obj)
    {
      List<string> deps = base.GetDependencies(obj);
      deps.Add(typeof(CharonSpikeReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
namespace ParisSerializer
{
  /// <summary>
  /// Adds two floats, WaveIntensity then WaveSpeed, after the EnemyProjectile data, only for the
  /// All and CoreEngine scopes.
  /// </summary>
  public class CharonWaveProjectileReadWriter : EnemyProjectileReadWriter
  {
    public override string LinkedClass() 
    { 
      return "Paris.Game.Actor.Projectiles.CharonWaveProjectile"; 
    }
    public override int VERSION 
    { 
      get { return -944816718; } 
    }

    /// <summary>
    /// Creates a CharonWaveProjectile when obj is null, then lets EnemyProjectileReadWriter consume
    /// its part before the two wave floats.
    /// </summary>
    public override void Read(System.IO.BinaryReader reader, ref object obj)
    {
      if (obj == null) obj = new Paris.Game.Actor.Projectiles.CharonWaveProjectile();
      base.Read(reader, ref obj);
      Paris.Game.Actor.Projectiles.CharonWaveProjectile actual_obj = ((Paris.Game.Actor.Projectiles.CharonWaveProjectile)(obj));
      // Under All or CoreEngine this reads 8 more bytes after the base block; under PropertyEditor
      // it reads none.
      if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CoreEngine)
      {
        actual_obj.WaveIntensity = reader.ReadSingle();
        actual_obj.WaveSpeed = reader.ReadSingle();
      }
    }

    public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
    {
      // Base data first, then the two floats under the same scope test and order as Read.
      base.Write(writer, obj, writeType);
      Paris.Game.Actor.Projectiles.CharonWaveProjectile actual_obj = ((Paris.Game.Actor.Projectiles.CharonWaveProjectile)(obj));
      if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CoreEngine)
      {
        writer.Write(actual_obj.WaveIntensity);
        writer.Write(actual_obj.WaveSpeed);
      }
    }
    /// <summary>
    /// The base list comes back with this reader-writer's name appended last.
    /// </summary>
    public override List<string> GetDependencies(object obj)
    {
      List<string> deps = base.GetDependencies(obj);
      deps.Add(typeof(CharonWaveProjectileReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
namespace ParisSerializer
{
  /// <summary>
  /// Same layout as the wave projectile reader-writer, with base EnemyProjectile data then
  /// WaveIntensity and WaveSpeed as floats under the same scopes, but paired with
  /// CharonSoulRainProjectile.
  /// </summary>
  public class CharonSoulRainProjectileReadWriter : EnemyProjectileReadWriter
  {
    public override string LinkedClass() 
    { 
      return "Paris.Game.Actor.Projectiles.CharonSoulRainProjectile"; 
    }
    public override int VERSION 
    { 
      get { return -944816718; } 
    }

    public override void Read(System.IO.BinaryReader reader, ref object obj)
    {
      // When obj is null a CharonSoulRainProjectile is built, so the base reader and the two
      // floats below fill that type.
      if (obj == null) obj = new Paris.Game.Actor.Projectiles.CharonSoulRainProjectile();
      base.Read(reader, ref obj);
      Paris.Game.Actor.Projectiles.CharonSoulRainProjectile actual_obj = ((Paris.Game.Actor.Projectiles.CharonSoulRainProjectile)(obj));
      if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CoreEngine)
      {
        actual_obj.WaveIntensity = reader.ReadSingle();
        actual_obj.WaveSpeed = reader.ReadSingle();
      }
    }

    public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      Paris.Game.Actor.Projectiles.CharonSoulRainProjectile actual_obj = ((Paris.Game.Actor.Projectiles.CharonSoulRainProjectile)(obj));
      // The scope test and field order mirror Read, so the two floats line up on both sides.
      if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CoreEngine)
      {
        writer.Write(actual_obj.WaveIntensity);
        writer.Write(actual_obj.WaveSpeed);
      }
    }
    /// <summary>
    /// The base list comes back with this reader-writer's name appended last.
    /// </summary>
    public override List<string> GetDependencies(object obj)
    {
      List<string> deps = base.GetDependencies(obj);
      deps.Add(typeof(CharonSoulRainProjectileReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
namespace ParisSerializer
{
  /// <summary>
  /// Shared boss layer that adds a death-effect duration and three sounds on top of the Enemy data;
  /// CharonBossReadWriter and DummyBossReadWriter both build on it.
  /// </summary>
  public class EnemyBossReadWriter : EnemyReadWriter
  {
    public override string LinkedClass() 
    { 
      return "Paris.Game.Actor.EnemyBoss"; 
    }
    public override int VERSION 
    { 
      get { return 1190289925; } 
    }

    /// <summary>
    /// This reader never creates an object, so obj must already be an EnemyBoss or a derived
    /// instance when the cast runs; the derived readers meet this by constructing before they call
    /// base.Read.
    /// </summary>
    public override void Read(System.IO.BinaryReader reader, ref object obj)
    {
      base.Read(reader, ref obj);
      Paris.Game.Actor.EnemyBoss actual_obj = ((Paris.Game.Actor.EnemyBoss)(obj));
      // DeathFXDuration belongs to the All and PropertyEditor scopes, while the sounds below
      // belong to All and CoreEngine, so what is present depends on scope: All gives the 4-byte
      // float plus three sounds, PropertyEditor only the float, CoreEngine only the sounds.
      if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.PropertyEditor)
      {
        actual_obj.DeathFXDuration = reader.ReadSingle();
      }
      if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CoreEngine)
      {
        // Three sounds are read in the fixed order dying, explosion, small explosion, which must
        // match the Saves in Write.
        actual_obj.DyingSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.ExplosionSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
        actual_obj.SmallExplosionSound = (SoundID)BinaryContentManager.Singleton.Read(reader); 
      }
    }

    /// <summary>
    /// Writes the Enemy data through the base, then the boss fields under the same two scope tests
    /// as Read.
    /// </summary>
    public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      Paris.Game.Actor.EnemyBoss actual_obj = ((Paris.Game.Actor.EnemyBoss)(obj));
      // The scope tests run in the same order as in Read, so the float always comes before the
      // sounds when both are present.
      if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.PropertyEditor)
      {
        writer.Write(actual_obj.DeathFXDuration);
      }
      if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CoreEngine)
      {
        BinaryContentManager.Singleton.Save(writer, actual_obj.DyingSound, null);
        BinaryContentManager.Singleton.Save(writer, actual_obj.ExplosionSound, null);
        BinaryContentManager.Singleton.Save(writer, actual_obj.SmallExplosionSound, null);
      }
    }
    /// <summary>
    /// Appends the EnemyBossReadWriter name after the base entries, which places it just before any
    /// derived boss reader-writer's own name.
    /// </summary>
    public override List<string> GetDependencies(object obj)
    {
      List<string> deps = base.GetDependencies(obj);
      deps.Add(typeof(EnemyBossReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
namespace ParisSerializer
{
  /// <summary>
  /// Adds no fields, so a DummyBoss is stored exactly as an EnemyBoss and its data follows
  /// EnemyBossReadWriter's scope rules.
  /// </summary>
  public class DummyBossReadWriter : EnemyBossReadWriter
  {
    public override string LinkedClass() 
    { 
      return "Paris.Game.Actor.DummyBoss"; 
    }
    public override int VERSION 
    { 
      get { return -855050744; } 
    }

    public override void Read(System.IO.BinaryReader reader, ref object obj)
    {
      // When obj is null a DummyBoss is built here; this also meets EnemyBossReadWriter's need for
      // an existing instance before its cast.
      if (obj == null) obj = new Paris.Game.Actor.DummyBoss();
      base.Read(reader, ref obj);
      Paris.Game.Actor.DummyBoss actual_obj = ((Paris.Game.Actor.DummyBoss)(obj));
    }

    public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
    {
      base.Write(writer, obj, writeType);
      Paris.Game.Actor.DummyBoss actual_obj = ((Paris.Game.Actor.DummyBoss)(obj));
    }
    /// <summary>
    /// For a DummyBoss the list ends with the EnemyBossReadWriter name followed by this
    /// reader-writer's name.
    /// </summary>
    public override List<string> GetDependencies(object obj)
    {
      List<string> deps = base.GetDependencies(obj);
      deps.Add(typeof(DummyBossReadWriter).AssemblyQualifiedName);
      return deps;
    }
  }
}
