/*
 * Drives the head of the giant serpent form of the Pazuzu boss. A finite-state machine picks
 * attacks from one of two fixed cycles. Each Start method chooses an origin and side, resets the
 * movement timers through StartMovement and changes state. Each state's update then calls
 * ApplyMovement, which asks the owning PazuzuBoss for the head's offset (segment 0) at the current
 * timers. Body parts spawned from a pool hold indices 1 to BodyPartCount and are placed through
 * the same GetMovementOffset. SetupOwner must run before any Start method, since those read the
 * boss without a null check, and it also routes damage to the boss's health.
 */
using Microsoft.Xna.Framework;
using Paris;
using Paris.Combat;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Effects;
using Paris.System.FSM;
using System;
using System.ComponentModel;
using System.IO;

namespace Paris.Game.Actor
{
	public class PazuzuGiantHead : SegmentedEnemy
	{
		#region Constants

		private const float TURN_DELAY = 0.1f;
		/// <summary>
		/// Seconds the head hovers at the top of an IdleThenPlunge or PreDeathPlunge. StatePlunge
		/// only starts counting this once the 0.2 s scale-in has completed.
		/// </summary>
		private const float IDLE_BEFORE_PLUNGE_DURATION = 3.0f;
		/// <summary>
		/// Coil rolls start this many units beyond the left or right playfield edge, so the roll
		/// enters from offscreen.
		/// </summary>
		private const float OFFSCREEN_MARGIN = 80.0f;

		private static readonly Vector3 PLUNGE_ATTACK_START_SPEED =
			new Vector3(-80.0f, -250.0f, 0.0f);
		private static readonly Vector3 PLUNGE_ATTACK_MAX_SPEED =
			new Vector3(120.0f, 350.0f, 0.0f);
		private static readonly Vector3 PLUNGE_ATTACK_ACCEL =
			new Vector3(650.0f, 700.0f, 0.0f);

		/// <summary>
		/// Started on every segment's PaletteFlashEffect when the giant intro begins.
		/// </summary>
		private static readonly PaletteFlashAnimation APPEAR_PALETTE_FLASH =
			new PaletteFlashAnimation(0.02f, new Color[][]{
				new Color[]{
					new Color(0x00, 0x00, 0x00),
					new Color(0x00, 0x00, 0x00),
					new Color(0x00, 0x00, 0x00),
					new Color(0x00, 0x00, 0x00),
				},
				new Color[]{
					new Color(0xFF, 0x6F, 0x4F),
					new Color(0xFF, 0x6F, 0x4F),
					new Color(0xFF, 0x6F, 0x4F),
					new Color(0xFF, 0x6F, 0x4F),
				},
				new Color[]{
					new Color(0x8F, 0x07, 0x00),
					new Color(0xDF, 0x17, 0x00),
					new Color(0xFF, 0x6F, 0x4F),
					new Color(0xFF, 0xC7, 0xCF),
				},
				new Color[]{
					new Color(0xDF, 0x17, 0x00),
					new Color(0xFF, 0x6F, 0x4F),
					new Color(0xFF, 0xCF, 0x97),
					new Color(0xEF, 0xEF, 0xEF),
				},
				new Color[]{
					new Color(0xDF, 0x17, 0x00),
					new Color(0xFF, 0x6F, 0x4F),
					new Color(0xFF, 0xCF, 0x97),
					new Color(0xEF, 0xEF, 0xEF),
				},
				new Color[]{
					new Color(0xBF, 0x47, 0x00),
					new Color(0xFF, 0x87, 0x00),
					new Color(0xF7, 0xE7, 0x97),
					new Color(0xEF, 0xEF, 0xEF),
				},
			});

		#endregion

		#region Enums

		/// <summary>
		/// Count doubles as the "no attack chosen yet" value of _currentAttackType. PreDeathPlunge
		/// appears in neither sequence; NextAttack substitutes it only when a pre-death has been
		/// requested.
		/// </summary>
		private enum AttackTypes
		{
			IdleThenPlunge,
			PreDeathPlunge,
			QuickPlunge,
			Sting,
			RollOrDrop,
			WingPush,
			FireDrop,
			CoilRoll,
			WingPushAndRoll,
			Count,
		}

		/// <summary>
		/// Cast to byte when passed to the FSM. No handler for PreDeath is added in AddStates;
		/// StateDying only compares the previous state against it.
		/// </summary>
		private enum PazuzuGiantHeadStates : int
		{
			CoilRoll = 10,
			FireDrop,
			ScorpionSting,
			Plunge,
			WingPush,
			WingPushAndRoll,
			GiantIntro,
			PreDeath,
			Count
		}

		#endregion

		#region Attack sequences

		/// <summary>
		/// Nine-step cycle used outside the Desperate phase. NextAttack wraps the index to 0 after
		/// the last entry, so step ten is IdleThenPlunge again.
		/// </summary>
		private static readonly AttackTypes[] ATTACK_SEQUENCE_NORMAL = new AttackTypes[]
		{
			AttackTypes.IdleThenPlunge,
			AttackTypes.QuickPlunge,
			AttackTypes.QuickPlunge,
			AttackTypes.Sting,
			AttackTypes.QuickPlunge,
			AttackTypes.QuickPlunge,
			AttackTypes.Sting,
			AttackTypes.RollOrDrop,
			AttackTypes.WingPush,
		};

