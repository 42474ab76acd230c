#pragma warning disable 162

using Microsoft.Xna.Framework.Graphics;

using Paris.Combat;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Effects;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Graphics.Shaders;
using Paris.Engine.Menu.Control;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor.Breakables;
using Paris.Game.Actor.Objects;
using Paris.Game.Actor.Pickups;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Controller;
using Paris.Game.Data;
using Paris.Game.Effects;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.Progression;
using Paris.Game.Recorder;
using Paris.Game.Spells;
using Paris.Game.System;
using Paris.Game.Triggers;

using System;
using System.IO;

using Paris.System.FSM;
using Paris.System.Input;

using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using WeaponInfo = Paris.Game.System.WeaponInfo;
using WeaponType = Paris.Game.System.WeaponType;

namespace Paris.Game.Actor {
	public sealed class Paladin : Player, IPlayerActivationTarget
	{
		private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

		// Health stat that reads and writes the paladin values kept in the player status
		public class PaladinHealthStat : IHealthStat {
			private PlayerStatus _status;
			public PaladinHealthStat(PlayerStatus status) { _status = status; }
			public int HP { get => _status.PaladinHP; set => _status.PaladinHP = value; }
			public int MinHP { get => _status.PaladinMinHP; set => _status.PaladinMinHP = value; }
			public int MaxHP { get => _status.PaladinMaxHP; set => _status.PaladinMaxHP = value; }
		}

		// Utility class used to store pending weapon drop
		private class PendingWeaponDrop 
		{
			public Vector3 Position = Vector3.Zero;
			public Vector3 Speed = Vector3.Zero;
			public Weapon Weapon = null;
			public float Timer = 0f;
		}

		private enum DropWeaponType	{
			DeathNormal,
			DeathFarAwayDrop,
			DisarmedByWendigo,
		}

		private enum PaladinStates
		{
			Crouch = 15,
			Backstep,
			ActivateCheckpoint,
			Open,
			Close,
			TeleportOut,
			TeleportIn,
			IntroLand,
			BlacksmithMenu,
			ClosedPetrified,
			OpenPetrified,
			OpenUnavailable,
			Count,
			Custom = Count,
		}

		// Identifiers of the states registered by the base player
		private const byte IdleStateID = 0;
		private const byte WaitForGameLoadStateID = 3;
		private const byte JumpStateID = 5;
		private const byte FallStateID = 6;
		private const byte InactiveStateID = 7;
		private const byte HurtStateID = 8;
		private const byte DeadFromPitStateID = 11;
		private const byte DyingStateID = 1;

		public override string RecordableActorTemplate => "PaladinGhost";
		public bool IsAvailable { get; set; } = true;

		private static Dictionary<string, int> _handAnimationsByBodyAnimation;

		private AnimatedObject2d _handAnimator;
		private float _handAnimatorPriorityOverride;

		private AnimatedObject2d _swipeAnimator;
		private AnimatedObject2d _punchFX = new AnimatedObject2d();
		private AnimatedObject2d _deadFXAnimator;
		private AnimatedObject2d _sendToStoragePopup = new AnimatedObject2d();
		private BreakGauge _breakGauge = new BreakGauge();
		private PaletteFlashFX _weaponFlashFX = new PaletteFlashFX();
		private WeaponRenderer _weaponRenderer = new WeaponRenderer();

		private List<PendingWeaponDrop> _pendingWeaponDrops = new List<PendingWeaponDrop>();
		private bool _thrustAttacked;
		private float _shieldBlockTimer;
		private float _walkPuffTimer;

		private float _backstepQuickReversalTimer;
		private float _backstepCooldown;
		private float _backstepOverrideIdleTimer;

		private int _lastRecordedBurden = -1;
		private float _lastAttackTimer;

		private Checkpoint _checkpoint;
		private Squire _squire;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Class"), global::System.ComponentModel.Description("Text ID for enter paladin action")]
		public LocID EnterPaladinActionText { get; set; } = new LocID();
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Class"), global::System.ComponentModel.Description("Text ID for exit paladin action")]
		public LocID ExitPaladinActionText { get; set; } = new LocID();

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Class"), global::System.ComponentModel.Description("Offset for enter paladin action")]
		public Vector2 EnterPaladinActionOffset { get; set; }

		private bool _trailActive;
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Class"), global::System.ComponentModel.Description("Priority for the trail effect")]
		public RenderPriorityID TrailPriority {get; set;} = new RenderPriorityID();
		
		private float _trailExtraTimer;
		private MotionTrail _trailEffect;
		private PaletteTrailFilter _paletteTrailFilter;
		private PaletteTrailFilter _paletteForcefulEjectFilter;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Class"), global::System.ComponentModel.Description("Priority when inactive")]
		public RenderPriorityID InactivePriority { get; set; } = new RenderPriorityID();

		private float _breakTimer;
		private float _breakLossDelayTimer;
		private bool _breakMustRelease;
		private RayCastInfo _throwRayCast;

		private int _attackDirectionIndex;

		private bool _attackDownBounce;
		private int _attackDownBounceCounter;

		private Enemy _targetLock;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Class"), global::System.ComponentModel.Description("Maximum amount of time between attack becoming active and projectile collision.")]
		public float MeleeAttackDeflectTime { get; set; } = 0.04f;

		private Weapon _blacksmithWeapon;
		private GradientFontShaderData _gradientFontShaderData;
		private Vector3? _requestedBeamDir;

		private Breakable _petrifiedRock;
		private AnimationTextureID _petrifiedPalette;
		private RayCastInfo _weaponHitWallRay;

		#region Sound
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID FistAttackSound { get; set; } = new SoundID("FistAttack");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID FistHitSound { get; set; } = new SoundID("FistHit");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID IntroLandSound { get; set; } = new SoundID();
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID BackStepSound { get; set; } = new SoundID("PaladinBackStep");

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID CrouchSound { get; set; } = new SoundID();
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID CycleWeaponSound { get; set; } = new SoundID("MenuEquip");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID OpenSound { get; set; } = new SoundID("PaladinShutdown");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID ExplodeSound { get; set; } = new SoundID("PaladinExplode");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID BreakWeaponChargeSound { get; set; } = new SoundID("BreakMeterCharge");
		
		private bool _isBreakWeaponCharging;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID ParrySound { get; set; } = new SoundID("PlayerPerfectParry");
		#endregion

		public static string PETRIFIED_ROCK_PROJECT_TEMPLATE = "PaladinPetrified";
		public static string INTRO_LAND_FX = "FX\\IntroFX";
		
		private FX _introLandFX;

		public override PlayerType PlayerType => PlayerType.Paladin;

		public bool IsPetrified => _fsm.IsInState((byte)PaladinStates.ClosedPetrified) || _fsm.IsInState((byte)PaladinStates.OpenPetrified);
		public bool IsCrouching => _fsm.IsInState((byte)PaladinStates.Crouch);

		public override bool IsActivePlayerObject => 
			base.IsActivePlayerObject && 
			!IsOpeningClosing && 
			!IsTeleporting && 
			_squire != null && 
			!_squire.HasControl;

		public override bool HasControl =>
			base.HasControl && !_fsm.IsInState((byte)PaladinStates.IntroLand);

		public override bool CanBeTargetted =>
			base.CanBeTargetted || (HP > 0 && IsOpeningClosing);

		private bool ShouldEject => 
			HasControl && CanInterruptAttack && _squire != null && !IsDead && IsActionBackBufferActive(Player.ActionBackBuffers.Eject);

		public override bool IsOnGround => 
			base.IsOnGround && Animator.CurrentAnimationName != "Attackairup";

		private bool ShouldThrow => 
			HasControl && _attackState == AttackStates.Idle && _activationTargets.Count == 0 && Weapon != null && IsActionBackBufferActive(Player.ActionBackBuffers.Throw);
		
		private bool ShouldActivateTarget => 
			HasControl && _attackState == AttackStates.Idle && _activationTargets.Count != 0 && IsActionBackBufferActive(Player.ActionBackBuffers.Throw);
		
		private bool ShouldBackStep => 
			HasControl && _backstepCooldown <= 0f && !_fsm.IsInState((byte)PaladinStates.Backstep) && IsActionBackBufferActive(Player.ActionBackBuffers.Backstep);

		protected override bool CanPause => 
			base.CanPause && !_isBreakWeaponCharging;

		protected override bool IsIdleOverriden =>
			base.IsIdleOverriden || _backstepOverrideIdleTimer > 0f;
		
		public override Vector2 LifeUpFXStartPos => new Vector2(0f, -30f);

		public bool IsOpeningClosing => IsOpening || IsClosing;
		
		public bool IsOpening => _fsm.IsInState((byte)PaladinStates.Open) && !Animator.Finished;
		public bool IsClosing => _fsm.IsInState((byte)PaladinStates.Close);

		public bool IsTeleporting => IsTeleportingIn || IsTeleportingOut;
		public bool IsTeleportingIn => _fsm.IsInState((byte)PaladinStates.TeleportIn);
		public bool IsTeleportingOut => _fsm.IsInState((byte)PaladinStates.TeleportOut);

		public override bool AnimationPaused
		{
			get { return base.AnimationPaused; }
			set
			{
				base.AnimationPaused = value;
				_handAnimator.Paused = value;
				if (Weapon != null)
				{
					_weaponRenderer.Paused = value;
				}
				_swipeAnimator.Paused = value;
				_deadFXAnimator.Paused = value;
				_punchFX.Paused = value;
			}
		}

		public override Vector3 Position
		{
			get => base.Position;
			set
			{
				base.Position = value;
				if (_petrifiedRock != null)
				{
					_petrifiedRock.Position = Position;
				}
			}
		}

		// Weapon currently used by Paladin, can be null
		public override Weapon Weapon => _fsm.IsInState((byte)PaladinStates.BlacksmithMenu) ? _blacksmithWeapon : Inventory?.CurrentEquippedWeapon;

		// The weapon renderer instance used to render the weapon
		public WeaponRenderer WeaponRenderer => _weaponRenderer;

		// Animator for the weapon renderer instance
		public AnimatedObject2d WeaponAnimator => _weaponRenderer.WeaponAnimator;
		
		public override Vector3 ChildAttachmentPosition
		{
			get
			{
				return Position + ParisMath.ToVector3(BodyComponent.CollisionRect.Center) + (IsCrouching ? PlayerSettings.PALADIN_ATTACHMENT_CROUCH_OFFSET : Vector3.Zero);
			}
		}

		protected override float GroundAccelerationX => 240f;
		protected override float GroundDeclerationX => 480f;

		protected override float InAirAccelerationX => 210f;
		protected override float InAirDecelerationX => 360f;
		protected override float MaxWalkSpeedX => PlayerSettings.PALADIN_WALK_MAX_SPEED_X;
		protected override float HitWallPushback => 68f;
		protected override bool IsJumpingTriggered => base.IsJumpingTriggered || _thrustAttacked;

		public bool IsBackstepping => _fsm.IsInState((byte)PaladinStates.Backstep) || _backstepOverrideIdleTimer > 0f;
		public bool HasBeenUsed { get; private set; }

		public Paladin()
		{
			int trailSize = 5;
			GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.BackdashTrailSize, ref trailSize);
			_trailEffect = new MotionTrail(trailSize, 0.05f, 1, false, null);
		}

