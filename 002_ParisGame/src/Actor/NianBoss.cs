/*
 * Runs a boss enemy as a finite state machine that loops through pounces between fixed floor
 * slots, a rain of projectiles, a water canon that pushes players into the arena walls, multi-pass
 * off-screen dashes and a close-range tail slap. Reset places it on a platform and enters the
 * intro state. When the intro ends, PauseSelectAttack waits and then calls SelectAttack, which
 * advances a sub-phase counter, picks a pounce slot through SetPounceFarDestination or
 * SetPounceAttackDestination, and changes state. The pounce states read PounceDestination and copy
 * it into CurrentPosition on landing, while _followPounceWithState chains a pounce into a
 * follow-up attack. Tick runs every frame alongside the states, timing how long the target stays
 * close and dropping queued rain projectiles one at a time.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Combat;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.Types;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.System;
using Paris.System;
using Paris.System.FSM;
using static Paris.System.FSM.FSM;
using Paris.Engine.System.Localisation;

namespace Paris.Game.Actor
{
    public class NianBoss : EnemyBoss, IBoss
    {
        /// <summary>
        /// State id used for the intro; it sits just below the NianBossState values, which start at
        /// 11, and IsHUDVisible and Reset both refer to it.
        /// </summary>
        private const byte BOSS_INTRO_STATE = 10;
        /// <summary>
        /// Distance between the sprite pivot and its feet: added for the ceiling, where Nian hangs,
        /// and subtracted for the other floors, e.g. Ground pivot = 193 - 29 = 164.
        /// </summary>
        private static readonly int PIVOT_GROUND_OFFSET = 29;
        /// <summary>
        /// Pivot Y for each floor, indexed by FloorHeight, so the row order must match that enum.
        /// </summary>
        public static readonly float[] FLOOR_POSITION_Y = new float[((int) FloorHeight.Count)]
        {
            31 + PIVOT_GROUND_OFFSET, // Ceiling
            129 - PIVOT_GROUND_OFFSET, // Platform
            145 - PIVOT_GROUND_OFFSET, // Elevations
            193 - PIVOT_GROUND_OFFSET // Ground
        };
        /// <summary>
        /// HP ratio at or below which SelectAttack leaves each phase: Healthy moves on at half HP,
        /// and the Desperate entry is clamped back to Desperate anyway.
        /// </summary>
        private readonly float[] PHASE_CHANGE_HP_RATIO_THRESHOLD = new float[((int) NianBossPhase.Count)]
        {
            0.5f,
            0
        };
		/// <summary>
		/// X slots per floor, indexed [floor][PositionXIndex]; rows differ in length (Ground has
		/// three), so every loop bounds itself by the row's own Length.
		/// </summary>
		public static readonly float[][] POUNCE_DESTINATIONS_X = new float[((int) FloorHeight.Count)][] {
            new float[2] {64, 416},
            new float[2] {160, 320},
            new float[2] {32, 448},
            new float[3] {96, 240, 384}
        };
        public static readonly float RAIN_POSITION_Y = 0;
        /// <summary>
        /// Two rain column patterns spread from 32 to 448 inside ARENA_WIDTH: pattern 0 has four
        /// columns, pattern 1 has eight.
        /// </summary>
        public static readonly float[][] RAIN_POSITION_X = new float[2][]
        {
            new float[4] { 32, 171, 309, 448 },
            new float[8] { 32, 91, 151, 210, 270, 329, 389, 448 }
        };
        public static readonly float ARENA_WIDTH = 480;
        private static readonly float ARENA_BUFFER_X = 60;
        /// <summary>
        /// Dash ends lie 60 units past each arena edge, i.e. X -60 on the left and 540 on the
        /// right.
        /// </summary>
        private static readonly float DASH_POSITION_X_LEFT = -ARENA_BUFFER_X;
        private static readonly float DASH_POSITION_X_RIGHT = ARENA_WIDTH + ARENA_BUFFER_X;
        /// <summary>
        /// Y of the two dash lanes, indexed by DashHeight.
        /// </summary>
        private static readonly float[] DASH_POSITION_Y = new float[((int) DashHeight.Count)] { 72, 152 };
        /// <summary>
        /// Player X limits treated as the left and right walls while the canon pushes; they match
        /// the Ceiling pounce slots.
        /// </summary>
        private static readonly float[] CANON_HIT_WALL_POSITION_Y = new float[2] { 64, 416 };
		private enum FloorHeight : int
		{
			Ceiling,
			Platforms,
			Elevations,
			Ground,
			Count
		}
		private enum DashHeight : int
		{
			Top,
			Ground,
			Count
		}
		/// <summary>
		/// A pounce slot: a floor plus an index into that floor's row of POUNCE_DESTINATIONS_X.
		/// </summary>
		private struct Destination
		{
			public FloorHeight Height;
			public int PositionXIndex;
			public bool IsValid
			{
				// Valid only with a real floor and a non-negative index; Invalid uses Count and -1
				// so it fails both tests.
				get { return (Height != FloorHeight.Count && PositionXIndex >= 0); }
			}
            public static readonly Destination Invalid = new Destination { Height = NianBoss.FloorHeight.Count, PositionXIndex = -1 };
		}
        private const string PROJECTILE_PATH = "Boss\\China\\NianProjectile";
        private Microsoft.Xna.Framework.Vector2 _pounceDestinationPosition = Microsoft.Xna.Framework.Vector2.Zero;
        /// <summary>
        /// Progress from 0 to 1 along a curve-driven move (ceiling pounce or dash preparation),
        /// advanced by deltaTime / _pounceDuration.
        /// </summary>
        private float _stateProgress = 0;
        /// <summary>
        /// Start point and total offset of the current curve move; each frame's position is the
        /// start plus the curve-scaled offset.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 _movementInitialPosition;
        private Microsoft.Xna.Framework.Vector2 _movementTargetPositionDelta;
        private float _pounceDuration;
        /// <summary>
        /// Counts rain steps in the Healthy phase; it is cleared only in Reset, so once it reaches
        /// AttackCountThresholdHealthy every later Healthy cycle ends in a dash.
        /// </summary>
        private int _attackCounter = 0;
        private int _numberOfDashesToMake = 0;
        private int _dashCount = 0;
        private bool _isDashPouncingUp;
        /// <summary>
        /// Slot the next or current pounce aims at; the selection functions also skip it, so Nian
        /// does not pick the slot it just used.
        /// </summary>
        private Destination PounceDestination = Destination.Invalid;
        /// <summary>
        /// Floor Nian stands on, written when a landing ends and set Invalid after a dash so the
        /// closing pounce uses the ballistic path.
        /// </summary>
        private Destination CurrentPosition = Destination.Invalid;
        /// <summary>
        /// State entered after a pounce lands; Count means none, which sends PounceLand back to
        /// PauseSelectAttack.
        /// </summary>
        private NianBossState _followPounceWithState = NianBossState.Count;
        /// <summary>
        /// Seconds the target has stayed within tail-slap range; after a tail slap it starts
        /// negative to add a repeat delay.
        /// </summary>
        private float _playerTooCloseTimer = 0;
        private bool _usePoucePause = false;
        private NianBossPhase _phase = NianBossPhase.Healthy;
        /// <summary>
        /// Step within the current phase's attack pattern: 1 to 4 while Healthy, 1 to 6 while
        /// Desperate.
        /// </summary>
        private int _subPhase = 0;
        /// <summary>
        /// Last non-null target, reused by UpdateTarget when GetTarget finds nobody.
        /// </summary>
        private Player _lastValidTarget = null;
        private float _pounceMinDistSqr;
        private int _rainProjectilePattern = 0;
        /// <summary>
        /// Projectiles left to throw, drop or spawn; StateRainThrowProjectilesUp, Tick and
        /// StateDashMove each count it down.
        /// </summary>
        private int _rainProjectileToSpawn = 0;
        private bool _hasPendingRainProjectilesToFall = false;
        private float _rainProjectileFallTimer = 0;
        private Paris.Engine.Graphics.ParticleSystem _particleSystem = new Paris.Engine.Graphics.ParticleSystem();
        private string _particleProjectPath = "";
        private int _particleEmitterIndex = 0;
        private float _particleEmitterTimer = 0;
        private float _tailSlapPlayerTooCloseDistanceSqr;
        private int _initialWeaponDamage;
        private float _currentDeltaTime;
        /// <summary>
        /// Player hit by the canon this frame; OnAttackOutcome sets it and StateCanonShoot checks
        /// and then clears it every frame.
        /// </summary>
        private Player _playerCaughtInWaterCanon;
        private DamageInfoEx _canonDamageInfo;
        private DashHeight _dashDestination = DashHeight.Count;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("1 - Pounce")]
		[Description("Can Nian chose to pounce from a Ground position to another Ground position?")]
		public bool CanPounceGroundToGround { get; set; } = false;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("1 - Pounce")]
		[Description("Curve for the X axis movement when pouncing to or off the ceiling")]
		[DisplayName("CeilingCurveX")]
		public ParisCurve PounceCurveX { get; set; } = new ParisCurve();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("1 - Pounce")]
		[Description("Curve for the Y axis movement when pouncing to the ceiling")]
		[DisplayName("CeilingUpCurveY")]
		public ParisCurve PounceCurveY { get; set; } = new ParisCurve();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("1 - Pounce")]
		[Description("Curve for the Y axis movement when pouncing off the ceiling")]
		[DisplayName("CeilingDownCurveY")]
		public ParisCurve PounceDownCurveY { get; set; } = new ParisCurve();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("1 - Pounce")]
		[Description("Speed when following the curve up to the ceiling")]
		[DisplayName("CeilingUpPounceSpeed")]
		public float PounceUpCurveSpeed { get; set; } = 250;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("1 - Pounce")]
		[Description("Speed when following the curve down from the ceiling")]
		[DisplayName("CeilingDownPounceSpeed")]
		public float PounceDownCurveSpeed { get; set; } = 300;
        /// <summary>
        /// Divisors for the ballistic pounce time in StatePounceJump: horizontal distance over X
        /// plus vertical distance over Y.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("1 - Pounce")]
		[Description("")]
		[DisplayName("DistanceToTimeRatio")]
		public Microsoft.Xna.Framework.Vector2 PounceDistanceToTimeRatio { get; set; } = new Microsoft.Xna.Framework.Vector2(350, 100);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("1 - Pounce")]
		[Description("Pushback applied to the player if hit by this attack.")]
		[DisplayName("PlayerPushback")]
		public float PouncePushback { get; set; } = 300;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("1 - Pounce")]
		[Description("")]
		[DisplayName("MinimumPounceDistance")]
		public float PounceMinDist { get; set; } = 48;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("2 - Rain")]
		[Description("Interval between Rain projectile spawn & thrown up off screen")]
		[DisplayName("ProjectileSpawnDelay")]
		public float RainProjectileSpawnDelay { get; set; } = 0.15f;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("2 - Rain")]
		[Description("Interval between Rain projectiles falling down from above")]
		[DisplayName("ProjectileFallDelay")]
		public float RainProjectileFallDelay { get; set; } = 0.5f;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("2 - Rain")]
		[Description("Projectile initial speed")]
		[DisplayName("ProjectileInitialSpeed")]
		public float RainProjectileInitialSpeed { get; set; } = 0;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("2 - Rain")]
		[Description("Projectile acceleration")]
		[DisplayName("ProjectileAcceleration")]
		public float RainProjectileAcceleration { get; set; } = 1000;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("2 - Rain")]
		[Description("Projectile max speed")]
		[DisplayName("ProjectileMaxSpeed")]
		public float RainProjectileMaxSpeed { get; set; } = 350;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("3 - Canon")]
		[Description("Path for the particle system project for the water canon fx")]
		[DisplayName("ParticleSystemProjectPath")]
		[ParticlePath]
		public string CanonParticleSystemProjectPath
		{
			get { return _particleProjectPath; }
			set
			{
				_particleProjectPath = value;
				// A null or empty path keeps whatever project is already loaded.
				if (!string.IsNullOrEmpty(_particleProjectPath))
				{
					// The old project is released before the swap, then the new one is initialised
					// and reset so its emitters start from scratch.
					_particleSystem.Uninit();
					_particleSystem.Project = ContextManager.Singleton.LoadContent<ParticleSystemProject>(_particleProjectPath);
					_particleSystem.Init();
					_particleSystem.Reset();
				}
			}
		}
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("3 - Canon")]
		[Description("")]
		[DisplayName("ShootDuration")]
		public float CanonShootDuration { get; set; } = 6;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("3 - Canon")]
		[Description("The force applied to the player, increasing the player's speed, when caught in the water.")]
		[DisplayName("Force")]
		public float CanonForce { get; set; } = 200;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("3 - Canon")]
		[Description("When player is caught in the water and is pushed, if player hits a wall and goes faster than this speed, the player will be hurt.")]
		[DisplayName("DamageSpeedThreshold")]
		public float CanonDamageSpeedThreshold { get; set; } = 300;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("3 - Canon")]
		[Description("")]
		[DisplayName("HitWallDamage")]
		public int CanonHitWallDamage { get; set; } = 100;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("3 - Canon")]
		[Description("")]
		[DisplayName("HitWallDamageType")]
		public WeaponType CanonHitWallDamageType { get; set; } = WeaponType.Impact;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("4 - Dash")]
		[Description("Speed when pouncing off screen before the actual dash")]
		[DisplayName("PounceOffScreenSpeed")]
		public float DashPrepareCurveSpeed { get; set; } = 350;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("4 - Dash")]
		[Description("Top speed of the Dash")]
		[DisplayName("DashSpeed")]
		public float DashSpeed { get; set; } = 400;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("4 - Dash")]
		[Description("Amount of time Nian is not visible at all after Dashing off screen")]
		[DisplayName("WaitOffScreen")]
		public float DashWaitOffScreen { get; set; } = 1.5f;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("4 - Dash")]
		[Description("Pushback applied to the player if hit by this attack.")]
		[DisplayName("PlayerPushback")]
		public float DashPushback { get; set; } = 350;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("5 - Tail Slap")]
		[Description("Maximum distance between Nian & player for the player to be deemed too close.")]
		[DisplayName("Distance")]
		public float TailSlapPlayerTooCloseDistance { get; set; } = 80;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("5 - Tail Slap")]
		[Description("Amount of time it takes for Nian to do a Tail Slap when the player is deemed too close.")]
		[DisplayName("Time")]
		public float TailSlapPlayerTooCloseTime { get; set; } = 0.75f;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("5 - Tail Slap")]
		[Description("Amount of time it takes for Nian to check for the player being too close after a Tail Slap attack. See TailSlapPlayerTooCloseTime.")]
		[DisplayName("RepeatDelay")]
		public float TailSlapRepeatDelay { get; set; } = 0.5f;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Pause")]
		[Description("Amount of time Nian waits between attacks")]
		[DisplayName("PauseDuration")]
		public float PauseSelectAttackDuration { get; set; } = 1;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Pause")]
		[Description("Should the pause be interrupted if hurt? (will select new attack right away)")]
		public bool InterruptPauseOnHurt { get; set; } = true;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Phase - Healthy")]
		[Description("Number of attack to do before doing a Hydro Dash")]
		[DisplayName("AttackCountThreshold")]
		public int AttackCountThresholdHealthy { get; set; } = 3;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Phase - Healthy")]
		[Description("Amount of time between two pounces in a row, in Healthy phase")]
		[DisplayName("PauseBetweenPouces")]
		public float PauseBetweenPoucesHealthy { get; set; } = 1;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Phase - Desperate")]
		[Description("Amount of time between two pounces in a row, in Desperate phase")]
		[DisplayName("PauseBetweenPouces")]
		public float PauseBetweenPoucesDesperate { get; set; } = 0.5f;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID ProjectileShootSound { get; set; } = new SoundID();
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID DashStartSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID JumpSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID WaterCanonSoundLoop { get; set; } = new SoundID("FoeNianElectricFire");
		public BossIntroTypes BossIntroType
		{
			get { return BossIntroTypes.Warning; }
		}
		public LocID BossName { get; } = new LocID("bossChina");
		/// <summary>
		/// The HUD is hidden only while the intro state runs, unless the intro is showing its
		/// warning.
		/// </summary>
		public bool IsHUDVisible
		{
			get { return ( _introPlayWarning || !_fsm.IsInState(BOSS_INTRO_STATE) ); }
		}
		public bool IsEndOfStageBoss
		{
			get { return true; }
		}
		public enum NianBossPhase : int
		{
			Healthy,
			Desperate,
			Count
		}
		/// <summary>
		/// Values start at 11, above BOSS_INTRO_STATE, and are cast to byte for the FSM; AddStates
		/// registers the handlers in this same order.
		/// </summary>
		public enum NianBossState : int
		{
			PauseSelectAttack = 11,
			PounceAntic,
			PounceJump,
			PounceLand,
			RainAntic,
			RainThrowProjectilesUp,
			CanonAntic,
			CanonShoot,
			DashPounceOffScreen,
			DashWait,
			DashMove,
			TailSlap,

			Count
		}
		public NianBoss() : base()
		{
		}
        /// <summary>
        /// Caches squared distances so later checks can compare against DistanceSquared; changes to
        /// PounceMinDist or TailSlapPlayerTooCloseDistance after Init are not picked up.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // Eight pooled projectiles cover the largest rain pattern, which has eight columns.
            GameObjectPoolManager.Singleton.AddPool(PROJECTILE_PATH, 8);
            _pounceMinDistSqr = PounceMinDist*PounceMinDist;
            _tailSlapPlayerTooCloseDistanceSqr = TailSlapPlayerTooCloseDistance * TailSlapPlayerTooCloseDistance;

            // Saved because StateCanonShoot sets WeaponDamage to zero and its End step restores
            // this value.
            _initialWeaponDamage = WeaponDamage;

            // Damage dealt when the canon slams a player into a wall; it cannot be blocked and is
            // built once from the properties read at Init.
            _canonDamageInfo = new DamageInfoEx(this, CanonHitWallDamage, CanonHitWallDamageType);
            _canonDamageInfo.CanBeBlocked = false;
            _canonDamageInfo.AttackID = int.MinValue; // Special ID for Nian Boss's boss
            _particleSystem.Init();
        }
        public override void Uninit()
        {
            base.Uninit();
            _particleSystem.Uninit();
            _particleSystem.Project = null;
        }
		protected override void AddStates()
		{
			base.AddStates();

			// Same order as NianBossState, starting at PauseSelectAttack.
			_fsm.AddState(new State(StatePauseSelectAttack));
			_fsm.AddState(new State(StatePounceAntic));
			_fsm.AddState(new State(StatePounceJump));
			_fsm.AddState(new State(StatePounceLand));
			_fsm.AddState(new State(StateRainAntic));
			_fsm.AddState(new State(StateRainThrowProjectilesUp));
			_fsm.AddState(new State(StateCanonAntic));
			_fsm.AddState(new State(StateCanonShoot));
			_fsm.AddState(new State(StateDashPounceOffScreen));
			_fsm.AddState(new State(StateDashWait));
			_fsm.AddState(new State(StateDashMove));
			_fsm.AddState(new State(StateTailSlap));
		}
		public override void Reset()
		{
			base.Reset();

			// Pushback, tile and boundary collisions are turned off so Nian can follow its curves
			// and dash off screen without being stopped or shoved.
			_pushback.CanBePushedBack = false;
			_pushback.CanPushbackBeMirrored = false;

			PlayAnimation(GetIdleAnimName(), false);
			if (BodyComponent != null)
			{
				BodyComponent.Displacement.ResetSpeed();
				BodyComponent.CollideWithTiles = PlayfieldFlag.None;
				// Clears the Player bit from the collision mask.
				BodyComponent.CollisionMask &= ~CollisionFlag.Player;
				BodyComponent.CollideWithBoundaryX = false;
				BodyComponent.CollideWithBoundaryY = false;
			}

			// Starts on the Platforms floor; only Y is snapped to that floor, and X keeps its
			// placed value.
			CurrentPosition.Height = FloorHeight.Platforms;
			CurrentPosition.PositionXIndex = 0;
			Position = Position.WithY(FLOOR_POSITION_Y[(int)CurrentPosition.Height]);

			// Clears all attack-cycle, rain and canon bookkeeping so a reset fight restarts at
			// Healthy sub-phase 0.
			_phase = NianBossPhase.Healthy;
			_subPhase = 0;

			_stateProgress = 0;
			_attackCounter = 0;
			_numberOfDashesToMake = 0;
			_lastValidTarget = null;
			_usePoucePause = false;
			_followPounceWithState = NianBossState.Count;
			_playerTooCloseTimer = 0;

			_playerCaughtInWaterCanon = null;

			_hasPendingRainProjectilesToFall = false;
			_rainProjectileFallTimer = 0;
			_rainProjectileToSpawn = 0;
			_particleSystem.InitialPosition = Position.ToVector2();
			_particleSystem.Reset();

			// In the editor the intro is skipped and the FSM keeps whatever state base.Reset left.
			if (GameContextManager.Singleton.EditorMode == false)
			{
				_fsm.SetState(BOSS_INTRO_STATE);
			}
        }

		/// <summary>
		/// Runs after base.Tick each frame; it refreshes the target, then updates the tail-slap
		/// timer and the queued rain drops, which run independently of the current state.
		/// </summary>
		public override void Tick(float deltaTime)
		{
            _currentDeltaTime = deltaTime;
			base.Tick(deltaTime);

			UpdateTarget();

			// The timer grows while the target is within range and snaps to 0 otherwise, which
			// also wipes any negative repeat delay; e.g. after a slap at -0.5, a player who stays
			// close needs 0.5 + 0.75 = 1.25 s before the next slap.
			if (_target != null && Microsoft.Xna.Framework.Vector3.DistanceSquared(_target.Position, Position) < _tailSlapPlayerTooCloseDistanceSqr)
			{
				_playerTooCloseTimer += deltaTime;
			}
			else
			{
				_playerTooCloseTimer = 0;
			}

			if (_hasPendingRainProjectilesToFall)
			{
                _rainProjectileFallTimer -= deltaTime;
                if (_rainProjectileFallTimer <= 0)
                {
					// Drops use index _rainProjectileToSpawn - 1, so columns fall right to left:
					// pattern 0 drops at X 448, 309, 171, then 32, from RAIN_POSITION_Y.
					Microsoft.Xna.Framework.Vector3 position = new Microsoft.Xna.Framework.Vector3(RAIN_POSITION_X[_rainProjectilePattern][_rainProjectileToSpawn - 1], RAIN_POSITION_Y, 0);
                    NianProjectile projectile = (NianProjectile) GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, position, true, true);
                    projectile.Throw(Microsoft.Xna.Framework.Vector3.UnitY * RainProjectileAcceleration, Microsoft.Xna.Framework.Vector3.UnitY * RainProjectileInitialSpeed, Microsoft.Xna.Framework.Vector3.UnitY * RainProjectileMaxSpeed);
					projectile.CurrentPurpose = NianProjectile.Purpose.Fall;

                    // One drop per RainProjectileFallDelay; with 0.5 s, pattern 0 finishes in 2 s
                    // after its first drop.
                    _rainProjectileFallTimer = RainProjectileFallDelay;
                    _rainProjectileToSpawn -= 1;

					if (_rainProjectileToSpawn <= 0)
					{
						_hasPendingRainProjectilesToFall = false;
					}
                }
			}
		}

		/// <summary>
		/// Dashes carry Nian to X -60 or 540, outside the arena, so the base removal on leaving the
		/// scene is suppressed.
		/// </summary>
		public override void OnMovedOutsideScene()
		{
			// This boss does not need to be destroyed when moved outside
		}

		/// <summary>
		/// The first attack is chosen only after a normal pause.
		/// </summary>
		protected override void OnIntroEnd()
		{
			base.OnIntroEnd();
			_fsm.ChangeState((byte)NianBossState.PauseSelectAttack);
		}

		/// <summary>
		/// Each call performs one step of the current phase's pattern. The phase can change only
		/// when a full cycle has ended (sub-phase at 4 while Healthy, or 6 while Desperate), so an
		/// HP drop mid-cycle waits. Example: Healthy at 45% HP after step 4 becomes Desperate with
		/// sub-phase 0, and this same call runs Desperate step 1.
		/// </summary>
		private void SelectAttack()
		{
			if (!CanDoBehavior())
			{
				return;
			}

			// && binds tighter than ||, so each phase is paired with its own cycle length.
			if (_phase == NianBossPhase.Healthy && _subPhase >= 4 ||
				_phase == NianBossPhase.Desperate && _subPhase >= 6)
			{
				if (HPRatio <= PHASE_CHANGE_HP_RATIO_THRESHOLD[(int)_phase])
				{
					_phase += 1;
					if (_phase > NianBossPhase.Desperate)
					{
						_phase = NianBossPhase.Desperate;
					}
					_subPhase = 0;
				}
			}

			// Healthy cycle: 1 far pounce anywhere, 2 pounce next to the target, 3 rain, 4 dash or
			// nothing. If step 4 finds too few rain steps, it sets sub-phase 0 and stays in
			// PauseSelectAttack with an expired timer, so the next frame calls this again and
			// starts step 1.
			_subPhase += 1;
			switch (_phase)
			{
				case NianBossPhase.Healthy:
					{
						if (_subPhase > 4)
						{
							_subPhase = 1;
						}
						if (_subPhase == 1)
						{
							SetPounceFarDestination(FloorHeight.Count); //everywhere
							_fsm.ChangeState((byte)NianBossState.PounceAntic);
						}
						else if (_subPhase == 2)
						{
							SetPounceAttackDestination();
							_fsm.ChangeState((byte)NianBossState.PounceAntic);
						}
						else if (_subPhase == 3)
						{
							// A coin flip chooses rain from the ceiling with the four-column
							// pattern, or rain in place with eight columns; pending drops are
							// cancelled first.
							if (ParisMath.GetRandom(BehaviorRandomizer) < 0.5f)
							{
								SetPounceFarDestination(FloorHeight.Ceiling);
								_followPounceWithState = NianBossState.RainAntic;
								_rainProjectilePattern = 0;
								_hasPendingRainProjectilesToFall = false;
								_fsm.ChangeState((byte)NianBossState.PounceAntic);
							}
							else
							{
								_rainProjectilePattern = 1;
								_hasPendingRainProjectilesToFall = false;
								_fsm.ChangeState((byte)NianBossState.RainAntic);
							}
							_attackCounter += 1;
						}
						else if (_subPhase == 4)
						{
							if (_attackCounter >= AttackCountThresholdHealthy)
							{
								_numberOfDashesToMake = 1;
								_fsm.ChangeState((byte)NianBossState.DashPounceOffScreen);
							}
							else
							{
								_subPhase = 0;
							}
						}
					}
					break;
				// Desperate cycle: near pounce, near pounce, rain, near pounce, near pounce, then
				// a three-pass dash or a canon. Steps 1 and 4 set _usePoucePause, so the pause
				// after that pounce uses the shorter between-pounce time.
				case NianBossPhase.Desperate:
					{
						if (_subPhase > 6)
						{
							_subPhase = 1;
						}
						if (_subPhase == 1)
						{
							_usePoucePause = true;
							SetPounceAttackDestination();
							_fsm.ChangeState((byte)NianBossState.PounceAntic);
						}
						else if (_subPhase == 2)
						{
							SetPounceAttackDestination();
							_fsm.ChangeState((byte)NianBossState.PounceAntic);
						}
						else if (_subPhase == 3)
						{
							if (ParisMath.GetRandom(BehaviorRandomizer) < 0.5f)
							{
								SetPounceFarDestination(FloorHeight.Ceiling);
								_followPounceWithState = NianBossState.RainAntic;
								_rainProjectilePattern = 0;
								_hasPendingRainProjectilesToFall = false;
								_fsm.ChangeState((byte)NianBossState.PounceAntic);
							}
							else
							{
								_rainProjectilePattern = 1;
                                _hasPendingRainProjectilesToFall = false;
                                _fsm.ChangeState((byte)NianBossState.RainAntic);
							}
						}
						else if (_subPhase == 4)
						{
							_usePoucePause = true;
							SetPounceAttackDestination();
							_fsm.ChangeState((byte)NianBossState.PounceAntic);
						}
						else if (_subPhase == 5)
						{
							SetPounceAttackDestination();
							_fsm.ChangeState((byte)NianBossState.PounceAntic);
						}
						else if (_subPhase == 6)
						{
							if (ParisMath.GetRandom(BehaviorRandomizer) < 0.5f)
							{
								_numberOfDashesToMake = 3;
								_fsm.ChangeState((byte)NianBossState.DashPounceOffScreen);
							}
							else
							{
								// If no visible platform slot is far enough from the target, the
								// canon fires from where Nian stands.
								if (SetPounceFarDestination(FloorHeight.Platforms))
								{
									_followPounceWithState = NianBossState.CanonAntic;
									_fsm.ChangeState((byte)NianBossState.PounceAntic);
								}
								else
								{
									_fsm.ChangeState((byte)NianBossState.CanonAntic);
								}
							}
						}
					}
					break;
			}
		}

		/// <summary>
		/// Scans every allowed slot and keeps the one with the greatest squared distance from the
		/// target. A slot must be inside the camera view, at least PounceMinDist from the target,
		/// and different from the current PounceDestination. Any accepted slot has a distance of at
		/// least zero, so a maxDistance still at float.MinValue means none qualified;
		/// PounceDestination is then left unchanged and false is returned.
		/// </summary>
		private bool SetPounceFarDestination(FloorHeight restriction = FloorHeight.Count)
		{
			// Selects the pounce destination that is the furthest away from the target that's also visible
			UpdateTarget();

			float maxDistance = float.MinValue;
			FloorHeight foundFloor = FloorHeight.Count;
			int foundPositionIndex = -1;

			for (int floor = 0; floor < ((int) FloorHeight.Count); floor += 1) // Cast all floors
			{
                // Cut floors out if we have a restriction AND they don't belong to the restriction level
				if (restriction != FloorHeight.Count && floor != (int)restriction)
					continue;

				// Unless allowed, Nian on Ground may not pick another Ground slot.
				if (CanPounceGroundToGround == false && CurrentPosition.Height == FloorHeight.Ground && floor == ((int) FloorHeight.Ground))
					continue;

				for (int floorPositionIndex = 0; floorPositionIndex < POUNCE_DESTINATIONS_X[floor].Length; floorPositionIndex += 1)
				{
					// After a landing this slot equals CurrentPosition, so this keeps Nian from
					// choosing the spot it stands on.
					if (PounceDestination.IsValid && PounceDestination.Height == (FloorHeight)floor && PounceDestination.PositionXIndex == floorPositionIndex)
						continue;

					float floorXIndex = POUNCE_DESTINATIONS_X[floor][floorPositionIndex];
                    Microsoft.Xna.Framework.Vector3 floorPosition = new Microsoft.Xna.Framework.Vector3(floorXIndex, FLOOR_POSITION_Y[floor], 0);
					// The slot counts as visible only if Nian's collision box, moved to that slot,
					// is in view.
					Microsoft.Xna.Framework.Rectangle floorRect = BodyComponent.CollisionRect.OffsetExt(floorPosition);

					if (Scene.CurrentCamera.InView(floorRect) == false)
						continue;

					float distanceToTarget = Microsoft.Xna.Framework.Vector3.DistanceSquared(_target.Position, floorPosition);
					if (distanceToTarget > maxDistance && distanceToTarget >= _pounceMinDistSqr) // Must be at least the minimum pounce distance away
					{ 
						foundFloor = (FloorHeight)floor;
						foundPositionIndex = floorPositionIndex;
						maxDistance = distanceToTarget;
					}
				}
			}

			if (maxDistance > float.MinValue)
			{
				PounceDestination.Height = foundFloor;
				PounceDestination.PositionXIndex = foundPositionIndex;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Picks the slot nearest the target, skipping the Ceiling, and requires the slot to be at
		/// least PounceMinDist from Nian itself rather than from the target. Unlike
		/// SetPounceFarDestination, it does not check the camera view. Callers ignore the return
		/// value.
		/// </summary>
		private bool SetPounceAttackDestination()
		{
			UpdateTarget();

			float minDistance = float.MaxValue;
			FloorHeight foundFloor = FloorHeight.Count;
			int foundPositionIndex = -1;

			for (int floor = 0; floor < (int)FloorHeight.Count; floor += 1)
			{
                if (floor == 0)
                    continue; // Ceiling doesn't count

                if (CanPounceGroundToGround == false && CurrentPosition.Height == FloorHeight.Ground && floor == ((int) FloorHeight.Ground))
					continue;

				for (int floorPositionIndex = 0; floorPositionIndex < POUNCE_DESTINATIONS_X[floor].Length; floorPositionIndex += 1)
				{
					if (PounceDestination.IsValid && PounceDestination.Height == (FloorHeight)floor &&
						PounceDestination.PositionXIndex == floorPositionIndex)
						continue;

					float floorXIndex = POUNCE_DESTINATIONS_X[floor][floorPositionIndex];
                    Microsoft.Xna.Framework.Vector3 floorPosition = new Microsoft.Xna.Framework.Vector3(floorXIndex, FLOOR_POSITION_Y[floor], 0);
					float distanceBetweenTargetAndFloor = Microsoft.Xna.Framework.Vector3.DistanceSquared(_target.Position, floorPosition);
					float distanceBetweenNianAndFloor = Microsoft.Xna.Framework.Vector3.DistanceSquared(Position, floorPosition);
					if (distanceBetweenTargetAndFloor < minDistance && distanceBetweenNianAndFloor >= _pounceMinDistSqr)
					{
						foundFloor = (FloorHeight)floor;
						foundPositionIndex = floorPositionIndex;
						minDistance = distanceBetweenTargetAndFloor;
					}
				}
			}

			if (minDistance > float.MinValue)
			{
				PounceDestination.Height = foundFloor;
				PounceDestination.PositionXIndex = foundPositionIndex;
				return true;
			}
			else
			{
				return false;
			}
		}

        private void SelectDashDestination()
        {
            UpdateTarget();

            // Chooses the Top or Ground lane from the parity of a random integer.
            _dashDestination = (DashHeight)(ParisMath.GetRandomInt(BehaviorRandomizer) % 2);
        }

		/// <summary>
		/// While the canon fires, hits from attack boxes above index 1 give the player a passive
		/// sideways speed of CanonForce in Nian's facing direction. The player is then stored for
		/// the wall check in StateCanonShoot. A player already touching the playfield on X is not
		/// pushed or stored.
		/// </summary>
		public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
		{
			base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);
			if (_fsm.IsInState((byte)NianBossState.CanonShoot))
			{
				if (attackBoxIndex > 1)
				{
					Player player = victim as Player;
					if (player != null && player.CanBeTargetted == true && player.BodyComponent.HasCollidedWithPlayfieldOnX == false)
					{
						player.BodyComponent.PlayfieldPassiveSpeed = Microsoft.Xna.Framework.Vector3.UnitX * (IsFacingRight ? 1 : -1) * CanonForce;
						_playerCaughtInWaterCanon = player;
					}
				}
			}
		}
		/// <summary>
		/// Falls back to the last found target, so destination picking still has a position when
		/// GetTarget returns null; _target stays null only if no target has been seen since Reset.
		/// </summary>
		private void UpdateTarget()
		{
			_target = GetTarget();
			if (_target != null)
			{
				_lastValidTarget = _target;
			}
			else
			{
				_target = _lastValidTarget;
			}
		}
// BEHAVIOR

		// Default State, Nian is pausing before it's next attack
		public void StatePauseSelectAttack(FSM.StateStep stateStep, float deltaTime)
		{
			// Physical motion is zeroed on entry, and Nian keeps turning toward the target while
			// it waits.
			switch (stateStep)
			{
				case StateStep.Start:
					{
						BodyComponent.Displacement.Acceleration = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.Speed = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Microsoft.Xna.Framework.Vector3.Zero;
						if (Animator.CurrentAnimationName != GetIdleAnimName())
						{
							PlayAnimation(GetIdleAnimName(), false);
						}
						UpdateTarget();
						FaceTarget();
						// The flag applies to a single pause and is cleared here, so the next
						// pause is normal length.
						if (_usePoucePause)
						{
							_stateTimer = _phase == NianBossPhase.Healthy ? PauseBetweenPoucesHealthy : PauseBetweenPoucesDesperate;
							_usePoucePause = false;
						}
						else
						{
							_stateTimer = PauseSelectAttackDuration;
						}
					}
					break;
				case StateStep.Execute:
					UpdateTarget();
					FaceTarget();
					_stateTimer -= deltaTime;
					// Taking a hit ends the wait at once when InterruptPauseOnHurt is set.
					if (_isHurt && InterruptPauseOnHurt)
					{
						_stateTimer = 0;
					}
					// A close player triggers the tail slap before any new attack is chosen, but
					// not while Nian hangs upside down from the ceiling.
					if (_playerTooCloseTimer > TailSlapPlayerTooCloseTime && !VerticalFlipped)
					{
						_fsm.ChangeState((byte)NianBossState.TailSlap);
					}
					else if (_stateTimer <= 0)
					{
						SelectAttack();
					}
					break;
			}
		}

		// Pounce Behavior Section
		public void StatePounceAntic(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case StateStep.Start:
					{
						BodyComponent.Displacement.Acceleration = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.Speed = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Microsoft.Xna.Framework.Vector3.Zero;

						// Turns PounceDestination into pixel coordinates and turns Nian to face
						// the destination; the next Execute goes straight to PounceJump.
						_pounceDestinationPosition = new Microsoft.Xna.Framework.Vector2(POUNCE_DESTINATIONS_X[(int)PounceDestination.Height][PounceDestination.PositionXIndex], FLOOR_POSITION_Y[(int)PounceDestination.Height]);
						HorizontalFlipped = Position.X > _pounceDestinationPosition.X;
					}
					break;
				case StateStep.Execute:
					{
						_fsm.ChangeState((byte)NianBossState.PounceJump);
					}
					break;
			}
		}
		public void StatePounceJump(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case StateStep.Start:
					{
						BodyComponent.Displacement.Acceleration = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.Speed = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Microsoft.Xna.Framework.Vector3.Zero;

						if (VerticalFlipped)
						{
							PlayAnimation("Flip", false);
						}
						else
						{
							PlayAnimation("PounceUp", false);
						}
						AudioManager.Singleton.PlaySound(JumpSound, -1);

						_bodyDamageInfo.PushbackImpulse = PouncePushback;
                    }
					{
						// Moves to or from the ceiling follow the designer curves over a fixed
						// duration; all other moves are ballistic jumps driven by the body's
						// displacement.
						if (PounceDestination.Height == FloorHeight.Ceiling || CurrentPosition.Height == FloorHeight.Ceiling)
						{
							_movementInitialPosition = Position2D;
							_movementTargetPositionDelta = _pounceDestinationPosition - Position2D;
							float speed = PounceDestination.Height == FloorHeight.Ceiling ? PounceUpCurveSpeed : PounceDownCurveSpeed;
							speed *= 2;
							// The speed is doubled before dividing: e.g. a 200-unit climb at
							// PounceUpCurveSpeed 250 lasts 200 / 500 = 0.4 s.
							_pounceDuration = _movementTargetPositionDelta.Length() / speed;
							_stateProgress = 0;
						}
						else
						{
							Microsoft.Xna.Framework.Vector2 vec = (_pounceDestinationPosition - Position2D);
							float x1 = vec.X;
							float y1 = vec.Y;
							// Flight time splits the offset by angle: horizontal part over
							// PounceDistanceToTimeRatio.X, vertical part over .Y. E.g. a level
							// 160-unit hop gives an angle of 0 and a time of 160 / 350 ≈ 0.46 s. A
							// zero offset gives NaN, the totalTime check fails, and no speed is
							// set.
							float angle = (float) Math.Atan(y1 / x1);
							float totalTime = (float) (Math.Abs(x1 * Math.Cos(angle)) / PounceDistanceToTimeRatio.X + Math.Abs(y1 * Math.Sin(angle)) / PounceDistanceToTimeRatio.Y);

							if (totalTime > 0)
							{
								float forwardSpeed = x1 / totalTime;
								// Solves y = v*t + g*t²/2 for the start vertical speed v, so the
								// arc ends at the target height after totalTime; on a level hop v
								// = -g*t/2.
								float upSpeed = (y1 - (FallAcceleration * 0.5f) * totalTime * totalTime) / totalTime;
								BodyComponent.Displacement.Acceleration = new Microsoft.Xna.Framework.Vector3(0, FallAcceleration, 0);
								BodyComponent.Displacement.Speed = new Microsoft.Xna.Framework.Vector3(forwardSpeed * (IsFacingRight ? 1 : -1), upSpeed, 0);
								// Horizontal speed is capped at the launch value; the vertical cap
								// of 9999 leaves gravity effectively unlimited.
								BodyComponent.Displacement.MaxSpeed = new Microsoft.Xna.Framework.Vector3(forwardSpeed, 9999, 0);
							}
						}
					}
					break;
				case StateStep.Execute:
					{
						if (PounceDestination.Height == FloorHeight.Ceiling || CurrentPosition.Height == FloorHeight.Ceiling)
						{
							_stateProgress += deltaTime / _pounceDuration;
							// Each axis scales the curve value at the clamped progress by the
							// absolute offset, then restores the sign, so a curve running from 0
							// to 1 moves exactly onto the destination.
							float x = Math.Abs(_movementTargetPositionDelta.X) * PounceCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1)) * Math.Sign(_movementTargetPositionDelta.X);
							float y = PounceDestination.Height == FloorHeight.Ceiling
								? (Math.Abs(_movementTargetPositionDelta.Y) * PounceCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1)) * Math.Sign(_movementTargetPositionDelta.Y))
								: (Math.Abs(_movementTargetPositionDelta.Y) * PounceDownCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1)) * Math.Sign(_movementTargetPositionDelta.Y));
							Position2D = _movementInitialPosition + new Microsoft.Xna.Framework.Vector2(x, y);

							// Halfway up to the ceiling the flip animation starts; when it
							// finishes, VerticalFlipped toggles so Nian hangs or stands the right
							// way up.
							if (PounceDestination.Height == FloorHeight.Ceiling && _stateProgress >= 0.5f && Animator.CurrentAnimationName != "Flip" && VerticalFlipped != true)
							{
								PlayAnimation("Flip", false);
							}
							if (Animator.Finished || _stateProgress >= 1)
							{
								if (Animator.CurrentAnimationName == "Flip")
								{
									VerticalFlipped = !VerticalFlipped;
									PlayAnimation("PounceDown", false);
								}
							}
							if (_stateProgress >= 1)
							{
								_fsm.ChangeState((byte)NianBossState.PounceLand);
							}
						}
						else
						{
							// On ballistic jumps the animation follows the vertical speed: rising
							// plays PounceUp, falling plays PounceDown.
							if (BodyComponent.Displacement.Speed.Y < 0)
							{
								if (Animator.CurrentAnimationName != "PounceUp")
								{
									PlayAnimation("PounceUp", false);
								}
							}
							else
							{
								if (Animator.CurrentAnimationName != "PounceDown")
								{
									PlayAnimation("PounceDown", false);
								}
							}
						}
					}
					break;
				case StateStep.PostExecute:
					{
						// Ballistic jumps land when Nian reaches or passes the destination X, and
						// the body is snapped onto the exact slot. Jumps to the ceiling land only
						// through the curve progress in Execute.
						if (PounceDestination.Height != FloorHeight.Ceiling &&
							((IsFacingRight && BodyComponent.Position.X >= _pounceDestinationPosition.X) ||
							(!IsFacingRight && BodyComponent.Position.X <= _pounceDestinationPosition.X)))
						{
							BodyComponent.Position = _pounceDestinationPosition.ToVector3();
							_fsm.ChangeState((byte)NianBossState.PounceLand);
						}
					}
					break;
				case StateStep.End:
					// Restores the pushback that the jump raised to PouncePushback.
					_bodyDamageInfo.PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;
					break;
			}
		}
		public void StatePounceLand(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case StateStep.Start:
					{
						PlayAnimation("PounceLand", false);
						BodyComponent.Displacement.Acceleration = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.Speed = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Microsoft.Xna.Framework.Vector3.Zero;
					}
					break;
				case StateStep.Execute:
					{
						if (Animator.Finished)
						{
							// Count means no follow-up, so Nian returns to the pause; otherwise
							// the chained attack starts.
							if (_followPounceWithState == NianBossState.Count)
							{
								_fsm.ChangeState((byte)NianBossState.PauseSelectAttack);
							}
							else
							{
								_fsm.ChangeState((byte)_followPounceWithState);
							}
						}
					}
					break;
				case StateStep.End:
					{
						// CurrentPosition changes only when the landing ends, so during the jump
						// it still holds the floor of take-off, which StatePounceJump uses to
						// detect leaving the ceiling.
						CurrentPosition.Height = PounceDestination.Height;
						CurrentPosition.PositionXIndex = PounceDestination.PositionXIndex;
						_followPounceWithState = NianBossState.Count;
					}
					break;
			}
		}

		// Water Rain Section
		public void StateRainAntic(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case StateStep.Start:
					{
						BodyComponent.Displacement.Acceleration = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.Speed = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Microsoft.Xna.Framework.Vector3.Zero;

						PlayAnimation("Rain", false);
                    }
					break;
				case StateStep.Execute:
					{
						// The rain throws start only after the wind-up animation has finished.
						if (Animator.Finished)
						{
							_fsm.ChangeState((byte)NianBossState.RainThrowProjectilesUp);
						}
                    }
					break;
			}
		}

		public void StateRainThrowProjectilesUp(FSM.StateStep stateStep, float deltaTime)
		{
            // Throw an amount of projectile up off screen, then after a while they fall from above to come inflict damage
			switch (stateStep)
			{
				case StateStep.Start:
					{
						// A timer of 0 makes the first throw happen on the first Execute frame.
						_stateTimer = 0;
						_rainProjectileToSpawn = RAIN_POSITION_X[_rainProjectilePattern].Length;
					}
					break;
				case StateStep.Execute:
					{
						_stateTimer -= deltaTime;
						if (_stateTimer <= 0)
						{
                            Microsoft.Xna.Framework.Vector2 position = Position2D;
							// Throws come from the animation's SpawnPosition anchor; if the frame
							// has no such anchor, no projectile is spawned but the count still
							// drops.
							if (Animator.TryGetAnchorPointByName("SpawnPosition", ref position))
							{
								NianProjectile projectile = (NianProjectile) GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, position.ToVector3(), true, true);
								projectile.Throw(Microsoft.Xna.Framework.Vector3.Zero, Microsoft.Xna.Framework.Vector3.Zero, Microsoft.Xna.Framework.Vector3.Down * RainProjectileMaxSpeed);
								projectile.CurrentPurpose = NianProjectile.Purpose.ThrowUpwards;

								AudioManager.Singleton.PlaySound(ProjectileShootSound, -1);
							}

							_rainProjectileToSpawn -= 1;
							if (_rainProjectileToSpawn > 0)
							{
								// Adding the delay, instead of setting it, keeps the spacing
								// steady: pattern 1 throws eight times, 0.15 s apart, over about
								// 1.05 s.
								_stateTimer += RainProjectileSpawnDelay;
							}
							else
							{
								_fsm.ChangeState((byte)NianBossState.PauseSelectAttack);
							}
                        }
                    }
					break;
				case StateStep.End:
					{
						// Arms the drop queue in Tick with a full count, so the first drop comes
						// RainProjectileFallDelay after this state ends.
						_rainProjectileToSpawn = RAIN_POSITION_X[_rainProjectilePattern].Length;
						_hasPendingRainProjectilesToFall = true;
						_rainProjectileFallTimer = RainProjectileFallDelay;
					}
					break;
			}
		}

		// Water Canon Section
		public void StateCanonAntic(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case StateStep.Start:
					{
						BodyComponent.Displacement.Acceleration = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.Speed = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Microsoft.Xna.Framework.Vector3.Zero;
						// Facing comes from the slot index: Nian flips when it stands on index 1,
						// e.g. X 320 on the Platforms row.
						HorizontalFlipped = CurrentPosition.PositionXIndex == 1;
						PlayAnimation("WaterCanonAntic", false);
                    }
					break;
				case StateStep.Execute:
					{
						// The shot starts on the first Execute without waiting for the wind-up
						// animation.
						_fsm.ChangeState((byte)NianBossState.CanonShoot);
                    }
					break;
			}
		}
		public void StateCanonShoot(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case StateStep.Start:
					{
						PlayAnimation("WaterCanonLoop", false);

						// Zero weapon damage lets the canon's hit boxes push players without
						// hurting them; the only canon damage is the wall hit from
						// _canonDamageInfo.
						WeaponDamage = 0;
						_weaponDamageInfo.Damage = WeaponDamage;
						_weaponDamageInfo.RefreshAttack(false);
						_weaponDamageInfo.AttackID = int.MinValue; // Special ID for Nian Boss's boss
						_weaponDamageInfo.CanBeBlocked = false;
						// Marks canon hits with HurtReactive; StateTailSlap clears these
						// properties again.
						_weaponDamageInfo.DamageProperties = DamageFlag.HurtReactive;

						_particleSystem.Reset();
						// Emitters are stopped and placed at animation anchor 0, then restarted
						// one at a time in Execute.
						_particleSystem.StopEmitters();
						_particleSystem.Position = Animator.GetAnchorPoint(0);
						_particleSystem.HorizontalFlipped = HorizontalFlipped;

						_particleEmitterIndex = 0;
						_particleEmitterTimer = 0;

						_stateTimer = CanonShootDuration;
					}
					break;
				case StateStep.Execute:
					{
						if (_playerCaughtInWaterCanon != null && _playerCaughtInWaterCanon.CanBeHurt && !_playerCaughtInWaterCanon.IsInvulnerable)
						{
							// A) We use the estimated vulnerability width of the player's character to determine it's place
							// B) We offset the half size by a few more pixels to match the animation frame
							float halfWidth = (_playerCaughtInWaterCanon is Paladin ? Enemy.ESTIMATED_VULNERABILITY_RECT_PALADIN.Width : Enemy.ESTIMATED_VULNERABILITY_RECT_SQUIRE.Width) * 0.5f;
							// A pushed player is hurt once their X, pulled in by half their
							// estimated width plus 4, reaches the wall on Nian's facing side, e.g.
							// on the right X ≥ 416 - halfWidth - 4.
							if ((IsFacingRight && _playerCaughtInWaterCanon.Position.X >= CANON_HIT_WALL_POSITION_Y[1] - halfWidth - 4) ||
								(!IsFacingRight && _playerCaughtInWaterCanon.Position.X <= CANON_HIT_WALL_POSITION_Y[0] + halfWidth + 4))
							{ 
								_playerCaughtInWaterCanon.Hurt(_canonDamageInfo);
							}
						}
						// Cleared every frame, so a player stays caught only while OnAttackOutcome
						// reports a hit again on each frame.
						_playerCaughtInWaterCanon = null;
						// Starts emitters 0 to 4 one every 0.1 s, so the last one starts about 0.4
						// s into the shot.
						if (_particleEmitterIndex < 5)
						{
							_particleEmitterTimer -= deltaTime;
							if (_particleEmitterTimer <= 0)
							{
								_particleEmitterTimer += 0.1f; // Delay between two emitters start
								_particleSystem.StartEmitter(_particleEmitterIndex);
								_particleEmitterIndex += 1;
							}
						}
						_particleSystem.Tick(deltaTime);

						// Called each frame to keep the looping sound going.
						AudioManager.Singleton.PlaySound(WaterCanonSoundLoop, -1); // looping sound
						_stateTimer -= deltaTime;
						if (_stateTimer <= 0)
						{
							_fsm.ChangeState((byte)NianBossState.PauseSelectAttack);
						}
					}
					break;
				case StateStep.End:
					{
						_playerCaughtInWaterCanon = null;

						// Restores the damage and stops the fx whenever the shot ends, including
						// an early exit.
						WeaponDamage = _initialWeaponDamage;
						_weaponDamageInfo.Damage = WeaponDamage;
						_particleSystem.StopEmitters();
					}
					break;
                case StateStep.Render:
                    {
						// The particles are drawn only while this state is active.
						_particleSystem.Render();
                    }
					break;
			}
		}

		// Dash Section
		public void StateDashPounceOffScreen(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case StateStep.Start:
					{
						// Picks the lane and sets the facing from which half of the arena Nian is
						// on; that facing decides which off-screen edge it leaps to.
						SelectDashDestination();
						HorizontalFlipped = Position.X < ARENA_WIDTH / 2;
						VerticalFlipped = false;
						Microsoft.Xna.Framework.Vector2 destination = new Microsoft.Xna.Framework.Vector2(IsFacingRight ? DASH_POSITION_X_RIGHT : DASH_POSITION_X_LEFT, DASH_POSITION_Y[(int)_dashDestination]);
						_isDashPouncingUp = destination.Y < Position.Y;

						_movementInitialPosition = Position2D;
						_movementTargetPositionDelta = destination - Position2D;
						// Unlike the ceiling pounce, the speed is not doubled: from (64, 100) to
						// the left edge at (-60, 72), the distance is about 127, which gives about
						// 0.36 s at 350.
						_pounceDuration = _movementTargetPositionDelta.Length() / DashPrepareCurveSpeed;
						_stateProgress = 0;

						BodyComponent.Displacement.Acceleration = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.Speed = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Microsoft.Xna.Framework.Vector3.Zero;

						AudioManager.Singleton.PlaySound(JumpSound, -1);
						if (_isDashPouncingUp)
						{
							PlayAnimation("PounceUp", false);
						}
						else
						{
							PlayAnimation("PounceDown", false);
						}

						// The pass counter is reset only here, so the DashWait and DashMove loop
						// counts every pass of this dash.
						_dashCount = 0;
					}
					break;
				case StateStep.Execute:
					{
						_stateProgress += deltaTime / _pounceDuration;

						float x = Math.Abs(_movementTargetPositionDelta.X) * PounceCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1)) * Math.Sign(_movementTargetPositionDelta.X);
						// The Y curve is the ceiling-up one whether Nian rises or drops toward the
						// lane.
						float y = Math.Abs(_movementTargetPositionDelta.Y) * PounceCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1)) * Math.Sign(_movementTargetPositionDelta.Y);
						Position2D = _movementInitialPosition + new Microsoft.Xna.Framework.Vector2(x, y);

						if (_stateProgress >= 1)
						{
							_fsm.ChangeState((byte)NianBossState.DashWait);
						}
                    }
					break;
			}
		}
		public void StateDashWait(FSM.StateStep stateStep, float deltaTime)
		{
			// Just to put some amount of delay between the DashOffScreen & DashMove
			// Like 1.5 second to give time to the player to react
			switch (stateStep)
			{
				case StateStep.Start:
					{
						// The same wait runs before the first pass and before every repeat pass.
						BodyComponent.Displacement.Acceleration = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.Speed = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Microsoft.Xna.Framework.Vector3.Zero;
						_stateTimer = DashWaitOffScreen;
					}
					break;
				case StateStep.Execute:
					{
						_stateTimer -= deltaTime;
						if (_stateTimer <= 0)
						{
							_fsm.ChangeState((byte)NianBossState.DashMove);
						}
					}
					break;
			}
		}
		public void StateDashMove(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case StateStep.Start:
					{
						// Nian is snapped onto the chosen lane and turned toward the arena centre;
						// only MaxSpeed is set here, along X, signed by the dash direction.
						Position = Position.WithY(DASH_POSITION_Y[(int)_dashDestination]);
						HorizontalFlipped = Position.X > ARENA_WIDTH / 2;
						float moveToward = IsFacingRight ? 1 : -1;
						BodyComponent.Displacement.Acceleration = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.Speed = Microsoft.Xna.Framework.Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Microsoft.Xna.Framework.Vector3.UnitX * DashSpeed * moveToward;

						AudioManager.Singleton.PlaySound(DashStartSound, -1);
						PlayAnimation("Dash", false);

						// Replaces any queued Tick drops with the eight-column pattern, which is
						// spawned here as Nian crosses each column.
						_rainProjectilePattern = 1;
						_hasPendingRainProjectilesToFall = false;
						_rainProjectileToSpawn = RAIN_POSITION_X[_rainProjectilePattern].Length;
						_dashCount += 1;
						_bodyDamageInfo.PushbackImpulse = DashPushback;
					}
					break;
				case StateStep.Execute:
					{
						if (_rainProjectileToSpawn > 0)
						{
							int floorSpawnIndex;
							if (IsFacingRight)
							{
								// Facing right walks the columns upward from index 0; facing left
								// walks down from index 7, matching the order in which Nian
								// reaches them.
								floorSpawnIndex = RAIN_POSITION_X[_rainProjectilePattern].Length - _rainProjectileToSpawn;
							}
							else
							{
								floorSpawnIndex = _rainProjectileToSpawn - 1;
							}
							// Drops start at the dash lane's height rather than at
							// RAIN_POSITION_Y, and at most one is spawned per frame.
							Microsoft.Xna.Framework.Vector3 position = new Microsoft.Xna.Framework.Vector3(RAIN_POSITION_X[_rainProjectilePattern][floorSpawnIndex], Position.Y, 0);
							if ((IsFacingRight && Position.X >= position.X) ||
								(!IsFacingRight && Position.X <= position.X))
							{ 
								// - When facing right, we go left to right, going up the array
								// - When facing left, we go right to left, going down the array
								NianProjectile projectile = (NianProjectile) GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, position, true, true);
								projectile.Throw(Microsoft.Xna.Framework.Vector3.UnitY * RainProjectileAcceleration, Microsoft.Xna.Framework.Vector3.UnitY * RainProjectileInitialSpeed, Microsoft.Xna.Framework.Vector3.UnitY * RainProjectileMaxSpeed);
								projectile.CurrentPurpose = NianProjectile.Purpose.Fall;

								_rainProjectileToSpawn -= 1;
							}
						}

						// A pass ends beyond the far edge. With three passes to make, passes 1 and
						// 2 pick a new lane and reverse, and after pass 3 Nian pounces back onto
						// an Elevations slot.
						if ((IsFacingRight && Position.X >= DASH_POSITION_X_RIGHT) ||
							(!IsFacingRight && Position.X <= DASH_POSITION_X_LEFT))
						{
							if (_dashCount < _numberOfDashesToMake)
							{
								// Need to make additional dashing pass
								SelectDashDestination();
								HorizontalFlipped = !HorizontalFlipped;
								_fsm.ChangeState((byte)NianBossState.DashWait);
							}
							else
							{
								// An invalid CurrentPosition makes the closing pounce ballistic
								// and lets any slot count as a new destination.
								CurrentPosition = Destination.Invalid;
								PounceDestination.Height = FloorHeight.Elevations;
								PounceDestination.PositionXIndex = IsFacingRight ? 1 : 0; // Since we go to screen edge left & right, the end pounce position will be on the opposite side
								_followPounceWithState = NianBossState.PauseSelectAttack;

								_fsm.ChangeState((byte)NianBossState.PounceAntic);
							}
						}
					}
					break;
				case StateStep.End:
					{
						// Runs at the end of every pass, so the dash pushback is applied again in
						// the next Start.
						_bodyDamageInfo.PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;
					}
					break;
			}
		}

		// Close Range Attack Section
		public void StateTailSlap(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case StateStep.Start:
					{
						UpdateTarget();
						FaceTarget();

						PlayAnimation("TailSlap", false);

						// Refreshing the attack lets the weapon hit again, and clearing
						// DamageProperties removes the canon's HurtReactive flag.
						_weaponDamageInfo.RefreshAttack(true);
						_weaponDamageInfo.CanBeBlocked = false;
						_weaponDamageInfo.DamageProperties = 0;
					}
					break;
				case StateStep.Execute:
					{
						if (Animator.Finished)
						{
							_fsm.ChangeState((byte)NianBossState.PauseSelectAttack);
						}
					}
					break;
				case StateStep.End:
					{
						// A negative timer makes Tick need TailSlapRepeatDelay extra seconds of
						// closeness before the next slap.
						_playerTooCloseTimer = -TailSlapRepeatDelay;
					}
					break;
			}
		}
		protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
		{
			// The base dying logic runs first; then queued rain drops are cancelled so none fall
			// after death.
			base.StateDying(stateStep, deltaTime);
			switch (stateStep)
			{
				case StateStep.Start:
					{
						_hasPendingRainProjectilesToFall = false;
					}
					break;
			}
		}
	}
}