		/// <summary>
		/// Eleven-step cycle used in the Desperate phase. The first NextAttack after the phase
		/// changes restarts at index 0 instead of carrying over the normal cycle's position.
		/// </summary>
		private static readonly AttackTypes[] ATTACK_SEQUENCE_ENRAGED = new AttackTypes[]
		{
			AttackTypes.QuickPlunge,
			AttackTypes.Sting,
			AttackTypes.QuickPlunge,
			AttackTypes.FireDrop,
			AttackTypes.QuickPlunge,
			AttackTypes.WingPush,
			AttackTypes.QuickPlunge,
			AttackTypes.Sting,
			AttackTypes.QuickPlunge,
			AttackTypes.CoilRoll,
			AttackTypes.WingPushAndRoll,
		};

		#endregion

		/// <summary>
		/// Also sizes both object pools created in Init.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
		[Category("Class")]
		[Description("Number of body parts to put behind the head")]
		public int BodyPartCount { get; set; } = 32;

		#region Fields

		/// <summary>
		/// Null until SetupOwner. IsEnraged and GetRenderPriority check for null; the Start methods
		/// dereference it directly.
		/// </summary>
		PazuzuBoss _boss;
		/// <summary>
		/// Captured once, before the first base.Init, so a later Init cannot capture the boss stat
		/// that SetupOwner installs in its place.
		/// </summary>
		IHealthStat _defaultHealthStat = null;
		/// <summary>
		/// Set by StartPreDeath and consumed by the next NextAttack, which turns it into
		/// _preDeathActive. While it is set, Tick runs at triple speed.
		/// </summary>
		bool _preDeathRequested = false;
		/// <summary>
		/// Makes the next plunge stop at the top of its rise and call Boss.FinishPreDeath instead
		/// of attacking.
		/// </summary>
		bool _preDeathActive = false;
		ParticleSystem _windParticleSystem = new ParticleSystem();
		string _windParticlePath = "";

		/// <summary>
		/// Mode, origin and the two timers are the full input to the boss's offset functions, so
		/// the head and every body part derive their positions from this shared state.
		/// </summary>
		PazuzuBoss.MovementModes _movementMode;
		Vector2 _movementOrigin;
		float _movementTimer;
		float _movementOutroTimer;
		float _partDepth;
		bool _wasEnraged;

		/// <summary>
		/// True means the last side-based attack came from the right. Plunge, coil roll, fire drop
		/// and wing push flip it each time. Reset sets it to true, so the first plunge comes from
		/// the left.
		/// </summary>
		bool _attackSidePrevious;
		int _attackSequenceIndex;
		/// <summary>
		/// Seeded randomly in SetupOwner and toggled after each RollOrDrop, so consecutive
		/// RollOrDrop steps alternate between coil roll and fire drop.
		/// </summary>
		bool _attackRollOrDropChoice;
		AttackTypes _currentAttackType = AttackTypes.Count;
		bool _attackStarted;
		bool _attackFinished;
		/// <summary>
		/// Written by StartPlunge. StateIdle also reads it as the delay before the first attack.
		/// Since Reset zeroes it, the first Idle update calls NextAttack straight away.
		/// </summary>
		float _attackWaitDuration;
		float _attackWaitTimer;
		int _wingAttackLoopCount;
		int _fireDropCounter;
		/// <summary>
		/// Timers for the hover before a waiting plunge. The wave timer feeds the offset; the scale
		/// timer and direction build the 0..1 scale factor in GetMovementOffset.
		/// </summary>
		float _idleWaveTimer;
		float _idleScaleTimer;
		bool _idleScaleDirection;
		bool _wasVisibleOnScreen;
		/// <summary>
		/// Armed by StartScorpionSting and cleared once the tail first becomes visible, so the
		/// warning plays at most once per sting.
		/// </summary>
		bool _shouldStingerPlayWarningSound;

		#endregion

		#region Accessors

		public PazuzuBoss Boss
		{
			get { return _boss; }
		}