		public override void Init()
		{
			base.Init();
			GameObjectPoolManager.Singleton.AddPool("Projectiles\\WeaponProjectile", 10);
			GameObjectPoolManager.Singleton.AddPool("FX\\WeaponAppearPuffFX", 2);
			GameObjectPoolManager.Singleton.AddPool("FX\\PuffVFX", 8);
			GameObjectPoolManager.Singleton.AddPool("FX\\WeaponBreakVFX", 8);
			GameObjectPoolManager.Singleton.AddPool("FX\\WispFX", 8);
			GameObjectPoolManager.Singleton.AddPool("FX\\WispSpawnFX", 8);
			GameObjectPoolManager.Singleton.AddPool("FX\\PaladinExplosionFX", 1);

			if (!ContextManager.Singleton.EditorMode)
			{
				_paletteTrailFilter = new PaletteTrailFilter(GameContextManager.Singleton.PaletteFlashShader, PlayerSettings.PALADIN_BACKSTEP_TRAIL_PALETTES);
				_paletteForcefulEjectFilter = new PaletteTrailFilter(GameContextManager.Singleton.PaletteFlashShader, PlayerSettings.PALADIN_FORCEFUL_EJECT_TRAIL_PALETTES);
				_gradientFontShaderData = (GradientFontShaderData)Renderer.Singleton.GradientFontShader.CreateData();
			}

			_handAnimator = new AnimatedObject2d();
			_handAnimator.AnimationSetPath = AnimationSet;
			_handAnimator.Init();

			if (!ContextManager.Singleton.EditorMode)
			{
				WeaponManager.Singleton.WaitUntilPreloaded();
			}

			_swipeAnimator = new AnimatedObject2d();
			_swipeAnimator.AnimationSetPath = "2d\\Animations\\FX\\Swipes\\Swipes";
			_swipeAnimator.Init();

			_deadFXAnimator = new AnimatedObject2d();
			_deadFXAnimator.AnimationSetPath = "2d\\Animations\\FX\\PaladinDeath\\PaladinDeath";
			_deadFXAnimator.Init();
			_deadFXAnimator.CurrentAnimationName = "Sparks";

			_punchFX.AnimationSetPath = "2d\\Animations\\FX\\Punch\\Punch";
			_punchFX.Init();

			_sendToStoragePopup.AnimationSetPath = "2d\\Animations\\Menu\\HUD\\SentToStorage\\SentToStorage";
			_sendToStoragePopup.Init();

			_breakGauge.Init();
			_weaponFlashFX.Init();

			if (_handAnimationsByBodyAnimation == null)
			{
				_handAnimationsByBodyAnimation = new Dictionary<string, int>();
				foreach (AnimatedObject2dData.Animation anim in _handAnimator.AnimationData.Animations)
				{
					string matchingAnim = anim.Name + "hand";
					if (_handAnimator.TryGetAnimationByName(matchingAnim, out int matchingIndex))
					{
						_handAnimationsByBodyAnimation[anim.Name] = matchingIndex;
					}
				}
			}

			if (_throwRayCast == null)
			{
				_throwRayCast = new RayCastInfo(Vector2.Zero, Vector2.Zero, DirectionTests.All, PlayfieldFlag.All & ~PlayfieldFlag.Outer, CollisionFlag.All & ~CollisionFlag.Pushbox);
			}
			
			if (_weaponHitWallRay == null)
			{
				_weaponHitWallRay = new RayCastInfo(Vector2.Zero, Vector2.Zero, PlayfieldFlag.Objects, CollisionFlag.Pushbox);
				_weaponHitWallRay.IgnorePlayfieldBodies = false;
				_weaponHitWallRay.TestStartContainedByBody = true;
			}
			
			GameObjectPoolManager.Singleton.AddPool(PETRIFIED_ROCK_PROJECT_TEMPLATE, 1);
			GameObjectPoolManager.Singleton.AddPool(INTRO_LAND_FX, 1);
			_petrifiedPalette = new AnimationTextureID("PaladinTextureContrast");
			_petrifiedPalette.Source = Animator;

			HasBeenUsed = false;
		}

		public override void Uninit()
		{
			if (_handAnimator != null)
			{
				_handAnimator.Uninit();
				_handAnimator = null;
			}
			if (_deadFXAnimator != null)
			{
				_deadFXAnimator.Uninit();
				_deadFXAnimator = null;
			}
			_breakGauge.Uninit();
			base.Uninit();
		}

		public LocID GetActionText(Player player) 
		{
			if (_petrifiedRock != null)
			{
				return ExitPaladinActionText;
			}
			return EnterPaladinActionText;
		}

		public Vector2 GetActionPosition(Player player, bool flippedToLeft) 
		{
			return ParisMath.ToVector2(Position) + (flippedToLeft ? ParisMath.InvertFacing(EnterPaladinActionOffset, false) : EnterPaladinActionOffset);
		}

		public bool IsActionIndicatorFlippedToLeft(Player player) 
		{
			return player.Position.X < Position.X;
		}

		public bool CanActivate(Player player) 
		{
			if (player is Squire squire)
			{
				return squire.HasControl && !squire.IsDead && !squire.IsJumpingInPaladin && !IsDead && !IsTeleporting && _petrifiedRock == null && IsAvailable;
			}
			else if (player is Paladin)
			{
				return _petrifiedRock != null; // Allow squire to exit the paladin when petrified
			}
			return false;
		}

		public void Activate(Player player) 
		{
			if (CanActivate(player) && player is Squire squire) 
			{
				squire.JumpInPaladin(this);
			}
		}

		protected override void AddStates()
		{
			base.AddStates();
			// NOTE: Make sure that the order of these states match the order of the PaladinStates enum. This is the order in which addstate is expected to be called
			// Otherwise, there will be mismatch in state enum index and an invalid state value being applied
			_fsm.AddState(new FSM.State(StateCrouch));
			_fsm.AddState(new FSM.State(StateBackstep));
			_fsm.AddState(new FSM.State(StateActivateCheckpoint));
			_fsm.AddState(new FSM.State(StateOpen));
			_fsm.AddState(new FSM.State(StateClose));
			_fsm.AddState(new FSM.State(StateTeleportOut));
			_fsm.AddState(new FSM.State(StateTeleportIn));
			_fsm.AddState(new FSM.State(StateIntroLand));
			_fsm.AddState(new FSM.State(StateBlackSmithMenu));
			_fsm.AddState(new FSM.State(StateClosedPetrified));
			_fsm.AddState(new FSM.State(StateOpenPetrified));
			_fsm.AddState(new FSM.State(StateOpenUnavailable));
		}

		protected override void AddMessageLinks()
		{
			base.AddMessageLinks();
			LinkMessage((int)GameMessageType.WendigoRoarTutorialEvent);
		}

		public override void Reset()
		{
			_introLandFX = null;

			_handAnimator.Reset();
			_handAnimator.Visible = false;
			_handAnimatorPriorityOverride = -1f;

			_weaponRenderer.Reset();
			_weaponRenderer.Visible = false;

			if (Weapon != null)
			{
				Weapon.Reset();
				if (Inventory != null)
				{
					Inventory.EquippedWeapons.Dirty();
				}
				_weaponRenderer.Visible = true;
			}

			WeaponChanged(true);
			ControllingPlayerChanged(PlayerType.Paladin, true);

			_swipeAnimator.Reset();
			_swipeAnimator.Visible = false;

			_deadFXAnimator.Reset();
			_deadFXAnimator.Visible = false;

			_punchFX.Reset();
			_punchFX.Visible = false;
			
			_sendToStoragePopup.Reset();
			_sendToStoragePopup.Visible = false;

			_breakGauge.Reset();

			_trailActive = false;
			_trailExtraTimer = 0f;
			_trailEffect.Target = Animator;
			_trailEffect.TextureID = 1;
			_trailEffect.Reset();
			_trailEffect.Filter = _paletteTrailFilter;

			base.Reset();

			MeleeAttackHeight = ShieldHeight.None;

			_thrustAttacked = false;
			_shieldBlockTimer = 0f;
			_walkPuffTimer = 0f;

			_backstepCooldown = 0f;
			_backstepOverrideIdleTimer = 0f;

			_checkpoint = null;

			if (Scene2d.Active != null)
			{
				_squire = Scene2d.Active.GetGameObjectsOfType<Squire>().FirstOrDefault();
			}

			_breakTimer = 0f;
			_breakLossDelayTimer = 0f;
			_breakMustRelease = false;
			_weaponFlashFX.Reset();
			_requestedBeamDir = null;

			_attackDownBounce = false;
			_targetLock = null;

			_lastAttackTimer = 0f;

			if (_petrifiedRock != null)
			{
				_petrifiedRock.Active = false;
			}
			_petrifiedRock = null;
			IsAvailable = true;
			_isBreakWeaponCharging = false;
			_pendingWeaponDrops.Clear();

			_lastRecordedBurden = -1;

			// This is checked in state wait for game load to know what state should have been reset to after loading the game
			// So that physics can be reset to and it is not an in air state, allowing the paladin controller to process properly.
			// Prevents the paladin from being left on his own.
			if (GameContextManager.Singleton.CurrentContext.GetType() == typeof(Paris.Game.Menu.BlacksmithMenu))
			{
				_stateAfterLoad = (byte)PaladinStates.BlacksmithMenu;
			}
		}

		private void DropWeapon(DropWeaponType dropType, bool applyHorizontalSpeed = false) 
		{
			if (Weapon != null)
			{
				if (Weapon.Info.IsUltimate) 
				{
					Inventory.RemoveCurrentEquippedWeapon();
					return;
				}
				Vector3 spawnPos = _lastSafePosition; // the position of the last safe position, when it has been updated
				Vector3 baseSpeed = new Vector3(0f, -400f, 0f) * ParisMath.GetRandom(0.4f, 1.2f); // the default vertical speed with a bit of variation

				if (applyHorizontalSpeed)	{ // in case we want a horizontal speed component for the weapon
					baseSpeed.X = IsFacingRight ? -100f : 100f * ParisMath.GetRandom(0.4f, 1.2f);
				}

				Weapon weaponToPickup = Weapon; // keep the weapon in memory before it is removed from inventory in following lines

				if (dropType == DropWeaponType.DeathNormal) {
					if ((spawnPos - Position).Length() > 48f) { // if we would drop the weapon behind a far zone, change the behavior (to be sure the player can see where it fell)
						dropType = DropWeaponType.DeathFarAwayDrop;
					}
				}

				switch(dropType) {

					case DropWeaponType.DisarmedByWendigo: // Object tossed flying in a spin from ennemy and then falls down to the ground
					baseSpeed = ParisMath.WithX(baseSpeed, ParisMath.GetRandom(-100f, 100f)); // random horizontal speed
					spawnPos = Position; // the paladin's position
					DoWeaponPickupDrop(spawnPos, baseSpeed, weaponToPickup, dropType);
					Inventory.MoveWeaponToStorage(Inventory.CurrentEquippedWeaponIndex); // the weapon is disarmed, so it has to be stored (in order to be availably to get back by the player later)
					break;

					case DropWeaponType.DeathFarAwayDrop: // Object is spawned at the last safe position after a delay

					// A white puff to make the spawning more visible
					GameObjectPoolManager.Singleton.SpawnObject("FX\\WeaponAppearPuffFX", spawnPos - new Vector3(0f, 24f, 0f));

					// Pending the spawn         
					PendingWeaponDrop pendingWeaponDrop = new PendingWeaponDrop();
					pendingWeaponDrop.Weapon = weaponToPickup;
					pendingWeaponDrop.Position = spawnPos; // spawned here at the end of the delay
					pendingWeaponDrop.Speed = new Vector3(0f, -160f, 0f); // a bit of downward speed
					pendingWeaponDrop.Timer = 0.4f; // Delayed spawn cause it fell to far away for the sprite to be corretly diplayed
					_pendingWeaponDrops.Add(pendingWeaponDrop);

					Inventory.RemoveCurrentEquippedWeapon();
					break;

					case DropWeaponType.DeathNormal: // Object that falls not so far away so that the player can see it
					DoWeaponPickupDrop(spawnPos, baseSpeed, weaponToPickup, dropType);
					Inventory.RemoveCurrentEquippedWeapon();
					break;
				}
			}
		}

		private void SpawnPendingWeaponDrop(PendingWeaponDrop drop) 
		{
			DoWeaponPickupDrop(drop.Position, drop.Speed, drop.Weapon, DropWeaponType.DeathFarAwayDrop);
		}

		private void DoWeaponPickupDrop(Vector3 spawnPos, Vector3 speed, Weapon weapon, DropWeaponType dropType) 
		{
			WeaponPickup pickup = (WeaponPickup)GameObjectPoolManager.Singleton.SpawnObject("Objects\\WeaponPickup", spawnPos - new Vector3(0f, 16f, 0f));
			pickup.BodyComponent.Displacement.Speed = speed;
			pickup.Weapon = weapon;

			switch(dropType) {

				case DropWeaponType.DisarmedByWendigo:
				pickup.PickupDisabled = true;
				pickup.StartSpinning(speed.X > 0f);
				pickup.BodyComponent.CollideWithTiles = Engine.Physic.PlayfieldFlag.None;
				break;

				case DropWeaponType.DeathNormal:
				pickup.StartSpinning(speed.X > 0f);
				break;

				case DropWeaponType.DeathFarAwayDrop:
				pickup.StartDropImpulse();
				break;
			}
		}

