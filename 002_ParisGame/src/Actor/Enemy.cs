/*
 * Drives a melee enemy in a side-scrolling playfield. While Idle, a think timer runs down; Think
 * then asks ProposeOperators for candidate actions, scores each with GetPreferenceScore and picks
 * at random among the best scores. Each chosen operator switches the state machine into
 * MoveToPosition, Backstep, Backdash, ChangeGuard or Attack, and each of these later returns to
 * Idle. Hurt scales incoming damage for stagger, weakness and boss defense, and an accepted parry
 * sends the enemy into Staggered, where it may drop its weapon. Death rolls loot, counts slain
 * demons and spawns a rotating death effect, while per-enemy randomizers seeded from the recorder
 * keep choices repeatable and checkpoint callbacks decide whether a defeated enemy comes back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Engine.System.Helper;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using Paris.Game.Actor.Objects;
using Paris.Game.Actor.Pickups;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Progression;
using Paris.Game.Recorder;
using Paris.Game.Spells;
using Paris.Game.System;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Adds the AI states, combat slots and loot rules on top of Character. As an
    /// ICheckpointedObject it receives checkpoint activation, deactivation and reset calls, and
    /// these calls decide whether it is revived.
    /// </summary>
    public class Enemy : Character, ICheckpointedObject
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Values run from 3 to 9 and are cast to byte for the same FSM that also uses
        /// CharacterStates values such as Idle, Dying and Dead. AddStates registers the handlers in
        /// the order of these numbers.
        /// </summary>
        protected enum EnemyStates
        {
            MoveToPosition = 3,
            Backstep = 4,
            WaitBeforeAttack = 5,
            Attack = 6,
            ChangeGuard = 7,
            Staggered = 8,
            Backdash = 9,
            Count = 10
        }

        /// <summary>
        /// Which side of the target the enemy fights from. CheckCombatSlots sets Right when the
        /// enemy's X is greater than the target's and Left otherwise. None lasts only until the
        /// first check after Reset.
        /// </summary>
        protected enum CombatSlotType
        {
            Left,
            Right,
            None
        }

        /// <summary>
        /// Candidate actions that ProposeOperators may add and Think dispatches. This class never
        /// proposes None, and GetPreferenceScore scores any unlisted value as neutral.
        /// </summary>
        protected enum AIOperator
        {
            PrimaryAttack,
            SecondaryAttack,
            ChangeGuard,
            MoveToLeftOfTarget,
            MoveToRightOfTarget,
            Backstep,
            Backdash,
            None
        }

        /// <summary>
        /// Used only when the target is a Squire. Any style other than RandomHeight makes
        /// SelectAttackHeight always return Low, and TryBothHeights also makes GetSecondaryAttack
        /// offer the opposite height as a second attack.
        /// </summary>
        protected enum SquireAttackStyle
        {
            RandomHeight,
            TryBothHeights,
            AlwaysAttackLow
        }

        /// <summary>
        /// Result of CheckMoveToPositionStatus. PotentiallyStuck means the enemy has barely moved
        /// for up to half a second, and Stuck means this has lasted longer.
        /// </summary>
        protected enum MoveToPositionStatus
        {
            ReachedTargetPosition,
            ContinueMoving,
            PotentiallyStuck,
            Stuck
        }

        /// <summary>
        /// How OnParried decides on disarming. CanDisarmIfWeak needs IsWeak and a successful drop
        /// roll, AlwaysDisarm always drops the weapon, and NoDisarm only staggers.
        /// </summary>
        public enum StaggerStyle
        {
            CanDisarmIfWeak,
            AlwaysDisarm,
            NoDisarm
        }

        /// <summary>
        /// One scored candidate built by Think, with the score on the PREFERENCE_SCORE_* scale.
        /// </summary>
        protected struct Preference
        {
            public AIOperator Operator;
            public int Score;

            public Preference(AIOperator op, int score)
            {
                Operator = op;
                Score = score;
            }
        }

        /// <summary>
        /// Per-instance AI tuning: distances are world units, durations are seconds. When the
        /// SuperEnemy code key is set, Reset overwrites FaceTargetDelay and ChangeGuardDelay.
        /// </summary>
        protected class AIStats
        {
            public float FaceTargetDelay = 0.1f;
            public Range ChangeGuardDelay = new Range(1.5f, 2f);
            public SquireAttackStyle SquireTargetAttackStyle;
            public Range BackstepDuration = new Range(0.25f, 0.5f);
            public float BackstepDistanceRequirement = 64f;
            public float BackstepWallCheckDistance = 20f;
            public float BackdashSpaceForwardCheckDistance = 32f;
            /// <summary>
            /// Largest vertical gap to the target that IsAttackInHeightRange accepts. The bound is
            /// exclusive.
            /// </summary>
            public float AttackHeightDeltaMin = 16f;
            /// <summary>
            /// How many times in a row SelectAttackHeight may return the same random height before
            /// it forces the other height.
            /// </summary>
            public int AttackHeightMaxRandomRepeats = 3;
            public float MoveToPositionDistanceThreshold = 3f;
            /// <summary>
            /// Defaults to 0, so StateMoveToPosition recomputes its target on every tick unless a
            /// subclass raises this value.
            /// </summary>
            public float MoveToPositionTargetUpdateInterval;
            /// <summary>
            /// Upper clamp for GetCombatSlotOffset, so the slot never sits farther than this from
            /// the target.
            /// </summary>
            public float CombatSlotMaxDistance = 96f;
            /// <summary>
            /// Starting speed for StateBackdash. X is mirrored to point away from the facing side,
            /// and the negative Y lifts the enemy, because gravity here accelerates toward positive
            /// Y.
            /// </summary>
            public Vector3 BackdashImpulse = new Vector3(200f, -120f, 0f);
            public float BackdashActiveDurationMin = 0.3f;
            public float BackdashDistanceRequirement = 96f;
            public float BackdashWallCheckDistance = 20f;
        }

        /// <summary>
        /// An enemy's attack contains attack box reach info, damage, etc.
        /// </summary>
        protected class AttackStats
        {
            /// <summary>
            /// Attack box reach taken from the attack animation, relative to the enemy's position.
            /// CanAttackReachTarget mirrors it with Flip for the current facing before testing it.
            /// </summary>
            public Rectangle Reach;
            public string Anim = "";
            public int Damage = 100;
            public WeaponType DamageType = WeaponType.None;
            public ShieldHeight Height = ShieldHeight.None;
        }

        /// <summary>
        /// Shared by every enemy: a shuffled bag of the three death-effect paths, the last path
        /// handed out, and one alternating flip flag per effect, so that consecutive uses of the
        /// same effect are mirrored.
        /// </summary>
        public static List<string> _enemyDeathOrder = new List<string>();
        public static string _enemyDeathPrevious = "";
        public static bool _enemyDeathAFlip = false;
        public static bool _enemyDeathBFlip = false;
        public static bool _enemyDeathCFlip = false;

        /// <summary>
        /// Approximate hurt boxes for each player type, relative to the target's position with feet
        /// at Y 0 and extending upward. Reach tests and slot distances use these boxes instead of
        /// the player's real ones.
        /// </summary>
        protected static readonly Rectangle ESTIMATED_VULNERABILITY_RECT_PALADIN = new Rectangle(-9, -28, 18, 28);
        protected static readonly Rectangle ESTIMATED_VULNERABILITY_RECT_SQUIRE = new Rectangle(-2, -14, 4, 14);

        /// <summary>
        /// Scores returned by GetPreferenceScore. REJECTED is also the starting maximum in Think,
        /// so a candidate must score above -9 to be chosen at all.
        /// </summary>
        protected const int PREFERENCE_SCORE_REJECTED = -9;
        protected const int PREFERENCE_SCORE_WORST = -5;
        protected const int PREFERENCE_SCORE_NEUTRAL = 0;
        protected const int PREFERENCE_SCORE_GOOD = 1;
        protected const int PREFERENCE_SCORE_BEST = 5;

        /// <summary>
        /// Where a dropped weapon pickup appears relative to the enemy, mirrored by facing.
        /// PickupSpawnOffset lets subclasses replace it.
        /// </summary>
        protected static readonly Vector3 PICKUP_SPAWN_OFFSET = new Vector3(15f, -20f, 0f);
        protected const float WEAPON_DROP_VERTICAL_SPEED = 200f;

        /// <summary>
        /// Pool templates for the three death effects. ReserveDeathFX makes a pool of 10 for each,
        /// and StateDead switches on these exact strings to choose the flip flag.
        /// </summary>
        public const string ENEMY_DEATH_A_PROJECT_TEMPLATE = "FX\\EnemyDeath";
        public const string ENEMY_DEATH_B_PROJECT_TEMPLATE = "FX\\EnemyDeathB";
        public const string ENEMY_DEATH_C_PROJECT_TEMPLATE = "FX\\EnemyDeathC";
        public const string GENERIC_PROJECTILE_PROJECT_TEMPLATE = "Projectiles\\GenericEnemyProjectile";

        /// <summary>
        /// Init binds it to this enemy's Animator. GetStaggeredAnim returns it while the enemy
        /// still has a weapon to drop.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Animations")]
        [Description("")]
        public AnimationID StaggeredAnimation { get; set; } = new AnimationID();

        /// <summary>
        /// StateStaggered plays this once the weapon has been dropped, or when StaggeredAnimation
        /// is empty.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Animations")]
        [Description("")]
        public AnimationID StaggeredNoWeaponAnimation { get; set; } = new AnimationID();

        /// <summary>
        /// The weapon that DropWeapon spawns as a pickup. When it is empty, no weapon is ever
        /// dropped.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("WeaponDrop")]
        public WeaponID WeaponDrop { get; set; } = new WeaponID();

        /// <summary>
        /// StateDying plays it in place of the normal death sound only when DropWeapon actually
        /// spawned something. Leaving it empty keeps the normal death sound.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Sounds")]
        [Description("Replaces the death sound when the enemy drops a weapon upon death")]
        public SoundID DeathAndDropSound { get; set; } = new SoundID("FoeEnemyDeprivedDropSwordItem");

        /// <summary>
        /// Played by OnAttackOutcome just before SpellOnHit is applied to a Paladin.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Sounds")]
        [Description("")]
        public SoundID SpellHitSound { get; set; } = new SoundID("CurseInflicted");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Sounds")]
        [Description("Attack sound triggered by the 'StartAttack' animation message.")]
        public SoundID AttackSound { get; set; } = new SoundID();

        /// <summary>
        /// Drawn with BehaviorRandomizer each time StateIdle starts. Under the SuperEnemy code key,
        /// Reset replaces it with 0.01 seconds.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Swordplay AI (Class)")]
        [Description("The amount of time spent in Idle before we do Think to select the next action.")]
        public Range AIThinkDelay { get; set; } = new Range(0.25f, 0.75f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Swordplay AI (Class)")]
        [Description("Wait time between completing a MoveToPosition and selecting either Attack of Idle.")]
        public Range AIPostMoveWaitDuration { get; set; } = new Range(0.25f, 0.5f);

        /// <summary>
        /// Drawn whenever MoveToPosition or Backstep ends. Backstep is proposed only after
        /// _backstepTimer has counted down to zero.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Swordplay AI (Class)")]
        [Description("Time between attempts to backstep")]
        public Range AIBackstepDelay { get; set; } = new Range(0.5f, 1.5f);

        /// <summary>
        /// Drawn when StateBackdash ends. The cooldown then counts down in Tick in every state.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Swordplay AI (Class)")]
        [Description("Time between attempts to backdash")]
        public Range AIBackdashCooldown { get; set; } = new Range(0.3f, 0.3f);

        /// <summary>
        /// StateChangeGuard follows up with an attack when a BehaviorRandomizer draw is below this
        /// value and the attack can reach. A value of 1 means it always attacks in that case.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Swordplay AI (Class)")]
        [Description("Attack change after changing guard")]
        public float AIAttackChanceChangeGuard { get; set; } = 0.75f;

        /// <summary>
        /// The same kind of roll in StateWaitBeforeAttack, which also requires the target to be
        /// within IsAttackInHeightRange.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Swordplay AI (Class)")]
        [Description("Attack chance after waiting post-attack")]
        public float AIAttackChanceWait { get; set; } = 0.75f;

        /// <summary>
        /// React uses this roll while the target has started a melee attack at a height that
        /// differs from the current guard.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Swordplay AI (Class)")]
        [Description("Change to change guard in reaction to player's attack, when waiting.")]
        public float AIReactionChangeGuardChance { get; set; } = 0.75f;

        protected AIStats _aiStats = new AIStats();

        /// <summary>
        /// Separate generators for AI choices and for death loot rolls. SetNewRandomizersSeed
        /// recreates both on every Reset.
        /// </summary>
        public MersenneTwister BehaviorRandomizer { get; protected set; }
        public MersenneTwister LootRandomizer { get; protected set; }

        /// <summary>
        /// Set by OnParried when the enemy is disarmed. While it is set, the next hit during
        /// Staggered deals damage equal to HP, and letting the stagger timer run out calls Kill.
        /// </summary>
        protected bool _isStaggeredUntilAttacked = false;
        /// <summary>
        /// Set to true when MoveToPosition, WaitBeforeAttack or ChangeGuard starts, and cleared on
        /// those states' own normal exits. StateChangeGuard's StateEnd flips the guard only when it
        /// is false.
        /// </summary>
        protected bool _wasStateInterrupted = false;

        /// <summary>
        /// _faceTargetTimer delays turning toward the target after Idle starts. _thinkTimer counts
        /// down to the next Think.
        /// </summary>
        protected float _faceTargetTimer = 0f;
        protected float _thinkTimer = 0f;

        /// <summary>
        /// The current player target, refreshed from GetTarget in Idle and before moving. It is
        /// null when no player can be targeted. IsAttackInHeightRange, GetDistanceToTarget and
        /// DetectTarget dereference it without checking, so their callers test it first.
        /// </summary>
        protected Player _target;

        /// <summary>
        /// The last attack height used and how many times in a row it was used. StateAttack's
        /// StateEnd updates these, and SelectAttackHeight reads them.
        /// </summary>
        private ShieldHeight _previousAttackHeight = ShieldHeight.None;
        private int _previousAttackHeightRepeats = 0;

        /// <summary>
        /// ProposeOperators rebuilds _primaryAttack and _secondaryAttack only when an attack can be
        /// proposed. _selectedAttack is the attack the current state acts on, and it stays set
        /// after that state ends.
        /// </summary>
        protected bool _canAttack = true;
        protected AttackStats _selectedAttack;
        protected AttackStats _primaryAttack;
        protected AttackStats _secondaryAttack;

        /// <summary>
        /// _moveToPositionTarget is the world point to reach. _moveToPositionLast is the position
        /// at the last tick with real progress, and it works with the failsafe timer to detect
        /// being stuck.
        /// </summary>
        protected Vector3 _moveToPositionTarget = Vector3.Zero;
        protected Vector3 _moveToPositionLast = Vector3.Zero;
        protected float _moveToPositionFailsafeTimer = 0f;
        protected GameObject2d _moveToEntity;
        /// <summary>
        /// Whether the walk goes toward the entity; the value is passed to GetWalkAnimName.
        /// OperatorBackstep sets it to false.
        /// </summary>
        protected bool _moveIsForward = true;
        protected bool _moveIsToLeftOfEntity = true;

        /// <summary>
        /// Cooldowns for ChangeGuard, Backstep and Backdash proposals. An operator is proposed only
        /// once its timer is at or below zero.
        /// </summary>
        protected float _changeGuardTimer = 0f;
        protected float _backstepTimer = 0f;
        protected float _backdashCooldownTimer = 0f;

        /// <summary>
        /// Capability flags that subclasses set for walking, carrying a shield, switching guard and
        /// backdashing. _shieldHeight holds the current guard.
        /// </summary>
        protected bool _canWalk = true;
        protected bool _hasShield;
        protected ShieldHeight _shieldHeight = ShieldHeight.None;
        protected bool _canChangeGuard = true;
        protected bool _canBackdash;

        /// <summary>
        /// _isHurt is true from a successful non-lethal Hurt until Tick has run _hurtTimer down to
        /// zero. Most states pause while it is set.
        /// </summary>
        protected bool _isHurt = false;
        protected float _hurtTimer = 0f;
        protected bool _wasHurtWhileStaggered = false;

        /// <summary>
        /// Damage for named attack boxes, such as body contact. Init makes it unblockable.
        /// </summary>
        protected DamageInfoEx _bodyDamageInfo;

        protected CombatSlotType _combatSlot = CombatSlotType.None;

        /// <summary>
        /// Reused from one Think call to the next and created on first use.
        /// </summary>
        protected List<AIOperator> _proposedOperators;
        protected List<Preference> _preferences;
        protected List<Preference> _highestPreferences;

        /// <summary>
        /// Checkpoints that were activated while this enemy was already dead. While the list is not
        /// empty, ResetCheckpoint does not revive the enemy.
        /// </summary>
        protected List<Checkpoint> _checkpointsWhereEnemyDefeated = new List<Checkpoint>();

        /// <summary>
        /// _canThink turns the whole Idle decision loop on or off. _shouldGuardDownAttack is set by
        /// Hurt after a down attack and consumed by React to raise the guard.
        /// </summary>
        protected bool _canThink = true;
        protected bool _shouldGuardDownAttack = false;

        /// <summary>
        /// When _thinkOnlyIfTargetDetected is set, Idle does not Think until DetectTarget has seen
        /// the target once. _isTargetDetected then stays true until Reset.
        /// </summary>
        protected bool _thinkOnlyIfTargetDetected = false;
        protected bool _isTargetDetected = false;

        protected string _spellOnHitPath = "";
        protected Spell _spellOnHit = null;
        /// <summary>
        /// Cleared by the first DropWeapon call, whether or not anything spawned. It also decides
        /// which staggered animation is played.
        /// </summary>
        protected bool _hasWeaponToDrop = true;

        /// <summary>
        /// Multiplies every Tick's deltaTime. Reset sets it from the EnemyTime code key.
        /// </summary>
        protected float _deltaTimeMulti = 1f;

        /// <summary>
        /// Sets default class stats that build properties can later override.
        /// </summary>
        public Enemy()
        {
            BodyDamage = 50;
            BodyDamageType = WeaponType.Impact;
            WeaponDamage = 100;
            WeaponDamageType = WeaponType.Cut;

            DropChance = 0.1f;

            WalkSpeed = 32f;
            WalkAcceleration = 400f;

            FallAcceleration = 1500f;
            FallMaxSpeed = 480f;

            Weakness = WeaponType.None;

            StartActive = false;

            _damageTaker.CanBeInvulnerable = false;
        }

        /// <summary>
        /// Called when play returns to a checkpoint. A pooled enemy is unspawned instead of reset.
        /// A placed enemy is reset only when no recorded checkpoint lists it as defeated, so an
        /// enemy that was dead when such a checkpoint was activated stays dead.
        /// </summary>
        public virtual void ResetCheckpoint()
        {
            if (PoolObject)
            {
                Unspawn();
                return;
            }
            // only reset the enemy if 
            // it has never been defeated
            if (_checkpointsWhereEnemyDefeated.Count == 0)
            {
                Reset();
            }
        }

        /// <summary>
        /// Records the checkpoint only if the enemy is dead or dying when the checkpoint activates.
        /// The Contains test keeps each checkpoint listed once.
        /// </summary>
        public virtual void ActivatedCheckpoint(Checkpoint checkpoint)
        {
            if (IsDead || IsInStateDyingOrDead)
            {
                if (!_checkpointsWhereEnemyDefeated.Contains(checkpoint))
                {
                    _checkpointsWhereEnemyDefeated.Add(checkpoint);
                }
            }
        }

        /// <summary>
        /// Once the last recorded checkpoint is removed, the next ResetCheckpoint revives the
        /// enemy.
        /// </summary>
        public virtual void DeactivatedCheckpoint(Checkpoint checkpoint)
        {
            _checkpointsWhereEnemyDefeated.Remove(checkpoint);
        }

        /// <summary>
        /// Hurt raises damage of this type by EnemyWeaknessDamageBonus. None turns the bonus off.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("Weakness")]
        public WeaponType Weakness { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("BodyDamage")]
        public int BodyDamage { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("BodyDamageType")]
        public WeaponType BodyDamageType { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("WeaponDamage")]
        public int WeaponDamage { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("WeaponDamageType")]
        public WeaponType WeaponDamageType { get; set; }

        /// <summary>
        /// Probability of a weapon drop on death and, with CanDisarmIfWeak, on parry. For non-boss
        /// enemies the DropRate code key adds its value divided by 100.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("DropChance 0.0 - 1.0")]
        public float DropChance { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("If defined (width > 0 & height > 0), for a player to be detected it's collision rect needs to be intersect this rectangle.")]
        public Rectangle DetectionRect { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("WalkSpeed")]
        public float WalkSpeed { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("WalkAcceleration")]
        public float WalkAcceleration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("FallAcceleration")]
        public float FallAcceleration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("FallMaxSpeed")]
        public float FallMaxSpeed { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("Player target lock - if set to non-zero, enables target-locking mechanic when the player is in close range and not surrounded.")]
        public float PlayerTargetLock { get; set; }

        /// <summary>
        /// Setting a non-empty path loads the spell through the content manager and calls Init on
        /// it at once, during assignment.
        /// </summary>
        [SpellPath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("Spell applied if hits a player.")]
        public string SpellOnHit
        {
            get { return _spellOnHitPath; }
            set
            {
                _spellOnHitPath = value;
                if (!string.IsNullOrEmpty(_spellOnHitPath))
                {
                    _spellOnHit = ContextManager.Singleton.LoadContent<Spell>(_spellOnHitPath);
                    _spellOnHit.Init();
                }
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class")]
        [Description("")]
        public StaggerStyle ParryStaggerStyle { get; set; }

        public virtual Vector3 PickupSpawnOffset { get { return PICKUP_SPAWN_OFFSET; } }

        /// <summary>
        /// Spawns a default death effect.
        /// If a non-default effect is required, set this to false and instead'
        /// spawn an effect during the StateDying. For example, spawning the
        /// DeathFXPosition anchor point.
        /// </summary>
        public virtual bool SpawnDefaultVFXOnDeath { get { return true; } }

        /// <summary>
        /// Subclasses which set their _hasShield field to true should also override
        /// CanBeStaggered to true. Most enemies cannot be staggered, however. (That
        /// is, they return false default CanBeStaggered of false).
        /// </summary>
        public virtual bool CanBeStaggered { get { return false; } }

        /// <summary>
        /// Once the enemy reaches the Dead state it stops ticking, so its timers and its state
        /// machine freeze.
        /// </summary>
        public override bool ShouldTick
        {
            get { return base.ShouldTick && !_fsm.IsInState((byte)CharacterStates.Dead); }
        }

        /// <summary>
        /// Sounds triggered by animations play only while the enemy is on screen. Tick copies this
        /// value into the Animator every frame.
        /// </summary>
        protected virtual bool ShouldPlayAnimAudio
        {
            get { return this.IsVisibleOnScreen; }
        }

        /// <summary>
        /// When true, StateDying counts the kill toward the player's DemonsSlayed total.
        /// </summary>
        public virtual bool IsDemon { get { return true; } }

        public virtual bool CanBeAffectedBySpell { get { return true; } }

        /// <summary>
        /// Registers this class's state handlers after the base ones, in the order of the
        /// EnemyStates values 3 to 9.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateMoveToPosition));
            _fsm.AddState(new FSM.State(StateBackstep));
            _fsm.AddState(new FSM.State(StateWaitBeforeAttack));
            _fsm.AddState(new FSM.State(StateAttack));
            _fsm.AddState(new FSM.State(StateChangeGuard));
            _fsm.AddState(new FSM.State(StateStaggered));
            _fsm.AddState(new FSM.State(StateBackdash));
        }

        // Death FX still can be accessed outside of Enemy. This method would be
        // great for UIS or anything else to call via Enemy class which is
        // convenient.
        public static void ReserveDeathFX()
        {
            // Makes pools of 10 for each death effect so that StateDead can spawn them. Init calls
            // this for every enemy.
            GameObjectPoolManager.Singleton.AddPool(ENEMY_DEATH_A_PROJECT_TEMPLATE, 10);
            GameObjectPoolManager.Singleton.AddPool(ENEMY_DEATH_B_PROJECT_TEMPLATE, 10);
            GameObjectPoolManager.Singleton.AddPool(ENEMY_DEATH_C_PROJECT_TEMPLATE, 10);
        }

        // Pulled death selection into one function that returns a path.
        public static string GetRandomDeathFXPath()
        {
            // Shuffle order
            if (_enemyDeathOrder.Count == 0)
            {
                // Works as a shuffle bag shared by all enemies. The bag is refilled with the three
                // paths and shuffled with the default randomizer only when it is empty.
                _enemyDeathOrder.Add(ENEMY_DEATH_A_PROJECT_TEMPLATE);
                _enemyDeathOrder.Add(ENEMY_DEATH_B_PROJECT_TEMPLATE);
                _enemyDeathOrder.Add(ENEMY_DEATH_C_PROJECT_TEMPLATE);

                Helpers.Shuffle(_enemyDeathOrder, ParisMath.DefaultRandomizer);
            }

            // Pull the next path, and pull again if it repeats the previous one
            string p = _enemyDeathOrder.PopBack();
            // A path equal to the previous one is discarded and the method recurses. Each bag
            // holds three different paths, so a repeat can only happen right after a refill, and
            // the next pop then differs. Example: the old bag ends with C and the new shuffle pops
            // C first; C is skipped and A or B is returned.
            if (p == _enemyDeathPrevious)
            {
                return GetRandomDeathFXPath();
            }

            _enemyDeathPrevious = p;
            return p;
        }

        public override void Init()
        {
            base.Init();

            StaggeredAnimation.Source = Animator;
            StaggeredNoWeaponAnimation.Source = Animator;

            // Pools for weapon pickups, the stage-end weapon and the death effects are set up
            // here, before any drop or death can spawn them.
            GameObjectPoolManager.Singleton.AddPool("Objects\\WeaponPickup", 10);
            GameObjectPoolManager.Singleton.AddPool("Weapons\\StageEndWeapon", 1);
            ReserveDeathFX();

            // The weapon damage info is built once here. StateAttack refreshes its Damage before
            // each attack.
            _weaponDamageInfo = new DamageInfoEx(this, WeaponDamage, WeaponDamageType);

            _bodyDamageInfo = new DamageInfoEx(this, BodyDamage, BodyDamageType);
            // The body-contact info uses int.MinValue as its attack ID and cannot be blocked.
            _bodyDamageInfo.AttackID = int.MinValue;
            _bodyDamageInfo.CanBeBlocked = false;
        }

        /// <summary>
        /// Forgets the checkpoint history on unload.
        /// </summary>
        public override void Uninit()
        {
            base.Uninit();
            _checkpointsWhereEnemyDefeated.Clear();
        }

        public override void Reset()
        {
            base.Reset();
            
            // Outside the editor, while the recorder is in any mode other than None, the
            // recorder's seed replaces the random seed, so enemy choices repeat the same way.
            int seed = ParisMath.GetRandomInt();
            if (!ContextManager.Singleton.EditorMode && RecorderManager.Singleton.RecorderMode != RecorderManager.RecorderModeType.None)
            {
                seed = RecorderManager.Singleton.RandomSeed;
            }

            SetNewRandomizersSeed(seed);
            _checkpointsWhereEnemyDefeated.Clear();

            _target = null;

            _previousAttackHeight = ShieldHeight.None;
            _previousAttackHeightRepeats = 0;

            _hasWeaponToDrop = true;

            _isStaggeredUntilAttacked = false;

            _isHurt = false;
            _hurtTimer = 0f;

            _changeGuardTimer = 0f;
            _backstepTimer = 0f;
            _backdashCooldownTimer = 0f;

            _combatSlot = CombatSlotType.None;

            _shouldGuardDownAttack = false;

            _bodyDamageInfo.Reset();

            _isTargetDetected = false;

            _playDeathSound = true;

            // Restores movement to gravity only and sets the collision type and mask. The states
            // later change the horizontal limits.
            if (BodyComponent != null)
            {
                BodyComponent.Displacement.Acceleration = new Vector3(0f, FallAcceleration, 0f);
                BodyComponent.Displacement.MaxSpeed = new Vector3(0f, FallMaxSpeed, 0f);
                BodyComponent.CollisionType = CollisionFlag.CollidesWithPlayer;
                BodyComponent.CollisionMask = CollisionFlag.CollidesWithPlayfield;
            }

            // The SuperEnemy code key shortens every AI delay and sets every chance to 1. These
            // assignments replace the property values themselves.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                AIThinkDelay = new Range(0.01f, 0.01f);
                AIPostMoveWaitDuration = new Range(0.01f, 0.01f);
                AIBackstepDelay = new Range(0f, 0f);
                AIBackdashCooldown = new Range(0f, 0f);

                AIAttackChanceChangeGuard = 1f;
                AIAttackChanceWait = 1f;
                AIReactionChangeGuardChance = 1f;

                _aiStats.FaceTargetDelay = 0f;
                _aiStats.ChangeGuardDelay.Min = 0.01f;
                _aiStats.ChangeGuardDelay.Max = 0.01f;
            }
            float blinkTimer = 0f;
            // The Blink code key provides the blink time through its ref argument.
            if (GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.Blink, ref blinkTimer))
            {
                Animator.BlinkType = AnimatedObject2d.BlinkTypes.Both;
                Animator.BlinkTime = blinkTimer;
            }

            // _deltaTimeMulti is set to 1 before HasKey may overwrite it from the EnemyTime key.
            _deltaTimeMulti = 1f;
            GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.EnemyTime, ref _deltaTimeMulti);

            BehaviorReset();
        }

        /// <summary>
        /// Puts the FSM into Idle outside the editor. ChangeState is used when a state is already
        /// set, and SetState for the very first assignment.
        /// </summary>
        public virtual void BehaviorReset()
        {
            if (!ContextManager.Singleton.EditorMode)
            {
                if (_fsm.HasState)
                {
                    _fsm.ChangeState((byte)CharacterStates.Idle);
                }
                else
                {
                    _fsm.SetState((byte)CharacterStates.Idle);
                }
            }
        }

        public override void Tick(float deltaTime)
        {
            // The scaled time drives the base Tick and every timer below, so the EnemyTime
            // multiplier speeds up or slows down the whole enemy.
            deltaTime *= _deltaTimeMulti;

            // EnemyJumpy code key: whenever gravity is active and the enemy stands on the ground,
            // its vertical speed is set to -250, which launches it upward.
            if (BodyComponent != null && BodyComponent.Displacement.Enabled
                && BodyComponent.Displacement.MaxSpeed.Y > 0f && IsOnGround
                && GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.EnemyJumpy))
            {
                BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithY(-250f);
            }

            Animator.AudioMessageEnabled = ShouldPlayAnimAudio;
            base.Tick(deltaTime);
            // The backdash cooldown runs down in every state, unlike the guard and backstep
            // cooldowns.
            _backdashCooldownTimer -= deltaTime;

            // Hurt recovery: UpdateHit runs while the hurt timer counts down, and StopHurt
            // restores CanDoDamage when the timer reaches zero.
            if (_isHurt)
            {
                UpdateHit(deltaTime);
                _hurtTimer -= deltaTime;
                if (_hurtTimer <= 0.0)
                {
                    StopHurt();
                }
            }
        }

        public override CollisionFlag GetAttackBoxDefaultType()
        {
            return CollisionFlag.GeneralAttack;
        }

        public override CollisionFlag GetVulnerabilityBoxDefaultType()
        {
            return CollisionFlag.CollidesWithPlayer;
        }

        /// <summary>
        /// Adds this enemy's Id hash to the shared seed in long arithmetic, so the sum of two ints
        /// cannot overflow, then hashes the result back to an int. Both randomizers start from that
        /// same derived seed, and a given seed and Id always give the same sequences.
        /// </summary>
        public virtual void SetNewRandomizersSeed(int seed)
        {
            int behaviorSeed = ((long)seed + Id.GetHashCode()).GetHashCode();
            BehaviorRandomizer = new MersenneTwister(behaviorSeed);
            LootRandomizer = new MersenneTwister(behaviorSeed);
        }

        /// <summary>
        /// Besides the base handling, the StartAttack animation message plays AttackSound.
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);
            if (messageName == "StartAttack")
            {
                AudioManager.Singleton.PlaySound(AttackSound);
            }
        }

        /// <summary>
        /// A High shield also blocks down attacks, in addition to whatever the base class treats as
        /// a special block.
        /// </summary>
        protected override bool ProcessSpecialBlock(DamageInfoEx damageInfoEx)
        {
            return
                _hasShield && _shieldHeight == ShieldHeight.High && damageInfoEx.IsDownAttack ||
                base.ProcessSpecialBlock(damageInfoEx);
        }

        public override bool Hurt(DamageInfo damageInfo)
        {
            // All damage scaling below is applied to outgoingDamageInfo. HurtDuration and
            // IsParryFor are still read from the incoming damageInfoEx.
            DamageInfoEx damageInfoEx = damageInfo as DamageInfoEx;
            DamageInfoEx outgoingDamageInfo = new DamageInfoEx(damageInfoEx);

            bool isStaggered = _fsm.IsInState((byte)EnemyStates.Staggered);

            // Stagger bonus: a disarmed enemy takes damage equal to its full HP; otherwise damage
            // grows by EnemyStaggeredDamageBonus. Example: 100 damage with a 0.5 bonus becomes
            // 150.
            if (isStaggered)
            {
                if (_isStaggeredUntilAttacked)
                {
                    // Kill instantly.
                    outgoingDamageInfo.Damage = HP;
                }
                else
                {
                    outgoingDamageInfo.Damage = (int)(outgoingDamageInfo.Damage * (1 + GameSettings.Singleton.EnemyStaggeredDamageBonus));
                }
            }

            // The weakness bonus multiplies the value after the stagger bonus, so the two stack.
            // Each step truncates to int.
            if (Weakness != WeaponType.None && damageInfoEx.DamageType == Weakness)
            {
                outgoingDamageInfo.Damage = (int)(outgoingDamageInfo.Damage * (1 + GameSettings.Singleton.EnemyWeaknessDamageBonus));
            }

            // Bosses other than Horseman take less damage from a player with High spirit burden,
            // but never less than 1. Example: 150 damage with a 0.4 bonus gives 90, while 1 damage
            // gives 0.6, which truncates to 0 and is raised to 1.
            Player owner = outgoingDamageInfo.Owner as Player;
            if (this is IBoss && !(this is Horseman) && owner != null && owner.Inventory != null && owner.Inventory.CurrentSpiritBurdenLevel == SpiritBurdenLevel.High)
            {
                if (outgoingDamageInfo.Damage > 0)
                {
                    outgoingDamageInfo.Damage = global::System.Math.Max((int)(outgoingDamageInfo.Damage * (1.0 - GameSettings.Singleton.SpiritBurdenBossDefenseBonus)), 1);
                }
            }

            bool damageSuccess = base.Hurt(outgoingDamageInfo);

            if (damageSuccess)
            {
                // A lethal hit switches to Dying only when this side has authority over damage.
                if (IsDead && HasAuthorityOnDamage)
                {
                    _fsm.ChangeState((byte)CharacterStates.Dying);
                }
                else
                {
                    _hurtDuration = damageInfoEx.HurtDuration;
                    // A parry aimed at this enemy that OnParried accepts ends here. The hurt flash
                    // and the CanDoDamage lockout are skipped, and StateStaggered applies its own.
                    if (damageInfoEx.IsParryFor == this && OnParried(outgoingDamageInfo))
                    {
                        return damageSuccess;
                    }

                    CanDoDamage = false;
                    _hurtTimer = _hurtDuration;
                    StartHurtPaletteFlash();
                    _isHurt = true;

                    // Remembers the down attack so that React raises the guard to High, which
                    // ProcessSpecialBlock then counts as a block against down attacks.
                    if (outgoingDamageInfo.IsDownAttack && _canThink && _hasShield)
                    {
                        _shouldGuardDownAttack = true;
                    }

                    // Marks a hit taken during stagger, so StateStaggered ends at its first tick
                    // after the hurt wears off.
                    if (isStaggered)
                    {
                        _wasHurtWhileStaggered = true;
                    }
                }
            }

            return damageSuccess;
        }

        protected void StopHurt()
        {
            _isHurt = false;
            CanDoDamage = true;
            StopHit();
        }

        public bool OnParried(DamageInfo attackInfo)
        {
            // Only enemies that can be staggered react to a parry. Returning false lets Hurt carry
            // on with its normal hurt handling.
            if (CanBeStaggered)
            {
                float chanceToDrop = DropChance;
                int customDropRate = 0;
                if (!(this is IBoss) && GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.DropRate, ref customDropRate))
                {
                    chanceToDrop += customDropRate / 100.0f;
                }

                // Reset disarm to false - if we disarm then we might need a unique way of coming out of stun ('Killing')
                _isStaggeredUntilAttacked = false;
                // This roll is always drawn from BehaviorRandomizer, even when the stagger style
                // does not use it, so it advances the AI sequence.
                double parryDropChance = ParisMath.GetRandom(BehaviorRandomizer);

                // Disarm example: with CanDisarmIfWeak, a DropChance of 0.1 and a DropRate key of
                // 20, the chance is 0.3, so a weak enemy is disarmed when the roll is below 0.3.
                // AlwaysDisarm skips both checks.
                if ((ParryStaggerStyle == StaggerStyle.CanDisarmIfWeak && IsWeak() && parryDropChance < chanceToDrop)
                    || ParryStaggerStyle == StaggerStyle.AlwaysDisarm)
                {
                    DropWeapon();
                    _isStaggeredUntilAttacked = true;
                }

                _fsm.ChangeState((byte)EnemyStates.Staggered);
                return true;
            }
            return false;
        }

        protected bool CanDoBehavior()
        {
            return !IsDead && !IsFrozen && !_isHurt;
        }

        protected virtual void OnAttackStart(AttackStats attack)
        {
            // optional
        }

        protected virtual void OnAttackDone()
        {
            // optional
        }

        protected virtual bool DropWeapon()
        {
            bool didDropWeapon = false;
            // A weapon drops at most once per life, because _hasWeaponToDrop is cleared below even
            // when WeaponDrop is empty. Clearing it also switches GetStaggeredAnim to the
            // no-weapon animation.
            if (_hasWeaponToDrop && !WeaponDrop.IsEmpty)
            {
                IBoss boss = this as IBoss;
                // End-of-stage bosses drop the stage-end weapon at their own position instead of a
                // regular pickup.
                if (boss != null && boss.IsEndOfStageBoss)
                {
                    StageEndWeapon weaponPickup = (StageEndWeapon)GameObjectPoolManager.Singleton.SpawnObject("Weapons\\StageEndWeapon", Position, true, true);
                    weaponPickup.Weapon = new Weapon(WeaponDrop.GetWeaponInfo());
                }
                else
                {
                    // The pickup spawns at PickupSpawnOffset, mirrored to the facing side. If that
                    // spot lies inside playfield collision, the pickup is moved onto the enemy
                    // before the drop impulse starts.
                    WeaponPickup weaponPickup = (WeaponPickup)GameObjectPoolManager.Singleton.SpawnObject("Objects\\WeaponPickup", Position + ParisMath.InvertFacing(PickupSpawnOffset, IsFacingRight), true, true);
                    // Much like the paris pickup (key/health), we need to make sure we are not colliding with our parent, and move them if we are.
                    if (weaponPickup.BodyComponent.CheckCollidingWithPlayfield())
                    {
                        weaponPickup.Position = Position;
                    }
                    weaponPickup.StartDropImpulse();
                    weaponPickup.Weapon = new Weapon(WeaponDrop.GetWeaponInfo());
                    weaponPickup.StageClearedOnPickup = false;
                }
                didDropWeapon = true;
            }
            _hasWeaponToDrop = false;
            return didDropWeapon;
        }

        public override void OnMovedOutsideScene()
        {
            // A living enemy that falls below the bottom of the collision layer dies. Larger Y is
            // lower in this playfield.
            float playfieldEndY = Scene2d.Active.Playfield.GOLayer.CollisionLayerBounds.Bottom;
            if (Position.Y > playfieldEndY && !IsDead)
            {
                Die();
            }
        }

        protected void FaceTarget()
        {
            if (_target != null)
            {
                HorizontalFlipped = ParisMath.GetFlipToTarget(Position, _target.Position);
            }
        }

        protected bool IsFacingTarget()
        {
            return _target != null && ParisMath.IsFacingTarget(Position, HorizontalFlipped, _target.Position);
        }

        public virtual bool CanTargetLockPlayer(Player player)
        {
            // Needs a positive PlayerTargetLock, facing the player, and a horizontal gap smaller
            // than that value. It then checks that the two collision boxes overlap vertically,
            // with a 4-unit margin. Example: an enemy box spanning Y 100 to 132 is widened to 96
            // to 136, so a player spanning 140 to 170 is rejected because 136 is below 140.
            if (PlayerTargetLock > 0f
                && player != null
                && IsFacing(player)
                && global::System.Math.Abs(Position.X - player.Position.X) < PlayerTargetLock)
            {
                float playerHeadY = player.Position.Y + player.CollisionBox.Top;
                float playerFeetY = player.Position.Y + player.CollisionBox.Bottom;

                float margin = 4f;
                float enemyHeadY = Position.Y + CollisionBox.Top - margin;

                if ((Position.Y + CollisionBox.Bottom + margin) < playerHeadY || playerFeetY < enemyHeadY)
                {
                    return false;
                }

                return true;
            }
            return false;
        }

        protected void CheckCombatSlots()
        {
            if (_target != null)
            {
                // When both X positions are equal, the enemy takes the Left slot.
                _combatSlot = (Position.X - _target.Position.X) > 0f ? CombatSlotType.Right : CombatSlotType.Left;
            }
        }

        protected virtual ShieldHeight SelectAttackHeight()
        {
            // A Squire target gets Low unless the style is RandomHeight. Otherwise a coin flip
            // picks the height, but once the previous height has been used
            // AttackHeightMaxRandomRepeats times in a row, drawing it again returns the other
            // height. Example: after three High attacks, a High draw yields Low.
            if (_target != null && _target is Squire && _aiStats.SquireTargetAttackStyle != SquireAttackStyle.RandomHeight)
            {
                return ShieldHeight.Low;
            }
            else
            {
                ShieldHeight height = ParisMath.GetRandom(BehaviorRandomizer) < 0.5 ? ShieldHeight.High : ShieldHeight.Low;
                if (_previousAttackHeight != height || _previousAttackHeightRepeats < _aiStats.AttackHeightMaxRandomRepeats)
                {
                    return height;
                }
                else
                {
                    return height == ShieldHeight.High ? ShieldHeight.Low : ShieldHeight.High;
                }
            }
        }

        #region AI Think

        protected void Think()
        {
            // Each Think call rebuilds the candidate list. ProposeOperators also refreshes the
            // attack fields that the scores read.
            _proposedOperators = _proposedOperators ?? new List<AIOperator>();
            _proposedOperators.Clear();
            ProposeOperators();

            if (_proposedOperators.Count > 0)
            {
                _preferences = _preferences ?? new List<Preference>();
                _preferences.Clear();
                // Because the maximum starts at the rejected score, a list in which every
                // candidate is rejected leaves maxScore at -9, and the method returns without
                // changing state.
                int maxScore = PREFERENCE_SCORE_REJECTED;
                foreach (AIOperator op in _proposedOperators)
                {
                    int score = GetPreferenceScore(op);
                    _preferences.Add(new Preference(op, score));
                    maxScore = global::System.Math.Max(maxScore, score);
                }

                if (maxScore <= PREFERENCE_SCORE_REJECTED)
                {
                    return;
                }

                _highestPreferences = _highestPreferences ?? new List<Preference>();
                _highestPreferences.Clear();
                // Top picks may be chosen randomly between each other.
                // The difference from one to the next is negligible, but
                // variety is nice.
                foreach (Preference preference in _preferences)
                {
                    // Weighting: candidates with the top score go into the list three times, and
                    // those one point lower go in once. Example: PrimaryAttack 0, ChangeGuard 1
                    // and MoveToLeftOfTarget -5 give a maximum of 1 and the list ChangeGuard ×3
                    // plus PrimaryAttack ×1; the move is not eligible.
                    if (preference.Score == maxScore)
                    {
                        for (int i = 0; i < 3; ++i)
                        {
                            _highestPreferences.Add(preference);
                        }
                    }
                    else if (preference.Score == maxScore - 1)
                    {
                        _highestPreferences.Add(preference);
                    }
                }

                // A random index into the weighted list picks the operator. Duplicate entries in
                // _proposedOperators add further copies and so more weight.
                int highestPreferencesIndex = ParisMath.GetRandom(BehaviorRandomizer, 0, _highestPreferences.Count - 1);
                AIOperator selectedOperator = _highestPreferences[highestPreferencesIndex].Operator;
                // ChangeGuard and the two move operators pass _primaryAttack along, so the state
                // that follows can attack with it.
                switch (selectedOperator)
                {
                    case AIOperator.PrimaryAttack:
                        OperatorAttack(_primaryAttack);
                        break;
                    case AIOperator.SecondaryAttack:
                        OperatorAttack(_secondaryAttack);
                        break;
                    case AIOperator.ChangeGuard:
                        OperatorChangeGuard(_primaryAttack);
                        break;
                    case AIOperator.MoveToLeftOfTarget:
                        OperatorMoveToLeftOfTarget(_primaryAttack);
                        break;
                    case AIOperator.MoveToRightOfTarget:
                        OperatorMoveToRightOfTarget(_primaryAttack);
                        break;
                    case AIOperator.Backstep:
                        OperatorBackstep();
                        break;
                    case AIOperator.Backdash:
                        OperatorBackdash();
                        break;
                }
            }
        }

        protected virtual AttackStats GetPrimaryAttack(ShieldHeight attackHeight)
        {
            return GetWeaponAttack(attackHeight);
        }

        protected virtual AttackStats GetSecondaryAttack(ShieldHeight attackHeight)
        {
            // Returns a second attack, at the opposite height, only for a Squire target with
            // TryBothHeights. Otherwise it returns null, and ProposeOperators then adds no
            // secondary candidate.
            if (_target != null && _target is Squire
                && _aiStats.SquireTargetAttackStyle == SquireAttackStyle.TryBothHeights)
            {
                if (attackHeight == ShieldHeight.High)
                {
                    return GetWeaponAttack(ShieldHeight.Low);
                }
                else if (attackHeight == ShieldHeight.Low)
                {
                    return GetWeaponAttack(ShieldHeight.High);
                }
            }

            return null;
        }

        #region AI Think Adding Operators

        private void ProposeOperators()
        {
            // The new attacks are stored in the fields only when attacking is possible. Otherwise
            // the move candidates below keep using the previous _primaryAttack.
            ShieldHeight attackHeight = SelectAttackHeight();
            AttackStats primaryAttack = GetPrimaryAttack(attackHeight);
            AttackStats secondaryAttack = GetSecondaryAttack(attackHeight);

            if (_target != null && !_target.IsDead && _canAttack)
            {
                _primaryAttack = primaryAttack;
                _proposedOperators.Add(AIOperator.PrimaryAttack);

                if (secondaryAttack != null)
                {
                    _secondaryAttack = secondaryAttack;
                    _proposedOperators.Add(AIOperator.SecondaryAttack);
                }
            }

            if (_hasShield && _canChangeGuard && _changeGuardTimer <= 0.0)
            {
                _proposedOperators.Add(AIOperator.ChangeGuard);
            }

            if (_canWalk && _target != null)
            {
                // Backstep needs a living target closer than BackstepDistanceRequirement and free
                // space behind. The collision box, shifted BackstepWallCheckDistance away from the
                // facing side, must not hit solid playfield and must start inside the level width,
                // which is the tile count times the tile scale.
                if (_backstepTimer <= 0.0 && _target != null && !_target.IsDead
                    && GetDistanceToTarget() < _aiStats.BackstepDistanceRequirement)
                {
                    Rectangle rectWallCheck = BodyComponent.GetCollisionAtWorldPos().OffsetExt(new Vector2(-_aiStats.BackstepWallCheckDistance, 0f).InvertFacing(IsFacingRight));
                    Vector2 v;
                    if (!Scene2d.Active.CollisionManager.IsRectCollidingWithPlayfield(rectWallCheck, PlayfieldFlag.CollidesWithGroups | PlayfieldFlag.IsSolid, true, true, out v)
                        && rectWallCheck.X >= 0 && rectWallCheck.X < Scene2d.Active.Playfield.CollisionLayer.Width * Scene2d.Active.Playfield.CollisionLayer.TileScale)
                    {
                        _proposedOperators.Add(AIOperator.Backstep);
                    }
                }

                //we don't want the enemy to jump when it's attack height warrants it, so check if this attack is in proper height range before proposing a backdash
                if (_target != null && !_target.IsDead && IsAttackInHeightRange())
                {
                    // This check shifts the collision box BackdashSpaceForwardCheckDistance toward
                    // the facing side. It proposes Backstep when that rectangle does hit solid
                    // playfield and lies inside the level, and a second Backstep entry gives
                    // Backstep extra weight in Think.
                    Rectangle rectSpaceForwardCheck = BodyComponent.GetCollisionAtWorldPos().OffsetExt(new Vector2(_aiStats.BackdashSpaceForwardCheckDistance, 0f).InvertFacing(IsFacingRight));
                    Vector2 v;
                    if (Scene2d.Active.CollisionManager.IsRectCollidingWithPlayfield(rectSpaceForwardCheck, PlayfieldFlag.CollidesWithGroups | PlayfieldFlag.IsSolid, true, true, out v)
                        && rectSpaceForwardCheck.X >= 0 && rectSpaceForwardCheck.X < Scene2d.Active.Playfield.CollisionLayer.Width * Scene2d.Active.Playfield.CollisionLayer.TileScale)
                    {
                        _proposedOperators.Add(AIOperator.Backstep);
                    }
                }

                // The move target is computed here only to test whether the enemy already stands
                // in its slot, and a move is proposed only when it does not. Slot None proposes no
                // move.
                if (_combatSlot == CombatSlotType.Left && _primaryAttack != null)
                {
                    _moveToEntity = _target;
                    _moveIsToLeftOfEntity = true;
                    UpdateMoveToPositionTarget(_primaryAttack);
                    if (!IsMoveToPositionTargetReached())
                    {
                        _proposedOperators.Add(AIOperator.MoveToLeftOfTarget);
                    }
                }
                else if (_combatSlot == CombatSlotType.Right && _primaryAttack != null)
                {
                    _moveToEntity = _target;
                    _moveIsToLeftOfEntity = false;
                    UpdateMoveToPositionTarget(_primaryAttack);
                    if (!IsMoveToPositionTargetReached())
                    {
                        _proposedOperators.Add(AIOperator.MoveToRightOfTarget);
                    }
                }
            }

            // Backdash has its own distance, cooldown and wall check behind the enemy, and it does
            // not depend on _canWalk.
            if (_canBackdash && _target != null && !_target.IsDead
                && GetDistanceToTarget() < _aiStats.BackdashDistanceRequirement && _backdashCooldownTimer <= 0f)
            {
                Rectangle rectWallCheck = BodyComponent.GetCollisionAtWorldPos().OffsetExt(new Vector2(-_aiStats.BackdashWallCheckDistance, 0f).InvertFacing(IsFacingRight));
                Vector2 v;
                if (!Scene2d.Active.CollisionManager.IsRectCollidingWithPlayfield(rectWallCheck, PlayfieldFlag.CollidesWithGroups | PlayfieldFlag.IsSolid, true, true, out v)
                    && rectWallCheck.X >= 0 && rectWallCheck.X < Scene2d.Active.Playfield.CollisionLayer.Width * Scene2d.Active.Playfield.CollisionLayer.TileScale)
                {
                    _proposedOperators.Add(AIOperator.Backdash);
                }
            }
        }

        protected virtual int GetPreferenceScore(AIOperator oper)
        {
            // An attack scores neutral only when its reach touches the target's estimated hurt
            // box. Guard changes, backsteps and backdashes score good. Moves score worst, so with
            // these scores a move wins only when every other candidate is rejected or absent.
            switch (oper)
            {
                case AIOperator.PrimaryAttack:
                    {
                        if (!CanAttackReachTarget(_primaryAttack))
                        {
                            return PREFERENCE_SCORE_REJECTED;
                        }
                        else
                        {
                            return PREFERENCE_SCORE_NEUTRAL;
                        }
                    }
                case AIOperator.SecondaryAttack:
                    {
                        if (!CanAttackReachTarget(_secondaryAttack))
                        {
                            return PREFERENCE_SCORE_REJECTED;
                        }
                        else
                        {
                            return PREFERENCE_SCORE_NEUTRAL;
                        }
                    }
                case AIOperator.MoveToLeftOfTarget:
                    {
                        return PREFERENCE_SCORE_WORST;
                    }
                case AIOperator.MoveToRightOfTarget:
                    {
                        return PREFERENCE_SCORE_WORST;
                    }
                case AIOperator.ChangeGuard:
                    {
                        return PREFERENCE_SCORE_GOOD;
                    }
                case AIOperator.Backstep:
                    {
                        return PREFERENCE_SCORE_GOOD;
                    }
                case AIOperator.Backdash:
                    {
                        return PREFERENCE_SCORE_GOOD;
                    }
                default:
                    {
                        return PREFERENCE_SCORE_NEUTRAL;
                    }
            }
        }

        protected void OperatorAttack(AttackStats attack)
        {
            _selectedAttack = attack;
            _fsm.ChangeState((byte)EnemyStates.Attack);
        }

        protected void OperatorChangeGuard(AttackStats attack)
        {
            _selectedAttack = attack;
            _fsm.ChangeState((byte)EnemyStates.ChangeGuard);
        }

        protected void SetupOperatorMoveTo(AttackStats attack)
        {
            // Reads the target again so that the move follows whichever player GetTarget prefers
            // at this moment.
            _selectedAttack = attack;
            _target = GetTarget();
            _moveToEntity = _target;
        }

        protected void OperatorMoveToLeftOfTarget(AttackStats attack)
        {
            SetupOperatorMoveTo(attack);
            _moveIsToLeftOfEntity = true;
            _fsm.ChangeState((byte)EnemyStates.MoveToPosition);
        }

        protected void OperatorMoveToRightOfTarget(AttackStats attack)
        {
            SetupOperatorMoveTo(attack);
            _moveIsToLeftOfEntity = false;
            _fsm.ChangeState((byte)EnemyStates.MoveToPosition);
        }

        protected void OperatorBackstep()
        {
            _moveIsForward = false;
            _fsm.ChangeState((byte)EnemyStates.Backstep);
        }

        protected void OperatorBackdash()
        {
            _fsm.ChangeState((byte)EnemyStates.Backdash);
        }

        #endregion

        protected bool React()
        {
            // Returns true after switching to ChangeGuard, so the caller skips the rest of its
            // tick. A pending down-attack reaction is consumed even when the guard is already
            // High. Otherwise, when the target has started a melee attack at a height other than
            // the guard, a roll below AIReactionChangeGuardChance changes the guard.
            if (_hasShield && _canChangeGuard)
            {
                if (_shouldGuardDownAttack)
                {
                    _shouldGuardDownAttack = false;
                    if (_shieldHeight != ShieldHeight.High)
                    {
                        _fsm.ChangeState((byte)EnemyStates.ChangeGuard);
                        return true;
                    }
                }

                if (_target != null && _target.HasStartedMeleeAttack && _shieldHeight != _target.MeleeAttackHeight
                    && ParisMath.GetRandom(BehaviorRandomizer) < AIReactionChangeGuardChance)
                {
                    _fsm.ChangeState((byte)EnemyStates.ChangeGuard);
                    return true;
                }
            }
            return false;
        }

        protected AttackStats GetWeaponAttack(ShieldHeight attackHeight)
        {
            // Combines the weapon damage, the height and the animation's attack box reach into a
            // new AttackStats. GetAttackAnim and GetAttackReach are the points subclasses can
            // override.
            string attackAnim = GetAttackAnim(attackHeight);
            AttackStats attack = new AttackStats()
            {
                Damage = WeaponDamage,
                DamageType = WeaponDamageType,
                Height = attackHeight,
                Anim = attackAnim,
                Reach = GetAttackReach(attackAnim)
            };

            return attack;
        }

        protected float GetCombatSlotOffset(AttackStats attack)
        {
            // The distance from the target at which the attack's far edge reaches the far side of
            // the estimated hurt box, minus MoveToPositionDistanceThreshold, clamped to 0 through
            // CombatSlotMaxDistance. Example: a reach with X 10 and width 30 gives 10+30-2+4-3 =
            // 39 against a Squire and 10+30-9+18-3 = 46 against a Paladin.
            Rectangle estimatedVulnerabilityRect = _target is Paladin ?
                ESTIMATED_VULNERABILITY_RECT_PALADIN : ESTIMATED_VULNERABILITY_RECT_SQUIRE;

            return MathHelper.Clamp(
                attack.Reach.X + attack.Reach.Width
                + estimatedVulnerabilityRect.X + estimatedVulnerabilityRect.Width
                - _aiStats.MoveToPositionDistanceThreshold,
                0f,
                _aiStats.CombatSlotMaxDistance);
        }

        protected Player GetTarget()
        {
            // Prefers the first targetable Paladin in the scene and falls back to the first
            // targetable Squire. Returns null when neither can be targeted.
            Paladin paladin = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
            if (paladin != null && paladin.CanBeTargetted)
            {
                return paladin;
            }
            Squire squire = Scene.GetGameObjectsOfType<Squire>().FirstOrDefault();
            if (squire != null && squire.CanBeTargetted)
            {
                return squire;
            }
            return null;
        }

        protected bool CanAttackReachTarget(AttackStats attack)
        {
            // Mirrors the reach for the current facing, moves both rectangles into world space and
            // tests whether they overlap. Returns false when there is no target.
            if (_target != null)
            {
                Rectangle estimatedVulnerabilityRect = _target is Paladin ?
                    ESTIMATED_VULNERABILITY_RECT_PALADIN : ESTIMATED_VULNERABILITY_RECT_SQUIRE;
                estimatedVulnerabilityRect.Location += _target.Position.ToPoint();

                Rectangle attackReach = attack.Reach;
                attackReach = attackReach.Flip(IsFacingRight);
                attackReach.Location += Position.ToPoint();

                return attackReach.Intersects(estimatedVulnerabilityRect);
            }
            return false;
        }

        protected bool IsAttackInHeightRange()
        {
            // Requires _target. A gap of exactly AttackHeightDeltaMin counts as out of range.
            return global::System.Math.Abs(Position.Y - _target.Position.Y) < _aiStats.AttackHeightDeltaMin;
        }

        protected float GetDistanceToTarget()
        {
            // The full three-dimensional distance, not just the horizontal one. Requires _target.
            return Vector3.Distance(Position, _target.Position);
        }

        protected bool IsWeak()
        {
            return HPRatio < GameSettings.Singleton.EnemyWeakHPThreshold;
        }

        #endregion

        public virtual String GetAttackAnim(ShieldHeight attackHeight)
        {
            return "Attack";
        }

        protected virtual Rectangle GetAttackReach(string animName)
        {
            // When the animation is missing, this logs a warning and returns an empty reach
            // instead of throwing.
            int animID;
            if (Animator.TryGetAnimationByName(animName, out animID))
            {
                return Animator.GetAttackBoxReach(animID);
            }
            else
            {
                log.Warn(@"Enemy '{0}' has no animation named '{1}'.", Name, animName);
                return Rectangle.Empty;
            }
        }

        protected void DetectTarget()
        {
            // Requires _target. When DetectionRect is set, the target's collision box must overlap
            // it, offset to the enemy's position, before line of sight is tested. The ray starts
            // the current frame height above the enemy's feet and ends at the center of the
            // target's box. When no solid playfield lies in between, the target counts as
            // detected.
            if (!DetectionRect.IsEmpty)
            {
                Rectangle targetBounds = DetectionRect;
                targetBounds.Offset(Position2D.ToPoint());
                Rectangle targetCollisionRect = _target.BodyComponent.GetCollisionAtWorldPos();
                if (!targetBounds.Intersects(targetCollisionRect))
                {
                    return;
                }
            }

            Vector2 pos;
            RayCastInfo rayCastInfo = new RayCastInfo(Vector2.Zero, Vector2.Zero,
                PlayfieldFlag.CollidesWithGroups | PlayfieldFlag.IsSolid, CollisionFlag.CollidesWithPlayfield);
            rayCastInfo.Start = Position2D - Vector2.UnitY * Animator.GetCurrentFrameRect().Height;
            rayCastInfo.End = _target.BodyComponent.GetCollisionAtWorldPos().Center.ToVector2();
            if (!Scene2d.Active.CollisionManager.RayCast(rayCastInfo, out pos))
            {
                _isTargetDetected = true;
            }
        }

        #region AI MoveToPosition

        protected virtual bool UpdateMoveToPositionTarget(AttackStats attack)
        {
            // Places the target point the combat-slot offset to the left or right of the entity
            // and returns whether reaching it means walking toward the entity. Example: entity at
            // X 100, offset 39, left slot gives a target X of 61. An enemy at 20 walks forward
            // (true), and one at 80 backs away (false).
            bool forward = false;
            if (_moveIsToLeftOfEntity)
            {
                _moveToPositionTarget = _moveToEntity.Position - GetCombatSlotOffset(attack) * Vector3.UnitX;
                forward = Position.X < _moveToPositionTarget.X;
            }
            else
            {
                _moveToPositionTarget = _moveToEntity.Position + GetCombatSlotOffset(attack) * Vector3.UnitX;
                forward = Position.X > _moveToPositionTarget.X;
            }
            return forward;
        }

        protected virtual void ApplyMoveToPositionMovement()
        {
            // Only X is steered. The sign of the remaining distance sets the direction of the max
            // speed, so standing exactly on the target X gives zero. The Y values keep their
            // gravity settings.
            int direction = global::System.Math.Sign(_moveToPositionTarget.X - Position.X);
            BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, BodyComponent.Displacement.Acceleration.Y, 0f);
            BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * direction, BodyComponent.Displacement.MaxSpeed.Y, 0f);
        }

        protected virtual bool IsMoveToPositionTargetReached()
        {
            // Only X counts. With the default threshold of 3, a gap of 2.9 counts as reached.
            return global::System.Math.Abs(_moveToPositionTarget.X - Position.X) < _aiStats.MoveToPositionDistanceThreshold;
        }

        protected MoveToPositionStatus CheckMoveToPositionStatus(float deltaTime)
        {
            // Reaching the target is checked first, so an enemy that stalls in place is not
            // reported stuck. Progress is measured against _moveToPositionLast, which the caller
            // updates only on ContinueMoving. Moving less than 1 unit since then adds to the
            // failsafe timer, which reports Stuck after more than 0.5 seconds.
            if (IsMoveToPositionTargetReached())
            {
                return MoveToPositionStatus.ReachedTargetPosition;
            }

            if ((_moveToPositionLast - Position).LengthSquared() < 1f)
            {
                _moveToPositionFailsafeTimer += deltaTime;
                if (_moveToPositionFailsafeTimer > 0.5f)
                {
                    return MoveToPositionStatus.Stuck;
                }
                else
                {
                    return MoveToPositionStatus.PotentiallyStuck;
                }
            }

            return MoveToPositionStatus.ContinueMoving;
        }
        #endregion

        #region AI States

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    PlayAnimation(GetIdleAnimName());

                    // Keeps only the Y component of the max speed, so any walking stops while the
                    // vertical limit stays.
                    if (BodyComponent != null)
                    {
                        // No fall/gravity
                        BodyComponent.Displacement.MaxSpeed *= Vector3.Up;
                    }

                    // The timers are set only when thinking is enabled. An idle enemy without
                    // _canThink just plays its idle animation.
                    if (_canThink)
                    {
                        _faceTargetTimer = _aiStats.FaceTargetDelay;
                        _thinkTimer = AIThinkDelay.GetRandomFloat(BehaviorRandomizer);
                    }

                    break;

                case StateTick:

                    // While the enemy is hurt, Idle does nothing, so every timer here pauses until
                    // the hurt ends.
                    if (_canThink && !_isHurt)
                    {
                        if (React())
                        {
                            break;
                        }

                        // The target is read again every tick, so an idle enemy can switch
                        // players.
                        _target = GetTarget();

                        _faceTargetTimer -= deltaTime;
                        if (_faceTargetTimer <= 0.0)
                        {
                            // This is faster than the 'HorizontalFlipped' anim msg because we need to check next frame merely to face the target.
                            // Faster results in better picking behavior which relies on the flips.
                            FaceTarget();
                        }

                        CheckCombatSlots();

                        _thinkTimer -= deltaTime;
                        // Think runs only once the timer has expired and a target is present. The
                        // timer is not re-armed afterward, so if Think picks nothing, it runs
                        // again on the next tick.
                        if (_thinkTimer <= 0.0 && _target != null)
                        {
                            // Each failed detection pushes the next attempt 0.5 seconds later,
                            // while a success lets Think run in the same tick.
                            if (_thinkOnlyIfTargetDetected && !_isTargetDetected)
                            {
                                // Give a bit of a delay for detection 
                                // so it feels more natural
                                _thinkTimer += 0.5f;
                                DetectTarget();
                            }

                            if (!_thinkOnlyIfTargetDetected || _isTargetDetected)
                                Think();
                        }
                    }

                    break;
            }
        }

        protected virtual void StateMoveToPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:

                    // The walk direction is fixed when the state starts. If it later needs to
                    // change, the state ends rather than turning the walk around.
                    _moveIsForward = UpdateMoveToPositionTarget(_selectedAttack);
                    _moveToPositionLast = Position;
                    PlayAnimation(GetWalkAnimName(_moveIsForward));
                    ApplyMoveToPositionMovement();
                    _wasStateInterrupted = true;
                    _moveToPositionFailsafeTimer = 0f;

                    // reset take our time updating
                    _localTimer = 0f;
                        
                    break;

                case StateTick:

                    if (_isHurt)
                    {
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                        break;
                    }

                    // Switch to another player target if needed
                    if (_moveToEntity != GetTarget())
                    {
                        // A change of preferred player ends the move and returns to Idle to plan
                        // again. This includes the target becoming untargetable, in which case
                        // GetTarget returns null.
                        _wasStateInterrupted = false;
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                        break;
                    }

                    _localTimer -= deltaTime;
                    // every once in while, check if we need to go the other direction
                    // we don't have to do this every frame, it's unnecessary computation
                    if (_localTimer <= 0f)
                    {
                        _localTimer = _aiStats.MoveToPositionTargetUpdateInterval;

                        // If the entity has moved so that the required direction differs from the
                        // one fixed at start, the state returns to Idle to plan again.
                        bool forward = UpdateMoveToPositionTarget(_selectedAttack);
                        if (forward != _moveIsForward)
                        {
                            _wasStateInterrupted = false;
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                            break;
                        }
                    }

                    if (Animator.CurrentAnimationName != GetWalkAnimName(_moveIsForward))
                    {
                        PlayAnimation(GetWalkAnimName(_moveIsForward));
                    }

                    ApplyMoveToPositionMovement();
                    // Reaching the slot and being stuck both lead to WaitBeforeAttack, so a
                    // blocked enemy can still attack from where it stands. Only real progress
                    // moves the stuck reference forward and resets the failsafe.
                    switch (CheckMoveToPositionStatus(deltaTime))
                    {
                        case MoveToPositionStatus.ReachedTargetPosition:
                        case MoveToPositionStatus.Stuck:
                            _wasStateInterrupted = false;
                            _fsm.ChangeState((byte)EnemyStates.WaitBeforeAttack);
                            break;
                        case MoveToPositionStatus.PotentiallyStuck:
                            break;
                        case MoveToPositionStatus.ContinueMoving:
                            _moveToPositionLast = Position;
                            _moveToPositionFailsafeTimer = 0f;
                            break;
                    }

                    break;

                case StateEnd:

                    // However the move ends, it rolls fresh guard and backstep cooldowns.
                    _changeGuardTimer = _aiStats.ChangeGuardDelay.GetRandomFloat(BehaviorRandomizer);
                    _backstepTimer = AIBackstepDelay.GetRandomFloat(BehaviorRandomizer);

                    break;
            }
        }

        protected virtual void StateBackstep(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:

                    PlayAnimation(GetWalkAnimName(_moveIsForward));
                    // The acceleration is set once here, and each tick sets the direction through
                    // the max speed.
                    BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, BodyComponent.Displacement.Acceleration.Y, 0f);

                    _localTimer = _aiStats.BackstepDuration.GetRandomFloat(BehaviorRandomizer);

                    break;

                case StateTick:

                    if (_isHurt)
                    {
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                        break;
                    }

                    // Walks away from the target: a Right slot means the enemy is on the target's
                    // right, so it walks toward +X, while Left or None walks toward -X.
                    float direction = _combatSlot == CombatSlotType.Right ? 1f : -1f;
                    BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * direction, BodyComponent.Displacement.MaxSpeed.Y, 0f);

                    if (Animator.CurrentAnimationName != GetWalkAnimName(_moveIsForward))
                    {
                        PlayAnimation(GetWalkAnimName(_moveIsForward));
                    }

                    _localTimer -= deltaTime;
                    if (_localTimer <= 0f)
                    {
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                        break;
                    }

                    break;

                case StateEnd:

                    // Starts the cooldown before the next backstep can be proposed.
                    _backstepTimer = AIBackstepDelay.GetRandomFloat(BehaviorRandomizer);

                    break;
            }
        }

        protected virtual void StateWaitBeforeAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                // Stops horizontal movement and idles for a random AIPostMoveWaitDuration.
                case StateStart:

                    // No fall/gravity
                    BodyComponent.Displacement.MaxSpeed *= Vector3.Up;

                    PlayAnimation(GetIdleAnimName());

                    // Wait a short moment before attacking
                    _localTimer = AIPostMoveWaitDuration.GetRandomFloat(BehaviorRandomizer);
                    _wasStateInterrupted = true;

                    break;

                case StateTick:

                    // Being hurt pauses this state without leaving it, and it also pauses the
                    // cooldowns below.
                    if (_isHurt)
                    {
                        break;
                    }

                    if (_canThink && React())
                    {
                        break;
                    }

                    // The guard and backstep cooldowns count down only here and in StateAttack.
                    _changeGuardTimer -= deltaTime;
                    _backstepTimer -= deltaTime;

                    _localTimer -= deltaTime;
                    if (_localTimer <= 0f)
                    {
                        _wasStateInterrupted = false;

                        // Attacks with the _selectedAttack carried over from the move operator.
                        // Unlike StateChangeGuard, this checks only the vertical gap, not reach.
                        if (ParisMath.GetRandom(BehaviorRandomizer) < AIAttackChanceWait
                            && _target != null && !_target.IsDead && IsAttackInHeightRange())
                        {
                            _fsm.ChangeState((byte)EnemyStates.Attack);
                        }
                        else
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                    }

                    break;

                case StateEnd:

                    break;
            }
        }

        protected virtual void StateChangeGuard(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:

                    // No fall/gravity
                    BodyComponent.Displacement.MaxSpeed *= Vector3.Up;

                    // A short fixed delay before the guard change completes.
                    _localTimer = 0.05f;
                    _wasStateInterrupted = true;
                    break;

                case StateTick:

                    if (_isHurt)
                    {
                        break;
                    }

                    _localTimer -= deltaTime;
                    if (_localTimer <= 0.0)
                    {
                        _wasStateInterrupted = false;

                        // enemy &= player
                        // low 		low
                        // low 		high
                        // high 	low
                        // high		high

                        // When an enemy switches from low to high, the player
                        // cannot defend that attack IF the attack is low

                        double chance = ParisMath.GetRandom(BehaviorRandomizer);
                        // A follow-up attack needs a selected attack, a successful
                        // AIAttackChanceChangeGuard roll, a living target, and reach.
                        if (_selectedAttack != null && chance < AIAttackChanceChangeGuard
                            && _target != null && !_target.IsDead && CanAttackReachTarget(_selectedAttack))
                        {
                            _fsm.ChangeState((byte)EnemyStates.Attack);
                        }
                        else
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                    }

                    break;

                case StateEnd:

                    // The guard flips only when the state ends through its own timer, because that
                    // path clears _wasStateInterrupted. Leaving early, for example into Staggered
                    // through OnParried, keeps the old guard and the old cooldown.
                    if (!_wasStateInterrupted)
                    {
                        //toggle the _shieldHeight variable if it is not interupted before StateEnd
                        if (_shieldHeight == ShieldHeight.Low)
                        {
                            _shieldHeight = ShieldHeight.High;
                        }
                        else
                        {
                            _shieldHeight = ShieldHeight.Low;
                        }
                        _changeGuardTimer = _aiStats.ChangeGuardDelay.GetRandomFloat(BehaviorRandomizer);
                    }
                    break;
            }
        }

        protected virtual void StateAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    // Clears the mirrored pushback, stops horizontal motion and plays the attack.
                    // The state lasts exactly as long as the attack animation.
                    _pushback.ResetMirroredPushback();
                    // No fall/gravity
                    BodyComponent.Displacement.MaxSpeed *= Vector3.Up;

                    PlayAnimation(_selectedAttack.Anim);

                    OnAttackStart(_selectedAttack);

                    _localTimer = Animator.GetAnimationDuration(Animator.CurrentAnimationID);

                    // Updates the weapon damage info with the current WeaponDamage and refreshes
                    // the attack before the swing.
                    _weaponDamageInfo.Damage = WeaponDamage;
                    _weaponDamageInfo.RefreshAttack(false);

                    break;

                case StateTick:

                    // While the enemy is hurt, the attack timer and the cooldowns pause.
                    if (_isHurt)
                    {
                        break;
                    }

                    _changeGuardTimer -= deltaTime;
                    _backstepTimer -= deltaTime;

                    _localTimer -= deltaTime;
                    if (_localTimer <= 0f)
                    {
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                    }

                    break;

                case StateEnd:

                    // Tracks repeats for SelectAttackHeight: a new height restarts the count at 1,
                    // and the same height adds one. This also runs when the state is left early.
                    // Example: High, High, Low leaves Low with a count of 1.
                    if (_selectedAttack != null && _selectedAttack.Height != ShieldHeight.None)
                    {
                        if (_previousAttackHeight != _selectedAttack.Height)
                        {
                            _previousAttackHeight = _selectedAttack.Height;
                            _previousAttackHeightRepeats = 1;
                        }
                        else
                        {
                            ++_previousAttackHeightRepeats;
                        }
                    }

                    OnAttackDone();

                    break;
            }
        }

        protected virtual void StateStaggered(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    _shouldGuardDownAttack = false;
                    // No fall/gravity
                    BodyComponent.Displacement.MaxSpeed *= Vector3.Up;

                    CanDoDamage = false;

                    // A disarmed enemy waits StaggeredUntilAttackedTimeLimit. Otherwise the
                    // stagger lasts the parrying hit's hurt duration, which Hurt set before
                    // calling OnParried, plus EnemyStaggeredAddDuration.
                    if (_isStaggeredUntilAttacked)
                    {
                        _localTimer = GameSettings.Singleton.StaggeredUntilAttackedTimeLimit;
                    }
                    else
                    {
                        _localTimer = _hurtDuration + GameSettings.Singleton.EnemyStaggeredAddDuration;
                    }

                    StartHurtPaletteFlash();

                    // If the chosen animation is empty, the weapon is treated as gone and the
                    // no-weapon animation is tried. If both are empty, the animation does not
                    // change.
                    AnimationID staggeredAnim = GetStaggeredAnim();
                    if (staggeredAnim.IsEmpty)
                    {
                        _hasWeaponToDrop = false;
                        staggeredAnim = GetStaggeredAnim();
                    }

                    if (!staggeredAnim.IsEmpty)
                    {
                        PlayAnimation(staggeredAnim.ID);
                    }

                    _wasHurtWhileStaggered = false;
                    break;

                case StateTick:

                    if (_isHurt)
                    {
                        break;
                    }

                    // A hit during stagger sets the timer to zero, so the state ends at the first
                    // tick after the hurt wears off. Otherwise the timer and UpdateHit advance.
                    if (_wasHurtWhileStaggered)
                    {
                        _localTimer = 0f;
                    }
                    else
                    {
                        _localTimer -= deltaTime;
                        UpdateHit(deltaTime, true);
                    }

                    if (_localTimer <= 0f)
                    {
                        StopHit();
                        // A disarmed enemy that was not attacked in time dies through Kill; any
                        // other enemy returns to Idle.
                        if (_isStaggeredUntilAttacked)
                        {
                            Kill();
                        } 
                        else
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                    }

                    break;

                case StateEnd:

                    CanDoDamage = true;
                    StopHit();
                    break;
            }
        }

        protected virtual void StateBackdash(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:

                    // The impulse is mirrored so that the enemy leaps backward and upward, and the
                    // horizontal max speed is then zeroed.
                    BodyComponent.Displacement.Speed = _aiStats.BackdashImpulse.InvertFacing(!IsFacingRight);
                    BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, BodyComponent.Displacement.Acceleration.Y, 0f);

                    // No fall/gravity
                    BodyComponent.Displacement.MaxSpeed *= Vector3.Up;

                    _localTimer = _aiStats.BackdashActiveDurationMin;

                    PlayAnimation(GetBackdashAnimName());

                    break;

                case StateTick:

                    _localTimer -= deltaTime;
                    // The dash ends only after the minimum duration and a landing on the Y axis;
                    // it has no upper time limit.
                    if (_localTimer <= 0 && BodyComponent.HasCollidedWithPlayfieldOnY)
                    {
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                    }

                    break;

                case StateEnd:

                    _backdashCooldownTimer = AIBackdashCooldown.GetRandomFloat(BehaviorRandomizer);

                    break;
            }
        }

        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            if (stateStep == StateStart)
            {
                // The loot roll uses LootRandomizer. When DropWeapon spawns something and
                // DeathAndDropSound is set, that sound replaces the normal death sound.
                float chanceToDrop = DropChance;
                int customDropRate = 0;
                if (!(this is IBoss) && GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.DropRate, ref customDropRate))
                {
                    chanceToDrop += customDropRate / 100.0f;
                }

                if (ParisMath.GetRandom(LootRandomizer) < chanceToDrop)
                {
                    if (DropWeapon() && !DeathAndDropSound.IsEmpty)
                    {
                        _playDeathSound = false;
                        AudioManager.Singleton.PlaySound(DeathAndDropSound);
                    }
                }

                // Demon kills are counted on the scene player's save only when the recorder has no
                // authority. Reaching the DemonSlayer requirement also requests a save.
                if (!RecorderManager.Singleton.HasAuthority && IsDemon)
                {
                    Player p = Player.GetScenePlayer();
                    if (p != null && p.CurrentSave != null)
                    {
                        p.CurrentSave.DemonsSlayed++;
                        if (AchievementData.UnlockOnRequirement(AchievementID.DemonSlayer, p.CurrentSave.DemonsSlayed))
                        {
                            p.CurrentSave.RequestSave = true;
                        }
                    }
                }
            }

            // The base dying logic runs after the loot roll and before this class's own start
            // steps below.
            base.StateDying(stateStep, deltaTime);
            switch (stateStep)
            {
                case StateStart:

                    StopHurt();
                    Die();
                    BodyComponent.Displacement.ResetSpeed();
                    // Because some bosses rely on international recolor, we can't just stop anim
                    if (Animator.HasAnimationByName(GetDeathAnimName()))
                    {
                        PlayAnimation(GetDeathAnimName());
                    }
                    else
                    {
                        // Without a death animation, the current frame is frozen.
                        Animator.PlaySpeed = 0f;
                    }

                    break;

                case StateTick:

                    // Dying lasts a single tick before Dead.
                    _fsm.ChangeState((byte)CharacterStates.Dead);
                    break;

                case StateEnd:

                    StopHit();
                    break;
            }
        }

        protected override void StateDead(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDead(stateStep, deltaTime);
            switch (stateStep)
            {
                case StateStart:

                    // The effect spawns at the DeathFXPosition anchor, or else half the frame
                    // height above the feet. Each effect path alternates its own flip flag, so
                    // repeats of the same effect are mirrored.
                    if (SpawnDefaultVFXOnDeath)
                    {
                        Vector2 spawnPos = default(Vector2);
                        if (!Animator.TryGetAnchorPointByName("DeathFXPosition", ref spawnPos))
                        {
                            spawnPos = Position2D + new Vector2(0, -Animator.GetCurrentFrameRect().Height / 2);
                        }

                        string deathPath = GetRandomDeathFXPath();
                        GameObject2d temp = GameObjectPoolManager.Singleton.SpawnObject(deathPath, spawnPos.ToVector3(), true, true);
                        switch (deathPath)
                        {
                            case ENEMY_DEATH_A_PROJECT_TEMPLATE:
                                temp.HorizontalFlipped = _enemyDeathAFlip;
                                _enemyDeathAFlip = !_enemyDeathAFlip;
                                break;
                            case ENEMY_DEATH_B_PROJECT_TEMPLATE:
                                temp.HorizontalFlipped = _enemyDeathBFlip;
                                _enemyDeathBFlip = !_enemyDeathBFlip;
                                break;
                            case ENEMY_DEATH_C_PROJECT_TEMPLATE:
                                temp.HorizontalFlipped = _enemyDeathCFlip;
                                _enemyDeathCFlip = !_enemyDeathCFlip;
                                break;
                        }
                    }

                    // Deactivating here, together with ShouldTick being false in Dead, stops all
                    // further updates.
                    Active = false;
                    break;
            }
        }

        #endregion


        #region public utility

        public virtual string GetIdleAnimName()
        {
            // Shield users show their current guard height while idle.
            if (_hasShield && _canChangeGuard)
            {
                return _shieldHeight == ShieldHeight.Low ? "Idleblocklow" : "Idleblockhigh";
            }

            return "Idle";
        }

        public virtual string GetWalkAnimName(bool isForward = true)
        {
            return "Walk";
        }

        public virtual AnimationID GetStaggeredAnim()
        {
            if (!_hasWeaponToDrop)
            {
                return StaggeredNoWeaponAnimation;
            }
            else
            {
                return StaggeredAnimation;
            }
        }

        public virtual string GetBackdashAnimName()
        {
            return "Backdash";
        }

        public virtual string GetDeathAnimName()
        {
            return "Death";
        }

        // Accessed during combat
        public override DamageInfo GetAttackBoxDamageInfo(int index)
        {
            // Returns no damage while damage is locked out by a hit or stagger, or while dying or
            // dead. Unnamed attack boxes use the weapon info, and named ones use the unblockable
            // body info.
            if (!CanDoDamage || IsInStateDyingOrDead || IsDead)
            {
                return null;
            }

            return GetAttackBoxName(index) == "" ? _weaponDamageInfo : _bodyDamageInfo;
        }

        public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
            base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);

            // Applies SpellOnHit only on a clean Hit against a Paladin, and plays SpellHitSound
            // first.
            if (attackResult != null && attackResult.Victim != null
                && _spellOnHit != null
                && attackResult.Result == AttackResult.ResultValue.Hit
                && attackResult.Victim is Paladin)
            {
                AudioManager.Singleton.PlaySound(SpellHitSound, -1);
                _spellOnHit.Apply(attackResult.Victim as Paladin);
            }
        }

        public override void Render()
        {
            base.Render();
        }

        public override void RenderEditor()
        {
            base.RenderEditor();
            // With ShowSpawnedWeapon enabled, prints the drop weapon's name and, 10 units above
            // it, its damage type.
            if ((ContextManager.Singleton.EditorOption & EditorRenderOption.ShowSpawnedWeapon) != 0
                && !WeaponDrop.IsEmpty && WeaponDrop.ID != null)
            {
                WeaponInfo weaponInfo = WeaponDrop.GetWeaponInfo();
                if (weaponInfo != null)
                {
                    Renderer.Singleton.DrawText(
                        Paris.Engine.Graphics.Renderer.FontId.Debug, Position2D,
                        weaponInfo.Name, Color.White, Color.Black);

                    Renderer.Singleton.DrawText(
                        Paris.Engine.Graphics.Renderer.FontId.Debug, Position2D.Dup(y => y - 10f),
                        weaponInfo.DamageType.ToString(), Color.White, Color.Black);
                }
            }

            // A selected enemy outlines DetectionRect in world space.
            if (Selected)
            {
                Rectangle finalRect = DetectionRect;
                finalRect.Offset(Position2D.ToPoint());
                Renderer.Singleton.DrawRectangle(finalRect, Color.Yellow, 0, false);
            }
        }

        public override object GetEditorProperty(string prop)
        {
            // Exposes the drop weapon's damage type to the editor under WeaponType; any other
            // property returns null.
            if (prop == "WeaponType" && !WeaponDrop.IsEmpty && WeaponDrop.ID != null)
            {
                WeaponInfo weaponInfo = WeaponDrop.GetWeaponInfo();
                if (weaponInfo != null)
                {
                    return weaponInfo.DamageType;
                }
            }
            return null;
        }

        #endregion
    }
}
