/*
 * Runs a two-phase boss fight on a finite state machine. After the intro, the Pause state calls
 * NextAttack, which takes the next entry from the current phase's attack sequence. Each attack
 * state then hands control back to Pause, and hops carry the boss between the boat and the bridge.
 * The boss rides the first CharonBoat in the scene, and PostTick keeps it inside the boat's
 * collision box unless it has landed on the bridge. When HP reaches the phase-two ratio, the
 * desperate intro hides the bridge tiles, shakes them, and drops them column by column from saved
 * tiles. The camera follow offset switches between upper and lower framings as attacks move the
 * action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Paris.Damage;
using Paris.Engine.System.Helper;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Effects;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using Paris.Game.Actor;
using Paris.Game.Actor.Obstacle;
using Paris.Game.Actor.Platforms;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.System.FSM;
using Paris.Engine.Graphics.Playfield;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Boss actor that rides a CharonBoat and cycles scripted attacks. It borrows the generic enemy
    /// AI only during swordplay and hand grapples, when _canThink or _handsActive is set.
    /// </summary>
    public class CharonBoss : EnemyBoss, IBoss
    {
        /// <summary>
        /// The phase only moves forward from Healthy: ShouldAdvancePhase returns true only while
        /// Healthy, so the increment in NextAttack never goes past Desperate.
        /// </summary>
        public enum PhaseTypes
        {
            Healthy = 0,
            Desperate,
            Count
        }

        /// <summary>
        /// Entries of the attack sequences. HandOrRainAttack becomes HandAttack or SoulRain,
        /// alternating through _attackPatternAB. Reset sets the attack type to Count to mean no
        /// attack has been chosen yet.
        /// </summary>
        private enum AttackTypes
        {
            Perch = 0,
            PaddlePoke,
            HandOrRainAttack,
            Swordplay,
            BoatOfPain,
            WaveAttack,
            Count
        }

        /// <summary>
        /// These values are cast to byte and share the FSM with base-class states such as
        /// EnemyBossStates.Intro, EnemyStates.Attack and CharacterStates.Idle; numbering starts at
        /// 11.
        /// </summary>
        private enum CharonBossStates
        {
            /// <summary>
            /// Entered from NextAttack when the sequence entry is Perch; the boss holds a raised
            /// pose for PerchDurationCurrent seconds.
            /// </summary>
            Perch = 11,               // Start this for the first time
            Pause,                    // Finish any attack, and wait a bit before the next attack
            PaddlePoke,
            HandAttack,
            BoatOfPain,
            WaveAttack,
            SoulRain,
            Hop,
            /// <summary>
            /// Entered once, on the NextAttack call that first sees the phase change; it stays
            /// until the bridge reaches Destroyed.
            /// </summary>
            DesperateIntro,           // Fall into the water.
            Count
        }

        /// <summary>
        /// Chooses the camera FollowOffset in ApplyFollowTarget: Upper frames the bridge or the
        /// perch, Lower frames the boat.
        /// </summary>
        private enum FollowTarget
        {
            Upper = 0,
            Lower
        }

        /// <summary>
        /// Normal until StartBridgeShaking, then Shaking, then Collapsing from StartBridgeCollapse,
        /// then Destroyed once every column has fallen off-screen. ResetBridge returns it to
        /// Normal.
        /// </summary>
        private enum BridgeStates
        {
            Normal = 0,
            Shaking,
            Collapsing,
            Destroyed
        }

        /// <summary>
        /// Stored by StartHop and read once the boss lands: the bridge hop starts swordplay, the
        /// boat hop ends it, and any other value falls through to NextAttack.
        /// </summary>
        private enum HopTypes
        {
            HopToBridgeStartSwordplay = 0,
            HopToBoatEndSwordplay,
            HopToBoat,
            Count
        }

        /// <summary>
        /// Category labels group the editor properties; the numeric prefixes set their sort order
        /// in the property grid.
        /// </summary>
        private const string CATEGORY_0_BOSS_CLASS = "0. Boss (Class)";
        private const string CATEGORY_1_PERCH_CLASS = "1. Perch (Class)";
        private const string CATEGORY_2_PADDLE_POKE_CLASS = "2. Paddle Poke (Class)";
        private const string CATEGORY_3_HAND_ATTACK_CLASS = "3. Hand Attack (Class)";
        private const string CATEGORY_4_SWORDPLAY_CLASS = "4. Swordplay / Straight Attack (Class)";
        private const string CATEGORY_5_SPIKE_ATTACK_CLASS = "5. Boat of Pain / Spike Attack (Class)";
        private const string CATEGORY_6_WAVE_ATTACK_CLASS = "6. Wave Attack (Class)";
        private const string CATEGORY_7_SOUL_RAIN_CLASS = "7. Soul Rain (Class)";

        /// <summary>
        /// Six entries, walked in order by NextAttack and wrapped back to index 0 after the last
        /// Perch. When the healthy phase starts, the first attack is PaddlePoke.
        /// </summary>
        private static readonly AttackTypes[] ATTACK_SEQUENCE_HEALTHY =
        {
                AttackTypes.PaddlePoke, // Should always start with a hit, to not be weird when the boat lands on a player
				AttackTypes.HandOrRainAttack,
                AttackTypes.Perch,
                AttackTypes.Swordplay,
                AttackTypes.BoatOfPain,
                AttackTypes.Perch
        };

        /// <summary>
        /// Used from the first attack after the desperate intro. Because the phase differs from
        /// _attackPreviousPhase at that call, NextAttack resets the index and the first desperate
        /// attack is Swordplay.
        /// </summary>
        private static readonly AttackTypes[] ATTACK_SEQUENCE_DESPERATE =
        {
                AttackTypes.Swordplay, // Should always start with a hit, to not be weird when the boat lands on a player
				AttackTypes.WaveAttack,
                AttackTypes.HandOrRainAttack,
                AttackTypes.Perch,
			};

        /// <summary>
        /// Upper framing while healthy, when the boss stands above the boat or hops onto the
        /// bridge.
        /// </summary>
        private static readonly Vector2 FOLLOW_OFFSET_ON_BRIDGE = new Vector2(0, -16);
        /// <summary>
        /// Upper framing while desperate; the bridge is gone by then, so perch-style attacks frame
        /// the boat with this higher offset.
        /// </summary>
        private static readonly Vector2 FOLLOW_OFFSET_ON_BOAT_PERCH = new Vector2(0, -36);
        /// <summary>
        /// Lower framing, used for boat-level attacks and after every perch-style state ends.
        /// </summary>
        private static readonly Vector2 FOLLOW_OFFSET_ON_BOAT = new Vector2(0, 40);

        // After this amount of time, the bridge can start to collapse.
        // This is in case the EnemyBoat takes a really long time to get away.
        private const float BRIDGE_SHAKING_MIN_DURATION = 2.5f;
        /// <summary>
        /// Collapse speeds are in pixels per second, because TickBridge multiplies them by
        /// deltaTime. A column reaches 250 px/s after about 0.71 s of 350 px/s² acceleration.
        /// </summary>
        private const float BRIDGE_COLLAPSE_FALL_MAX_SPEED = 250;
        private const float BRIDGE_COLLAPSE_FALL_ACCEL = 350;
        /// <summary>
        /// Each collapse-order step of two adds this delay: a column with order 6 starts falling 3
        /// × 0.04 = 0.12 s after the collapse begins.
        /// </summary>
        private const float BRIDGE_COLLAPSE_FALL_DELAY_PER_PART = 0.04f;
        /// <summary>
        /// A column counts as gone once its displacement passes the playfield height plus this
        /// border. Hands also spawn this far below the bottom edge, out of view.
        /// </summary>
        private const float BRIDGE_COLLAPSE_OFFSCREEN_BORDER = 100;

        // FOLLOW SPEED
        private const float FOLLOW_ACCEL = 120;
        /// <summary>
        /// Seconds of FollowAdjustDelay applied when ApplyFollowTarget is called with delayed set;
        /// otherwise the delay is zero.
        /// </summary>
        private const float FOLLOW_ADJUST_DELAYED = 3;

        /// <summary>
        /// Current phase. It selects the attack sequence, the phase-specific counts and durations,
        /// and the Upper camera offset.
        /// </summary>
        private PhaseTypes _phase;
        /// <summary>
        /// Phase that was active the last time NextAttack advanced the index; a mismatch restarts
        /// the sequence at 0.
        /// </summary>
        private PhaseTypes _attackPreviousPhase;
        private int _attackSequenceIndex;
        /// <summary>
        /// Decides whether HandOrRainAttack becomes HandAttack (true) or SoulRain. It flips after
        /// each use and is randomised in Reset and on reseed.
        /// </summary>
        private bool _attackPatternAB;
        /// <summary>
        /// Per-state counter reused by several attacks: boat trips in BoatOfPain, waves spawned in
        /// WaveAttack, and waves still to drop in SoulRain.
        /// </summary>
        private int _attackStateCounter;
        private AttackTypes _attackType;
        /// <summary>
        /// Grows in Tick while the generic AI is thinking and not in the Attack state; StateIdle
        /// ends swordplay once it reaches SwordplayTimeLimit.
        /// </summary>
        private float _swordplayActiveTimer;
        private int _swordplayAttackCount;
        /// <summary>
        /// Set once hands have spawned in StateHandAttack and cleared at the start of each
        /// NextAttack. While it is set, the hand helpers, the AI scoring and the paddle-poke repeat
        /// rules switch behaviour.
        /// </summary>
        private bool _handsActive;
        /// <summary>
        /// Lets Tick apply the Lower camera framing once, on the first tick where a camera exists.
        /// </summary>
        private bool _changedCameraOffset;
        
        #region Properties

        /// <summary>
        /// Used twice: Reset sets MinHP to MaxHP times this ratio, and ShouldAdvancePhase compares
        /// HP against the same product. With MaxHP 1000 and 0.2, both give 200.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("HP Ratio required for the boss to change to Phase 2")]
        public float Phase2RequiredHPRatio { get; set; } = 0.2f;
        /// <summary>
        /// StartHop receives the landing point with this value added to its Y as the spline control
        /// point.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Vertical control point offset of a hop into melee, or hop into special.")]
        public float HopIntensity { get; set; } = 650;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Duration of a hop into melee, or hop into special.")]
        public float HopDuration { get; set; } = 1;
        /// <summary>
        /// Passed as the hop recovery only for the hop back to the boat; the bridge hop uses 0 and
        /// starts swordplay as soon as the landing animation ends.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Amount of time to recover after landing on boat and ending swordplay")]
        public float HopRecoveryAfterEndSwordplay { get; set; } = 0.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_1_PERCH_CLASS)]
        [Description("If the boss many consecutive hits, the damage threshold for the boss to perform a Perch.")]
        public float PerchReactionDamageThreshold { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_1_PERCH_CLASS)]
        [Description("Time window, in seconds, to remember consecutive damage.")]
        public float PerchReactionTimeWindow { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_1_PERCH_CLASS)]
        [Description("Short duration to hold post-attack waiting state (after perched attacks, swordplay)")]
        public float PostAttackWaitDuration { get; set; } = 0.5f;
        /// <summary>
        /// OnIntroEnd puts this into the Pause timer instead of PostAttackWaitDuration.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_1_PERCH_CLASS)]
        [Description("Duration to wait after the intro (because attacking starts really fast afterwards otherwise)")]
        public float IntroWaitDuration { get; set; } = 0.5f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_1_PERCH_CLASS)]
        [Description("Duration to hold the Perch, when healthy.")]
        public float PerchDurationHealthy { get; set; } = 3;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_1_PERCH_CLASS)]
        [Description("Duration to hold the Perch, when desperate.")]
        public float PerchDurationDesperate { get; set; } = 3;

        /// <summary>
        /// Consecutive pokes when no hands are active. The count is kept across re-entries of
        /// PaddlePoke, and each poke re-enters the state until this many have finished.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_2_PADDLE_POKE_CLASS)]
        [Description("Number of times to repeat the paddle poke, when healthy.")]
        public int PaddlePokeRepeatCount { get; set; } = 3;
        /// <summary>
        /// Applied to the weapon damage only while in PaddlePoke. OnEnd restores WeaponDamage and
        /// makes the attack blockable again.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_2_PADDLE_POKE_CLASS)]
        [Description("Damage dealt by the paddle poke.")]
        public int PaddlePokeAttackDamage { get; set; } = 100;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_2_PADDLE_POKE_CLASS)]
        [Description("Maximum chase speed for the boat when moving for the paddle poke.")]
        public float PaddlePokeBoatChaseMaxSpeed { get; set; } = 120;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_2_PADDLE_POKE_CLASS)]
        [Description("Chase accel for the boat when moving for the paddle poke.")]
        public float PaddlePokeBoatChaseAccel { get; set; } = 250;

        /// <summary>
        /// Init sizes the hand pool to the larger of the healthy and desperate counts, so either
        /// phase's hand attack fits.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Number of hands to spawn during the hand attack, when healthy.")]
        public int HandAttackCountHealthy { get; set; } = 4;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Number of hands to spawn during the hand attack, when desperate.")]
        public int HandAttackCountDesperate { get; set; } = 2;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Damage to deal (per interval) to the player when the hand attack has grappled the player")]
        public int HandAttackGrappleDamageAmount { get; set; } = 10;
        /// <summary>
        /// This value and the other grapple settings are not read in this class; they are exposed
        /// for the spawned CharonHand objects, which receive this boss through SetupOwner.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Interval to deal damage to the player when the hand attack has grappled the player")]
        public float HandAttackGrappleDamageInterval { get; set; } = 0.2f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Number of button mashes required to break from the grapple")]
        public int HandAttackGrappleMashLimit { get; set; } = 30;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Time limit to break the grapple")]
        public float HandAttackGrappleTimeLimit { get; set; } = 5;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Delay before the boss will intervene in the grapple")]
        public float HandAttackGrappleBossInterventionDelay { get; set; } = 1.35f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Duration to warn before attacking")]
        public float HandAttackWarningDuration { get; set; } = 0.8f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("The ratio to bounce during the warning")]
        public float HandAttackWarningBridgeOffsetY { get; set; } = 24;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("The ratio to bounce during the warning")]
        public float HandAttackWarningBoatOffsetY { get; set; } = 16;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Duration for the hand to reach its end")]
        public float HandAttackRiseDuration { get; set; } = 0.5f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Delay before moving the hand towards the player position")]
        public float HandAttackSweepDelay { get; set; } = 0.3f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Maximum speed to move a hand horizontally towards the player")]
        public float HandAttackSweepMaxSpeed { get; set; } = 120;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Acceleration to move a hand horizontally towards the player")]
        public float HandAttackSweepAccel { get; set; } = 120;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Duration to move towards the player")]
        public float HandAttackSweepDuration { get; set; } = 1;
        /// <summary>
        /// Not read in this class; the spawned hands take their rise height from the owner set
        /// through SetupOwner.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("The maximum Y (from the bottom of the level) for these hands to extend for the bridge. Make sure to extend animation to be tall enough, or it will have empty gaps underneath.")]
        public float HandAttackBridgeOffsetY { get; set; } = 128;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("The maximum Y (from the bottom of the level) for these hands to extend for the boat. Make sure to extend animation to be tall enough, or it will have empty gaps underneath.")]
        public float HandAttackBoatOffsetY { get; set; } = 56;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Maximum speed when a hand is falling back into the water")]
        public float HandAttackFallDuration { get; set; } = 0.8f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_3_HAND_ATTACK_CLASS)]
        [Description("Delay before each of the hands emerges from the water.")]
        public float HandAttackExtraDelayPerHand { get; set; } = 1.2f;
        /// <summary>
        /// Pool key for the hands; StateHandAttack casts each spawned object from this pool to
        /// CharonHand.
        /// </summary>
        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Path for the projectile used for the wave attack")]
        public string HandAttackObstaclePath { get; set; } = "Boss\\Canals\\CharonHand";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_4_SWORDPLAY_CLASS)]
        [Description("Number of attacks to do during swordplay, when healthy")]
        public int SwordplayAttackCountHealthy { get; set; } = 3;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_4_SWORDPLAY_CLASS)]
        [Description("Number of attacks to do during swordplay, when desperate")]
        public int SwordplayAttackCountDesperate { get; set; } = 3;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_4_SWORDPLAY_CLASS)]
        [Description("Time limit for the swordplay")]
        public float SwordplayTimeLimit { get; set; } = 5;

        /// <summary>
        /// Total boat trips in one BoatOfPain, counting the trip started when the spike spawns.
        /// With 3, there is a spawn trip, one RestartAttack trip and one FinalAttack trip.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_5_SPIKE_ATTACK_CLASS)]
        [Description("Number of back-and-forths to perform when moving the spike attack")]
        public int BoatOfPainBackAndForthCount { get; set; } = 3;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_5_SPIKE_ATTACK_CLASS)]
        [Description("Maximum speed to move the boat forward")]
        public float BoatOfPainBoatMoveMaxSpeed { get; set; } = 60;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_5_SPIKE_ATTACK_CLASS)]
        [Description("Acceleration to move the boat forward")]
        public float BoatOfPainBoatMoveAccel { get; set; } = 120;
        /// <summary>
        /// Init reserves a pool of one for this object, because each BoatOfPain spawns a single
        /// spike and Pause waits until it is inactive.
        /// </summary>
        [ActorPath("Objects", typeof(CharonSpike))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Path for the spike object used by the spike attack")]
        public string BoatOfPainSpikeObstaclePath { get; set; } = "Boss\\Canals\\CharonSpike";
        /// <summary>
        /// The boss walks to the boat's right collision edge minus this many pixels before the
        /// spike appears.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Offset to move the boss, relative to the right edge of the boat's collision box")]
        public float BoatOfPainBossOffsetRight { get; set; } = 40;
        /// <summary>
        /// The spike spawns this far right of the boat's left collision edge, at the boat's top.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Offset to spawn the spike hazard, relative to the left edge of the boat's collision box")]
        public float BoatOfPainSpikeOffsetLeft { get; set; } = 80;

        /// <summary>
        /// Also sets the wave projectile pool size in Init.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Number of waves to spawn")]
        public int WaveAttackCount { get; set; } = 8;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Maximum speed to move the wave")]
        public float WaveAttackMaxSpeed { get; set; } = 150;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Acceleration to move the wave")]
        public float WaveAttackAccel { get; set; } = 500;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Duration to wait before the wave attack")]
        public float WaveAttackInitialDelay { get; set; } = 1;
        /// <summary>
        /// A fresh delay is drawn from this range after every wave except the last;
        /// WaveAttackPostAttackWait follows the last wave instead.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Delay between each subsequent wave in the wave attack")]
        public Range WaveAttackInterval { get; set; } = new Range(1.0f, 1.8f);
        /// <summary>
        /// X is added past the right playfield edge and Y is subtracted from the bottom edge. On a
        /// 640×360 playfield the default spawns waves at (672, 344).
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Offset of the wave attack, from the bottom-right of the level.")]
        public Vector3 WaveSpawnOffset { get; set; } = new Vector3(32, 16, 0);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Duration to wait after the wave attack.")]
        public float WaveAttackPostAttackWait { get; set; } = 2.5f;
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Path for the projectile used for the wave attack")]
        public string WaveAttackProjectilePath { get; set; } = "Boss\\Canals\\CharonWaveProjectile";

        /// <summary>
        /// Sets both the gap between columns in a soul-rain row and the row count through
        /// SoulRainProjectilesPerRow. Every other wave is shifted right by half this value.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_7_SOUL_RAIN_CLASS)]
        [Description("Horizontal spacing between the soul rain projectiles to spawn")]
        public int SoulRainProjectileHorizontalSpacing { get; set; } = 72;
        /// <summary>
        /// Also multiplies into the soul-rain pool size in Init, so every wave's projectiles can
        /// exist at once.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_7_SOUL_RAIN_CLASS)]
        [Description("Number of waves to spawn of soul rain projectiles")]
        public int SoulRainProjectileWaveCount { get; set; } = 5;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_7_SOUL_RAIN_CLASS)]
        [Description("Interval to spawn soul rain projectiles")]
        public float SoulRainProjectileInterval { get; set; } = 1;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_7_SOUL_RAIN_CLASS)]
        [Description("Amount to wait after all projectiles are spawned, before ending the attack.")]
        public float SoulRainPostAttackWait { get; set; } = 2.0f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_7_SOUL_RAIN_CLASS)]
        [Description("Acceleration for each soul rain projectile to fall")]
        public float SoulRainProjectileFallAccel { get; set; } = 300;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_7_SOUL_RAIN_CLASS)]
        [Description("Maximum speed for each soul rain projectile to fall")]
        public float SoulRainProjectileFallMaxSpeed { get; set; } = 80;
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category(CATEGORY_6_WAVE_ATTACK_CLASS)]
        [Description("Path for the projectile used for the wave attack")]
        public string SoulRainProjectilePath { get; set; } = "Boss\\Canals\\CharonSoulRainProjectile";
        
        
        /// <summary>
        /// These three helpers pick the desperate or the healthy tuning value from the current
        /// phase.
        /// </summary>
        private float PerchDurationCurrent =>
                _phase == PhaseTypes.Desperate ? PerchDurationDesperate : PerchDurationHealthy;

        private int HandAttackCountCurrent => _phase == PhaseTypes.Desperate
                ? HandAttackCountDesperate : HandAttackCountHealthy;

        private int SwordplayAttackCountCurrent => _phase == PhaseTypes.Desperate
                ? SwordplayAttackCountDesperate : SwordplayAttackCountHealthy;

        /// <summary>
        /// The playfield width is integer-divided by the spacing, plus one column. At 640 px wide
        /// and 72 spacing that is 8 + 1 = 9 projectiles. Math.Max keeps a zero spacing from
        /// dividing by zero.
        /// </summary>
        private int SoulRainProjectilesPerRow => (int)Scene2d.Active.PlayfieldSize.X / Math.Max(SoulRainProjectileHorizontalSpacing, 1) + 1;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID HandRiseSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID JumpSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]

        public SoundID LandSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID PerchEnterSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID PerchActivatedSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID PerchExitSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID SummonSoulRainSound { get; set; } = new SoundID();
        /// <summary>
        /// Played every tick while the Perch animation runs during soul rain. It is the only sound
        /// here with a preset identifier.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID SummonSoulRainSoundLoop { get; set; } =
                new SoundID("FoeCharonBadOmen");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID SummonWavesSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID SummonBoatOfPainSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BridgeShakeIntroSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BridgeShakeLoopSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BridgeCrumbleSound { get; set; } = new SoundID();
        
        public override bool CanBeStaggered => true;



        public Player Target => _target;
        public PhaseTypes Phase => _phase;
        public LocID BossName { get; } = new LocID("bossCanals");
        public BossIntroTypes BossIntroType => BossIntroTypes.Warning;
        public override bool SpawnDefaultVFXOnDeath => false;
        public override bool DisapearOnDeath => false;
        /// <summary>
        /// The HUD stays hidden during the Intro state unless the intro is playing its warning; in
        /// every other state it is shown.
        /// </summary>
        public bool IsHUDVisible => _introPlayWarning || !_fsm.IsInState((byte)EnemyBossStates.Intro);
        public bool IsEndOfStageBoss => true;

        #endregion


        #region Init & Reset

        /// <summary>
        /// Sets AI overrides, records the bridge tiles, and reserves pools for every spawned attack
        /// object. Pools are skipped in editor mode.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Min and Max are both 999, so the guard-change delay range collapses to a single
            // value.
            _aiStats.ChangeGuardDelay.Min = 999;
            _aiStats.ChangeGuardDelay.Max = 999;
            _aiStats.SquireTargetAttackStyle = SquireAttackStyle.TryBothHeights;
            // Must run before any ResetBridge, because ResetBridge and DrawBridge index the arrays
            // and saved tiles built here.
            InitBridge();

            if (!GameContextManager.Singleton.EditorMode)
            {
                GameObjectPoolManager.Singleton.AddPool(HandAttackObstaclePath, Math.Max(HandAttackCountHealthy, HandAttackCountDesperate));
                GameObjectPoolManager.Singleton.AddPool(BoatOfPainSpikeObstaclePath, 1);
                GameObjectPoolManager.Singleton.AddPool(WaveAttackProjectilePath, WaveAttackCount);
                // Holds every soul-rain wave at once: with 5 waves of 9 projectiles, the pool
                // holds 45.
                GameObjectPoolManager.Singleton.AddPool(SoulRainProjectilePath, SoulRainProjectileWaveCount * SoulRainProjectilesPerRow);
            }
        }

        /// <summary>
        /// Drops the references to the boat, spike and hands; Reset looks the boat up again.
        /// </summary>
        public override void Uninit()
        {
            base.Uninit();
            _boat = null;
            _spike = null;
            _hands.Clear();
            _handOrder.Clear();
        }

        /// <summary>
        /// Registers the boss-specific states after the base states. Each handler receives OnBegin,
        /// OnTick and OnEnd steps.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StatePerch));
            _fsm.AddState(new FSM.State(StatePause));
            _fsm.AddState(new FSM.State(StatePaddlePoke));
            _fsm.AddState(new FSM.State(StateHandAttack));
            _fsm.AddState(new FSM.State(StateBoatOfPain));
            _fsm.AddState(new FSM.State(StateWaveAttack));
            _fsm.AddState(new FSM.State(StateSoulRain));
            _fsm.AddState(new FSM.State(StateHop));
            _fsm.AddState(new FSM.State(StateDesperateIntro));
        }

        /// <summary>
        /// Returns the fight to its start. HP is floored at the phase-two threshold through MinHP,
        /// the sequence restarts, the bridge tiles are restored, and the FSM goes back to Intro.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // The floor is lifted in NextAttack, and again in DesperateIntro's OnEnd, once the
            // phase advances.
            MinHP = (int)(MaxHP * Phase2RequiredHPRatio);
            _phase = PhaseTypes.Healthy;
            _attackPreviousPhase = PhaseTypes.Healthy;
            _attackSequenceIndex = 0;
            _attackStateCounter = 0;
            _attackPatternAB = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f;
            _attackType = AttackTypes.Count;

            // Most attack states and the bridge shake use _boat without a null check, so the scene
            // is expected to contain a CharonBoat.
            _boat = Scene2d.Active.GetGameObjectsOfType<CharonBoat>().FirstOrDefault();
            _spike = null;
            _hands.Clear();
            _handOrder.Clear();
            _handsActive = false;
            _canThink = false;
            _hasShield = false;
            _shieldHeight = ShieldHeight.None;
            // The boss starts inside the boat, so PostTick clamps it and the idle and walk
            // animations use the boat variants.
            _keepInsideBoat = true;
            _changedCameraOffset = false;

            ResetBridge();
            _fsm.SetState((byte)EnemyBossStates.Intro);
        }

        /// <summary>
        /// Re-rolls which of hand attack and soul rain comes first, so the choice follows the new
        /// seed.
        /// </summary>
        public override void SetNewRandomizersSeed(int seed)
        {
            base.SetNewRandomizersSeed(seed);
            _attackPatternAB = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f;
        }
        #endregion


        /// <summary>
        /// Applies the first camera framing, runs the base tick, then advances the swordplay timer
        /// and the bridge animation.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            // The camera may not exist on the earliest ticks, so the flag is only set once
            // ApplyFollowTarget could run; that method reads the camera without a null check.
            if (!_changedCameraOffset && Scene.CurrentCamera != null)
            {
                ApplyFollowTarget(FollowTarget.Lower);
                _changedCameraOffset = true;
            }

            base.Tick(deltaTime);

            if (_canThink && !_fsm.IsInState((byte)EnemyStates.Attack))
            {
                _swordplayActiveTimer += deltaTime;
            }

            TickBridge(deltaTime);
        }

        /// <summary>
        /// Clamps the boss's collision box into the boat's box while _keepInsideBoat is set. With a
        /// boss left edge at 95 and a boat left edge at 100, the boss shifts 5 px right and the X
        /// is floored. A boss bottom below the boat's top is pushed up onto the deck.
        /// </summary>
        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);

            if (_keepInsideBoat && _boat != null)
            {
                var rc = BodyComponent.GetCollisionAtWorldPos();
                var rb = _boat.BodyComponent.GetCollisionAtWorldPos();
                if (rc.Left < rb.Left)
                {
                    var shoveRight = rb.Left - rc.Left;
                    Position = Position.WithX((float)Math.Floor(Position.X + shoveRight));
                    // The shove amount is also written into PlayfieldCollision on the
                    // corresponding axis, alongside the position correction.
                    BodyComponent.PlayfieldCollision = BodyComponent.PlayfieldCollision.WithX(shoveRight);
                }
                if (rc.Right > rb.Right)
                {
                    var shoveLeft = rc.Right - rb.Right;
                    Position = Position.WithX((float)Math.Ceiling(Position.X - shoveLeft));
                    BodyComponent.PlayfieldCollision = BodyComponent.PlayfieldCollision.WithX(-shoveLeft);
                }
                if (rc.Bottom > rb.Top)
                {
                    var shoveUp = rc.Bottom - rb.Top;
                    Position = Position.WithY(Position.Y - shoveUp);
                    BodyComponent.PlayfieldCollision = BodyComponent.PlayfieldCollision.WithY(-shoveUp);
                }
            }
        }

        /// <summary>
        /// Sets the camera's follow acceleration, adjust delay and offset. With delayed set, the
        /// offset change waits FOLLOW_ADJUST_DELAYED seconds; otherwise there is no delay.
        /// </summary>
        private void ApplyFollowTarget(FollowTarget target, bool delayed = false)
        {
            var camera = Scene2d.Active.CurrentCamera;
            camera.FollowAccel = FOLLOW_ACCEL;
            camera.FollowAdjustDelay = delayed ? FOLLOW_ADJUST_DELAYED : 0;
            switch (target)
            {
                case FollowTarget.Upper:
                    camera.FollowOffset = _phase == PhaseTypes.Healthy ? FOLLOW_OFFSET_ON_BRIDGE : FOLLOW_OFFSET_ON_BOAT_PERCH;
                    break;
                case FollowTarget.Lower:
                    camera.FollowOffset = FOLLOW_OFFSET_ON_BOAT;
                    break;
            }
        }

        public override void Render()
        {
            base.Render();

            DrawBridge();
        }

        /// <summary>
        /// Keeps the previous target when GetTarget finds none. With force set, it falls back to
        /// the first Player in the scene.
        /// </summary>
        public void UpdateTarget(bool force = false)
        {
            Player target = GetTarget();
            if (target == null && force)
            {
                target = Scene.GetGameObjectsOfType<Player>().FirstOrDefault();
            }
            if (target != null)
            {
                _target = target;
            }
        }

        #region Bridge
        /// <summary>
        /// Pixel rectangle of the bridge rows in the collision layer. It always starts at x 0 and
        /// spans the whole layer width.
        /// </summary>
        private Rectangle _bridgeZone = Rectangle.Empty;
        private BridgeStates _bridgeState;
        private float _bridgeStateTimer;
        /// <summary>
        /// Tiles per layer, indexed [layer][row][col] within _bridgeZone. Slots for layers that are
        /// not TileLayers stay null.
        /// </summary>
        private Tile[][][] _bridgeSavedTiles;
        /// <summary>
        /// Per collision-layer column vertical offset in pixels, used while shaking and while
        /// falling. Even columns after column 0 copy their left neighbour.
        /// </summary>
        private float[] _bridgeColumnDisplacements;
        private float[] _bridgeColumnFallSpeeds;
        /// <summary>
        /// When each column starts to fall, in steps of two; set in StartBridgeCollapse from the
        /// players' positions.
        /// </summary>
        private int[] _bridgeColumnCollapseOrders;

        /// <summary>
        /// Finds the bridge as the first contiguous block of collision rows in which every tile is
        /// non-zero, then stores the tiles of every tile layer inside that block.
        /// </summary>
        private void InitBridge()
        {
            TileLayer layer = Scene2d.Active.Playfield.CollisionLayer;

            int topRow = -1, bottomRow = -1;
            for (int i = 0; i < layer.Height; ++i)
            {
                bool rowFull = true;
                for (int j = 0; j < layer.Width; ++j)
                {
                    if (layer.TileMap[i][j].TileID == 0)
                    {
                        rowFull = false;
                        break;
                    }
                }

                // Rows extend the block while full; the first non-full row after the block ends
                // the scan. Example: rows 10–12 full and row 13 not gives topRow 10 and bottomRow
                // 12.
                if (rowFull)
                {
                    if (topRow < 0)
                    {
                        topRow = i;
                    }
                    bottomRow = i;
                }
                else if (bottomRow >= 0)
                {
                    break;
                }
            }

            // With TileScale 16, a 40-tile-wide layer and rows 10–12, this gives Rectangle(0, 160,
            // 639, 47).
            _bridgeZone = new Rectangle(0, topRow * layer.TileScale, layer.Width * layer.TileScale - 1, (bottomRow - topRow + 1) * layer.TileScale - 1);

            var layerList = Scene2d.Active.Playfield.LayerList;
            _bridgeSavedTiles = new Tile[layerList.Count][][];
            // All three column arrays are sized by the collision-layer width, and TickBridge and
            // DrawBridge index them by the same column number.
            _bridgeColumnDisplacements = new float[Scene2d.Active.Playfield.CollisionLayer.Width];
            _bridgeColumnFallSpeeds = new float[Scene2d.Active.Playfield.CollisionLayer.Width];
            _bridgeColumnCollapseOrders = new int[Scene2d.Active.Playfield.CollisionLayer.Width];

            for (int i = 0; i < layerList.Count; ++i)
            {
                if (layerList[i] is TileLayer layer2)
                {
                    // DrawBridge later draws from these entries and ResetBridge copies TileIDs
                    // back from them. GetTiles is called with createIfNull false here, while later
                    // calls pass true.
                    _bridgeSavedTiles[i] = layer2.GetTiles(_bridgeZone, createIfNull: false);
                }
            }
        }

        /// <summary>
        /// Copies the saved TileIDs back into each tile layer's live bridge tiles and zeroes every
        /// column's offset, speed and order. The state returns to Normal so DrawBridge stops
        /// drawing.
        /// </summary>
        private void ResetBridge()
        {
            if (GameContextManager.Singleton.EditorMode)
            {
                return;
            }

            var layerList = Scene2d.Active.Playfield.LayerList;

            _bridgeState = BridgeStates.Normal;
            _bridgeStateTimer = 0;

            for (int i = 0; i < layerList.Count; ++i)
            {
                if (layerList[i] is TileLayer layer)
                {
                    var tileMap = layer.GetTiles(_bridgeZone, createIfNull: true);
                    for (int row = 0; row < tileMap.Length; ++row)
                    {
                        // Only TileLayers reach this point, so their saved slot was filled in
                        // InitBridge.
                        var originalRow = _bridgeSavedTiles[i][row];
                        var currentRow = tileMap[row];
                        for (int col = 0; col < currentRow.Length; ++col)
                        {
                            currentRow[col].TileID = originalRow[col].TileID;
                        }
                    }
                }
            }

            for (int i = 0; i < _bridgeColumnDisplacements.Length; ++i)
            {
                _bridgeColumnDisplacements[i] = 0;
                _bridgeColumnFallSpeeds[i] = 0;
                _bridgeColumnCollapseOrders[i] = 0;
            }
        }

        /// <summary>
        /// Layer names mark the first graphical bridge layer; EraseBridge and DrawBridge act on
        /// that layer and every tile layer after it.
        /// </summary>
        private bool IsBridgeTileLayer(TileLayer tileLayer)
        {
            return tileLayer.Name == "Playfield" || tileLayer.Name == "Ground";
        }

        /// <summary>
        /// Zeroes TileIDs inside the bridge zone on the graphical bridge layers, and on layer 0 as
        /// well when clearCollisions is set. Shaking erases only the graphics, so players still
        /// stand on the bridge while DrawBridge draws the moving copy. The collapse clears layer 0
        /// too.
        /// </summary>
        private void EraseBridge(bool clearCollisions)
        {
            var layerList = Scene2d.Active.Playfield.LayerList;

            bool wasFirstBridgeLayer = false;
            for (int i = 0; i < layerList.Count; ++i)
            {
                if (layerList[i] is TileLayer layer)
                {
                    if (IsBridgeTileLayer(layer))
                    {
                        // The flag latches: once a bridge-named layer is found, every following
                        // tile layer is also erased.
                        wasFirstBridgeLayer = true;
                    }
                    // Only erase the base collision layer, but erase everything on the bridge graphical layers
                    if ((clearCollisions && i == 0) || wasFirstBridgeLayer)
                    {
                        var tileMap = layer.GetTiles(_bridgeZone, createIfNull: true);
                        foreach (var row in tileMap)
                        {
                            foreach (var tile in row)
                            {
                                tile.TileID = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the desperate intro's bridge shake. The static bridge graphics are hidden so
        /// DrawBridge can draw them offset, the boat heads toward a player, and the intro sound
        /// plays.
        /// </summary>
        private void StartBridgeShaking()
        {
            EraseBridge(false);
            _bridgeState = BridgeStates.Shaking;

            Player boatTarget = null;
            foreach (var player in Scene2d.Active.GetGameObjectsOfType<Player>())
            {
                // If several players are active, the last one enumerated becomes the boat's
                // target.
                if (player.IsActivePlayerObject)
                {
                    boatTarget = player;
                }
            }

            if (boatTarget != null)
            {
                // The boat moves toward that player at max speed 80 and acceleration 80 and 600,
                // so it can be under them when the bridge drops; TickBridge waits for
                // CanTargetLandSafely before collapsing.
                _boat.SetMovementTarget(boatTarget, 80, 600);
            }

            AudioManager.Singleton.PlaySound(BridgeShakeIntroSound);
        }

        /// <summary>
        /// Assigns every column a collapse order that grows with distance from an active player's
        /// collision columns. It then switches to Collapsing, releases the boat and removes the
        /// bridge collision.
        /// </summary>
        private void StartBridgeCollapse()
        {
            var layer = Scene2d.Active.Playfield.CollisionLayer;

            for (int i = 0; i < _bridgeColumnDisplacements.Length; ++i)
            {
                _bridgeColumnDisplacements[i] = 0;
                _bridgeColumnFallSpeeds[i] = 0;
                // Default order is the column index, so with no active player the bridge falls
                // from left to right.
                _bridgeColumnCollapseOrders[i] = i;
            }

            foreach (var player in Scene2d.Active.GetGameObjectsOfType<Player>())
            {
                if (player.IsActivePlayerObject)
                {
                    var body = player.BodyComponent.GetCollisionAtWorldPos();
                    // Pixel edges are converted to column indices and clamped into the layer, so a
                    // body partly off-screen still maps to a valid column.
                    int collisionLeftCol = ParisMath.Clamp(body.Left / layer.TileScale, 0, layer.Width - 1);
                    int collisionRightCol = ParisMath.Clamp(body.Right / layer.TileScale, 0, layer.Width - 1);
                    // Preserve the bridge beneath the player immediately
                    // The columns on either side will get a collapse order.
                    // This is basically an implementation of a floodfill, if that helps for your memory of how it works.
                    int collapseOrder = 1;
                    // Example on a 40-column layer with the player on columns 10–11: columns 9
                    // down to 0 get 1 to 10, columns 10–11 get 0, and columns 12 to 39 get 1 to
                    // 28. Each active player rewrites every column, so the orders that remain come
                    // from the last one enumerated.
                    for (int i = collisionLeftCol - 1; i >= 0; --i)
                    {
                        _bridgeColumnCollapseOrders[i] = collapseOrder++;
                    }
                    for (int i = collisionLeftCol; i <= collisionRightCol; ++i)
                    {
                        _bridgeColumnCollapseOrders[i] = 0;
                    }
                    collapseOrder = 1;
                    for (int i = collisionRightCol + 1; i < layer.Width; ++i)
                    {
                        _bridgeColumnCollapseOrders[i] = collapseOrder++;
                    }
                }
            }

            _bridgeStateTimer = 0;
            _bridgeState = BridgeStates.Collapsing;
            _boat.ClearMovementTarget();
            // Layer 0 is also cleared here, unlike in StartBridgeShaking, so players lose their
            // footing as the columns fall.
            EraseBridge(true);
        }

        /// <summary>
        /// Advances the bridge animation each tick. Shaking jitters the columns, pushes the same
        /// jitter onto grounded players, and starts the collapse when ready. Collapsing drops the
        /// columns with acceleration until all are below the screen.
        /// </summary>
        private void TickBridge(float deltaTime)
        {
            switch (_bridgeState)
            {
                case BridgeStates.Shaking:
                    {
                        _bridgeStateTimer += deltaTime;

                        AudioManager.Singleton.PlaySound(BridgeShakeLoopSound);

                        TileLayer layer = Scene2d.Active.Playfield.CollisionLayer;
                        for (int i = 0; i < _bridgeColumnDisplacements.Length; ++i)
                        {
                            // Column 0 and odd columns get a new random offset between -2 and 2;
                            // each even column copies its left neighbour. The bridge therefore
                            // moves in pairs: (1,2), (3,4), and so on.
                            _bridgeColumnDisplacements[i] = (i % 2 != 0 || i == 0) ? ParisMath.GetRandom(-2, 2) : _bridgeColumnDisplacements[i - 1];

                        }
                        foreach (var player in Scene2d.Active.GetGameObjectsOfType<Player>())
                        {
                            if (player.IsOnGround)
                            {
                                var body = player.BodyComponent.GetCollisionAtWorldPos();
                                int collisionLeftCol = ParisMath.Clamp(body.Left / layer.TileScale, 0, layer.Width - 1);
                                int collisionRightCol = ParisMath.Clamp(body.Right / layer.TileScale, 0, layer.Width - 1);
                                // A grounded player takes the larger offset of the columns under
                                // its left and right edges.
                                player.ApplyShakeOffset(Vector3.UnitY * Math.Max(_bridgeColumnDisplacements[collisionLeftCol], _bridgeColumnDisplacements[collisionRightCol]), deltaTime);
                            }
                        }
                        // The collapse waits at least BRIDGE_SHAKING_MIN_DURATION. After that it
                        // also needs the boat to have no target, or the target to be able to land
                        // safely.
                        if (_bridgeStateTimer >= BRIDGE_SHAKING_MIN_DURATION && (_boat.TargetActor == null || _boat.CanTargetLandSafely(_boat.TargetActor)))
                        {
                            StartBridgeCollapse();
                        }
                        break;
                    }
                case BridgeStates.Collapsing:
                    {
                        _bridgeStateTimer += deltaTime;
                        Vector2 size = Scene2d.Active.PlayfieldSize;
                        bool fullyCollapsed = true;
                        for (int i = 0; i < _bridgeColumnDisplacements.Length; ++i)
                        {
                            if (i % 2 != 0 || i == 0)
                            {

                                // The order is integer-divided by 2, so orders 0 and 1 start at
                                // once, orders 2 and 3 after 0.04 s, and so on. Falling reaches
                                // the 460 px mark of a 360 px-high playfield about 2.2 s after a
                                // column starts.
                                float strideTimer = _bridgeStateTimer - (_bridgeColumnCollapseOrders[i] / 2) * BRIDGE_COLLAPSE_FALL_DELAY_PER_PART;
                                if (strideTimer >= 0)
                                {
                                    // A fall speed of zero means the column has not started yet,
                                    // so the crumble sound plays once per column, on its first
                                    // falling tick.
                                    if (_bridgeColumnFallSpeeds[i] == 0)
                                    {
                                        AudioManager.Singleton.PlaySound(BridgeCrumbleSound);
                                    }
                                    _bridgeColumnFallSpeeds[i] = Math.Min(_bridgeColumnFallSpeeds[i] + BRIDGE_COLLAPSE_FALL_ACCEL * deltaTime, BRIDGE_COLLAPSE_FALL_MAX_SPEED);
                                    _bridgeColumnDisplacements[i] += _bridgeColumnFallSpeeds[i] * deltaTime;
                                }
                            }
                            else
                            {
                                // Even columns follow the column to their left, keeping the pairs
                                // from the shake.
                                _bridgeColumnDisplacements[i] = _bridgeColumnDisplacements[i - 1];
                            }


                            // One column still above the off-screen line keeps the state in
                            // Collapsing.
                            if (_bridgeColumnDisplacements[i] < size.Y + BRIDGE_COLLAPSE_OFFSCREEN_BORDER)
                            {
                                fullyCollapsed = false;
                            }
                        }

                        if (fullyCollapsed)
                        {
                            _bridgeState = BridgeStates.Destroyed;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Draws the saved bridge tiles with each column's displacement while the bridge is
        /// shaking, collapsing or destroyed. The live tiles were erased, so this copy is the only
        /// visible bridge.
        /// </summary>
        private void DrawBridge()
        {
            if (GameContextManager.Singleton.EditorMode)
            {
                return;
            }

            if (_bridgeState == BridgeStates.Normal)
            {
                return;
            }

            var renderer = Renderer.Singleton;
            var layerList = Scene2d.Active.Playfield.LayerList;
            bool wasInBridgeLayer = false;
            for (int i = 0; i < layerList.Count; ++i)
            {
                if (layerList[i] is TileLayer layer)
                {
                    if (IsBridgeTileLayer(layer))
                    {
                        wasInBridgeLayer = true;
                    }

                    if (layer != null && wasInBridgeLayer)
                    {
                        var tileMap = _bridgeSavedTiles[i];
                        // Only the first tileset texture of each layer is used to draw its bridge
                        // tiles.
                        var tileTexture = layer.TilesetTextures[0].Texture;
                        var tint = layer.ColorTint;
                        float priority = layer.GetLayerPriority();

                        for (int row = 0; row < tileMap.Length; ++row)
                        {
                            var tileRow = tileMap[row];
                            for (int col = 0; col < tileRow.Length; ++col)
                            {
                                var tile = tileRow[col];
                                var tileRect = layer.GetTileRect(tile.TileID);
                                // _bridgeZone starts at x 0, so col here is also the
                                // collision-layer column whose displacement offsets this tile.
                                var pos = _bridgeZone.Origin2D() + new Vector2(col * layer.TileScale, row * layer.TileScale + _bridgeColumnDisplacements[col]);

                                renderer.DrawTexture(tileTexture, tileRect, pos, Vector2.Zero, 0, 1, tile.Effect, tint, priority);
                            }
                        }
                    }

                }
            }
        }
        #endregion

        #region Override Methods

        /// <summary>
        /// Phase changes are not checked on damage; the states poll ShouldAdvancePhase instead.
        /// </summary>
        public override bool Hurt(DamageInfo damageInfo)
        {
            return base.Hurt(damageInfo);
        }

        /// <summary>
        /// True only while Healthy and HP is at or below MaxHP times Phase2RequiredHPRatio.
        /// Example: 1000 MaxHP at ratio 0.2 advances at 200 HP or less.
        /// </summary>
        private bool ShouldAdvancePhase()
        {
            PhaseTypes phase = _phase;
            switch (phase)
            {
                case PhaseTypes.Healthy:
                    if (HP <= MaxHP * Phase2RequiredHPRatio)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }


        /// <summary>
        /// Sends the boss to Pause once the intro ends.
        /// </summary>
        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();

            _fsm.ChangeState((byte)CharonBossStates.Pause);
            // Pause's OnBegin also writes _localTimer, so this assignment stays after the state
            // change.
            _localTimer = IntroWaitDuration;
        }
        #endregion


        #region Boss Specific Methods
        /// <summary>
        /// Chooses and enters the next attack. On the call that detects the threshold, it advances
        /// the phase, lifts the HP floor and diverts to DesperateIntro. Otherwise it takes the
        /// current sequence entry and moves the index forward.
        /// </summary>
        private void NextAttack()
        {
            bool isDesperate = false;
            if (ShouldAdvancePhase())
            {
                isDesperate = true;
                _phase++;
                if (_phase == PhaseTypes.Desperate)
                {
                    MinHP = 0;
                }

            }

            AttackTypes[] sequence = null;
            switch (_phase)
            {
                case PhaseTypes.Healthy:
                    sequence = ATTACK_SEQUENCE_HEALTHY;
                    break;
                case PhaseTypes.Desperate:
                    if (isDesperate)
                    {
                        // This early return skips the index and _attackPreviousPhase updates, so
                        // the next call from DesperateIntro sees a phase change and restarts at
                        // index 0.
                        _fsm.ChangeState((byte)CharonBossStates.DesperateIntro);
                        return;
                    }
                    sequence = ATTACK_SEQUENCE_DESPERATE;
                    break;
            }

            // Wrapping example: in Healthy with the index at 6 after the last Perch, the index
            // resets to 0 and PaddlePoke follows.
            if (_phase != _attackPreviousPhase || _attackSequenceIndex >= sequence.Length)
            {
                _attackSequenceIndex = 0;
            }

            // Hands belong to a single attack; clearing the flag here turns off the grapple-driven
            // AI overrides for whatever comes next.
            _handsActive = false;
            _attackType = sequence[_attackSequenceIndex];
            // In the desperate phase, the boat drifts to a random X on its starting row before
            // each attack. The wave attack sends the boat to x 0 itself, so it is skipped.
            if (_phase == PhaseTypes.Desperate && _attackType != AttackTypes.WaveAttack)
            {
                _boat.SetMovementTarget(new Vector3(ParisMath.GetRandom(BehaviorRandomizer, 0, Scene2d.Active.PlayfieldSize.X), _boat.InitialPosition.Y, 0), 15, 200);
            }
            switch (_attackType)
            {
                case AttackTypes.Perch:
                    _fsm.ChangeState((byte)CharonBossStates.Perch);
                    break;
                case AttackTypes.BoatOfPain:
                    _fsm.ChangeState((byte)CharonBossStates.BoatOfPain);
                    break;
                case AttackTypes.Swordplay:
                    StartSwordplay(true);
                    break;
                case AttackTypes.HandOrRainAttack:
                    // The flag flips after each use, so hand attacks and soul rain alternate. The
                    // first choice comes from the random value set in Reset.
                    _fsm.ChangeState(_attackPatternAB ? (byte)CharonBossStates.HandAttack : (byte)CharonBossStates.SoulRain);
                    _attackPatternAB = !_attackPatternAB;
                    break;
                case AttackTypes.PaddlePoke:
                    _fsm.ChangeState((byte)CharonBossStates.PaddlePoke);
                    break;
                case AttackTypes.WaveAttack:
                    _fsm.ChangeState((byte)CharonBossStates.WaveAttack);
                    break;
            }

            ++_attackSequenceIndex;
            _attackPreviousPhase = _phase;
        }
        #endregion

        #region Attack State Logic
        /// <summary>
        /// Bezier-style path that moves the boss during a hop; StateHop ticks it and copies its
        /// position.
        /// </summary>
        private SplinePositionTween _hopTween = new SplinePositionTween();
        private HopTypes _hopType = HopTypes.Count;
        /// <summary>
        /// True while the boss stands on the boat. PostTick then clamps it into the boat, and the
        /// idle and walk animations use the boat names instead of the Ground ones.
        /// </summary>
        private bool _keepInsideBoat;
        private CharonBoat _boat;
        private int _pokeRepeatCounter;
        /// <summary>
        /// Pokes required before PaddlePoke ends: PaddlePokeRepeatCount without hands, or 1 while
        /// hands are active.
        /// </summary>
        private int _pokeRepeatTotal;

        /// <summary>
        /// Records the hop kind and recovery, starts the tween, and enters Hop. StateHop uses the
        /// recovery as seconds to stay idle after landing before the follow-up.
        /// </summary>
        private void StartHop(HopTypes hopType, Vector2 start, Vector2 end, Vector2 control, float duration, float recovery)
        {
            _hopType = hopType;
            _hopTween.Start(start, end, control, duration);
            _hopRecovery = recovery;
            _fsm.ChangeState((byte)CharonBossStates.Hop);
        }

        /// <summary>
        /// Restores pushback, rigid-body collision and displacement with horizontal speed and max
        /// speed zeroed. It also sets _keepInsideBoat from the landing surface. _hopFinished guards
        /// it, so the landing tick and OnEnd apply it only once.
        /// </summary>
        private void DoneHop()
        {
            if (!_hopFinished)
            {
                AudioManager.Singleton.PlaySound(LandSound);
                _pushback.CanBePushedBack = true;
                _pushback.CanPushbackBeMirrored = true;
                BodyComponent.CollisionMask |= CollisionFlag.RigidBody;
                BodyComponent.Displacement.Enabled = true;
                BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(0);
                BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithX(0);
                Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
                _hopFinished = true;
                switch (_hopType)
                {
                    case HopTypes.HopToBridgeStartSwordplay:
                        // Only the bridge landing frees the boss from the boat clamp; every other
                        // hop lands it back on the boat.
                        _keepInsideBoat = false;
                        break;
                    default:
                        _keepInsideBoat = true;
                        break;
                }
            }
        }

        private CharonSpike _spike;
        private float _hopRecovery;
        private bool _hopFinished;

        /// <summary>
        /// In the healthy phase with hopToPosition, it first hops to the top centre of the bridge,
        /// and landing calls back with false. Otherwise it resets the swordplay counters and hands
        /// control to the generic AI by enabling _canThink and going Idle.
        /// </summary>
        private void StartSwordplay(bool hopToPosition)
        {
            if (hopToPosition && _phase == PhaseTypes.Healthy)
            {
                Vector2 p = new Vector2(_bridgeZone.Center.X, _bridgeZone.Top);
                // The control point is the landing point shifted by HopIntensity on Y, and there
                // is no recovery, so swordplay starts right after the landing animation.
                StartHop(HopTypes.HopToBridgeStartSwordplay, this.Position2D, p, new Vector2(p.X, p.Y + HopIntensity), HopDuration, 0);
                ApplyFollowTarget(FollowTarget.Upper);
                return;
            }

            _swordplayAttackCount = 0;
            _swordplayActiveTimer = 0;
            _canThink = true;
            _thinkTimer = 0;
            UpdateTarget();
            FaceTarget();
            _fsm.ChangeState((byte)CharacterStates.Idle);
        }

        // The player has to swordfight for [ATTACK_COUNT_DURING_SWORDPLAY] attacks, or takes [TIME_LIMIT_FOR_SWORDPLAY] seconds for it to end.
        private void EndSwordplay(bool hopToPosition)
        {
            // Clearing _canThink first stops StateIdle's second check in the same tick from
            // calling this again.
            _canThink = false;
            // The hop back to the boat only happens while healthy and no hands are up. Otherwise
            // the boss stays where it is and goes to Pause with a delayed camera change.
            if (hopToPosition && _phase == PhaseTypes.Healthy && !_handsActive)
            {
                var rB = _boat.BodyComponent.GetCollisionAtWorldPos();
                Vector2 p = new Vector2(rB.Center.X, rB.Top);
                StartHop(HopTypes.HopToBoatEndSwordplay, this.Position2D, p, new Vector2(p.X, p.Y + HopIntensity), HopDuration, HopRecoveryAfterEndSwordplay);
                return;
            }

            ApplyFollowTarget(FollowTarget.Lower, true);
            _fsm.ChangeState((byte)CharonBossStates.Pause);
        }

        /// <summary>
        /// Returns the first active hand reporting IsGrapplingAndReadyForBoss, or null when none
        /// is, or when hands are not active.
        /// </summary>
        private CharonHand FindGrapplingHand()
        {
            if (_handsActive)
            {
                foreach (var hand in _hands)
                {
                    if (hand.Active && hand.IsGrapplingAndReadyForBoss)
                    {
                        return hand;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// True once hands are active and none of the active hands is still rising; this also holds
        /// when every hand has already gone inactive.
        /// </summary>
        private bool CheckHandAttacksSummoned()
        {
            if (_handsActive)
            {
                foreach (CharonHand hand in _hands)
                {
                    if (hand.Active && hand.IsRising)
                    {
                        return false;
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only after hands were spawned and every one is inactive; before spawning it stays
        /// false, so callers don't end the attack early.
        /// </summary>
        private bool CheckHandAttacksFinished()
        {
            if (_handsActive)
            {
                foreach (CharonHand hand in _hands)
                {
                    if (hand.Active)
                    {
                        return false;
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancels every active hand and reports whether hands were up.
        /// </summary>
        private bool CancelHandAttacks()
        {
            if (_handsActive)
            {
                foreach (CharonHand hand in _hands)
                {
                    if (hand.Active)
                    {
                        hand.CancelAttack();
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// A landed hit from the paddle poke or a swordplay attack while hands are up cancels every
        /// hand.
        /// </summary>
        public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
            base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);

            if (_handsActive && (_fsm.IsInState((byte)CharonBossStates.PaddlePoke) || _fsm.IsInState((byte)EnemyStates.Attack)))
            {
                if (attackResult.Result == AttackResult.ResultType.Hit)
                {
                    CancelHandAttacks();
                }
            }
        }
        #endregion

        #region GenericEnemy Override Logic
        /// <summary>
        /// While hands are up, the AI only attacks or moves beside the target, and only when a hand
        /// is grappling. Every other option, and every option without a grapple, gets a fixed score
        /// of -9.
        /// </summary>
        protected override int GetPreferenceScore(AIOperator oper)
        {
            if (_handsActive)
            {
                var grappling = FindGrapplingHand();
                if (grappling != null)
                {
                    switch (oper)
                    {
                        case AIOperator.PrimaryAttack:
                        case AIOperator.SecondaryAttack:
                        case AIOperator.MoveToLeftOfTarget:
                        case AIOperator.MoveToRightOfTarget:
                            return base.GetPreferenceScore(oper);
                        default:
                            return -9;
                    }
                }
                else
                {
                    return -9;
                }
            }
            return base.GetPreferenceScore(oper);
        }
        /// <summary>
        /// Attacks against a grappled player always use the high height.
        /// </summary>
        protected override ShieldHeight SelectAttackHeight()
        {
            if (_handsActive)
            {
                var grappling = FindGrapplingHand();
                if (grappling != null)
                {
                    return ShieldHeight.High;
                }
            }

            return base.SelectAttackHeight();
        }
        /// <summary>
        /// Guard poses take priority. After a bridge landing, with _keepInsideBoat false, the
        /// Ground idle is used.
        /// </summary>
        public override string GetIdleAnimName()
        {
            if (_hasShield)
            {
                return _shieldHeight == ShieldHeight.High ? "GuardHigh" : "GuardLow";
            }

            return _keepInsideBoat ? "Idle" : "IdleGround";
        }

        /// <summary>
        /// Leaving a guard pose plays GuardTransitionIdle first and keeps returning it until that
        /// animation finishes; only then do walk animations for the current surface play.
        /// </summary>
        public override string GetWalkAnimName(bool isForward = true)
        {
            if (Animator.CurrentAnimationName == "GuardLow" || Animator.CurrentAnimationName == "GuardHigh")
            {
                return "GuardTransitionIdle";
            }
            else if (Animator.CurrentAnimationName == "GuardTransitionIdle" && !Animator.Finished)
            {
                return Animator.CurrentAnimationName;
            }

            if (_keepInsideBoat)
            {
                return isForward ? "WalkForward" : "WalkBackwards";
            }
            else
            {
                return isForward ? "WalkForwardGround" : "WalkBackwardsGround";
            }
        }

        public override string GetAttackAnim(ShieldHeight attackHeight)
        {
            return attackHeight == ShieldHeight.High ? "StraightAttackHigh" : "StraightAttackLow";
        }

        /// <summary>
        /// Movement is not treated as finished while any guard animation is still showing.
        /// </summary>
        protected override bool IsMoveToPositionTargetReached()
        {
            return Animator.CurrentAnimationName != "GuardLow" &&
                    Animator.CurrentAnimationName != "GuardHigh" &&
                    Animator.CurrentAnimationName != "GuardTransitionIdle" &&
                    base.IsMoveToPositionTargetReached();
        }
        /// <summary>
        /// While thinking, swordplay ends at the time limit or the attack count. When not thinking,
        /// a healthy boss with hands up re-enters PaddlePoke as soon as a hand grapples.
        /// </summary>
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.OnTick:
                    {
                        // Parsed as (hands active and all finished) or phase threshold reached, so
                        // a pending phase change also ends swordplay.
                        if (_handsActive && CheckHandAttacksFinished() || ShouldAdvancePhase())
                        {
                            EndSwordplay(true);
                        }
                        if (_canThink)
                        {
                            if (_swordplayActiveTimer >= SwordplayTimeLimit || _swordplayAttackCount >= SwordplayAttackCountCurrent)
                            {
                                EndSwordplay(hopToPosition: true);
                            }
                        }
                        else if (_handsActive && _phase == PhaseTypes.Healthy)
                        {
                            if (FindGrapplingHand() != null)
                            {
                                _fsm.ChangeState((byte)CharonBossStates.PaddlePoke);
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// The shield is dropped while moving and restored to its earlier value when the move ends.
        /// </summary>
        protected override void StateMoveToPosition(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateMoveToPosition(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    _hadPreviousShield = _hasShield;
                    _hasShield = false;
                    break;
                case FSM.StateStep.OnTick:
                    if (_handsActive && CheckHandAttacksFinished() || ShouldAdvancePhase())
                    {
                        EndSwordplay(true);
                    }
                    break;
                case FSM.StateStep.OnEnd:
                    _hasShield = _hadPreviousShield;
                    break;
            }
        }

        /// <summary>
        /// Same shield save-and-restore as moving, applied to backstepping.
        /// </summary>
        protected override void StateBackstep(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateBackstep(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    _hadPreviousShield = _hasShield;
                    _hasShield = false;
                    break;
                case FSM.StateStep.OnTick:
                    if (_handsActive && CheckHandAttacksFinished() || ShouldAdvancePhase())
                    {
                        EndSwordplay(true);
                    }
                    break;
                case FSM.StateStep.OnEnd:
                    _hasShield = _hadPreviousShield;
                    break;
            }
        }

        protected override void StateWaitBeforeAttack(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateWaitBeforeAttack(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.OnTick:
                    if (_handsActive && CheckHandAttacksFinished() || ShouldAdvancePhase())
                    {
                        EndSwordplay(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Each attack raises the shield at the selected attack's height; each finished attack
        /// counts toward SwordplayAttackCountCurrent.
        /// </summary>
        protected override void StateAttack(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateAttack(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    _hasShield = true;
                    _shieldHeight = _selectedAttack.Height;
                    break;
                case FSM.StateStep.OnEnd:
                    _swordplayAttackCount++;
                    break;
            }
        }

        /// <summary>
        /// Plays PerchStart, then Perch, then PerchEnd, then goes to Pause. The hold timer only
        /// runs during the Perch animation, and a pending phase change cuts the hold short.
        /// </summary>
        private void StatePerch(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    ApplyFollowTarget(FollowTarget.Upper);
                    UpdateTarget();
                    FaceTarget();
                    PlayAnimation("PerchStart", false);
                    AudioManager.Singleton.PlaySound(PerchEnterSound);
                    _localTimer = 0;
                    break;
                case FSM.StateStep.OnTick:
                    if (Animator.Finished)
                    {
                        if (Animator.CurrentAnimationName == "PerchStart")
                        {
                            PlayAnimation("Perch", false);
                        }
                        else if (Animator.CurrentAnimationName == "PerchEnd")
                        {
                            _fsm.ChangeState((byte)CharonBossStates.Pause);
                        }
                    }

                    if (Animator.CurrentAnimationName == "Perch")
                    {
                        _localTimer += deltaTime;
                        if (_localTimer >= PerchDurationCurrent || ShouldAdvancePhase())
                        {
                            PlayAnimation("PerchEnd", false);
                            AudioManager.Singleton.PlaySound(PerchExitSound);
                        }
                    }
                    break;
                case FSM.StateStep.OnEnd:
                    ApplyFollowTarget(FollowTarget.Lower, true);
                    break;
            }
        }

        /// <summary>
        /// Counts down PostAttackWaitDuration, or the intro wait, then calls NextAttack. It keeps
        /// waiting while the spike from BoatOfPain is still active.
        /// </summary>
        private void StatePause(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    _localTimer = PostAttackWaitDuration;
                    PlayAnimation(GetIdleAnimName(), false);
                    break;
                case FSM.StateStep.OnTick:
                    _localTimer -= deltaTime;
                    if (_localTimer <= 0)
                    {
                        if (_spike == null || !_spike.Active)
                        {
                            NextAttack();
                        }
                    }
                    break;
            }
        }
        bool _hadPreviousShield = false;

        /// <summary>
        /// Chases the target with both the boat and the boss and pokes when the target is in reach,
        /// repeating per _pokeRepeatTotal. While hands are up, it keeps poking a grappled player
        /// until the hands finish.
        /// </summary>
        private void StatePaddlePoke(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    ApplyFollowTarget(FollowTarget.Lower);
                    PlayAnimation(GetIdleAnimName(), false);
                    UpdateTarget();
                    if (_target != null)
                    {
                        HorizontalFlipped = Position.GetFlipToTarget(_target.Position);
                        BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed, FallMaxSpeed, 0).InvertFacing(IsFacingRight);
                        BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, FallAcceleration, 0).InvertFacing(IsFacingRight);
                        _boat.SetMovementTarget(_target, PaddlePokeBoatChaseMaxSpeed, PaddlePokeBoatChaseAccel);
                    }
                    PlayAnimation(GetWalkAnimName());
                    if (!_handsActive)
                    {
                        // Re-entering PaddlePoke from itself keeps the counter, so the repeats add
                        // up: with 3, the first two pokes re-enter the state and the third goes to
                        // Pause.
                        if (_fsm.PreviousState != (byte)CharonBossStates.PaddlePoke)
                        {
                            _pokeRepeatCounter = 0;
                            _pokeRepeatTotal = PaddlePokeRepeatCount;
                        }
                    }
                    else
                    {
                        _pokeRepeatCounter = 0;
                        _pokeRepeatTotal = 1;
                    }
                    // The poke is made unblockable with its own damage; OnEnd restores the normal
                    // weapon settings.
                    _weaponDamageInfo.RefreshAttack(false);
                    _weaponDamageInfo.CanBeBlocked = false;
                    _weaponDamageInfo.Damage = PaddlePokeAttackDamage;
                    _pushback.CanPushbackBeMirrored = false;
                    break;
                case FSM.StateStep.OnTick:
                    if (Animator.CurrentAnimationName == "PaddlePoke")
                    {
                        if (Animator.Finished)
                        {
                            _pokeRepeatCounter++;
                            if (_pokeRepeatCounter >= _pokeRepeatTotal)
                            {
                                if (_handsActive)
                                {
                                    if (CheckHandAttacksFinished())
                                    {
                                        _fsm.ChangeState((byte)CharonBossStates.Pause);
                                        return;
                                    }
                                    else if (FindGrapplingHand() != null)
                                    {
                                        // The counter resets so a new single poke runs while a
                                        // hand still holds a player.
                                        _pokeRepeatCounter = 0;
                                        _fsm.ChangeState((byte)CharonBossStates.PaddlePoke);
                                        return;
                                    }
                                    else
                                    {
                                        // Hands are still up but none is grappling, so the boss
                                        // goes Idle and waits there for a grapple.
                                        _fsm.ChangeState((byte)CharacterStates.Idle);
                                        return;
                                    }
                                }
                                else
                                {
                                    _fsm.ChangeState((byte)CharonBossStates.Pause);
                                    return;
                                }
                            }
                            else
                            {
                                _fsm.ChangeState((byte)CharonBossStates.PaddlePoke);
                                return;
                            }
                        }
                    }
                    else
                    {
                        UpdateTarget();
                        if (_target != null)
                        {
                            _boat.SetMovementTarget(_target, PaddlePokeBoatChaseMaxSpeed, PaddlePokeBoatChaseAccel);
                            // The reach box is inflated by (0, 80) and tested in both facings
                            // against an estimated vulnerability rectangle for the target's
                            // character type. A hit in either facing turns the boss that way.
                            var hitbox = GetAttackReach("PaddlePoke").InflateExt(0, 80).OffsetExt(this.Position);
                            var hitboxFlipped = GetAttackReach("PaddlePoke").Flip(false).InflateExt(0, 80).OffsetExt(this.Position);
                            var vulnerability = (_target is Paladin ? Enemy.ESTIMATED_VULNERABILITY_RECT_PALADIN : Enemy.ESTIMATED_VULNERABILITY_RECT_SQUIRE).OffsetExt(_target.Position);
                            var hitInFlippedDirection = hitboxFlipped.Intersects(vulnerability);
                            var hitInNormalDirection = hitbox.Intersects(vulnerability);

                            if (hitInNormalDirection || hitInFlippedDirection)
                            {
                                HorizontalFlipped = hitInFlippedDirection;

                                BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithX(0);
                                // The poke only starts once horizontal speed drops below 30, after
                                // max speed has been zeroed; the boat stops chasing at that
                                // moment.
                                if (BodyComponent.Displacement.Speed.X < 30)
                                {
                                    PlayAnimation("PaddlePoke", false);
                                    _boat.ClearMovementTarget();
                                }
                            }
                            else
                            {
                                // Facing is only recomputed when the boss is more than 32 px from
                                // the target horizontally.
                                if (Math.Abs(Position.X - _target.Position.X) > 32)
                                {
                                    HorizontalFlipped = Position.GetFlipToTarget(_target.Position);
                                }
                                BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed, FallMaxSpeed, 0).InvertFacing(IsFacingRight);
                                BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, FallAcceleration, 0).InvertFacing(IsFacingRight);
                                if (_handsActive)
                                {
                                    if (CheckHandAttacksFinished())
                                    {
                                        _fsm.ChangeState((byte)CharonBossStates.Pause);
                                        return;
                                    }
                                    else if (FindGrapplingHand() == null)
                                    {
                                        _fsm.ChangeState((byte)CharacterStates.Idle);
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no target, the boss pokes in place.
                            PlayAnimation("PaddlePoke", false);
                        }
                    }
                    break;
                case FSM.StateStep.OnEnd:
                    _boat.ClearMovementTarget();
                    BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithX(0);
                    _weaponDamageInfo.NullifyAttack();
                    _weaponDamageInfo.CanBeBlocked = true;
                    _weaponDamageInfo.Damage = WeaponDamage;
                    _pushback.CanPushbackBeMirrored = true;
                    break;
            }
        }

        /// <summary>
        /// _handOrder holds the shuffled indices handed to each hand; _hands holds the spawned
        /// hands in left-to-right position order.
        /// </summary>
        private List<int> _handOrder = new List<int>();
        private List<CharonHand> _hands = new List<CharonHand>();
        /// <summary>
        /// Summons a row of hands once SummonHandsStart ends, then waits. A grapple sends a healthy
        /// boss to PaddlePoke and a desperate boss into swordplay without a hop. When all hands
        /// finish, the boss goes to Pause.
        /// </summary>
        private void StateHandAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    UpdateTarget();
                    FaceTarget();
                    PlayAnimation("SummonHandsStart", false);
                    _hands.Clear();
                    _handOrder.Clear();
                    break;
                case FSM.StateStep.OnTick:
                    // This runs once per attack, because the animation switches to SummonHandsLoop
                    // in the same tick.
                    if (Animator.Finished && Animator.CurrentAnimationName == "SummonHandsStart")
                    {
                        PlayAnimation("SummonHandsLoop", false);

                        var size = Scene2d.Active.PlayfieldSize;
                        int handAttackCount = HandAttackCountCurrent;
                        for (int i = 0; i < handAttackCount; ++i)
                        {
                            _handOrder.Add(i);
                        }
                        Helpers.Shuffle(_handOrder, BehaviorRandomizer);

                        for (int i = 0; i < handAttackCount; ++i)
                        {
                            // Hands are spaced evenly across the playfield below its bottom edge.
                            // With 640 px width and 4 hands, they spawn at x 80, 240, 400 and 560.
                            var hand = (CharonHand)GameObjectPoolManager.Singleton.SpawnObject(HandAttackObstaclePath, new Vector3(size.X * (((float)i + 0.5f) / handAttackCount), size.Y + BRIDGE_COLLAPSE_OFFSCREEN_BORDER, 0), true);
                            // The first and last hands are Edge types and the rest Middle; each
                            // receives its shuffled order index.
                            hand.SetupOwner(this, i == 0 || i == handAttackCount - 1 ? CharonHand.HandTypes.Edge : CharonHand.HandTypes.Middle, _handOrder[i]);
                            _hands.Add(hand);
                        }

                        _handsActive = true;
                    }

                    UpdateTarget();
                    if (CheckHandAttacksSummoned())
                    {
                        if (Animator.CurrentAnimationName == "SummonHandsStart" || Animator.CurrentAnimationName == "SummonHandsLoop")
                        {
                            PlayAnimation("SummonHandsEnd", false);
                        }
                    }
                    if (FindGrapplingHand() != null)
                    {
                        if (_phase == PhaseTypes.Healthy)
                        {
                            _fsm.ChangeState((byte)CharonBossStates.PaddlePoke);
                        }
                        else
                        {
                            StartSwordplay(false);
                        }
                    }
                    if (CheckHandAttacksFinished())
                    {
                        _fsm.ChangeState((byte)CharonBossStates.Pause);
                    }
                    break;
            }
        }

        /// <summary>
        /// The boss walks to a point near the boat's right edge, spawns the spike at the left, and
        /// sends the boat across. It then restarts the spike for each extra crossing and ends with
        /// FinalAttack and the end animation.
        /// </summary>
        private void StateBoatOfPain(FSM.StateStep stateStep, float deltaTime)
        {
            // The boat's collision box is read at every step, so _boat must exist whenever this
            // state runs.
            var collisionBoat = _boat.BodyComponent.GetCollisionAtWorldPos();

            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    _localTimer = 0;
                    _attackStateCounter = 0;
                    _spike = null;
                    PlayAnimation(GetWalkAnimName(), false);
                    // The boss faces left when that point lies left of it; the walk speed is
                    // signed to match the facing.
                    HorizontalFlipped = collisionBoat.Right - BoatOfPainBossOffsetRight < Position.X;
                    BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithX((IsFacingRight ? 1 : -1) * WalkSpeed);
                    BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithX(WalkAcceleration);
                    break;
                case FSM.StateStep.OnTick:
                    var sizeScene = Scene2d.Active.PlayfieldSize;
                    // Within 4 px of the point, the boss snaps to it, stops, and spawns the spike,
                    // but only once, because _spike stays set afterwards.
                    if (Animator.CurrentAnimationName == GetWalkAnimName()
                            && Math.Abs(collisionBoat.Right - BoatOfPainBossOffsetRight - Position.X) < 4
                            && _spike == null)
                    {
                        Position = Position.WithX(collisionBoat.Right - BoatOfPainBossOffsetRight);
                        BodyComponent.Displacement.ResetSpeed();
                        ApplyFollowTarget(FollowTarget.Upper);
                        PlayAnimation("BoatOfPainAnticStart", false);
                        UpdateTarget();
                        FaceTarget();
                        _spike = (CharonSpike)GameObjectPoolManager.Singleton.SpawnObject(BoatOfPainSpikeObstaclePath,
                                new Vector3(collisionBoat.Left + BoatOfPainSpikeOffsetLeft, collisionBoat.Top, 0),
                                true);
                        _spike.Link = _boat;
                        // The boat goes to x 0 when it is right of centre, otherwise to the
                        // playfield width, on its starting row. This first crossing counts as trip
                        // 1.
                        _boat.SetMovementTarget(new Vector3(_boat.Position.X > sizeScene.X / 2 ? 0 : sizeScene.X, _boat.InitialPosition.Y, 0), BoatOfPainBoatMoveMaxSpeed, BoatOfPainBoatMoveAccel);
                        _attackStateCounter++;
                    }

                    if (Animator.CurrentAnimationName == "BoatOfPainAnticStart" && Animator.Finished)
                    {
                        PlayAnimation("BoatOfPainAnticLoop", false);
                    }
                    // A new crossing waits until the spike shows BoatPain and reports it is
                    // waiting, and the boat's max speed is zero.
                    if (Animator.CurrentAnimationName == "BoatOfPainAnticLoop"
                            && _spike.Animator.CurrentAnimationName == "BoatPain"
                            && _boat.BodyComponent.Displacement.MaxSpeed == Vector3.Zero && _spike.WaitingForBossToUnpause
                            && _attackStateCounter < BoatOfPainBackAndForthCount)
                    {
                        // With a count of 3, trip 2 calls RestartAttack and trip 3 calls
                        // FinalAttack and plays the end animation.
                        if (_attackStateCounter < BoatOfPainBackAndForthCount - 1)
                        {
                            _spike.RestartAttack();
                        }
                        else
                        {
                            _spike.FinalAttack();
                            PlayAnimation("BoatOfPainAnticEnd", false);
                        }

                        _attackStateCounter++;
                        _boat.SetMovementTarget(new Vector3(_boat.Position.X > sizeScene.X / 2 ? 0 : sizeScene.X, _boat.InitialPosition.Y, 0), BoatOfPainBoatMoveMaxSpeed, BoatOfPainBoatMoveAccel);
                    }

                    if (Animator.CurrentAnimationName == "BoatOfPainAnticEnd" && Animator.Finished)
                    {
                        _fsm.ChangeState((byte)CharonBossStates.Pause);
                    }

                    break;
                case FSM.StateStep.OnEnd:
                    ApplyFollowTarget(FollowTarget.Lower, true);
                    // FinalAttack is called again on exit, even if the last pass has already sent
                    // it. A reset (Enemy.BehaviorReset) may leave the state before the spike has spawned.
                    _spike?.FinalAttack();
                    _boat.ClearMovementTarget();
                    break;
            }
        }

        /// <summary>
        /// The boat is parked at x 0, and the boss perches and plays the wave anticipation. It
        /// releases WaveAttackCount waves from beyond the right edge at random intervals, waits,
        /// then unperches and goes to Pause.
        /// </summary>
        private void StateWaveAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    UpdateTarget();
                    FaceTarget();
                    ApplyFollowTarget(FollowTarget.Upper);
                    PlayAnimation("PerchStart", false);
                    AudioManager.Singleton.PlaySound(PerchEnterSound);
                    _attackStateCounter = 0;
                    // The first wave comes after this delay. Example with 8 waves: 1 s, then 7
                    // gaps of 1.0–1.8 s each, then 2.5 s before the end animation.
                    _localTimer = WaveAttackInitialDelay;
                    // The boat heads to the left edge at max speed 60 and acceleration 500.
                    _boat.SetMovementTarget(new Vector3(0, _boat.InitialPosition.Y, 0), 60, 500);
                    break;
                case FSM.StateStep.OnTick:
                    if (Animator.Finished)
                    {
                        if (Animator.CurrentAnimationName == "PerchStart")
                        {
                            PlayAnimation("WaveAttackAnticStart", false);
                        }
                        else if (Animator.CurrentAnimationName == "WaveAttackAnticStart")
                        {
                            PlayAnimation("WaveAttackAnticLoop", false);
                        }
                        else if (Animator.CurrentAnimationName == "WaveAttackAnticEnd")
                        {
                            PlayAnimation("PerchEnd", false);
                        }
                        else if (Animator.CurrentAnimationName == "PerchEnd")
                        {
                            _fsm.ChangeState((byte)CharonBossStates.Pause);
                        }
                    }

                    if (Animator.CurrentAnimationName == "WaveAttackAnticLoop")
                    {
                        _localTimer -= deltaTime;
                        if (_localTimer <= 0)
                        {
                            if (_attackStateCounter < WaveAttackCount)
                            {
                                AudioManager.Singleton.PlaySound(SummonWavesSound);
                                var projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(WaveAttackProjectilePath,
                                        new Vector3(Scene2d.Active.PlayfieldSize.X + WaveSpawnOffset.X, Scene2d.Active.PlayfieldSize.Y - WaveSpawnOffset.Y, 0),
                                        true);
                                projectile.Throw(WaveAttackAccel * Vector3.UnitX, Vector3.Zero, WaveAttackMaxSpeed * -Vector3.UnitX);
                                _attackStateCounter++;
                                if (_attackStateCounter < WaveAttackCount)
                                {
                                    _localTimer = WaveAttackInterval.GetRandomFloat(BehaviorRandomizer);
                                }
                                else
                                {
                                    _localTimer = WaveAttackPostAttackWait;
                                }
                            }
                            else
                            {
                                PlayAnimation("WaveAttackAnticEnd", false);
                                AudioManager.Singleton.PlaySound(PerchExitSound);
                            }
                        }
                    }
                    break;
                case FSM.StateStep.OnEnd:
                    ApplyFollowTarget(FollowTarget.Lower, true);
                    break;
            }
        }

        /// <summary>
        /// The boss perches and, during the Perch animation, drops SoulRainProjectileWaveCount rows
        /// of projectiles from above the screen every SoulRainProjectileInterval seconds. After the
        /// post-attack wait it unperches and goes to Pause.
        /// </summary>
        private void StateSoulRain(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    UpdateTarget();
                    FaceTarget();
                    ApplyFollowTarget(FollowTarget.Upper);
                    PlayAnimation("PerchStart", false);
                    AudioManager.Singleton.PlaySound(PerchEnterSound);
                    // The counter here holds the waves still to drop and counts down to zero.
                    _attackStateCounter = SoulRainProjectileWaveCount;
                    break;
                case FSM.StateStep.OnTick:
                    if (Animator.Finished)
                    {
                        if (Animator.CurrentAnimationName == "PerchStart")
                        {
                            AudioManager.Singleton.PlaySound(SummonSoulRainSound);
                            PlayAnimation("SoulRainAntic", false);
                        }
                        else if (Animator.CurrentAnimationName == "SoulRainAntic")
                        {
                            PlayAnimation("Perch", false);
                        }
                        else if (Animator.CurrentAnimationName == "PerchEnd")
                        {
                            _fsm.ChangeState((byte)CharonBossStates.Pause);
                        }
                    }

                    if (Animator.CurrentAnimationName == "Perch")
                    {
                        AudioManager.Singleton.PlaySound(SummonSoulRainSoundLoop);
                        _localTimer += deltaTime;
                        if (_attackStateCounter > 0 && _localTimer >= SoulRainProjectileInterval)
                        {
                            // Waves alternate offsets: with spacing 72, the first wave starts at x
                            // 0 and the second at x 36, and so on.
                            int offsetX = (SoulRainProjectileWaveCount - _attackStateCounter) % 2 != 0 ? SoulRainProjectileHorizontalSpacing / 2 : 0;
                            // Each row spawns SoulRainProjectilesPerRow projectiles at y -40, so
                            // they start above the visible playfield.
                            for (int i = SoulRainProjectilesPerRow, j = 0; j < i; ++j)
                            {
                                var projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(SoulRainProjectilePath,
                                        new Vector3(j * SoulRainProjectileHorizontalSpacing + offsetX, -40, 0),
                                        true);
                                projectile.Throw(SoulRainProjectileFallAccel * Vector3.UnitY, Vector3.Zero, SoulRainProjectileFallMaxSpeed * Vector3.UnitY);
                            }
                            _localTimer = 0;
                            _attackStateCounter--;
                        }
                        else if (_attackStateCounter <= 0 && _localTimer >= SoulRainPostAttackWait)
                        {
                            PlayAnimation("PerchEnd", false);
                            AudioManager.Singleton.PlaySound(PerchExitSound);
                        }
                    }
                    break;
                case FSM.StateStep.OnEnd:
                    ApplyFollowTarget(FollowTarget.Lower, true);
                    break;
            }
        }

        /// <summary>
        /// Plays the anticipation, switches off physics and moves the boss along the tween, and
        /// lands. After the landing animation it idles for the recovery, then runs the follow-up
        /// chosen by _hopType.
        /// </summary>
        private void StateHop(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    _pushback.CanBePushedBack = false;
                    _pushback.CanPushbackBeMirrored = false;
                    _hopFinished = false;
                    _hasShield = false;
                    _localTimer = 0;
                    // The boss faces from the tween's start toward its end for the whole hop.
                    HorizontalFlipped = _hopTween.CurveStart.GetFlipToTarget(_hopTween.CurveEnd);
                    if (_hopType == HopTypes.HopToBridgeStartSwordplay)
                    {
                        PlayAnimation("JumpAntic", false);
                    }
                    else
                    {
                        PlayAnimation("JumpAnticGround", false);
                    }
                    break;
                case FSM.StateStep.OnTick:
                    if (Animator.CurrentAnimationName == "JumpAntic" || Animator.CurrentAnimationName == "JumpAnticGround")
                    {
                        if (Animator.Finished)
                        {
                            // Rigid-body collision and displacement are disabled while airborne,
                            // so only the tween sets the position; DoneHop turns them back on.
                            BodyComponent.CollisionMask &= ~CollisionFlag.RigidBody;
                            BodyComponent.Displacement.Enabled = false;
                            Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
                            PlayAnimation("JumpUp", false);
                            AudioManager.Singleton.PlaySound(JumpSound);
                        }
                    }
                    else if (_hopTween.Finished)
                    {
                        if (Animator.CurrentAnimationName != GetIdleAnimName()
                                && Animator.CurrentAnimationName != "JumpLanding"
                                && Animator.CurrentAnimationName != "JumpLandingGround")
                        {
                            UpdateTarget();
                            FaceTarget();
                            if (_hopType == HopTypes.HopToBridgeStartSwordplay)
                            {
                                PlayAnimation("JumpLanding", false);
                            }
                            else
                            {
                                PlayAnimation("JumpLandingGround", false);
                            }
                        }

                        // DoneHop runs before the idle checks below, so GetIdleAnimName already
                        // reflects the landing surface.
                        DoneHop();

                        if (Animator.Finished)
                        {
                            if (Animator.CurrentAnimationName == "JumpLanding" || Animator.CurrentAnimationName == "JumpLandingGround")
                            {
                                PlayAnimation(GetIdleAnimName(), false);
                            }
                        }
                        if (Animator.CurrentAnimationName == GetIdleAnimName())
                        {
                            _localTimer += deltaTime;
                            if (_localTimer >= _hopRecovery)
                            {
                                switch (_hopType)
                                {
                                    case HopTypes.HopToBridgeStartSwordplay:
                                        StartSwordplay(false);
                                        break;
                                    case HopTypes.HopToBoatEndSwordplay:
                                        EndSwordplay(false);
                                        break;
                                    default:
                                        NextAttack();
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        _hopTween.Tick(deltaTime);
                        Position = _hopTween.Position.ToVector3();
                        // The animation switches to JumpDown at the tween's halfway point.
                        if (_hopTween.Progress >= 0.5f)
                        {
                            if (Animator.CurrentAnimationName != "JumpDown")
                            {
                                PlayAnimation("JumpDown", false);
                            }
                        }
                    }
                    break;
                case FSM.StateStep.OnEnd:
                    // DoneHop runs again here so that leaving mid-hop still restores physics; its
                    // guard skips it when landing already did.
                    DoneHop();
                    if (Animator.CurrentAnimationName != GetIdleAnimName())
                    {
                        PlayAnimation(GetIdleAnimName(), false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts the bridge shake, then waits for the collapse to reach Destroyed before the first
        /// desperate attack.
        /// </summary>
        private void StateDesperateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    ApplyFollowTarget(FollowTarget.Lower);
                    PlayAnimation(GetIdleAnimName(), false);
                    StartBridgeShaking();
                    break;
                case FSM.StateStep.OnTick:
                    if (_bridgeState == BridgeStates.Destroyed)
                    {
                        NextAttack();
                    }
                    break;
                case FSM.StateStep.OnEnd:
                    MinHP = 0;
                    break;
            }
        }
        #endregion

        #region Dying Logic
        /// <summary>
        /// When death comes during a perched pose, the boss first plays PerchEndDeath and then
        /// Death. The animation is checked before the base call, which may change it.
        /// </summary>
        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            bool isPerchOrSoulRain = false;
            if (stateStep == FSM.StateStep.OnBegin)
            {
                switch (Animator.CurrentAnimationName)
                {
                    // These names cover the perch poses and the anticipation animations of soul
                    // rain, waves and boat of pain.
                    case "Perch":
                    case "SoulRainAntic":
                    case "SoulRainAnticStart":
                    case "SoulRainAnticEnd":
                    case "SoulRainAnticLoop":
                    case "WaveAttackAntic":
                    case "WaveAttackAnticStart":
                    case "WaveAttackAnticLoop":
                    case "WaveAttackAnticEnd":
                    case "BoatOfPainAntic":
                    case "BoatOfPainAnticStart":
                    case "BoatOfPainAnticLoop":
                    case "BoatOfPainAnticEnd":
                        isPerchOrSoulRain = true;
                        break;
                }
            }
            base.StateDying(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.OnBegin:
                    if (isPerchOrSoulRain)
                    {
                        PlayAnimation("PerchEndDeath", false);
                    }
                    break;
                case FSM.StateStep.OnTick:
                    if (Animator.CurrentAnimationName == "PerchEndDeath" && Animator.Finished)
                    {
                        PlayAnimation("Death", false);
                    }
                    break;
            }
        }
        #endregion
    }
}