		public void SetBlackSmithMenuWeapon(Weapon weapon)
		{
			_blacksmithWeapon = weapon;
			_weaponRenderer.Weapon = _blacksmithWeapon;
		}

		public override void OnSuspendScene()
		{
			base.OnSuspendScene();

			foreach (PendingWeaponDrop pendingWeaponDrop in _pendingWeaponDrops)
			{
				SpawnPendingWeaponDrop(pendingWeaponDrop);
			}
			_pendingWeaponDrops.Clear();

			_checkpoint = null;

			_trailEffect.Reset();

			_targetLock = null;
		}

		protected override void GameLoaded()
		{
			base.GameLoaded();

			// On load, ensure paladin max HP stat is set to recorded value and not the maximum sharable value for different paladins
			if (!(_damageTaker.HealthStat is PaladinHealthStat))
			{
				_damageTaker.HealthStat = new PaladinHealthStat(Status);
			}

			WeaponChanged(true);
			ControllingPlayerChanged(PlayerType.Paladin, true);
		}

		public override void Tick(float deltaTime)
		{
			_handAnimator.Rotation += _ggData.RotationSpeed * deltaTime;
			// This has to be in tick and not in update as the hand animator is generally not updated
			_handAnimator.Scale = _ggData.Scale;
			_handAnimator.Tick(deltaTime);
			
			_weaponRenderer.Tick(deltaTime);
			_weaponFlashFX.Tick(deltaTime);

			_lastAttackTimer += deltaTime;
			
			if (_swipeAnimator.Visible)
			{
				_swipeAnimator.Tick(deltaTime);
				if (_swipeAnimator.Finished)
				{
					_swipeAnimator.Visible = false;
				}
			}

			if (_punchFX.Visible)
			{
				_punchFX.Tick(deltaTime);
				if (_punchFX.Finished)
				{
					_punchFX.Visible = false;
				}
			}
			
			if (_sendToStoragePopup.Visible)
			{
				_sendToStoragePopup.Tick(deltaTime);
				if (_sendToStoragePopup.Finished)
				{
					_sendToStoragePopup.Visible = false;
				}
			}

			base.Tick(deltaTime);

			// These have to be in tick and not in update as the hand animator is generally not updated
			_handAnimator.Scale = _ggData.Scale;
			_deadFXAnimator.Scale = _ggData.Scale;
			_swipeAnimator.Scale = _ggData.Scale;
			_punchFX.Scale = _ggData.Scale;

			if (CheatManager.Singleton.IsCheatDebugEnabled()) {
				if (InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.CheatB1Button) && InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.CheatB2Button) && InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.Cheat4Button) &&
				!InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.ProfileButton) && !InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.CheatB3Button) && !InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.Cheat1Button) && !InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.Cheat2Button)) {
					CheatManager.Singleton.Select((int)GameCheats.SetBreakWeaponsOn);
				}
				
				if (InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.CheatB1Button) && InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.CheatB2Button) && InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.CheatB4Button) &&
				!InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.ProfileButton) && !InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.CheatB3Button) && !InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.Cheat1Button) && !InputManager.Singleton.IsButtonPressed(ParisInputType.Paris1, ParisButton.Cheat2Button)) {
					CheatManager.Singleton.Select((int)GameCheats.NullifyDamage);
				}
			}

			_weaponRenderer.Position2D = ParisMath.ToVector2(GetWeaponPosition() + AnimationOffset);
			_punchFX.SetPosition(GetWeaponPosition() + AnimationOffset);

			// Detect wall bounce and spawn FX
			if (_attackState == AttackStates.Attack && _weaponDamageInfo != null && !_attackPushedBackOnWall)
			{
				if (_attackDirectionIndex == 1 || _attackDirectionIndex == 3)
				{
					if (DetectAttackWallBounce())
					{
						if (Weapon != null)
						{
							AudioManager.Singleton.PlaySound(Weapon.Info.WallHitSound);
						}
						Vector2 intersection = Vector2.Zero;
						bool wallIntersection = true; // If true, the FX is aligned against the wall and not vertically repositionned
						Rectangle box = Weapon == null ? GetAttackBox(0) : _weaponRenderer.GetAttackBox(0);
						_weaponHitWallRay.Start = ParisMath.ToVector2(box.Center) + Vector2.UnitX * (box.Width / 2f + BodyComponent.CollisionRect.Width) * (HorizontalFlipped ? 1f : -1f);
						_weaponHitWallRay.End = _weaponHitWallRay.Start + Vector2.UnitX * (box.Width + BodyComponent.CollisionRect.Width) * (HorizontalFlipped ? -1f : 1f);
						if (!Scene2d.Active.CollisionManager.RayCast(_weaponHitWallRay, out intersection))
						{
							_weaponHitWallRay.Start = _weaponHitWallRay.Start.WithY(box.Top - 2f);
							_weaponHitWallRay.End = _weaponHitWallRay.End.WithY(box.Top - 2f);
							if (!Scene2d.Active.CollisionManager.RayCast(_weaponHitWallRay, out intersection))
							{
								_weaponHitWallRay.Start = _weaponHitWallRay.Start.WithY(box.Bottom + 2f);
								_weaponHitWallRay.End = _weaponHitWallRay.End.WithY(box.Bottom + 2f);
								if (!Scene2d.Active.CollisionManager.RayCast(_weaponHitWallRay, out intersection))
								{
									wallIntersection = false;
								}
							}
						}

						if (wallIntersection)
						{
							_weaponWallHitFX.Reset();
							_weaponWallHitFX.Position = ParisMath.ToVector3(intersection);
							_weaponWallHitFX.HorizontalFlipped = !HorizontalFlipped;
							_weaponWallHitFX.StartEmitters();
						}						
					}
				}
			}

			if (_requestedBeamDir != null)
			{
				Beam beam = (Beam)_activeSpells.Find(x => x is Beam);
				if (beam != null)
				{
					beam.Shoot(ParisMath.ToVector3(_weaponRenderer.GetAttackBox(0).Center), _requestedBeamDir.Value);
				}
				_requestedBeamDir = null;
			}

			_shieldBlockTimer += deltaTime;

			_trailExtraTimer -= deltaTime;
			_trailEffect.Following = _trailActive || _trailExtraTimer > 0f;
			_trailEffect.Tick(deltaTime);
			
			if (_deadFXAnimator.Visible)
			{
				_deadFXAnimator.Tick(deltaTime);
			}

			_backstepOverrideIdleTimer -= deltaTime;
			_backstepCooldown -= deltaTime;

			if (Animator.CurrentAnimationName == "Attackdown" && BodyComponent.Displacement.Speed.Y > 0f && _attackDownBounce)
			{
				if (_weaponDamageInfo != null)
				{
					_weaponDamageInfo.RefreshAttack(false);
				}
				_attackDownBounce = false;
			}

			if (MeleeAttackActiveTime != null && MeleeAttackActiveTime <= MeleeAttackDeflectTime && Scene2d.Active != null)
			{
				Rectangle swingingAttackBox = Weapon == null ? GetAttackBox(0) : _weaponRenderer.GetAttackBox(0);

				foreach (EnemyProjectile proj in Scene2d.Active.GetGameObjectsOfType<EnemyProjectile>())
				{
					if (proj.CanBeDeflected)
					{
						Vector2 projSpeed;
						Vector2 normal;
						bool cameraShake = true, downwardAttack = false;
						// Speed will be zero when rock just spawned and when it has just been spawned by the ranged wendigo,
						if (proj.BodyComponent.Displacement.Speed.LengthSquared() > 0f)
						{
							projSpeed = ParisMath.ToVector2(proj.BodyComponent.Displacement.Speed);
							projSpeed.Normalize();

							normal = Vector2.UnitX * (HorizontalFlipped ? -1 : 1);
							switch (Animator.CurrentAnimationName)
							{
								case "Attackdown":
									normal = Vector2.UnitY;
									cameraShake = false;
									downwardAttack = true;
									break;
								case "Attackup":
								case "Attackairup":
									normal = -Vector2.UnitY;
									cameraShake = false;
									break;
							}
							if (Vector2.Dot(normal, projSpeed) < 0.6f)
							{
								Rectangle projVulnerabilityBox = proj.GetVulnerabilityBox(0);
								if (projVulnerabilityBox.Intersects(swingingAttackBox))
								{
									Vector2 point = ParisMath.GetRandom(ParisMath.InflateExt(Rectangle.Intersect(proj.GetVulnerabilityBox(0), swingingAttackBox), 4, 4));
									FX blockFx = (FX)GameObjectPoolManager.Singleton.SpawnObject("FX\\HitFX", ParisMath.ToVector3(point));
									blockFx.PlayAnimation("Block");

									proj.Deflect(this, cameraShake);

									if (downwardAttack && proj.CanBounceOnDownStab) 
									{
										HandleDownAttackBounce(proj);
									}

									if (CurrentSave != null && !RecorderManager.Singleton.HasAuthority) 
									{
										CurrentSave.SuccessfulDeflections += 1;
										if (AchievementData.UnlockOnRequirement(AchievementID.BulletSlicer, CurrentSave.SuccessfulDeflections)) 
										{
											CurrentSave.RequestSave = true;
										}
									}
								}
							}
						}
					}
				}
				if (MeleeAttackActiveTime != null) { MeleeAttackActiveTime += deltaTime; }
			}

			if (IsPetrified) {
				if (_isBreakWeaponCharging) 
				{
					AudioManager.Singleton.StopSound(BreakWeaponChargeSound, true);
					_isBreakWeaponCharging = false;
				}
			}
			else if (HasControl)
			{
				UpdateTargetLock(deltaTime);

				if (!UpdateBreak(deltaTime)) // if true, it means we are currently breaking, the other buttons are disabled, so we don't need to get their state
				{
					GamePlayerController controller = Controller as GamePlayerController;
					if (controller != null && Inventory != null && _attackState == AttackStates.Idle)
					{
						if (controller.WeaponPrevAction.IsJustTriggered)
						{
							if (Inventory.PreviousWeapon())
							{
								AudioManager.Singleton.PlaySound(CycleWeaponSound);
								WeaponChanged(false);
								SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.CycleWeapon));
							}
						}
						else if (controller.WeaponNextAction.IsJustTriggered)
						{
							if (Inventory.NextWeapon())
							{
								AudioManager.Singleton.PlaySound(CycleWeaponSound);
								WeaponChanged(false);
								SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.CycleWeapon));
							}
						}
					}
				}

				if (_breakGauge.State == BreakGauge.States.Active)
				{
					_breakGauge.Value = _breakTimer / PlayerSettings.PALADIN_WEAPON_BREAK_TOTAL_TIME;
				}
				_breakGauge.Tick(deltaTime);

				if (ShouldEject)
				{
					DoneAttack(true);
					_fsm.ChangeState((byte)PaladinStates.Open);
				}
			}
			else
			{
				_targetLock = null;
				_breakTimer = 0f;
				if (_isBreakWeaponCharging)
				{
					AudioManager.Singleton.StopSound(BreakWeaponChargeSound, true);
					_isBreakWeaponCharging = false;
				}
				_breakLossDelayTimer = 0f;
				if (_breakGauge.State != BreakGauge.States.Hidden)
				{
					_breakGauge.Hide();
				}
				
				// Activation by squire				
				if (Scene2d.Active != null)
				{
					foreach (Squire squire in Scene2d.Active.GetGameObjectsOfType<Squire>())
					{
						Vector2 actionPosition = (new Vector2(0f, -12f)).Offset(Position2D);
						Vector2 squirePosition = ParisMath.ToVector2(squire.BodyComponent.GetCollisionAtWorldPos().Center);
						if (Vector2.DistanceSquared(actionPosition, squirePosition) <= 1296f &&
							CanActivate(squire))
						{
							squire.AddActivationTarget(this);
						}
					}
				}
			}

			for (int i = _pendingWeaponDrops.Count - 1; i >= 0; i--)
			{
				PendingWeaponDrop pendingWeaponDrop = _pendingWeaponDrops[i];
				pendingWeaponDrop.Timer -= deltaTime;
				if (pendingWeaponDrop.Timer <= 0f)
				{
					SpawnPendingWeaponDrop(pendingWeaponDrop);
					_pendingWeaponDrops.RemoveAt(i);
				}
			}
		}

		public override void WriteRecorder(BinaryWriter writer)
		{
			base.WriteRecorder(writer);
			if (Weapon != null)
			{
				writer.Write(true); // has sprite
				WeaponAnimator.WritePacket(writer);
			}
			else 
			{
				writer.Write(false); // does not have sprite
			}
			int burden = Inventory == null ? _lastRecordedBurden : Inventory.CurrentSpiritBurden;

			if (burden == _lastRecordedBurden) 
			{
				writer.Write(false); // no burden change
			}
			else 
			{
				writer.Write(true); // burden changed
				writer.Write(Inventory.CurrentSpiritBurden); //new burden
				_lastRecordedBurden = burden;
			}
		}

		private bool DetectAttackWallBounce()
		{
			int boxCount = GetAttackBoxCount();
			for (int i = 0; i < boxCount; i++)
			{
				if (DetectAttackBoxWallBounce(GetAttackBox(i), GetAttackBoxDamageInfo(i)))
				{
					return true;
				}
			}
			return false;
		}

		public void DoIntroLand()
		{
			if (Scene2d.Active.HUD is MainHUD)
			{
				(Scene2d.Active.HUD as MainHUD).HUDVisible = false;
			}

			if (_fsm.IsInState(WaitForGameLoadStateID))
			{
				_stateAfterLoad = (byte)PaladinStates.IntroLand;
			}
			else
			{
				_fsm.ChangeState((byte)PaladinStates.IntroLand);
			}
		}

		public override float GetRenderPriority()
		{
			if (_fsm.IsInState(InactiveStateID) || _fsm.IsInState((byte)PaladinStates.Open))
			{
				return InactivePriority.GetRenderPriority();
			}
			return base.GetRenderPriority();
		}

		public override void Render()
		{
			if (ShouldRenderAnimator)
			{
				if (!ContextManager.Singleton.EditorMode)
				{
					_trailEffect.Render(TrailPriority.GetRenderPriority());
				}
			}

			base.Render();

			if (ShouldRenderAnimator)
			{
				if (Weapon != null && _weaponRenderer.Visible && GetWeaponPosition() != Vector3.Zero)
				{
					_weaponRenderer.HorizontalFlipped = HorizontalFlipped;
					_weaponRenderer.Position2D = ParisMath.ToVector2(GetWeaponPosition() + AnimationOffset);
					_weaponRenderer.Render(GetRenderPriority());

					if (IsVisibleOnScreen)
					{
						if (_weaponFlashFX.Active || _paletteFlashFX.Active)
						{
							PaletteFlashFX flashFX = _weaponFlashFX.Active ? _weaponFlashFX : _paletteFlashFX;

							if (_weaponRenderer.GetDrawArguments(WeaponRenderMode.Contrast, out float weaponOrientation, out Texture2D weaponTexture, out Rectangle weaponSource, out Vector2 weaponOrigin, out SpriteEffects weaponEffects))
							{
								bool sentPaletteParam = flashFX.BeginRender();
								Renderer.Singleton.DrawTexture(weaponTexture, weaponSource, _weaponRenderer.Position2D, weaponOrigin, weaponOrientation, _weaponRenderer.Scale, weaponEffects, Color.White, GetRenderPriority());
								flashFX.EndRender(sentPaletteParam);
							}
						}
					}
				}

				if (_handAnimator.Visible)
				{
					_handAnimator.HorizontalFlipped = HorizontalFlipped;
					_handAnimator.SetPosition(Position + AnimationOffset);
					_handAnimator.Render(_handAnimatorPriorityOverride >= 0f ? _handAnimatorPriorityOverride : GetRenderPriority());

					if (IsVisibleOnScreen)
					{
						if (_paletteFlashFX.Active)
						{
							_paletteFlashFX.Render(_handAnimator, 1, GetRenderPriority());
						}
					}
				}

				if (_swipeAnimator.Visible)
				{
					_swipeAnimator.HorizontalFlipped = HorizontalFlipped;
					_swipeAnimator.SetPosition(Position + AnimationOffset);
					_swipeAnimator.Render(GetRenderPriority());
				}

				if (_punchFX.Visible)
				{
					_punchFX.HorizontalFlipped = HorizontalFlipped;
					_punchFX.SetPosition(GetWeaponPosition() + AnimationOffset);
					_punchFX.Render(GetRenderPriority());
				}

				if (_deadFXAnimator.Visible)
				{
					_deadFXAnimator.HorizontalFlipped = HorizontalFlipped;
					_deadFXAnimator.SetPosition(Position + AnimationOffset);
					_deadFXAnimator.Render(GetRenderPriority());
				}
			}
		}

		public override void RenderOverlay()
		{
			base.RenderOverlay();

			Renderer renderer = Renderer.Singleton;

			if (!ContextManager.Singleton.EditorMode)
			{
				_sendToStoragePopup.SetPosition(Position2D + PlayerSettings.SEND_TO_STORAGE_POPUP_OFFSET);
				_sendToStoragePopup.Render();

				IFontShader oldFontShader = renderer.CurrentFontShader;
				IFontShaderData oldFontShaderData = renderer.CurrentFontShaderData;
				renderer.CurrentFontShader = Renderer.Singleton.GradientFontShader;
				renderer.CurrentFontShaderData = _gradientFontShaderData;

				_breakGauge.Position = Position2D + new Vector2(-12f, -44f);
				_breakGauge.Render(0f);

				renderer.CurrentFontShader = oldFontShader;
				renderer.CurrentFontShaderData = oldFontShaderData;
			}
		}

		public override void PlayAnimation(string name, bool keepFrame = false, float speed = 1f)
		{
			if (!keepFrame || name != Animator.CurrentAnimationName)
			{
				ApplyWeaponRotation(0);
			}
			_handAnimatorPriorityOverride = -1f;

			base.PlayAnimation(name, keepFrame, speed);
			if (_handAnimationsByBodyAnimation.TryGetValue(name, out int animIndex))
			{
				int oldFrameId = _handAnimator.CurrentFrameID;
				float oldDelay = _handAnimator.Delay;
				_handAnimator.CurrentAnimationID = animIndex;
				if (keepFrame)
				{
					_handAnimator.CurrentFrameID = oldFrameId;
					_handAnimator.Delay = oldDelay;
				}
				else
				{
					_handAnimator.Replay();
					_handAnimator.Delay = Animator.Delay;
				}
				_handAnimator.PlaySpeed = speed;
				_handAnimator.Visible = true;
			}
			else
			{
				_handAnimator.Visible = false;
			}
		}

		private void PlaySwipe(string name, bool keepFrame = false, float speed = 1f)
		{
			if (Weapon == null)
			{
				return;
			}

			if (keepFrame && !_swipeAnimator.Visible)
			{
				return;
			}

			int oldFrameId = _swipeAnimator.CurrentFrameID;
			float oldDelay = _swipeAnimator.Delay;
			_swipeAnimator.Visible = true;
			_swipeAnimator.CurrentAnimationName = name;
			if (keepFrame)
			{
				_swipeAnimator.CurrentFrameID = oldFrameId;
				_swipeAnimator.Delay = oldDelay;
			}
			else
			{
				_swipeAnimator.Replay();
			}
		}

		public override void AnimationMessageReceived(string messageName)
		{
			base.AnimationMessageReceived(messageName);
			switch (messageName)
			{
				case "AttackUpImpulse":
					BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithY(PlayerSettings.PALADIN_AIR_UP_ATTACK_THRUST_IMPULSE_Y * (IsWadingInQuicksand ? 0.45f : 1f));
					BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithY(PlayerSettings.GRAVITY_ACCEL.Y);
					break;

				case "Eject":
					if (!_fsm.IsInState((byte)PaladinStates.BlacksmithMenu))
					{
						EjectSquire();
					}
					break;

				case "HideWeapon":
					_weaponRenderer.Visible = false;
					break;

				case "Plant":
					_handAnimatorPriorityOverride = Renderer.Singleton.PriorityManager.GetRenderPriority("CheckpointWeapon") - Renderer.Singleton.PriorityManager.PriorityStep / 2f;
					Weapon weapon = Weapon;
					if (weapon != null)
					{
						if (Inventory != null)
						{
							AudioManager.Singleton.PlaySound(Weapon.Info.ActivateCheckpointSound);
							if (Inventory.RemoveCurrentEquippedWeapon())
							{
								WeaponChanged(false);
							}
						}
						_weaponRenderer.Visible = false;

						SendMessageAll(((int)GameMessageType.CheckpointActivate));

						// Handles the weapon offering for spirit trial
						if (_checkpoint != null)
						{
							_checkpoint.Weapon = weapon;
						}
					}
					break;

				case "EndAttack":
					switch (_attackState)
					{
						case AttackStates.Attack:

							Weapon weapon2 = Weapon;
							if (weapon2 != null)
							{
								_weaponRenderer.Visible = true;
								if (HasBeam)
								{
									switch (Animator.CurrentAnimationName)
									{
										case "Attackdown":
											_requestedBeamDir = Vector3.Up;
											break;
										case "Attackup":
										case "Attackairup":
											_requestedBeamDir = Vector3.Down;
											break;
										default:
											_requestedBeamDir = Vector3.Right * (HorizontalFlipped ? -1 : 1);
											break;
									}
								}
							}
							else
							{
								_weaponRenderer.Visible = false;
								_punchFX.SetPosition(GetWeaponPosition());

								switch (Animator.CurrentAnimationName)
								{
									case "Attackdown":
										_punchFX.Rotation = (float)Math.PI / 2f;
										break;
									case "Attackup":
									case "Attackairup":
										_punchFX.Rotation = -(float)Math.PI / 2f;
										break;
									case "Attack":
									default:
										_punchFX.Rotation = 0f;
										break;
								}

								_punchFX.Visible = true;
								_punchFX.Replay();
							}

							MeleeAttackActiveTime = 0f;
							break;

						case AttackStates.ThrowAttack:
							Weapon weaponToThrow = Weapon;
							if (weaponToThrow != null)
							{
								if (Inventory != null && !GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.ThrowKeepWeapon) && Inventory.RemoveCurrentEquippedWeapon())
								{
									WeaponChanged(false);
								}

								WeaponProjectile proj = ((WeaponProjectile)GameObjectPoolManager.Singleton.SpawnObject("Projectiles\\WeaponProjectile", GetWeaponPositionOrDefault(ParisMath.ToVector3(BodyComponent.GetCollisionAtWorldPos().Center))));
								proj.Owner = this;
								proj.Weapon = weaponToThrow;

								if (proj.BodyComponent.CheckCollidingWithPlayfield(out var collision))
								{
									if (collision.Y > 0f)
									{
										proj.Position += new Vector3(0f, collision.Y + Math.Sign(collision.Y), 0f);
									}
								}

								// Pull the projectile back when a wall stands between the paladin and the leading edge of the projectile,
								// so that a weapon thrown against a wall or from a ledge does not start inside the playfield
								_throwRayCast.Start = new Vector2(Position.X, proj.Position.Y);
								_throwRayCast.End = new Vector2(proj.Position.X + (IsFacingRight ? proj.CollisionBox.Right : proj.CollisionBox.Left), _throwRayCast.Start.Y);
								_throwRayCast.TestMask = DirectionTests.All;
								_throwRayCast.TestStartContainedByBody = true;

								if (Scene2d.Active.CollisionManager.RayCast(_throwRayCast, out Vector2 intersection, out RigidBody _))
								{
									proj.Position -= ParisMath.ToVector3(new Vector2(_throwRayCast.End.X, _throwRayCast.End.Y) - intersection);
								}

								// Scale
								float gd = 1f;
								#if !PUBLIC
								GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.ScalePaladinWeapons, ref gd);
								#endif
								proj.Animator.Scale = gd;

								proj.Throw(Vector3.Zero, Vector3.Zero, Vector3.UnitX * (IsFacingRight ? 1 : -1) * 300f);

								SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.ThrowWeapon));

								if (CurrentSave != null && !RecorderManager.Singleton.HasAuthority)
								{
									CurrentSave.WeaponsThrown += 1;
									if (AchievementData.UnlockOnRequirement(AchievementID.StickAround, CurrentSave.WeaponsThrown))
									{
										CurrentSave.RequestSave = true;
									}
								}
							}
							break;
					}
					break;
				
				case "RotateWeapon0":
					ApplyWeaponRotation(0);
					break;

				case "RotateWeapon90":
					ApplyWeaponRotation(1);
					break;

				case "RotateWeapon180":
					ApplyWeaponRotation(2);
					break;

				case "RotateWeapon270":
					ApplyWeaponRotation(3);
					break;
			}
		}

		public override void AnimationFinished()
		{
			base.AnimationFinished();
			switch (_fsm.CurrentState)
			{
				case (byte)PaladinStates.TeleportOut:
					if (Animator.Finished)
					{
						MasterVisibility = false;
						BodyComponent.Enabled = false;
						Scene2d.Active.CollisionManager.InvalidateGameObject(this);
						Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
					}
					break;

				case (byte)PaladinStates.TeleportIn:
					_fsm.ChangeState(InactiveStateID);
					break;

				case (byte)PaladinStates.Close:
					_fsm.ChangeState(IdleStateID);
					break;
			}
		}

		private Vector3 GetWeaponPosition() => GetWeaponPositionOrDefault(Vector3.Zero);

		private Vector3 GetWeaponPositionOrDefault(Vector3 defaultPosition)
		{
			Vector2 position = new Vector2();
			if (Animator.TryGetAnchorPointByName("Weapon", ref position))
			{
				return ParisMath.ToVector3(position);
			}
			return defaultPosition;
		}

		private void UpdateTargetLock(float deltaTime)
		{
			bool facing = false;
			bool notFacing = false;
			bool needsAttentionShift = false;
			Enemy targetLock = null;
			float bestDist = float.MaxValue;

			foreach (Enemy enemy in Scene2d.Active.GetGameObjectsOfType<Enemy>())
			{
				if (enemy.IsDead || !enemy.Active)
				{
					continue;
				}
				float sqDist = Vector2.DistanceSquared(Position2D, enemy.Position2D);
				if (enemy.CanTargetLockPlayer(this))
				{
					if (targetLock == null || sqDist < bestDist)
					{
						bestDist = sqDist;
						targetLock = enemy;

						bool isFacing = IsFacing(enemy);
						facing = facing || isFacing;
						notFacing = notFacing || !isFacing;
					}
				}
				else if (sqDist < 128f * 128f)
				{
					bool isFacing = IsFacing(enemy);
					facing = facing || isFacing;
					notFacing = notFacing || !isFacing;
				}

				if (facing && notFacing)
				{
					needsAttentionShift = true;
					break;
				}
			}

			if (!needsAttentionShift && targetLock != null)
			{
				_targetLock = targetLock;
			}
			else
			{
				_targetLock = null;
			}
		}

		// If returns true, it means we are breaking so the other buttons must not be processed.
		private bool UpdateBreak(float deltaTime)
		{
			GamePlayerController controller = Controller as GamePlayerController;
			Weapon weapon = Weapon;
			if (weapon != null && Inventory != null && controller.BreakWeaponAction.IsTriggered)
			{
				bool doBreaking = false;
				if (!_breakMustRelease) 
				{
					switch (_breakGauge.State) {
						case BreakGauge.States.Disappearing:
							break;

						case BreakGauge.States.Hidden:
							_breakGauge.Show();
							break;

						case BreakGauge.States.Active:
							doBreaking = true;
							break;
					}
				}

				if (doBreaking)
				{
					_breakLossDelayTimer = 0f;
					_breakTimer += deltaTime;

					if (!_isBreakWeaponCharging)
					{
						AudioManager.Singleton.PlaySound(BreakWeaponChargeSound);
						_isBreakWeaponCharging = true;
					}

					if (_breakTimer < PlayerSettings.PALADIN_WEAPON_BREAK_TOTAL_TIME)
					{
						float lowFreq = (ParisMath.Clamp(_breakTimer / PlayerSettings.PALADIN_WEAPON_BREAK_TOTAL_TIME, 0f, 1f) * 0.5f) + 0.1f;
						float highFreq = 0f;
						InputManager.Singleton.SetRumble(controller.GetControllerType(), lowFreq, highFreq, 0.04f);
					}
					else
					{
						InputManager.Singleton.SetRumble(controller.GetControllerType(), 0.2f, 1f, 1.2f);
						bool keepWeapon = true;

						#if !PUBLIC
						GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.NoBreakWeapon, ref keepWeapon);
						#endif

						if (keepWeapon && Inventory.RemoveCurrentEquippedWeapon())
						{
							WeaponChanged(false);
						}						
						
						weapon.Break(this, _weaponRenderer.Position2D, Weapon.WeaponBreakType.SpellCast, keepWeapon);
						OnWeaponBreak(weapon);

						SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.BreakWeapon));
						SendMessageAll((int)GameMessageType.PlayerCastSpell, new PaladinCastSpellMessageInfo(this), true, true);

						if (CurrentSave != null && !RecorderManager.Singleton.HasAuthority)
						{
							CurrentSave.WeaponsBroken += 1;
							if (AchievementData.UnlockOnRequirement(AchievementID.IntoShatters, CurrentSave.WeaponsBroken))
							{
								CurrentSave.RequestSave = true;
							}
						}

						_breakTimer = 0f;

						if (_isBreakWeaponCharging)
						{
							AudioManager.Singleton.StopSound(BreakWeaponChargeSound, true);
							_isBreakWeaponCharging = false;
						}
						_breakMustRelease = true;
						_breakGauge.Hide(true);
					}
					return true;
				}
			}
			else /* no break weapon action */
			{
				// No weapon or no break input automatically stops the break cooldown charging
				if (_isBreakWeaponCharging)
				{
					AudioManager.Singleton.StopSound(BreakWeaponChargeSound, true);
					_isBreakWeaponCharging = false;
				}

				// Drain slowly after a grace period if no break button is maintained
				_breakLossDelayTimer += deltaTime;
				if (_breakLossDelayTimer > 0.6f)
				{
					_breakTimer -= deltaTime * 0.4f;
					if (_breakTimer < 0f)
					{
						if (_breakGauge.State == BreakGauge.States.Active)
						{
							_breakGauge.Hide();
						}
						_breakTimer = 0f;
					}
				}
				_breakMustRelease = false;
			}
			return false;
		}

		protected override byte GetLandingState()
		{
			if (Controller.GetDirection().Y < 0f)
			{
				return (byte)PaladinStates.Crouch;
			}
			return IdleStateID;
		}

		protected override void Land()
		{
			bool repeatDownAttack = false;
			if (_attackState != AttackStates.Idle && _lastAttackTimer < 4f / 30f && _weaponDamageInfo != null && _weaponDamageInfo.IsDownAttack)
			{
				repeatDownAttack = true;
			}

			base.Land();

			if (!_isInQuicksand)
			{
				SpawnPuff("Jumppuffland", false);
			}
			_thrustAttacked = false;

			if (repeatDownAttack)
			{
				StartAttack();
			}
		}

		public override void OnEnterQuicksand()
		{
			base.OnEnterQuicksand();
			_thrustAttacked = false;
		}

		public void WeaponChanged(bool immediate)
		{
			Weapon weapon = Weapon;
			if (weapon != (_weaponRenderer.Visible ? _weaponRenderer.Weapon : null))
			{
				_log.Info("Weapon: {0}", weapon != null ? weapon.Info.Name : "none");
			}
			if (weapon != null)
			{
				_weaponRenderer.Weapon = weapon;
				_weaponRenderer.Visible = true;
			}
			else
			{
				_weaponRenderer.Visible = false;
				_weaponDamageInfo = null;
			}
			SendMessageAll(((int)GameMessageType.WeaponChanged), new WeaponChangedMessageInfo(Inventory, immediate));
		}

		private void ApplyWeaponRotation(int directionIndex)
		{
			_attackDirectionIndex = directionIndex;
			_weaponRenderer.Rotation = directionIndex * (float)(Math.PI / 2.0);
		}

		public override int GetAttackBoxCount()
		{
			int count = base.GetAttackBoxCount();
			if (Weapon != null && _weaponRenderer.Visible && _attackState == AttackStates.Attack)
			{
				count += _weaponRenderer.GetAttackBoxCount();
			}
			return count;
		}

		public override Rectangle GetAttackBox(int index)
		{
			int baseAttackBoxCount = base.GetAttackBoxCount();
			if (index < baseAttackBoxCount)
			{
				return base.GetAttackBox(index);
			}

			index -= baseAttackBoxCount;
			if (Weapon != null && _weaponRenderer.Visible && _attackState == AttackStates.Attack && index < _weaponRenderer.GetAttackBoxCount())
			{
				return _weaponRenderer.GetAttackBox(index);
			}

			return Rectangle.Empty;
		}

		public override DamageInfo GetAttackBoxDamageInfo(int index)
		{
			if (!CanDoDamage)
			{
				return null;
			}

			int baseAttackBoxCount = base.GetAttackBoxCount();
			if (index < baseAttackBoxCount)
			{
				return base.GetAttackBoxDamageInfo(index);
			}

			index -= baseAttackBoxCount;
			if (Weapon != null && _weaponRenderer.Visible && _attackState == AttackStates.Attack && index < _weaponRenderer.GetAttackBoxCount())
			{
				return _weaponDamageInfo;
			}

			return null;
		}

		public override bool Hurt(DamageInfo damageInfo)
		{			
			bool hurt = base.Hurt(damageInfo);
			if (hurt)
			{
				if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.HitPetrify))
				{
					OnPetrify();
				}

				if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.HitLoseWeapons))
				{
					while (Weapon != null)
					{
						DropWeapon(DropWeaponType.DisarmedByWendigo, true);
					}
					WeaponChanged(true);
				}

				if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.HitEject))
				{
					_actionBackBuffers[(int)ActionBackBuffers.Eject] = 0.15f;
				}
			}
			return hurt;
		}

		public void OnWeaponBreak(Weapon weapon) {
			if (GameInfo.Singleton.CurrentGameMode == GameMode.Story && weapon != null && !weapon.Info.IsUltimate) {
				if (GameInfo.Singleton.IsStoryModeRemixed) {
					CurrentSave.SpiritsReleasedRemixed += weapon.MaxDurability;
				} else {
					CurrentSave.SpiritsReleasedClassic += weapon.MaxDurability;
				}
			}
		}

		private void PlayWeaponAttackSound()
		{
			if (Weapon != null && Weapon.Info.AttackSounds != null && Weapon.Info.AttackSounds.Count > 0)
			{
				int index = ParisMath.GetRandom(0, Weapon.Info.AttackSounds.Count - 1);
				AudioManager.Singleton.PlaySound(Weapon.Info.AttackSounds[index].Snd);
			}
		}

		protected override void StartAttack(bool playSounds = true)
		{
			Weapon weapon = Weapon;
			bool downwardAttack = false;

			float animSpeed = weapon != null ? weapon.Info.Speed : 1f;
			#if !PUBLIC
			if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.FastWeapons))
			{
				animSpeed *= 10f;
			}
			#endif

			_attackDownBounce = false;
			_attackDownBounceCounter = 0;
			_lastAttackTimer = 0f;

			if (Weapon != null)
			{
				_weaponDamageInfo = new DamageInfoEx(this, Weapon.Info.Damage * GetAttackDamageFactor(), Weapon.Info.DamageType);
			}
			else
			{
				_weaponDamageInfo = new DamageInfoEx(this, PlayerSettings.PALADIN_PUNCH_DAMAGE, WeaponType.Punch);
			}

			if (_fsm.IsInState((byte)PaladinStates.Crouch))
			{
				PlayAnimation("Crouchattack", false, animSpeed);
				PlaySwipe("Crouchattackswipe", false, animSpeed);
				if (playSounds)
				{
					PlayWeaponAttackSound();
				}

				MeleeAttackHeight = ShieldHeight.Low;
				HasStartedMeleeAttack = true;
				SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.CrouchAttack));
			}
			else 
			{
				Vector2 direction = Vector2.Zero;
				if (!_fsm.IsInState((byte)PaladinStates.BlacksmithMenu))
				{
					direction = Controller.GetDirection();
				}

				if ((!IsOnGround || ShouldJump) && direction.Y > 0f)
				{
					if (!_thrustAttacked || _isInQuicksand)
					{
						_thrustAttacked = true;
						PlayAnimation("Attackairup", false, animSpeed);
						PlaySwipe("Attackupswipe", false, animSpeed);
						if (Weapon != null)
						{
							AudioManager.Singleton.PlaySound(Weapon.Info.AttackSoundUpward);
						}
						HasStartedJump = true;
						SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.AirUpAttack));
					}
					else
					{
						return;
					}
				}
				else if (direction.Y > 0f)
				{
					PlayAnimation("Attackup", false, animSpeed);
					PlaySwipe("Attackupswipe", false, animSpeed);
					if (Weapon != null)
					{
						AudioManager.Singleton.PlaySound(Weapon.Info.AttackSoundUpward);
					}
					SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.UpAttack));
				}
				else if (!IsOnGround && direction.Y < 0f)
				{
					downwardAttack = true;
					_weaponDamageInfo.IsDownAttack = true;
					PlayAnimation("Attackdown", false, animSpeed);
					PlaySwipe("Attackdownswipe", false, animSpeed);
					if (playSounds)
					{
						PlayWeaponAttackSound();
					}
					SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.DownAttack));
				}
				else
				{
					PlayAnimation("Attack", false, animSpeed);
					PlaySwipe("Attackswipe", false, animSpeed);
					if (playSounds)
					{
						PlayWeaponAttackSound();
					}
				}

				MeleeAttackHeight = ShieldHeight.High;
				HasStartedMeleeAttack = true;
			}

			if (Weapon == null)
			{
				AudioManager.Singleton.PlaySound(FistAttackSound);
			}

			if (_shieldBlockTimer < GameSettings.Singleton.ParryWindowDuration)
			{
				_weaponDamageInfo.IsParryFor = _lastBlockedAttacker;
				
				if (_lastBlockedAttacker is Enemy enemy && enemy.CanBeStaggered)
				{
					AudioManager.Singleton.PlaySound(ParrySound);
					Scene2d.Active.ApplyPlayfieldFlash(Playfield.FlashLayers.Background0, PanzerPaladinColors.Orange, Color.White, 0f, 1f, .5f);
					_paletteFlashFX.Start(PaletteFlashAnimation.PARRY_CONFIRMED);

					if (CurrentSave != null && !RecorderManager.Singleton.HasAuthority)
					{
						CurrentSave.SuccessfulParries += 1;
						if (AchievementData.UnlockOnRequirement(AchievementID.SwordMaster, CurrentSave.SuccessfulParries))
						{
							CurrentSave.RequestSave = true;
						}
					}
				}
			}

			base.StartAttack(playSounds);

			if (downwardAttack) // Set after the common settings so it doesnt interfere with it
			{
				_stopAttackOnAnimationDone = false;	
			}
		}

		private void StartInterruptedAttack(string anim, string swipeAnim)
		{
			PlayAnimation(anim, true);
			PlaySwipe(swipeAnim, true);
			_stopAttackOnAnimationDone = true;
			_attackDownBounce = false;
			_attackDownBounceCounter = 0;
		}

		protected override void DoneAttack(bool cancelVFX)
		{
			base.DoneAttack(cancelVFX);
			
			if (cancelVFX)
			{
				_punchFX.Visible = false;
			}

			_weaponDamageInfo = null;

			PlayerInventory inventory = Inventory;
			if (Weapon == null && inventory != null)
			{
				if (inventory.NextWeapon())
				{
					WeaponChanged(false);
				}
			}

			if (Weapon != null)
			{
				_weaponRenderer.Weapon = Weapon;
				_weaponRenderer.Visible = true;
				ApplyWeaponRotation(0);
			}

			MeleeAttackActiveTime = null;
		}

		private void HandleDownAttackBounce(GameObject2d victim) 
		{
			Character characterVictim = victim as Character;
			float previousXSpeed = BodyComponent.Displacement.Speed.X;

			_attackDownBounce = true;
			if (Math.Abs(previousXSpeed) < 70f)
			{
				_attackDownBounceCounter++;
			}

			float bonusApplied = 0f;
			int adjustedCounter = _attackDownBounceCounter - 2;

			float xSpeed = previousXSpeed;
			if (characterVictim != null && characterVictim.RepulseDownStab) 
			{
				bonusApplied = Math.Sign(_lastSafePosition.X - Position.X) * 240f;
				xSpeed = bonusApplied;
			}
			else if (adjustedCounter >= 0f) 
			{
				bonusApplied = (60f + Math.Min(30f * adjustedCounter, 120f)) * (IsFacingRight ? 1 : -1);
				xSpeed = Math.Max(Math.Abs(previousXSpeed), Math.Abs(bonusApplied)) * (IsFacingRight ? 1 : -1);
			}

			BodyComponent.Displacement.Speed = new Vector3(xSpeed, PlayerSettings.PALADIN_DOWN_ATTACK_BOUNCE_IMPULSE_Y, 0f);
		}
	
		private void HandleUpAttackBounce(GameObject2d victim) 
		{
			Character characterVictim = victim as Character;
			if (characterVictim != null && !characterVictim.IsDead)
			{
				BodyComponent.Displacement.Speed = new Vector3(60f * (IsFacingRight ? 1 : -1), 60f, 0f);

				if (_fsm.IsInState(JumpStateID))
				{
					_fsm.ChangeState(FallStateID);
				}
			}
		}

		public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
		{
			base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);

			if (attackResult.Result == AttackResult.Outcome.Connect || attackResult.Result == AttackResult.Outcome.WallConnect)
			{
				bool isDownAttack = Animator.CurrentAnimationName == "Attackdown";
				bool isUpAirAttack = Animator.CurrentAnimationName == "Attackairup";
				Character characterVictim = victim as Character;

				if (isDownAttack)
				{
					HandleDownAttackBounce(victim);
				}
				else if (isUpAirAttack && !IsOnGround) 
				{
					HandleUpAttackBounce(victim);
				}
				else if (attackResult.Result == AttackResult.Outcome.WallConnect)
				{
					DamageInfo info = attackResult.DamageInfo;
					info.PushbackImpulse = HitWallPushback;
					InitializePushback(info, -ParisMath.InvertFacing(Vector3.UnitX, IsFacingRight));
					ApplyAttackPushback(null);
					_attackPushedBackOnWall = true;
				}

				if (Weapon != null)
				{
					if (attackResult.Result == AttackResult.Outcome.Connect)
					{
						if (Weapon.ApplyDurabilityLoss(this, PlayerSettings.WEAPON_DURABILITY_LOSS_ON_HIT))
						{
							Weapon.Break(this, _weaponRenderer.Position2D, Weapon.WeaponBreakType.DurabilityLoss);
							OnWeaponBreak(Weapon);

							if (Inventory != null && Inventory.RemoveCurrentEquippedWeapon())
							{
								WeaponChanged(false);

								if (isDownAttack)
								{
									ApplyWeaponRotation(2);
									if (_weaponDamageInfo != null)
									{
										int oldID = _weaponDamageInfo.AttackID;
										if (Weapon != null)
										{
											_weaponDamageInfo = new DamageInfoEx(this, Weapon.Info.Damage * GetAttackDamageFactor(), Weapon.Info.DamageType);
										}
										else
										{
											_weaponDamageInfo = new DamageInfoEx(this, PlayerSettings.PALADIN_PUNCH_DAMAGE, WeaponType.Punch);
										}
										_weaponDamageInfo.IsDownAttack = true;
										_weaponDamageInfo.AttackID = oldID;
									}
								}
								else if (Weapon != null)
								{
									_weaponRenderer.Visible = false;
								}
							}
						}
						else
						{
							SendMessageAll(((int)GameMessageType.WeaponUpdated), new WeaponUpdatedMessageInfo(Inventory));
						}
					}
				}
				else
				{
					if (isDownAttack)
					{
						Vector2 punchPos = Vector2.Zero;
						Animator.TryGetAnchorPointByName("Weapon", ref punchPos);
						_punchFX.SetPosition(punchPos);
						_punchFX.Visible = true;
						_punchFX.Replay();
					}
					
					if (characterVictim == null || !characterVictim.IsDead)
					{
						AudioManager.Singleton.StopSound(FistAttackSound);
						AudioManager.Singleton.PlaySound(FistHitSound);
					}
				}
			}
		}

		public override void OnAttackBlock(DamageInfoEx attackInfo, AttackResult attackResult)
		{
			base.OnAttackBlock(attackInfo, attackResult);
			if (_lastBlockedAttacker is Enemy)
			{
				_shieldBlockTimer = 0f;
			}

			SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.Shield));
		}

		private void StartThrow()
		{
			_stopAttackOnAnimationDone = true;
			if (_attackState == AttackStates.Idle)
			{
				_attackState = AttackStates.ThrowAnticipation;
				if (_fsm.IsInState((byte)PaladinStates.Crouch))
				{
					PlayAnimation("Crouchattack");
				}
				else
				{
					PlayAnimation("Attack");
				}
			}
		}

		public override bool CanAddWeapon(Weapon weapon)
		{
			return true;
		}

		public override void AddWeapon(Weapon weapon, bool forceEquip = false)
		{
			Weapon prevWeapon = Weapon;
			PlayerInventory.SubInventoryType type = Inventory.AddWeapon(weapon, forceEquip);
			if (type == PlayerInventory.SubInventoryType.Storage)
			{
				_sendToStoragePopup.Visible = true;
				_sendToStoragePopup.CurrentAnimationName = "Idle";
				_sendToStoragePopup.Replay();
				_sendToStoragePopup.PlaySpeed = 0.5f;
			}
			else if (type == PlayerInventory.SubInventoryType.Equipment)
			{
				SendMessageAll(((int)GameMessageType.WeaponAddedEquipped), new WeaponAddedEquippedMessageInfo(Position2D + PlayerSettings.SEND_TO_EQUIPMENT_POPUP_OFFSET + (float)ParisMath.GetRandom(-6, 6)* Vector2.UnitX, Inventory.GetEquippedWeaponCount() - 1));
			}

			if (prevWeapon != Weapon)
			{
				if (_attackState == AttackStates.Idle)
				{
					WeaponChanged(false);
				}
			}
		}

		public override void OnMovedOutsideScene()
		{
			if (Animator.CurrentAnimationName != "Attackairup")
			{
				base.OnMovedOutsideScene();
			}
		}

		private void EjectSquire()
		{
			if (_squire != null)
			{
				_squire.EjectFromPaladin(this, HP == 0);
				_squire = null;

				SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.Eject));
				if (!IsPetrified && IsAvailable) {
					_fsm.ChangeState(InactiveStateID);
				}
			}
		}

		public void BoardSquire(Squire squire)
		{
			_squire = squire;
			SetCamera(squire.Camera, null, false);
			_fsm.ChangeState((byte)PaladinStates.Close);
		}

		public void ActivateCheckpoint(Checkpoint checkpoint)
		{
			_checkpoint = checkpoint;
			_fsm.ChangeState((byte)PaladinStates.ActivateCheckpoint);
		}

		public override void OnCurrentWeaponHealed()
		{
			base.OnCurrentWeaponHealed();

			_weaponFlashFX.Start(PaletteFlashAnimation.REPAIR_WEAPON);
			SendMessageAll(((int)GameMessageType.WeaponUpdated), new WeaponUpdatedMessageInfo(Inventory));
		}

		private void InitializePetrification()
		{
			if (_petrifiedRock != null)
			{
				_petrifiedRock.Active = false;
			}
			_petrifiedRock = (Breakable)GameObjectPoolManager.Singleton.SpawnObject(PETRIFIED_ROCK_PROJECT_TEMPLATE, Position);
			_petrifiedRock.HorizontalFlipped = HorizontalFlipped;
		}

		public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
		{
			base.ProcessMessage(sender, messageType, param);
			switch ((GameMessageType)messageType)
			{
				case GameMessageType.CheatChanged:
					CheatMessageExtraInfo cheatMessage = param as CheatMessageExtraInfo;
					if (cheatMessage != null && cheatMessage.ID == (int)GameCheats.GiveWeapon)
					{
						if (Inventory != null)
						{
							if (Inventory.CurrentEquippedWeapon == null)
							{
								AddWeapon(new Weapon(WeaponManager.Singleton.Weapons["ArmingSword"]));
							}
							else
							{
								List<string> keyList = new List<string>(WeaponManager.Singleton.Weapons.Keys);
								int index;
								WeaponInfo info;
								do
								{
									index = ParisMath.GetRandom(0, keyList.Count - 1);
									info = WeaponManager.Singleton.Weapons[keyList[index]];
								} while (info.DamageType == WeaponType.Whip);
								
								AddWeapon(new Weapon(info));
							}
						}
					}
					else if (cheatMessage != null && cheatMessage.ID == (int)GameCheats.GiveAllWeapons)
					{
						if (Inventory != null)
						{
							foreach (string k in WeaponManager.Singleton.Weapons.Keys)
							{
								WeaponInfo info = WeaponManager.Singleton.Weapons[k];
								if (info.DamageType != WeaponType.Whip)
								{
									AddWeapon(new Weapon(info));
								}
							}
						}
					}
					break;

				case GameMessageType.WendigoRoarTutorialEvent: // Message sent by wendigo when player is hit

					if (IsDead || !HasControl)
						break;

					BodyComponent.Displacement.Speed = new Vector3(-50f, -100f, 0f);
					BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithX(-50f);
					_fsm.ChangeState(HurtStateID);
					while (Weapon != null) {
						DropWeapon(DropWeaponType.DisarmedByWendigo, true);
					}
					WeaponChanged(true);

					break;
			}
		}

		public void TeleportOut()
		{
			_fsm.ChangeState((byte)PaladinStates.TeleportOut);
		}

		public void TeleportIn()
		{
			_fsm.ChangeState((byte)PaladinStates.TeleportIn);
		}

		protected override bool CanFlipToMovement(int direction)
		{
			return base.CanFlipToMovement(direction) && 
				(_targetLock == null || (_targetLock != null && !(direction * Math.Sign(_targetLock.Position.X - Position.X) < 0)));
		}

		public void OnPetrify() {
			if (!IsPetrified) {
				if (_fsm.IsInState((byte)PaladinStates.Open)) {
					_fsm.ChangeState((byte)PaladinStates.OpenPetrified);
				} else {
					_fsm.ChangeState((byte)PaladinStates.ClosedPetrified);
				}
			}
		}

		public void ForcefulSquireEjection(float trailDuration, bool isAvailable = true) {
			DoneAttack(true);
			_trailEffect.Filter = isAvailable ? _paletteForcefulEjectFilter : _paletteTrailFilter;
			_trailExtraTimer = trailDuration;
			PaletteFlashEffect.Start(PaletteFlashAnimation.FORCEFUL_EJECT_START);
			if (isAvailable) {
				_fsm.ChangeState((byte)PaladinStates.Open);
			} else {
				_fsm.ChangeState((byte)PaladinStates.OpenUnavailable);
			}
		}

		protected override bool CanStartFallthrough()
		{
			foreach (Ladder ladder in Scene2d.Active.GetGameObjectsOfType<Ladder>())
			{
				if (ladder.ZoneAtWorldPos.Intersects(BodyComponent.GetCollisionAtWorldPos()))
				{
					return false;
				}
			}
			return base.CanStartFallthrough();
		}

		public override void StateWaitForGameLoad(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateWaitForGameLoad(stateStep, deltaTime);
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					MasterVisibility = false;
					break;
				case FSM.StateStep.Exit:
					MasterVisibility = true;

					if (GameInfo.Singleton.CurrentGameMode == GameMode.Speedrun || GameInfo.Singleton.CurrentGameMode == GameMode.Challenge)
					{
						StageInfo currentStage = GameInfo.Singleton.CurrentSpeedrunStage;
						Inventory.Reset();
						if (!currentStage.SpeedLoadoutSlot1.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[currentStage.SpeedLoadoutSlot1.ID]));
						}
						if (!currentStage.SpeedLoadoutSlot2.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[currentStage.SpeedLoadoutSlot2.ID]));
						}
						if (!currentStage.SpeedLoadoutSlot3.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[currentStage.SpeedLoadoutSlot3.ID]));
						}
						if (!currentStage.SpeedLoadoutSlot4.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[currentStage.SpeedLoadoutSlot4.ID]));
						}
						WeaponChanged(true);
					}
					else if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament && TournamentManager.Singleton.CurrentLevelIndex == 0) 
					{
						Inventory.Reset();
						if (!GameSettings.Singleton.TournamentLoadoutSlot1.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[GameSettings.Singleton.TournamentLoadoutSlot1.ID]));
						}
						if (!GameSettings.Singleton.TournamentLoadoutSlot2.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[GameSettings.Singleton.TournamentLoadoutSlot2.ID]));
						}
						if (!GameSettings.Singleton.TournamentLoadoutSlot3.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[GameSettings.Singleton.TournamentLoadoutSlot3.ID]));
						}
						if (!GameSettings.Singleton.TournamentLoadoutSlot4.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[GameSettings.Singleton.TournamentLoadoutSlot4.ID]));
						}
						if (!GameSettings.Singleton.TournamentLoadoutSlot5.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[GameSettings.Singleton.TournamentLoadoutSlot5.ID]));
						}
						if (!GameSettings.Singleton.TournamentLoadoutSlot6.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[GameSettings.Singleton.TournamentLoadoutSlot6.ID]));
						}
						if (!GameSettings.Singleton.TournamentLoadoutSlot7.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[GameSettings.Singleton.TournamentLoadoutSlot7.ID]));
						}
						if (!GameSettings.Singleton.TournamentLoadoutSlot8.IsEmpty)
						{
							Inventory.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons[GameSettings.Singleton.TournamentLoadoutSlot8.ID]));
						}
						WeaponChanged(true);
					}
					break;
			}
		}

		protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateIdle(stateStep, deltaTime);
			if (!_fsm.IsInState(IdleStateID))
			{
				return;
			}
			switch (stateStep)
			{
				case FSM.StateStep.Update:
					_activationFocus = FindClosestActivationTarget();
					if (_activationFocus != null && ShouldActivateTarget)
					{
						_activationFocus.Activate(this);
					}
					else if (ShouldBackStep)
					{
						_fsm.ChangeState((byte)PaladinStates.Backstep);
					}
					else if (ShouldThrow)
					{
						StartThrow();
					}
					else if (CanInterruptAttack && Controller.GetDirection().Y < 0f)
					{
						if (_attackState != AttackStates.Idle)
						{
							StartInterruptedAttack("Crouchattack", "Crouchattackswipe");
						}
						_fsm.ChangeState((byte)PaladinStates.Crouch);
					}
					break;
				case FSM.StateStep.Exit:
					if (IsActivePlayerObject && _fsm.NextState != (byte)PaladinStates.Open && _fsm.NextState != FallStateID && _fsm.NextState != DeadFromPitStateID && _fsm.NextState != DyingStateID)
					{
						HasBeenUsed = true;
					}
					break;
			}
		}

		protected override void StateDeadFromPit(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateDeadFromPit(stateStep, deltaTime);
			if (stateStep == FSM.StateStep.Enter)
			{
				DropWeapon(DropWeaponType.DeathFarAwayDrop);
			}
		}

		protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateDying(stateStep, deltaTime);
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					AudioManager.Singleton.PlaySound(ExplodeSound);
					PlayAnimation("Deathbeginning", true, 1f);
					DropWeapon(DropWeaponType.DeathNormal);
					break;

				case FSM.StateStep.Update:
					if (Animator.Finished)
					{
						GameObjectPoolManager.Singleton.SpawnObject("FX\\PaladinExplosionFX", Position - Vector3.Up * 10f);
						_fsm.ChangeState((byte)PaladinStates.Open);
					}
					break;

				case FSM.StateStep.Exit:
					CanDoDamage = true;
					break;
			}
		}

		protected override void StateWalk(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateWalk(stateStep, deltaTime);
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					_backstepOverrideIdleTimer = 0f;
					_walkPuffTimer = 0f;
					SpawnPuff("Walkpuff", true);
					break;
				case FSM.StateStep.Update:
					_walkPuffTimer += deltaTime;
					if (_walkPuffTimer >= 0.2f)
					{
						_walkPuffTimer = 0f;
						SpawnPuff("Walkpuff", true);
					}

					_activationFocus = FindClosestActivationTarget();
					if (_activationFocus != null && ShouldActivateTarget)
					{
						_activationFocus.Activate(this);
					}
					else if (ShouldBackStep)
					{
						_fsm.ChangeState((byte)PaladinStates.Backstep);
					}
					else if (ShouldThrow)
					{
						StartThrow();
					}
					break;
			}
		}

		private void StateCrouch(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					if (_attackState == AttackStates.Idle)
					{
						PlayAnimation("Crouch");
					}
					AudioManager.Singleton.PlaySound(CrouchSound);
					BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithX(GroundDeclerationX);
					BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;
					Dirty = true;
					break;

				case FSM.StateStep.Update:
					if (_justFinishedAttack)
					{
						PlayAnimation("Crouch");
					}

					Vector2 direction2 = Controller.GetDirection();
					int sign = Math.Sign(direction2.X);
					if (CanInterruptAttack && sign != 0 && CanFlipToMovement(sign))
					{
						HorizontalFlipped = sign < 0;
					}

					if (ShouldAttack)
					{
						StartAttack();
					}
					else if (ShouldThrow)
					{
						StartThrow();
					}
					else if (ShouldJump)
					{
						if (_attackState != AttackStates.Idle && !_isInQuicksand)
						{
							if (CanInterruptAttack)
							{
								StartInterruptedAttack("Attack", "Attackswipe");
							}
							else
							{
								DoneAttack(true);
							}
						}
						if (direction2.Y < 0f && StartFallthrough())
						{
							return;
						}
						StartJump();
					}
					else if (ShouldBackStep)
					{
						_fsm.ChangeState((byte)PaladinStates.Backstep);
					}
					else if (CanInterruptAttack && direction2.Y >= 0f)
					{
						if (_attackState != AttackStates.Idle)
						{
							StartInterruptedAttack("Attack", "Attackswipe");
						}
						_fsm.ChangeState(IdleStateID);
					}
					else if (!IsOnGround && !_isInQuicksand)
					{
						_fsm.ChangeState(FallStateID);
					}
					break;

				case FSM.StateStep.Exit:
					Dirty = true;
					break;
			}
		}

		protected override void StateJump(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateJump(stateStep, deltaTime);
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					break;
				case FSM.StateStep.Update:
					if (ShouldBackStep)
					{
						_fsm.ChangeState((byte)PaladinStates.Backstep);
					}
					else if (ShouldThrow)
					{
						StartThrow();
					}
					break;
			}
		}

		protected override void StateFall(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateFall(stateStep, deltaTime);
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					break;
				case FSM.StateStep.Update:
					if (ShouldBackStep)
					{
						_fsm.ChangeState((byte)PaladinStates.Backstep);
					}
					else if (ShouldThrow)
					{
						StartThrow();
					}
					break;
			}
		}

		protected override void StateHurt(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateHurt(stateStep, deltaTime);
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					_thrustAttacked = false;
					break;
				case FSM.StateStep.Update:
					break;
				case FSM.StateStep.Exit:
					break;
			}
		}

		protected override void StateInactive(FSM.StateStep stateStep, float deltaTime)
		{
			base.StateInactive(stateStep, deltaTime);
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					_targetLock = null;
					_deadFXAnimator.Replay();
					_deadFXAnimator.Visible = IsDead;
					BodyComponent.Enabled = true;
					BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
					BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
					break;

				case FSM.StateStep.Update:
					_deadFXAnimator.Visible = IsDead;
					break;

				case FSM.StateStep.Exit:
					_trailEffect.Filter = _paletteTrailFilter;
					_deadFXAnimator.Visible = false;
					break;
			}
		}

		private void StateBackstep(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					CanBeHurt = false;
					if (_attackState == AttackStates.Idle)
					{
						PlayAnimation("Backdash");
					}
					AudioManager.Singleton.PlaySound(BackStepSound);
					_trailEffect.Filter = _paletteTrailFilter;
					_trailActive = true;
					PaletteFlashEffect.Start(PaletteFlashAnimation.BACKDASH_START);

					BodyComponent.Displacement.Speed = ParisMath.InvertFacing(PlayerSettings.PALADIN_BACKSTEP_IMPULSE, !IsFacingRight) * (_isInQuicksand ? 0.4f : 1f);
					BodyComponent.Displacement.Acceleration = new Vector3(PlayerSettings.PALADIN_BACKSTEP_DECELERATION, PlayerSettings.GRAVITY_ACCEL.Y, 0f);
					BodyComponent.Displacement.MaxSpeed = _isInQuicksand ? 3.75f * Vector3.UnitY : PlayerSettings.GRAVITY_MAX;
					_localTimer = PlayerSettings.PALADIN_BACKSTEP_INVULNERABILITY_DURATION;
					_backstepQuickReversalTimer = PlayerSettings.PALADIN_BACKSTEP_QUICK_REVERSAL_DURATION;

					SendMessage(_hud, (int)GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.BackStep));
					break;

				case FSM.StateStep.Update:

					// Backstep early reversal
					if (_backstepQuickReversalTimer > 0f)
					{
						_backstepQuickReversalTimer -= deltaTime;

						if (_targetLock == null)
						{
							Vector2 direction = Controller.GetDirection();
							if (direction.X != 0f)
							{
								int desiredSign = -Math.Sign(direction.X);
								int currentSign = Math.Sign(BodyComponent.Displacement.Speed.X);
								if (currentSign != desiredSign)
								{
									AudioManager.Singleton.PlaySound(BackStepSound);
									PaletteFlashEffect.Start(PaletteFlashAnimation.BACKDASH_START);

									BodyComponent.Displacement.Speed *= new Vector3(-1f, 1f, 0f);
									SpawnPuff("Jumppuffland", false);
									HorizontalFlipped = !HorizontalFlipped;

									_backstepQuickReversalTimer = 0f;
								}
							}
						}

						if (_backstepQuickReversalTimer <= 0f && !_stopAttackOnAnimationDone) // Forcefully finish attack if cut short by backstep
						{
							DoneAttack(false);
						}
					}

					if (_localTimer > 0f)
					{
						_localTimer -= deltaTime;
						if (_localTimer <= 0f)
						{
							CanBeHurt = true;
							_localTimer = 0f;
						}
					}
					if (_justFinishedAttack)
					{
						PlayAnimation("Backdash");
					}
					if (ShouldAttack)
					{
						StartAttack();
					}
					else if (ShouldThrow)
					{
						StartThrow();
					}
					else if ((IsOnGround && BodyComponent.PlayfieldCollision.Y < 0.0) || (_isInQuicksand && BodyComponent.Displacement.Speed.X == 0f))
					{
						Land();
					}
					break;

				case FSM.StateStep.Exit:
					CanBeHurt = true;

					_trailExtraTimer = PlayerSettings.PALADIN_BACKSTEP_POST_TRAIL_DURATION;
					if (!GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.BackdashTrailOn))
					{
						_trailActive = false;
						_trailEffect.Following = false;
					}
					_backstepCooldown = PlayerSettings.PALADIN_BACKSTEP_COOLDOWN_DURATION;
					if (_attackState == AttackStates.Idle)
					{
						_backstepOverrideIdleTimer = PlayerSettings.PALADIN_BACKSTEP_OVERRIDE_IDLE_DURATION;
					}
					break;
			}
		}

		private void StateActivateCheckpoint(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					{
						PlayAnimation("Plantweapon");
						CanBeHurt = false;
						_localTimer = 0f;
						BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
						BodyComponent.Displacement.Speed *= Vector3.UnitY;
						BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
						break;
					}
				case FSM.StateStep.Update:
					{
						if (Math.Abs((int)Position.X - _checkpoint.Position.X) > 2f)
						{
							BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithX(Math.Sign(_checkpoint.Position.X - Position.X) * 150f);
						}
						else
						{
							Position = Position.WithX(_checkpoint.Position.X);
							BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;
						}

						if (Animator.Finished)
						{
							_fsm.ChangeState(IdleStateID);
						}
					}
					break;
				case FSM.StateStep.Exit:
					{
						CanBeHurt = true;
						BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
						BodyComponent.Displacement.Speed = Vector3.Zero;
						BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
						_checkpoint = null;

						PlayerInventory inventory = Inventory;
						if (Weapon == null && inventory != null)
						{
							if (inventory.NextWeapon())
							{
								WeaponChanged(false);
							}
						}

						_weaponRenderer.Visible = true;
						break;
					}
			}
		}

		private void StateOpen(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					_targetLock = null;
					CanBeHurt = false;
					_weaponRenderer.Visible = false;
					BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;
					if (Animator.CurrentAnimationName != "Open")
					{
						AudioManager.Singleton.PlaySound(OpenSound);
						PlayAnimation("Open");
					}
					_deadFXAnimator.Visible = IsDead;
					break;
			}
		}

		private void StateClose(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					CanBeHurt = false;
					ClearActionBackBuffers();
					PlayAnimation("Close");
					BodyComponent.Enabled = true;
					Scene2d.Active.CollisionManager.InvalidateGameObject(this);
					Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
					break;
				case FSM.StateStep.Exit:
					CanBeHurt = true;
					CanDoDamage = true;
					WeaponChanged(false);
					ControllingPlayerChanged(PlayerType.Paladin, false);
					break;
			}
		}

		private void StateTeleportOut(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					ClearActionBackBuffers();
					PlayAnimation("Teleportout");
					break;
			}
		}

		private void StateTeleportIn(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					ClearActionBackBuffers();
					PlayAnimation("Teleportin");
					MasterVisibility = true;
					BodyComponent.Enabled = true;
					Scene2d.Active.CollisionManager.InvalidateGameObject(this);
					Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
					if (BodyComponent.LinkParent != null)
					{
						BodyComponent.LinkParent.LinkedChildren.Remove(BodyComponent);
						BodyComponent.LinkParent = null;
					}
					_fellOutsideScene = false;
					break;
			}
		}

		private void StateClosedPetrified(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					DoneAttack(true);
					_targetLock = null;
					CanDoDamage = false;
					CanEnterHurtState = false;
					if (Animator.CurrentAnimationName != "Idle")
					{
						PlayAnimation("Idle");
					}
					Animator.PlaySpeed = 0f;
					BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;
					InitializePetrification();					
					Animator.CurrentAnimationTextureID = _petrifiedPalette.GetTextureID();
					InstanceRenderPriority = InactivePriority;	
					break;

				case FSM.StateStep.Update:
					if (GameSettings.Singleton.DisplayPetrifiedTooltip)
					{
						_activationFocus = this; // Falsely set as an activation target to present the label in the paladin menu
					}
					if (ShouldEject)
					{
						_fsm.ChangeState((byte)PaladinStates.OpenPetrified);
					}
					break;

				case FSM.StateStep.Exit:
					Animator.PlaySpeed = 1f;
					CanEnterHurtState = true;
					InstanceRenderPriority = new RenderPriorityID();
					Animator.CurrentAnimationTextureID = DefaultPalette.GetTextureID();
					break;
			}
		}

		private void StateOpenPetrified(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					CanBeHurt = false;
					CanEnterHurtState = false;
					_weaponRenderer.Visible = false;

					BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;
					if (Animator.CurrentAnimationName != "Open")
					{
						AudioManager.Singleton.PlaySound(OpenSound);
						PlayAnimation("Open");
					}

					if (_petrifiedRock == null)
					{
						InitializePetrification();
					}
					Animator.CurrentAnimationTextureID = _petrifiedPalette.GetTextureID();
					InstanceRenderPriority = InactivePriority;
					break;

				case FSM.StateStep.Update:
					if (_petrifiedRock.IsInStateDead)
					{
						_petrifiedRock.Active = false;
						_petrifiedRock = null;
						_fsm.ChangeState((byte)PaladinStates.Open);
					}
					break;

				case FSM.StateStep.Exit:
					CanBeHurt = true;
					CanEnterHurtState = true;
					InstanceRenderPriority = new RenderPriorityID();
					Animator.CurrentAnimationTextureID = DefaultPalette.GetTextureID();
					break;
			}
		}

		private void StateOpenUnavailable(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					CanBeHurt = false;
					CanEnterHurtState = false;
					BodyComponent.Displacement.Acceleration = Vector3.Zero;
					BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
					BodyComponent.Displacement.Speed = Vector3.Zero;

					if (Animator.CurrentAnimationName != "Open")
					{
						AudioManager.Singleton.PlaySound(OpenSound);
						PlayAnimation("Open");
					}

					Animator.Visible = false;
					_weaponRenderer.Visible = false;
					IsAvailable = false;
					break;

				case FSM.StateStep.Update:
					if (IsAvailable)
					{
						_fsm.ChangeState((byte)PaladinStates.Open);
					}
					break;

				case FSM.StateStep.Exit:
					CanBeHurt = true;
					CanEnterHurtState = true;
					Animator.Visible = true;
					BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
					BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
					BodyComponent.Displacement.Speed = PlayerSettings.GRAVITY_MAX;
					break;
			}
		}

		private void StateIntroLand(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:

					if (GameContextManager.Singleton.SkippedLevelIntro)
					{
						_localTimer = 0.2f;
					}
					else
					{
						_localTimer = 2f;
					}

					_targetLock = null;
					_hud.HUDVisible = false;
					MasterVisibility = false;

					// If the intro was skipped, reset to default
					GameContextManager.Singleton.SkippedLevelIntro = false;
					break;

				case FSM.StateStep.Update:
					if (_localTimer > 0f) // Initial hide timer, spawn FX on trigger
					{
						_localTimer -= deltaTime;
						if (_localTimer <= 0f)
						{
							_introLandFX = (FX)GameObjectPoolManager.Singleton.SpawnObject(INTRO_LAND_FX, Position, false, false);
						}
					}
					else if (!_introLandFX.Active) // Effect has finished, restore control back to the player
					{
						_fsm.ChangeState(IdleStateID);

						if (Scene2d.Active.HUD != null && Scene2d.Active.HUD is MainHUD)
						{
							(Scene2d.Active.HUD as MainHUD).StartLevel(0f);
						}
					}
					else
					{
						if (_introLandFX.Animator.HasJustChangedFrame)
						{
							if (_introLandFX.Animator.CurrentFrameID == 7) // Cue landing sound and camera shake, play landing animation to show
							{
								Camera.ApplyCameraShake(new Vector2(0f, 7f), 1.0f);
								SpawnPuff("Heavylanding", false);
								AudioManager.Singleton.PlaySound(IntroLandSound);
								PlayAnimation("Crouch");
							}
							else if (_introLandFX.Animator.CurrentFrameID == 10) // Show the paladin now
							{
								MasterVisibility = true;
								_log.Info("The Paladin has landed");
							}
						}
					}
					break;

				case FSM.StateStep.Exit:
					_introLandFX = null;
					_hud.HUDVisible = true;
					break;
			}
		}

		private void StateBlackSmithMenu(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Enter:
					_localTimer = 2f;
					BodyComponent.Displacement.Enabled = false;
					break;

				case FSM.StateStep.Update:
					if (_attackState == AttackStates.Idle)
					{
						if (Animator.CurrentAnimationName != "Idle")
						{
							PlayAnimation("Idle");
						}

						_localTimer -= deltaTime;
						if (_localTimer <= 0f)
						{
							_localTimer = 1f;
							StartAttack(false);
						}
					}
					break;
			}
		}
	}
}