		[ParticlePathAttribute]
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
		[Category("Class")]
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
				// An empty path leaves the current particle project loaded. Any other path unloads
				// it and loads, initialises and resets the new one.
				if (!String.IsNullOrEmpty(_windParticlePath))
				{
					_windParticleSystem.Uninit();
					_windParticleSystem.Project = ContextManager.Singleton.LoadContent<ParticleSystemProject>(_windParticlePath);
					_windParticleSystem.Init();
					_windParticleSystem.Reset();
				}
			}
		}

		public bool IsEnraged
		{
			get
			{
				// Enraged only while an owner exists and is in its Desperate phase.
				return _boss != null && Boss.CurrentPhase == PazuzuBoss.PhaseTypes.Desperate;
			}
		}

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
		[Category("Instance")]
		[Description("Movement zone for the serpent.")]
		public Rectangle MovementZone { get; set; } =
			new Rectangle(-128, -64, 256, 128);

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
		[Category("Instance")]
		[Description("Movement speed for the serpent.")]
		public float MovementAngularSpeed { get; set; } = 2f;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
		[Category("Instance")]
		[Description("Movement speed for the serpent.")]
		public float MovementAccel { get; set; } = 150f;
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
		[Category("Instance")]
		[Description("Movement speed for the serpent.")]
		public float MovementMaxSpeed { get; set; } = 50f;

		public override bool SpawnDefaultVFXOnDeath =>
			false;

		#endregion

		public override void Init()
		{
			_canThink = false;

			// SetupOwner replaces the health stat with the boss, so this guard keeps a repeated
			// Init from capturing the boss instead of the head's own stat.
			if (_defaultHealthStat == null)
			{
				_defaultHealthStat = _damageTaker.HealthStat;
			}

			base.Init();

			_windParticleSystem.Init();

			#region No Pushback

			// Pushback is disabled because the position comes entirely from the movement offsets
			// every frame.
			_pushback.CanBePushedBack = false;
			_pushback.CanPushbackBeMirrored = false;

			#endregion

			#region Pooling

			// Fireballs share the body part count as their pool size. A fire drop spawning more
			// than that depends on the pool's behaviour when it runs dry.
			GameObjectPoolManager.Singleton.AddPool(
				"Boss\\RavenousCity\\PazuzuGiantBodyPart", BodyPartCount);
			GameObjectPoolManager.Singleton.AddPool(
				"Boss\\RavenousCity\\PazuzuFireball", BodyPartCount);

			#endregion
		}

		public override void Uninit()
		{
			base.Uninit();

			// The particle project is dropped so a later WindParticlePath set or Init starts from
			// a clean system.
			_windParticleSystem.Uninit();
			_windParticleSystem.Project = null;
		}

		protected override void AddStates()
		{
			base.AddStates();

			// Adds one handler per attack-driven state. The byte values come from
			// PazuzuGiantHeadStates.
			_fsm.AddState(new FSM.State(StateCoilRoll));
			_fsm.AddState(new FSM.State(StateFireDrop));
			_fsm.AddState(new FSM.State(StateScorpionSting));
			_fsm.AddState(new FSM.State(StatePlunge));
			_fsm.AddState(new FSM.State(StateWingPush));
			_fsm.AddState(new FSM.State(StateWingPushAndRoll));
			_fsm.AddState(new FSM.State(StateGiantIntro));
		}

		public override void SetupSegmentNodes()
		{
			base.SetupSegmentNodes();

			// Body parts take indices starting at 1 because index 0 is the head itself in
			// GetMovementOffset.
			for (int i = 0; i < BodyPartCount; i++)
			{
				PazuzuGiantBodyPart obj =
					(PazuzuGiantBodyPart)GameObjectPoolManager.Singleton.SpawnObject(
						"Boss\\RavenousCity\\PazuzuGiantBodyPart", InitialPosition, true, true);
				obj.SetupSegment(this, i + 1);
				SegmentNodes.Add(obj);
			}
		}

		public override void Reset()
		{
			// Runs before base.Reset, so the owner link and the health stat are already back to
			// their defaults when the base reset runs.
			ClearOwner();

			base.Reset();

			_preDeathRequested = false;
			_preDeathActive = false;
            _weaponDamageInfo.NullifyAttack();

			// Physics displacement and level collision are turned off because ApplyMovement writes
			// the position directly.
			if (BodyComponent != null)
			{
				BodyComponent.Displacement.ResetSpeed();
				BodyComponent.Displacement.Enabled = false;
				BodyComponent.CollideWithTiles = PlayfieldFlag.None;
				BodyComponent.CollisionMask &= ~CollisionFlag.Level;
			}

			// The wind particles are recentred on the head and their emitters stopped, so a wing
			// push left mid-emit doesn't carry over.
			_windParticleSystem.InitialPosition = ((GameObject2d)this).Position.ToVector2();
			_windParticleSystem.Position = ((GameObject2d)this).Position.ToVector2();
			_windParticleSystem.Reset();
			_windParticleSystem.StopEmitters();

			_attackSequenceIndex = 0;
			_currentAttackType = AttackTypes.Count;
			_attackWaitDuration = 0;
			_attackSidePrevious = true;
			_wasEnraged = false;
			_shouldStingerPlayWarningSound = false;

			// Entering Idle with _attackWaitDuration at zero makes the first update start the
			// attack cycle.
			_fsm.SetState(CharacterStates.Idle);
		}

		public override void RenderEditor()
		{
			base.RenderEditor();
			if (Selected)
			{
				// In the editor, draws the movement zone offset by the object's position, only
				// while the object is selected.
				Renderer.Singleton.DrawRectangle(
					MovementZone.OffsetExt(((GameObject2d)this).Position),
					Color.Green, 0.0f, false);
			}
		}

		/// <summary>
		/// Overridden with no body, so the base handling for leaving the scene does not run for the
		/// head.
		/// </summary>
		public override void OnMovedOutsideScene()
		{
		}

		public void ClearOwner()
		{
			_boss = null;
			// Restores the health stat captured in Init, so damage stops going to the boss.
			_damageTaker.HealthStat = _defaultHealthStat;
		}

		public void SetupOwner(PazuzuBoss owner)
		{
			_boss = owner;
			// The boss itself becomes the health stat, so hits on the head reduce the boss's
			// shared health.
			_damageTaker.HealthStat = owner;
			_attackRollOrDropChoice = ParisMath.GetRandom(Boss.BehaviorRandomizer) < 0.5f;
		}

		private void StartMovement(
			PazuzuBoss.MovementModes movementMode,
			Vector2 origin,
			bool horizontalFlip)
		{
			// All timers restart at zero, so every attack's offset curve starts from its
			// beginning.
			_movementMode = movementMode;
			_movementOrigin = origin;
			_movementTimer = 0.0f;
			_movementOutroTimer = 0.0f;
			_idleWaveTimer = 0.0f;
			_idleScaleTimer = 0.0f;
			_idleScaleDirection = false;
			((GameObject2d)this).HorizontalFlipped = horizontalFlip;

			// The head and every body part are placed immediately, so the chain doesn't show one
			// frame at its old positions before the next update.
			ApplyMovement();
			foreach (ISegmentedEnemyNode node in SegmentNodes)
			{
				PazuzuGiantBodyPart bodyPart = node as PazuzuGiantBodyPart;
				if (bodyPart != null)
				{
					bodyPart.ApplyMovement();
				}
			}
		}

		/// <summary>
		/// The head passes 0 and body parts pass their own index. The direction argument is -1 when
		/// flipped and 1 otherwise. For plunge, the last argument is a 0..1 scale factor. While
		/// rising it grows over 0.2 s: at 0.1 s it is 0.5. Once the direction flips it shrinks over
		/// 0.12 s: at 0.06 s it is again 0.5. Modes not listed return a default PartOffset.
		/// </summary>
		public PazuzuBoss.PartOffset GetMovementOffset(int segmentIndex)
		{
			switch (_movementMode)
			{
				case PazuzuBoss.MovementModes.Plunge:
					return Boss.GetPlungeOffset(
						_movementOrigin,
						_movementTimer,
						segmentIndex,
						((GameObject2d)this).HorizontalFlipped ? -1 : 1,
						_idleWaveTimer,
						_idleScaleDirection
							? 1.0f - ParisMath.Clamp(_idleScaleTimer / 0.12f, 0.0f, 1.0f)
							: ParisMath.Clamp(_idleScaleTimer / 0.2f, 0.0f, 1.0f));
				case PazuzuBoss.MovementModes.CoilRoll:
					return Boss.GetCoilRollOffset(
						_movementOrigin,
						_movementTimer,
						segmentIndex,
						((GameObject2d)this).HorizontalFlipped ? -1 : 1);
				case PazuzuBoss.MovementModes.FireDrop:
					return Boss.GetFireDropMovementOffset(
						_movementOrigin,
						_movementTimer,
						segmentIndex,
						((GameObject2d)this).HorizontalFlipped ? -1 : 1);
				case PazuzuBoss.MovementModes.WingPush:
					return Boss.GetWingPushOffset(
						_movementOrigin,
						_movementTimer,
						segmentIndex,
						((GameObject2d)this).HorizontalFlipped ? -1 : 1,
						_movementOutroTimer);
				case PazuzuBoss.MovementModes.ScorpionSting:
					return Boss.GetScorpionStingOffset(
						_movementOrigin,
						_movementTimer,
						segmentIndex,
						((GameObject2d)this).HorizontalFlipped ? -1 : 1,
						_movementOutroTimer);
				case PazuzuBoss.MovementModes.GiantIntro:
					return Boss.GetGiantIntroOffset(_movementOrigin, _movementTimer, segmentIndex, _idleWaveTimer);
			}
			return new PazuzuBoss.PartOffset();
		}

		public void ApplyMovement()
		{
			PazuzuBoss.PartOffset offset = GetMovementOffset(0);
			// An offset that is not Valid leaves the position, depth and flips untouched.
			if (offset.Valid)
			{
				((GameObject2d)this).Position = offset.Position.ToVector3();
				_partDepth = offset.Depth;
				((GameObject2d)this).HorizontalFlipped = offset.HorizontalFlipped;
				VerticalFlipped = offset.VerticalFlipped;
			}
		}

		/// <summary>
		/// Takes the side opposite the previous attack. The origins mirror each other horizontally.
		/// With a 384x224 playfield and GiantIdleOffset (64, 40), left is (64, 184) and right is
		/// (320, 184).
		/// </summary>
		public void StartPlunge(float waitDuration)
		{
			bool sideSelected = !_attackSidePrevious;
			Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;
			Vector2 leftOrigin = new Vector2(
				_boss.GiantIdleOffset.X,
				playfieldSize.Y - _boss.GiantIdleOffset.Y);
			Vector2 rightOrigin = new Vector2(
				playfieldSize.X - _boss.GiantIdleOffset.X,
				playfieldSize.Y - _boss.GiantIdleOffset.Y);

			StartMovement(
				PazuzuBoss.MovementModes.Plunge,
				sideSelected ? rightOrigin : leftOrigin,
				sideSelected);
			_fsm.ChangeState((byte)PazuzuGiantHeadStates.Plunge);
			_attackSidePrevious = sideSelected;
			// Zero gives an immediate plunge. A positive value makes StatePlunge hover for that
			// long at the top before attacking.
			_attackWaitDuration = waitDuration;
		}

		public void StartCoilRoll()
		{
			bool sideSelected = !_attackSidePrevious;
			Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;
			// Both origins sit OFFSCREEN_MARGIN outside the playfield at the same height,
			// CoilRollBaseY above the bottom.
			Vector2 leftOrigin = new Vector2(-OFFSCREEN_MARGIN, playfieldSize.Y - _boss.CoilRollBaseY);
			Vector2 rightOrigin = new Vector2(playfieldSize.X + OFFSCREEN_MARGIN, playfieldSize.Y - _boss.CoilRollBaseY);

			StartMovement(
				PazuzuBoss.MovementModes.CoilRoll,
				sideSelected ? rightOrigin : leftOrigin,
				sideSelected);
			_fsm.ChangeState((byte)PazuzuGiantHeadStates.CoilRoll);
			_attackSidePrevious = sideSelected;
		}

		public void StartFireDrop()
		{
			bool sideSelected = !_attackSidePrevious;
			Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;
			// The origin is always the horizontal centre; only the flip, and so the direction,
			// alternates.
			StartMovement(
				PazuzuBoss.MovementModes.FireDrop,
				new Vector2(playfieldSize.X / 2.0f, playfieldSize.Y - _boss.FireDropBaseY),
				sideSelected);
			_fsm.ChangeState((byte)PazuzuGiantHeadStates.FireDrop);
			_attackSidePrevious = sideSelected;
		}

		public void StartWingPush()
		{
			bool sideSelected = !_attackSidePrevious;
			Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;
			StartMovement(
				PazuzuBoss.MovementModes.WingPush,
				new Vector2(playfieldSize.X / 2.0f, playfieldSize.Y - _boss.WingPushBaseY),
				sideSelected);
			_fsm.ChangeState((byte)PazuzuGiantHeadStates.WingPush);
			_attackSidePrevious = sideSelected;
		}

		public void StartGiantIntro()
		{
			// Starts from the current position and facing, and leaves _attackSidePrevious alone.
			StartMovement(
				PazuzuBoss.MovementModes.GiantIntro,
				Position2D,
				((GameObject2d)this).HorizontalFlipped);
			_fsm.ChangeState((byte)PazuzuGiantHeadStates.GiantIntro);
		}

		private float GetStingOriginX(float targetX, bool sideSelected)
		{
			// Offsets the origin 32 units to the side the sting comes from. A target at x = 200
			// with sideSelected true gives 168.
			return targetX + (sideSelected ? -1 : 1) * 32.0f;
		}

		public void StartScorpionSting()
		{
			// Side is random instead of alternating. With no target the sting aims at the
			// playfield centre.
			bool sideSelected = ParisMath.GetRandom(Boss.BehaviorRandomizer) < 0.5f;
			Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;
			_target = GetTarget();
			float targetX =
				_target != null
					? _target.Position.X
					: playfieldSize.X / 2.0f;
			float originX = GetStingOriginX(targetX, sideSelected);
			// A 40-unit margin keeps the sting inside the playfield. A target at x = 30 gives
			// origin 40 and forces side true. The right-hand check runs second, so it wins if both
			// apply.
			if (originX < 40.0f || targetX < 40.0f)
			{
				originX = 40.0f;
				sideSelected = true;
			}
			if (originX > playfieldSize.X - 40.0f || targetX > playfieldSize.X - 40.0f)
			{
				originX = playfieldSize.X - 40.0f;
				sideSelected = false;
			}

			_shouldStingerPlayWarningSound = true;
			_boss.StartScorpionSting();
			StartMovement(
				PazuzuBoss.MovementModes.ScorpionSting,
				new Vector2(originX, playfieldSize.Y - _boss.ScorpionStingBaseY),
				sideSelected);
			_fsm.ChangeState((byte)PazuzuGiantHeadStates.ScorpionSting);
		}

		public void NextAttack()
		{
			// Chooses the cycle from the current phase.
			AttackTypes[] sequence = IsEnraged ? ATTACK_SEQUENCE_ENRAGED : ATTACK_SEQUENCE_NORMAL;

			if (_wasEnraged != IsEnraged)
			{
				_wasEnraged = IsEnraged;
				_attackSequenceIndex = 0;
			}

			if (_attackSequenceIndex >= sequence.Length)
			{
				_attackSequenceIndex = 0;
			}

			_currentAttackType = sequence[_attackSequenceIndex];

			// Read after the sequence entry, so a pending pre-death replaces whatever step was
			// due, while the index below still advances past that step.
			if (_preDeathRequested)
			{
				_currentAttackType = AttackTypes.PreDeathPlunge;
				_preDeathRequested = false;
				_preDeathActive = true;
			}

			switch (_currentAttackType)
			{
				case AttackTypes.IdleThenPlunge:
					StartPlunge(IDLE_BEFORE_PLUNGE_DURATION);
					break;
				case AttackTypes.PreDeathPlunge:
					StartPlunge(IDLE_BEFORE_PLUNGE_DURATION);
					break;
				case AttackTypes.FireDrop:
					StartFireDrop();
					break;
				case AttackTypes.CoilRoll:
					StartCoilRoll();
					break;
				case AttackTypes.RollOrDrop:
					if (_attackRollOrDropChoice)
					{
						StartCoilRoll();
					}
					else
					{
						StartFireDrop();
					}
					// Toggled only when RollOrDrop is reached, so the choice alternates across
					// cycles of the normal sequence.
					_attackRollOrDropChoice = !_attackRollOrDropChoice;
					break;
				case AttackTypes.QuickPlunge:
					StartPlunge(0);
					break;
				case AttackTypes.Sting:
					StartScorpionSting();
					break;
				case AttackTypes.WingPush:
					StartWingPush();
					break;
				// Starts the same wing push as WingPush.
				case AttackTypes.WingPushAndRoll:
					StartWingPush();
					break;
			}

			_attackSequenceIndex++;
		}

		#region Events

		public override float GetRenderPriority()
		{
			// Without an owner or segment owner the base priority is used. Otherwise the boss
			// orders the head by the depth from its last offset.
			if (Boss == null || SegmentOwner == null)
			{
				return base.GetRenderPriority();
			}

			return Boss.GetPartPriority(_partDepth, SegmentIndex);
		}

		public override void Tick(float deltaTime)
		{
			// While a pre-death is pending, the head's states and the wind particles advance at
			// triple speed, which hurries the current attack to its end.
			if (_preDeathRequested)
			{
				deltaTime *= 3.0f;
			}

			base.Tick(deltaTime);

			_windParticleSystem.Tick(deltaTime);
		}

		public override void Render()
		{
			base.Render();

			_windParticleSystem.Render();
		}

		public void StartPreDeath()
		{
			_preDeathRequested = true;

			// Every segment stops hurting and being hurt as soon as the pre-death is requested.
			foreach (ISegmentedEnemyNode node in SegmentNodes)
			{
				node.Enemy.CanBeHurt = false;
				node.Enemy.CanDoDamage = false;
			}
		}

		#endregion

		#region States

		protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Init:
					PlayAnimation("Idle", false);
					_localTimer = 0;
					break;
				case FSM.StateStep.Update:
					_localTimer += deltaTime;
					// Compares against the wait set by the last StartPlunge; after Reset that is
					// zero.
					if (_localTimer >= _attackWaitDuration)
					{
						NextAttack();
					}
					break;
			}
		}

		private void StateCoilRoll(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Init:
					PlayAnimation("Lean", false);
					_partDepth = 0.0f;
					break;
				case FSM.StateStep.Update:
					// The position is applied before the timer advances, so each frame shows the
					// offset for the time at the start of the frame.
					ApplyMovement();
					_movementTimer += deltaTime;

					Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;
					// The roll ends only once the whole body is offscreen and the head has passed
					// the edge it is moving toward.
					if (!IsAnySegmentVisibleOnScreen)
					{
						if (!((GameObject2d)this).IsFacingRight && ((GameObject2d)this).Position.X < 0.0f
						    || ((GameObject2d)this).IsFacingRight && ((GameObject2d)this).Position.X > playfieldSize.X)
						{
							NextAttack();
						}
					}
					break;
			}
		}

		private void StateFireDrop(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Init:
					PlayAnimation("Idle", false);
					// The first fireball waits FireDropProjectileInitialDelay; later ones use
					// FireDropProjectileInterval.
					_localTimer = Boss.FireDropProjectileInitialDelay;
					_fireDropCounter = 0;
					_wasVisibleOnScreen = false;
					break;
				case FSM.StateStep.Update:
					Vector3 oldPosition = ((GameObject2d)this).Position;
					ApplyMovement();
					// The animation follows vertical motion: Plunge while moving down the screen
					// (increasing Y), Idle while moving up, unchanged when level.
					if (oldPosition.Y < ((GameObject2d)this).Position.Y && Animator.CurrentAnimationName != "Plunge")
					{
						PlayAnimation("Plunge", false);
					}
					else if (oldPosition.Y > ((GameObject2d)this).Position.Y && Animator.CurrentAnimationName != "Idle")
					{
						PlayAnimation("Idle", false);
					}
					_movementTimer += deltaTime;

					_localTimer -= deltaTime;
					// Spawning stops after FireDropProjectileCount fireballs, or as soon as a
					// pre-death is requested.
					if (_localTimer <= 0.0f
						&& _fireDropCounter < Boss.FireDropProjectileCount
						&& !_preDeathRequested)
					{
						EnemyProjectile projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(
							"Boss\\RavenousCity\\PazuzuFireball",
							((GameObject2d)this).Position, true, true);
						// Each fireball falls straight down from the head, accelerating up to
						// FireDropProjectileFallMaxSpeed, and is limited to 5 seconds.
						projectile.Throw(
							Boss.FireDropProjectileFallAccel * Vector3.UnitY,
							Vector3.Zero,
							Boss.FireDropProjectileFallMaxSpeed * Vector3.UnitY);
						projectile.TimeLimit = 5.0f;
						_localTimer = Boss.FireDropProjectileInterval;
						++_fireDropCounter;

						AudioManager.Singleton.PlaySound(_boss.FireballSpawnSound);
					}

					if (!IsAnySegmentVisibleOnScreen)
					{
						// The attack ends once the body is offscreen and the appear plus post-wait
						// time has passed. A pending pre-death ends it as soon as the body is
						// offscreen.
						if (_movementTimer > Boss.FireDropAppearDuration + Boss.FireDropPostWaitDuration ||
							_preDeathRequested)
						{
							NextAttack();
						}
					}

					if (IsAnySegmentVisibleOnScreen && !_wasVisibleOnScreen)
					{
						_wasVisibleOnScreen = true;
						AudioManager.Singleton.PlaySound(_boss.AppearOnScreenSound);
					}
					break;
			}
		}

		private void StateScorpionSting(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Init:
					// Marked started at entry. _attackFinished then splits the update into the
					// attack phase and the outro phase.
					_attackStarted = true;
					_attackFinished = false;
					break;
				case FSM.StateStep.Update:
					ApplyMovement();

					if (_shouldStingerPlayWarningSound)
					{
						// Watches for the first frame on which the tail segment is on screen and
						// plays the warning only then.
						foreach (ISegmentedEnemyNode node in SegmentNodes)
						{
							PazuzuGiantBodyPart bodyPart = node as PazuzuGiantBodyPart;
							if (bodyPart != null && bodyPart.IsTail && bodyPart.IsVisibleOnScreen)
							{
								_shouldStingerPlayWarningSound = false;
								AudioManager.Singleton.PlaySound(_boss.TailAttackWarningSound);
								break;
							}
						}
					}

					_movementTimer += deltaTime;

					// The outro timer starts only after ScorpionStingAttackDuration, so the total
					// is the attack duration plus ScorpionStingOutroDuration.
					if (_attackFinished)
					{
						_movementOutroTimer += deltaTime;
						if (_movementOutroTimer >= Boss.ScorpionStingOutroDuration)
						{
							NextAttack();
						}
					}
					else if (_movementTimer >= Boss.ScorpionStingAttackDuration)
					{
						_attackFinished = true;
					}
					break;
			}
		}

		private void StatePlunge(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Init:
					PlayAnimation("Idle", false);
					_attackWaitTimer = 0.0f;
					_idleWaveTimer = 0.0f;
					_idleScaleTimer = 0.0f;
					_idleScaleDirection = false;
					_attackStarted = false;
					_attackFinished = false;
					_wasVisibleOnScreen = false;
					break;
				case FSM.StateStep.Update:
					Vector3 oldPosition = ((GameObject2d)this).Position;
					ApplyMovement();

					if (oldPosition.Y < ((GameObject2d)this).Position.Y && Animator.CurrentAnimationName != "Plunge")
					{
						PlayAnimation("Plunge", false);
					}
					else if (oldPosition.Y > ((GameObject2d)this).Position.Y && Animator.CurrentAnimationName != "Idle")
					{
						PlayAnimation("Idle", false);
					}

					// The plunge has three phases. The rise clamps the timer at
					// PlungeRiseDuration. Next comes an optional hover, which either calls
					// FinishPreDeath or starts the attack. The fall then lets the timer run past
					// the rise.
					if (_attackStarted)
					{
						_movementTimer += deltaTime;
					}
					else if (_movementTimer >= _boss.PlungeRiseDuration)
					{
						// In a pre-death plunge the head stops at the top and hands control to the
						// boss instead of attacking.
						if (_preDeathActive)
						{
							Boss.FinishPreDeath();
							return;
						}
						else
						{
							// Hover with a wait: scale in for 0.2 s, hold for _attackWaitDuration,
							// then scale out over 0.12 s before flying off. With the 3 s wait this
							// is about 3.32 s.
							if (_attackWaitDuration > 0.0f)
							{
								_idleWaveTimer += deltaTime;

								if (!_idleScaleDirection)
								{
									_idleScaleTimer += deltaTime;
									if (_idleScaleTimer >= 0.2f)
									{
										_attackWaitTimer += deltaTime;
										if (_attackWaitTimer >= _attackWaitDuration)
										{
											_idleScaleTimer = 0.0f;
											_idleScaleDirection = true;
										}
									}
								}
								else
								{
									_idleScaleTimer += deltaTime;
									if (_idleScaleTimer >= 0.12f)
									{
										_attackStarted = true;
										AudioManager.Singleton.PlaySound(_boss.FlyOffSound);
									}
								}
							}
							else
							{
								_attackStarted = true;
							}
						}
					}
					else
					{
						_movementTimer += deltaTime;
						if (_movementTimer >= _boss.PlungeRiseDuration)
						{
							_movementTimer = _boss.PlungeRiseDuration;
						}
					}

					if (IsAnySegmentVisibleOnScreen)
					{
						if (!_wasVisibleOnScreen)
						{
							_wasVisibleOnScreen = true;
							AudioManager.Singleton.PlaySound(_boss.AppearOnScreenSound);
						}
					}
					else if (_movementTimer > _boss.PlungeRiseDuration + _boss.PlungeFallDuration)
					{
						NextAttack();
					}
					break;
			}
		}

		private void StateWingPush(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Init:
					PlayAnimation("Idle", false);
					_localTimer = 0.0f;
					_attackStarted = false;
					_attackFinished = false;
					_wingAttackLoopCount = 0;
					_wasVisibleOnScreen = false;
					break;
				case FSM.StateStep.Update:
					ApplyMovement();

					_movementTimer += deltaTime;

					Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;
					if (_attackFinished)
					{
						_movementOutroTimer += deltaTime;
						if (_movementOutroTimer >= Boss.WingPushOutroDuration)
						{
							NextAttack();
						}
					}
					else if (_movementTimer >= Boss.WingPushAppearDuration)
					{
						if (!_attackStarted)
						{
							PlayAnimation("Wingpushantic", false);
							// The wind emitter sits at the edge the head faces away from, mirrored
							// horizontally.
							_windParticleSystem.Position =
								new Vector2(
									((GameObject2d)this).IsFacingRight
										? Boss.WingPushParticleSpawnOffset.X
										: playfieldSize.X - Boss.WingPushParticleSpawnOffset.X,
									playfieldSize.Y - Boss.WingPushParticleSpawnOffset.Y);
							_windParticleSystem.HorizontalFlipped = !((GameObject2d)this).IsFacingRight;
							_windParticleSystem.StartEmitters();
							_attackStarted = true;
						}
						else
						{
							foreach (Player player in Scene2d.Active.GetGameObjectsOfType<Player>())
							{
								// Sets every player's passive speed to 50 units/s in the facing
								// direction on each frame of the push. Nothing in this state sets
								// it back.
								player.BodyComponent.PlayfieldPassiveSpeed =
									(((GameObject2d)this).IsFacingRight ? 50 : -50) * Vector3.UnitX;
							}

							if (Animator.Finished)
							{
								if (_preDeathRequested)
								{
									PlayAnimation("Wingpushsettle", false);
								}
								// Chain: the wind-up plays once, the cycle loop repeats until the
								// count exceeds WingPushLoopCount, and the settle finishes the
								// attack.
								if (Animator.CurrentAnimationName == "Wingpushantic")
								{
									PlayAnimation("Wingpushcycle", false);
								}
								else if (Animator.CurrentAnimationName == "Wingpushcycle")
								{
									_wingAttackLoopCount++;
									// Loops are counted after each completed cycle, so
									// WingPushLoopCount of 2 plays three cycles before settling.
									if (_wingAttackLoopCount > Boss.WingPushLoopCount)
									{
										PlayAnimation("Wingpushsettle", false);
									}
								}
								else if (Animator.CurrentAnimationName == "Wingpushsettle")
								{
									_attackFinished = true;
									_windParticleSystem.StopEmitters();
									AudioManager.Singleton.PlaySound(_boss.FlyOffSound);
								}
							}
						}
					}

					if (IsAnySegmentVisibleOnScreen && !_wasVisibleOnScreen)
					{
						_wasVisibleOnScreen = true;
						AudioManager.Singleton.PlaySound(_boss.AppearOnScreenSound);
					}

					if (Animator.CurrentAnimationName == "Wingpushcycle")
					{
						// Called on every frame the cycle animation is playing.
						AudioManager.Singleton.PlaySound(_boss.WindAttackSoundLoop);
					}
					break;
			}
		}

		private void StateWingPushAndRoll(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Update:
					// Goes straight back to Idle, where _attackWaitDuration from the last plunge
					// decides how long until the next attack.
					_fsm.ChangeState((byte)CharacterStates.Idle);
					break;
			}
		}

		private void StateGiantIntro(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Init:
					// Every segment is made harmless and unhurtable during the intro; Exit turns
					// them back on.
					foreach (ISegmentedEnemyNode node in SegmentNodes)
					{
						node.Enemy.CanBeHurt = false;
						node.Enemy.CanDoDamage = false;
					}
					_idleWaveTimer = 0.0f;
					PlayAnimation("Introroar", false);
					for (int i = 0; i < SegmentNodes.Count; ++i)
					{
						SegmentNodes[i].Enemy.PaletteFlashEffect.Start(APPEAR_PALETTE_FLASH);
					}
					break;
				case FSM.StateStep.Update:
					ApplyMovement();

					_movementTimer += deltaTime;
					_idleWaveTimer += deltaTime;

					// The intro lasts at least 2 s and ends only once the whole body has left the
					// screen.
					if (_movementTimer >= 2.0f && !IsAnySegmentVisibleOnScreen)
					{
						NextAttack();
					}
					break;
				case FSM.StateStep.Exit:
					// A pending pre-death keeps the segments disabled, matching StartPreDeath.
					if (!_preDeathRequested)
					{
						foreach (ISegmentedEnemyNode node in SegmentNodes)
						{
							node.Enemy.CanBeHurt = true;
							node.Enemy.CanDoDamage = true;
						}
					}
					break;
			}
		}
		#endregion

		#region Death

		protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Init:
					// Returns before the base dying code when coming from PreDeath, so neither
					// Boss.Kill nor the base init runs then.
					if (_fsm.PreviousState == (byte)PazuzuGiantHeadStates.PreDeath)
					{
						return;
					}

					if (Boss != null)
					{
						Boss.Kill();
					}

					PlayAnimation("IntroRoar", false);
					_playDeathSound = false;
					break;
				case FSM.StateStep.Update:
					// While the boss is still active, the head copies its visibility and skips the
					// base update. It deactivates itself and detaches once the boss is gone.
					if (Boss != null && Boss.Active)
					{
						MasterVisibility = Boss.MasterVisibility;
						return;
					}
					ClearOwner();
					Active = false;
					break;
			}

			base.StateDying(stateStep, deltaTime);
		}
		#endregion
	}
}
