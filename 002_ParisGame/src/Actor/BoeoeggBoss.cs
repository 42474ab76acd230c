/*
 * Runs a two-phase arena boss as a finite state machine whose states cycle through a timed pause,
 * a walk that can end in a stomp, bouncing rolls, arcing jumps, waves of thrown balls or spears,
 * and an explode move that rains boulders while the boss is hidden. After the intro, control keeps
 * coming back to the PauseSelectAttack state, which either forces an explode flagged by Tick or
 * calls SelectAttack. SelectAttack advances a sub-phase counter to pick the next state, and each
 * state hands control on when its animation, timer or movement finishes. Shared fields carry data
 * between states: the jump target, the throw-wave counters, the roll counter and the explode
 * threshold. Projectiles come from three object pools created in Init, and HP-based thresholds
 * switch the phase and trigger explodes.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.System;
using Paris.System.FSM;
using Paris.Engine.Physic;
using System;
using System.ComponentModel;

namespace Paris.Game.Actor {
    /// <summary>
    /// Boss actor that registers extra FSM states on top of EnemyBoss and drives its own movement
    /// by writing BodyComponent displacement or position directly. Several states clamp X to arena
    /// constants in PostExecute because Reset turns off tile and boundary collision.
    /// </summary>
    public class BoeoeggBoss : EnemyBoss, IBoss {
        #region enums
        /// <summary>
        /// Combat phase. Its int value indexes PHASE_CHANGE_HP_RATIO_THRESHOLD, and SelectAttack
        /// uses Count as the upper bound when it increments the phase.
        /// </summary>
        public enum BoeoeggBossPhase : int {
            Healthy = 0,
            Desperate,
            Count
        }

        /// <summary>
        /// Values start at 11, one after INTRO_STATE (10), and are cast to byte for the FSM calls.
        /// AddStates registers the handlers in this same order.
        /// </summary>
        public enum BoeoeggBossStates {
            PauseSelectAttack = 11,
            Walk,
            RollStart,
            RollBounce,
            RollStop,
            JumpBallStart,
            JumpBallJump,
            JumpBallRecovery,
            ThrowProjectilesAttackAntic, // NOTE: starts with balls in arc or spears straight
            ThrowProjectilesAttack,
            ThrowProjectilesAttackPause,
            ThrowProjectilesRecovery,
            Stomp,
            ExplodeStart,
            ExplodeProjectileRain,
            ExplodeRecovery,
            Count
        }

        /// <summary>
        /// Kind of projectile wave picked in StateThrowProjectilesAttack. Count sizes the per-type
        /// tally array and is the modulo for the random pick.
        /// </summary>
        public enum BoeoeggProjectileAttackType {
            BallsInArc,
            SpearsStraight,
            Count
        }
        #endregion

        #region fields
        /// <summary>
        /// Y the boss stands on. Y grows downward here, since rolls treat Y greater than this as
        /// below the floor and the bounce impulse is negative. Reset snaps to it, jumps aim
        /// JumpHeight above it, and spears spawn at offsets above it.
        /// </summary>
        private static readonly float FLOOR_POSITION_Y = 177f;
        /// <summary>
        /// Walk, stomp, jump and explode positions are kept between 48 and 272 (320 - 48) on X.
        /// </summary>
        private static readonly float ARENA_WIDTH = 320f;
        private static readonly float ARENA_BUFFER_X = 48f;
        /// <summary>
        /// Landing X for the jump that leads into a projectile throw: 320 - 63 = 257.
        /// </summary>
        private static readonly float THROW_LAND_POSITION_X = ARENA_WIDTH - 63f;
        /// <summary>
        /// The explode recovery reappears at X 48 or X 272, whichever is farther from the target.
        /// </summary>
        private static readonly float EXPLODE_END_POSITION1 = ARENA_BUFFER_X;
        private static readonly float EXPLODE_END_POSITION2 = ARENA_WIDTH - ARENA_BUFFER_X;

        /// <summary>
        /// FSM state id used for the intro. Reset sets it outside the editor, and IsHUDVisible
        /// compares against it.
        /// </summary>
        private const byte INTRO_STATE = 10;

        /// <summary>
        /// One arc setting for a thrown ball. Angle is in degrees and goes through DegreeToRadian.
        /// Speed scales the resulting direction vector.
        /// </summary>
        private struct ProjectileThrowData {
            public float Angle;
            public float Speed;
        }

        /// <summary>
        /// Pool keys for the three projectile types. Init creates a pool of 6 for each, and the
        /// throw and rain states spawn from these keys.
        /// </summary>
        private const string PROJECTILE_BOULDER_PATH = "Boss\\Switzerland\\BoeoeggBoulder";
        private const string PROJECTILE_BALL_PATH = "Boss\\Switzerland\\BoeoeggBall";
        private const string PROJECTILE_SPEAR_PATH = "Boss\\Switzerland\\BoeoeggSpear";

        /// <summary>
        /// Three arc settings. In-order mode throws all three by index 0, 1, 2. Random mode picks
        /// an index with GetRandomInt modulo 3.
        /// </summary>
        private readonly ProjectileThrowData[] PROJECTILE_BALLS_DATA = new ProjectileThrowData[] {
            new ProjectileThrowData() {Angle = 60f, Speed = 350f},
            new ProjectileThrowData() {Angle = 55f, Speed = 400f},
            new ProjectileThrowData() {Angle = 50f, Speed = 450f}
        };

        /// <summary>
        /// Spear heights above the floor. With FLOOR_POSITION_Y 177 they spawn at Y 161, 129 and
        /// 97, at X 368, past the right edge.
        /// </summary>
        private readonly float[] PROJECTILE_SPEARS_SPAWN_POSITIONS = new float[]{ 16f, 48f, 80f };
        /// <summary>
        /// Nine boulder X positions spaced 32 apart across the 320-wide arena. One is picked at
        /// random for each boulder, and repeats are allowed.
        /// </summary>
        private readonly float[] PROJECTILE_BOULDERS_SPAWN_POSITIONS = new float[] { 32f, 64f, 96f, 128f, 160f, 192f, 224f, 256f, 288f };

        /// <summary>
        /// HP ratio at or below which SelectAttack advances from the indexed phase. With 0.4 for
        /// Healthy, a boss at 40% HP or less moves to Desperate at the next cycle boundary.
        /// </summary>
        private readonly float[] PHASE_CHANGE_HP_RATIO_THRESHOLD = new float[]{ 0.4f, 0f };

        // Data members
        private float _stateProgress;
        /// <summary>
        /// Position2D when the jump started. Each jump frame is placed as this plus a curve-scaled
        /// offset, not integrated from speed.
        /// </summary>
        private Vector2 _movementInitialPosition;
        /// <summary>
        /// Full X/Y displacement from the jump start to the clamped target X and the apex height.
        /// Its sign and magnitude feed the two jump curves.
        /// </summary>
        private Vector2 _movementTargetPositionDelta;
        /// <summary>
        /// Target chosen by SelectAttack before JumpBallStart: the last valid player's position, or
        /// the fixed throw landing spot. Only its X is used after clamping.
        /// </summary>
        private Vector3 _jumpTargetPosition;
        /// <summary>
        /// Set true only when the jump precedes a projectile throw. StateJumpBallRecovery then goes
        /// to ThrowProjectilesAttackAntic instead of the pause.
        /// </summary>
        private bool _isJumpingBeforeThrowingProjectiles;
        /// <summary>
        /// Number of jump or roll attacks in the current cycle. It is reset when the walk is picked
        /// and compared with the phase's AttackCountThreshold.
        /// </summary>
        private int _attackCounter;
        /// <summary>
        /// Number of counted wall hits in the current roll. It is reset in StateRollStart and
        /// compared with RollCountHealthy or RollCountDesperate after a floor bounce.
        /// </summary>
        private int _rollCounter;
        /// <summary>
        /// Set in RollBounce PostExecute when the ball hits the floor, read and cleared in the next
        /// Execute. This way the stop check runs only on a frame that just followed a bounce.
        /// </summary>
        private bool _hasJustBounced;
        /// <summary>
        /// Whether the next wall hit counts toward _rollCounter. It is false when the roll started
        /// too near the wall it is heading for, and becomes true after any wall hit.
        /// </summary>
        private bool _isRollValid;
        /// <summary>
        /// Seconds the target has stayed within StompPlayerCloseDistance on X during the current
        /// walk. It resets to zero whenever the target is farther away.
        /// </summary>
        private float _playerProximityTimer;
        /// <summary>
        /// Current combat phase. It selects the walk durations, roll count, attack threshold and
        /// wave count, and indexes the HP-ratio threshold array.
        /// </summary>
        private BoeoeggBossPhase _phase;
        /// <summary>
        /// Step within the attack cycle: 1 is the walk, 2 the first attack, 3 a further attack or
        /// the jump into a throw. SelectAttack increments it and wraps it back to 1 after 3.
        /// </summary>
        private int _subPhase;
        /// <summary>
        /// Most recent non-null result of GetTarget. It stands in for _target when no target is
        /// found, and SelectAttack reads its position for jump targets.
        /// </summary>
        private Player _lastValidTarget;
        /// <summary>
        /// Waves thrown in the current projectile attack. The antic resets it, and it is
        /// incremented at the start of each wave.
        /// </summary>
        private int _projectileWavesCount;
        /// <summary>
        /// Projectile target for the current wave or boulder rain. The throw state compares
        /// _projectileCount against it to finish.
        /// </summary>
        private int _numberOfProjectilesToThrow;
        private int _projectileCount;
        /// <summary>
        /// Remembers the last two wave types of the current throw attack. When both entries hold
        /// the same type, that type is banned for the next wave, so no type comes three times in a
        /// row.
        /// </summary>
        private CircularBuffer<BoeoeggProjectileAttackType> _previousProjectileAttackTypes = new CircularBuffer<BoeoeggProjectileAttackType>(2, true);
        /// <summary>
        /// Wave type picked at the start of the current throw wave. It decides whether each timer
        /// tick spawns a ball or a spear.
        /// </summary>
        private BoeoeggProjectileAttackType _selectedProjectileAttackType;
        /// <summary>
        /// HP level that triggers the next explode. It starts at HP minus ExplodeHPLostThreshold
        /// and drops by the threshold each time it is crossed.
        /// </summary>
        private float _nextHPValueForExplode;
        /// <summary>
        /// Set by Tick when HP crosses the explode threshold. Only the Execute step of the pause
        /// and walk states reads it; they clear it and jump to ExplodeStart.
        /// </summary>
        private bool _shouldExplode;
        /// <summary>
        /// HP at the start of the throw antic. The attack is aborted once HP has fallen more than
        /// ProjectileAbortDamageThreshold below this.
        /// </summary>
        private float _throwAttackStartingHP;
        #endregion
        #region gettersSetters
        /// <summary>
        /// X acceleration for the roll bounce, default 0. It is written each time the bounce state
        /// starts, alongside the signed RollSpeed cap.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("1 - Roll")]
        [Description("Horizontal acceleration when bouncing")]
        public float RollAcceleration { get; set; }


        /// <summary>
        /// Horizontal speed cap while rolling. It is signed by facing direction each time the
        /// bounce starts or reflects off a wall.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("1 - Roll")]
        [Description("Horizontal speed when bouncing")]
        public float RollSpeed { get; set; } = 60f;


        /// <summary>
        /// Upward speed applied at the start of the roll and on every floor contact. It is stored
        /// negated because Y grows downward, and FallAcceleration pulls it back.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("1 - Roll")]
        [Description("Speed at which Boeoegg bounces up during the roll. Counteracted by FallAcceleration.")]
        [DisplayName("BounceVerticalSpeedImpulse")]
        public float RollVerticalSpeedImpulse { get; set; } = 150f;


        /// <summary>
        /// Example: facing right at X 200 gives 320 - 200 = 120, which is above 80, so the first
        /// wall hit counts. At X 250 the distance is 70, so the first wall hit does not count.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("1 - Roll")]
        [Description("Minimum distance between Boeoegg and the arena's edge (left or right) for a roll to count as valid. See RollCount.")]
        [DisplayName("MinimumDistanceToEdge")]
        public float RollMinimumDistanceToEdge { get; set; } = 80f;


        /// <summary>
        /// With the default 30 the ball reflects at X 30 and X 290. Any overshoot is mirrored back
        /// inside.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("1 - Roll")]
        [Description("Distance between Boeoegg and the arena's edge (left or right) at which a bounce changes direction (simultates hitting a wall)")]
        [DisplayName("DistanceToEdgeForDirChange")]
        public float RollDistanceToEdgeForDirChange { get; set; } = 30f;


        /// <summary>
        /// Each jump frame multiplies the curve value by the absolute X delta and reapplies its
        /// sign, so the curve shapes timing and never direction.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("2 - Jump")]
        [Description("Curve for the X axis movement when jumping")]
        // Takes a parametrization going from x=0 to x=1, w/ x being the relative time of the jump (0=start, 1=end) and y being the relative displacement
        public ParisCurve JumpCurveX { get; set; } = new ParisCurve();


        /// <summary>
        /// Evaluated with the same clamped progress as JumpCurveX and scaled by the absolute Y
        /// delta, which points upward toward the apex height.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("2 - Jump")]
        [Description("Curve for the Y axis movement when jumping")]
        public ParisCurve JumpCurveY { get; set; } = new ParisCurve();


        /// <summary>
        /// Seconds for progress to go from 0 to 1. Each PostExecute adds deltaTime / JumpDuration.
        /// A value of 0 divides to infinity in float, which ends the jump on the first frame.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("2 - Jump")]
        [Description("")]
        public float JumpDuration { get; set; } = 1f;


        /// <summary>
        /// Apex height above the floor that defines the Y delta. From the floor with the default
        /// 96, the delta Y is 81 - 177 = -96.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("2 - Jump")]
        [Description("")]
        public float JumpHeight { get; set; } = 96f;


        /// <summary>
        /// Body pushback impulse set only while StateJumpBallJump runs. Its Stop step restores the
        /// game's default impulse.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("2 - Jump")]
        [Description("Pushback applied to the player if hit by this attack.")]
        [DisplayName("PlayerPushback")]
        public float JumpBallPushback { get; set; } = 450f;


        /// <summary>
        /// When true, a ball wave throws one ball per PROJECTILE_BALLS_DATA entry, indexed by the
        /// ball's place in the wave.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("If TRUE, will spawn a ball at each angle-position in a fixed order. Ignores BallsCountMin/Max.")]
        [DisplayName("AreBallsSpawnedInOrder")]
        public bool ProjectilesAreBallsSpawnedInOrder { get; set; }


        /// <summary>
        /// Lower bound passed with BallsCountMax to ParisMath.GetRandom for the random ball count
        /// of a wave.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("Minimum number of balls thrown in an arc")]
        [DisplayName("BallsCountMin")]
        public int ProjectilesBallsCountMin { get; set; } = 2;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("Maximum number of balls thrown in an arc")]
        [DisplayName("BallsCountMax")]
        public int ProjectilesBallsCountMax { get; set; } = 5;


        /// <summary>
        /// Seconds the wave timer is reset to after each ball. The first ball of a wave fires on
        /// the first Execute because Start sets the timer to 0.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("Delay between each ball thrown")]
        [DisplayName("BallsThrowDelay")]
        public float ProjectilesBallsThrowDelay { get; set; } = 0.5f;


        /// <summary>
        /// Downward acceleration handed to each ball's Throw as the Y of its first vector.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("Gravity value for balls")]
        [DisplayName("BallsGravity")]
        public float ProjectilesBallsGravity { get; set; } = 1000f;


        /// <summary>
        /// When true, a spear wave throws one spear per height in
        /// PROJECTILE_SPEARS_SPAWN_POSITIONS, from lowest offset to highest.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("If TRUE, will spawn a spear at each position in a fixed order. Ignores SpearsCountMin/Max.")]
        [DisplayName("AreSpearsSpawnedInOrder")]
        public bool ProjectilesAreSpearsSpawnedInOrder { get; set; }


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("Minimum number of spears thrown horizontally. Used only if AreSpearsSpawnedInOrder is FALSE.")]
        [DisplayName("SpearsCountMin")]
        public int ProjectilesSpearsCountMin { get; set; } = 2;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("Maximum number of spears thrown horizontally. Used only if AreSpearsSpawnedInOrder is FALSE.")]
        [DisplayName("SpearsCountMax")]
        public int ProjectilesSpearsCountMax { get; set; } = 4;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("Delay between each spear thrown")]
        [DisplayName("SpearsThrowDelay")]
        public float ProjectilesSpearsThrowDelay { get; set; } = 0.5f;


        /// <summary>
        /// Spears get no acceleration or initial speed. This value becomes their negative X max
        /// speed, so they travel leftward from off-screen right.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("Speed of each spear thrown")]
        [DisplayName("SpearsSpeed")]
        public float ProjectilesSpearsSpeed { get; set; } = 250f;


        /// <summary>
        /// Seconds between waves. The pause state then re-enters the attack state, which rolls a
        /// new wave type.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("Amount of time to wait between waves")]
        [DisplayName("DelayBetweenWaves")]
        public float ProjectileDelayBetweenWaves { get; set; } = 2f;


        /// <summary>
        /// Example: with 1000 HP at the antic and the default 100, the attack goes to recovery once
        /// HP drops below 900. The check runs every frame of the attack state, including between
        /// shots.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("3 - Thrown Projectiles")]
        [Description("Amount of damage Boeoegg can sustain while throwing projectiles before aborting the attack.")]
        [DisplayName("AbortDamageThreshold")]
        public float ProjectileAbortDamageThreshold { get; set; } = 100f;


        /// <summary>
        /// Compared with the horizontal distance only, so a target at any vertical offset within 95
        /// on X counts as close.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("4 - Stomp")]
        [Description("Distance between Player and Boeoegg considered 'close'.")]
        [DisplayName("PlayerCloseDistance")]
        public float StompPlayerCloseDistance { get; set; } = 95f;


        /// <summary>
        /// Continuous seconds of closeness needed during a walk before it switches straight to the
        /// stomp.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("4 - Stomp")]
        [Description("When the player is 'close' it takes this amount of time before Boeoegg does the Stom attack.")]
        [DisplayName("PlayerCloseAttackDelay")]
        public float StompPlayerCloseAttackDelay { get; set; } = 2f;


        /// <summary>
        /// Copied into the weapon damage info once in Init, so changes made after Init are not
        /// applied.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("4 - Stomp")]
        [Description("Pushback applied to the player if hit by this attack.")]
        [DisplayName("PlayerPushback")]
        public float StompPushback { get; set; } = 450f;


        /// <summary>
        /// Example: starting at 1000 HP with 200, explodes are flagged at 800, then 600, then 400.
        /// Each threshold is consumed once.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("5 - Explode")]
        [Description("Amount of HP that needs to be lost to do the Explode attack.")]
        [DisplayName("HPLostThreshold")]
        public float ExplodeHPLostThreshold { get; set; } = 200f;


        /// <summary>
        /// Bounds for the random boulder count of one explode rain, drawn in
        /// StateExplodeProjectileRain Start.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("5 - Explode")]
        [Description("Minimum number of boulders spawned")]
        [DisplayName("BouldersCountMin")]
        public int ProjectilesBouldersCountMin { get; set; } = 6;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("5 - Explode")]
        [Description("Maximum number of boulders spawned")]
        [DisplayName("BouldersCountMax")]
        public int ProjectilesBouldersCountMax { get; set; } = 10;


        /// <summary>
        /// Seconds between boulders. The first boulder spawns immediately because Start zeroes the
        /// timer.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("5 - Explode")]
        [Description("Delay between each boulder spawned")]
        [DisplayName("BouldersThrowDelay")]
        public float ProjectilesBouldersThrowDelay { get; set; } = 0.5f;


        /// <summary>
        /// Downward starting speed of each boulder, default 0, so boulders start at rest and
        /// accelerate.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("5 - Explode")]
        [Description("Downward initial speed of each boulder spawned")]
        [DisplayName("BouldersInitialSpeed")]
        public float ExplodeBouldersInitialSpeed { get; set; }


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("5 - Explode")]
        [Description("Downward acceleration (gravity) of each boulder spawned")]
        [DisplayName("BouldersAcceleration")]
        public float ExplodeBouldersAcceleration { get; set; } = 1000f;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("5 - Explode")]
        [Description("Downward max speed of each boulder spawned")]
        [DisplayName("BouldersMaxSpeed")]
        public float ExplodeBouldersMaxSpeed { get; set; } = 250f;


        /// <summary>
        /// Seconds of the PauseSelectAttack countdown before SelectAttack runs, unless a hurt
        /// interrupt zeroes it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Pause")]
        [Description("Amount of time Boeoegg waits between attacks")]
        [DisplayName("PauseDuration")]
        public float PauseSelectAttackDuration { get; set; } = 2f;


        /// <summary>
        /// When true, any frame of the pause with _isHurt set cuts the countdown to zero, so an
        /// attack is selected on that same frame.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Pause")]
        [Description("Should the pause be interrupted if hurt? (will select new attack right away)")]
        public bool InterruptPauseOnHurt { get; set; }


        /// <summary>
        /// Bounds for the random walk time in the Healthy phase. Desperate uses its own pair.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Phase - Healthy")]
        [Description("Minimum amount of time Boeoegg walks")]
        [DisplayName("WalkDurationMin")]
        public float WalkDurationMinHealthy { get; set; } = 2f;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Phase - Healthy")]
        [Description("Maximum amount of time Boeoegg walks")]
        [DisplayName("WalkDurationMax")]
        public float WalkDurationMaxHealthy { get; set; } = 4f;


        /// <summary>
        /// Counted wall hits needed before the next floor bounce stops the roll.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Phase - Healthy")]
        [Description("Number of rolls to do before stopping.")]
        [DisplayName("RollCount")]
        public int RollCountHealthy { get; set; } = 1;


        /// <summary>
        /// Example with 3: the cycle does three jump or roll attacks, then the jump into a throw.
        /// With 1 it goes to the throw right after the first attack.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Phase - Healthy")]
        [Description("Number of attack to do before doing a Throw Projectiles")]
        [DisplayName("AttackCountThreshold")]
        public int AttackCountThresholdHealthy { get; set; } = 3;


        /// <summary>
        /// Waves thrown before recovery in the Healthy phase. The wave count includes the first
        /// wave.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Phase - Healthy")]
        [Description("Number of waves to do in Throw Projectiles")]
        [DisplayName("ProjectilesWavesCount")]
        public int ProjectilesWavesCountHealthy { get; set; } = 4;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Phase - Desperate")]
        [Description("Minimum amount of time Boeoegg walks")]
        [DisplayName("WalkDurationMin")]
        public float WalkDurationMinDesperate { get; set; } = 1f;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Phase - Desperate")]
        [Description("Maximum amount of time Boeoegg walks")]
        [DisplayName("WalkDurationMax")]
        public float WalkDurationMaxDesperate { get; set; } = 2f;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Phase - Desperate")]
        [Description("Number of rolls to do before stopping.")]
        [DisplayName("RollCount")]
        public int RollCountDesperate { get; set; } = 2;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Phase - Desperate")]
        [Description("Number of attack to do before doing a Throw Projectiles")]
        [DisplayName("AttackCountThreshold")]
        public int AttackCountThresholdDesperate { get; set; } = 3;

        /// <summary>
        /// Waves thrown before recovery in the Desperate phase.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Phase - Desperate")]
        [Description("Number of waves to do in Throw Projectiles")]
        [DisplayName("ProjectilesWavesCount")]
        public int ProjectilesWavesCountDesperate { get; set; } = 6;


        /// <summary>
        /// Played once per boulder spawned during the explode rain.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ProjectileShootSound { get; set; } = new SoundID("FoeBoeoeggSnowballFall");


        /// <summary>
        /// Played when a roll or jump starts. The spinning loop is started only once this sound is
        /// no longer playing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BallFormSound { get; set; } = new SoundID("FoeBoeoeggToBallForm");


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BallRevertSound { get; set; } = new SoundID("FoeBoeoeggFromBallForm");


        /// <summary>
        /// Started in the roll and jump states on any frame where BallFormSound is not playing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BallSpinningSoundLoop { get; set; } = new SoundID("FoeBoeoeggBallSpinning");


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ProjectileBallShootSound { get; set; } = new SoundID("FoeGenericFireSpit");


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ProjectileSpearShootSound { get; set; } = new SoundID("FoeBoeoeggShootIcicle");


        /// <summary>
        /// Played once at the throw antic. The throw loop starts only after it stops playing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ThrowStateStartSound { get; set; } = new SoundID("FoeBoeoeggSnowballCannonIntro");


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ThrowStateSoundLoop { get; set; } = new SoundID("FoeBoeoeggSnowballCannonLoop");


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ExplodeSound { get; set; } = new SoundID("FoeBoeoeggStrongInhale");


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BounceSound { get; set; } = new SoundID("FoeBoeoeggWalk");


        /// <summary>
        /// Localisation key for the boss's display name.
        /// </summary>
        public LocID BossName { get; } = new LocID("bossSwitzerland");

        /// <summary>
        /// True while any of the three explode states is active.
        /// </summary>
        private bool IsExploding {
            get {
                return _fsm.IsInState((byte)BoeoeggBossStates.ExplodeStart) ||
                       _fsm.IsInState((byte)BoeoeggBossStates.ExplodeProjectileRain) ||
                       _fsm.IsInState((byte)BoeoeggBossStates.ExplodeRecovery);
            }
        }

        /// <summary>
        /// True while any of the three roll states is active.
        /// </summary>
        private bool IsRolling {
            get {
                return _fsm.IsInState((byte)BoeoeggBossStates.RollStart) ||
                       _fsm.IsInState((byte)BoeoeggBossStates.RollBounce) ||
                       _fsm.IsInState((byte)BoeoeggBossStates.RollStop);
            }
        }

        public BossIntroTypes BossIntroType {
            get {
                return BossIntroTypes.Warning;
            }
        }

        /// <summary>
        /// The HUD shows when the intro warning flag is set or once the FSM has left INTRO_STATE.
        /// </summary>
        public bool IsHUDVisible {
            get {
                return _introPlayWarning || !_fsm.IsInState(INTRO_STATE);
            }
        }

        public bool IsEndOfStageBoss {
            get {
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Sets the down-stab repulse flag and a fall acceleration of 400, which the roll bounce
        /// later uses as its vertical pull.
        /// </summary>
        public BoeoeggBoss() : base() {
            RepulseDownStab = true;
            FallAcceleration = 400f;
        }

        /// <summary>
        /// Base setup, then pools for the three projectile kinds, then the weapon hit settings used
        /// by the stomp.
        /// </summary>
        public override void Init() {
            base.Init();

            // Six instances per pool. More simultaneous spawns depend on the pool manager's
            // behaviour.
            GameObjectPoolManager.Singleton.AddPool(PROJECTILE_BOULDER_PATH, 6);
            GameObjectPoolManager.Singleton.AddPool(PROJECTILE_BALL_PATH, 6);
            GameObjectPoolManager.Singleton.AddPool(PROJECTILE_SPEAR_PATH, 6);

            // The stomp hit uses StompPushback and cannot be blocked.
            _weaponDamageInfo.PushbackImpulse = StompPushback;
            _weaponDamageInfo.CanBeBlocked = false;
        }

        /// <summary>
        /// Base states first, then one handler per BoeoeggBossStates value from PauseSelectAttack
        /// to ExplodeRecovery.
        /// </summary>
        protected override void AddStates() {
            base.AddStates();

            _fsm.AddState(new FSM.State(StatePauseSelectAttack));
            _fsm.AddState(new FSM.State(StateWalk));
            _fsm.AddState(new FSM.State(StateRollStart));
            _fsm.AddState(new FSM.State(StateRollBounce));
            _fsm.AddState(new FSM.State(StateRollStop));
            _fsm.AddState(new FSM.State(StateJumpBallStart));
            _fsm.AddState(new FSM.State(StateJumpBallJump));
            _fsm.AddState(new FSM.State(StateJumpBallRecovery));
            _fsm.AddState(new FSM.State(StateThrowProjectilesAttackAntic));
            _fsm.AddState(new FSM.State(StateThrowProjectilesAttack));
            _fsm.AddState(new FSM.State(StateThrowProjectilesAttackPause));
            _fsm.AddState(new FSM.State(StateThrowProjectilesRecovery));
            _fsm.AddState(new FSM.State(StateStomp));
            _fsm.AddState(new FSM.State(StateExplodeStart));
            _fsm.AddState(new FSM.State(StateExplodeProjectileRain));
            _fsm.AddState(new FSM.State(StateExplodeRecovery));
        }

        /// <summary>
        /// Restores the boss to its start-of-fight state: physics flags, floor position, phase
        /// counters and the first explode threshold. Outside the editor it then enters the intro.
        /// </summary>
        public override void Reset() {
            base.Reset();

            // The boss is never pushed back, which keeps its scripted positions exact.
            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;

            // Starts on the idle pose so the pause state skips replaying the same animation.
            PlayAnimation(GetIdleAnimName());

            // In case pushback disables the gravity
            if(BodyComponent != null) {
                // Clears leftover speed so the body does not drift when the next state starts.
                BodyComponent.Displacement.ResetSpeed();

                // Tile collision is removed both as a playfield test and from the mask. The states
                // keep the boss in the arena with their own X clamps and floor checks.
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.CollisionMask &= ~CollisionFlag.Tile; // For pushback

                // Boundary collision is also off. That lets the roll overshoot slightly before the
                // PostExecute mirroring corrects it.
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }

            // Snap to the floor Y that rolls and jumps use as their reference.
            Position = Position.WithY(FLOOR_POSITION_Y);

            // Each fight starts in Healthy with sub-phase 0, so the first SelectAttack goes to
            // sub-phase 1, the walk.
            _phase = BoeoeggBossPhase.Healthy;
            _subPhase = 0;

            _stateProgress = 0f;
            _attackCounter = 0;
            _rollCounter = 0;
            _hasJustBounced = false;
            _playerProximityTimer = 0f;
            _lastValidTarget = null;

            // The first explode fires after losing ExplodeHPLostThreshold from the HP at reset,
            // e.g. 1000 - 200 = 800.
            _nextHPValueForExplode = HP - ExplodeHPLostThreshold;
            _shouldExplode = false;

            // In the editor the intro is skipped and the FSM state is left as set elsewhere.
            if(!GameContextManager.Singleton.EditorMode) {
                _fsm.SetState(INTRO_STATE);
            }
        }

        /// <summary>
        /// Runs the base update, then checks HP against the explode threshold. The explode itself
        /// starts later, from the pause or walk state.
        /// </summary>
        public override void Tick(float deltaTime) {
            base.Tick(deltaTime);

            // Check if we need to explode
            if(HP <= _nextHPValueForExplode && !IsDead) { // Do not explode if we're dead
                // Example: at 1000 HP a single drop to 550 sets the flag and moves the threshold
                // to 600. The next tick, 550 is still at or below 600, so the threshold moves to
                // 400. The flag is a bool, so both crossings merge into one explode.
                _shouldExplode = true;
                _nextHPValueForExplode -= ExplodeHPLostThreshold;
            }
        }

        /// <summary>
        /// Left empty so leaving the scene does not run the base handling while rolls and jumps
        /// approach the edges.
        /// </summary>
        public override void OnMovedOutsideScene() {
            // do nothing
        }

        /// <summary>
        /// Hands control to the attack loop once the intro finishes.
        /// </summary>
        protected override void OnIntroEnd() {
            base.OnIntroEnd();
            _fsm.ChangeState((byte)BoeoeggBossStates.PauseSelectAttack);
        }

        /// <summary>
        /// Picks the next state from the phase and sub-phase. It returns without changing state
        /// when CanDoBehavior is false, and then the pause calls it again on each following frame
        /// because the timer stays at or below zero.
        /// </summary>
        private void SelectAttack() {
            if(!CanDoBehavior()) {
                return;
            }

            // Sub-phase is 3 on entry only right after the jump into a throw, because the
            // repeat-attack branch resets it to 2. So phase changes happen only at the end of a
            // full cycle.
            if(_phase == BoeoeggBossPhase.Healthy && _subPhase >= 3 ||
               _phase == BoeoeggBossPhase.Desperate && _subPhase >= 3) {
                // Example: in Healthy with HPRatio 0.35, 0.35 is at or below 0.4, so the phase
                // becomes Desperate and the cycle restarts at the walk.
                if(HPRatio <= PHASE_CHANGE_HP_RATIO_THRESHOLD[(int)_phase]) {
                    _phase++;

                    // Incrementing past the last phase is pulled back to Desperate, which keeps
                    // the enum inside the threshold array.
                    if(_phase >= BoeoeggBossPhase.Count) {
                        _phase = BoeoeggBossPhase.Desperate;
                    }

                    // Sub-phase 0 becomes 1 below, so a phase change always starts with a walk.
                    _subPhase = 0;
                }
            }

            // From 3 this gives 4, which the phase branches wrap to 1 to start a new cycle with a
            // walk.
            _subPhase++;

            switch(_phase) {
                case BoeoeggBossPhase.Healthy:
                    if(_subPhase > 3) {
                        _subPhase = 1;
                    }

                    switch(_subPhase) {
                        case 1:
                            // The attack counter restarts with each walk, so every cycle does its
                            // own count of attacks before throwing.
                            _attackCounter = 0;
                            _fsm.ChangeState((byte)BoeoeggBossStates.Walk);
                            break;
                        case 2:
                            _attackCounter++;
                            _isJumpingBeforeThrowingProjectiles = false;
                            // Jump aims at the last valid target's current position. Only its X is
                            // used, after clamping to the arena.
                            _jumpTargetPosition = _lastValidTarget.Position;
                            // GetRandom below 0.5 picks the jump, otherwise the roll, roughly an
                            // even split if the value is uniform in [0, 1).
                            _fsm.ChangeState((byte)(ParisMath.GetRandom(BehaviorRandomizer) < 0.5 ? BoeoeggBossStates.JumpBallStart : BoeoeggBossStates.RollStart));
                            break;
                        case 3:
                            // Trace with threshold 3: sub-phase 2 makes attack 1. Then at 3 the
                            // counter is 1, so attack 2 and back to 2. At 3 again the counter is
                            // 2, so attack 3. At the next 3 the counter is 3 and not below 3, so
                            // the jump into a throw follows.
                            if(_attackCounter < AttackCountThresholdHealthy) {
                                _subPhase = 2; // "Reset" the count
                                _attackCounter++;
                                _isJumpingBeforeThrowingProjectiles = false;
                                _jumpTargetPosition = _lastValidTarget.Position;
                                _fsm.ChangeState((byte)(ParisMath.GetRandom(BehaviorRandomizer) < 0.5 ? BoeoeggBossStates.JumpBallStart : BoeoeggBossStates.RollStart));
                            }
                            else {
                                _isJumpingBeforeThrowingProjectiles = true;
                                // Fixed landing at X 257 on the floor.
                                // _isJumpingBeforeThrowingProjectiles makes the landing lead into
                                // the throw antic.
                                _jumpTargetPosition = new Vector3(THROW_LAND_POSITION_X, FLOOR_POSITION_Y, 0f); // Will instantly do the Projectile Throw when landing
                                _fsm.ChangeState((byte)BoeoeggBossStates.JumpBallStart);
                            }
                            break;
                    }
                    break;

                // Same cycle as Healthy, with the Desperate attack threshold.
                case BoeoeggBossPhase.Desperate:
                    if(_subPhase > 3) {
                        _subPhase = 1;
                    }

                    switch(_subPhase) {
                        case 1:
                            _attackCounter = 0;
                            _fsm.ChangeState((byte)BoeoeggBossStates.Walk);
                            break;
                        case 2:
                            _attackCounter++;
                            _isJumpingBeforeThrowingProjectiles = false;
                            _jumpTargetPosition = _lastValidTarget.Position;
                            _fsm.ChangeState((byte)(ParisMath.GetRandom(BehaviorRandomizer) < 0.5 ? BoeoeggBossStates.JumpBallStart : BoeoeggBossStates.RollStart));
                            break;
                        case 3:
                            // Same repeat-attack trace as the Healthy branch, bounded by
                            // AttackCountThresholdDesperate.
                            if(_attackCounter < AttackCountThresholdDesperate) {
                                _subPhase = 2; // "Reset" the count
                                _attackCounter++;
                                _isJumpingBeforeThrowingProjectiles = false;
                                _jumpTargetPosition = _lastValidTarget.Position;
                                _fsm.ChangeState((byte)(ParisMath.GetRandom(BehaviorRandomizer) < 0.5 ? BoeoeggBossStates.JumpBallStart : BoeoeggBossStates.RollStart));
                            }
                            else {
                                _isJumpingBeforeThrowingProjectiles = true;
                                _jumpTargetPosition = new Vector3(THROW_LAND_POSITION_X, FLOOR_POSITION_Y, 0f); // Will instantly do the Projectile Throw when landing
                                _fsm.ChangeState((byte)BoeoeggBossStates.JumpBallStart);
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Refreshes _target from GetTarget and remembers the latest non-null one. When no target
        /// is found, _target falls back to the last remembered player, which stays null if none was
        /// ever found.
        /// </summary>
        private void UpdateTarget() {
            _target = GetTarget();
            if(_target != null) {
                _lastValidTarget = _target;
            }
            else {
                _target = _lastValidTarget;
            }
        }

        /// <summary>
        /// Every attack height maps to the single "Stomp" animation, the same clip StateStomp
        /// plays.
        /// </summary>
        public override string GetAttackAnim(ShieldHeight attackHeight) {
            return "Stomp";
        }

        private void TurnToFaceTarget() {
            FaceTarget();
        }

        #region states
        /// <summary>
        /// Runs the base intro logic, then holds the intro animation paused until _stateTimer, not
        /// set here, counts down to zero or below.
        /// </summary>
        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime) {
            base.StateIntro(stateStep, deltaTime);

            switch(stateStep) {
                case FSM.StateStep.Start:
                    // Audio messages are switched off only around the PlayAnimation call, then
                    // switched back on.
                    Animator.AudioMessageEnabled = false;
                    PlayAnimation("Intro");
                    Animator.AudioMessageEnabled = true;

                    Animator.Paused = true;
                    break;

                case FSM.StateStep.Execute:
                    if(_stateTimer <= 0f)
                        Animator.Paused = false; // Manually unpause the animator
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Hub state between attacks: it stops all motion, faces the target, counts down
        /// PauseSelectAttackDuration and then selects an attack. A pending explode takes priority
        /// over the countdown.
        /// </summary>
        public void StatePauseSelectAttack(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    // All three displacement vectors are zeroed so no motion from the previous
                    // state carries into the pause.
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    if(Animator.CurrentAnimationName != GetIdleAnimName())
                        PlayAnimation(GetIdleAnimName());

                    UpdateTarget();
                    TurnToFaceTarget();

                    // Countdown in seconds before SelectAttack.
                    _stateTimer = PauseSelectAttackDuration;
                    break;

                case FSM.StateStep.Execute:
                    // Force select Explode (from Tick)
                    if(_shouldExplode && !_fsm.HasChanged) {
                        _fsm.SetState((byte)BoeoeggBossStates.ExplodeStart);
                        _shouldExplode = false;
                    }
                    // Otherwise count down and select attack at the end
                    else {
                        // Keeps tracking and facing the target every frame of the pause.
                        UpdateTarget();
                        TurnToFaceTarget();

                        _stateTimer -= deltaTime;

                        // Being hurt early interrupts the pause
                        if(_isHurt && InterruptPauseOnHurt) {
                            _stateTimer = 0f;
                        }

                        // Once the timer is at or below zero, SelectAttack is called on each
                        // Execute until it actually changes state.
                        if(_stateTimer <= 0f) {
                            SelectAttack();
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Walks toward the target for a random time. A target that stays close long enough
        /// triggers the stomp early, and a pending explode preempts it.
        /// </summary>
        public void StateWalk(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    UpdateTarget();
                    FaceTarget();
                    // Walk speed is a signed X cap toward the facing side. It is refreshed every
                    // frame as facing changes.
                    BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * (IsFacingRight ? 1 : -1), 0f, 0f);
                    BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, 0f, 0f);
                    PlayAnimation(GetWalkAnimName(true));

                    // Duration comes from the current phase's walk range, drawn once per walk.
                    if(_phase == BoeoeggBossPhase.Healthy) {
                        _stateTimer = ParisMath.GetRandom(BehaviorRandomizer, WalkDurationMinHealthy, WalkDurationMaxHealthy);
                    }
                    else {
                        _stateTimer = ParisMath.GetRandom(BehaviorRandomizer, WalkDurationMinDesperate, WalkDurationMaxDesperate);
                    }

                    // The closeness timer starts fresh each walk.
                    _playerProximityTimer = 0f;
                    break;

                case FSM.StateStep.Execute:
                    // A pending explode interrupts the walk the same way it interrupts the pause.
                    if(_shouldExplode && !_fsm.HasChanged) {
                        _fsm.SetState((byte)BoeoeggBossStates.ExplodeStart);
                        _shouldExplode = false;
                    }
                    else {
                        UpdateTarget();
                        FaceTarget();
                        BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * (IsFacingRight ? 1 : -1), 0f, 0f);

                        // Check distance to the target
                        if(_target != null && Math.Abs(_target.Position.X - Position.X) < StompPlayerCloseDistance) {
                            // Closeness accumulates only while the target stays within range. For
                            // example, with the 2-second delay the stomp starts on the frame the
                            // total reaches 2.
                            _playerProximityTimer += deltaTime;
                            if(_playerProximityTimer >= StompPlayerCloseAttackDelay) {
                                _fsm.ChangeState((byte)BoeoeggBossStates.Stomp);
                                // This break leaves the switch, so the walk timer is not
                                // decremented on the frame the stomp starts.
                                break;
                            }
                        }
                        else {
                            // Any frame out of range throws away the accumulated closeness time.
                            _playerProximityTimer = 0f;
                        }

                        // If done, Stomp or Pause
                        _stateTimer -= deltaTime;
                        if(_stateTimer <= 0f) {
                            // When the walk time runs out with the target still close, even
                            // briefly, the boss stomps instead of pausing.
                            if(_playerProximityTimer > 0f) {
                                _fsm.ChangeState((byte)BoeoeggBossStates.Stomp);
                            }
                            else {
                                _fsm.ChangeState((byte)BoeoeggBossStates.PauseSelectAttack);
                            }
                        }
                    }
                    break;

                // Keeps X within 48..272. With boundary and tile collision off, nothing else stops
                // the walk at the arena sides.
                case FSM.StateStep.PostExecute:
                    // Boundary check
                    if(BodyComponent.Position.X < ARENA_BUFFER_X) {
                        BodyComponent.Position = BodyComponent.Position.WithX(ARENA_BUFFER_X);
                    }
                    else if(BodyComponent.Position.X > ARENA_WIDTH - ARENA_BUFFER_X) {
                        BodyComponent.Position = BodyComponent.Position.WithX(ARENA_WIDTH - ARENA_BUFFER_X);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Stops horizontal motion, plays the stomp and returns to the pause when it ends. Its hits
        /// use the weapon damage info set in Init.
        /// </summary>
        public void StateStomp(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    UpdateTarget();
                    FaceTarget();
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    PlayAnimation("Stomp");
                    break;

                case FSM.StateStep.Execute:
                    if(Animator.Finished) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.PauseSelectAttack);
                    }
                    break;

                case FSM.StateStep.PostExecute:
                    // Boundary check
                    if(BodyComponent.Position.X < ARENA_BUFFER_X) {
                        BodyComponent.Position = BodyComponent.Position.WithX(ARENA_BUFFER_X);
                    }
                    else if(BodyComponent.Position.X > ARENA_WIDTH - ARENA_BUFFER_X) {
                        BodyComponent.Position = BodyComponent.Position.WithX(ARENA_WIDTH - ARENA_BUFFER_X);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Plays the roll wind-up with the ball-form sound, resets the wall-hit count, then goes to
        /// the bouncing state when the animation finishes.
        /// </summary>
        public void StateRollStart(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    UpdateTarget();
                    FaceTarget();
                    PlayAnimation("RollAntic");
                    AudioManager.Singleton.PlaySound(BallFormSound);
                    // Roll counting starts over at each roll attack.
                    _rollCounter = 0;
                    break;

                case FSM.StateStep.Execute:
                    if(!AudioManager.Singleton.IsSoundPlaying(BallFormSound)) {
                        AudioManager.Singleton.PlaySound(BallSpinningSoundLoop);
                    }

                    if(Animator.Finished) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.RollBounce);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Moves the boss as a bouncing ball. Start gives an upward impulse, gravity pulls it down,
        /// and PostExecute reflects it off the walls and re-launches it at the floor. The roll
        /// stops on the first floor bounce after enough counted wall hits.
        /// </summary>
        public void StateRollBounce(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    // Upward launch only. X speed starts at 0 and builds through RollAcceleration
                    // toward the signed RollSpeed cap.
                    BodyComponent.Displacement.Speed = new Vector3(0f, -RollVerticalSpeedImpulse, 0f);
                    // The Y cap is FallMaxSpeed and the Y acceleration is FallAcceleration (400
                    // from the constructor). Together they make the gravity arc between bounces.
                    BodyComponent.Displacement.MaxSpeed = new Vector3(RollSpeed * (IsFacingRight ? 1 : -1), FallMaxSpeed, 0f);
                    BodyComponent.Displacement.Acceleration = new Vector3(RollAcceleration, FallAcceleration, 0f);

                    PlayAnimation("Rolling");
                    _hasJustBounced = false;

                    // Only if above RollMinimumDistanceToEdge will a bounce be considered valid
                    float dist = IsFacingRight ? ARENA_WIDTH - Position.X : Position.X;
                    // The first wall hit counts only if the roll started more than
                    // RollMinimumDistanceToEdge from the wall it is heading for.
                    _isRollValid = dist > RollMinimumDistanceToEdge;
                    break;

                case FSM.StateStep.Execute:
                    // In case its paused
                    if(!AudioManager.Singleton.IsSoundPlaying(BallFormSound)) {
                        AudioManager.Singleton.PlaySound(BallSpinningSoundLoop);
                    }

                    // Wait until we bounce on the floor
                    if(_hasJustBounced) {
                        // Checked only on a frame that follows a floor bounce, so the roll always
                        // ends at floor level. Example with RollCount 2: two counted wall hits,
                        // then the next floor bounce stops the roll.
                        if(_rollCounter >= (_phase == BoeoeggBossPhase.Healthy ? RollCountHealthy : RollCountDesperate)) { // RollCount balls on the floor
                            _fsm.ChangeState((byte)BoeoeggBossStates.RollStop);
                            break;
                        }
                    }
                    // Cleared every Execute, so only the frame right after a bounce sees the flag.
                    _hasJustBounced = false;
                    break;

                case FSM.StateStep.PostExecute:
                    // Boundary check
                    if(BodyComponent.Position.X < RollDistanceToEdgeForDirChange) {
                        // Bump Boeoegg back
                        float diff = RollDistanceToEdgeForDirChange - BodyComponent.Position.X;
                        // Mirrors the overshoot back inside: at X 25 the overshoot is 5, so the
                        // boss is placed at 35.
                        BodyComponent.Position = BodyComponent.Position.WithX(RollDistanceToEdgeForDirChange + diff);
                        // Facing right after the left wall. The speed is forced positive and the
                        // cap re-signed to match.
                        HorizontalFlipped = false;
                        BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(Math.Abs(BodyComponent.Displacement.Speed.X));
                        BodyComponent.Displacement.MaxSpeed = new Vector3(RollSpeed * (IsFacingRight ? 1 : -1), FallMaxSpeed, 0f);
                        // A roll that began too close to this wall skips counting it. Every later
                        // wall hit counts, because _isRollValid becomes true.
                        if(_isRollValid)
                            _rollCounter++;
                        _isRollValid = true;
                    }
                    else if(BodyComponent.Position.X > (ARENA_WIDTH - RollDistanceToEdgeForDirChange)) {
                        // Bump Boeoegg back
                        float diff = BodyComponent.Position.X - (ARENA_WIDTH - RollDistanceToEdgeForDirChange);
                        // Example: at X 295 the overshoot past 290 is 5, so the boss is placed at
                        // 285 and turned to face left.
                        BodyComponent.Position = BodyComponent.Position.WithX(ARENA_WIDTH - RollDistanceToEdgeForDirChange - diff);
                        HorizontalFlipped = true;
                        BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(-Math.Abs(BodyComponent.Displacement.Speed.X));
                        BodyComponent.Displacement.MaxSpeed = new Vector3(RollSpeed * (IsFacingRight ? 1 : -1), FallMaxSpeed, 0f);
                        if(_isRollValid)
                            _rollCounter++;
                        _isRollValid = true;
                    }

                    // At ground level, bounce with initial vertical speed
                    if(BodyComponent.Position.Y > FLOOR_POSITION_Y) {
                        // Y above FLOOR_POSITION_Y means below the floor. The boss is snapped back
                        // and re-launched with the full upward impulse.
                        BodyComponent.Position = BodyComponent.Position.WithY(FLOOR_POSITION_Y);
                        // The whole speed vector is replaced, so the X speed is set back to 0 at
                        // each floor bounce.
                        BodyComponent.Displacement.Speed = new Vector3(0f, -RollVerticalSpeedImpulse, 0f);
                        _hasJustBounced = true;
                        AudioManager.Singleton.PlaySound(BounceSound);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Halts all motion, plays the roll-end animation with the revert sound, then returns to
        /// the pause.
        /// </summary>
        public void StateRollStop(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    PlayAnimation("RollEnd");
                    AudioManager.Singleton.PlaySound(BallRevertSound);
                    break;

                case FSM.StateStep.Execute:
                    if(Animator.Finished) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.PauseSelectAttack);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Faces the target and plays the jump wind-up with the ball-form sound. JumpBallJump
        /// starts once the animation ends.
        /// </summary>
        public void StateJumpBallStart(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    UpdateTarget();
                    FaceTarget();

                    PlayAnimation("JumpAntic");
                    AudioManager.Singleton.PlaySound(BallFormSound);
                    break;

                case FSM.StateStep.Execute:
                    if(!AudioManager.Singleton.IsSoundPlaying(BallFormSound)) {
                        AudioManager.Singleton.PlaySound(BallSpinningSoundLoop);
                    }

                    if(Animator.Finished) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.JumpBallJump);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Moves the boss along two designer curves from its start position toward the clamped
        /// target X and JumpHeight, setting Position2D directly each frame. The jump lasts
        /// JumpDuration seconds, and recovery starts once progress reaches 1.
        /// </summary>
        public void StateJumpBallJump(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    UpdateTarget();
                    TurnToFaceTarget();

                    // Displacement is zeroed because position is written directly during the jump,
                    // and any leftover speed would add to it.
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    PlayAnimation("Jumping");

                    // Body contact during the jump uses JumpBallPushback. Stop restores the
                    // default.
                    _bodyDamageInfo.PushbackImpulse = JumpBallPushback;

                    _movementInitialPosition = Position2D;

                    // Example: a target at X 300 is clamped to 272, and one at X 10 to 48.
                    float targetX = ParisMath.Clamp(_jumpTargetPosition.X, ARENA_BUFFER_X, ARENA_WIDTH - ARENA_BUFFER_X);
                    // Example: starting at (100, 177) with target X 200 gives a delta of (100,
                    // -96) with JumpHeight 96.
                    _movementTargetPositionDelta = new Vector2(targetX, FLOOR_POSITION_Y - JumpHeight) - Position2D;
                    _stateProgress = 0f;
                    break;

                case FSM.StateStep.Execute:
                    if(!AudioManager.Singleton.IsSoundPlaying(BallFormSound)) {
                        AudioManager.Singleton.PlaySound(BallSpinningSoundLoop);
                    }
                    break;

                case FSM.StateStep.PostExecute:
                    // Example: with JumpDuration 1 and 60 frames per second, progress grows by
                    // about 0.0167 per frame.
                    _stateProgress += deltaTime / JumpDuration;

                    // The curves are evaluated at progress clamped to [0, 1]. So the last frame,
                    // where progress may exceed 1, still uses the curve value at 1.
                    float offsetX = Math.Abs(_movementTargetPositionDelta.X) * JumpCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0f, 1f)) * Math.Sign(_movementTargetPositionDelta.X);
                    float offsetY = Math.Abs(_movementTargetPositionDelta.Y) * JumpCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0f, 1f)) * Math.Sign(_movementTargetPositionDelta.Y);
                    Position2D = _movementInitialPosition + new Vector2(offsetX, offsetY);

                    // Recovery starts on the frame progress reaches 1, after that frame's position
                    // has been applied.
                    if(_stateProgress >= 1f) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.JumpBallRecovery);
                    }
                    break;

                case FSM.StateStep.Stop:
                    // Restores the default body pushback whenever the jump state is left.
                    _bodyDamageInfo.PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Stops motion and plays the landing with the revert sound. When it ends, it continues
        /// either into the throw antic or back to the pause, depending on how SelectAttack set up
        /// the jump.
        /// </summary>
        public void StateJumpBallRecovery(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    PlayAnimation("JumpLand");
                    AudioManager.Singleton.PlaySound(BallRevertSound);
                    break;

                case FSM.StateStep.Execute:
                    if(Animator.Finished) {
                        if(_isJumpingBeforeThrowingProjectiles) {
                            _fsm.ChangeState((byte)BoeoeggBossStates.ThrowProjectilesAttackAntic);
                        }
                        else {
                            _fsm.ChangeState((byte)BoeoeggBossStates.PauseSelectAttack);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Turns the boss left, plays the throw wind-up, and resets the per-attack wave count, the
        /// type history and the starting HP used for the abort check.
        /// </summary>
        public void StateThrowProjectilesAttackAntic(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    // HorizontalFlipped true is the left-facing setting used by the roll's
                    // right-wall reflection. Spears come in from the right toward the left side.
                    HorizontalFlipped = true;

                    PlayAnimation("ThrowAntic");
                    AudioManager.Singleton.PlaySound(ThrowStateStartSound);
                    _projectileWavesCount = 0;
                    // The history is cleared per attack, so the repeat ban never carries over from
                    // an earlier throw attack.
                    _previousProjectileAttackTypes.Clear();
                    // Baseline for the damage-based abort in StateThrowProjectilesAttack.
                    _throwAttackStartingHP = HP;
                    break;

                case FSM.StateStep.Execute:
                    if(!AudioManager.Singleton.IsSoundPlaying(ThrowStateStartSound)) {
                        AudioManager.Singleton.PlaySound(ThrowStateSoundLoop);
                    }

                    if(Animator.Finished) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.ThrowProjectilesAttack);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// One wave per entry into this state. Start picks a wave type, avoiding a type used in
        /// both of the last two waves, and sets the wave size. Execute spawns a projectile each
        /// time the timer expires. The attack then ends, pauses for the next wave or aborts on
        /// heavy damage.
        /// </summary>
        public void StateThrowProjectilesAttack(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    // First count how many times we threw the same type of projectile
                    int[] count = new int[(int)BoeoeggProjectileAttackType.Count];
                    foreach(BoeoeggProjectileAttackType type in _previousProjectileAttackTypes) {
                        count[(int)type]++;
                    }

                    // Then find if we threw more than capacity. That pattern attack is then banned
                    BoeoeggProjectileAttackType? bannedAttack = null;
                    // A type is banned only when it fills the whole history, i.e. both previous
                    // waves were that type. On the first wave, and after mixed waves, nothing is
                    // banned.
                    for(var t = BoeoeggProjectileAttackType.BallsInArc; t < BoeoeggProjectileAttackType.Count; t++) {
                        if(count[(int)t] == _previousProjectileAttackTypes.Capacity) {
                            bannedAttack = t;
                            break;
                        }
                    }

                    // Then select an attack type. Try again as long as its the banned attack
                    do {
                        // Example: after Balls, Balls the ban is on Balls, so the loop retries
                        // until it draws Spears. With two types and one ban this ends on the first
                        // allowed draw.
                        _selectedProjectileAttackType = (BoeoeggProjectileAttackType)(ParisMath.GetRandomInt(BehaviorRandomizer) % (int)BoeoeggProjectileAttackType.Count);
                    } while(bannedAttack != null && _selectedProjectileAttackType == bannedAttack);

                    // Add to the list of selected attacks
                    _previousProjectileAttackTypes.Put(_selectedProjectileAttackType);

                    // Finally, set the count variable
                    switch(_selectedProjectileAttackType) {
                        case BoeoeggProjectileAttackType.BallsInArc:
                            if(ProjectilesAreBallsSpawnedInOrder) {
                                // In-order mode uses the fixed count of 3 balls, so the index used
                                // at spawn stays inside the array.
                                _numberOfProjectilesToThrow = PROJECTILE_BALLS_DATA.Length;
                            }
                            else {
                                // Random count between the configured ball bounds.
                                _numberOfProjectilesToThrow = ParisMath.GetRandom(BehaviorRandomizer, ProjectilesBallsCountMin, ProjectilesBallsCountMax);
                            }
                            break;

                        case BoeoeggProjectileAttackType.SpearsStraight:
                            if(ProjectilesAreSpearsSpawnedInOrder) {
                                // In-order mode throws one spear per height, 3 in total.
                                _numberOfProjectilesToThrow = PROJECTILE_SPEARS_SPAWN_POSITIONS.Length;
                            }
                            else {
                                _numberOfProjectilesToThrow = ParisMath.GetRandom(BehaviorRandomizer, ProjectilesSpearsCountMin, ProjectilesSpearsCountMax);
                            }
                            break;
                    }

                    // Reset other variables
                    _projectileCount = 0;
                    // Incremented at wave start, so the first wave counts as 1 when compared with
                    // the wave limit.
                    _projectileWavesCount++;

                    PlayAnimation("ThrowLoop");
                    // A zero timer makes the first projectile spawn on the first Execute.
                    _stateTimer = 0f;
                    break;

                case FSM.StateStep.Execute:
                    if(!AudioManager.Singleton.IsSoundPlaying(ThrowStateStartSound)) {
                        AudioManager.Singleton.PlaySound(ThrowStateSoundLoop);
                    }

                    // Countdown to the next shot. Each shot resets it to the type's throw delay.
                    _stateTimer -= deltaTime;
                    if(_stateTimer <= 0f) {
                        switch(_selectedProjectileAttackType) {
                            case BoeoeggProjectileAttackType.BallsInArc:
                                // Balls spawn at the animator's anchor point 0, which the thrower
                                // animation provides.
                                EnemyProjectile ballToSpawn = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(
                                    PROJECTILE_BALL_PATH,
                                    Animator.GetAnchorPoint(0).ToVector3(),
                                    true, true);

                                // Boundary X collision is turned off so balls can leave the arena
                                // sideways.
                                ballToSpawn.BodyComponent.CollideWithBoundaryX = false;

                                // In-order mode uses the ball's place in the wave (0, 1, 2).
                                // Random mode picks any of the 3 arc settings.
                                var dataIndex2 = ProjectilesAreBallsSpawnedInOrder ? _projectileCount : ParisMath.GetRandomInt(BehaviorRandomizer) % PROJECTILE_BALLS_DATA.Length;
                                // The angle-based direction is negated and scaled by the entry's
                                // speed. For example, entry 0 launches at 60 degrees with
                                // magnitude 350.
                                var spawnVelocity = -ParisMath.Vector3FromAngle(ParisMath.DegreeToRadian(PROJECTILE_BALLS_DATA[dataIndex2].Angle)) * PROJECTILE_BALLS_DATA[dataIndex2].Speed;
                                // Gravity goes in the first vector and the launch velocity in the
                                // second. The third takes the player gravity cap with its X
                                // replaced by the launch X, so horizontal speed is not clamped
                                // below its starting value.
                                ballToSpawn.Throw(
                                    new Vector3(0f, ProjectilesBallsGravity, 0f),
                                    spawnVelocity,
                                    PlayerSettings.GRAVITY_MAX.WithX(spawnVelocity.X));

                                // Each projectile is limited to 2 seconds.
                                ballToSpawn.TimeLimit = 2f;

                                _projectileCount++;
                                _stateTimer = ProjectilesBallsThrowDelay;

                                AudioManager.Singleton.PlaySound(ProjectileBallShootSound);
                                break;

                            case BoeoeggProjectileAttackType.SpearsStraight:
                                // In-order mode maps the spear's place in the wave to heights 16,
                                // 48, 80 above the floor.
                                var dataIndex3 = ProjectilesAreSpearsSpawnedInOrder ? _projectileCount : ParisMath.GetRandomInt(BehaviorRandomizer) % PROJECTILE_SPEARS_SPAWN_POSITIONS.Length;

                                // X 368 is 48 past the right edge at 320, so spears enter from
                                // off-screen.
                                EnemyProjectile spearToSpawn = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(
                                    PROJECTILE_SPEAR_PATH,
                                    new Vector3(ARENA_WIDTH + ARENA_BUFFER_X, FLOOR_POSITION_Y - PROJECTILE_SPEARS_SPAWN_POSITIONS[dataIndex3], 0f),
                                    true, true);

                                spearToSpawn.BodyComponent.CollideWithBoundaryX = false;

                                // No acceleration or start speed. Only the negative X cap is set,
                                // at -ProjectilesSpearsSpeed.
                                spearToSpawn.Throw(Vector3.Zero, Vector3.Zero, new Vector3(-ProjectilesSpearsSpeed, 0f, 0f));
                                spearToSpawn.TimeLimit = 2f;

                                _projectileCount++;
                                _stateTimer = ProjectilesSpearsThrowDelay;

                                AudioManager.Singleton.PlaySound(ProjectileSpearShootSound);
                                break;
                        }
                    }

                    // Checked every frame, before the wave-end check. Example: starting at 1000 HP
                    // with the 100 default, HP 899 ends the attack even mid-wave.
                    if(_throwAttackStartingHP - HP > ProjectileAbortDamageThreshold) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.ThrowProjectilesRecovery);
                    }
                    // Am I done throwing this wave?
                    else if(_projectileCount >= _numberOfProjectilesToThrow) {
                        // Am I done all waves?
                        if(_projectileWavesCount >= ((_phase == BoeoeggBossPhase.Healthy) ? ProjectilesWavesCountHealthy : ProjectilesWavesCountDesperate)) {
                            // Example in Healthy with 4 waves: waves 1 to 3 go to the between-wave
                            // pause, and wave 4 goes to recovery.
                            _fsm.ChangeState((byte)BoeoeggBossStates.ThrowProjectilesRecovery);
                        }
                        else {
                            // Between waves the boss waits, then re-enters this state, whose Start
                            // rolls a new type and count.
                            _fsm.ChangeState((byte)BoeoeggBossStates.ThrowProjectilesAttackPause);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Waits ProjectileDelayBetweenWaves seconds, then re-enters the attack state for the next
        /// wave. The abort check does not run during this wait.
        /// </summary>
        public void StateThrowProjectilesAttackPause(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    _stateTimer = ProjectileDelayBetweenWaves;
                    break;

                case FSM.StateStep.Execute:
                    _stateTimer -= deltaTime;
                    if(_stateTimer <= 0f) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.ThrowProjectilesAttack);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Plays the throw-end animation and returns to the pause when it finishes. Both the wave
        /// limit and the damage abort end up here.
        /// </summary>
        public void StateThrowProjectilesRecovery(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    PlayAnimation("ThrowEnd");
                    break;

                case FSM.StateStep.Execute:
                    if(Animator.Finished) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.PauseSelectAttack);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Stops all motion, faces the target, and plays the explode animation and sound. When the
        /// animation ends the boulder rain begins.
        /// </summary>
        public void StateExplodeStart(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    UpdateTarget();
                    FaceTarget();
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    PlayAnimation("Explode");
                    AudioManager.Singleton.PlaySound(ExplodeSound);
                    break;

                case FSM.StateStep.Execute:
                    if(Animator.Finished) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.ExplodeProjectileRain);
                    }
                    break;

                default:
                    break;
            }
        }

        public void StateExplodeProjectileRain(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    // Hide Boeoegg
                    Animator.Visible = false;
                    // While hidden, the boss neither takes nor deals damage, so only the boulders
                    // can hurt the player.
                    CanBeHurt = false;
                    CanDoDamage = false;

                    // Random boulder total between the configured bounds, drawn once per explode.
                    _numberOfProjectilesToThrow = ParisMath.GetRandom(BehaviorRandomizer, ProjectilesBouldersCountMin, ProjectilesBouldersCountMax);
                    _projectileCount = 0;
                    _stateTimer = 0f; // First projectile spawns right away
                    break;

                case FSM.StateStep.Execute:
                    _stateTimer -= deltaTime;
                    if(_stateTimer <= 0f) {
                        // Each boulder spawns at a random arena X from the nine positions, at Y
                        // -16, just above the top of the arena.
                        EnemyProjectile spearToSpawn = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(
                                    PROJECTILE_BOULDER_PATH,
                                    new Vector3(PROJECTILE_BOULDERS_SPAWN_POSITIONS[ParisMath.GetRandomInt(BehaviorRandomizer) % PROJECTILE_BOULDERS_SPAWN_POSITIONS.Length],
                                    -16f, 0f), true, true);

                        // Boulders fall straight down: acceleration, start speed and max speed are
                        // all set along +Y.
                        spearToSpawn.Throw(Vector3.UnitY * ExplodeBouldersAcceleration,
                                           Vector3.UnitY * ExplodeBouldersInitialSpeed,
                                           Vector3.UnitY * ExplodeBouldersMaxSpeed);
                        spearToSpawn.TimeLimit = 2f;

                        _projectileCount++;
                        _stateTimer = ProjectilesBouldersThrowDelay;

                        AudioManager.Singleton.PlaySound(ProjectileShootSound);

                        // The last boulder spawns on the same frame the state changes to recovery,
                        // so no extra delay follows it.
                        if(_projectileCount >= _numberOfProjectilesToThrow) {
                            _fsm.ChangeState((byte)BoeoeggBossStates.ExplodeRecovery);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Moves the boss to the arena edge farther from the target, makes it visible and
        /// damageable again, plays its return animation, then goes back to the pause. _target is
        /// the one refreshed in ExplodeStart.
        /// </summary>
        public void StateExplodeRecovery(FSM.StateStep stateStep, float deltaTime) {
            switch(stateStep) {
                case FSM.StateStep.Start:
                    // Example: target at X 100 gives 52 to X 48 and 172 to X 272. Since 52 is not
                    // greater than 172, the boss reappears at 272.
                    float distance1 = Math.Abs(_target.Position.X - EXPLODE_END_POSITION1);
                    float distance2 = Math.Abs(_target.Position.X - EXPLODE_END_POSITION2);

                    // Set Boeoegg to reappear to the furthest edge of the arena from the player
                    if(distance1 > distance2) {
                        Position = Position.WithX(EXPLODE_END_POSITION1);
                    }
                    else {
                        Position = Position.WithX(EXPLODE_END_POSITION2);
                    }

                    // Undoes the hiding done at the start of the rain.
                    Animator.Visible = true;
                    CanBeHurt = true;
                    CanDoDamage = true;

                    PlayAnimation("ExplodeBackIn");
                    AudioManager.Singleton.PlaySound(BallRevertSound);
                    break;

                case FSM.StateStep.Execute:
                    if(Animator.Finished) {
                        _fsm.ChangeState((byte)BoeoeggBossStates.PauseSelectAttack);
                    }
                    break;

                default:
                    break;
            }
        }
        #endregion
    }
}
