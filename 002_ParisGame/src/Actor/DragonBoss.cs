/*
 * Runs a three-phase boss as a finite state machine. It sleeps until Awaken starts the intro, and
 * the intro's Flash and Roar lead to OnIntroEnd, which raises a tile barrier and enters Idle. Idle
 * counts _idleTimer down, then NextAttack picks the next entry from the current phase's sequence.
 * Each attack state either returns to Idle with a fresh _idleTimer or calls NextAttack itself.
 * Tick arms tail-attack flags every frame, and Idle and NextAttack consume them. HP thresholds
 * advance the phase, and MinHP stays at the phase-3 threshold until the desperate intro exits.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Messaging;
using Paris.Engine.Scene;
using Paris.Engine.System.Helper;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Data;
using Paris.Game.Effects;
using Paris.Game.Triggers;
using Paris.System.FSM;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Besides the FSM states, the boss exposes IBoss members that the intro and HUD code read:
    /// BossIntroType, IsHUDVisible, IsEndOfStageBoss and BossName.
    /// </summary>
    public class DragonBoss : EnemyBoss, IBoss
    {
        /// <summary>
        /// The declaration order matters because NextAttack advances the phase with _phase++.
        /// Healthy becomes Unhealthy, then Desperate. Count is never reached, since
        /// ShouldAdvancePhase returns false once the phase is Desperate.
        /// </summary>
        private enum PhaseTypes
        {
            Healthy,
            Unhealthy,
            Desperate,
            Count
        }

        /// <summary>
        /// All five AirDrop entries lead to the same AirDrop FSM state. They differ only in the
        /// projectile count that GetAirDropCount returns for them. Count marks "no attack chosen
        /// yet" in _attackType after Reset.
        /// </summary>
        private enum AttackTypes
        {
            WingFlap,
            Idle,
            GroundPound,
            SummonEnemy,
            BreathOfFire,
            AirDropHealthy,
            AirDropUnhealthyA,
            AirDropUnhealthyB1,
            AirDropUnhealthyB2,
            AirDropDesperate,
            Count,
        }

        /// <summary>
        /// The values 0 to Count-1 fill the shuffled spawn-order list. Count marks "no previous
        /// projectile" in _wingFlapPreviousProjectileType.
        /// </summary>
        private enum WingFlapProjectileTypes
        {
            Sword,
            Block,
            Deflectable,
            Count
        }

        /// <summary>
        /// Hidden covers the antic animation, Appearing covers the beam start animation, and Active
        /// is the state in which beam zones are computed, damage is applied and the beam is
        /// rendered.
        /// </summary>
        private enum FireBreathStates
        {
            Hidden,
            Appearing,
            Active,
            Count
        }

        /// <summary>
        /// Copied into _idleTimer after each attack NextAttack starts and before the desperate
        /// intro. StateIdle and StateTailAttack count it down.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("0 - Boss (Class)")]
        [Description("Duration to hold the idle state before it finishes.")]
        public float IdleDuration { get; set; } = 1.5f;
        /// <summary>
        /// Used once, as the first idle countdown after OnIntroEnd.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("0 - Boss (Class)")]
        [Description("Duration to hold the idle state before it finishes.")]
        public float IntroIdleDuration { get; set; } = 1.0f;
        /// <summary>
        /// The boss leaves Healthy when HP &lt;= MaxHP * ratio. With MaxHP 1000 and the default
        /// 0.75, that happens at 750 HP or lower.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("0 - Boss (Class)")]
        [Description("HP Ratio required to be <=, before phase 2")]
        public float Phase2RequiredHPRatio { get; set; } = 0.75f;
        /// <summary>
        /// The boss leaves Unhealthy when HP &lt;= MaxHP * ratio. Reset also sets MinHP to MaxHP *
        /// ratio, so with MaxHP 1000 the boss is held at 300 HP until the desperate intro clears
        /// MinHP.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("0 - Boss (Class)")]
        [Description("HP Ratio required to be <=, before phase 3")]
        public float Phase3RequiredHPRatio { get; set; } = 0.3f;

        /// <summary>
        /// Used both as the pool key in Init and as the spawn path when the shuffle picks Sword.
        /// </summary>
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Wing flap projectile A to shoot")]
        public string WingFlapProjectilePathSword { get; set; } = "Boss\\Scotland\\DadianusProjectileSword";
        /// <summary>
        /// Used as the pool key and as the spawn path when the shuffle picks Block.
        /// </summary>
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Wing flap projectile B to shoot")]
        public string WingFlapProjectilePathBlock { get; set; } = "Boss\\Scotland\\DadianusProjectileBlock";
        /// <summary>
        /// Used as the pool key and as the spawn path when the shuffle picks Deflectable.
        /// </summary>
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Wing flap projectile C to shoot")]
        public string WingFlapProjectilePathDeflectable { get; set; } = "Boss\\Scotland\\DadianusProjectileDeflectable";
        /// <summary>
        /// Rolled once per wing flap with GetRandomInt. Its Max also sets the size of each of the
        /// three wing flap projectile pools in Init.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Number of Wing Flap projectiles to spawn.")]
        public Range WingFlapProjectileCount { get; set; } = new Range(10, 15);
        /// <summary>
        /// The first value of _localTimer. It only counts down once WingflapLoop is playing, so the
        /// antic animation does not use it up.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Delay before the first Wing Flap projectile.")]
        public float WingFlapProjectileInitialDelay { get; set; } = 0.5f;
        /// <summary>
        /// A random float drawn after each shot while more shots remain. After the last shot,
        /// _localTimer takes WingFlapEndExtraWindDuration instead.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Delay before each subsequent Wing Flap projectile.")]
        public Range WingFlapProjectileRepeatDelay { get; set; } = new Range(0.6f, 0.8f);
        /// <summary>
        /// Measured inward from the playfield edge behind the facing direction. Facing right gives
        /// X = offset. Facing left on a 640-wide playfield gives X = 640 - 32 = 608.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Offset from the left/right edge to spawn the wind particle effect.")]
        public float WingFlapParticleSpawnOffset { get; set; } = 32.0f;
        /// <summary>
        /// The Y offset relative to the boss's Position.Y. Each sample is snapped to
        /// WingFlapProjectileGridAlignment and must differ from the previous Y by an amount within
        /// WingFlapProjectileRangeScatter.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Y offset where projectiles are allowed to spawn, relative to the boss.")]
        public Range WingFlapProjectileRangeY { get; set; } = new Range(-80, -16);
        /// <summary>
        /// The absolute difference from the previous shot's Y must fall inside [Min, Max], checked
        /// inclusively. Sampling gives up after 50 tries and keeps the last value.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Required scatter between randomly chosen projectile Y (to combat randomness picking the same value a lot).")]
        public Range WingFlapProjectileRangeScatter { get; set; } = new Range(24, 48);
        /// <summary>
        /// Snapping uses integer division, which truncates toward zero. A sample of -37 gives
        /// -37/16 = -2, which becomes -32, and -16 stays -16.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Required grid alignment for the projectiles")]
        public int WingFlapProjectileGridAlignment { get; set; } = 16;
        /// <summary>
        /// The acceleration vector passed to Throw is +X * scale * the rolled max speed. A speed of
        /// 140 gives an acceleration of 70.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Acceleration of the spawn projectile, expressed as scale of the speed.")]
        public float WingFlapProjectileAccelerationXScale { get; set; } = 0.5f;
        /// <summary>
        /// Rolled per projectile. It scales both the acceleration and the -X max-speed vector
        /// passed to Throw.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Speed to apply to the projectile spawned.")]
        public Range WingFlapProjectileMaxSpeedX { get; set; } = new Range(120, 150);
        /// <summary>
        /// Set as _localTimer after the final shot. When it expires, WingflapEnd starts as soon as
        /// the loop animation reports Finished.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Duration to hold the wing flap after the last wing flap projectile.")]
        public float WingFlapEndExtraWindDuration { get; set; } = 1.5f;
        /// <summary>
        /// Intensity = timer / duration, clamped to [0,1]. After 0.15 s of the loop the intensity
        /// is 0.5.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Duration to ramp up the wind speed.")]
        public float WingFlapRampUpDuration { get; set; } = 0.3f;
        /// <summary>
        /// Intensity = 1 - timer / duration. NextAttack waits for it to reach 0 and for the idle
        /// animation to be playing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Duration to ramp down the wind speed after the wing flap is finished.")]
        public float WingFlapRampDownDuration { get; set; } = 0.5f;
        /// <summary>
        /// Multiplied by intensity and by the facing sign, then written to every Player's
        /// PlayfieldPassiveSpeed on X. At intensity 0.5 facing left, that is -25.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Passive speed to apply to the player while the wing flap is active.")]
        public float WingFlapWindPassiveSpeed { get; set; } = 50.0f;
        /// <summary>
        /// Mirrored with InvertFacing and scaled by intensity before it is assigned to every
        /// WeatherFX's WindForce.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("1 - Wing Flap (Class)")]
        [Description("Wind force to apply to the weather FX.")]
        public Vector2 WingFlapWeatherWindForce { get; set; } = new Vector2(200.0f, 120.0f);


        /// <summary>
        /// Dropped from a fixed world Y of -80 at one of the two AirDrop offsets.
        /// </summary>
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Which projectile to drop when the boss does an Air Drop.")]
        public string AirDropProjectilePath { get; set; } = "Boss\\Scotland\\DadianusProjectileAirDrop";
        /// <summary>
        /// Counts down while the idle animation plays, before the first Airdrop animation starts.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Delay before the first Air Drop projectile.")]
        public float AirDropProjectileInitialDelay { get; set; } = 0.5f;
        /// <summary>
        /// Reloaded into _localTimer after each drop while drops remain.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Delay before each subsequent Air Drop projectiles.")]
        public float AirDropProjectileRepeatDelay { get; set; } = 0.5f;
        /// <summary>
        /// Becomes _idleTimer when the last drop is made, so it sets how long the boss idles
        /// afterward.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Duration to idle after last Air Drop projectile.")]
        public float AirDropEndDuration { get; set; } = 1.0f;
        /// <summary>
        /// One of two candidate X positions in front of the boss. Drops alternate between A and B,
        /// starting with whichever is nearer the target.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Horizontal offset from boss to spawn air drop projectile.")]
        public float AirDropOffsetA { get; set; } = 96.0f;
        /// <summary>
        /// The far candidate X position, used in alternation with AirDropOffsetA.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Horizontal offset from boss to spawn air drop projectile.")]
        public float AirDropOffsetB { get; set; } = 192.0f;
        /// <summary>
        /// GetAirDropCount returns this for the AirDropHealthy attack in the Healthy sequence.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Number of Air Drop projectiles to spawn in Desperate phase.")]
        public int AirDropHealthyCount { get; set; } = 1;
        /// <summary>
        /// Returned for AirDropUnhealthyA, which appears in Unhealthy pattern A.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Number of Air Drop projectiles to spawn in Unhealthy Pattern A.")]
        public int AirDropUnhealthyACount { get; set; } = 2;
        /// <summary>
        /// Returned for AirDropUnhealthyB1, the opening attack of Unhealthy pattern B.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Number of Air Drop projectiles to spawn in Unhealthy Pattern B, Part 1.")]
        public int AirDropUnhealthyB1Count { get; set; } = 1;
        /// <summary>
        /// Returned for AirDropUnhealthyB2, which follows the summon in pattern B.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Number of Air Drop projectiles to spawn in Unhealthy Pattern B, Part 2.")]
        public int AirDropUnhealthyB2Count { get; set; } = 2;
        /// <summary>
        /// Returned for AirDropDesperate in the Desperate sequence.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Number of Air Drop projectiles done to spawn Desperate phase.")]
        public int AirDropDesperateCount { get; set; } = 2;
        /// <summary>
        /// The downward (+Y) acceleration passed as the first vector to Throw.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Acceleration for Air Drop projecitles to fall.")]
        public float AirDropProjectileAccelY { get; set; } = 500.0f;
        /// <summary>
        /// The +Y max fall speed passed as the third vector to Throw.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Max speed for Air Drop projecitles to fall.")]
        public float AirDropProjectileMaxSpeedY { get; set; } = 150.0f;


        /// <summary>
        /// Spawned when the animation sends the "GroundPound" message, not by the state update.
        /// </summary>
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("3 - Ground Pound (Class)")]
        [Description("Which projectile to drop when the boss does an Air Drop.")]
        public string GroundPoundProjectilePath { get; set; } = "Boss\\Scotland\\DadianusProjectileGroundPound";
        /// <summary>
        /// Counts down in idle before the first Groundpound animation.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Delay before the first Air Drop projectile.")]
        public float GroundPoundProjectileInitialDelay { get; set; } = 0.5f;
        /// <summary>
        /// Reloaded after each Groundpound animation finishes while projectiles remain.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Delay before each subsequent Air Drop projectiles.")]
        public float GroundPoundProjectileRepeatDelay { get; set; } = 0.5f;
        /// <summary>
        /// Becomes _idleTimer when the ground pound ends.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("2 - Air Drop (Class)")]
        [Description("Delay before each subsequent Air Drop projectiles.")]
        public float GroundPoundEndDuration { get; set; } = 2.0f;
        /// <summary>
        /// StateGroundPound's OnEnter picks one of the three counts by _phase. Init sizes the pool
        /// from the largest of the three.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("3 - Ground Pound (Class)")]
        [Description("Number of Ground Pound projectiles to spawn when healthy")]
        public int GroundPoundProjectileHealthyCount { get; set; } = 2;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("3 - Ground Pound (Class)")]
        [Description("Number of Ground Pound projectiles to spawn when unhealthy")]
        public int GroundPoundProjectileUnhealthyCount { get; set; } = 3;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("3 - Ground Pound (Class)")]
        [Description("Number of Ground Pound projectiles to spawn when desperate")]
        public int GroundPoundProjectileDesperateCount { get; set; } = 4;
        /// <summary>
        /// Used as a -X acceleration, so the shockwave accelerates toward negative X.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("3 - Ground Pound (Class)")]
        [Description("Acceleration for Air Drop projecitles to fall.")]
        public float GroundPoundProjectileAccelX { get; set; } = 500.0f;
        /// <summary>
        /// Used as the -X max speed.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("3 - Ground Pound (Class)")]
        [Description("Max speed for Air Drop projecitles to fall.")]
        public float GroundPoundProjectileMaxSpeedX { get; set; } = 150.0f;
        /// <summary>
        /// Mirrored by InvertFacing for the boss's facing and added to Position. The default puts
        /// the spawn 32 px ahead of the boss and 16 px up.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("3 - Ground Pound (Class)")]
        [Description("Offset to spawn the ground pound projectiles, relative to the boss.")]
        public Vector2 GroundPoundProjectileOffset { get; set; } = new Vector2(32.0f, -16.0f);

        /// <summary>
        /// Spawned through an EnemySpawnFX, one per free slot in _summons.
        /// </summary>
        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("4 - Summon Enemy (Class)")]
        [Description("Enemy path to summon")]
        public string SummonEnemyPath { get; set; } = "Enemies\\FlyingImp";
        /// <summary>
        /// Each position is one summon slot whose index matches _summons. The count also sizes the
        /// spawn-FX pool and the enemy pool.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("4 - Summon Enemy (Instance)")]
        [Description("Positions to summon enemies.")]
        public List<PropertyVector2> SummonEnemyPositions { get; set; } = new List<PropertyVector2>();
        /// <summary>
        /// Becomes _idleTimer when the summon state ends.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("4 - Summon Enemy (Class)")]
        [Description("Duration to wait after summoning finishes")]
        public float SummonEnemyEndDuration { get; set; } = 5.0f;

        /// <summary>
        /// The time the beam takes to grow from its minimum width to full width. Fireballs only
        /// start after it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Duration to hold the fire breath for.")]
        public float BreathOfFireIntroDuration { get; set; } = 1.0f;
        /// <summary>
        /// The attack time in Desperate, chosen through BreathOfFireCurrentAttackDuration.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Duration to hold the fire breath for.")]
        public float BreathOfFireAttackDurationDesperate { get; set; } = 10.0f;
        /// <summary>
        /// The attack time in every phase other than Desperate.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Duration to hold the fire breath for.")]
        public float BreathOfFireAttackDurationUnhealthy { get; set; } = 10.0f;
        /// <summary>
        /// The time the beam takes to slide off after the attack time. NextAttack follows it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Duration to hold the fire breath for.")]
        public float BreathOfFireOutroDuration { get; set; } = 1.0f;
        /// <summary>
        /// The position of the Beamappearing animation relative to the boss, used while the beam is
        /// Appearing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Offset where the fire breath occurs")]
        public Vector3 BreathOfFireIntroOffset { get; set; } = new Vector3(-92.0f, -44.0f, 0.0f);
        /// <summary>
        /// Anchors the beam's right edge at Position.X + X. The beam is centred vertically on
        /// Position.Y + Y.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Offset where the fire breath occurs")]
        public Vector3 BreathOfFireAttackOffset { get; set; } = new Vector3(-64.0f, -72.0f, 0.0f);

        /// <summary>
        /// Spawned at anchor point 0 by ShootFireball. Init pools 16 of them.
        /// </summary>
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Which projectile to drop when the boss does Breath Of Fire.")]
        public string BreathOfFireProjectilePath { get; set; } = "Boss\\Scotland\\DadianusProjectileSmallFireball";
        /// <summary>
        /// The first fireball fires this long after the intro part of the beam ends.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Delay before the first Breath of Fire projectile.")]
        public float BreathOfFireProjectileInitialDelay { get; set; } = 0.2f;
        /// <summary>
        /// The fireball interval in any non-Desperate phase.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Delay before each subsequent Breath of Fire projectiles.")]
        public float BreathOfFireProjectileRepeatDelayUnhealthy { get; set; } = 0.7f;
        /// <summary>
        /// The fireball interval in Desperate.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Delay before each subsequent Breath of Fire projectiles.")]
        public float BreathOfFireProjectileRepeatDelayDesperate { get; set; } = 0.5f;
        /// <summary>
        /// Passed as the +Y max speed in the third Throw vector.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Max fall speed of Breath of Fire projectiles")]
        public float BreathOfFireProjectileFallMaxSpeed { get; set; } = 175.0f;
        /// <summary>
        /// The Y component of the first Throw vector, next to the horizontal deceleration.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Acceleration of Breath of Fire projectiles")]
        public float BreathOfFireProjectileFallAccel { get; set; } = 695.0f;
        /// <summary>
        /// The initial Y speed. Air drops fall with positive Y, so this negative value launches
        /// fireballs upward.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Launch speed of Breath of Fire projectiles")]
        public float BreathOfFireProjectileVerticalSpeedStart { get; set; } = -230f;
        /// <summary>
        /// Clamps the horizontal launch speed to ±this value before facing is applied.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Maximum horizontal speed of Breath of Fire projectiles")]
        public float BreathOfFireProjectileHorizontalSpeedMax { get; set; } = 230f;
        /// <summary>
        /// The X component of the first Throw vector.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Minimum horizontal speed of Breath of Fire projectiles")]
        public float BreathOfFireProjectileHorizontalDecel { get; set; } = 110f;
        /// <summary>
        /// Used when the target is a Paladin that is not crouching and stands higher than 32 px
        /// below the fireball's spawn.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Maximum horizontal speed of Breath of Fire projectiles")]
        public float BreathOfFireProjectileAimShiftPaladinHigh { get; set; } = -24f;
        /// <summary>
        /// Used for a Paladin that is crouching or lower.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Maximum horizontal speed of Breath of Fire projectiles")]
        public float BreathOfFireProjectileAimShiftPaladin { get; set; } = -24f;
        /// <summary>
        /// The default shift for any target that is not a Paladin.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Maximum horizontal speed of Breath of Fire projectiles")]
        public float BreathOfFireProjectileAimShiftSquire { get; set; } = 0f;
        /// <summary>
        /// A random value in ±this range is added to the shift on every shot.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Maximum horizontal speed of Breath of Fire projectiles")]
        public float BreathOfFireProjectileAimShiftRandom { get; set; } = 8f;
        /// <summary>
        /// Written into the beam's DamageInfoEx when the breath state is entered.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("5 - Breath of Fire (Class)")]
        [Description("Amount of damage to deal per projectile")]
        public float BreathOfFireBeamDamage { get; set; } = 50f;

        /// <summary>
        /// Compared with the X distance measured in the facing direction. Facing right at X 400
        /// with the target at X 500 gives 100 &lt; 116, so the target counts as in range.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("6 - Tail Attack (Class)")]
        [Description("Amount of distance to be from the boss in X to be considered in 'proximity'.")]
        public float TailAttackRange { get; set; } = 116;
        /// <summary>
        /// Continuous time in range, accumulated in Tick. The proximity flag is set once the timer
        /// exceeds this value.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("6 - Tail Attack (Class)")]
        [Description("Delay to be 'in proximity' of boss before it tail attacks.")]
        public float TailAttackProximityActivateDuration { get; set; } = 2.0f;
        /// <summary>
        /// Time out of range before the proximity timer and flag reset. Shorter exits keep the
        /// accumulated time.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("6 - Tail Attack (Class)")]
        [Description("Delay before resetting proximity timer if you leave range.")]
        public float TailAttackProximityClearDuration { get; set; } = 1.0f;
        /// <summary>
        /// The chance per successful Hurt to arm the counter flag.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("6 - Tail Attack (Class)")]
        [Description("Chance to tail attack when in range.")]
        public float TailAttackFromHurtChance { get; set; } = 0.3f;
        /// <summary>
        /// How long the counter flag stays armed after a successful roll.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("6 - Tail Attack (Class)")]
        [Description("Time duration to hold a grude after just hurt")]
        public float TailAttackFromHurtGrudgeDuration { get; set; } = 3.0f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("6 - Tail Attack (Class)")]
        [Description("Damage done by the tail attack.")]
        public float TailAttackDamage { get; set; } = 100f;
        /// <summary>
        /// Idle time after the tail animation before the boss returns to Idle or runs NextAttack.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("6 - Tail Attack (Class)")]
        [Description("Duration to wait after the tail attack has gone away before the next attack.")]
        public float TailAttackEndDuration { get; set; } = 0.5f;

        /// <summary>
        /// Played at the end of the intro's Flash, at each Airdrop animation and when the breath
        /// antic starts.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("Sounds")]
        [Description("")]
        public SoundID RoarSound { get; set; } = new SoundID();
        /// <summary>
        /// Played when the desperate intro starts.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("Sounds")]
        [Description("")]
        public SoundID RoarDesperateSound { get; set; } = new SoundID();
        /// <summary>
        /// Played at each air drop and stopped in Reset.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("Sounds")]
        public SoundID AirDropSound { get; set; } = new SoundID("FoeDudyanosHugeFireballFalling");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("Sounds")]
        public SoundID GroundPoundSound { get; set; } = new SoundID("FoeDudyanosLand");
        /// <summary>
        /// Requested on every update frame while the wing flap antic or loop is playing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("Sounds")]
        public SoundID WingFlapSoundLoop { get; set; } = new SoundID("FoeDudyanosWingAttackLoop");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("Sounds")]
        public SoundID BreathOfFireBlastSound { get; set; } = new SoundID("FoeBabaYagaLastFormAppear");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("Sounds")]
        public SoundID BreathOfFireFireballSound { get; set; } = new SoundID("ChinaFirebarSpawn");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category("Sounds")]
        public SoundID SummoningBeginSound { get; set; } = new SoundID();
        /// <summary>
        /// The localisation key for the boss name shown through IBoss.
        /// </summary>
        public LocID BossName { get; } = new LocID("bossScotland");

        /// <summary>
        /// The time Roar plays in the intro before the intro is finished off.
        /// </summary>
        private const float ROAR_DURATION = 1.5f;
        /// <summary>
        /// The fade length used when the release type is Demo.
        /// </summary>
        private const float FADE_DURATION = 1.5f;
        /// <summary>
        /// The delay after the demo fade completes before the end-of-demo context is loaded.
        /// </summary>
        private const float DEMO_WAIT_AFTER_FADE_DURATION = 0.6f;
        /// <summary>
        /// The FSM id of the inherited idle state.
        /// </summary>
        private const byte STATE_IDLE = 0;
        /// <summary>
        /// The FSM id of the inherited intro state. Awaken jumps to it.
        /// </summary>
        private const byte STATE_INTRO = 10;
        /// <summary>
        /// Shared names for the property-grid categories.
        /// </summary>
        private const string CATEGORY_0_BOSS_CLASS = "0 - Boss (Class)";
        private const string CATEGORY_1_WING_FLAP_CLASS = "1 - Wing Flap (Class)";
        private const string CATEGORY_2_AIR_DROP_CLASS = "2 - Air Drop (Class)";
        private const string CATEGORY_3_GROUND_POUND_CLASS = "3 - Ground Pound (Class)";
        private const string CATEGORY_4_SUMMON_ENEMY_CLASS = "4 - Summon Enemy (Class)";
        private const string CATEGORY_4_SUMMON_ENEMY_INSTANCE = "4 - Summon Enemy (Instance)";
        private const string CATEGORY_5_BREATH_OF_FIRE_CLASS = "5 - Breath of Fire (Class)";
        private const string CATEGORY_6_TAIL_ATTACK_CLASS = "6 - Tail Attack (Class)";
        /// <summary>
        /// The animation set assigned to all seven beam animators in Init.
        /// </summary>
        private const string BEAM_ANIMATION_SET = "2d\\Animations\\Bosses\\Dadianus\\Projectiles\\Projectiles";
        /// <summary>
        /// Starts true, so BossIntroType reports NoWarningManualEnd. Outside Demo builds, the roar
        /// ending sets it to false.
        /// </summary>
        private bool _manualBossIntroEnd = true;
        private float _roarTimer = 0.0f;
        private float _demoWaitTimer = 0.0f;
        private bool _showBossHUD = false;
        /// <summary>
        /// One slot per SummonEnemyPositions entry. A null slot is free and gets a new summon, and
        /// dead or inactive entries are nulled before reuse.
        /// </summary>
        private List<Enemy> _summons = new List<Enemy>();
        /// <summary>
        /// _phase is the current phase. _attackPreviousPhase is the phase of the last attack
        /// NextAttack started, and a difference between them resets the sequence index.
        /// </summary>
        private PhaseTypes _phase = PhaseTypes.Healthy;
        private PhaseTypes _attackPreviousPhase = PhaseTypes.Healthy;
        /// <summary>
        /// The index of the next entry to take from the current attack sequence.
        /// </summary>
        private int _attackSequenceIndex = 0;
        /// <summary>
        /// Shared by wing flap, air drop and ground pound. Each state reloads it on entry.
        /// </summary>
        private int _attackProjectileCount = 0;
        private float _attackProjectileTimer = 0;
        /// <summary>
        /// True selects Unhealthy pattern A and false selects pattern B. It flips each time a
        /// sequence completes.
        /// </summary>
        private bool _attackUnhealthyPatternAB = false;
        /// <summary>
        /// The attack NextAttack chose last. StateAirDrop reads it on entry, and the Unhealthy
        /// pattern choice reads it when the phase changes.
        /// </summary>
        private AttackTypes _attackType = AttackTypes.Count;
        /// <summary>
        /// True means the next drop lands at AirDropOffsetA, and false means AirDropOffsetB.
        /// </summary>
        private bool _airDropLocation = false;
        /// <summary>
        /// Reused for the ramp-up in WingflapLoop and for the ramp-down afterward. It is zeroed
        /// between the two.
        /// </summary>
        private float _windIntensityTimer = 0f;
        /// <summary>
        /// Together these deal the wing flap types from a shuffled deck without repeating the
        /// previous type.
        /// </summary>
        private WingFlapProjectileTypes _wingFlapPreviousProjectileType = WingFlapProjectileTypes.Count;
        private float _wingFlapPreviousY = -1f;
        private int _wingFlapProjectileSpawnOrderIndex = 0;
        private List<WingFlapProjectileTypes> _wingFlapProjectileSpawnOrderList = new List<WingFlapProjectileTypes>();
        /// <summary>
        /// A snapshot of the collision tiles under the barrier. It is taken only on the first
        /// StartBarrier so that later restores always use the tiles from before the barrier.
        /// </summary>
        private Tile[][] _barrierOldTiles = null;
        private AnimatedObject2d _fireBreathBeamStartAnim = new AnimatedObject2d();
        private AnimatedObject2d _fireBreathBeamEndAnim = new AnimatedObject2d();
        private AnimatedObject2d _fireBreathBeamRepeatAnim = new AnimatedObject2d();
        private AnimatedObject2d _fireBreathBeamBlockedTopAnim = new AnimatedObject2d();
        private AnimatedObject2d _fireBreathBeamBlockedTopUnderlayAnim = new AnimatedObject2d();
        private AnimatedObject2d _fireBreathBeamBlockedSideAnim = new AnimatedObject2d();
        private AnimatedObject2d _fireBreathBeamBlockedSideUnderlayAnim = new AnimatedObject2d();
        private FireBreathStates _fireBreathState = FireBreathStates.Hidden;
        /// <summary>
        /// The raw zone is the full beam rectangle. The above and below zones are the damaging
        /// strips around a shield. The front shielded zone runs from the shield's right edge to the
        /// beam's right edge.
        /// </summary>
        private Rectangle _fireBreathRawDetectionZone = new Rectangle();
        private Rectangle _fireBreathDamageAboveZone = new Rectangle();
        private Rectangle _fireBreathDamageBelowZone = new Rectangle();
        private Rectangle _fireBreathFrontShieldedZone = new Rectangle();
        private string _windParticlePath = "";
        /// <summary>
        /// Spawn FX started but not yet reported back through OnSummonFinished. StateSummon only
        /// starts a new one when this is zero.
        /// </summary>
        private int _pendingSummonCount = 0;
        private float _idleTimer;
        /// <summary>
        /// Set to 0.5 on each Idle entry. A tail attack cannot start from Idle or NextAttack until
        /// it reaches zero or below.
        /// </summary>
        private float _tailAttackCooldown;
        /// <summary>
        /// The counter flag comes from hurt rolls and the proximity flag from time in range.
        /// StateTailAttack clears both.
        /// </summary>
        private bool _tailCounterReactionReady;
        private bool _tailProximityReactionReady;
        private float _tailCounterAttackTimer;
        private float _tailProximityActivateTimer;
        private float _tailProximityClearTimer;
        private ParticleSystem _windParticleSystem = new ParticleSystem();
        private DamageInfoEx _fireBreathDamageInfo = new DamageInfoEx();

        private static readonly string[] WING_FLAP_PROJECTILES = new string[]
        {
            "Boss\\Scotland\\DudyanosSpinningSword",
            "Boss\\Scotland\\DudyanosBreakableBlock",
            "Boss\\Scotland\\DudyanosDeflectableProjectile"
        };

        /// <summary>
        /// Each pass runs wing flap, a pause, an air drop, a pause and a ground pound, then wraps
        /// to the start.
        /// </summary>
        private static readonly AttackTypes[] ATTACK_SEQUENCE_HEALTHY = new AttackTypes[]
        {
            AttackTypes.WingFlap,
            AttackTypes.Idle,
            AttackTypes.AirDropHealthy,
            AttackTypes.Idle,
            AttackTypes.GroundPound
        };

        /// <summary>
        /// Unhealthy pattern A. After a full pass, NextAttack flips to pattern B.
        /// </summary>
        private static readonly AttackTypes[] ATTACK_SEQUENCE_UNHEALTHY_A = new AttackTypes[]
        {
            AttackTypes.WingFlap,
            AttackTypes.AirDropUnhealthyA,
            AttackTypes.GroundPound,
            AttackTypes.BreathOfFire
        };

        /// <summary>
        /// Unhealthy pattern B, with a summon between its two air drops.
        /// </summary>
        private static readonly AttackTypes[] ATTACK_SEQUENCE_UNHEALTHY_B = new AttackTypes[]
        {
            AttackTypes.AirDropUnhealthyB1,
            AttackTypes.SummonEnemy,
            AttackTypes.AirDropUnhealthyB2,
            AttackTypes.GroundPound,
        };

        /// <summary>
        /// Used after the desperate intro. Its index restarts at zero because the phase differs
        /// from _attackPreviousPhase.
        /// </summary>
        private static readonly AttackTypes[] ATTACK_SEQUENCE_DESPERATE = new AttackTypes[]
        {
            AttackTypes.BreathOfFire,
            AttackTypes.SummonEnemy,
            AttackTypes.AirDropDesperate,
            AttackTypes.WingFlap,
            AttackTypes.GroundPound
        };

        /// <summary>
        /// The values start at 11, after STATE_INTRO, and AddStates registers the handlers in the
        /// same order as these members.
        /// </summary>
        private enum DragonBossStates
        {
            Sleep = 11,
            WingFlap,
            AirDrop,
            GroundPound,
            SummonEnemy,
            BreathOfFire,
            TailAttack,
            DesperateIntro,
        }

        public DragonBoss() : base()
        {
        }

        /// <summary>
        /// Setting a non-empty path reloads the particle project and re-initialises the system. A
        /// null or empty path only stores the string and leaves the current system alone.
        /// </summary>
        [ParticlePath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Specific)]
        [Category(CATEGORY_1_WING_FLAP_CLASS)]
        [Description("Path for the particle system project")]
        public string WindParticlePath
        {
            get
            {
                return _windParticlePath;
            }
            set
            {
                _windParticlePath = value;
                if (!string.IsNullOrEmpty(_windParticlePath))
                {
                    _windParticleSystem.Uninit();
                    _windParticleSystem.Project = ContextManager.Singleton.LoadContent<ParticleSystemProject>(_windParticlePath);
                    _windParticleSystem.Init();
                    _windParticleSystem.Reset();
                }
            }
        }

        /// <summary>
        /// Any phase other than Desperate uses the Unhealthy values.
        /// </summary>
        private float BreathOfFireCurrentAttackDuration => (_phase != PhaseTypes.Desperate) ? BreathOfFireAttackDurationUnhealthy : BreathOfFireAttackDurationDesperate;
        private float BreathOfFireCurrentProjectileRepeatDelay => (_phase != PhaseTypes.Desperate) ? BreathOfFireProjectileRepeatDelayUnhealthy : BreathOfFireProjectileRepeatDelayDesperate;

        /// <summary>
        /// The intro stays manual-end until the roar completes outside Demo builds, then switches
        /// to Warning.
        /// </summary>
        public BossIntroTypes BossIntroType => !_manualBossIntroEnd ? BossIntroTypes.Warning : BossIntroTypes.NoWarningManualEnd;
        public bool IsHUDVisible => _showBossHUD;
        public bool IsEndOfStageBoss => true;

        /// <summary>
        /// Creates object pools for every projectile, FX and summon the attacks may spawn, sized
        /// from the count properties. For air drops that is the largest of four counts, so 1, 2, 1,
        /// 2 gives a pool of 2. Each beam animator gets its animation set path before Init.
        /// </summary>
        public override void Init()
        {
            base.Init();

            _pushback.CanBePushedBack = true;
            _pushback.CanPushbackBeMirrored = true;

            GameObjectPoolManager.Singleton.AddPool(WingFlapProjectilePathSword, (int)WingFlapProjectileCount.Max);
            GameObjectPoolManager.Singleton.AddPool(WingFlapProjectilePathBlock, (int)WingFlapProjectileCount.Max);
            GameObjectPoolManager.Singleton.AddPool(WingFlapProjectilePathDeflectable, (int)WingFlapProjectileCount.Max);
            GameObjectPoolManager.Singleton.AddPool(AirDropProjectilePath, Math.Max(Math.Max(Math.Max(AirDropHealthyCount, AirDropUnhealthyACount), AirDropUnhealthyB1Count), AirDropUnhealthyB2Count));
            GameObjectPoolManager.Singleton.AddPool("FX\\EnemySpawnFX", SummonEnemyPositions.Count);
            GameObjectPoolManager.Singleton.AddPool(SummonEnemyPath, SummonEnemyPositions.Count);
            GameObjectPoolManager.Singleton.AddPool(GroundPoundProjectilePath, Math.Max(Math.Max(GroundPoundProjectileHealthyCount, GroundPoundProjectileUnhealthyCount), GroundPoundProjectileDesperateCount));
            GameObjectPoolManager.Singleton.AddPool(BreathOfFireProjectilePath, 16);
            // Capacity only. Reset fills the list with one null slot per position.
            _summons.Capacity = SummonEnemyPositions.Count;
            _summons.Clear();
            _fireBreathBeamStartAnim.AnimationSetPath = BEAM_ANIMATION_SET;
            _fireBreathBeamEndAnim.AnimationSetPath = BEAM_ANIMATION_SET;
            _fireBreathBeamRepeatAnim.AnimationSetPath = BEAM_ANIMATION_SET;
            _fireBreathBeamBlockedTopAnim.AnimationSetPath = BEAM_ANIMATION_SET;
            _fireBreathBeamBlockedTopUnderlayAnim.AnimationSetPath = BEAM_ANIMATION_SET;
            _fireBreathBeamBlockedSideAnim.AnimationSetPath = BEAM_ANIMATION_SET;
            _fireBreathBeamBlockedSideUnderlayAnim.AnimationSetPath = BEAM_ANIMATION_SET;
            _fireBreathBeamStartAnim.Init();
            _fireBreathBeamEndAnim.Init();
            _fireBreathBeamRepeatAnim.Init();
            _fireBreathBeamBlockedTopAnim.Init();
            _fireBreathBeamBlockedTopUnderlayAnim.Init();
            _fireBreathBeamBlockedSideAnim.Init();
            _fireBreathBeamBlockedSideUnderlayAnim.Init();
            _windParticleSystem.Init();
        }

        public override void Uninit()
        {
            base.Uninit();

            _windParticleSystem.Uninit();
            _windParticleSystem.Project = null;
            _summons.Clear();
        }

        /// <summary>
        /// Adds the eight DragonBossStates handlers after the base states. Their order matches the
        /// enum values.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateSleep));
            _fsm.AddState(new FSM.State(StateWingFlap));
            _fsm.AddState(new FSM.State(StateAirDrop));
            _fsm.AddState(new FSM.State(StateGroundPound));
            _fsm.AddState(new FSM.State(StateSummon));
            _fsm.AddState(new FSM.State(StateBreathOfFire));
            _fsm.AddState(new FSM.State(StateTailAttack));
            _fsm.AddState(new FSM.State(StateDesperateIntro));
        }

        /// <summary>
        /// Returns the boss to its pre-fight state: summons from the last attempt are deactivated,
        /// slots and counters are cleared, attack randomness is rolled again, the barrier tiles are
        /// restored, camera triggers are reset and the FSM goes back to Sleep.
        /// </summary>
        public override void Reset()
        {
            foreach (var summon in _summons)
            {
                if (summon != null)
                {
                    summon.Active = false;
                }
            }

            base.Reset();

            _pushback.CanBePushedBack = true;
            _roarTimer = 0;
            _demoWaitTimer = 0;
            _showBossHUD = false;
            _manualBossIntroEnd = true;
            _summons.Clear();
            // OnSummonFinished and StateSummon index _summons by slot, so the list length must
            // equal the number of positions.
            while (_summons.Count < SummonEnemyPositions.Count)
            {
                _summons.Add(null);
            }

            _phase = PhaseTypes.Healthy;
            _attackPreviousPhase = PhaseTypes.Healthy;
            _attackSequenceIndex = 0;
            _attackProjectileCount = 0;
            // A coin flip picks the starting Unhealthy pattern. NextAttack can override it when
            // the Unhealthy phase begins.
            _attackUnhealthyPatternAB = BehaviorRandomizer.GetRandom() < 0.5;
            _attackType = AttackTypes.Count;
            _airDropLocation = false;
            _wingFlapPreviousProjectileType = WingFlapProjectileTypes.Count;
            _wingFlapPreviousY = -1;
            _wingFlapProjectileSpawnOrderList.Clear();
            // Deals each wing flap type into the deck once, then shuffles with the behaviour
            // randomizer.
            for (int i = 0; i < (int)WingFlapProjectileTypes.Count; i++)
            {
                _wingFlapProjectileSpawnOrderList.Add((WingFlapProjectileTypes)i);
            }
            _wingFlapProjectileSpawnOrderList.Shuffle(BehaviorRandomizer);
            _wingFlapProjectileSpawnOrderIndex = 0;
            // The particle system starts at the boss's position with its emitters stopped. The
            // wing flap moves it to the playfield edge before starting it.
            _windParticleSystem.InitialPosition = Position.ToVector2();
            _windParticleSystem.Position = Position.ToVector2();
            _windParticleSystem.Reset();
            _windParticleSystem.StopEmitters();

            // Holds the boss at the phase-3 threshold. StateDesperateIntro's OnExit sets MinHP to
            // 0.
            MinHP = (int)(MaxHP * Phase3RequiredHPRatio);
            // Restores the collision tiles only if a barrier snapshot exists.
            StopBarrier();

            foreach (CameraZoneTrigger cameraZoneTrigger in Scene2d.Active.GetGameObjectsOfType<CameraZoneTrigger>())
            {
                cameraZoneTrigger.Reset();
            }

            AudioManager.Singleton.StopSound(AirDropSound, true);

            _pendingSummonCount = 0;

            // The boss waits in Sleep until Awaken is called.
            _fsm.SetState((byte)DragonBossStates.Sleep);
        }

        /// <summary>
        /// After a reseed, the pattern choice and the wing flap deck are rebuilt from the new seed.
        /// _wingFlapProjectileSpawnOrderIndex is left as it is.
        /// </summary>
        public override void SetNewRandomizersSeed(int seed)
        {
            base.SetNewRandomizersSeed(seed);
            _attackUnhealthyPatternAB = BehaviorRandomizer.GetRandom() < 0.5;
            _wingFlapProjectileSpawnOrderList.Clear();
            for (int i = 0; i < (int)WingFlapProjectileTypes.Count; i++)
            {
                _wingFlapProjectileSpawnOrderList.Add((WingFlapProjectileTypes)i);
            }
            _wingFlapProjectileSpawnOrderList.Shuffle(BehaviorRandomizer);
        }

        /// <summary>
        /// The only exit from Sleep shown here. It moves straight to the inherited intro state.
        /// </summary>
        public void Awaken()
        {
            _fsm.ChangeState(STATE_INTRO);
        }

        /// <summary>
        /// Checks the threshold for the current phase only. Healthy with MaxHP 1000 advances at 750
        /// HP or lower, Unhealthy at 300 or lower, and Desperate never advances.
        /// </summary>
        private bool ShouldAdvancePhase()
        {
            switch (_phase)
            {
                case PhaseTypes.Healthy:
                    return HP <= MaxHP * Phase2RequiredHPRatio;
                case PhaseTypes.Unhealthy:
                    return HP <= MaxHP * Phase3RequiredHPRatio;
                default:
                    return false;
            }
        }
        /// <summary>
        /// The grudge roll happens only when the base reports that damage was taken. A success arms
        /// the counter flag for TailAttackFromHurtGrudgeDuration.
        /// </summary>
        public override bool Hurt(DamageInfo damageInfo)
        {
            bool hurt = base.Hurt(damageInfo);
            if (hurt && BehaviorRandomizer.GetRandom() < TailAttackFromHurtChance)
            {
                _tailCounterReactionReady = true;
                _tailCounterAttackTimer = TailAttackFromHurtGrudgeDuration;
            }
            return hurt;
        }

        /// <summary>
        /// Requires a target that the boss is facing, and compares only X distance along the facing
        /// direction with TailAttackRange. Y is ignored.
        /// </summary>
        private bool IsTargetInTailAttackRange()
        {
            if (_target == null)
            {
                return false;
            }

            if (!IsFacingTarget())
            {
                return false;
            }

            return (IsFacingRight && _target.Position.X - Position.X < TailAttackRange) ||
                (!IsFacingRight && Position.X - _target.Position.X < TailAttackRange);
        }

        /// <summary>
        /// Runs in every state. It updates the wind particles and the two tail-attack triggers that
        /// Idle and NextAttack read.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            _windParticleSystem.Tick(deltaTime);

            // Time in range accumulates and cancels any pending clear. Once it exceeds the
            // activate duration, the proximity flag is set.
            if (IsTargetInTailAttackRange())
            {
                _tailProximityActivateTimer += deltaTime;
                _tailProximityClearTimer = 0;
                if (_tailProximityActivateTimer > TailAttackProximityActivateDuration)
                {
                    _tailProximityReactionReady = true;
                }
            }
            else
            {
                // Leaving range only resets progress after TailAttackProximityClearDuration of
                // continuous absence. A 0.5 s step out keeps the accumulated time.
                _tailProximityClearTimer += deltaTime;
                if (_tailProximityClearTimer >= TailAttackProximityClearDuration)
                {
                    _tailProximityActivateTimer = 0;
                    _tailProximityReactionReady = false;
                }
            }
            // The grudge timer runs down and clears the counter flag once it goes below zero.
            if (_tailCounterAttackTimer > 0)
            {
                _tailCounterAttackTimer -= deltaTime;
                if (_tailCounterAttackTimer < 0)
                {
                    _tailCounterReactionReady = false;
                }
            }
        }

        /// <summary>
        /// Callback from EnemySpawnFX. spawnData holds the boxed slot index StateSummon passed in,
        /// so the new enemy fills that slot. It faces the target, or is flipped when there is none,
        /// and releases one pending count.
        /// </summary>
        private void OnSummonFinished(Actor2d spawn, object spawnData)
        {
            Player target = GetTarget();
            int id = (int)spawnData;
            _summons[id] = (Enemy)spawn;
            if (target != null)
            {
                spawn.HorizontalFlipped = ParisMath.GetFlipToTarget(spawn.Position, target.Position);
            }
            else
            {
                spawn.HorizontalFlipped = true;
            }

            _pendingSummonCount--;
        }

        public override void Render()
        {
            base.Render();

            _windParticleSystem.Render();
        }

        /// <summary>
        /// Chooses and enters the next attack. It advances the phase if the HP threshold is
        /// crossed, selects the phase's sequence, resets or wraps the index, gives a ready tail
        /// attack priority, and otherwise changes to the state for the sequence entry and advances
        /// the index.
        /// </summary>
        private void NextAttack()
        {
            bool doDesperationIntro = false;

            if (ShouldAdvancePhase())
            {
                doDesperationIntro = true;
                _phase++;
            }

            AttackTypes[] attackSequence = null;
            switch (_phase)
            {
                case PhaseTypes.Healthy:
                    attackSequence = ATTACK_SEQUENCE_HEALTHY;
                    break;
                case PhaseTypes.Unhealthy:
                    // On entry to Unhealthy, the last Healthy attack decides the pattern. Coming
                    // from AirDropHealthy gives pattern A, and coming from WingFlap gives pattern
                    // B.
                    if (_phase != _attackPreviousPhase)
                    {
                        if (_attackType == AttackTypes.AirDropHealthy)
                        {
                            _attackUnhealthyPatternAB = true;
                        }
                        if (_attackType == AttackTypes.WingFlap)
                        {
                            _attackUnhealthyPatternAB = false;
                        }
                    }
                    attackSequence = (_attackUnhealthyPatternAB) ? ATTACK_SEQUENCE_UNHEALTHY_A : ATTACK_SEQUENCE_UNHEALTHY_B;
                    break;
                case PhaseTypes.Desperate:
                    // Entering Desperate first runs the roar intro and returns without touching
                    // the index or the previous phase. StateDesperateIntro then calls NextAttack
                    // again, and the phase mismatch resets the index to 0.
                    if (doDesperationIntro)
                    {
                        _idleTimer = IdleDuration;
                        _fsm.ChangeState((byte)DragonBossStates.DesperateIntro);
                        return;
                    }
                    else
                    {
                        attackSequence = ATTACK_SEQUENCE_DESPERATE;
                    }
                    break;
            }

            // A phase change always restarts the sequence. Reaching the end wraps to 0 and toggles
            // the A/B flag in every phase, but only Unhealthy re-reads it to switch sequences.
            if (_phase != _attackPreviousPhase)
            {
                _attackSequenceIndex = 0;
            }
            else if (_attackSequenceIndex >= attackSequence.Length)
            {
                _attackSequenceIndex = 0;
                _attackUnhealthyPatternAB = !_attackUnhealthyPatternAB;
                if (_phase == PhaseTypes.Unhealthy)
                {
                    attackSequence = (_attackUnhealthyPatternAB) ? ATTACK_SEQUENCE_UNHEALTHY_A : ATTACK_SEQUENCE_UNHEALTHY_B;
                }
            }

            // A ready tail attack preempts the sequence without consuming its entry or updating
            // _attackPreviousPhase, so the same attack is picked on the next call. The IsInState
            // check avoids re-entering TailAttack while it is already running.
            if (IsTargetInTailAttackRange() && _tailAttackCooldown <= 0)
            {
                if (_tailProximityReactionReady || _tailCounterReactionReady)
                {
                    if (!_fsm.IsInState((byte)DragonBossStates.TailAttack))
                    {
                        _fsm.ChangeState((byte)DragonBossStates.TailAttack);
                        return;
                    }
                }
            }

            // _attackType is set before ChangeState because StateAirDrop's OnEnter reads it to get
            // its drop count.
            _attackType = attackSequence[_attackSequenceIndex];
            switch (_attackType)
            {
                case AttackTypes.Idle:
                    _fsm.ChangeState(STATE_IDLE);
                    break;
                case AttackTypes.WingFlap:
                    _fsm.ChangeState((byte)DragonBossStates.WingFlap);
                    break;
                case AttackTypes.SummonEnemy:
                    _fsm.ChangeState((byte)DragonBossStates.SummonEnemy);
                    break;
                case AttackTypes.GroundPound:
                    _fsm.ChangeState((byte)DragonBossStates.GroundPound);
                    break;
                case AttackTypes.BreathOfFire:
                    _fsm.ChangeState((byte)DragonBossStates.BreathOfFire);
                    break;
                case AttackTypes.AirDropHealthy:
                case AttackTypes.AirDropUnhealthyA:
                case AttackTypes.AirDropUnhealthyB1:
                case AttackTypes.AirDropUnhealthyB2:
                case AttackTypes.AirDropDesperate:
                    _fsm.ChangeState((byte)DragonBossStates.AirDrop);
                    break;
            }

            _attackSequenceIndex++;
            _attackPreviousPhase = _phase;
            // Set after the state change. States that return to Idle later overwrite it with their
            // own end duration.
            _idleTimer = IdleDuration;
        }

        /// <summary>
        /// Maps each AirDrop attack type to its projectile count. Any other type gets 1.
        /// </summary>
        private int GetAirDropCount(AttackTypes attackType)
        {
            switch (attackType)
            {
                case AttackTypes.AirDropHealthy:
                    return AirDropHealthyCount;
                case AttackTypes.AirDropUnhealthyA:
                    return AirDropUnhealthyACount;
                case AttackTypes.AirDropUnhealthyB1:
                    return AirDropUnhealthyB1Count;
                case AttackTypes.AirDropUnhealthyB2:
                    return AirDropUnhealthyB2Count;
                case AttackTypes.AirDropDesperate:
                    return AirDropDesperateCount;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Builds an 8-tile-wide, full-height strip ending one tile left of the first
        /// CameraZoneTrigger. With TileScale 16 and the trigger at X 2000, that is X 1856 with
        /// width 127. At least one CameraZoneTrigger must exist, because a null doorTrigger would
        /// be dereferenced.
        /// </summary>
        private Rectangle GetBarrierZone()
        {
            TileLayer tileLayer = Scene2d.Active.Playfield.CollisionLayer;
            Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;

            CameraZoneTrigger doorTrigger = Scene2d.Active.GetGameObjectsOfType<CameraZoneTrigger>().FirstOrDefault();
            int barrierWidth = tileLayer.TileScale * 8;

            return new Rectangle((int)doorTrigger.Position.X - barrierWidth - tileLayer.TileScale, 0, barrierWidth - 1, (int)playfieldSize.Y);
        }

        /// <summary>
        /// Copies the saved TileIDs back row by row. This relies on GetTiles returning the same
        /// grid shape as the snapshot, which holds while GetBarrierZone gives the same rectangle.
        /// </summary>
        private void StopBarrier()
        {
            if (_barrierOldTiles != null)
            {
                var barrierZone = GetBarrierZone();
                var tiles = Scene2d.Active.Playfield.CollisionLayer.GetTiles(barrierZone, true);

                for (int y = 0; y < tiles.Length; y++)
                {
                    Tile[] rowOld = _barrierOldTiles[y];
                    Tile[] rowTiles = tiles[y];
                    for (int x = 0; x < rowTiles.Length; x++)
                    {
                        rowTiles[x].TileID = rowOld[x].TileID;
                    }
                }
            }
        }

        /// <summary>
        /// Clears any player overlapping the barrier strip out of it, snapshots the tiles once,
        /// then sets every tile in the strip to ID 1.
        /// </summary>
        private void StartBarrier()
        {
            var barrierZone = GetBarrierZone();
            var player = Scene2d.Active.GetGameObjectsOfType<Player>().ToList();
            foreach (var p in player)
            {
                Rectangle playerCollision = p.BodyComponent.GetCollisionAtWorldPos();
                if (barrierZone.Intersects(playerCollision))
                {
                    // If squire, move back. If paladin, teleport to start of stage.
                    if (p is Squire || p.IsActivePlayerObject)
                    {
                        p.TeleportTo(new Vector3(barrierZone.Right + 32, p.Position.Y, 0.0f));
                    }
                    else if (p is Paladin)
                    {
                        p.TeleportTo(p.InitialPosition);
                    }
                }
            }

            // The snapshot is taken only once, so a second StartBarrier does not save the barrier
            // tiles themselves as the originals.
            if (_barrierOldTiles == null)
            {
                _barrierOldTiles = Scene2d.Active.Playfield.CollisionLayer.GetTiles(barrierZone, false);
            }
            Scene2d.Active.Playfield.CollisionLayer.SetTilesId(barrierZone, 1);
        }

        /// <summary>
        /// Order: the barrier goes up, all objects are told the intro ended, then Idle begins.
        /// _idleTimer is set after ChangeState, and Idle's OnEnter does not overwrite it.
        /// </summary>
        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();

            StartBarrier();
            SendMessageAll(GameMessageType.BossIntroEnd);

            _fsm.ChangeState(STATE_IDLE);
            _idleTimer = IntroIdleDuration;
        }

        /// <summary>
        /// Draws the beam from right to left: the head at the right end of the damaging zone,
        /// repeated body tiles, the tail end at the left, then blocked-shield overlays when a
        /// shield splits the beam. Nothing is drawn until the first Active update fills the raw
        /// zone.
        /// </summary>
        private void RenderFireBreath()
        {
            if (_fireBreathRawDetectionZone.IsEmpty)
            {
                return;
            }

            // Every beam piece draws at the render priority registered as "Spikes".
            float lineZ = Renderer.Singleton.PriorityManager.GetRenderPriority("Spikes");

            // Draw beam head.
            Rectangle damageAboveZone = _fireBreathDamageAboveZone;
            Rectangle frontZone = _fireBreathFrontShieldedZone;
            float z = 0f;
            if (_fireBreathBeamStartAnim.AnimationData.GetDrawArguments(_fireBreathBeamStartAnim.CurrentAnimationID, _fireBreathBeamStartAnim.CurrentFrameID, 0, false, false, ref z, out Texture2D texture, out Rectangle frame, out Vector2 pos, out SpriteEffects flip))
            {
                Vector2 origin = frame.Origin2D();
                // The head's main part is clipped to the damaging-above height. When a shield cuts
                // the beam, only the part above the shield is drawn there.
                Vector2 mainSize = new Vector2(frame.Width, Math.Min(_fireBreathDamageAboveZone.Height, frame.Height));
                Vector2 mainPos = new Vector2(_fireBreathDamageAboveZone.Right - frame.Width, _fireBreathRawDetectionZone.Center.Y - frame.Height / 2);

                // The head part below the shield is as wide as the shielded zone's overlap, capped
                // at the frame width. A shielded zone 30 px wide with a 48 px frame gives 30.
                Vector2 frontSize = new Vector2((int)Math.Min((int)Math.Max(_fireBreathRawDetectionZone.Right - _fireBreathFrontShieldedZone.Left, 0), frame.Width), _fireBreathFrontShieldedZone.Height);

                if (mainSize.X > 0 && mainSize.Y > 0)
                {
                    Renderer.Singleton.DrawTexture(texture, origin, mainSize, mainPos, mainSize, z, Vector2.Zero, flip, Color.White, lineZ);
                }
                if (frontSize.X > 0 && frontSize.Y > 0)
                {
                    // Source and destination both start below mainSize.Y and are right-aligned
                    // within the frame, so the lower slice lines up with the upper one.
                    Vector2 frontOrigin = new Vector2(origin.X + frame.Width - frontSize.X, origin.Y + mainSize.Y);
                    Vector2 frontPos = new Vector2(mainPos.X + frame.Width - frontSize.X, mainPos.Y + mainSize.Y);
                    Renderer.Singleton.DrawTexture(texture, frontOrigin, frontSize, frontPos, frontSize, z, Vector2.Zero, flip, Color.White, lineZ);

                }

                damageAboveZone.Width -= frame.Width;
                frontZone.Width -= frame.Width;
            }

            // Draw beam main.
            float aboveZ = 0f;
            if (_fireBreathBeamRepeatAnim.AnimationData.GetDrawArguments(
                _fireBreathBeamRepeatAnim.CurrentAnimationID,
                _fireBreathBeamRepeatAnim.CurrentFrameID,
                0,
                false,
                false,
                ref aboveZ,
                out Texture2D aboveTexture,
                out Rectangle aboveFrame,
                out Vector2 abovePos,
                out SpriteEffects aboveFlip))
            {
                // Integer division counts the whole tiles. A remaining width of 300 with 32 px
                // frames gives 9 tiles covering 288 px.
                int numDamagingBeams = damageAboveZone.Width / aboveFrame.Width;
                int numShieldedBeams = frontZone.Width / aboveFrame.Width;
                int remainShieldedWidth = Math.Max(frontZone.Width - numShieldedBeams * aboveFrame.Width, 0);

                Vector2 aboveOrigin = aboveFrame.Origin2D();
                Vector2 damagingSize = new Vector2(aboveFrame.Width, _fireBreathDamageAboveZone.Height);
                // Tile i's left edge is Right - (i+1) * frame width, so the tiles run leftward
                // from the head.
                for (int i = 0; i < numDamagingBeams; i++)
                {
                    Renderer.Singleton.DrawTexture(aboveTexture, aboveOrigin, damagingSize, new Vector2(damageAboveZone.Right - (i + 1) * aboveFrame.Width, _fireBreathRawDetectionZone.Center.Y - aboveFrame.Height / 2), damagingSize, aboveZ, Vector2.Zero, aboveFlip, Color.White, lineZ);
                }

                if (frontZone.Width > 0)
                {
                    Vector2 frontSize = new Vector2(aboveFrame.Width, _fireBreathFrontShieldedZone.Height);
                    // The source rectangle is moved down by the damaging height, so the shielded
                    // row uses the lower part of the same texture.
                    Vector2 frontOrigin = new Vector2(aboveOrigin.X, aboveOrigin.Y + damagingSize.Y);
                    for (int i = 0; i < numShieldedBeams; i++)
                    {
                        Renderer.Singleton.DrawTexture(aboveTexture, frontOrigin, frontSize, new Vector2(damageAboveZone.Right - (i + 1) * aboveFrame.Width, _fireBreathRawDetectionZone.Center.Y - aboveFrame.Height / 2 + damagingSize.Y), frontSize, aboveZ, Vector2.Zero, aboveFlip, Color.White, lineZ);
                    }
                    if (remainShieldedWidth > 0)
                    {
                        Vector2 shieldSize = new Vector2(remainShieldedWidth, _fireBreathFrontShieldedZone.Height);
                        Vector2 shieldOrigin = new Vector2(frontOrigin.X + aboveFrame.Width - shieldSize.X, frontOrigin.Y);
                        // The partial tile is right-aligned within the next slot to the left of
                        // the full shielded tiles.
                        Renderer.Singleton.DrawTexture(aboveTexture, shieldOrigin, shieldSize, new Vector2(damageAboveZone.Right - (numShieldedBeams + 1) * aboveFrame.Width + aboveFrame.Width - shieldSize.X, _fireBreathRawDetectionZone.Center.Y - aboveFrame.Height / 2 + damagingSize.Y), shieldSize, aboveZ, Vector2.Zero, aboveFlip, Color.White, lineZ);
                    }
                }
            }

            // Draw beam end.
            float endZ = 0f;
            if (_fireBreathBeamEndAnim.AnimationData.GetDrawArguments(_fireBreathBeamEndAnim.CurrentAnimationID, _fireBreathBeamEndAnim.CurrentFrameID, 0, false, false, ref endZ, out Texture2D endTexture, out Rectangle endFrame, out Vector2 endPos, out SpriteEffects endFlip))
            {
                // The tail end sits 8 px left of the damaging zone's left edge.
                Vector2 endOffset = new Vector2(-8.0f, 0.0f);

                Vector2 endOrigin = endFrame.Origin2D();
                Vector2 endSize = new Vector2(endFrame.Width, Math.Min(_fireBreathDamageAboveZone.Height, endFrame.Height));
                Vector2 endPosFinal = new Vector2(_fireBreathDamageAboveZone.Left + endOffset.X, _fireBreathRawDetectionZone.Center.Y - endFrame.Height / 2 + endOffset.Y);

                if (endSize.X > 0 && endSize.Y > 0)
                {
                    Renderer.Singleton.DrawTexture(endTexture, endOrigin, endSize, endPosFinal, endSize, endZ, Vector2.Zero, endFlip, Color.White, lineZ);
                }
            }

            // Shield overlays are drawn only while a shielded front zone exists.
            if (_fireBreathFrontShieldedZone.Width > 0)
            {
                // Draw beam blocked top.
                float topZ = 0f;
                if (_fireBreathBeamBlockedTopAnim.AnimationData.GetDrawArguments(_fireBreathBeamBlockedTopAnim.CurrentAnimationID, _fireBreathBeamBlockedTopAnim.CurrentFrameID, 0, false, false, ref topZ, out Texture2D topTexture, out Rectangle topFrame, out Vector2 topPos, out SpriteEffects topFlip) &&
                    _fireBreathBeamBlockedTopUnderlayAnim.AnimationData.GetDrawArguments(_fireBreathBeamBlockedTopUnderlayAnim.CurrentAnimationID, _fireBreathBeamBlockedTopUnderlayAnim.CurrentFrameID, 0, false, false, ref topZ, out topTexture, out Rectangle topUnderlayFrame, out Vector2 topUnderlayPos, out topFlip))
                {
                    Vector2 topOffset = new Vector2(8.0f, 4.0f);
                    Vector2 topTrailingOffset = new Vector2(8.0f, 8.0f);
                    Vector2 topShieldUnderlayOffset = new Vector2(-1.0f, -4.0f);
                    Vector2 topShieldOffset = new Vector2(-4.0f, -6.0f);

                    // Runs from the beam's left edge to the nearer of the shield's left edge and
                    // half a frame short of the beam head. Raw left 100, shield left 340, raw
                    // right 400 and a 32 px frame give min(340, 384) - 100 = 240, which is 7 tiles
                    // and a 16 px remainder.
                    int shieldedTotalWidth = Math.Min(_fireBreathFrontShieldedZone.Left, _fireBreathRawDetectionZone.Right - topFrame.Width / 2) - _fireBreathRawDetectionZone.Left;
                    int numShieldedBeams = shieldedTotalWidth / topFrame.Width;
                    int remainShieldedWidth = Math.Min(Math.Max(shieldedTotalWidth - numShieldedBeams * topFrame.Width, 0), topFrame.Width);

                    Vector2 shieldedUnderlayOrigin = topUnderlayFrame.Origin2D();
                    Vector2 shieldedUnderlaySize = topUnderlayFrame.Size.ToVector2();
                    Vector2 shieldedOrigin = topFrame.Origin2D();
                    Vector2 shieldedSize = topFrame.Size.ToVector2();
                    for (int i = 0; i < numShieldedBeams; i++)
                    {
                        Renderer.Singleton.DrawTexture(topTexture, shieldedUnderlayOrigin, shieldedUnderlaySize, new Vector2(damageAboveZone.Left + i * topFrame.Width + topTrailingOffset.X, _fireBreathDamageAboveZone.Bottom - shieldedUnderlaySize.Y + topOffset.Y), shieldedUnderlaySize, topZ, Vector2.Zero, topFlip, Color.White, lineZ);
                        Renderer.Singleton.DrawTexture(topTexture, shieldedOrigin, shieldedSize, new Vector2(damageAboveZone.Left + i * topFrame.Width + topTrailingOffset.X, _fireBreathDamageAboveZone.Bottom - shieldedSize.Y + topTrailingOffset.Y), shieldedSize, topZ, Vector2.Zero, topFlip, Color.White, lineZ);
                    }

                    if (remainShieldedWidth > 0)
                    {
                        Vector2 sizedUnderlaySize = new Vector2(remainShieldedWidth, topUnderlayFrame.Height);
                        Vector2 sizedUnderlayOrigin = new Vector2(shieldedUnderlayOrigin.X, shieldedUnderlayOrigin.Y);
                        Vector2 sizedSize = new Vector2(remainShieldedWidth, topFrame.Height);
                        Vector2 sizedOrigin = new Vector2(shieldedOrigin.X, shieldedOrigin.Y);
                        Renderer.Singleton.DrawTexture(topTexture, sizedUnderlayOrigin, sizedUnderlaySize, new Vector2(damageAboveZone.Left + numShieldedBeams * topFrame.Width + topTrailingOffset.X, _fireBreathDamageAboveZone.Bottom - shieldedUnderlaySize.Y + topOffset.Y), sizedUnderlaySize, topZ, Vector2.Zero, topFlip, Color.White, lineZ);
                        Renderer.Singleton.DrawTexture(topTexture, sizedOrigin, sizedSize, new Vector2(damageAboveZone.Left + numShieldedBeams * topFrame.Width + topTrailingOffset.X, _fireBreathDamageAboveZone.Bottom - sizedSize.Y + topTrailingOffset.Y), sizedSize, topZ, Vector2.Zero, topFlip, Color.White, lineZ);
                    }

                    // Side pieces need a shielded width over 2 px, and the underlay needs more
                    // than 20. Both are placed at the front zone's origin plus fixed offsets.
                    if (_fireBreathFrontShieldedZone.Width > 2)
                    {
                        // Draw beam barrier underlay.
                        if (_fireBreathFrontShieldedZone.Width > 20 && _fireBreathBeamBlockedSideUnderlayAnim.AnimationData.GetDrawArguments(_fireBreathBeamBlockedSideUnderlayAnim.CurrentAnimationID, _fireBreathBeamBlockedSideUnderlayAnim.CurrentFrameID, 0, false, false, ref topZ, out Texture2D sideShieldTexture, out Rectangle sideShieldFrame, out Vector2 sideShieldPos, out SpriteEffects sideShieldFlip))
                        {
                            Renderer.Singleton.DrawTexture(sideShieldTexture, sideShieldFrame.Origin2D(), sideShieldFrame.Size.ToVector2(), frontZone.Origin2D() + topShieldUnderlayOffset, sideShieldFrame.Size.ToVector2(), topZ, Vector2.Zero, sideShieldFlip, Color.White, lineZ);
                        }

                        // Draw beam barrier main.
                        if (_fireBreathBeamBlockedSideAnim.AnimationData.GetDrawArguments(_fireBreathBeamBlockedSideAnim.CurrentAnimationID, _fireBreathBeamBlockedSideAnim.CurrentFrameID, 0, false, false, ref topZ, out Texture2D sideTexture, out Rectangle sideFrame, out Vector2 sidePos, out SpriteEffects sideFlip))
                        {
                            Renderer.Singleton.DrawTexture(sideTexture, sideFrame.Origin2D(), sideFrame.Size.ToVector2(), frontZone.Origin2D() + topShieldOffset, sideFrame.Size.ToVector2(), topZ, Vector2.Zero, sideFlip, Color.White, lineZ);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fires one arcing fireball from anchor 0 toward the target. Its horizontal speed is the X
        /// distance minus an aim shift that depends on target type and height, randomised, halved
        /// when closer than 150, clamped, and mirrored for facing.
        /// </summary>
        private void ShootFireball()
        {
            if (_target == null)
            {
                return;
            }

            AudioManager.Singleton.PlaySound(BreathOfFireFireballSound, -1);

            EnemyProjectile fireball = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(BreathOfFireProjectilePath, GetAnchorPoint(0).ToVector3());

            Vector3 targetPos = _target.Position;
            Paladin targetPally = _target as Paladin;
            float shift = BreathOfFireProjectileAimShiftSquire;
            float speedScale = 1f;
            if (targetPally != null)
            {
                // A standing Paladin whose Y is less than the fireball's Y + 32 counts as high.
                shift = (!targetPally.IsCrouching && targetPally.Position.Y < fireball.Position.Y + 32) ? BreathOfFireProjectileAimShiftPaladinHigh : BreathOfFireProjectileAimShiftPaladin;
            }

            // Distance along the facing direction, floored at 0. A target behind the boss gets 0
            // horizontal distance.
            float xDistFromTargetWhenFlipped = Math.Max((IsFacingRight) ? targetPos.X - Position.X : Position.X - targetPos.X, 0);
            shift += BehaviorRandomizer.GetRandom(-BreathOfFireProjectileAimShiftRandom, BreathOfFireProjectileAimShiftRandom);
            // Worked example: a standing high Paladin gives -24, a random +5 makes it -19, and a
            // distance of 120 halves it to -9.5, so the X speed is 120 + 9.5 = 129.5 before
            // clamping to ±230.
            if (xDistFromTargetWhenFlipped < 150)
            {
                shift *= 0.5f;
            }
            else if (xDistFromTargetWhenFlipped < 96 + 16)
            {
                shift *= 0.0f;
                speedScale *= 1.3f;
            }
            // The X speed is clamped to the horizontal maximum. The Y speed is the start speed
            // times speedScale. InvertFacing then flips X for the boss's facing.
            Vector3 speed = new Vector3(ParisMath.Clamp(xDistFromTargetWhenFlipped - shift, -BreathOfFireProjectileHorizontalSpeedMax, +BreathOfFireProjectileHorizontalSpeedMax), BreathOfFireProjectileVerticalSpeedStart * speedScale, 0);
            fireball.Throw(new Vector3(BreathOfFireProjectileHorizontalDecel, BreathOfFireProjectileFallAccel, 0), ParisMath.InvertFacing(speed, IsFacingRight), new Vector3(0, BreathOfFireProjectileFallMaxSpeed, 0));
            fireball.HorizontalFlipped = HorizontalFlipped;
        }

        /// <summary>
        /// Writes the wind to every object in the scene, not only the visible ones. At intensity 0
        /// players get zero passive speed and weather returns to scale 1 and no force, which is how
        /// the ramp-down ends the wind.
        /// </summary>
        private void ApplyWind(float intensity)
        {
            List<GameObjectData> gameObjectData = Scene2d.Active.GameObject2dList;
            for (int i = 0; i < gameObjectData.Count; i++)
            {
                GameObject2d gameObject = gameObjectData[i].GameObject;
                if (gameObject is Player player)
                {
                    player.BodyComponent.PlayfieldPassiveSpeed = WingFlapWindPassiveSpeed * (IsFacingRight ? 1 : -1) * Vector3.UnitX * intensity;
                }
                else if (gameObject is WeatherFX weather)
                {
                    // The weather spawn interval shrinks to half at full intensity: 1 - 0.5 * 1 =
                    // 0.5.
                    weather.SpawnIntervalScale = 1.0f - (float)intensity * 0.5f;
                    weather.WindForce = ParisMath.InvertFacing(WingFlapWeatherWindForce, IsFacingRight) * intensity;
                }
            }
        }

        /// <summary>
        /// The Groundpound animation drives the attack. Each "GroundPound" message shakes the
        /// camera, spawns and throws one shockwave and uses up one of _attackProjectileCount, which
        /// StateGroundPound checks when the animation finishes.
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if (messageName == "GroundPound")
            {
                Scene2d.Active.ApplyGeneralCameraShake(new Vector2(2.0f, 2.0f), 0.3f);
                EnemyProjectile projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(GroundPoundProjectilePath, Position + ParisMath.InvertFacing(GroundPoundProjectileOffset.ToVector3(), IsFacingRight), true, true);
                projectile.Throw(-Vector3.UnitX * GroundPoundProjectileAccelX, Vector3.Zero, -Vector3.UnitX * GroundPoundProjectileMaxSpeedX);
                _attackProjectileCount--;
                AudioManager.Singleton.PlaySound(GroundPoundSound, -1);
            }
        }

        /// <summary>
        /// Shows the dormant animation and does nothing else until Awaken changes state.
        /// </summary>
        private void StateSleep(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    Animator.CurrentAnimationName = "Idleshadow";
                    break;
            }
        }

        /// <summary>
        /// Plays Flash, then Roar with a shake and sound. After ROAR_DURATION, Demo builds fade and
        /// switch to the end-of-demo context. Other builds end the manual intro, show the HUD,
        /// silence the weather and activate the door trigger.
        /// </summary>
        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    Animator.CurrentAnimationName = "Flash";
                    SendMessageAll(GameMessageType.BossIntroStart);
                    _showBossHUD = false;
                    break;
                case FSM.StateStep.OnUpdate:
                    // Animation names select the stage of the intro. Each branch runs only while
                    // its animation is current.
                    if (Animator.CurrentAnimationName == "Flash")
                    {
                        if (Animator.Finished)
                        {
                            Animator.CurrentAnimationName = "Roar";
                            Scene2d.Active.ApplyGeneralCameraShake(new Vector2(3.0f, 3.0f), 2.0f);
                            AudioManager.Singleton.PlaySound(RoarSound, -1);
                        }
                    }
                    else if (Animator.CurrentAnimationName == "Roar")
                    {
                        _roarTimer += deltaTime;
                        if (_roarTimer >= ROAR_DURATION)
                        {
                            GameCamera2d camera = Scene2d.Active.GameCameras[0];
                            // In Demo the animation stays Roar, so this branch runs every frame.
                            // It starts the fade when none is running, then counts
                            // DEMO_WAIT_AFTER_FADE_DURATION once the fader reports FadedIn.
                            if (GameSettings.Singleton.ReleaseType == GameReleaseType.Demo)
                            {
                                if (camera.Fader.Fadestate == FadeState.FadedOut || camera.Fader.Fadestate == FadeState.None)
                                {
                                    camera.Fader.StartFade(FADE_DURATION, Color.Transparent);
                                    _demoWaitTimer = 0f;
                                }
                                else if (camera.Fader.Fadestate == FadeState.FadedIn)
                                {
                                    _demoWaitTimer += deltaTime;
                                    if (_demoWaitTimer >= DEMO_WAIT_AFTER_FADE_DURATION)
                                    {
                                        ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextEndDemo);
                                    }
                                }
                            }
                            else
                            {
                                _manualBossIntroEnd = false;
                                _showBossHUD = true;
                                // Once idle replaces Roar, neither branch matches again, so this
                                // setup runs a single time.
                                PlayAnimation(GetIdleAnimName());

                                WeatherFX weatherFX = Scene2d.Active.GetGameObjectsOfType<WeatherFX>().FirstOrDefault();
                                if (weatherFX != null)
                                {
                                    weatherFX.EnableSound = false;
                                    weatherFX.MuteMusic = false;
                                }

                                CameraZoneTrigger doorTrigger = Scene2d.Active.GetGameObjectsOfType<CameraZoneTrigger>().FirstOrDefault();
                                if (doorTrigger != null)
                                {
                                    doorTrigger.Active = true;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Counts down _idleTimer and the tail cooldown, refreshes the target, and starts a tail
        /// attack when one is armed and in range. When the idle time runs out it hands over to
        /// NextAttack.
        /// </summary>
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    PlayAnimation(GetIdleAnimName());
                    // Each Idle entry gives a 0.5 s grace before a tail attack can start.
                    _tailAttackCooldown = 0.5f;
                    break;
                case FSM.StateStep.OnUpdate:
                    _idleTimer -= deltaTime;
                    _tailAttackCooldown -= deltaTime;
                    _target = GetTarget();

                    if (IsTargetInTailAttackRange() && _tailAttackCooldown <= 0)
                    {
                        if (_tailProximityReactionReady || _tailCounterReactionReady)
                        {
                            // A tail attack started here keeps the remaining _idleTimer.
                            // StateTailAttack keeps counting it and returns to Idle if time
                            // remains.
                            _fsm.ChangeState((byte)DragonBossStates.TailAttack);
                        }
                    }

                    if (_idleTimer <= 0)
                    {
                        NextAttack();
                    }
                    break;
            }
        }

        /// <summary>
        /// The antic plays first. The loop then ramps the wind up and fires the rolled number of
        /// side projectiles from the off-screen edge behind the boss, holds the wind, then plays
        /// WingflapEnd while the wind ramps down. NextAttack follows once the wind is 0 and idle is
        /// playing.
        /// </summary>
        private void StateWingFlap(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    PlayAnimation("WingflapAntic");
                    _localTimer = WingFlapProjectileInitialDelay;
                    _attackProjectileCount = WingFlapProjectileCount.GetRandomInt(BehaviorRandomizer);
                    _windIntensityTimer = 0.0f;
                    break;
                case FSM.StateStep.OnUpdate:
                    Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;
                    if (Animator.CurrentAnimationName == "WingflapAntic")
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSoundLoop, -1);
                        if (Animator.Finished)
                        {
                            // Emitters are placed at the playfield edge behind the boss's facing,
                            // at the boss's initial Y, and mirrored when it faces left.
                            _windParticleSystem.Position = new Vector2(IsFacingRight ? WingFlapParticleSpawnOffset : playfieldSize.X - WingFlapParticleSpawnOffset, InitialPosition.Y);
                            _windParticleSystem.HorizontalFlipped = !IsFacingRight;
                            _windParticleSystem.StartEmitters();
                            PlayAnimation("WingflapLoop");
                        }
                    }
                    else if (Animator.CurrentAnimationName == "WingflapLoop")
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSoundLoop, -1);
                        float intensity = (_windIntensityTimer / WingFlapRampUpDuration).Clamp(0, 1);
                        ApplyWind(intensity);
                        _windIntensityTimer += deltaTime;
                        _localTimer -= deltaTime;
                        if (_localTimer <= 0)
                        {
                            if (_attackProjectileCount > 0)
                            {
                                _attackProjectileCount--;
                                _localTimer = (_attackProjectileCount > 0) ? WingFlapProjectileRepeatDelay.GetRandomFloat(BehaviorRandomizer) : WingFlapEndExtraWindDuration;

                                WingFlapProjectileTypes spawnType = WingFlapProjectileTypes.Count;
                                // Takes the next type from the shuffled deck and reshuffles when
                                // the deck runs out. The loop repeats while the type equals the
                                // previous one, and it ends because the deck holds each type once.
                                do
                                {
                                    // Acquire.
                                    spawnType = _wingFlapProjectileSpawnOrderList[_wingFlapProjectileSpawnOrderIndex++];
                                    // Flip if end. One shuffle only.
                                    if (_wingFlapProjectileSpawnOrderIndex >= _wingFlapProjectileSpawnOrderList.Count)
                                    {
                                        _wingFlapProjectileSpawnOrderIndex = 0;
                                        _wingFlapProjectileSpawnOrderList.Shuffle(BehaviorRandomizer);
                                    }
                                }
                                while (spawnType == _wingFlapPreviousProjectileType);

                                string path = "";
                                switch (spawnType)
                                {
                                    case WingFlapProjectileTypes.Sword:
                                        path = WingFlapProjectilePathSword;
                                        break;
                                    case WingFlapProjectileTypes.Block:
                                        path = WingFlapProjectilePathBlock;
                                        break;
                                    case WingFlapProjectileTypes.Deflectable:
                                        path = WingFlapProjectilePathDeflectable;
                                        break;
                                }

                                // Projectiles enter 32 px outside the camera edge behind the boss,
                                // clamped to within 32 px of the playfield.
                                Rectangle cameraZone = Scene2d.Active.GameCameras[0].GetScreenZone();
                                // Up to 50 tries. The first shot compares against the initial -1.
                                // If prev = -48 and a sample of -70 snaps to -64, the scatter is
                                // 16 < 24, so it is sampled again.
                                int tries = +50;
                                float projRelativeY = 0;
                                float projScatter = 0;
                                do
                                {
                                    projRelativeY = WingFlapProjectileRangeY.GetRandomInt(BehaviorRandomizer);
                                    projRelativeY = ((int)projRelativeY / WingFlapProjectileGridAlignment) * WingFlapProjectileGridAlignment;
                                    tries--;
                                    projScatter = Math.Abs(projRelativeY - _wingFlapPreviousY);
                                } while (!(projScatter >= WingFlapProjectileRangeScatter.Min && projScatter <= WingFlapProjectileRangeScatter.Max) && tries > 0);

                                EnemyProjectile spawn = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(path, new Vector3(ParisMath.Clamp((IsFacingRight) ? cameraZone.Left - 32f : cameraZone.Right + 32f, -32f, playfieldSize.X + 32f), Position.Y + projRelativeY, 0), true, true);
                                float projMaxSpeedX = WingFlapProjectileMaxSpeedX.GetRandomFloat(BehaviorRandomizer);
                                spawn.Throw(Vector3.UnitX * WingFlapProjectileAccelerationXScale * projMaxSpeedX, Vector3.Zero, -Vector3.UnitX * projMaxSpeedX);

                                _wingFlapPreviousProjectileType = spawnType;
                                _wingFlapPreviousY = projRelativeY;
                            }
                            else
                            {
                                // After the final shot and the extra wind time, WingflapEnd waits
                                // for the loop animation to finish. The timer check repeats every
                                // frame until then.
                                if (Animator.Finished)
                                {
                                    _windParticleSystem.StopEmitters();
                                    _windIntensityTimer = 0.0f;
                                    PlayAnimation("WingflapEnd");
                                }
                            }
                        }
                    }
                    else
                    {
                        // Covers WingflapEnd and the idle that follows. The timer was zeroed when
                        // WingflapEnd started, so this is the ramp-down.
                        float intensity = 1.0f - ((_windIntensityTimer / WingFlapRampDownDuration).Clamp(0, 1));
                        ApplyWind(intensity);
                        _windIntensityTimer += deltaTime;
                        if (Animator.CurrentAnimationName != GetIdleAnimName())
                        {
                            if (Animator.Finished)
                            {
                                PlayAnimation(GetIdleAnimName());
                            }
                        }
                        if (intensity <= 0 && Animator.CurrentAnimationName == GetIdleAnimName())
                        {
                            NextAttack();
                        }
                    }
                    break;
                // Stops the wind particles even when the state is left early, for example by a
                // tail attack.
                case FSM.StateStep.OnExit:
                    _windParticleSystem.StopEmitters();
                    break;
            }
        }

        /// <summary>
        /// Drops projectiles from above at two alternating X offsets in front of the boss. Each
        /// drop follows an idle delay and an Airdrop animation, and the boss returns to Idle after
        /// the last one.
        /// </summary>
        private void StateAirDrop(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    _attackProjectileCount = GetAirDropCount(_attackType);
                    PlayAnimation(GetIdleAnimName());
                    _localTimer = AirDropProjectileInitialDelay;
                    _target = GetTarget();
                    if (_target != null)
                    {
                        float airDropLocationA = Position.X + ((IsFacingRight) ? 1 : -1) * AirDropOffsetA;
                        float airDropLocationB = Position.X + ((IsFacingRight) ? 1 : -1) * AirDropOffsetB;
                        float targetLocation = _target.Position.X;
                        // Starts at the offset nearer the target. Facing left at X 600 gives A =
                        // 504 and B = 408, and a target at X 450 is 54 from A and 42 from B, so B
                        // goes first.
                        _airDropLocation = Math.Abs(targetLocation - airDropLocationA) < Math.Abs(targetLocation - airDropLocationB);
                    }
                    else
                    {
                        _airDropLocation = BehaviorRandomizer.GetRandom() < 0.5;
                    }
                    break;
                case FSM.StateStep.OnUpdate:
                    // The idle animation means "waiting", and any other animation means an Airdrop
                    // is playing.
                    if (Animator.CurrentAnimationName == GetIdleAnimName())
                    {
                        _localTimer -= deltaTime;
                        if (_localTimer < 0)
                        {
                            PlayAnimation("Airdrop");
                            AudioManager.Singleton.PlaySound(RoarSound, -1);
                        }
                    }
                    else
                    {
                        if (Animator.Finished)
                        {
                            // Spawns at world Y -80 above the chosen offset, then alternates the
                            // offset for the next drop.
                            EnemyProjectile projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(AirDropProjectilePath, new Vector3(Position.X + ((IsFacingRight) ? 1 : -1) * ((_airDropLocation) ? AirDropOffsetA : AirDropOffsetB), -80, 0), true, true);
                            projectile.Throw(Vector3.UnitY * AirDropProjectileAccelY, Vector3.Zero, Vector3.UnitY * AirDropProjectileMaxSpeedY);
                            _airDropLocation = !_airDropLocation;
                            _attackProjectileCount--;
                            PlayAnimation(GetIdleAnimName());
                            AudioManager.Singleton.PlaySound(AirDropSound, -1);

                            if (_attackProjectileCount <= 0)
                            {
                                _idleTimer = AirDropEndDuration;
                                _fsm.ChangeState(STATE_IDLE);
                            }
                            else
                            {
                                _localTimer = AirDropProjectileRepeatDelay;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Plays Groundpound repeatedly until the animation messages have used up the phase's
        /// projectile count, with an idle delay before each play. It then idles for
        /// GroundPoundEndDuration.
        /// </summary>
        private void StateGroundPound(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    switch (_phase)
                    {
                        case PhaseTypes.Healthy:
                            _attackProjectileCount = GroundPoundProjectileHealthyCount;
                            break;
                        case PhaseTypes.Unhealthy:
                            _attackProjectileCount = GroundPoundProjectileUnhealthyCount;
                            break;
                        case PhaseTypes.Desperate:
                            _attackProjectileCount = GroundPoundProjectileDesperateCount;
                            break;
                    }
                    PlayAnimation(GetIdleAnimName());
                    _localTimer = GroundPoundProjectileInitialDelay;
                    break;
                case FSM.StateStep.OnUpdate:
                    if (Animator.CurrentAnimationName == GetIdleAnimName())
                    {
                        _localTimer -= deltaTime;
                        if (_localTimer < 0)
                        {
                            PlayAnimation("Groundpound");
                        }
                    }
                    else
                    {
                        if (Animator.Finished)
                        {
                            PlayAnimation(GetIdleAnimName());
                            // Projectiles are counted down only by AnimationMessageReceived, so
                            // this check sees the count after this play's messages.
                            if (_attackProjectileCount <= 0)
                            {
                                _idleTimer = GroundPoundEndDuration;
                                _fsm.ChangeState(STATE_IDLE);
                            }
                            else
                            {
                                _localTimer = GroundPoundProjectileRepeatDelay;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Plays Summon, then fills free summon slots one at a time, waiting for each spawn FX to
        /// report back before starting the next. It goes to Idle when no slot is left to fill or
        /// after 8 s.
        /// </summary>
        private void StateSummon(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    PlayAnimation("Summon");
                    AudioManager.Singleton.PlaySound(SummoningBeginSound, -1);
                    _localTimer = 8.0f;
                    break;
                case FSM.StateStep.OnUpdate:
                    if (Animator.CurrentAnimationName != GetIdleAnimName())
                    {
                        if (Animator.Finished)
                        {
                            PlayAnimation(GetIdleAnimName());
                        }
                    }
                    else
                    {
                        // Trace with two slots: slot 0 is spawned and pending becomes 1. Its
                        // callback sets pending to 0, slot 1 spawns, and after its callback the
                        // scan finds nothing free, pending stays 0 and the state ends.
                        if (_pendingSummonCount <= 0)
                        {
                            for (int i = 0; i < _summons.Count; i++)
                            {
                                Enemy summon = _summons[i];
                                if (summon != null)
                                {
                                    // Slots holding dead or inactive enemies are freed so they can
                                    // be summoned again.
                                    if (!summon.Active || summon.IsDead || summon.IsInStateDyingOrDead)
                                    {
                                        _summons[i] = null;
                                        summon = null;
                                    }
                                }
                                if (summon == null)
                                {
                                    _pendingSummonCount++;
                                    EnemySpawnFX spawnFX = (EnemySpawnFX)GameObjectPoolManager.Singleton.SpawnObject("FX\\EnemySpawnFX", SummonEnemyPositions[i].Vector.ToVector3(), true, true);
                                    spawnFX.SpawnPath = SummonEnemyPath;
                                    spawnFX.SpawnData = i;
                                    spawnFX.SpawnFinished = OnSummonFinished;
                                    // Only the first free slot is spawned per pass, so at most one
                                    // spawn FX is pending.
                                    break;
                                }
                            }
                        }

                        _localTimer -= deltaTime;
                        // With no summon positions this is true on the first idle frame, so the
                        // state ends at once.
                        if (_pendingSummonCount <= 0 || _localTimer <= 0)
                        {
                            _idleTimer = SummonEnemyEndDuration;
                            _fsm.ChangeState(STATE_IDLE);
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// The antic leads to the Appearing animation, then Active. Active runs a timeline: the
        /// beam grows over the intro time, holds while firing fireballs for the attack time, then
        /// slides off during the outro before NextAttack. Each frame it tests shields, damages the
        /// target and kills summons touched by the beam.
        /// </summary>
        private void StateBreathOfFire(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    PlayAnimation("FirebreathAntic");
                    AudioManager.Singleton.PlaySound(RoarSound, -1);
                    _fireBreathState = FireBreathStates.Hidden;
                    _localTimer = 0;
                    // The shared damage info is reset for each breath, cannot be blocked, and
                    // carries the configured beam damage.
                    _fireBreathDamageInfo.AttackID = int.MinValue;
                    _fireBreathDamageInfo.CanBeBlocked = false;
                    _fireBreathDamageInfo.Damage = BreathOfFireBeamDamage;
                    _fireBreathDamageInfo.RefreshAttack(false);
                    _attackProjectileTimer = BreathOfFireProjectileInitialDelay;
                    break;
                case FSM.StateStep.OnUpdate:
                    _fireBreathBeamStartAnim.Tick(deltaTime);
                    _fireBreathBeamEndAnim.Tick(deltaTime);
                    _fireBreathBeamRepeatAnim.Tick(deltaTime);
                    _fireBreathBeamBlockedTopAnim.Tick(deltaTime);
                    _fireBreathBeamBlockedSideAnim.Tick(deltaTime);

                    if (_fireBreathState == FireBreathStates.Hidden)
                    {
                        if (Animator.CurrentAnimationName == "FirebreathAntic" && Animator.Finished)
                        {
                            PlayAnimation("FirebreathLoop");
                            _localTimer = 0.0f;
                            _fireBreathState = FireBreathStates.Appearing;
                            _fireBreathBeamStartAnim.CurrentAnimationName = "Beamappearing";
                            _fireBreathBeamStartAnim.Reset();
                        }
                    }
                    else if (_fireBreathState == FireBreathStates.Appearing)
                    {
                        // The appearing animation follows the boss's position every frame until it
                        // finishes.
                        _fireBreathBeamStartAnim.SetPosition(Position + BreathOfFireIntroOffset);
                        if (_fireBreathBeamStartAnim.Finished)
                        {
                            AudioManager.Singleton.PlaySound(BreathOfFireBlastSound, -1);

                            _fireBreathBeamStartAnim.CurrentAnimationName = "Beamtip";
                            _fireBreathBeamStartAnim.Reset();
                            _fireBreathBeamEndAnim.CurrentAnimationName = "Beamtipend";
                            _fireBreathBeamEndAnim.Reset();
                            _fireBreathBeamRepeatAnim.CurrentAnimationName = "Beamrepeat";
                            _fireBreathBeamRepeatAnim.Reset();
                            _fireBreathBeamBlockedTopAnim.CurrentAnimationName = "Beamblockedtop";
                            _fireBreathBeamBlockedTopAnim.Reset();
                            _fireBreathBeamBlockedTopUnderlayAnim.CurrentAnimationName = "Beamblockedtopunderlay";
                            _fireBreathBeamBlockedTopUnderlayAnim.Reset();
                            _fireBreathBeamBlockedSideAnim.CurrentAnimationName = "Beamblockedside";
                            _fireBreathBeamBlockedSideAnim.Reset();
                            _fireBreathBeamBlockedSideUnderlayAnim.CurrentAnimationName = "Beamblockedsideunderlay";
                            _fireBreathBeamBlockedSideUnderlayAnim.Reset();
                            _fireBreathState = FireBreathStates.Active;
                            // The zones are cleared so RenderFireBreath draws nothing until the
                            // first Active update computes them.
                            _fireBreathRawDetectionZone = Rectangle.Empty;
                            _fireBreathDamageAboveZone = Rectangle.Empty;
                            _fireBreathDamageBelowZone = Rectangle.Empty;
                            _fireBreathFrontShieldedZone = Rectangle.Empty;
                            _localTimer = 0.0f;
                        }
                    }
                    else if (_fireBreathState == FireBreathStates.Active)
                    {
                        _localTimer += deltaTime;

                        float currentAttackDuration = BreathOfFireCurrentAttackDuration;
                        if (_localTimer >= BreathOfFireIntroDuration)
                        {
                            // Crossing an HP threshold mid-breath moves the timer straight to the
                            // outro. Math.Max keeps it from moving backward.
                            if (ShouldAdvancePhase())
                            {
                                _localTimer = Math.Max(_localTimer, BreathOfFireIntroDuration + currentAttackDuration);
                            }
                        }

                        // With intro 1, attack 10 and outro 1: at t = 0.5 the beam is half grown,
                        // and at t = 11.5 the outro is halfway.
                        float beamLerpRatio = (_localTimer / BreathOfFireIntroDuration).Clamp(0, 1);
                        float outroLerpRatio = ((_localTimer - BreathOfFireIntroDuration - currentAttackDuration) / BreathOfFireOutroDuration).Clamp(0, 1);

                        float beamMinWidth = 40.0f;
                        const float evasionTime = 0.3f;
                        // Only while fully grown and before the outro, a sawtooth adds 0 to 39 px
                        // every 0.3 s. At t = 1.15, (3.83 % 1) * 40 = 33.
                        float popInRoom = (beamLerpRatio >= 1.0f && outroLerpRatio <= 0) ? ((int)((_localTimer / evasionTime % 1.0f) * 40)) : 0;

                        // The width goes from 40 to the screen width plus the pop-in room, and the
                        // height is fixed at 112. If GameResolution.X were 480, it would be 40 at
                        // t = 0 and 480 + pop at full growth.
                        Vector2 beamSize = new Vector2((beamLerpRatio * (EngineSettings.Singleton.GameResolution.X - beamMinWidth + popInRoom)) + beamMinWidth, 112);
                        // The right edge sits at the attack offset and the beam extends toward
                        // negative X. During the outro the whole rectangle moves left by up to
                        // twice the screen width.
                        _fireBreathRawDetectionZone = new Rectangle(
                            (int)Position.X + (int)BreathOfFireAttackOffset.X - (int)beamSize.X - (int)(outroLerpRatio * EngineSettings.Singleton.GameResolution.X * 2),
                            (int)Position.Y + (int)BreathOfFireAttackOffset.Y - (int)beamSize.Y / 2,
                            (int)beamSize.X,
                            (int)beamSize.Y);
                        _fireBreathDamageAboveZone = _fireBreathRawDetectionZone;
                        _fireBreathDamageBelowZone = Rectangle.Empty;
                        _fireBreathFrontShieldedZone = Rectangle.Empty;

                        _target = GetTarget();

                        // Fireballs are fired only inside the attack window, not during the intro
                        // or outro.
                        if (_localTimer >= BreathOfFireIntroDuration && _localTimer < BreathOfFireIntroDuration + currentAttackDuration)
                        {
                            _attackProjectileTimer -= deltaTime;
                            if (_attackProjectileTimer <= 0)
                            {
                                ShootFireball();
                                _attackProjectileTimer = BreathOfFireCurrentProjectileRepeatDelay;
                            }
                        }

                        // Each vulnerability box is grown by 4 px horizontally and 12 px
                        // vertically on each side. Shield boxes are merged into shieldZone, and
                        // all boxes into vulZone.
                        if (_target != null)
                        {
                            int boxCount = _target.GetVulnerabilityBoxCount();
                            Rectangle shieldZone = Rectangle.Empty;
                            Rectangle vulZone = Rectangle.Empty;
                            for (int j = 0; j < boxCount; j++)
                            {
                                string boxName = _target.GetVulnerabilityBoxName(j);
                                Rectangle box = _target.GetVulnerabilityBox(j);
                                box.Inflate(4, 12);
                                if (boxName == VULNERABILITY_BOX_NAME_SHIELD || boxName == VULNERABILITY_BOX_NAME_BODYSHIELD)
                                {
                                    shieldZone = (!shieldZone.IsEmpty) ? Rectangle.Union(shieldZone, box) : box;
                                }

                                vulZone = (!vulZone.IsEmpty) ? Rectangle.Union(vulZone, box) : box;
                            }

                            if (!shieldZone.IsEmpty)
                            {
                                // The beam counts as blocked if it touches the shield, or touches
                                // the target while some box reaches past the beam's right edge.
                                // The front zone runs from the shield's right edge to the beam
                                // head and is at least 1 px wide.
                                if (_fireBreathRawDetectionZone.Intersects(shieldZone) || (_fireBreathRawDetectionZone.Intersects(vulZone) && vulZone.Right > _fireBreathRawDetectionZone.Right))
                                {
                                    int top = Math.Max(shieldZone.Top, _fireBreathRawDetectionZone.Top);
                                    int bottom = Math.Min(shieldZone.Bottom, _fireBreathRawDetectionZone.Bottom);
                                    _fireBreathFrontShieldedZone = new Rectangle(shieldZone.Right, top, Math.Max(_fireBreathRawDetectionZone.Right - shieldZone.Right, 1), bottom - top);
                                }
                            }

                            // A block splits the damaging zone into strips above and below the
                            // shield and pushes the target along the beam direction at 15 units of
                            // passive speed.
                            if (!_fireBreathFrontShieldedZone.IsEmpty)
                            {
                                _fireBreathDamageAboveZone = new Rectangle(_fireBreathRawDetectionZone.Left, _fireBreathRawDetectionZone.Top, _fireBreathRawDetectionZone.Width, _fireBreathFrontShieldedZone.Top - _fireBreathRawDetectionZone.Top);
                                _fireBreathDamageBelowZone = new Rectangle(_fireBreathRawDetectionZone.Left, _fireBreathFrontShieldedZone.Bottom + 1, _fireBreathRawDetectionZone.Width, _fireBreathRawDetectionZone.Bottom - _fireBreathFrontShieldedZone.Bottom);
                                _target.BodyComponent.PlayfieldPassiveSpeed = ParisMath.InvertFacing(15.0f * Vector3.UnitX, IsFacingRight);
                            }

                            for (int j = 0; j < boxCount; j++)
                            {
                                string boxName = _target.GetVulnerabilityBoxName(j);
                                if (boxName != VULNERABILITY_BOX_NAME_SHIELD && boxName != VULNERABILITY_BOX_NAME_BODYSHIELD)
                                {
                                    Rectangle box = _target.GetVulnerabilityBox(j);
                                    // Damage lands when a non-shield box touches a damaging strip,
                                    // or when the target is shielded but facing the same way as
                                    // the boss.
                                    if ((_fireBreathDamageAboveZone.Width > 0 && _fireBreathDamageAboveZone.Height > 0 && _fireBreathDamageAboveZone.Intersects(box)) ||
                                        (_fireBreathDamageBelowZone.Width > 0 && _fireBreathDamageBelowZone.Height > 0 && _fireBreathDamageBelowZone.Intersects(box)) ||
                                        (!_fireBreathFrontShieldedZone.IsEmpty && _target.IsFacingRight != !IsFacingRight))
                                    {
                                        // On a hit the beam is drawn unblocked across its full
                                        // height. The break limits damage to one ApplyAttackDirect
                                        // call per frame.
                                        _fireBreathDamageAboveZone = _fireBreathRawDetectionZone;
                                        _fireBreathDamageBelowZone = _fireBreathRawDetectionZone;
                                        _fireBreathFrontShieldedZone = Rectangle.Empty;

                                        _target.ApplyAttackDirect(_target.Position, _fireBreathDamageInfo);
                                        break;
                                    }
                                }
                            }

                            // All summons should be destroyed if spikes touch them.
                            for (int j = 0; j < _summons.Count; j++)
                            {
                                Enemy enemy = _summons[j];
                                if (enemy != null)
                                {
                                    if (!enemy.Active || enemy.IsDead || enemy.IsInStateDyingOrDead)
                                    {
                                        _summons[j] = null;
                                        enemy = null;
                                    }
                                }
                                if (enemy != null)
                                {
                                    if ((_fireBreathDamageAboveZone.Width > 0 && _fireBreathDamageAboveZone.Intersects(enemy.BodyComponent.GetCollisionAtWorldPos())) ||
                                    (_fireBreathDamageBelowZone.Width > 0 && _fireBreathDamageBelowZone.Intersects(enemy.BodyComponent.GetCollisionAtWorldPos())))
                                    {
                                        enemy.Kill();
                                    }
                                }
                            }
                        }

                        // After the attack window the loop animation ends into FirebreathEnd, then
                        // idle. NextAttack runs only once the outro time has passed and only on a
                        // frame where the animation has not just finished.
                        if (_localTimer >= BreathOfFireIntroDuration + currentAttackDuration)
                        {
                            if (Animator.Finished)
                            {
                                if (Animator.CurrentAnimationName == "FirebreathAntic" || Animator.CurrentAnimationName == "FirebreathLoop")
                                {
                                    PlayAnimation("FirebreathEnd");
                                }
                                else if (Animator.CurrentAnimationName != GetIdleAnimName())
                                {
                                    PlayAnimation(GetIdleAnimName());
                                }
                            }
                            else if (_localTimer >= BreathOfFireIntroDuration + currentAttackDuration + BreathOfFireOutroDuration)
                            {
                                NextAttack();
                            }
                        }
                    }
                    break;
                case FSM.StateStep.OnExit:
                    // Disables the beam's damage info when the state is left, including when the
                    // boss is interrupted.
                    _fireBreathDamageInfo.NullifyAttack();
                    break;
                // The beam is drawn from the state's render step: the appearing animation while
                // Appearing, and the full beam once Active.
                case FSM.StateStep.OnRender:
                    if (_fireBreathState == FireBreathStates.Appearing)
                    {
                        _fireBreathBeamStartAnim.Render();
                    }
                    if (_fireBreathState == FireBreathStates.Active)
                    {
                        RenderFireBreath();
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears both tail triggers so they must be armed again. After the tail animation and
        /// TailAttackEndDuration, the boss goes back to Idle if _idleTimer still has time, or to
        /// NextAttack if not.
        /// </summary>
        private void StateTailAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    PlayAnimation("Tailattack");
                    _localTimer = TailAttackEndDuration;
                    _tailCounterReactionReady = false;
                    _tailProximityReactionReady = false;
                    break;
                case FSM.StateStep.OnUpdate:
                    // The idle countdown keeps running during the tail attack, so an interrupted
                    // idle is not restarted.
                    _idleTimer -= deltaTime;
                    if (Animator.Finished)
                    {
                        PlayAnimation(GetIdleAnimName());
                    }
                    if (Animator.CurrentAnimationName == GetIdleAnimName())
                    {
                        _localTimer -= deltaTime;
                        if (_localTimer < 0)
                        {
                            if (_idleTimer > 0)
                            {
                                _fsm.ChangeState(STATE_IDLE);
                            }
                            else
                            {
                                NextAttack();
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Plays the desperate roar. When it finishes, NextAttack starts the Desperate sequence
        /// from its first entry.
        /// </summary>
        private void StateDesperateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    PlayAnimation("Roar");
                    AudioManager.Singleton.PlaySound(RoarDesperateSound, -1);
                    break;
                case FSM.StateStep.OnUpdate:
                    if (Animator.Finished)
                    {
                        NextAttack();
                    }
                    break;
                case FSM.StateStep.OnExit:
                    // Drops the HP floor, so the boss can only lose HP below the phase-3 threshold
                    // after this intro.
                    MinHP = 0;
                    break;
            }
        }
    }
}
