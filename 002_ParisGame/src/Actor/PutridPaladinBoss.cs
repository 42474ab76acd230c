/*
 * Implements an end-of-stage boss, built on EnemyBoss and its finite-state machine, that fights
 * with three weapons in turn. Init creates pools, helper animators and the three weapons, and
 * Reset then restores per-fight state and forces the Intro state. Each Tick advances the hand,
 * swipe, weapon and eye animators around base.Tick, then runs UpdateBreak. UpdateBreak charges the
 * break gauge; when the gauge is full it breaks the current weapon, enters a spell state chosen by
 * the weapon's damage type and equips the next weapon. State handlers share _attackState,
 * _attackCount and _timeSinceLastAttack to decide when to attack, throw, jump, drop through floors
 * or break the weapon, and animation messages such as EndAttack and Eject advance attacks and the
 * outro.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Effects;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Graphics.Shaders;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor.Obstacle;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Effects;
using Paris.Game.Recorder;
using Paris.Game.System;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
	/// <summary>
	/// A Warning-intro, end-of-stage boss that can be staggered. Its death leads into a scripted
	/// outro in which a separate scene actor named PutridSquire is ejected.
	/// </summary>
	public class PutridPaladinBoss : EnemyBoss, IBoss
	{
		/// <summary>
		/// Phase of the current swing. StartAttack sets Anticipation, and the EndAttack animation
		/// message moves it to Attack; only in Attack are weapon hitboxes counted. DoneAttack
		/// returns it to Idle. StateThrowWeapon uses ThrowAnticipation instead, which EndAttack
		/// turns into ThrowAttack to fire the projectiles.
		/// </summary>
		protected enum AttackStates
		{
			Idle,
			Anticipation,
			Attack,
			ThrowAnticipation,
			ThrowAttack,
		}
		
		/// <summary>
		/// Boss-specific FSM states, numbered from 11 and cast to byte for ChangeState. AddStates
		/// registers their handlers in this same order, and Count marks the end of the list.
		/// </summary>
		public enum PutridPaladinStates
		{
			Jump = 11,
			Fall,
			ThrowWeapon,
			BreakWeapon,
			SpellBeam,
			SpellHeal,
			SpellThunder,
			AirAttack,
			OutroStaggered,
			OutroOpen,
			OutroEject,
			OutroBeg,
			Count
		}
		
		/// <summary>
		/// Phases of StateSpellBeam: Antic plays Beamstart, Loop keeps the beam obstacle active for
		/// BeamDuration, and Recovery plays Beamend before the boss leaves for Fall.
		/// </summary>
		private enum BeamAnimState
		{
			Antic,
			Loop,
			Recovery,
		}
		
		/// <summary>
		/// Pool key for the thrown projectiles. Init creates a pool of 3, the number spawned by
		/// each throw.
		/// </summary>
		private static readonly string PROJECTILE_PATH = "Boss\\SkyGate\\PutridPaladinProjectile";
		private static readonly Color EYE_COLOR = new Color(222, 23, 0);
		/// <summary>
		/// Y of the arena floor. Y grows downward, so a grounded target with a smaller Y stands
		/// above the floor, and that resets _timeSinceTargetWasOnPlatform in Tick.
		/// </summary>
		private static readonly float FLOOR_POSITION_Y = 160;
		/// <summary>
		/// Interval at which StateMoveToPosition re-picks _selectedAttack while walking.
		/// </summary>
		private static readonly float ATTACK_UPDATE_TIME = 0.5f;
		/// <summary>
		/// The outro turns the boss toward ARENA_WIDTH / 2, which is X 160.
		/// </summary>
		private static readonly float ARENA_WIDTH = 320;
		/// <summary>
		/// Height of one lightning VFX segment. A strike ending at Y 160 needs ceil(160 / 96) = 2
		/// segments, spawned at Y 160 and Y 64.
		/// </summary>
		private static readonly float LIGHTNING_FX_HEIGHT = 96;
		private static readonly float LIGHTNING_FLASH_DURATION = 0.05f;
		private static readonly string LIGHTNING_FX_PROJECT_TEMPLATE = "Spells\\FX\\ThunderFX";
		/// <summary>
		/// The strike hitbox is centred on the strike X. At X 24 it spans X 16 to 32, from Y 0 down
		/// to the strike Y.
		/// </summary>
		private static readonly int LIGHTNING_HIT_BOX_WIDTH = 16;
		
		/// <summary>
		/// Five strike points for StateSpellThunder, spread across the 320-wide arena. Those at Y
		/// 160 end on the floor line and the others at Y 112. StateSpellThunder visits them in the
		/// order 0, 4, 1, 3, 2.
		/// </summary>
		private static readonly Vector3[] LIGHTNING_POSITIONS = new[]
		{
			new Vector3(24, 160, 0),
			new Vector3(80, 112, 0),
			new Vector3(160, 160, 0),
			new Vector3(240, 112, 0),
			new Vector3(296, 160, 0),
		};
		
		/// <summary>
		/// Five palettes, the same count as the backdash trail's size of 5. Init hands them to
		/// PaletteTrailFilter for the backdash trail.
		/// </summary>
		private static readonly Color[][] BACKDASH_TRAIL_PALETTES = new[]
		{
			new[]
			{
				new Color(254, 39, 0),
				new Color(254, 39, 0),
				new Color(254, 174, 0),
				new Color(238, 238, 0),
			},
			
			new[]
			{
				new Color(254, 39, 0),
				new Color(254, 39, 0),
				new Color(254, 174, 0),
				new Color(238, 238, 0),
			},
			
			new[]
			{
				new Color(254, 39, 0),
				new Color(254, 39, 0),
				new Color(254, 174, 0),
				new Color(238, 238, 0),
			},
			
			new[]
			{
				new Color(190, 15, 0),
				new Color(246, 0, 0),
				new Color(254, 39, 0),
				new Color(254, 174, 0),
			},
			
			new[]
			{
				new Color(0, 0, 0),
				new Color(190, 15, 0),
				new Color(246, 0, 0),
				new Color(246, 0, 0),
			},
		};
		
		/// <summary>
		/// Palette flash started by StateBackdash through PaletteFlashEffect. It holds seven
		/// palette sets, the fourth of them empty.
		/// </summary>
		public static readonly PaletteFlashAnimation BACKDASH_START = new PaletteFlashAnimation(
			0.03f,
			new[]
			{
				new[]
				{
					new Color(190, 15, 0),
					new Color(254, 39, 158),
					new Color(254, 174, 206),
					new Color(238, 238, 238),
				},
				
				new[]
				{
					new Color(254, 39, 158),
					new Color(254, 39, 158),
					new Color(254, 174, 206),
					new Color(238, 238, 238),
				},
				
				new[]
				{
					new Color(190, 15, 0),
					new Color(246, 0, 87),
					new Color(254, 39, 158),
					new Color(254, 174, 206),
				},
				
				new Color[0],
				
				new[]
				{
					new Color(190, 15, 0),
					new Color(254, 39, 158),
					new Color(254, 174, 206),
					new Color(238, 238, 238),
				},
				
				new[]
				{
					new Color(254, 39, 158),
					new Color(254, 39, 158),
					new Color(254, 174, 206),
					new Color(238, 238, 238),
				},
				
				new[]
				{
					new Color(190, 15, 0),
					new Color(246, 0, 87),
					new Color(254, 39, 158),
					new Color(254, 174, 206),
				},
			}
		);
		
		/// <summary>
		/// Asset-set weapon IDs for the three inventory slots. Outside the editor, Init turns them
		/// into Weapon objects in slots 0, 1 and 2.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("1 - Swordplay")]
		[global::System.ComponentModel.Description("")]
		public WeaponID WeaponCut { get; set; }
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("1 - Swordplay")]
		[global::System.ComponentModel.Description("")]
		public WeaponID WeaponImpact { get; set; }
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("1 - Swordplay")]
		[global::System.ComponentModel.Description("")]
		public WeaponID WeaponPierce { get; set; }
		
		public override bool CanBeStaggered
		{
			get
			{
				return true;
			}
		}
		
		public BossIntroTypes BossIntroType
		{
			get
			{
				return BossIntroTypes.Warning;
			}
		}
		
		/// <summary>
		/// True once the intro warning flag is set, or as soon as the FSM is in any state other
		/// than Intro.
		/// </summary>
		public bool IsHUDVisible
		{
			get
			{
				return _introPlayWarning || !_fsm.IsInState((byte)EnemyBossStates.Intro);
			}
		}
		
		public bool IsEndOfStageBoss
		{
			get
			{
				return true;
			}
		}
		
		private ColorFX _weaponColorFX = new ColorFX();
		/// <summary>
		/// Holds the Cut, Impact and Pierce weapons in slots 0 to 2, filled only outside the
		/// editor. _currentWeapon points into this array, and UpdateBreak moves it to the next slot
		/// after each break.
		/// </summary>
		private Weapon[] _inventoryWeapons = new Weapon[3];
		private WeaponRenderer _weaponRenderer = new WeaponRenderer();
		private BreakGauge _breakGauge = new BreakGauge();
		
		private Weapon _currentWeapon;
		
		/// <summary>
		/// The backdash afterimage trail copies the body animator, and the eye trail copies the eye
		/// sparkle. Both are ticked every frame and started or stopped by state code or by Render.
		/// </summary>
		private Trail _trailBackdash;
		private Trail _trailEye;
		
		/// <summary>
		/// Overlay animators. The hand animator mirrors the body animation through
		/// _handAnimationsByBodyAnimation, the swipe animator draws the weapon arc, and the eye
		/// animator shows a sparkle at the "eyes" anchor.
		/// </summary>
		private AnimatedObject2d _handAnimator;
		private AnimatedObject2d _swipeAnimator;
		private AnimatedObject2d _eyeAnimator;
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Priority for the trail effect")]
		public RenderPriorityID TrailPriority { get; set; } = new RenderPriorityID();
		
		/// <summary>
		/// The three combat weights are summed in StateWaitBeforeAttack. With the defaults 2, 1 and
		/// 1, when the attack can reach, the boss attacks 50% of the time, backdashes 25% and jumps
		/// 25%.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("0 - Combat")]
		[global::System.ComponentModel.Description("Weight of the Dodge action in the random selection at the end of WaitBeforeAttack.")]
		[global::System.ComponentModel.DisplayName("DodgeWeight")]
		public int CombatActionWeightDodge { get; set; } = 1;
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("0 - Combat")]
		[global::System.ComponentModel.Description("Weight of the Attack action in the random selection at the end of WaitBeforeAttack.")]
		[global::System.ComponentModel.DisplayName("AttackWeight")]
		public int CombatActionWeightAttack { get; set; } = 2;
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("0 - Combat")]
		[global::System.ComponentModel.Description("Weight of the Jump action in the random selection at the end of WaitBeforeAttack.")]
		[global::System.ComponentModel.DisplayName("JumpWeight")]
		public int CombatActionWeightJump { get; set; } = 1;
		
		/// <summary>
		/// Compared against a uniform random value once the walk reaches its position. At 0.25,
		/// about one roll in four makes the boss jump.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("0 - Combat")]
		[global::System.ComponentModel.Description("When finishing a MoveToPosition, chance to jump instead of going to WaitBeforeAttack.")]
		public float JumpChance { get; set; } = 0.25f;
		
		/// <summary>
		/// Compared with _timeSinceLastAttack in StateMoveToPosition and in Land. Once more than
		/// this many seconds pass without an attack, the boss enters ThrowWeapon.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("2 - Throw weapons")]
		[global::System.ComponentModel.Description("Amount of time it takes without attacking before Putrid Paladin does a Throw Weapon attack.")]
		[global::System.ComponentModel.DisplayName("TriggerDelayFromLastAttack")]
		public float ThrowWeaponDelayFromLastAttack { get; set; } = 3;
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("2 - Throw weapons")]
		[global::System.ComponentModel.Description("Projectile Speed")]
		[global::System.ComponentModel.DisplayName("ProjectileSpeed")]
		public float ProjectileSpeed { get; set; } = 350;
		
		/// <summary>
		/// Compared with _attackCount, which StateAttack, StateBackdash and StateThrowWeapon each
		/// increment. At 5, the next MoveToPosition start goes to BreakWeapon, and StateBreakWeapon
		/// resets the count to 0.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("3 - Break weapons")]
		[global::System.ComponentModel.Description("Number of attacks to do in a row before breaking the weapon to cast a spell.")]
		[global::System.ComponentModel.DisplayName("AttackCountThreshold")]
		public int WeaponBreakAttackCountThreshold { get; set; } = 5;
		
		/// <summary>
		/// Charge times that StateBreakWeapon copies into _breakWeaponTime, chosen by the current
		/// weapon's damage type.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("3 - Break weapons")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("BreakDurationImpact")]
		public float WeaponBreakDurationImpact { get; set; } = 2.5f;
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("3 - Break weapons")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("BreakDurationCut")]
		public float WeaponBreakDurationCut { get; set; } = 1.5f;
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("3 - Break weapons")]
		[global::System.ComponentModel.Description("")]
		[global::System.ComponentModel.DisplayName("BreakDurationPierce")]
		public float WeaponBreakDurationPierce { get; set; } = 1.5f;
		
		/// <summary>
		/// Seconds the beam obstacle stays active in the Loop phase of StateSpellBeam.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("3 - Break weapons")]
		[global::System.ComponentModel.Description("")]
		public float BeamDuration { get; set; } = 3;
		
		/// <summary>
		/// Pooled in Init and spawned by StateSpellHeal only when non-empty.
		/// </summary>
		[ActorPathAttribute("FX", typeof(ParticleFX))]
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("3 - Break weapons")]
		[global::System.ComponentModel.Description("The effect to spawn over the Putrid Paladin when healing.")]
		public string HealFXPath { get; set; } = "";
		
		/// <summary>
		/// Heal amount is MaxHP * HealRatio truncated to int, so MaxHP 1000 at 0.1 heals 100.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("3 - Break weapons")]
		[global::System.ComponentModel.Description("The ratio [0.0 - 1.0] of Max HP healed.")]
		public float HealRatio { get; set; } = 0.1f;
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("3 - Break weapons")]
		[global::System.ComponentModel.Description("Time to wait after healing before continuing to fight.")]
		public float HealWait { get; set; } = 0.5f;
		
		/// <summary>
		/// Split evenly between the five strikes, so 1.0 gives one strike every 0.2 s.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("3 - Break weapons")]
		[global::System.ComponentModel.Description("")]
		public float LightningDuration { get; set; } = 1.0f;
		
		/// <summary>
		/// Read once in Init into _lightningDamageInfo, so a change after Init does not reach the
		/// strikes. The same holds for LightningDamageType.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Lightning damage")]
		public int LightningDamage { get; set; } = 100;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("Lightning DamageType")]
		public WeaponType LightningDamageType { get; set; } = WeaponType.Spell;

		/// <summary>
		/// Seconds StateOutroStaggered holds before moving to OutroOpen.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("")]
		public float OutroStaggeredDuration { get; set; } = 3;
		
		/// <summary>
		/// Seconds the squire looks up in StateOutroBeg before DropWeapon runs.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Class")]
		[global::System.ComponentModel.Description("")]
		public float SquireLookUpDuration { get; set; } = 1;
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID LightningSound { get; set; } = new SoundID("LightningStrike");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID BackdashSound { get; set; } = new SoundID("PaladinBackStep");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID JumpSound { get; set; } = new SoundID();
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID LandSound { get; set; } = new SoundID();
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID CycleWeaponSound { get; set; } = new SoundID("MenuEquip");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID OpenSound { get; set; } = new SoundID("PaladinShutdown");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID BreakWeaponChargeSound { get; set; } = new SoundID("BreakMeterCharge");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID ParrySound { get; set; } = new SoundID("PlayerPerfectParry");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID HealSpellSound { get; set; } = new SoundID("SpellHealing");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID SquireEjectedFromPaladinSound { get; set; } = new SoundID("SquireEjectPaladin");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID SquireLandSound { get; set; } = new SoundID("SquireLand");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID ShootSound { get; set; } = new SoundID("FoeGenericFireSpit");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID BeamStartSound { get; set; } = new SoundID("FoePutridPaladinLaserCannonPrepare");
		
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Asset)]
		[global::System.ComponentModel.Category("Sounds")]
		[global::System.ComponentModel.Description("")]
		public SoundID BeamSoundLoop { get; set; } = new SoundID("FoePopobawaLaserRelease");
		
		public LocID BossName { get; } = new LocID("bossSkyGate");
		
		/// <summary>
		/// Creates the two trails, the backdash trail with 5 entries and the eye trail with 32
		/// entries at 0.01 s, and sets the AI tuning. The post-move wait that StateWaitBeforeAttack
		/// draws from is copied from AIThinkDelay.
		/// </summary>
		public PutridPaladinBoss()
		{
			_trailBackdash = new Trail(5, BOSS_DEATH_BLINK_INTERVAL, 1);
			_trailEye = new Trail(32, 0.01f, 14, true);
			
			WalkAcceleration = 240f;	// forcefully using legacy defaults
			WalkSpeed = PlayerSettings.PALADIN_WALK_MAX_SPEED_X;
			
			this.AIAttackChanceWait = 1;
			this.AIReactionChangeGuardChance = 0.5f;
			this.AIPostMoveWaitDuration = this.AIThinkDelay;
		}
		
		/// <summary>
		/// Must run before Reset, PlayAnimation and Tick, which use the animators created here and
		/// the shared hand-animation map.
		/// </summary>
		public override void Init()
		{
			base.Init();
			
			GameObjectPoolManager.Singleton.AddPool(PROJECTILE_PATH, 3);
			
			_aiStats.SquireTargetAttackStyle = SquireAttackStyle.TryBothHeights;
			
			_eyeAnimator = new AnimatedObject2d();
			_eyeAnimator.AnimationSetPath = "2d\\Animations\\FX\\SparkleParticleFX\\SparkleParticleFX";
			_eyeAnimator.Init();
			_trailEye.Init(_eyeAnimator, new AlphaMotionTrailFilter {FillColor = EYE_COLOR});
			
			// The palette trail filter, the gradient font data and, further down, the weapons are
			// set up only outside the editor. In the editor _currentWeapon therefore stays null
			// and no weapon is drawn or used.
			if(!ContextManager.Singleton.EditorMode)
			{
				var trailFilter = new PaletteTrailFilter(GameContextManager.Singleton.PaletteFlashShader, BACKDASH_TRAIL_PALETTES);
				_trailBackdash.Init(Animator, trailFilter);
				
				_gradientFontShaderData = (GradientFontShaderData)Renderer.Singleton.GradientFontShader.CreateData();
			}
			
			GameObjectPoolManager.Singleton.AddPool("FX\\PuffVFX", 4);
			GameObjectPoolManager.Singleton.AddPool("FX\\WeaponBreakVFX", 8);
			
			GameObjectPoolManager.Singleton.AddPool(LIGHTNING_FX_PROJECT_TEMPLATE, 16);
			
			//body animations referenced by their animation name, not index
			_handAnimator = new AnimatedObject2d();
			_handAnimator.AnimationSetPath = AnimationSet;
			_handAnimator.Init();
			
			_swipeAnimator = new AnimatedObject2d();
			_swipeAnimator.AnimationSetPath = "2d\\Animations\\FX\\Swipes\\Swipes";
			_swipeAnimator.Init();
			
			_weaponColorFX.Init();
			
			// Static map shared by every instance and filled only by the first Init. For each
			// animation in the set, if an animation named name + "hand" exists, the body name maps
			// to that hand animation's index. For example, "Attack" maps to the index of
			// "Attackhand" when that exists.
			if(_handAnimationsByBodyAnimation == null)
			{
				_handAnimationsByBodyAnimation = new Dictionary<String, int>();
				for(int i = 0;i < _handAnimator.AnimationData.Animations.Count;i++)
				{
					var handAnim = _handAnimator.AnimationData.Animations[i];
					string animName = handAnim.Name + "hand";
					
					int bodyAnimID;
					if(_handAnimator.TryGetAnimationByName(animName, out bodyAnimID))
						_handAnimationsByBodyAnimation[handAnim.Name] = bodyAnimID;
				}
			}
			
			_breakGauge.Init();
			
			if(!String.IsNullOrEmpty(HealFXPath))
				GameObjectPoolManager.Singleton.AddPool(HealFXPath, 1);
			
			// Has no owner and cannot be blocked. The same object is Reset at each
			// StateSpellThunder start and applied directly to the target on a strike.
			_lightningDamageInfo = new DamageInfoEx(null, (float)LightningDamage, LightningDamageType);
			_lightningDamageInfo.CanBeBlocked = false;
			
			if(!ContextManager.Singleton.EditorMode)
			{
				_inventoryWeapons[0] = new Weapon(WeaponCut.GetWeaponInfo());
				_inventoryWeapons[1] = new Weapon(WeaponImpact.GetWeaponInfo());
				_inventoryWeapons[2] = new Weapon(WeaponPierce.GetWeaponInfo());
				// The fight starts with slot 0, the Cut weapon.
				_currentWeapon = _inventoryWeapons[0];
			}
		}
		
		/// <summary>
		/// Releases the hand animator and the break gauge before the base teardown. Reset, Tick and
		/// Render dereference _handAnimator, so they need a new Init after this.
		/// </summary>
		public override void Uninit()
		{
			if(_handAnimator != null)
			{
				_handAnimator.Uninit();
				_handAnimator = null;
			}
			
			_breakGauge.Uninit();
			
			base.Uninit();
		}
		
		protected override void AddStates()
		{
			base.AddStates();
			
			_fsm.AddState(StateJump);
			_fsm.AddState(StateFall);
			_fsm.AddState(StateThrowWeapon);
			_fsm.AddState(StateBreakWeapon);
			_fsm.AddState(StateSpellBeam);
			_fsm.AddState(StateSpellHeal);
			_fsm.AddState(StateSpellThunder);
			_fsm.AddState(StateAirAttack);
			_fsm.AddState(StateOutroStaggered);
			_fsm.AddState(StateOutroOpen);
			_fsm.AddState(StateOutroEject);
			_fsm.AddState(StateOutroBeg);
		}
		
		/// <summary>
		/// Restores every per-fight field and re-binds the current weapon to the renderer. Outside
		/// the editor it also finds the beam obstacle and the squire in the scene and enters Intro.
		/// </summary>
		public override void Reset()
		{
			// Set default values which differ from the base class
			_hasShield = true;
			
			base.Reset();
			
			_canBackdash = true;
			
			_trailBackdash.Reset();
			_trailEye.Reset();
			
			_handAnimator.Reset();
			_handAnimator.Visible = false;
			
			_weaponRenderer.Reset();
			_weaponRenderer.Visible = false;
			// Shows the renderer with _currentWeapon bound, or hides it when no weapon is set.
			WeaponChanged();
			
			_weaponColorFX.Reset();
			
			_swipeAnimator.Reset();
			_swipeAnimator.Visible = false;
			
			_eyeAnimator.Reset();
			_eyeAnimator.AnimColor = EYE_COLOR;
			_eyeAnimator.Visible = false;
			
			_eyeAnimator.CurrentAnimationName = "Small";
			_eyeAnimator.Paused = true;
			
			_attackState = AttackStates.Idle;
			_attackDownBounce = false;
			_shieldHeight = ShieldHeight.High;
			
			_lastValidTarget = null;
			_timeSinceLastAttack = 0;
			
			_breakGauge.Reset();
			_breakTimer = 0;
			_wantsToBreakWeapon = false;
			
			_attackCount = 0;
			_fallthroughTimer = 0f;
			
			// Takes the first FlatAnimatedExpandableObstacle in the scene. Outside the editor it
			// is used without a null check, so the scene must contain one.
			_beam = Scene.GetGameObjectsOfType<FlatAnimatedExpandableObstacle>().FirstOrDefault();
			
			if(!GameContextManager.Singleton.EditorMode)
			{
				_beam.Active = false;
				_beam.ActivateByScreenVisibility = false;
				_beam.StartActive = false;
			}
			
			_isPlayingBreakWeaponChargeSound = false;
			
			// Outro sequence
			if(!GameContextManager.Singleton.EditorMode)
			{
				// Looked up by name and cast to Actor2d. It is kept inactive with its body
				// disabled until StateOutroEject.
				_squire = (Actor2d)Scene.GetGameObject2dByName("PutridSquire");
				_squire.BodyComponent.Enabled = false;
				_squire.StartActive = false;
				_squire.ActivateByScreenVisibility = false;
				_squire.Active = false;
				
				// While the FSM sits in Intro, IsHUDVisible depends on the intro warning, until
				// OnIntroEnd moves to Idle.
				_fsm.SetState((byte)EnemyBossStates.Intro);
			}
		}
		
		private AttackStates _attackState = AttackStates.Idle;
		private bool _attackDownBounce = false;
		
		private Player _lastValidTarget = null;
		
		/// <summary>
		/// Seconds since the last attack or throw. Idle, MoveToPosition, Jump and the Fall start
		/// add to it; Attack start, ThrowWeapon end and Reset zero it.
		/// </summary>
		private float _timeSinceLastAttack = 0;
		
		private float _timeSinceTargetWasOnPlatform = 0;
		
		/// <summary>
		/// _breakTimer counts up toward _breakWeaponTime in UpdateBreak while the gauge is Active.
		/// </summary>
		private float _breakTimer = 0;
		private float _breakWeaponTime = 0;
		
		private GradientFontShaderData _gradientFontShaderData;
		
		private bool _wantsToBreakWeapon = false;
		
		private int _attackCount = 0;
		
		private FlatAnimatedExpandableObstacle _beam;
		
		private bool _isPlayingBreakWeaponChargeSound = false;
		
		/// <summary>
		/// While non-negative, StateFall keeps FallThru forced on. StartFallthrough sets it to
		/// 0.07.
		/// </summary>
		private float _fallthroughTimer = 0f;
		
		private BeamAnimState _beamState;
		
		private float _walkPuffTimer = 0f;
		
		/// <summary>
		/// Set once the dying boss has touched the ground in StateDying.
		/// </summary>
		private bool _deathLanded = false;
		
		private Actor2d _squire;
		
		/// <summary>
		/// _lightningFlashTimer holds the remaining background flash time. The spawn timer and
		/// delay pace the strikes, and the touchdown index counts the strikes already made.
		/// </summary>
		private float _lightningFlashTimer = 0f;
		
		private float _lightningVFXSpawnTimer = 0f;
		private float _lightningVFXSpawnDelay = 0f;
		
		private int _lightningVFXTouchdownIndex = 0;
		
		private DamageInfoEx _lightningDamageInfo;
		
		/// <summary>
		/// Helper animators advance before base.Tick, and the trails and weapon position are
		/// updated after it. UpdateBreak and the break gauge run last, after the FSM step inside
		/// base.Tick.
		/// </summary>
		public override void Tick(float deltaTime)
		{
			_handAnimator.Tick(deltaTime);
			_weaponRenderer.Tick(deltaTime);
			_weaponColorFX.Tick(deltaTime);
			
			if(_swipeAnimator.Visible)
			{
				_swipeAnimator.Tick(deltaTime);
				
				if(_swipeAnimator.Finished)
					_swipeAnimator.Visible = false;
			}
			
			_eyeAnimator.Tick(deltaTime);
			
			// Grows every frame and is zeroed whenever the target stands on ground above the floor
			// line, at Y below 160.
			_timeSinceTargetWasOnPlatform += deltaTime;
			if(_target != null && _target.IsOnGround && _target.Position.Y < FLOOR_POSITION_Y)
				_timeSinceTargetWasOnPlatform = 0;
			
			base.Tick(deltaTime);
			
			_trailBackdash.Tick(deltaTime);
			_trailEye.Tick(deltaTime);
			
			_weaponRenderer.Position2D = GetWeaponPosition().ToVector2();
			
			// After a down-attack hit, OnAttackOutcome sets _attackDownBounce and gives the boss
			// an upward bounce. Once the bounce starts descending (Speed.Y > 0),
			// RefreshAttack(false) is called once on the weapon damage info and the flag is
			// cleared.
			if(
				Animator.CurrentAnimationName == "Attackdown"
				&& BodyComponent.Displacement.Speed.Y > 0
				&& _attackDownBounce
			)
			{
				if(_weaponDamageInfo != null)
					_weaponDamageInfo.RefreshAttack(false);
				_attackDownBounce = false;
			}
			
			UpdateBreak(deltaTime);
			
			// The gauge shows charge progress. For example, 0.75 s into a 1.5 s break gives 0.5.
			if(_breakGauge.State == BreakGauge.States.Active)
				_breakGauge.Value = _breakTimer / _breakWeaponTime;
			_breakGauge.Tick(deltaTime);
		}
		
		/// <summary>
		/// Draw order is the backdash trail, the hand and swipe overlays, then the base body and
		/// the eye sparkle. When the animator renders, the weapon, its flash overlays, the hand,
		/// the swipe and the eye trail follow.
		/// </summary>
		public override void Render()
		{
			if(ShouldRenderAnimator && !ContextManager.Singleton.EditorMode)
			{
				_trailBackdash.Render(TrailPriority.GetRenderPriority());
			}
			
			if(_handAnimator.Visible)
			{
				_handAnimator.HorizontalFlipped = HorizontalFlipped;
				_handAnimator.SetPosition(Position2D);
				_handAnimator.Render(this.GetRenderPriority());
				
				if(_paletteFlashFX.Active)
					_paletteFlashFX.Render(_handAnimator, 1, this.GetRenderPriority());
			}
			
			if(_swipeAnimator.Visible)
			{
				_swipeAnimator.HorizontalFlipped = HorizontalFlipped;
				
				_swipeAnimator.SetPosition(Position2D);
				_swipeAnimator.Render(this.GetRenderPriority());
			}
			
			base.Render();
			
			Vector2 eyePos = Vector2.Zero;
			// The eye sparkle and its trail follow the "eyes" anchor and run only on frames that
			// define it; on other frames the trail is stopped.
			if(Animator.TryGetAnchorPointByName("eyes", ref eyePos))
			{
				_eyeAnimator.Visible = true;
				_eyeAnimator.HorizontalFlipped = HorizontalFlipped;
				_eyeAnimator.SetPosition(eyePos);
				_eyeAnimator.Render(this.GetRenderPriority());
				_trailEye.Start();
			}
			else
			{
				_eyeAnimator.Visible = false;
				_trailEye.Stop();
			}
			
			if(ShouldRenderAnimator)
			{
				// Weapon FX
				if(
					_currentWeapon != null
					&& _weaponRenderer.Visible
					&& GetWeaponPosition() != Vector3.Zero
				)
				{
					// GetWeaponPosition returns Vector3.Zero when the frame lacks a "Weapon"
					// anchor, so the weapon is drawn only on frames that place it.
					_weaponRenderer.HorizontalFlipped = HorizontalFlipped;
					_weaponRenderer.Position2D = GetWeaponPosition().ToVector2();
					_weaponRenderer.Render(this.GetRenderPriority());
					
					if(IsVisibleOnScreen)
					{
						if(_weaponColorFX.Active)
						{
							// Draws a coloured flash pass over the weapon while _weaponColorFX is
							// active.
							_weaponRenderer.Render(_weaponColorFX.Color, WeaponRenderMode.Flash, this.GetRenderPriority());
						}
						
						// Paletteflash renders contrast manually
						float scale;
						Texture2D texture;
						Rectangle sourceRect;
						Vector2 attachmentPoint;
						SpriteEffects spriteEffects;
						if(
							_paletteFlashFX.Active
							&& _weaponRenderer.GetDrawArguments(WeaponRenderMode.Contrast, out scale, out texture, out sourceRect, out attachmentPoint, out spriteEffects)
						)
						{
							// BeginRender swaps in the flash shader and returns the previous one.
							// EndRender restores it after the weapon's contrast texture is drawn.
							var oldShader = _paletteFlashFX.BeginRender();
							Renderer.Singleton.DrawTexture(texture, sourceRect, _weaponRenderer.Position2D, attachmentPoint, scale, 1, spriteEffects, Color.White, this.GetRenderPriority());
							_paletteFlashFX.EndRender(oldShader);
						}
					}
				}
				
				if(_handAnimator.Visible)
				{
					_handAnimator.HorizontalFlipped = HorizontalFlipped;
					_handAnimator.SetPosition(Position2D);
					_handAnimator.Render(this.GetRenderPriority());
					
					if(IsVisibleOnScreen && _paletteFlashFX.Active)
					{
						_paletteFlashFX.Render(_handAnimator, 1, this.GetRenderPriority());
					}
				}
				
				if(_swipeAnimator.Visible)
				{
					_swipeAnimator.HorizontalFlipped = HorizontalFlipped;
					
					_swipeAnimator.SetPosition(Position2D);
					_swipeAnimator.Render(this.GetRenderPriority());
				}
				
				if(!ContextManager.Singleton.EditorMode)
				{
					_trailEye.Render(0f);
				}
			}
		}
		
		/// <summary>
		/// Temporarily swaps the renderer's font shader and data to the gradient shader for the
		/// break gauge, which sits 12 px left of and 44 px above the boss. Both are restored
		/// afterwards.
		/// </summary>
		public override void RenderOverlay()
		{
			base.RenderOverlay();
			
			var renderer = Renderer.Singleton;
			
			if(!ContextManager.Singleton.EditorMode)
			{
				var oldFontShader = renderer.CurrentFontShader;
				var oldFontShaderData = renderer.CurrentFontShaderData;
				renderer.CurrentFontShader = Renderer.Singleton.GradientFontShader;
				renderer.CurrentFontShaderData = _gradientFontShaderData;
				
				_breakGauge.Position = Position2D + new Vector2(-12f, -44f);
				_breakGauge.Render();
				
				renderer.CurrentFontShader = oldFontShader;
				renderer.CurrentFontShaderData = oldFontShaderData;
			}
		}
		
		/// <summary>
		/// Only Backstep is overridden. The boss's dodge comes from the weighted choice in
		/// StateWaitBeforeAttack, which enters StateBackdash.
		/// </summary>
		protected override int GetPreferenceScore(AIOperator oper)
		{
			if(oper == AIOperator.Backstep)
				return -9; //lowest possible
			
			return base.GetPreferenceScore(oper);
		}
		
		/// <summary>
		/// Passes the pause on to the hand and swipe animators, and to the weapon renderer only
		/// while a weapon is equipped.
		/// </summary>
		public override bool AnimationPaused
		{
			get
			{
				return base.AnimationPaused;
			}
			set
			{
				base.AnimationPaused = value;
				
				_handAnimator.Paused = value;
				
				if(_currentWeapon != null)
					_weaponRenderer.Paused = value;
				
				_swipeAnimator.Paused = value;
			}
		}
		
		/// <summary>
		/// Reacts to messages embedded in the animations. AttackUpImpulse launches the boss upward
		/// under gravity, Eject starts the outro ejection, HideWeapon hides the weapon, EndAttack
		/// ends an anticipation phase, and each RotateWeapon message sets a quarter-turn weapon
		/// rotation.
		/// </summary>
		public override void AnimationMessageReceived(string messageName)
		{
			base.AnimationMessageReceived(messageName);
			
			switch(messageName)
			{
				case "AttackUpImpulse":
					BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithY(PlayerSettings.PALADIN_AIR_UP_ATTACK_THRUST_IMPULSE_Y);
					BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithY(PlayerSettings.GRAVITY_ACCEL.Y);
				break;
				
				case "Eject":
					_fsm.ChangeState((byte)PutridPaladinStates.OutroEject);
				break;
				
				case "HideWeapon":
					_weaponRenderer.Visible = false;
				break;
				
				// The first switch advances an anticipation phase, and the second acts on the
				// resulting phase. A single EndAttack therefore enters Attack and shows the
				// weapon, whose boxes now count, or enters ThrowAttack and fires.
				case "EndAttack":
					switch(_attackState)
					{
						case AttackStates.Anticipation: _attackState = AttackStates.Attack; break;
						case AttackStates.ThrowAnticipation: _attackState = AttackStates.ThrowAttack; break;
					}
					
					switch(_attackState)
					{
						case AttackStates.Attack:
							if(_currentWeapon != null)
								_weaponRenderer.Visible = true;
						break;
						
						case AttackStates.ThrowAttack:
							// The spawn origin is the "Weapon" anchor, falling back to the boss
							// position when the frame lacks one.
							Vector2 weaponPosition = Position2D;
							Animator.TryGetAnchorPointByName("Weapon", ref weaponPosition);
							
							float dir = IsFacingRight ? 1 : -1;
							// The three projectiles fan out at ProjectileSpeed. At 350, the two
							// angled ones move about 247.5 px/s on each axis, one with positive Y
							// (downward) and one with negative Y (upward). The middle one moves
							// 350 px/s straight ahead.
							const float theta = 0.7853982f; //45 degrees in radians
							float x = (float)Math.Cos(theta);
							float y = (float)Math.Sin(theta);
							
							var p1 = (PutridPaladinProjectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, weaponPosition.ToVector3());
							var vel1 = new Vector3(dir * x, y, 0);
							p1.Throw(Vector3.Zero, Vector3.Zero, vel1 * ProjectileSpeed);
							
							var p2 = (PutridPaladinProjectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, weaponPosition.ToVector3());
							var vel2 = new Vector3(dir, 0, 0);
							p2.Throw(Vector3.Zero, Vector3.Zero, vel2 * ProjectileSpeed);
							
							var p3 = (PutridPaladinProjectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, weaponPosition.ToVector3());
							var vel3 = new Vector3(dir * x, -y, 0);
							p3.Throw(Vector3.Zero, Vector3.Zero, vel3 * ProjectileSpeed);
							
							AudioManager.Singleton.PlaySound(ShootSound);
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
		
		/// <summary>
		/// A finished Jumppeak chains into Jumpdown. Any other animation that finishes during an
		/// attack ends that attack, except Attackdown, which stays active until Land calls
		/// DoneAttack.
		/// </summary>
		public override void AnimationFinished()
		{
			base.AnimationFinished();
			
			if(Animator.CurrentAnimationName == "Jumppeak")
			{
				this.PlayAnimation("Jumpdown");
				return;
			}
			
			if(_attackState != AttackStates.Idle && Animator.CurrentAnimationName != "Attackdown")
			{
				DoneAttack();
				return;
			}
		}
		
		/// <summary>
		/// Acts only on Hit or Clash. A down attack bounces the boss forward and upward. An air
		/// up-attack that hits a living character while the boss is airborne moves it 60 px/s
		/// forward and 60 px/s down, and cuts AirAttack short into Fall.
		/// </summary>
		public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
		{
			base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);
			
			if(attackResult.Result == AttackResult.HitMode.Hit || attackResult.Result == AttackResult.HitMode.Clash)
			{
				bool attackDown = (Animator.CurrentAnimationName == "Attackdown");
				bool attackAirUp = (Animator.CurrentAnimationName == "Attackairup");
				var enemyVictim = victim as Character;
				
				if(attackDown)
				{
					float step = BodyComponent.Displacement.Speed.X;
					
					_attackDownBounce = true;
					
					float extraSpeed = 0;
					int extraSpeedMultiplier = 1;
					
					float speedX = step;
					// With extraSpeedMultiplier at 1, extraSpeed is 60 + 30 = 90 in the facing
					// direction. speedX keeps the larger magnitude, so a step of 40 gives 90 and a
					// step of -150 gives 150, both pointing the way the boss faces.
					extraSpeed = (60f + Math.Min(30f * extraSpeedMultiplier, 120f)) * (IsFacingRight ? 1 : -1);
					
					speedX = Math.Max(Math.Abs(step), Math.Abs(extraSpeed)) * (IsFacingRight ? 1 : -1);
					
					BodyComponent.Displacement.Speed = new Vector3(speedX, PlayerSettings.PALADIN_DOWN_ATTACK_BOUNCE_IMPULSE_Y, 0);
				}
				else if(attackAirUp && enemyVictim != null && !enemyVictim.IsDead && !IsOnGround)
				{
					BodyComponent.Displacement.Speed = new Vector3(60f * (IsFacingRight ? 1 : -1), 60f, 0);
					
					if(_fsm.IsInState((byte)PutridPaladinStates.AirAttack))
						_fsm.ChangeState((byte)PutridPaladinStates.Fall);
				}
			}
		}
		
		#region Weapon
		
		/// <summary>
		/// Called after the weapon slot changes. It resets the weapon's state before handing it to
		/// the renderer.
		/// </summary>
		public void WeaponChanged()
		{
			if(_currentWeapon != null)
			{
				_currentWeapon.Reset();
				_weaponRenderer.Weapon = _currentWeapon;
				_weaponRenderer.Visible = true;
			}
			else
			{
				_weaponRenderer.Visible = false;
			}
		}
		
		private Vector3 GetWeaponPosition()
		{
			return GetWeaponPositionOrDefault(Vector3.Zero);
		}
		
		/// <summary>
		/// Reads the "Weapon" anchor of the current body frame.
		/// </summary>
		private Vector3 GetWeaponPositionOrDefault(Vector3 defaultPosition)
		{
			Vector2 weaponPosition = Vector2.Zero;
			if(Animator.TryGetAnchorPointByName("Weapon", ref weaponPosition))
				return weaponPosition.ToVector3();
			else
				return defaultPosition;
		}
		
		/// <summary>
		/// Index 0 to 3 gives 0, 90, 180 or 270 degrees, in radians.
		/// </summary>
		private void ApplyWeaponRotation(int directionIndex)
		{
			_weaponRenderer.Rotation = directionIndex * MathHelper.PiOver2;
		}
		
		#endregion
		
		#region Animation
		/// <summary>
		/// Plays a body animation and keeps the hand overlay in step. When the map has a hand
		/// animation for this name, the hand switches to it. With keepFrame it keeps its previous
		/// frame and delay; otherwise it replays with the body's delay. Without a mapped hand
		/// animation, the hand layer is hidden.
		/// </summary>
		public override void PlayAnimation(string name, bool keepFrame = false, float speed = 1)
		{
			// NOTE: Avoid messing with the weapon rotation if the stop animation is the same
			if(!keepFrame || name != Animator.CurrentAnimationName)
				ApplyWeaponRotation(0);
			
			base.PlayAnimation(name, keepFrame, speed);
			
			int handAnimationID;
			if(_handAnimationsByBodyAnimation.TryGetValue(name, out handAnimationID))
			{
				// The frame and delay are captured before the animation switches, so keepFrame can
				// restore them afterwards.
				int frameID = _handAnimator.CurrentFrameID;
				float delay = _handAnimator.Delay;
				
				_handAnimator.CurrentAnimationID = handAnimationID;
				if(keepFrame)
				{
					_handAnimator.CurrentFrameID = frameID;
					_handAnimator.Delay = delay;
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
		
		/// <summary>
		/// Switches the swipe overlay to the named animation. With keepFrame it keeps the previous
		/// frame and delay; otherwise it replays from the start.
		/// </summary>
		private void PlaySwipe(string name, bool keepFrame = false, float speed = 1)
		{
			if(_currentWeapon == null) //only swipe with the sword
				return;
			
			if(keepFrame && !_swipeAnimator.Visible) //if we're keeping swipe frames from previous state, don't do unless already shown
				return;
			
			//keep animation frame
			int frameID = _swipeAnimator.CurrentFrameID;
			float delay = _swipeAnimator.Delay;
			
			_swipeAnimator.Visible = true;
			_swipeAnimator.CurrentAnimationName = name;
			
			//restore animation frame
			if(keepFrame)
			{
				_swipeAnimator.CurrentFrameID = frameID;
				_swipeAnimator.Delay = delay;
			}
			else
			{
				_swipeAnimator.Replay();
			}
		}
		#endregion
		
		/// <summary>
		/// Weapon hitboxes are appended after the body's own boxes, and only while a visible weapon
		/// is in the Attack phase.
		/// </summary>
		public override int GetAttackBoxCount()
		{
			int boxCount = base.GetAttackBoxCount();
			if(
				_currentWeapon != null && _weaponRenderer.Visible
				&& _attackState == AttackStates.Attack
			)
				boxCount += _weaponRenderer.GetAttackBoxCount();
			return boxCount;
		}
		
		/// <summary>
		/// Indices below the base count map to body boxes, and the rest are shifted into the
		/// weapon's range. With 2 body boxes and 3 weapon boxes, index 3 returns weapon box 1 and
		/// index 5 returns Rectangle.Empty.
		/// </summary>
		public override Rectangle GetAttackBox(int index)
		{
			int boxCount = base.GetAttackBoxCount();
			if(index < boxCount)
				return base.GetAttackBox(index);
			else
				index -= boxCount;
			
			if(_currentWeapon != null && _weaponRenderer.Visible
				&& _attackState == AttackStates.Attack
				&& index < _weaponRenderer.GetAttackBoxCount()
			)
				return _weaponRenderer.GetAttackBox(index);
			
			return Rectangle.Empty;
		}
		
		/// <summary>
		/// Runs when an attack starts, both from the base AI and from StateAirAttack, and passes
		/// the selected animation to StartAttack.
		/// </summary>
		protected override void OnAttackStart(AttackStats attack)
		{
			base.OnAttackStart(attack);
			this.StartAttack(_selectedAttack.Anim);
		}
		
		/// <summary>
		/// Enters Anticipation and builds fresh weapon damage info from the equipped weapon. Body
		/// and swipe animations play at the weapon's Speed, or 1 without a weapon. Down attacks are
		/// flagged. Any name other than the three directional ones falls back to a standing or
		/// crouching attack, depending on _shieldHeight.
		/// </summary>
		protected void StartAttack(string attackAnim)
		{
			float aniSpeed = _currentWeapon != null ? _currentWeapon.Info.Speed : 1f;
			
			_attackState = AttackStates.Anticipation;
			
			_pushback.ResetMirroredPushback();
			
			_attackDownBounce = false;
			
			if(_currentWeapon != null)
			{
				_weaponDamageInfo = new DamageInfoEx(this, (float)_currentWeapon.Info.Damage, _currentWeapon.Info.DamageType);
			}
			
			switch(attackAnim)
			{
				case "Attackairup":
					PlayAnimation("Attackairup", false, aniSpeed);
					PlaySwipe("Attackupswipe", false, aniSpeed);
					if(_currentWeapon != null)
						AudioManager.Singleton.PlaySound(_currentWeapon.Info.AttackSoundUpward);
				break;
				
				case "Attackup":
					PlayAnimation("Attackup", false, aniSpeed);
					PlaySwipe("Attackupswipe", false, aniSpeed);
					if(_currentWeapon != null)
						AudioManager.Singleton.PlaySound(_currentWeapon.Info.AttackSoundUpward);
				break;
				
				case "Attackdown":
					_weaponDamageInfo.IsDownAttack = true;
					PlayAnimation("Attackdown", false, aniSpeed);
					PlaySwipe("Attackdownswipe", false, aniSpeed);
					PlayWeaponAttackSound();
				break;
				
				default:
					if(_shieldHeight == ShieldHeight.Low)
					{
						PlayAnimation("Crouchattack", false, aniSpeed);
						PlaySwipe("Crouchattackswipe", false, aniSpeed);
					}
					else
					{
						PlayAnimation("Attack", false, aniSpeed);
						PlaySwipe("Attackswipe", false, aniSpeed);
					}
					
					PlayWeaponAttackSound();
				break;
			}
		}
		
		/// <summary>
		/// Returns to Idle and drops the damage info, so GetAttackBoxDamageInfo yields null for
		/// weapon boxes. It also re-shows the weapon upright.
		/// </summary>
		protected void DoneAttack()
		{
			if(_attackState != AttackStates.Idle)
				_attackState = AttackStates.Idle;
			_weaponDamageInfo = null;
			if(_currentWeapon != null)
			{
				_weaponRenderer.Weapon = _currentWeapon;
				_weaponRenderer.Visible = true;
				ApplyWeaponRotation(0);
			}
		}
		
		/// <summary>
		/// Picks one of the weapon's AttackSounds at random with BehaviorRandomizer. It does
		/// nothing when the list is null or empty.
		/// </summary>
		private void PlayWeaponAttackSound()
		{
			if(_currentWeapon != null && _currentWeapon.Info.AttackSounds != null && _currentWeapon.Info.AttackSounds.Count > 0)
			{
				int randomSoundId = ParisMath.GetRandom(BehaviorRandomizer, 0, _currentWeapon.Info.AttackSounds.Count - 1);
				var randomSound = _currentWeapon.Info.AttackSounds[randomSoundId];
				AudioManager.Singleton.PlaySound(randomSound.Snd);
			}
		}
		
		/// <summary>
		/// Uses the same index layout as GetAttackBox. Every weapon box shares _weaponDamageInfo,
		/// and null is returned while CanDoDamage is false.
		/// </summary>
		public override DamageInfo GetAttackBoxDamageInfo(int index)
		{
			if(!CanDoDamage)
				return null;
			
			int boxCount = base.GetAttackBoxCount();
			if(index < boxCount)
				return base.GetAttackBoxDamageInfo(index);
			else
				index -= boxCount;
			
			if(
				_currentWeapon != null && _weaponRenderer.Visible
				&& _attackState == AttackStates.Attack
				&& index < _weaponRenderer.GetAttackBoxCount()
			)
				return _weaponDamageInfo;
			
			return null;
		}
		
		/// <summary>
		/// Shared by all instances and filled by the first Init.
		/// </summary>
		private static Dictionary<String, int> _handAnimationsByBodyAnimation;
		
		/// <summary>
		/// Computes an attack's reach as the union of the weapon's current-frame attack boxes,
		/// placed at every "Weapon" anchor of the named body animation. Boxes are rotated by 0 for
		/// up attacks, pi for Attackdown and pi/2 otherwise, with no flip, so the result is
		/// relative to the boss origin. An unknown animation gives an empty rectangle.
		/// </summary>
		protected override Rectangle GetAttackReach(string animName)
		{
			float weaponRotation = 0;
			switch(animName)
			{
				case "Attackairup": weaponRotation = 0; break;
				case "Attackup": weaponRotation = 0; break;
				case "Attackdown": weaponRotation = MathHelper.PiOver2 * 2; break;
				default: weaponRotation = MathHelper.PiOver2 * 1; break;
			}
			
			var reach = new Rectangle();
			int animIndex;
			if(Animator.AnimationData != null && Animator.TryGetAnimationByName(animName, out animIndex))
			{
				foreach(var frame in Animator.AnimationData.Animations[animIndex].Frames)
				{
					AnimatedObject2dData.AnchorPoint anchorPoint;
					if(frame.AnchorPointsByName.TryGetValue("Weapon", out anchorPoint))
					{
						Vector2 weaponPos = ParisMath.TransformPoint(anchorPoint.Point, Vector2.Zero, Animator.Scale, Animator.Rotation, false, false);
						
						{
							for(int j = 0;j < _weaponRenderer.WeaponAnimator.CurrentFrame.AttackBoxes.Count;j++)
							{
								var box = _weaponRenderer.WeaponAnimator.CurrentFrame.AttackBoxes[j].Box;
								box = ParisMath.TransformBox(box, weaponPos, _weaponRenderer.WeaponAnimator.Scale, weaponRotation, false, false);
								
								// The first box seeds the union because an empty rectangle at the
								// origin would otherwise stretch the union to include (0, 0).
								reach = reach.IsEmpty ? box : Rectangle.Union(reach, box);
							}
						}
					}
				}
			}
			
			return reach;
		}

		/// <summary>
		/// Runs every Tick while a weapon is equipped and _wantsToBreakWeapon is set. A hidden
		/// gauge is shown first; once the gauge is Active, the timer charges and the charge sound
		/// starts once. Other gauge states just wait. It returns true while charging. Without the
		/// request, an Active gauge is hidden.
		/// </summary>
		private bool UpdateBreak(float deltaTime)
		{
			if(_currentWeapon != null && _wantsToBreakWeapon)
			{
				bool breaking = false;
				switch(_breakGauge.State)
				{
					case BreakGauge.States.Hidden: _breakGauge.Show(); break;
					case BreakGauge.States.Active: breaking = true; break;
				}
				
				if(breaking)
				{
					_breakTimer += deltaTime;
					
					// NOTE: Start playing the SFX if it isn't already playing
					if(!_isPlayingBreakWeaponChargeSound)
					{
						AudioManager.Singleton.PlaySound(BreakWeaponChargeSound);
						_isPlayingBreakWeaponChargeSound = true;
					}
					
					// At full charge the weapon breaks with a 0.08 s dramatic pause, the sound
					// stops and the gauge hides. The boss then enters the spell for the broken
					// weapon's type (Cut gives Thunder, Impact gives Heal, Pierce gives Beam) and
					// equips the next slot.
					if(_breakTimer >= _breakWeaponTime)
					{
						_currentWeapon.Break(null, _weaponRenderer.Position2D, Weapon.WeaponBreakType.None, false);
						Scene2d.Active.DramaticPauseDuration = 0.08f;
						_breakTimer = 0;
						
						// NOTE: Immediately stop playing the SFX
						if(_isPlayingBreakWeaponChargeSound) {
							AudioManager.Singleton.StopSound(BreakWeaponChargeSound, true);
							_isPlayingBreakWeaponChargeSound = false;
						}
						
						// NOTE: Hide the break meter
						_breakGauge.Hide(true);
						
						switch(_currentWeapon.Info.DamageType)
						{
							case WeaponType.Cut: _fsm.ChangeState((byte)PutridPaladinStates.SpellThunder); break;
							case WeaponType.Impact: _fsm.ChangeState((byte)PutridPaladinStates.SpellHeal); break;
							case WeaponType.Pierce: _fsm.ChangeState((byte)PutridPaladinStates.SpellBeam); break;
						}
						
						// The next slot is the damage type's integer value plus one, wrapping
						// around. A value of 2 gives 3, which is not below the 3 slots, so slot 0
						// is used.
						int nextWeaponIndex = (int)_currentWeapon.Info.DamageType + 1;
						if(nextWeaponIndex >= _inventoryWeapons.Length)
							nextWeaponIndex = 0;
						_currentWeapon = _inventoryWeapons[nextWeaponIndex];
						WeaponChanged();
						
						_wantsToBreakWeapon = false;
					}
					
					return true;
				}
			}
			else if(_breakGauge.State == BreakGauge.States.Active)
				_breakGauge.Hide(false);
			
			return false;
		}
		#region Things that should be in parent class

		/// <summary>
		/// Crouch while the shield is held low. StateWaitBeforeAttack and StateDying use this name
		/// for their rest poses.
		/// </summary>
		public override string GetIdleAnimName()
		{
			if(this._shieldHeight == ShieldHeight.Low)
				return "Crouch";
			else
				return "Idle"; //default;
		}
		
		/// <summary>
		/// Lets the AI think and leaves Intro for Idle.
		/// </summary>
		protected override void OnIntroEnd()
		{
			base.OnIntroEnd();
			_canThink = true;
			_fsm.ChangeState((byte)CharacterStates.Idle);
		}
		
		/// <summary>
		/// Chooses by vertical offset first (Y grows downward). A target more than 32 below an
		/// airborne boss gets Attackdown; one more than 32 above gets Attackup on the ground or
		/// Attackairup in the air. Otherwise the passed height is ignored and re-rolled 50/50. For
		/// example, boss Y 112 and target Y 160 give 48, so an airborne boss picks Attackdown.
		/// </summary>
		public override string GetAttackAnim(ShieldHeight attackHeight)
		{
			if(_target != null)
			{
				float heightDiff = _target.Position.Y - this.Position.Y;
				if(heightDiff > 32 && !IsOnGround)
					return "Attackdown";
				
				if(heightDiff < -32)
					return IsOnGround ? "Attackup" : "Attackairup";
			}
			
			attackHeight = (ParisMath.GetRandom(BehaviorRandomizer) < 0.5 ? ShieldHeight.High : ShieldHeight.Low);
			if(IsOnGround)
				return attackHeight == ShieldHeight.High ? "Attack" : "Crouchattack";
			else
				return "Attack";
		}
		
		/// <summary>
		/// Dying reuses the staggered animation ID.
		/// </summary>
		public override string GetDeathAnimName()
		{
			return GetStaggeredAnim().ID;
		}
		
		/// <summary>
		/// Spawns a pooled puff at the boss position, optionally mirrored. It is linked to the
		/// owner of the body the boss stands on, or else the one it is pushed against.
		/// </summary>
		protected void SpawnPuff(string anim, bool affectFlip)
		{
			var puff = (FX)GameObjectPoolManager.Singleton.SpawnObject("FX\\PuffVFX", Position);
			puff.PlayAnimation(anim);
			
			if(affectFlip)
				puff.HorizontalFlipped = this.HorizontalFlipped;
			
			if(BodyComponent.LinkParent != null)
				puff.Link = BodyComponent.LinkParent.Owner;
			else if(BodyComponent.PushedAgainst != null)
				puff.Link = BodyComponent.PushedAgainst.Owner;
		}
		
		/// <summary>
		/// Besides the base cleanup, switches the beam obstacle off.
		/// </summary>
		protected override void CleanupSpawnedAssets(bool kill)
		{
			base.CleanupSpawnedAssets(kill);
			
			if(_beam != null)
				_beam.Active = false;
		}
		
		#endregion
		
		/// <summary>
		/// Drops the boss through the floor. FallThru is set, and a negative (floor-contact)
		/// collision Y is cleared so landing checks do not fire at once. _fallthroughTimer then
		/// keeps FallThru forced for 0.07 s in StateFall. Always returns true.
		/// </summary>
		private bool StartFallthrough()
		{
			BodyComponent.FallThru = true;
			if(BodyComponent.PlayfieldCollision.Y < 0)
				BodyComponent.PlayfieldCollision = BodyComponent.PlayfieldCollision.WithY(0);
			_timeOffGround = BOSS_DEATH_BLINK_INTERVAL;
			
			_fallthroughTimer = 0.07f;
			
			_fsm.ChangeState((byte)PutridPaladinStates.Fall);
			
			return true;
		}
		
		/// <summary>
		/// Shared landing for Jump, Fall, Backdash and AirAttack. It restores gravity and its speed
		/// cap, zeroes vertical speed and ends any attack. It then picks ThrowWeapon if no attack
		/// happened for longer than ThrowWeaponDelayFromLastAttack, and Idle otherwise.
		/// </summary>
		private void Land()
		{
			SpawnPuff("Jumppuffland", false);
			
			BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithY(PlayerSettings.GRAVITY_ACCEL.Y);
			
			BodyComponent.Displacement.Speed *= Vector3.UnitX;
			
			BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithY(PlayerSettings.GRAVITY_MAX.Y);
			
			AudioManager.Singleton.PlaySound(LandSound);
			
			if(_attackState != AttackStates.Idle)
				DoneAttack();
			
			if(_timeSinceLastAttack > ThrowWeaponDelayFromLastAttack)
				_fsm.ChangeState((byte)PutridPaladinStates.ThrowWeapon);
			else
				_fsm.ChangeState((byte)CharacterStates.Idle);
		}
		
		/// <summary>
		/// Falls back to the last non-null target when GetTarget returns null. Before any target
		/// has been found, _target stays null.
		/// </summary>
		private void UpdateTarget()
		{
			this._target = GetTarget();
			
			if(_target != null)
				_lastValidTarget = _target;
			else
				_target = _lastValidTarget;
		}

		//jumping
		private void JumpTowardsTarget()
		{
			// Horizontal speed is capped at the walk speed in the facing direction, and the speed
			// is set to that cap. StateJump's Start then replaces the Y component with the jump
			// impulse.
			BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithX(PlayerSettings.PALADIN_WALK_MAX_SPEED_X).InvertFacing(IsFacingRight);
			BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;
			
			_fsm.ChangeState((byte)PutridPaladinStates.Jump);
		}

		//STATES
		
		#region AI

		#region Idle
		
		protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Tick:
					//State updated
					UpdateTarget();
					// Idle time counts toward the ThrowWeapon delay.
					_timeSinceLastAttack += deltaTime;
					break;
			}
			
			base.StateIdle(stateStep, deltaTime);
		}
		#endregion
		
		#region MoveToPosition
		
		/// <summary>
		/// On Start, the boss diverts to BreakWeapon once the attack count reaches the threshold.
		/// Each tick spawns a walk puff every 0.2 s, drops through the floor when the target is
		/// over 32 px below, and refreshes the primary attack every 0.5 s. Reaching the position
		/// may trigger a jump, and on that tick the base handler is skipped.
		/// </summary>
		protected override void StateMoveToPosition(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					if(_attackCount >= WeaponBreakAttackCountThreshold)
					{
						_fsm.ChangeState((byte)PutridPaladinStates.BreakWeapon);
						return;
					}
					
					_stateTimer = ATTACK_UPDATE_TIME;
					
					_walkPuffTimer = 0f;
					
					SpawnPuff("Walkpuff", true);
					break;
				
				case FSM.StateStep.Tick:
					// NOTE: Spawn puffs when walking
					_walkPuffTimer += deltaTime;
					if(_walkPuffTimer >= 0.2f)
					{
						_walkPuffTimer = 0f;
						
						SpawnPuff("Walkpuff", true);
					}
					
					// If the target is well below and this enemy is standing, start falling through
					if(_target.Position.Y - Position.Y > 32f && IsOnGround)
					{
						StartFallthrough();
					}
					
					_stateTimer -= deltaTime;
					if(_stateTimer <= 0)
					{
						_selectedAttack = GetPrimaryAttack(_shieldHeight);
						_stateTimer = ATTACK_UPDATE_TIME;
					}
					
					var status = this.CheckMoveToPositionStatus(deltaTime);
					if(status == MoveToPositionStatus.ReachedTargetPosition)
					{
						if((float)ParisMath.GetRandom(BehaviorRandomizer) < JumpChance)
						{
							_wasStateInterrupted = false;
							JumpTowardsTarget();
						}
						return;
					}
					
					// Walking time also counts toward the throw delay.
					_timeSinceLastAttack += deltaTime;
					if(_timeSinceLastAttack > ThrowWeaponDelayFromLastAttack)
					{
						_fsm.ChangeState((byte)PutridPaladinStates.ThrowWeapon);
						return;
					}
					break;
			}
			
			base.StateMoveToPosition(stateStep, deltaTime);
		}
		#endregion
		
		#region Attack
		
		/// <summary>
		/// If the threshold is reached and the last attack was under 0.5 s ago, Start jumps instead
		/// of attacking again. Otherwise the weapon attack is chosen before the base handler runs.
		/// </summary>
		protected override void StateAttack(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					if(_attackCount >= WeaponBreakAttackCountThreshold && _timeSinceLastAttack < 0.5f)
					{
						JumpTowardsTarget();
						return;
					}
					
					_selectedAttack = this.GetWeaponAttack(_shieldHeight);
					break;
				
				case FSM.StateStep.Tick:
					break;
			}
			
			base.StateAttack(stateStep, deltaTime);
			
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					_attackCount++;
					
					// _localTimer, set by the base Start, is scaled to the animation's play speed,
					// so 0.6 s at speed 1.5 becomes 0.4 s.
					_localTimer /= Animator.PlaySpeed;
					
					_timeSinceLastAttack = 0;
					
					break;
			}
		}
		#endregion
		
		#region WaitBeforeAttack
		
		// NOTE: Overriding the parent class implementation for now...
		protected override void StateWaitBeforeAttack(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					// Multiplying by Vector3.Up keeps only the Y speed cap, which stops horizontal
					// movement.
					BodyComponent.Displacement.MaxSpeed *= Vector3.Up;
					
					this.PlayAnimation(GetIdleAnimName());
					// The wait length is drawn from AIPostMoveWaitDuration with
					// BehaviorRandomizer.
					_localTimer = AIPostMoveWaitDuration.GetRandomFloat(BehaviorRandomizer);
					break;
				
				case FSM.StateStep.Tick:
					if(_isHurt)
						break;

					if(this.React()) return;
					UpdateTarget();
					this.FaceTarget();
					
					_changeGuardTimer -= deltaTime;
					
					_localTimer -= deltaTime;
					if(_localTimer <= 0)
					{
						float rand = (float)ParisMath.GetRandom(this.BehaviorRandomizer);
						
						_selectedAttack = this.GetWeaponAttack(_shieldHeight);
						
						if(this.CanAttackReachTarget(_selectedAttack))
						{
							// The weights are used cumulatively. With 2, 1 and 1 the sum is 4, so
							// rand < 0.5 attacks, rand < 0.75 backdashes and anything higher
							// jumps. If all three weights are 0, the divisions give NaN, every
							// comparison fails and the boss jumps.
							float sum = CombatActionWeightAttack + CombatActionWeightDodge + CombatActionWeightJump;
							
							if(rand < (CombatActionWeightAttack / sum))
								_fsm.ChangeState((byte)EnemyStates.Attack);
							else if(rand < ((CombatActionWeightAttack + CombatActionWeightDodge) / sum))
								_fsm.ChangeState((byte)EnemyStates.Backdash);
							else
								JumpTowardsTarget();
						}
						else
						{
							// Out of reach, only dodge and jump compete. With weights 1 and 1,
							// rand < 0.5 backdashes and anything higher jumps.
							float sum = CombatActionWeightDodge + CombatActionWeightJump;
							
							if(rand < (CombatActionWeightDodge / sum))
								_fsm.ChangeState((byte)EnemyStates.Backdash);
							else
								JumpTowardsTarget();
						}
					}
					break;
			}
		}
		#endregion
		
		#endregion
		
		#region Backdash
		
		/// <summary>
		/// Counts toward the break threshold, makes the boss invulnerable for the first 0.3 s and
		/// launches it backwards with the backstep impulse under gravity. Touching the floor runs
		/// Land. End restores hurtability, rolls the backdash cooldown and lets the trail linger
		/// for 0.1 s.
		/// </summary>
		protected override void StateBackdash(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					_attackCount++;
					
					this.CanBeHurt = false;

					this.PlayAnimation("Backdash");
					AudioManager.Singleton.PlaySound(BackdashSound);

					_trailBackdash.Start();
					this.PaletteFlashEffect.Start(BACKDASH_START);

					BodyComponent.Displacement.Speed = PlayerSettings.PALADIN_BACKSTEP_IMPULSE.InvertFacing(!IsFacingRight);
					BodyComponent.Displacement.Acceleration = new Vector3(360, PlayerSettings.GRAVITY_ACCEL.Y, 0);
					BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
					
					_localTimer = 0.3f;
				break;
				
				case FSM.StateStep.Tick:
					if(_localTimer > 0)
					{
						_localTimer -= deltaTime;
						if(_localTimer <= 0)
						{
							CanBeHurt = true;
							_localTimer = 0;
						}
					}
					
					if(IsOnGround && BodyComponent.PlayfieldCollision.Y < 0)
					{
						Land();
						
						break;
					}
				break;
				
				case FSM.StateStep.End:
					CanBeHurt = true;
					
					_backdashCooldownTimer = AIBackdashCooldown.GetRandomFloat(BehaviorRandomizer);
				
					_trailBackdash.Stop(0.1f);
					
					break;
			}
		}
		#endregion

		#region Jump
		
		/// <summary>
		/// Start applies jump gravity and the jump impulse, playing Jumpup only if no attack is
		/// running. Each tick, Jumpup becomes Jumppeak once rising slows past -60. As soon as Y
		/// speed turns positive (falling), the state hands over to Fall. Floor contact lands, and a
		/// reachable up or down weapon attack switches to AirAttack. End restores normal gravity.
		/// </summary>
		protected void StateJump(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					if(_attackState == AttackStates.Idle)
						this.PlayAnimation("Jumpup");

					BodyComponent.Displacement.Acceleration = new Vector3(0.0f, PlayerSettings.JUMP_GRAVITY_ACCEL, 0);
					BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithY(PlayerSettings.JUMP_IMPULSE);
					
					AudioManager.Singleton.PlaySound(JumpSound);
					break;
				
				case FSM.StateStep.Tick:
					//Update timer
					_timeSinceLastAttack += deltaTime;
					
					if(BodyComponent.Displacement.Speed.Y > 0)
					{
						BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithY(PlayerSettings.GRAVITY_ACCEL.Y);
					}
					
					if(_attackState == AttackStates.Idle && BodyComponent.Displacement.Speed.Y > -60f && Animator.CurrentAnimationName == "Jumpup")
					{
						this.PlayAnimation("Jumppeak");
					}
					
					if(BodyComponent.Displacement.Speed.Y > 0)
					{
						_fsm.ChangeState((byte)PutridPaladinStates.Fall);
						break;
					}
					
					// Land on the floor
					if(BodyComponent.PlayfieldCollision.Y < 0)
					{
						this.Land();
						
						break;
					}
					
					_selectedAttack = this.GetWeaponAttack(_shieldHeight);
					if((_selectedAttack.Anim == "Attackairup" || _selectedAttack.Anim == "Attackdown") && CanAttackReachTarget(_selectedAttack))
					{
						_fsm.ChangeState((byte)PutridPaladinStates.AirAttack);
						break;
					}
				break;
				
				case FSM.StateStep.End:
					BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration.WithY(PlayerSettings.GRAVITY_ACCEL.Y);
					break;
			}
		}
		#endregion
		
		#region Fall
		
		/// <summary>
		/// Start also adds one frame to _timeSinceLastAttack. It leaves a running Jumppeak to
		/// finish, because AnimationFinished chains it into Jumpdown.
		/// </summary>
		protected void StateFall(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					_timeSinceLastAttack += deltaTime;
					
					if(_attackState == AttackStates.Idle && (Animator.CurrentAnimationName != "Jumppeak" || Animator.Finished))
						this.PlayAnimation("Jumpdown");
				break;
				
				case FSM.StateStep.Tick:
					// Keeps FallThru on while the timer from StartFallthrough runs, after which
					// the body collides again. End clears the timer.
					if(_fallthroughTimer >= 0)
					{
						_fallthroughTimer -= deltaTime;
						BodyComponent.FallThru = true;
					}
					
					// Land on the floor
					if(IsOnGround)
					{
						this.Land();
						
						break;
					}
					
					_selectedAttack = this.GetWeaponAttack(_shieldHeight);
					if((_selectedAttack.Anim == "Attackairup" || _selectedAttack.Anim == "Attackdown") && CanAttackReachTarget(_selectedAttack))
					{
						_fsm.ChangeState((byte)PutridPaladinStates.AirAttack);
						break;
					}
				break;
				
				case FSM.StateStep.End:
					_fallthroughTimer = 0f;
				break;
			}
		}
		#endregion
		
		#region ThrowWeapon
		
		/// <summary>
		/// Plays a normal or crouching attack in the ThrowAnticipation phase, and the EndAttack
		/// message fires the projectiles. When the animation finishes, the boss moves to
		/// WaitBeforeAttack. End restarts the throw delay.
		/// </summary>
		protected void StateThrowWeapon(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					_attackCount++;
					
					_attackState = AttackStates.ThrowAnticipation;
					
					if(_shieldHeight == ShieldHeight.Low)
					{
						PlayAnimation("Crouchattack");
					}
					else
					{
						PlayAnimation("Attack");
					}
					break;
				
				case FSM.StateStep.Tick:
					if(!Animator.Finished)
						break;
					
					_fsm.ChangeState((byte)EnemyStates.WaitBeforeAttack);
					break;
				
				case FSM.StateStep.End:
					_timeSinceLastAttack = 0;
					break;
			}
		}
		#endregion
		
		#region BreakWeapon
		
		/// <summary>
		/// Stands still facing the target and arms UpdateBreak with a charge time for the weapon
		/// type (by default 2.5 s for Impact, 1.5 s for Cut and Pierce). The state itself only
		/// waits: it returns to Idle once the break clears the flag or the boss is hurt. End stops
		/// the charge sound and disarms the break; the next BreakWeapon Start recharges from zero.
		/// </summary>
		protected void StateBreakWeapon(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					BodyComponent.Displacement.MaxSpeed *= Vector3.Up;
					
					_shieldHeight = ShieldHeight.High;
					
					this.PlayAnimation("Beamantic");
					
					UpdateTarget();
					FaceTarget();
					
					_breakTimer = 0;
					_attackCount = 0;
					_wantsToBreakWeapon = true;
					
					switch(_currentWeapon.Info.DamageType)
					{
						case WeaponType.Cut: _breakWeaponTime = WeaponBreakDurationCut; break;
						case WeaponType.Impact: _breakWeaponTime = WeaponBreakDurationImpact; break;
						case WeaponType.Pierce: _breakWeaponTime = WeaponBreakDurationPierce; break;
					}
					break;
				
				case FSM.StateStep.Tick:
					if(!_wantsToBreakWeapon || _isHurt)
						_fsm.ChangeState((byte)CharacterStates.Idle);
					break;
				
				case FSM.StateStep.End:
					AudioManager.Singleton.StopSound(BreakWeaponChargeSound, true);
					_isPlayingBreakWeaponChargeSound = false;
					_wantsToBreakWeapon = false;
					break;
			}
		}
		#endregion
		
		#region SpellBeam
		
		/// <summary>
		/// Plays Beamstart, then switches to Beamcycle and activates the beam at the "BeamPosition"
		/// anchor for BeamDuration. After that it plays Beamend and leaves for Fall when that
		/// finishes.
		/// </summary>
		protected void StateSpellBeam(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					_beamState = BeamAnimState.Antic;
					this.PlayAnimation("Beamstart");
					AudioManager.Singleton.PlaySound(BeamStartSound);
					break;
				
				case FSM.StateStep.Tick:
					if(Animator.Finished)
					{
						if(_beamState == BeamAnimState.Antic)
						{
							_beamState = BeamAnimState.Loop;
							PlayAnimation("Beamcycle");
							AudioManager.Singleton.StopSound(BeamStartSound);
							
							// Activate beam
							Vector2 beamStart = Position2D;
							Animator.TryGetAnchorPointByName("BeamPosition", ref beamStart);
							// Facing right, the beam starts 8 px ahead of the anchor. Facing left,
							// it is shifted back by Size * 16 minus 8, so Size 10 puts it 152 px
							// left of the anchor.
							if(IsFacingRight)
							{
								_beam.Position = beamStart.ToVector3().Offset(8f, 0);
							} else {
								_beam.Position = beamStart.ToVector3().Offset(-(_beam.Size * 16) + 8, 0);
							}
							_beam.Active = true;
							// The beam's damage info serves as the weapon damage info during the
							// loop, and it is cleared on Hurt, Die or End.
							_weaponDamageInfo = _beam.DamageInfo;
							
							_stateTimer = BeamDuration;
						}
						else if(_beamState == BeamAnimState.Recovery)
						{
							// Recovery ends in Fall, which lands at once if the boss is grounded
							// and so goes through Land's throw-or-idle choice.
							_fsm.ChangeState((byte)PutridPaladinStates.Fall);
							break;
						}
					}
					
					switch(_beamState)
					{
						case(BeamAnimState.Loop):
							AudioManager.Singleton.PlaySound(BeamSoundLoop);
							
							_stateTimer -= deltaTime;
							
							if(_stateTimer <= 0)
							{
								_beam.Active = false;
								
								_beamState = BeamAnimState.Recovery;
								PlayAnimation("Beamend");
							}
						break;
					}
					break;
				
				case FSM.StateStep.Hurt:
				case FSM.StateStep.Die:
				case FSM.StateStep.End:
					_weaponDamageInfo = null;
					_beam.Active = false;
					break;
			}
		}
		#endregion
		
		#region SpellHeal
		
		/// <summary>
		/// Spawns the optional heal FX linked to the boss, heals MaxHP * HealRatio and returns to
		/// Idle after HealWait seconds.
		/// </summary>
		protected void StateSpellHeal(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					if(!String.IsNullOrEmpty(HealFXPath))
						GameObjectPoolManager.Singleton.SpawnObject(HealFXPath, this.ChildAttachmentPosition).Link = this;
					Heal((int)(MaxHP * HealRatio));
					
					AudioManager.Singleton.PlaySound(HealSpellSound);
					
					_stateTimer = HealWait;
					break;
				
				case FSM.StateStep.Tick:
					_stateTimer -= deltaTime;
					if(_stateTimer <= 0)
					{
						_fsm.ChangeState((byte)CharacterStates.Idle);
						break;
					}
					break;
			}
		}
		#endregion
		
		#region SpellThunder
		
		/// <summary>
		/// Strikes each of the five positions once, one every LightningDuration / 5 seconds
		/// starting on the first tick, and returns to Idle on the tick after the last strike. Each
		/// strike spawns a VFX column, shakes the camera, flashes the background and plays the
		/// sound. It damages the target if the target's collision box meets the strike's column.
		/// </summary>
		protected void StateSpellThunder(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					_lightningVFXSpawnTimer = 0f;
					_lightningVFXTouchdownIndex = 0;
					
					_lightningFlashTimer = 0f;
					
					_lightningVFXSpawnDelay = LightningDuration / LIGHTNING_POSITIONS.Length;
					
					_lightningDamageInfo.Reset();
				break;
				
				case FSM.StateStep.Tick:
					if(_lightningFlashTimer > 0f)
					{
						_lightningFlashTimer -= deltaTime;
						
						// Screen flash / particle flash
						if(_lightningFlashTimer <= 0f)
							_lightningFlashTimer = 0f;
					}
					
					if(_lightningVFXTouchdownIndex >= LIGHTNING_POSITIONS.Length)
						_fsm.ChangeState((byte)CharacterStates.Idle);
					else
					{
						_lightningVFXSpawnTimer -= deltaTime;
						if(_lightningVFXSpawnTimer <= 0f)
						{
							// Distribute the touchdown indices positions to simulate the beam appearing to spread outwards
							int touchdownPositionIndex = _lightningVFXTouchdownIndex;
							// Odd indices count back from the end and even ones count up from the
							// start. Five strikes therefore land at positions 0, 4, 1, 3, 2, which
							// are X 24, 296, 80, 240, 160.
							if(touchdownPositionIndex % 2 == 1)
							{
								touchdownPositionIndex = LIGHTNING_POSITIONS.Length - 1 - (touchdownPositionIndex / 2);
							} else {
								touchdownPositionIndex = touchdownPositionIndex / 2;
							}
							
							var lightningVFXPosition = LIGHTNING_POSITIONS[touchdownPositionIndex];
							
							// NOTE: Spawn the legs of the beam
							int numBeamLegVFXToSpawn = (int)Math.Ceiling(lightningVFXPosition.Y / LIGHTNING_FX_HEIGHT);
							for(int i = 0; i < numBeamLegVFXToSpawn; i++)
							{
								var lightningVFX = GameObjectPoolManager.Singleton.SpawnObject(LIGHTNING_FX_PROJECT_TEMPLATE, lightningVFXPosition - Vector3.Up * i * LIGHTNING_FX_HEIGHT) as FX;
								lightningVFX.Animator.CurrentAnimationName = "Lightning";
							}
							
							_lightningVFXTouchdownIndex++;
							// Adding the delay rather than assigning it carries over any overshoot
							// of the timer, keeping the strikes evenly spaced.
							_lightningVFXSpawnTimer += _lightningVFXSpawnDelay;
							
							// NOTE: Shake the camera
							Scene2d.Active.ApplyGeneralCameraShake(new Vector2(4f, 4f), 0.4f);
							
							// NOTE: Start the flash animation if it isn't animating
							if(_lightningFlashTimer <= 0f)
							Scene2d.Active.ApplyPlayfieldFlash(Playfield.FlashLayers.Background, Color.White, Color.White, 0f, 1f, LIGHTNING_FLASH_DURATION);
							
							// A new flash starts only after the previous one has run out. With
							// strikes 0.2 s apart and a 0.05 s flash, every strike flashes.
							_lightningFlashTimer = LIGHTNING_FLASH_DURATION;
							
							AudioManager.Singleton.PlaySound(LightningSound);
							
							// NOTE: Hurt player if standing at one of these positions
							var target = GetTarget();
							if(target != null) {
								// The column runs from Y 0 down to the strike Y and is 16 px wide
								// around the strike X.
								var damageBox = new Rectangle((int)lightningVFXPosition.X - LIGHTNING_HIT_BOX_WIDTH / 2, 0, LIGHTNING_HIT_BOX_WIDTH, (int)lightningVFXPosition.Y);
								
								bool intersectsWithLightningBox = damageBox.Intersects(target.BodyComponent.GetCollisionAtWorldPos());
								if(intersectsWithLightningBox)
								{
									target.ApplyAttackDirect(lightningVFXPosition, _lightningDamageInfo);
								}
							}
						}
					}
					break;
			}
		}
		#endregion
		
		#region AirAttack
		
		/// <summary>
		/// Start plays the selected air attack and lets OnAttackStart set up damage and speed. It
		/// times the state by the animation's length and calls RefreshAttack. Non-down attacks end
		/// in Fall after that time, while Attackdown ignores the timer and lasts until floor
		/// contact. End calls OnAttackDone.
		/// </summary>
		protected void StateAirAttack(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					_pushback.ResetMirroredPushback();
					
					this.PlayAnimation(_selectedAttack.Anim);
					this.OnAttackStart(_selectedAttack);
					
					_localTimer = (float)this.Animator.GetAnimationDuration(this.Animator.CurrentAnimationID);
					
					_weaponDamageInfo.RefreshAttack(false);
					break;
				
				case FSM.StateStep.Tick:
					_changeGuardTimer -= deltaTime;
					_backstepTimer -= deltaTime;
					
					if(Animator.CurrentAnimationName != "Attackdown")
					{
						_localTimer -= deltaTime;
						if(_localTimer <= 0)
						{
							_fsm.ChangeState((byte)PutridPaladinStates.Fall);
							
							break;
						}
					}
					else
					{
						// Land on the floor
						if(BodyComponent.PlayfieldCollision.Y < 0)
						{
							Land();
							
							break;
						}
					}
					break;
				
				case FSM.StateStep.End:
					this.OnAttackDone();
					break;
			}
			

		}
		#endregion
		
		#region Dying
		
		/// <summary>
		/// Start ends any attack and hurt, calls Die, then either takes a grounded pose or falls
		/// with Jumpdown. It flashes, plays the dying sound and fades the music over 0.5 s.
		/// BossDeath is sent only when IsDead, BossIntroWarningDone always. Ticks wait for ground
		/// contact, play the landing puff and sound once, then enter OutroStaggered; a boss already
		/// grounded at Start runs that step on its first tick.
		/// </summary>
		protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					if(!RecorderManager.Singleton.HasAuthority)
						AchievementData.Unlock(AchievementID.Kinship);
					
					DoneAttack();
					StopHurt();
					Die();
					
					_shieldHeight = ShieldHeight.High;
					
					if(this.IsOnGround)
					{
						BodyComponent.Displacement.ResetSpeed();
						PlayAnimation(GetIdleAnimName());
					}
					else
					{
						BodyComponent.Displacement.Acceleration = FallAcceleration * Vector3.UnitY;
						BodyComponent.Displacement.MaxSpeed = FallMaxSpeed * Vector3.UnitY;
						PlayAnimation("Jumpdown");
					}
					
					_paletteFlashFX.Start(PaletteFlashAnimation.HURT);
					
					AudioManager.Singleton.PlaySound(DyingSound);
					AudioManager.Singleton.StopMusic(0.5f);
					
					_deathLanded = false;
					
					if(IsDead)
					{
						CheckEndOfStageBossDeathAchievements();
						
						SendMessageAll((int)GameMessageType.BossDeath);
					}
					
					SendMessageAll((int)GameMessageType.BossIntroWarningDone);
					break;
					
				case FSM.StateStep.Tick:
					if(!_deathLanded)
					{
						if(IsOnGround)
						{
							SpawnPuff("Jumppuffland", false);
							
							BodyComponent.Displacement.ResetSpeed();
							PlayAnimation(GetIdleAnimName());
							
							AudioManager.Singleton.PlaySound(LandSound);
							
							_deathLanded = true;
						} else {
							break;
						}
					}
					
					_fsm.ChangeState((byte)PutridPaladinStates.OutroStaggered);
					break;
			}
		}

		#endregion

		#region Outro
		
		/// <summary>
		/// Turns toward the arena centre at X 160, plays Staggered with the boss death FX, and
		/// after OutroStaggeredDuration moves to OutroOpen.
		/// </summary>
		protected void StateOutroStaggered(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					HorizontalFlipped = ParisMath.GetFlipToTarget(Position, Position.WithX(ARENA_WIDTH/2));
					
					PlayAnimation("Staggered");
					
					GameObjectPoolManager.Singleton.SpawnObject(BOSS_DEATH_FX, BossDeathPosition);
					StartHurtPaletteFlash();
					_bossDeathFXStarted = true;

					_stateTimer = OutroStaggeredDuration;
					break;
				case FSM.StateStep.Tick:
					_stateTimer -= deltaTime;
					if(_stateTimer <= 0)
						_fsm.ChangeState((byte)PutridPaladinStates.OutroOpen);
					break;
			}
		}
		
		/// <summary>
		/// Plays Open. The Eject message from that animation moves on to OutroEject.
		/// </summary>
		protected void StateOutroOpen(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					HorizontalFlipped = ParisMath.GetFlipToTarget(Position, Position.WithX(ARENA_WIDTH/2));
					
					AudioManager.Singleton.PlaySound(OpenSound);
					PlayAnimation("Open");
					break;
			}
		}
		
		/// <summary>
		/// Activates the squire 24 px above the boss, facing the same way, and launches it 360 px/s
		/// upward. Its horizontal speed is three times the squire walk speed, capped at half that
		/// value. The boss drops out of collision and keeps FallThru set. Once the squire touches
		/// the floor (negative collision Y), OutroBeg begins, and after the boss animation ends,
		/// Death plays.
		/// </summary>
		protected void StateOutroEject(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					_squire.Active = true;
					_squire.HorizontalFlipped = this.HorizontalFlipped;
					_squire.Position = this.Position + (Vector3.UnitY * -24);
					_squire.PlayAnimation("Somersault");
					
					AudioManager.Singleton.PlaySound(SquireEjectedFromPaladinSound);
					
					_squire.BodyComponent.Enabled = true;
					
					_squire.BodyComponent.Displacement.Speed = new Vector3((HorizontalFlipped ? -1 : 1) * PlayerSettings.SQUIRE_WALK_MAX_SPEED_X * 3f, -360, 0);
					_squire.BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL.WithX(360);
					_squire.BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX.WithX(_squire.BodyComponent.Displacement.Speed.X / 2f);
					
					Scene2d.Active.CollisionManager.InvalidateGameObject(this);
					Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
					
					// NOTE: Fall through the floor
					_squire.BodyComponent.FallThru = true;
				break;
				
				case FSM.StateStep.Tick:
					if(Animator.Finished)
					{
						PlayAnimation("Death");
					}
					
					BodyComponent.FallThru = true;
					if(_squire.BodyComponent.PlayfieldCollision.Y < 0)
						_fsm.ChangeState((byte)PutridPaladinStates.OutroBeg);
				break;
			}
		}
		
		/// <summary>
		/// Stops the squire, faces it toward the target if there is one, and plays Land.
		/// _localTimer at -1 marks the look-up as not started. After Land finishes, Lookup plays
		/// and the timer starts; DropWeapon runs exactly once when it expires, because the timer is
		/// no longer positive afterwards.
		/// </summary>
		protected void StateOutroBeg(FSM.StateStep stateStep, float deltaTime)
		{
			switch(stateStep)
			{
				case FSM.StateStep.Start:
					_squire.BodyComponent.Displacement.ResetSpeed();
					AudioManager.Singleton.PlaySound(SquireLandSound);
					
					UpdateTarget();
					if(_target != null) _squire.HorizontalFlipped = ParisMath.GetFlipToTarget(_squire.Position, _target.Position);
					_squire.PlayAnimation("Land");
					
					_localTimer = -1f;
				break;
				
				case FSM.StateStep.Tick:
					if(Animator.Finished)
					{
						PlayAnimation("Death");
					}
					
					if(_squire.Animator.Finished && _squire.Animator.CurrentAnimationName == "Land")
					{
						_squire.PlayAnimation("Lookup");
						_localTimer = SquireLookUpDuration;
					}
					
					if(_localTimer > 0)
					{
						_localTimer -= deltaTime;
						if(_localTimer <= 0)
							DropWeapon();
					}
				break;
			}
		}
		#endregion

		/// <summary>
		/// Wraps a MotionTrail. Start and Stop set whether it follows its target, and Stop can
		/// leave a tail of extra seconds during which Tick keeps it following.
		/// </summary>
		private class Trail
		{
			public bool IsActive { get; private set; }
			public float ExtraTimer { get; private set; }
			
			public MotionTrail Effect { get; private set; }
			public PaletteTrailFilter Filter { get; private set; }
			
			public Trail(int trailSize, float interval, int interpolationLevel, bool renderAllInterpolation = false)
			{
				Effect = new MotionTrail(trailSize, interval, interpolationLevel, renderAllInterpolation);
			}
			
			/// <summary>
			/// Binds the trail to the animator it copies and the filter that colours it. The boss
			/// skips this for the backdash trail in the editor, and Render skips drawing it there
			/// too.
			/// </summary>
			public void Init(AnimatedObject2d target, IMotionTrailFilter filter)
			{
				Effect.Target = target;
				Effect.Filter = filter;
				Effect.TextureID = 1;
			}
			
			public void Reset()
			{
				IsActive = false;
				ExtraTimer = 0;
				Effect.Reset();
			}
			
			/// <summary>
			/// Following is recomputed each tick. After Stop(0.1), it turns back on at the next
			/// tick and stays on for roughly the next 0.1 s.
			/// </summary>
			public void Tick(float deltaTime)
			{
				ExtraTimer -= deltaTime;
				Effect.Following = IsActive || ExtraTimer > 0;
				
				Effect.Tick(deltaTime);
			}
			
			public void Render(float renderPriority)
			{
				Effect.Render(renderPriority);
			}
			
			public void Start()
			{
				IsActive = true;
			}
			
			public void Stop(float extraTime = 0)
			{
				ExtraTimer = extraTime;
				IsActive = false;
				Effect.Following = false;
			}
		}
	}
}
