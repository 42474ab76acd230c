/*
 * Runs an end-of-stage boss as a finite state machine. After the intro the boss always returns to
 * PauseSelectAttack, which asks SelectAttack for the next attack from a fixed rotation for the
 * current phase; that attack then runs through its own chain of states and ends back in the pause.
 * Phases only advance at the end of a rotation, and only once the HP ratio has dropped to that
 * phase's threshold. Tick also runs effects that do not depend on the current state: it pushes the
 * Paladin across the arena after a homing projectile hits, drops the crumbling blocks after a
 * stomp, resets those blocks on request, and finishes turn-arounds. A homing hit is detected
 * either locally in StateEjectSpellActive, which then broadcasts a message, or in ProcessMessage
 * when the recorder has authority; both paths set the flag that Tick consumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Paris.Game.Actor.Obstacle;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Recorder;
using Paris.System.FSM;
using Paris.Engine.Messaging;
using Microsoft.Xna.Framework;

namespace Paris.Game.Actor
{
	/// <summary>
	/// Pulls its attack data, movement helpers, combat slots, timers and the _fsm from EnemyBoss,
	/// and adds five attack patterns on top: walk &amp; slash, dash &amp; swipe, air attack, eject
	/// spell and crumbling stomp.
	/// </summary>
	public class AnubisBoss : EnemyBoss, IBoss
	{
		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Card, Boss Name
		public LocID BossName { get; } = new LocID("bossEgypt");
		#endregion

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Constants
		private const string PROJECTILE_PATH = "Boss\\Egypt\\AnubisProjectile";

		/// <summary>
		/// Message ID that Init links to this object, that StateEjectSpellActive sends with
		/// SendMessageAll, and that ProcessMessage handles.
		/// </summary>
		private const int HOMING_PROJECTILE_HIT_MESSAGE = 53;

		/// <summary>
		/// Ground height for the boss. Reset snaps to it, the air attack lands when the body passes
		/// below it, and the pushed Paladin ends at this Y.
		/// </summary>
		public static readonly float FLOOR_POSITION_Y = 177;

		/// <summary>
		/// ARENA_WIDTH and ARENA_BUFFER_X bound the boss's horizontal range. Walking is clamped to
		/// X in [48, 576] (624 - 48), and a dash target or a dash re-target outside that range is
		/// rejected.
		/// </summary>
		public static readonly float ARENA_WIDTH = 624;
		/// <summary>
		/// Margin kept from each arena edge by walking, dashing and the air-attack landing X.
		/// </summary>
		private static readonly float ARENA_BUFFER_X = 48;

		/// <summary>
		/// Indexed by the current phase. Healthy moves on at an HP ratio of 0.75 or less, and
		/// Unhealthy at 0.50 or less. The 0.0 entry for Desperate can only pass at zero health, and
		/// SelectAttack then clamps the phase back to Desperate anyway.
		/// </summary>
		private readonly float[] PHASE_CHANGE_HP_RATIO_THRESHOLD = new float[] { 0.75f, 0.50f, 0.0f };

		/// <summary>
		/// Order matters: SelectAttack advances the phase with ++, so each value must be followed
		/// by the next harsher phase.
		/// </summary>
		public enum AnubisBossPhase
		{
			Healthy,
			Unhealthy,
			Desperate,
			Count
		}

		/// <summary>
		/// Attack states added to the FSM next to the inherited EnemyBossStates. Count is never
		/// entered; _nextAttackToSelect uses it to mean "nothing queued".
		/// </summary>
		public enum AnubisBossStates
		{
			PauseSelectAttack = 11,
			WalkSlashStart,
			WalkSlashMove,
			WalkSlashAttack,
			WalkSlashPostAttackWait,
			WalkSlashMoveBack,
			DashPrepare,
			DashAntic,
			Dash,
			DashAttack,
			AirAttackAntic,
			AirAttackJump,
			AirAttack,
			AirAttackPause,
			EjectSpellCast,
			EjectSpellActive,
			Stomp,
			StompWaitFall,
			Count
		}
		#endregion

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Private fields
		private float _stateProgress;
		/// <summary>
		/// Where the air-attack jump starts. Each jump tick adds a curve-scaled offset to this, so
		/// the position is rebuilt from scratch each frame rather than added up.
		/// </summary>
		private Vector2 _movementInitialPosition;
		/// <summary>
		/// Full X/Y offset from the jump start to the airborne point above the target, computed
		/// once on entry to AirAttackJump.
		/// </summary>
		private Vector2 _movementTargetPositionDelta;

		/// <summary>
		/// Walk &amp; slash time budget in seconds. It counts down in every walk-slash state, and
		/// once it reaches zero the next decision point returns to the pause.
		/// </summary>
		private float _attackFullDurationTimer;
		/// <summary>
		/// Number of swings in the current walk &amp; slash. Only StateWalkSlashAttack compares it
		/// against WalkSlashMaxAttacks.
		/// </summary>
		private int _attackCounter;
		/// <summary>
		/// Set when a move-back ends and cleared when a swing ends. PostAttackWait only offers a
		/// move-back while it is clear.
		/// </summary>
		private bool _attackHasMovedBack;
		/// <summary>
		/// HP ratio when walk &amp; slash began. The pattern ends once HPRatio falls
		/// WalkSlashMaxDamageTaken below it.
		/// </summary>
		private float _attackStartingHPRatio;

		/// <summary>
		/// Per-phase memory for the alternating Air Attack / Eject Spell slot. SelectAttack only
		/// uses index 0 (Healthy) and index 1 (Unhealthy). Count means the next pick is random;
		/// otherwise it holds the attack to run next.
		/// </summary>
		private AnubisBossStates[] _nextAttackToSelect = new AnubisBossStates[5];
		/// <summary>
		/// Set when the dash finds no valid destination. The next pause then starts with a zero
		/// timer so another attack is chosen at once. Cleared when the pause exits.
		/// </summary>
		private bool _hasSkippedLastAttack;
		/// <summary>
		/// Current boss phase. Reset sets it to Healthy, and SelectAttack only ever moves it
		/// forward.
		/// </summary>
		private AnubisBossPhase _phase;
		/// <summary>
		/// 1-based position in the current phase's rotation. SelectAttack increments it before each
		/// pick, and it wraps to 1 when it passes the phase's rotation length.
		/// </summary>
		private int _subPhase;
		/// <summary>
		/// Last non-null result of GetTarget, so attacks still have someone to aim at while
		/// GetTarget returns null.
		/// </summary>
		private Player _lastValidTarget;

		/// <summary>
		/// Set by the "Stomp" animation message. While true, Tick plays the stomp loop and ticks
		/// every block's fall timer, until no block is pending or crumbling.
		/// </summary>
		private bool _hasStomped;
		private List<CrumblingBlockData> _crumblingBlocksData = new List<CrumblingBlockData>();

		/// <summary>
		/// Raised when the homing projectile has hit the Paladin. Tick keeps it pending until the
		/// push can start, then clears it.
		/// </summary>
		private bool _hasHomingProjectileHitPaladin;
		/// <summary>
		/// Projectiles spawned by the eject spell. Only element 0 is checked for contact and for
		/// the end of the spell, and StateEjectSpellActive's Exit deactivates and clears them all.
		/// </summary>
		private List<AnubisProjectile> _homingProjectiles = new List<AnubisProjectile>();
		/// <summary>
		/// True from the start of the dash swipe until the "EndInterruptible" animation message.
		/// While it is true, being hurt ends the swipe early.
		/// </summary>
		private bool _canBeInterrupted;

		/// <summary>
		/// Requests that every crumbling block be restored and given a new staggered fall timer at
		/// the end of the next Tick. The request is cleared once that is done.
		/// </summary>
		private bool _resetBlocksPostTick;

		/// <summary>
		/// Set while the "Turn" animation plays from idle. UpdateTurnAround flips the sprite when
		/// the turn finishes, and TurnToFaceTarget refuses to start a second turn meanwhile.
		/// </summary>
		private bool _wantsToTurnAround;

		/// <summary>
		/// Start and end of the forced Paladin push. The end keeps the Paladin's X choice but uses
		/// the floor Y.
		/// </summary>
		private Vector2 _paladinPushedInitialPosition;
		private Vector2 _paladinPushedFinalPosition;
		/// <summary>
		/// Push progress from 0 to 1. Null means no push is running; otherwise Tick lerps the
		/// Paladin between the two positions each frame.
		/// </summary>
		private float? _paladinPushedPositionProgress;
		#endregion

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Editable fields - Walk and Slash
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("1 - Walk & Slash")]
		[global::System.ComponentModel.Description("Maximum amount of time Anubis will walk towards the player and attack, repeatedly. " +
			"See also WalkSlashMaxDamageTaken and WalkSlashMaxAttacks")]
		[global::System.ComponentModel.DisplayName("MaxDuration")]
		public float WalkSlashMaxDuration { get; set; } = 8;

		/// <summary>
		/// Compared with HP ratio lost since the pattern started: with a 0.8 start and 0.1 here,
		/// the pattern stops once HPRatio is 0.7 or less.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("1 - Walk & Slash")]
		[global::System.ComponentModel.Description("Maximum fraction [0.0 - 1.0] of health lost during Walk & Slash. " +
			"See also WalkSlashMaxDuration and WalkSlashMaxAttacks")]
		[global::System.ComponentModel.DisplayName("MaxDamageTaken")]
		public float WalkSlashMaxDamageTaken { get; set; } = 0.1f;

		/// <summary>
		/// Checked only after each swing's animation ends, so the last allowed swing always plays
		/// out in full.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("1 - Walk & Slash")]
		[global::System.ComponentModel.Description("Maximum number of attacks that "
				+ "can be made during Walk & Slash. See also WalkSlashMaxDamageTaken and WalkSlashMaxDuration")]
		[global::System.ComponentModel.DisplayName("MaxAttacks")]
		public int WalkSlashMaxAttacks { get; set; } = 3;

		/// <summary>
		/// Seconds spent idle and facing the target between one swing and the next move.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("1 - Walk & Slash")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("PostAttackWaitDuration")]
		public float WalkSlashPostAttackWaitDuration { get; set; } = 1.5f;

		/// <summary>
		/// When false, StateWalkSlashAttack picks the height from the target's air time, ground
		/// state and crouching.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("1 - Walk & Slash")]
		[global::System.ComponentModel.Description("If TRUE, Anubis attacks Hight or Low randomly; if FALSE, Anubis checks where the Paladin's shield height and jump state to do the best attack.")]
		[global::System.ComponentModel.DisplayName("PostAttackWaitDuration")]
		public bool WalkSlashRandomAttackHeight { get; set; } = true;

		/// <summary>
		/// Distance in pixels stepped away from the facing direction when the boss backs off
		/// between swings.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("1 - Walk & Slash")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("MoveBackDistance")]
		public float WalkSlashMoveBackDistance { get; set; } = 48;
		#endregion
		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Editable fields - Dash and Swipe
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("2 - Dash & Swipe")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("DashAcceleration")]
		public float DashAcceleration { get; set; }

		/// <summary>
		/// Top horizontal dash speed. Its sign is set toward the dash destination on entry to Dash.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("2 - Dash & Swipe")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("DashSpeed")]
		public float DashSpeed { get; set; } = 750;
		#endregion

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Editable fields - Air Attack
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("3 - Air Attack")]
		[global::System.ComponentModel.Description("Curve for the X axis movement when moving in position")]
		[global::System.ComponentModel.DisplayName("JumpCurveX")]
		public ParisCurve AirAttackJumpCurveX { get; set; } = new ParisCurve();

		/// <summary>
		/// Evaluated on jump progress clamped to [0, 1]. The result scales the full vertical
		/// distance to the airborne point.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("3 - Air Attack")]
		[global::System.ComponentModel.Description("Curve for the Y axis movement when moving in position")]
		[global::System.ComponentModel.DisplayName("JumpCurveY")]
		public ParisCurve AirAttackJumpCurveY { get; set; } = new ParisCurve();

		/// <summary>
		/// How far above FLOOR_POSITION_Y the boss hovers before diving: 177 - 60 gives a hover Y
		/// of 117.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("3 - Air Attack")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("JumpHeight")]
		public float AirAttackJumpHeight { get; set; } = 60;

		/// <summary>
		/// Downward acceleration during the dive. Positive Y points toward the floor, since the
		/// floor Y is greater than the hover Y.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("3 - Air Attack")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("FallAcceleration")]
		public float AirAttackFallAcceleration { get; set; } = 10000;

		/// <summary>
		/// Top downward speed during the dive.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("3 - Air Attack")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("FallSpeed")]
		public float AirAttackFallSpeed { get; set; } = 750;

		/// <summary>
		/// Seconds the jump takes. Progress grows by deltaTime divided by this, so at 1.0 a 60 fps
		/// frame adds about 0.017.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("3 - Air Attack")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("JumpDuration")]
		public float AirAttackJumpDuration { get; set; } = 1.0f;
		#endregion

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Editable fields - Eject Spell
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("4 - Eject Spell")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("CastingDuration")]
		public float EjectSpellCastDuration { get; set; } = 2.0f;

		/// <summary>
		/// Passed to the projectile's Setup along with the acceleration and speed below.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("4 - Eject Spell")]
		[global::System.ComponentModel.Description("Amount of time to wait before destroying the projectile")]
		[global::System.ComponentModel.DisplayName("ProjectileLifespan")]
		public float EjectSpellProjectileLifespan { get; set; } = 6.0f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("4 - Eject Spell")]
		[global::System.ComponentModel.Description("Projectile Acceleration")]
		[global::System.ComponentModel.DisplayName("ProjectileAcceleration")]
		public Vector2 EjectSpellProjectileAcceleration { get; set; } = new Vector2(250, 750);

		/// <summary>
		/// Passed to the projectile's Setup as its speed.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("4 - Eject Spell")]
		[global::System.ComponentModel.Description("Projectile Speed")]
		[global::System.ComponentModel.DisplayName("ProjectileSpeed")]
		public float EjectSpellProjectileSpeed { get; set; } = 250;

		/// <summary>
		/// With the default 32, the targets are X = 32 and X = 592, and the one farther from the
		/// Paladin wins. A Paladin at X = 200 is 168 from 32 and 392 from 592, so it is pushed to
		/// 592.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("4 - Eject Spell")]
		[global::System.ComponentModel.Description("Distance from the level borders at which the Paladin will be teleported, either left or right (furthest point wins)")]
		[global::System.ComponentModel.DisplayName("TeleportDistanceFromArenaBounds")]
		public float EjectSpellTeleportDistanceFromArenaBounds { get; set; } = 32;

		/// <summary>
		/// Used both as the length of the lerp that Tick drives and as the duration given to
		/// ForcefulSquireEjection.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("4 - Eject Spell")]
		[global::System.ComponentModel.Description("Time it takes for the Paladin to be pushed away to the far away position on either side of the Arena.")]
		[global::System.ComponentModel.DisplayName("PaladinPushedDuration")]
		public float EjectSpellPaladinPushedDuration { get; set; } = 1.0f;
		#endregion
		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Editable fields - Crumbling Catwalk
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("5 - Crumbling Catwalk")]
		[global::System.ComponentModel.Description("Amount of time it takes all blocks to fall; they do not fall all at once, but randomly fall during that period.")]
		[global::System.ComponentModel.DisplayName("BlockFallDuration")]
		public float StompBlockFallDuration { get; set; } = 1.5f;

		/// <summary>
		/// After this wait the blocks are reset and the boss returns to the pause. The blocks' fall
		/// stagger uses StompBlockFallDuration.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("5 - Crumbling Catwalk")]
		[global::System.ComponentModel.Description("Amount of time between the end of the Stomp animation and Anubis starting a new attack.")]
		[global::System.ComponentModel.DisplayName("WaitDuration")]
		public float StompWaitDuration { get; set; } = 5.0f;
		#endregion
		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Editable fields - Pause
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("Pause")]
		[global::System.ComponentModel.Description("Amount of time Anubis waits between attacks")]
		[global::System.ComponentModel.DisplayName("PauseDuration")]
		public float PauseSelectAttackDuration { get; set; } = 2.0f;

		/// <summary>
		/// When true, being hurt during the pause zeroes the timer, so SelectAttack runs on that
		/// same tick.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("Pause")]
		[global::System.ComponentModel.Description("Should the pause be interrupted if hurt? (will select new attack right away)")]
		public bool InterruptPauseOnHurt { get; set; }
		#endregion

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Editable fields - Sounds
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID ProjectileShootSound { get; set; } = new SoundID();

		/// <summary>
		/// Played on every tick of the eject-spell cast.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID ProjectileChargeSound { get; set; } = new SoundID();

		/// <summary>
		/// Played once when the dash wind-up starts.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID DashChargeSound { get; set; } = new SoundID();

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID DashStartSound { get; set; } = new SoundID();

		/// <summary>
		/// Played once as the dive begins.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID AirAttackSound { get; set; } = new SoundID();

		/// <summary>
		/// Played on every Tick while blocks are still pending or crumbling after a stomp.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID StompSoundLoop { get; set; } = new SoundID();

		/// <summary>
		/// Played on each jump tick once JumpSound is no longer playing.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID FloatingSoundLoop { get; set; } = new SoundID();

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.EditorAndSerialization)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID JumpSound { get; set; } = new SoundID();
		#endregion
		/////////////////////////////////////////////////////////////////////////////////////////////////

		#region IHealthStat implementation
		public override bool CanBeStaggered { get { return true; } }

		/// <summary>
		/// The HUD shows once the intro has raised its warning, or whenever the FSM is not in the
		/// Intro state.
		/// </summary>
		public bool IsHUDVisible { get { return _introPlayWarning || !_fsm.IsInState(EnemyBossStates.Intro); } }

		public bool IsEndOfStageBoss => true;
		#endregion

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region IBoss implementation
		public BossIntroTypes BossIntroType { get { return BossIntroTypes.Warning; } }
		#endregion

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Init/Uninit
		public override void Init()
		{
			// Base initialisation runs first; GetPrimaryAttack and GetAttackReach below use what
			// it sets up.
			base.Init();

			// Registers the projectile pool that StateEjectSpellActive spawns from through
			// SpawnObject.
			GameObjectPoolManager.Singleton.AddPool(PROJECTILE_PATH, 1);

			//AttackStats
			{
				const string dashSwipeAnimName = "Dashswipe";

				// The walk & slash swing. StateWalkSlashAttack still plays either the low or the
				// high animation, whatever this stats' height says.
				_primaryAttack = GetPrimaryAttack(ShieldHeight.High);
				// Dash swipe stats, with the reach read from the "Dashswipe" animation.
				// StateDashPrepare assigns it as _selectedAttack.
				_secondaryAttack = new AttackStats
				{
					Damage = WeaponDamage,
					DamageType = WeaponDamageType,
					Height = ShieldHeight.High,
					Anim = dashSwipeAnimName,
					Reach = GetAttackReach(dashSwipeAnimName)
				};
				// Mirrors the reach rectangle across the origin: X = -40 with Width = 30 (covering
				// -40 to -10) becomes X = 10 (covering 10 to 40).
				_secondaryAttack.Reach.X = -(_secondaryAttack.Reach.Width + _secondaryAttack.Reach.X); //Overwise reach hitboxes reverse feature because of their negative X 
			}

			// Rebuilds the block list from every CrumblingBlock in the active scene, forcing each
			// to start active.
			_crumblingBlocksData.Clear();
			foreach (var block in Scene2d.Active.GetGameObjectsOfType<CrumblingBlock>())
			{
				block.StartActive = true;
				var data = new CrumblingBlockData(block);
				_crumblingBlocksData.Add(data);
			}
			// Sorting by X fixes the list order, and that order sets the fall stagger: Reset gives
			// each block a delay proportional to its index.
			_crumblingBlocksData.Sort(CrumblingBlockData.ComparePositions);
			//Reverse the Left half of the array, too lazy to figures out why it's initialized in the wrong order, just reverse it manually
			_crumblingBlocksData.Reverse(7, 8);
			_crumblingBlocksData.Reverse(22, 8);

			//Get hit by homing projectile from the Ranged spell
			LinkMessage(HOMING_PROJECTILE_HIT_MESSAGE);
		}

		public override void Uninit()
		{
			// Releases the block references gathered in Init; Init rebuilds them.
			base.Uninit();

			_crumblingBlocksData.Clear();
		}
		#endregion

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Tick / Destroy
		
		public override void Reset()
		{
			base.Reset();

			// Starts in the intro idle pose, because GetIdleAnimName gives "Idle" only in the
			// Intro state.
			PlayAnimation(GetIdleAnimName());

			if (BodyComponent != null)
			{
				// The boss's movement is driven entirely by the states below, so physics speed,
				// tile bouncing, the push-out damage node and boundary collisions are all turned
				// off.
				BodyComponent.Displacement.ResetSpeed();
				BodyComponent.CollideWithTiles = PlayfieldFlag.None; //Enemies do not bounce on tile edges anymore, see BodyComponent.Tick()
				BodyComponent.CollisionMask &= ~(CollisionFlag.DamageOutgoing); //Disarm our DamageOutgoingNode, who pushes the Paladin out of us
				BodyComponent.CollideWithBoundaryX = false;
				BodyComponent.CollideWithBoundaryY = false;
			}
			// Only Y is snapped; X stays wherever the boss was placed.
			Position = Position.WithY(FLOOR_POSITION_Y);

			_phase = AnubisBossPhase.Healthy;
			_subPhase = 0;
			_stateProgress = 0;
			_attackFullDurationTimer = 0;
			_attackCounter = 0;
			_attackHasMovedBack = false;
			_lastValidTarget = null;
			_canBeInterrupted = false;

			_hasSkippedLastAttack = false;
			_hasStomped = false;
			_hasHomingProjectileHitPaladin = false;

			_wantsToTurnAround = false;

			_paladinPushedPositionProgress = null;

			// Blocks are restored on the first Tick instead of here, so any fall state from a
			// previous attempt is cleared through the normal Tick path.
			_resetBlocksPostTick = true;

			// Clears both alternation slots, so the first Air/Eject pick in each phase is random
			// again.
			for (int i = 0; i < _nextAttackToSelect.Length; ++i)
				_nextAttackToSelect[i] = AnubisBossStates.Count;

			// In editor mode the boss is placed without starting its intro or any behaviour.
			if (!GameContextManager.Singleton.EditorMode)
			{
				_fsm.SetState(EnemyBossStates.Intro);
			}
		}

		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);

			// The push is held back until either the Paladin is no longer the active player object
			// while the Squire can be targeted, or this side has recorder authority.
			if (_hasHomingProjectileHitPaladin)
			{
				var paladin = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
				var squire = Scene.GetGameObjectsOfType<Squire>().FirstOrDefault();
				if (paladin != null && squire != null && ((!paladin.IsActivePlayerObject && squire.CanBeTargetted) || RecorderManager.Singleton.HasAuthority))
				{
					// Example with the default 32-pixel margin: a Paladin at X = 400 is 368 from
					// 32 and 192 from 592, so the final position is X = 32 at floor Y.
					var position = paladin.Position2D.WithY(FLOOR_POSITION_Y);
					var leftTeleportPosition = EjectSpellTeleportDistanceFromArenaBounds;
					var rightTeleportPosition = ARENA_WIDTH - EjectSpellTeleportDistanceFromArenaBounds;
					if (Math.Abs(leftTeleportPosition - position.X) > Math.Abs(rightTeleportPosition - position.X))
						_paladinPushedFinalPosition = position.WithX(leftTeleportPosition);
					else
						_paladinPushedFinalPosition = position.WithX(rightTeleportPosition);
					_paladinPushedInitialPosition = paladin.Position2D;
					// Starting progress at 0 hands control to the lerp block below; clearing the
					// flag stops this setup from running again for the same hit.
					_paladinPushedPositionProgress = 0;
					_hasHomingProjectileHitPaladin = false;
				}
			}

			// Tick forces the Paladin's position each frame while the push runs.
			if (_paladinPushedPositionProgress.HasValue) //Will not run Paladin logic, but will run animation & displacement
			{
				// Adding deltaTime / duration makes the push last EjectSpellPaladinPushedDuration
				// seconds whatever the frame rate.
				_paladinPushedPositionProgress = _paladinPushedPositionProgress + deltaTime / EjectSpellPaladinPushedDuration;

				var paladin = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
				if (paladin != null)
				{
					// Progress is clamped so the last frame lands exactly on the final position
					// even when progress overshoots 1.
					paladin.Position2D = Vector2.Lerp(_paladinPushedInitialPosition, _paladinPushedFinalPosition, ParisMath.Clamp(_paladinPushedPositionProgress.Value, 0, 1));
				}

				// Ending the push by setting progress to null stops Tick from writing the
				// Paladin's position.
				if (_paladinPushedPositionProgress.Value >= 1)
				{
					_paladinPushedPositionProgress = null;
				}
			}

			// Each block runs its own countdown. The stomp effect ends only when every block
			// reports that it is neither waiting to fall nor still crumbling.
			if (_hasStomped)
			{
				AudioManager.Singleton.PlaySound(StompSoundLoop);

				var allBlocksHaveFallenEverywhere = true;
				foreach (var block in _crumblingBlocksData)
				{
					var isBlockPending = block.FallTick(deltaTime);
					if (isBlockPending)
						allBlocksHaveFallenEverywhere = false;
				}

				if (allBlocksHaveFallenEverywhere)
					_hasStomped = false;
			}

			// Index i gets a delay of i * StompBlockFallDuration / count: with 30 blocks and 1.5
			// s, block 0 waits 0 s, block 1 waits 0.05 s, and block 29 waits 1.45 s.
			if (_resetBlocksPostTick)
			{
				int i = 0;
				foreach (var block in _crumblingBlocksData)
					block.Reset(i++ * StompBlockFallDuration / _crumblingBlocksData.Count);
				_resetBlocksPostTick = false;
			}

			// Runs every frame so a finished "Turn" animation flips the sprite whichever state is
			// active.
			UpdateTurnAround();
		}

		public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
		{
			base.ProcessMessage(sender, messageType, param);

			//Get hit by homing projectile from the Ranged spell
			if (messageType == HOMING_PROJECTILE_HIT_MESSAGE && RecorderManager.Singleton.HasAuthority)
			{
				var paladin = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
				if (paladin != null)
				{
					// Only element 0 is checked; the others are deactivated when
					// StateEjectSpellActive exits.
					if (_homingProjectiles.Count > 0 && !_homingProjectiles[0].IsDead) //Only destroy the first one, the one that made contact. Rest will vanishin during StateActive logic
						_homingProjectiles[0].Hit();

					// The Paladin's animation speed is raised during the ejection, and the flag
					// hands the actual push to Tick.
					paladin.ForcefulSquireEjection(EjectSpellPaladinPushedDuration, true);
					paladin.Animator.PlaySpeed = 10;
					_hasHomingProjectileHitPaladin = true;
				}
			}
		}

		/// <summary>
		/// Left empty, so leaving the scene triggers nothing for this boss.
		/// </summary>
		public override void OnMovedOutsideScene()
		{
		}

		protected override void OnIntroEnd()
		{
			base.OnIntroEnd();

			// Fight behaviour begins at the pause state, which picks the first attack of the
			// Healthy rotation.
			_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
		}

		public override void AnimationMessageReceived(string messageName)
		{
			base.AnimationMessageReceived(messageName);

			switch (messageName)
			{
				// Closes the dash swipe's window for ending early on hurt.
				case "EndInterruptible":
					_canBeInterrupted = false;
					break;

				// Starts the block falls at the animation's impact frame rather than when the
				// stomp state is entered.
				case "Stomp":
					_hasStomped = true;
					break;
			}
		}
		#endregion

		//FSM >
		#region FSM - AddStates, Start, Stop
		protected override void AddStates()
		{
			// Each attack state in AnubisBossStates except Count gets a handler; the pause and
			// most attacks chain into one another through _fsm.ChangeState.
			base.AddStates();

			_fsm.AddState(new FSM.State(StatePauseSelectAttack));

			_fsm.AddState(new FSM.State(StateWalkSlashStart));
			_fsm.AddState(new FSM.State(StateWalkSlashMove));
			_fsm.AddState(new FSM.State(StateWalkSlashAttack));
			_fsm.AddState(new FSM.State(StateWalkSlashPostAttackWait));
			_fsm.AddState(new FSM.State(StateWalkSlashMoveBack));

			_fsm.AddState(new FSM.State(StateDashPrepare));
			_fsm.AddState(new FSM.State(StateDashAntic));
			_fsm.AddState(new FSM.State(StateDash));
			_fsm.AddState(new FSM.State(StateDashAttack));

			_fsm.AddState(new FSM.State(StateAirAttackAntic));
			_fsm.AddState(new FSM.State(StateAirAttackJump));
			_fsm.AddState(new FSM.State(StateAirAttack));
			_fsm.AddState(new FSM.State(StateAirAttackPause));

			_fsm.AddState(new FSM.State(StateEjectSpellCast));
			_fsm.AddState(new FSM.State(StateEjectSpellActive));

			_fsm.AddState(new FSM.State(StateStomp));
			_fsm.AddState(new FSM.State(StateStompWaitFall));
		}
		#endregion
		//FSM <

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Custom Behaviors
		private void SelectAttack()
		{
			// If behaviour is not allowed, nothing changes, so the pause state keeps calling this
			// every tick while its timer is at or below zero.
			if (!CanDoBehavior())
				return;

			//Changing sub or main phases when needed
			if (_phase == AnubisBossPhase.Healthy && _subPhase >= 2 ||
				(_phase == AnubisBossPhase.Unhealthy && _subPhase >= 4) ||
				(_phase == AnubisBossPhase.Desperate && _subPhase >= 7))
			{
				// Only one step per call: a large HP drop while Healthy still sends the boss
				// through a full Unhealthy rotation before Desperate. Example: Healthy with
				// _subPhase 2 and HPRatio 0.7 becomes Unhealthy with _subPhase 0, which becomes 1
				// below, so the next attack is DashPrepare.
				if (HPRatio <= PHASE_CHANGE_HP_RATIO_THRESHOLD[(int)_phase])
				{
					_phase++;
					if (_phase > AnubisBossPhase.Desperate) //Infinite loop in final phase
						_phase = AnubisBossPhase.Desperate;
					_subPhase = 0;
				}
			}
			// Advances to the slot to play now; _subPhase is 0 only right after Reset or a phase
			// change.
			_subPhase++;

			switch (_phase)
			{
				case AnubisBossPhase.Healthy: //Walk and slash, Air attack or Eject spell
					// Wraps the rotation: Healthy at _subPhase 2 with HP above 0.75 reaches 3 here
					// and restarts at walk & slash.
					if (_subPhase > 2)
						_subPhase = 1;

					switch (_subPhase)
					{
						case 1:
							_fsm.ChangeState(AnubisBossStates.WalkSlashStart);
							break;

						case 2:
							// The first pick in a phase is 50/50; after that the slot alternates.
							// If the random roll picks the air attack, EjectSpellCast is stored so
							// the next visit to this slot takes the else branch, which stores
							// AirAttackAntic again.
							if ((_nextAttackToSelect[0] == AnubisBossStates.Count && ParisMath.GetRandom(BehaviorRandomizer) < 0.5f) || _nextAttackToSelect[0] == AnubisBossStates.AirAttackAntic)
							{
								_nextAttackToSelect[0] = AnubisBossStates.EjectSpellCast; //Set what to play next
								_fsm.ChangeState(AnubisBossStates.AirAttackAntic);
							}
							else
							{
								_nextAttackToSelect[0] = AnubisBossStates.AirAttackAntic;
								_fsm.ChangeState(AnubisBossStates.EjectSpellCast);
							}
							break;
					}
					break;

				case AnubisBossPhase.Unhealthy: //Dash and swipe, Crumbling Stomp, Walk and slash, Air attack or Eject spell
					if (_subPhase > 4)
						_subPhase = 1;

					switch (_subPhase)
					{
						case 1:
							_fsm.ChangeState(AnubisBossStates.DashPrepare);
							break;

						case 2:
							_fsm.ChangeState(AnubisBossStates.Stomp);
							break;

						case 3:
							_fsm.ChangeState(AnubisBossStates.WalkSlashStart);
							break;

						case 4:
							// The same alternation as the Healthy phase, kept separately in slot
							// 1. Without parentheses, && binds tighter than ||, so the random roll
							// only matters while the slot is empty.
							if (_nextAttackToSelect[1] == AnubisBossStates.Count && ParisMath.GetRandom(BehaviorRandomizer) < 0.5f || _nextAttackToSelect[1] == AnubisBossStates.AirAttackAntic)
							{
								_nextAttackToSelect[1] = AnubisBossStates.EjectSpellCast; //Set what to play next
								_fsm.ChangeState(AnubisBossStates.AirAttackAntic);
							}
							else
							{
								_nextAttackToSelect[1] = AnubisBossStates.AirAttackAntic;
								_fsm.ChangeState(AnubisBossStates.EjectSpellCast);
							}
							break;
					}
					break;

				// No alternation memory in this phase; the seven slots are fixed and repeat
				// forever, since Desperate is the last phase.
				case AnubisBossPhase.Desperate: //Air Attack x3, Dash and Swipe, Crumbling Stomp, Dash and Swipe, Crumbling Stomp
					if (_subPhase > 7)
						_subPhase = 1;

					switch (_subPhase)
					{
						case 1:
						case 2:
						case 3:
							_fsm.ChangeState(AnubisBossStates.AirAttackAntic);
							break;

						case 4:
							_fsm.ChangeState(AnubisBossStates.DashPrepare);
							break;

						case 5:
							_fsm.ChangeState(AnubisBossStates.Stomp);
							break;

						case 6:
							_fsm.ChangeState(AnubisBossStates.DashPrepare);
							break;

						case 7:
							_fsm.ChangeState(AnubisBossStates.Stomp);
							break;
					}
					break;
			}
		}

		/// <summary>
		/// When GetTarget returns null, _target falls back to the last real target, which may
		/// itself be null before any target was ever found.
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

		/// <summary>
		/// Any height other than Low, None included, maps to the high animation.
		/// </summary>
		public override string GetAttackAnim(ShieldHeight attackHeight)
		{
			return (attackHeight == ShieldHeight.Low) ? "Attacklow" : "Attackhigh";
		}

		/// <summary>
		/// An AttackID of int.MinValue and unblockable, non-mirrored damage mark the weapon as
		/// resting between attacks; ResetWeapon restores these before a swing.
		/// </summary>
		private void SetWeaponIdle()
		{
			_weaponDamageInfo.CanBeBlocked = false;
			_weaponDamageInfo.AttackID = int.MinValue;
			_pushback.CanPushbackBeMirrored = false;
		}

		/// <summary>
		/// RefreshAttack is called at the start of each swing, and mirrored pushback is re-armed
		/// with its state reset.
		/// </summary>
		private void ResetWeapon()
		{
			_weaponDamageInfo.CanBeBlocked = true;
			_weaponDamageInfo.RefreshAttack(true);
			_pushback.CanPushbackBeMirrored = true;
			_pushback.ResetMirroredPushback();
		}

		/// <summary>
		/// From idle the boss turns only through the "Turn" animation and flips later in
		/// UpdateTurnAround. In any other animation FaceTarget snaps the facing at once.
		/// </summary>
		private void TurnToFaceTarget()
		{
			if (_wantsToTurnAround)
				return;

			if (_target == null)
				return;

			// The comparison only starts a turn when the side the target is on differs from the
			// current flip.
			if (Animator.CurrentAnimationName == GetIdleAnimName())
			{
				if (ParisMath.GetFlipToTarget(Position, _target.Position) != HorizontalFlipped)
				{
					_wantsToTurnAround = true;
					PlayAnimation("Turn");
				}
			}
			else
			{ //Still can track while sliding and such
				FaceTarget();
			}
		}

		private void UpdateTurnAround()
		{
			// If another animation replaced "Turn" before it finished, the pending flip is
			// dropped.
			if (_wantsToTurnAround && Animator.CurrentAnimationName != "Turn")
				_wantsToTurnAround = false;
			else if (Animator.Finished && Animator.CurrentAnimationName == "Turn")
			{
				// The flip happens at the end of the first "Turn" play and the animation is
				// replayed with the flag cleared. When that replay finishes, the else branch
				// returns to idle.
				if (_wantsToTurnAround)
				{
					HorizontalFlipped = !HorizontalFlipped;
					Animator.Replay();
					_wantsToTurnAround = false;
				}
				else
				{
					PlayAnimation(GetIdleAnimName());
				}
			}
		}

		public override string GetIdleAnimName()
		{
			// "Idle" only during the intro; every fight state uses the hostile pose.
			if (_fsm.IsInState(EnemyBossStates.Intro))
				return "Idle";
			else
				return "Idlehostile";
		}
		#endregion

		//State machine logic - General
		#region States: General
		protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
		{
			// The generic idle is never held: on its first tick it hands over to this boss's
			// pause.
			base.StateIdle(stateStep, deltaTime);

			switch (stateStep)
			{
				case FSM.StateStep.Tick:
					_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
					break;
			}
		}

		protected void StatePauseSelectAttack(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						// All motion is zeroed because walk, dash and fall states leave
						// acceleration and speed set.
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
						if (Animator.CurrentAnimationName != GetIdleAnimName())
							PlayAnimation(GetIdleAnimName());
						SetWeaponIdle();

						UpdateTarget();
						TurnToFaceTarget();

						// A skipped dash leaves a zero timer, so the next attack is selected on
						// the first tick.
						_stateTimer = _hasSkippedLastAttack ? 0 : PauseSelectAttackDuration;
					}
					break;

				case FSM.StateStep.Tick:
					{
						UpdateTarget();
						TurnToFaceTarget();

						_stateTimer -= deltaTime;

						// Checked before the timer test so an interrupt picks a new attack on the
						// same tick.
						if (_isHurt && InterruptPauseOnHurt)
							_stateTimer = 0;

						if (_stateTimer <= 0)
							SelectAttack();
					}
					break;

				case FSM.StateStep.Exit:
					// The skip is used only once; the next pause gets its full duration again.
					_hasSkippedLastAttack = false;
					break;
			}
		}
		#endregion

		//State Machine logic - Walk & Slash
		#region States: Walk&Slash
		protected void StateWalkSlashStart(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						// Sets the pattern's time, swing and damage budgets that the later
						// walk-slash states check.
						_attackFullDurationTimer = WalkSlashMaxDuration;
						_attackCounter = 0;
						_attackStartingHPRatio = HPRatio;
						_attackHasMovedBack = false;
					}
					break;

				case FSM.StateStep.Tick:
					{
						// Hands over on the first tick; this state only exists to set the budgets
						// once per pattern.
						_fsm.ChangeState(AnubisBossStates.WalkSlashMove);
					}
					break;
			}
		}

		protected void StateWalkSlashMove(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						UpdateTarget();
						FaceTarget();

						//Select attack
						_selectedAttack = _primaryAttack;

						//Set the combat slot before anything
						CheckCombatSlots();

						_moveToEntity = _target;
						_moveIsToLeftOfEntity = _combatSlot == CombatSlotType.Left;
						// Returns whether the destination lies ahead, and the walk animation
						// chosen from it must stay consistent for the whole move.
						_moveIsForward = UpdateMoveToPositionTarget(_selectedAttack);
						_moveToPositionLast.X = Position.X; //To prevent going nowhere without a chance to fail safe

						PlayAnimation(GetWalkAnimName(_moveIsForward));

						BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, 0, 0);

						_moveToPositionFailsafeTimer = 0;
						SetWeaponIdle();
					}
					break;

				case FSM.StateStep.Tick:
					{
						_attackFullDurationTimer -= deltaTime;

						//Check if something drastic happened.
						if (_moveToEntity != GetTarget())
						{
							_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
							break;
						}

						//Another drastic change.
						var newIsForward = UpdateMoveToPositionTarget(_selectedAttack);
						// If the destination has moved to the other side or the boss no longer
						// faces the target, continuing would walk the wrong way, so the pattern
						// ends.
						if (newIsForward != _moveIsForward || !IsFacingTarget())
						{
							_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
							break;
						}

						var toTarget = _moveToPositionTarget.X - Position.X;
						var sign = Math.Sign(toTarget);

						// Walk speed is re-signed every tick, so the boss closes in on a target
						// that keeps moving.
						BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * sign, 0, 0);

						var targetReached = false;
						if (Math.Abs(toTarget) < _aiStats.MoveToPositionDistanceThreshold)
						{
							targetReached = true;
						}
						else if (_moveToPositionLast.X == Position.X)
						{
							_moveToPositionFailsafeTimer += deltaTime;
							if (_moveToPositionFailsafeTimer > 0.5f)
							{
								targetReached = true;
							}
						}

						if (targetReached)
						{
							_fsm.ChangeState(AnubisBossStates.WalkSlashAttack);
							break;
						}

						// Updated only when the walk goes on, so the stuck check always compares
						// against the previous tick.
						_moveToPositionLast.X = Position.X;
					}
					break;

				case FSM.StateStep.PostTick:
					{
						//clamp position
						if (BodyComponent.Position.X < ARENA_BUFFER_X)
						{
							BodyComponent.Position = BodyComponent.Position.WithX(ARENA_BUFFER_X);
						}
						else if (BodyComponent.Position.X > ARENA_WIDTH - ARENA_BUFFER_X)
						{
							BodyComponent.Position = BodyComponent.Position.WithX(ARENA_WIDTH - ARENA_BUFFER_X);
						}
					}
					break;
			}
		}

		protected void StateWalkSlashAttack(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						UpdateTarget();
						FaceTarget();

						// MaxSpeed is stopped here while the other motion values are left alone.
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
						ResetWeapon();

						var attackHeight = ShieldHeight.Low;
						if (WalkSlashRandomAttackHeight)
						{
							attackHeight = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f ? ShieldHeight.High : ShieldHeight.Low;
						}
						else
						{
							// Worked cases for a Paladin target: in the air for more than 0.4 s
							// gives None, which still plays the high swing; airborne for less
							// gives High; on the ground and crouching gives High; standing gives
							// Low. For any other target, more than 0.4 s airborne gives High,
							// otherwise Low.
							if (_lastValidTarget is Paladin paladin)
							{
								//If you just bumped on a platform, you're treated as being low.
								if (paladin.TimeOffGround > 0.4f)
								{
									attackHeight = ShieldHeight.None;
								}
								else
								{
									if (!paladin.IsOnGround)
									{
										attackHeight = ShieldHeight.High;
									}
									else
									{
										if (paladin.IsCrouching)
										{
											attackHeight = ShieldHeight.High;
										}
									}
								}
							}
							else
							{
								if (_lastValidTarget.TimeOffGround > 0.4f)
								{
									attackHeight = ShieldHeight.High;
								}
							}
						}

						if (attackHeight == ShieldHeight.Low)
						{
							PlayAnimation("Attacklow");
						}
						else
						{
							PlayAnimation("Attackhigh");
						}

						// The swing lasts exactly one play of its animation.
						_stateTimer = Animator.GetAnimationDuration(Animator.CurrentAnimationID);
						_attackCounter++;
					}
					break;

				case FSM.StateStep.Tick:
					{
						_attackFullDurationTimer -= deltaTime;

						// While hurt the swing timer is frozen, but the pattern's overall time
						// budget keeps running.
						if (!_isHurt)
						{
							_stateTimer -= deltaTime;
							if (_stateTimer <= 0)
							{
								bool endAttack = false;

								// Any of the three budgets ends the pattern. Example: with a 0.8
								// start HP ratio, MaxDamageTaken 0.1 and MaxAttacks 3, the pattern
								// ends after the third swing, or earlier once HPRatio is 0.7 or
								// less or the time runs out.
								if (_attackFullDurationTimer <= 0
									|| HPRatio <= _attackStartingHPRatio - WalkSlashMaxDamageTaken
									|| _attackCounter >= WalkSlashMaxAttacks)
								{
									endAttack = true;
								}

								if (endAttack)
								{
									_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
								}
								else
								{
									_fsm.ChangeState(AnubisBossStates.WalkSlashPostAttackWait);
								}
							}
						}
					}
					break;

				case FSM.StateStep.Exit:
					{
						// Clearing here lets the following wait offer one move-back again.
						_attackHasMovedBack = false;
					}
					break;
			}
		}

		protected void StateWalkSlashPostAttackWait(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
						if (Animator.CurrentAnimationName != GetIdleAnimName())
							PlayAnimation(GetIdleAnimName());
						SetWeaponIdle();

						UpdateTarget();
						TurnToFaceTarget();

						_stateTimer = WalkSlashPostAttackWaitDuration;
					}
					break;

				case FSM.StateStep.Tick:
					{
						UpdateTarget();
						TurnToFaceTarget();

						_attackFullDurationTimer -= deltaTime;
						_stateTimer -= deltaTime;

						if (_stateTimer <= 0)
						{
							// The swing count is not rechecked here; StateWalkSlashAttack already
							// stopped the pattern when it hit its limit.
							if (_attackFullDurationTimer <= 0
								|| HPRatio <= _attackStartingHPRatio - WalkSlashMaxDamageTaken)
							{
								_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
							}
							else
							{
								// Roughly a one-in-three chance of stepping back before the next
								// approach.
								if (!_attackHasMovedBack && ParisMath.GetRandom(BehaviorRandomizer) < 0.33f)
									_fsm.ChangeState(AnubisBossStates.WalkSlashMoveBack);
								else
									_fsm.ChangeState(AnubisBossStates.WalkSlashMove);
							}
						}
					}
					break;
			}
		}

		protected void StateWalkSlashMoveBack(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						UpdateTarget();
						FaceTarget();

						PlayAnimation("Walkhostile");
						// The walk animation plays reversed, so the boss keeps facing the target
						// while backing away.
						Animator.PlayReversed();

						BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, 0, 0);

						_moveToPositionFailsafeTimer = 0;
						// The destination is behind the facing direction: facing right at X = 300
						// with 48 pixels of distance gives a destination of 252.
						var invertXSign = IsFacingRight ? -1 : 1;
						_moveToPositionTarget.X = Position.X + WalkSlashMoveBackDistance * invertXSign;
						_moveToPositionLast.X = Position.X;
						SetWeaponIdle();
					}
					break;


				case FSM.StateStep.Tick:
					{
						_attackFullDurationTimer -= deltaTime;

						// Compared with the target that the last StateWalkSlashMove stored.
						if (_moveToEntity != GetTarget())
						{ //Check if something drastic happened.
							_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
							break;
						}

						var toTarget = _moveToPositionTarget.X - Position.X;
						var sign = Math.Sign(toTarget);
						BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * sign, 0, 0);

						var targetReached = false;

						if (Math.Abs(toTarget) < _aiStats.MoveToPositionDistanceThreshold)
						{
							targetReached = true;
						}
						else if (_moveToPositionLast.X == Position.X)
						{
							_moveToPositionFailsafeTimer += deltaTime;
							if (_moveToPositionFailsafeTimer > 0.5f)
							{
								targetReached = true;
							}
						}

						// Reaching the spot, or being stuck for over 0.5 s, ends the retreat. The
						// time and damage budgets then decide between the pause and a new
						// approach.
						if (targetReached)
						{
							if (_attackFullDurationTimer <= 0
								|| HPRatio <= _attackStartingHPRatio - WalkSlashMaxDamageTaken)
							{
								_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
							}
							else
							{
								_fsm.ChangeState(AnubisBossStates.WalkSlashMove);
							}
							break;
						}

						_moveToPositionLast.X = Position.X;
					}
					break;

				case FSM.StateStep.PostTick:
					{
						//clamp position
						if (BodyComponent.Position.X < ARENA_BUFFER_X)
						{
							BodyComponent.Position = BodyComponent.Position.WithX(ARENA_BUFFER_X);
						}
						else if (BodyComponent.Position.X > ARENA_WIDTH - ARENA_BUFFER_X)
						{
							BodyComponent.Position = BodyComponent.Position.WithX(ARENA_WIDTH - ARENA_BUFFER_X);
						}
					}
					break;

				case FSM.StateStep.Exit:
					{
						// Marks that this gap between swings already used its move-back.
						_attackHasMovedBack = true;
					}
					break;
			}
		}
		#endregion
		//State Machine logic - Dash & swipe
		#region States: DashAndSwipe
		protected void StateDashPrepare(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						// Stops all motion and rests the weapon while the dash destination is
						// worked out.
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
						if (Animator.CurrentAnimationName != GetIdleAnimName())
							PlayAnimation(GetIdleAnimName());
						SetWeaponIdle();
					}
					break;

				case FSM.StateStep.Tick:
					{
						UpdateTarget();

						//Select attack
						_selectedAttack = _secondaryAttack;

						//Set the combat slot before anything
						CheckCombatSlots();
						// The slot is swapped so the destination is on the opposite side of the
						// target from the slot that CheckCombatSlots picked, which makes the dash
						// run past the target.
						_combatSlot = (_combatSlot == CombatSlotType.Left) ? CombatSlotType.Right : CombatSlotType.Left; //Force wrong slot as we're going to do a dash, trust me

						_moveToEntity = _target;
						_moveIsToLeftOfEntity = _combatSlot == CombatSlotType.Left;
						_moveIsForward = UpdateMoveToPositionTarget(_selectedAttack);

						// A destination inside the buffer zone at either edge cancels the dash;
						// the pause then starts with a zero timer, and SelectAttack moves on to
						// the next rotation slot.
						if (_moveToPositionTarget.X > ARENA_BUFFER_X && _moveToPositionTarget.X < ARENA_WIDTH - ARENA_BUFFER_X)
						{
							_fsm.ChangeState(AnubisBossStates.DashAntic);
						}
						else //Pick another attack
						{
							_hasSkippedLastAttack = true;
							_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
						}
					}
					break;
			}
		}

		protected void StateDashAntic(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
						UpdateTarget();
						FaceTarget();

						// The charge sound and wind-up animation play while the boss keeps
						// tracking the target until the animation finishes.
						AudioManager.Singleton.PlaySound(DashChargeSound);

						PlayAnimation("Dashantic");
						SetWeaponIdle();
					}
					break;

				case FSM.StateStep.Tick:
					{
						UpdateTarget();
						FaceTarget();

						if (Animator.Finished)
						{
							_fsm.ChangeState(AnubisBossStates.Dash);
						}
					}
					break;
			}
		}

		protected void StateDash(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						UpdateTarget();
						FaceTarget();

						AudioManager.Singleton.PlaySound(DashStartSound);

						PlayAnimation("Dash");

						// The sign of the dash is fixed on entry. Only the destination is re-aimed
						// during the dash, never the direction of travel.
						var sign = Math.Sign(_moveToPositionTarget.X - Position.X);
						BodyComponent.Displacement.MaxSpeed = new Vector3(DashSpeed * sign, 0, 0);
						BodyComponent.Displacement.Acceleration = new Vector3(DashAcceleration, 0, 0);
					}
					break;

				case FSM.StateStep.Tick:
					{
						var targetReached = false;

						//Check if target got reached
						if (Math.Abs(_moveToPositionTarget.X - Position.X) < _aiStats.MoveToPositionDistanceThreshold)
						{
							targetReached = true;
						}

						//Check if target moved highly enough around us that we'd pass it to get to it
						var newMoveToPositionTargetX = 0f;
						var newIsForward = false;

						if (_moveIsToLeftOfEntity)
						{
							newMoveToPositionTargetX = _moveToEntity.Position.X - GetCombatSlotOffset(_selectedAttack);
							// The forward test uses the destination from before this tick's
							// update. If the answer differs from the one at the start, the boss
							// has already passed the point, so the dash ends.
							newIsForward = Position.X < _moveToPositionTarget.X;
						}
						else
						{
							newMoveToPositionTargetX = _moveToEntity.Position.X + GetCombatSlotOffset(_selectedAttack);
							newIsForward = Position.X > _moveToPositionTarget.X;
						}

						if (newIsForward != _moveIsForward)
						{
							targetReached = true;
						}

						// A re-aimed destination inside the edge buffers is discarded and the
						// previous one is kept.
						if (newMoveToPositionTargetX > ARENA_BUFFER_X && newMoveToPositionTargetX < ARENA_WIDTH - ARENA_BUFFER_X)
						{
							_moveToPositionTarget.X = newMoveToPositionTargetX;
						}

						if (targetReached)
						{
							// Snaps to the destination so the swipe always starts on the chosen
							// slot, even after an overshoot.
							Position = Position.WithX(_moveToPositionTarget.X);
							_fsm.ChangeState(AnubisBossStates.DashAttack);
						}
					}
					break;
			}
		}

		protected void StateDashAttack(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
						ResetWeapon();

						PlayAnimation("Dashswipe");
						// Stays true until the animation's "EndInterruptible" message.
						_canBeInterrupted = true;
					}
					break;

				case FSM.StateStep.Tick:
					{
						// The swipe ends when its animation finishes, or on a hurt while the
						// interrupt window is open.
						if (Animator.Finished || (_canBeInterrupted && _isHurt))
						{
							_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
						}
					}
					break;
			}
		}
		#endregion
		//State Machine logic - Air Attack
		#region States: Air Attack
		protected void StateAirAttackAntic(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
						SetWeaponIdle();

						// The jump waits for the wind-up animation; nothing is aimed yet.
						PlayAnimation("Jumpantic");
					}
					break;

				case FSM.StateStep.Tick:
					{
						if (Animator.Finished)
						{
							_fsm.ChangeState(AnubisBossStates.AirAttackJump);
						}
					}
					break;
			}
		}

		protected void StateAirAttackJump(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

						UpdateTarget();
						FaceTarget();

						AudioManager.Singleton.PlaySound(JumpSound);

						PlayAnimation("Jumpmid");
						_stateProgress = 0;
						_movementInitialPosition = Position2D;

						// Aiming uses the last valid target. Its X is clamped into [48, 576], so
						// the landing spot always stays inside the buffers.
						var playerTargetX = ParisMath.Clamp(_lastValidTarget.Position.X, ARENA_BUFFER_X, ARENA_WIDTH - ARENA_BUFFER_X);

						// Example: starting at (100, 177) with a target at X = 300 gives a delta
						// of (200, -60), because the hover Y is 177 - 60 = 117.
						_movementTargetPositionDelta = new Vector2(playerTargetX, FLOOR_POSITION_Y - AirAttackJumpHeight) - Position2D;
					}
					break;

				case FSM.StateStep.Tick:
					{
						UpdateTarget();
						FaceTarget();

						//Start air loop sound after jump sound
						if (!AudioManager.Singleton.IsSoundPlaying(JumpSound))
						{
							AudioManager.Singleton.PlaySound(FloatingSoundLoop);
						}

						_stateProgress += deltaTime / AirAttackJumpDuration;
						// Each axis scales its curve value by the full distance and keeps the
						// direction from the sign. With the delta above and a curve value of 0.5
						// at mid-jump, X is 100 + 100 = 200.
						var moveX = Math.Abs(_movementTargetPositionDelta.X) * AirAttackJumpCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1)) * Math.Sign(_movementTargetPositionDelta.X);
						var moveY = Math.Abs(_movementTargetPositionDelta.Y) * AirAttackJumpCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1)) * Math.Sign(_movementTargetPositionDelta.Y);
						Position2D = _movementInitialPosition + new Vector2(moveX, moveY);

						// At full progress the boss is at the hover point and the dive state takes
						// over.
						if (_stateProgress >= 1)
						{
							_fsm.ChangeState(AnubisBossStates.AirAttack);
						}
					}
					break;
			}
		}

		protected void StateAirAttack(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						// Physics takes over for the dive: speed starts at zero and builds up
						// toward AirAttackFallSpeed.
						BodyComponent.Displacement.Acceleration = new Vector3(0, AirAttackFallAcceleration, 0);
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = new Vector3(0, AirAttackFallSpeed, 0);
						ResetWeapon();
						// The dive cannot be blocked; Exit makes the weapon blockable again.
						_weaponDamageInfo.CanBeBlocked = false;

						AudioManager.Singleton.PlaySound(AirAttackSound);

						PlayAnimation("Airattack");
					}
					break;

				case FSM.StateStep.PostTick:
					{
						// The landing test runs after physics. Passing the floor snaps the body
						// back to it before the landing state starts.
						if (BodyComponent.Position.Y > FLOOR_POSITION_Y)
						{
							BodyComponent.Position = BodyComponent.Position.WithY(FLOOR_POSITION_Y);
							_fsm.ChangeState(AnubisBossStates.AirAttackPause);
						}
					}
					break;

				case FSM.StateStep.Exit:
					{
						_weaponDamageInfo.CanBeBlocked = true;
					}
					break;
			}
		}

		protected void StateAirAttackPause(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

						// The boss stays still until the landing animation ends, then returns to
						// the pause.
						PlayAnimation("AirattackLand");
					}
					break;

				case FSM.StateStep.Tick:
					{
						if (Animator.Finished)
						{
							_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
						}
					}
					break;
			}
		}
		#endregion
		//State Machine logic - Eject spell
		#region States: EjectSpell
		protected void StateEjectSpellCast(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

						UpdateTarget();
						FaceTarget();

						PlayAnimation("Ejectspellloop");
						// The charge lasts EjectSpellCastDuration seconds, with the charge sound
						// played every tick.
						_stateTimer = EjectSpellCastDuration;
					}
					break;

				case FSM.StateStep.Tick:
					{
						AudioManager.Singleton.PlaySound(ProjectileChargeSound);

						_stateTimer -= deltaTime;
						if (_stateTimer <= 0)
						{
							_fsm.ChangeState(AnubisBossStates.EjectSpellActive);
						}
					}
					break;
			}
		}

		protected void StateEjectSpellActive(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						// Clears any hit flag left from an earlier cast before a new projectile
						// exists.
						_hasHomingProjectileHitPaladin = false;

						UpdateTarget();
						// With no projectile spawned, the spell ends on its first tick because the
						// list is empty.
						if (_target is Paladin) //Do not create a homing spell for Squire/AI
						{
							AudioManager.Singleton.PlaySound(ProjectileShootSound); //Sound once at spell creation

							var fireballPosition = Position2D;
							// The projectile spawns at the animation's "SpawnPosition" anchor when
							// there is one; otherwise it spawns at the boss position.
							Animator.TryGetAnchorPointByName("SpawnPosition", ref fireballPosition);
							var projectile = (AnubisProjectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, ParisMath.ToVector3(fireballPosition), true, true);
							projectile.SetTarget(_target);
							projectile.Setup(EjectSpellProjectileLifespan, ParisMath.ToVector3(EjectSpellProjectileAcceleration), EjectSpellProjectileSpeed);
							_homingProjectiles.Add(projectile);
						}

						PlayAnimation("Ejectspellflick");
					}
					break;

				case FSM.StateStep.Tick:
					{
						// A first projectile that is dead but has not expired is taken as having
						// touched the target.
						if (_homingProjectiles.Count > 0 && _homingProjectiles[0].IsDead && !_homingProjectiles[0].HasExpired) //Eject the target player if it touched our homing projectile
						{
							UpdateTarget();
							// Only a non-authority side whose Paladin has control handles the hit
							// here and broadcasts the message. The authority side handles it in
							// ProcessMessage instead.
							if (_lastValidTarget.HasControl && _lastValidTarget is Paladin && !RecorderManager.Singleton.HasAuthority) //Do not recalculate when host is active
							{
								(_lastValidTarget as Paladin).ForcefulSquireEjection(EjectSpellPaladinPushedDuration, true);
								_lastValidTarget.Animator.PlaySpeed = 10;
								_hasHomingProjectileHitPaladin = true;
								SendMessageAll(HOMING_PROJECTILE_HIT_MESSAGE, null);
							}
						}

						// After the flick plays once, the boss holds its hostile idle pose while
						// the projectile is still flying.
						if (Animator.Finished && Animator.CurrentAnimationName == "Ejectspellflick")
						{
							PlayAnimation("Idlehostile");
						}

						UpdateTarget();
						TurnToFaceTarget();

						// The spell ends when there is no projectile or the first one has gone
						// inactive.
						if (_homingProjectiles.Count == 0 || (_homingProjectiles.Count > 0 && !_homingProjectiles[0].Active))
						{
							_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
							return;
						}
					}
					break;

				case FSM.StateStep.Exit:
					{
						// Every spawned projectile goes back to the pool, and the list is emptied
						// for the next cast.
						foreach (var projectile in _homingProjectiles)
						{
							projectile.Active = false; //Free/recycle the object
						}
						_homingProjectiles.Clear(); //Remove references
					}
					break;
			}
		}
		#endregion
		//State Machine logic - Stomp attack
		#region States: Stomp
		protected void StateStomp(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						BodyComponent.Displacement.Acceleration = Vector3.Zero;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

						UpdateTarget();
						FaceTarget();

						// Cleared so the fall ticking in Tick waits for this animation's "Stomp"
						// message.
						_hasStomped = false;

						PlayAnimation("Crumblingstomp");
					}
					break;

				case FSM.StateStep.Tick:
					{
						if (Animator.Finished)
						{
							// The wait starts when the animation ends, while the blocks may still
							// be falling from the stomp message.
							_fsm.ChangeState(AnubisBossStates.StompWaitFall);
						}
					}
					break;
			}
		}

		protected void StateStompWaitFall(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						if (Animator.CurrentAnimationName != GetIdleAnimName())
							PlayAnimation(GetIdleAnimName());

						UpdateTarget();
						TurnToFaceTarget();

						// Blocks stay fallen for StompWaitDuration seconds before they are
						// restored.
						_stateTimer = StompWaitDuration;
					}
					break;

				case FSM.StateStep.Tick:
					{
						UpdateTarget();
						TurnToFaceTarget();

						_stateTimer -= deltaTime;
						if (_stateTimer <= 0)
						{
							// The block reset runs at the end of the next Tick, and the boss
							// returns to the pause at the same time.
							_resetBlocksPostTick = true;
							_fsm.ChangeState(AnubisBossStates.PauseSelectAttack);
						}
					}
					break;

				case FSM.StateStep.Exit:
					{
						// Stops Tick from ticking block falls, even if some blocks are still
						// pending.
						_hasStomped = false;
					}
					break;
			}
		}
		#endregion

		protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateDying(stateStep, deltaTime);

			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					// On death the catwalk is restored on the next Tick, and any fall still in
					// progress stops.
					_resetBlocksPostTick = true; //Will also disable _hasStomped logic, as if it never happened.
					_hasStomped = false;
					break;
			}
		}

		/////////////////////////////////////////////////////////////////////////////////////////////////
		#region Crumbling Spike data container
		private class CrumblingBlockData
		{
			/// <summary>
			/// The scene block this entry controls. Its index in the sorted list sets its fall
			/// delay.
			/// </summary>
			public CrumblingBlock Block;
			/// <summary>
			/// Seconds left before the block is told to fall. It only counts down while the block
			/// reports CanFall.
			/// </summary>
			public float FallTimer;

			public CrumblingBlockData(CrumblingBlock block)
			{
				Block = block;
			}

			public void Reset(float timeBeforeFalling)
			{
				// The timer is set before the block is restored, so the new delay applies to the
				// block's next fall.
				FallTimer = timeBeforeFalling;
				Block.Reset();
				// These writes follow Block.Reset() so the block ends up active, independent of
				// screen visibility and at its initial position.
				Block.Active = true; //Stage collider cache data may override this
				Block.ActivateByScreenVisibility = false; //Stage collider cache data may override this
				Block.Position = Block.InitialPosition;
				Block.SetPassive();
			}

			///<summary> True if the block has fallen / is crumbling, false otherwise</summary>
			public bool FallTick(float deltaTime)
			{
				// Only a block that can still fall counts down, and Fall is called each tick once
				// the timer reaches zero.
				var isBlockPending = Block.CanFall;
				if (isBlockPending)
				{
					FallTimer -= deltaTime;
					if (FallTimer <= 0)
						Block.Fall();
				}

				// A block counts as still busy while it is waiting to fall or while it is
				// crumbling. Tick ends the stomp effect when every block reports false.
				return isBlockPending || Block.IsCrumbling;
			}

			/// <summary>
			/// Orders blocks by ascending X of their current position. Init sorts with it before
			/// any block has moved.
			/// </summary>
			public static int ComparePositions(CrumblingBlockData a, CrumblingBlockData b)
			{
				var aPosition = a.Block.Position;
				return aPosition.X.CompareTo(b.Block.Position.X);
			}
		}
		#endregion
	}
}
