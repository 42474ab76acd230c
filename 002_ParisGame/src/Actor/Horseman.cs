/*
 * Runs a mounted boss enemy as a finite-state machine built on the boss base class. Reset puts it
 * in WaitForPlayer, or in Idle in the editor. WaitForPlayer reads the first player's spirit burden
 * from the save and starts the intro, and the intro then hands control to Idle (to fight) or to
 * Dying (to leave). On each Idle tick, timers and counters decide between a rear kick, a turn, a
 * walk-in, a back hop, a corner or behind-player hop, a timed wait, a stab, a swing, or a prepared
 * Dash or Throw special; every action state restores shield, pushback and recovery timers on Exit.
 * Guard height is scheduled by PrepareGuard, HandleDownStabReaction and Idle, and ApplyGuard
 * commits it after a short delay. When Ravenous is in the scene this instance skips the fight and
 * only moves between the scripted ending states through the public ending methods.
 */
using Microsoft.Xna.Framework;
using Paris;
using Paris.Combat;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Effects;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor.Pickups;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Effects;
using Paris.Game.Progression;
using Paris.Game.Recorder;
using Paris.System;
using Paris.System.FSM;
using System;
using System.ComponentModel;
using System.Linq;
using Paris.Game.HUD;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Boss that fights behind a shield whose height (Low, Middle or High) changes during the
    /// fight. While attacking, dashing or walking, the shield is dropped and forced to Middle, and
    /// each such state brings the committed guard back through RestoreGuard on Exit.
    /// </summary>
    public class Horseman : EnemyBoss, IBoss
    {
        /// <summary>
        /// Byte IDs for the states added on top of the base character and boss states, passed to
        /// _fsm.ChangeState and IsInState. Their declaration order matches the registration order
        /// in AddStates; keep the two lists aligned when adding a state.
        /// </summary>
        private enum HorsemanStates
        {
            WaitForPlayer = 11,
            Dash, Throw, Swing, RearKick, Stab, Hop, WalkIntoMelee, EndingWait, EndingHopDown, EndingTalk, EndingHopUp,
        }

        /// <summary>
        /// Count doubles as the "no special yet" value of _previousSpecialType.
        /// </summary>
        public enum SpecialTypes
        {
            Dash, Throw,
            Count
        }

        public enum HopTypes
        {
            /// <summary>
            /// Read in StateHop's Exit. Corner hops turn the horseman inward and arm a special,
            /// BehindPlayer turns it toward the target, and the other kinds only land. IntoMelee is
            /// set only by StartHopIntoMelee.
            /// </summary>
            CornerLeft, CornerRight, IntoMelee, BehindPlayer, BackHop,
            Count
        }
        /// <summary>
        /// Rolled in HandleDownStabReaction over the range from Ignore to the entry just before
        /// Count; Count itself only marks that no reaction has happened yet.
        /// </summary>
        private enum DownStabReactions
        {
            Ignore,             // 25%: Does nothing
            CancelAndLiftShield, // 25%: Cancel current behavior and raise shield (to punish spam)
            CancelAndStepBack,   // 25%: Cancel current behavior and step back
            CancelAndJumpToCorner, // 25%: Cancel current behavior and jump to the corner
            Count
        }

        /// <summary>
        /// Count marks that no stab has been done yet, which lets the first stab roll freely
        /// between the two types.
        /// </summary>
        private enum StabTypes
        {
            Down, Mid,
            Count
        }

        private const float INTRO_APPEAR_START_OFFSET = 0f;
        /// <summary>
        /// Seconds the horseman stays hidden after the intro starts before the drop-in tween
        /// begins; tournament mode skips this wait, and EndingHopDown always waits it out.
        /// </summary>
        private const float INTRO_APPEAR_DELAY = (6f);
        private const float INTRO_APPEAR_DURATION = (0.7f);
        /// <summary>
        /// Seconds spent standing after landing before the Anticjoust loops start.
        /// </summary>
        private const float INTRO_IDLE_DURATION = (1.7f);
        /// <summary>
        /// Number of full Anticjoust plays before the intro or EndingHopDown finishes; compared
        /// against an int counter.
        /// </summary>
        private const float INTRO_ANTIC_LOOP_COUNT = (5f);
        /// <summary>
        /// If the target stands closer than this to the edge of the chosen corner, StartHopToCorner
        /// takes the other corner instead.
        /// </summary>
        private const int REQUIRED_PLAYER_DISTANCE_FROM_CORNER = 96;
        /// <summary>
        /// Vertical window for rear kicks, measured as target Y minus horseman Y: the target may be
        /// up to 44 above and less than 8 below. PrepareGuard also uses the lower value to tell
        /// whether an attacker is above the horseman.
        /// </summary>
        private const float BACK_ATTACK_HEIGHT_ABOVE_POSITION = 44f;
        private const float BACK_ATTACK_HEIGHT_BELOW_POSITION = 8f;
        /// <summary>
        /// Minimum horizontal gap before Idle turns to face a target behind it, so a target
        /// standing almost on top of the horseman does not flip it on every cooldown.
        /// </summary>
        private const float TURN_AROUND_DISTANCE_REQUIRED = 16f;
        /// <summary>
        /// Seconds the horseman stays on the ground in Dying before standing up: the longer delay
        /// when the burden is not High, the shorter one after a real defeat.
        /// </summary>
        private const float ESCAPE_BEFRIENDED_DELAY = (1.5f);
        private const float ESCAPE_DEFEATED_DELAY = (0.4f);
        /// <summary>
        /// Escape jump used by Dying and EndingHopUp. Negative Y moves it up toward the off-screen
        /// area where Position.Y &lt; 0: it starts at 100 upward and accelerates at 2000 toward a
        /// cap of 500 upward.
        /// </summary>
        private const float ESCAPE_JUMP_ACCEL = 2000f;
        private const float ESCAPE_JUMP_INIT_SPEED = -100f;
        private const float ESCAPE_JUMP_MAX_SPEED = -500f;
        /// <summary>
        /// Editor categories that group the class-wide tuning and the per-instance tuning.
        /// </summary>
        private const string CATEGORY_BOSS_CLASS = "Boss (Class)";
        private const string CATEGORY_BOSS_INSTANCE = "Boss (Instance)";

        #region Fields

        /// <summary>
        /// Set once the intro starts for a Low or High burden. After that, ResetCheckpoint unspawns
        /// an instance that is not an end-of-stage boss instead of resetting it.
        /// </summary>
        private bool _hasEncountered;
        /// <summary>
        /// Backing value of IsHUDVisible. It is off while hidden or dropping in, and it turns on
        /// when the intro reaches Anticjoust and on every Idle entry.
        /// </summary>
        private bool _showBossHUD;
        /// <summary>
        /// State the intro switches to when it finishes: Dying for a Low burden (leave without
        /// fighting) or Idle for a High burden.
        /// </summary>
        private byte _stateAfterIntro;
        /// <summary>
        /// Counts finished Anticjoust plays in the intro and in EndingHopDown.
        /// </summary>
        private int _introAnticLoopCounter;

        /// <summary>
        /// _specialRepeats counts consecutive uses of _previousSpecialType. _specialMeleeCounter
        /// counts melee attacks since the last special. _specialPrepared is set on landing a corner
        /// hop and makes the next Idle tick start the special. _prioritizeJumpBehind is set by
        /// StartSpecial and cleared after any hop or walk-in; while set, the next cornered check
        /// hops behind the target without rolling.
        /// </summary>
        private int _specialRepeats;
        private int _specialMeleeCounter;
        private bool _specialPrepared;
        private bool _prioritizeJumpBehind;
        private SpecialTypes _previousSpecialType;

        /// <summary>
        /// Both count down in Tick and are only acted on once they reach zero or below.
        /// _turnAroundTimer gates turning toward a target behind. _recoveryTimer gates front moves,
        /// non-immediate rear kicks and the corner hop before a special.
        /// </summary>
        private float _turnAroundTimer;
        private float _recoveryTimer;

        /// <summary>
        /// Idle's wait cycle. _waitActive holds while _waitTimer runs, and _meleeAfterWait decides
        /// at the end whether to attack. _waitAlreadyUsed makes the next choice after a wait go to
        /// a back hop whenever back hops are still allowed. Hops, walk-ins and specials clear all
        /// of these.
        /// </summary>
        private bool _waitAlreadyUsed;
        private bool _waitActive;
        private bool _meleeAfterWait;
        private float _waitTimer;

        /// <summary>
        /// _moveIntoMeleeTimer is the cooldown before another walk-in. _backHopCounter caps back
        /// hops in a row at BackHopMaxRepeats. _defensiveMoveCounter counts moves that do not
        /// attack and forces a melee attack once it reaches DefensiveMoveLimit.
        /// </summary>
        private float _moveIntoMeleeTimer;
        private int _backHopCounter;
        private int _defensiveMoveCounter;

        /// <summary>
        /// Rear kick gating. _rearKickAllowImmediately lets one kick skip the recovery timer after
        /// a melee or special, and _rearKickCounter caps kicks until the horseman turns around or
        /// attacks from the front again.
        /// </summary>
        private bool _rearKickAllowImmediately;
        private int _rearKickCounter;

        /// <summary>
        /// Filled on Dash entry. _dashHitWall switches the dash to its short end phase once it hits
        /// a playfield edge.
        /// </summary>
        private Vector3 _dashStartPosition;
        private Vector3 _moveTargetPosition;
        private int _moveTargetDirection;
        private bool _dashHitWall;

        /// <summary>
        /// Kind of the hop in progress, read when the hop lands.
        /// </summary>
        private HopTypes _hopType;

        /// <summary>
        /// Projectile out during Throw. Its going inactive triggers the catch, and Dying
        /// deactivates it if it is still out.
        /// </summary>
        private HorsemanProjectile _thrownProjectile;

        /// <summary>
        /// Consecutive same-type stabs and consecutive swings; each stab clears the swing count.
        /// </summary>
        private int _stabRepeats;
        private int _swingRepeats;

        /// <summary>
        /// Time since the last committed guard change, counted up in Tick. ApplyGuard waits until
        /// it reaches ChangeGuardCompletionDelay.
        /// </summary>
        private float _shieldChangeTimer;

        /// <summary>
        /// Start and ending gates. _waitForWendigo holds WaitForPlayer until OnWendigoKilled.
        /// _waitForAvalon makes Dying pass the weapon to the ship by message instead of dropping
        /// it. _waitForRavenous turns this instance into the scripted ending actor.
        /// _manualBossIntroEnd selects NoWarningManualEnd in BossIntroType.
        /// </summary>
        private bool _waitForWendigo;
        private bool _waitForAvalon;
        private bool _manualBossIntroEnd;
        private bool _waitForRavenous;

        /// <summary>
        /// Time left before another down attack can roll a reaction; every down hit that reaches
        /// the roll check pushes it back to DownStabReactionWindow.
        /// </summary>
        private float _downStabReactionTimer;
        /// <summary>
        /// Set once the dying body touches ground. From then on gravity is no longer applied, and
        /// the stand-up and escape sequence runs even after the jump leaves the ground.
        /// </summary>
        private bool _deathLanded;

        /// <summary>
        /// Spline tween shared by the intro drop, the ending drop and every hop; each use is driven
        /// from its own state, so only one runs at a time.
        /// </summary>
        private SplinePositionTween _hopTween = new SplinePositionTween();
        /// <summary>
        /// For stabs and down-stab reactions, Count means "none yet". ShieldHeight.None in
        /// _nextShieldHeight means no guard change is scheduled. _previousShieldHeight is the last
        /// committed guard, which RestoreGuard brings back after attacks force Middle. _burden
        /// stays Count until WaitForPlayer reads it from the save, or until Reset sets High for an
        /// end-of-stage boss.
        /// </summary>
        private StabTypes _previousStabType = StabTypes.Count;
        private ShieldHeight _nextShieldHeight = ShieldHeight.None;
        private SpiritBurdenLevel _burden = SpiritBurdenLevel.Count;
        private ShieldHeight _previousShieldHeight = ShieldHeight.Middle;
        private DownStabReactions _previousDownStabReaction = DownStabReactions.Count;

        #endregion

        #region Properties

        // Props
        public BossIntroTypes BossIntroType
        {
            get
            {
                // Outside tournaments the intro end is manual only while a Wendigo was present at
                // Reset; the intro clears the flag once the horseman stands up.
                if(GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
                    return BossIntroTypes.Warning;    // Otherwise timing issues in tournament speed runs
                else
                    return _manualBossIntroEnd ? BossIntroTypes.NoWarningManualEnd : BossIntroTypes.NoWarning;
            }
        }

        public bool IsHUDVisible
        {
            get { return _showBossHUD; }
        }

        protected override bool ShouldProcessBossIntroEnd
        {
            // True only for a High burden, the case where the intro leads into the fight; the Low
            // path sends BossIntroEnd itself in StateIntro.
            get { return _burden == SpiritBurdenLevel.High; }
        }

        protected override string BossMusic
        {
            get { return "Panzer_Horseman"; }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category("Sounds")]
        [Description("")]
        public SoundID StabSound { get; set; } = new SoundID("FoeMedusaSwordSlash");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category("Sounds")]
        [Description("")]
        public SoundID LandSound { get; set; } = new SoundID("PaladinLand");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category("Sounds")]
        [Description("")]
        public SoundID JumpSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category("Sounds")]
        [Description("")]
        public SoundID ThrowSound { get; set; } = new SoundID("FoeMedusaTornadoAttack");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category("Sounds")]
        [Description("")]
        public SoundID CatchSound { get; set; } = new SoundID("EquipAndSwitchWeapon");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category("Sounds")]
        [Description("")]
        public SoundID DashSound { get; set; } = new SoundID("FoeMedusaDeploySnake");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category("Sounds")]
        [Description("")]
        public SoundID RearKickSound { get; set; } = new SoundID("FoeDeprivedLunge");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category("Sounds")]
        [Description("")]
        public SoundID StandingUpSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category("Sounds")]
        [Description("")]
        public SoundID EndingTalkSound { get; set; } = new SoundID("HorsemanFinalDialogue");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Chance to change guard when waiting for the melee attack.")]
        public float ChangeGuardBeforeMeleeChance { get; set; } = 0.3F; // 30%, 
      
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Chance to change guard in reaction to attacks.")]
        public float ChangeGuardReactionChance { get; set; } = 0.6F; // 60%, 
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Delay before changing guard after reacting.")]
        public float ChangeGuardCompletionDelay { get; set; } =  0.05f;
      
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Desired distance between the horseman and the player when jumping into melee-range")]
        public int MoveIntoMeleeTargetDistance { get; set; } = 56;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Distance threshold required before 'move into melee' is activated.")]
        public int MoveIntoMeleeCheckThreshold { get; set; } = 80;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Cooldown after 'move into melee' is activated before next one.")]
        public float MoveIntoMeleeCooldown { get; set; } = .8f;
   
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Vertical control point offset of a hop into melee, or hop into special.")]
        public float HopIntensity { get; set; } = 650f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Duration of a hop into melee, or hop into special.")]
        public float HopDuration { get; set; } = 1f;
      
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Fixed distance to jump for each back-hop")]
        public float BackHopRange { get; set; } = 48f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Maximum amount of back hops")]
        public int BackHopMaxRepeats { get; set; } = 2;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Vertical control point offset of back-hop.")]
        public float BackHopIntensity { get; set; } = 300f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Duration of a back-hop.")]
        public float BackHopDuration { get; set; } = .6f;
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Recovery time after a hop.")]
        public float HopRecovery { get; set; } = .3f;
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Chance to hop behind the player when the horseman gets cornered")]
        public float HopBehindWhenCorneredChance { get; set; } = .8f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Distance from the player to consider the horseman 'cornered'.")]
        public float HopBehindWhenCorneredRequiredPlayerDistance { get; set; }  = 80f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Desired spacing on the other side of the player.")]
        public float HopBehindWhenCorneredTargetDistance { get; set; } = 100f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Desired distance between the edge of the screen and the horseman when jumping to a corner.")]
        public int JumpToCornerDistanceFromEdge { get; set; } = 64;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Distance from the edge to consider the horseman 'cornered'.")]
        public float CorneredDistanceFromEdge { get; set; } = 72f;
      
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Min Delay for melee actions from the front (stab, swing)")]
        public float WaitDelayMin { get; set; } = .25f;
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Max Delay for melee actions from the front (stab, swing)")]
        public float WaitDelayMax { get; set; } = .6f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Chance of selecting the wait action (which can lead to attacks) vs a small back-hop.")]
        public float WaitVsBackHopChance { get; set; } = .65f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Chance to perform a melee attack after the horseman's wait action.")]
        public float MeleeChanceAfterWaiting { get; set; } = .7f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Recovery for melee actions from the front (stab, swing)")]
        public float MeleeRecovery { get; set; } = .2f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Chance of selecting a stab move instead of a swing.")]
        public float MeleeStabVsSwingChance { get; set; } = .7f;
      
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Limit on number of defensive moves (waiting without attacking, hopping) before melee must happen")]
        public int DefensiveMoveLimit { get; set; } = 2;
    
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Wait before any action after attacking")]
        public float SpecialRecovery { get; set; } = 0.5f;
    
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Number of melee moves to complete before the next special attack can normally be done")]
        public int SpecialMeleeCountRequired { get; set; } = 3;
      
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Max number of times to do the same special.")]
        public int SpecialMaxRepeats { get; set; } = 2;
      
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Max number of times to do the same kind of melee stab.")]
        public int StabSwingMaxRepeats { get; set; } = 2;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Minimum wait before turning around when player is behind.")]
        public float TurnAroundCooldown { get; set; } = 0.3f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Wait before any action after turning")]
        public float TurnAroundRecovery { get; set; } = 0.2f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Max speed of the dash attack")]
        public float DashMaxSpeed { get; set; } = 200f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Acceleration of the dash attack")]
        public float DashAccel { get; set; } = 350f;
      
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Duration to warn the player (with an anticipation animation) before dashing")]
        public float DashWarningDuration { get; set; } = 1f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Duration to dash after hitting the edge")]
        public float DashEndDuration { get; set; } = 0.35f;
      
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Start speed of the thrown projectile")]
        public float ThrowProjectileStartSpeed { get; set; } = 100f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Max speed of the thrown projectile")]
        public float ThrowProjectileMaxSpeed { get; set; } = 200f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Acceleration of the thrown projectile")]
        public float ThrowProjectileAccel { get; set; } = 1500f;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Max number of consecutive rear kicks")]
        public int RearKickLimit { get; set; } = 1;

       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Range for defensive melee actions from the back (rear kick)")]
        public float RearKickReach { get; set; } = 56F;
       
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Wait before any action after doing a back defense")]
        public float RearKickRecovery { get; set; } = 0.3f;
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Minimum wait before turning around after kicking (only applied if regular turn around almost happened).")]
        public float RearKickTurnAroundCooldown { get; set; } = 0.8f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Time window for a down stab reaction to happen.")]
        public float DownStabReactionWindow { get; set; } = 5f;

        // Props
        public LocID BossName { get; } = new LocID("bossHorseman");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Scene)]        // Exposed in Editor
        [Category(CATEGORY_BOSS_CLASS)]
        [Description("Maximum time to walk.")]
        public float WalkMaxDuration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Level)]        // Exposed in Editor
        [Category("Instance")]
        [Description("If this instance is an end-of-stage boss (picking up the weapon it drops will send LevelCompleted)")]
        public bool IsEndOfStageBoss { get; set; }

        /// <summary>
        /// StateDying provides the death feedback itself with a palette flash, death sound and
        /// escape jump.
        /// </summary>
        public override bool SpawnDefaultVFXOnDeath { get => false; }


        public override bool CanBeStaggered { get { return true; } }
        public override bool IsDemon { get { return false; } }


        /// <summary>
        /// The instance waiting for Ravenous's ending commands is never affected by spells.
        /// </summary>
        public override bool CanBeAffectedBySpell { get { return !_waitForRavenous; } }

        /// <summary>
        /// Lets the ending script see when the ending actor is idle between scripted steps.
        /// </summary>
        public bool IsEndingWaiting { get { return _fsm.IsInState((byte)HorsemanStates.EndingWait); } }

        #endregion

        /// <summary>
        /// Starts active, with walk tuning that StateWalkIntoMelee feeds into the body's
        /// displacement.
        /// </summary>
        public Horseman()
        {
            StartActive = true;

            WalkAcceleration = 300.0f;
            WalkSpeed = 90.0f;

            WalkMaxDuration = 3f;
        }

        #region Methods
        /// <summary>
        /// Registers pools before anything spawns: one projectile, and one pickup whose template
        /// depends on the game mode, matching the template DropWeapon spawns in that same mode.
        /// </summary>
        public override void Init()
        {
            _canThink = false;

            base.Init();

            GameObjectPoolManager.Singleton.AddPool(HorsemanProjectile.PROJECT_TEMPLATE, 1);


            if (GameInfo.Singleton.CurrentGameMode == GameMode.Speedrun || GameInfo.Singleton.CurrentGameMode == GameMode.Challenge)
            {
                GameObjectPoolManager.Singleton.AddPool("Objects\\WeaponPickup", 1);
            }
            else
            {
                GameObjectPoolManager.Singleton.AddPool("Objects\\BlacksmithPickup", 1);
            }
        }

        /// <summary>
        /// Registration order here matches the declaration order of HorsemanStates.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateWaitForPlayer));
            _fsm.AddState(new FSM.State(StateDash));
            _fsm.AddState(new FSM.State(StateThrow));
            _fsm.AddState(new FSM.State(StateSwing));
            _fsm.AddState(new FSM.State(StateRearKick));
            _fsm.AddState(new FSM.State(StateStab));
            _fsm.AddState(new FSM.State(StateHop));
            _fsm.AddState(new FSM.State(StateWalkIntoMelee));
            _fsm.AddState(new FSM.State(StateEndingWait));
            _fsm.AddState(new FSM.State(StateEndingHopDown));
            _fsm.AddState(new FSM.State(StateEndingTalk));
            _fsm.AddState(new FSM.State(StateEndingHopUp));
        }

        /// <summary>
        /// Returns every behavior counter, timer and guard value to its start, then sends the
        /// horseman to WaitForPlayer, or to Idle in the editor. Recovery and walk-in timers start
        /// at 0.5 s, so the first Idle ticks of a fight cannot act at once.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            if (BodyComponent != null)
            {
                // WaitForPlayer clears this flag again while the horseman waits off-screen, and
                // the intro's Exit sets it back.
                BodyComponent.CollisionMask = BodyComponent.CollisionMask | CollisionFlag.Playfield;     // Enable collision with playfield edges
            }

            _hasEncountered = false;

            _pushback.CanBePushedBack = true;


            _weaponDamageInfo.CanBeBlocked = true;


            _specialRepeats = 0;
            _specialMeleeCounter = 0;
            _specialPrepared = false;
            _prioritizeJumpBehind = false;
            _previousSpecialType = SpecialTypes.Count;


            _hasShield = true;

            _turnAroundTimer = 0.0F;
            _recoveryTimer = .5F;


            _waitAlreadyUsed = false;
            _waitActive = false;
            _waitTimer = 0;

            _moveIntoMeleeTimer = 0.50F;
            _backHopCounter = 0;
            _defensiveMoveCounter = 0;

            _rearKickAllowImmediately = false;
            _rearKickCounter = 0;

            _thrownProjectile = null;

            _stabRepeats = 0;
            _swingRepeats = 0;
            _previousStabType = StabTypes.Count;

            _nextShieldHeight = ShieldHeight.None;
            _previousShieldHeight = ShieldHeight.Middle;
            _shieldChangeTimer = 0.0F;

            _downStabReactionTimer = 0.0F;
            _previousDownStabReaction = DownStabReactions.Count;

            PlayAnimation(GetIdleAnimName());
            _showBossHUD = false;
            _stateAfterIntro = 0;


            // Count means "not read yet", which lets WaitForPlayer take the burden from the save.
            _burden = SpiritBurdenLevel.Count;
            _waitForWendigo = false;
            _waitForAvalon = false;
            _waitForRavenous = false;

            _manualBossIntroEnd = false;

            if (GameContextManager.Singleton.EditorMode)
            {
                _fsm.SetState((byte)CharacterStates.Idle);
            }
            else
            {
                if (IsEndOfStageBoss)
                {
                    _burden = SpiritBurdenLevel.High;  // End-of-stage bosses don't need to wait for a spawn time, and ignore the player inventory

                    if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
                    {
                        _waitForWendigo = false;
                        _waitForAvalon = false;
                    }
                    else
                    {
                        // The presence of Wendigo and Avalon is checked once here. A Wendigo also
                        // makes the intro end manual through _manualBossIntroEnd.
                        _waitForWendigo = Scene2d.Active.GetGameObjectsOfType<Wendigo>().Any() == true;
                        _waitForAvalon = Scene2d.Active.GetGameObjectsOfType<AvalonShip>().Any() == true;

                        _manualBossIntroEnd = _waitForWendigo;
                    }
                }
                else
                {
                    // A horseman that is not an end-of-stage boss, in a scene that holds Ravenous,
                    // skips the fight and becomes the ending actor.
                    _waitForRavenous = Scene2d.Active.GetGameObjectsOfType<RavenousBoss>().Any() == true;
                }

                _fsm.SetState((byte)HorsemanStates.WaitForPlayer);
            }
        }

        public override void ResetCheckpoint()
        {
            if (IsEndOfStageBoss == false && _hasEncountered == true)   // Once encountered, and not end of stage boss - destroy at checkpoint
            {
                base.CleanupSpawnedAssets(false);
                Unspawn();
            }
            else
            {
                base.ResetCheckpoint();                                 // Otherwise reset normally
            }
        }

        /// <summary>
        /// Rolls Dash or Throw freely until the same special has run SpecialMaxRepeats times in a
        /// row, then excludes it. Example with the default of 2: Dash gives 1, Dash again gives 2,
        /// so the third roll can only give Throw.
        /// </summary>
        private SpecialTypes NextSpecial()
        {
            SpecialTypes special;
            if(_previousSpecialType < 0 || _specialRepeats < SpecialMaxRepeats)
            {
                // Normally select the next random special type
                special = (SpecialTypes)ParisMath.GetRandom(BehaviorRandomizer, (int)SpecialTypes.Dash, (int)SpecialTypes.Throw);
            }
            else
            {
                // Not too many repeat special types in a row
                special = (SpecialTypes)ParisMath.GetRandomExclude(BehaviorRandomizer, (int)SpecialTypes.Dash, (int)SpecialTypes.Throw, (int)_previousSpecialType);
            }

            return special;

        }

        /// <summary>
        /// Clears the defensive, rear-kick and wait bookkeeping, enters Dash or Throw, then updates
        /// the repeat count. The state change needs a target, but the bookkeeping runs either way.
        /// </summary>
        private void StartSpecial()
        {
            SpecialTypes type = NextSpecial();
            if (type == SpecialTypes.Count)
            {
                _specialRepeats = 0;
                _previousSpecialType = SpecialTypes.Count;
                return;
            }

            _backHopCounter = 0;

            _defensiveMoveCounter = 0;

            _rearKickCounter = 0;
            // Allows one rear kick right after the special, even while recovery is still running.
            _rearKickAllowImmediately = true;

            _waitActive = false;
            _waitAlreadyUsed = false;
            _waitTimer = 0;

            // Makes the next cornered check hop behind the target without rolling.
            _prioritizeJumpBehind = true;

            if (_target != null)
            {
                switch (type)
                {
                    case SpecialTypes.Dash:
                        _fsm.ChangeState((byte)HorsemanStates.Dash);
                        break;
                    case SpecialTypes.Throw:
                        _fsm.ChangeState((byte)HorsemanStates.Throw);
                        break;
                }
            }

            // A change of type restarts the streak at 1 and remembers the new type, which
            // NextSpecial reads on the next pick.
            if (type == _previousSpecialType)
                _specialRepeats++;
            else
            {
                _specialRepeats = 1;
                _previousSpecialType = type;
            }
        }

        /// <summary>
        /// Called from the Exit of both special states. It restarts the melee count toward the next
        /// special and makes Idle wait SpecialRecovery before acting, and TurnAroundCooldown before
        /// turning.
        /// </summary>
        private void DoneSpecial()
        {
            _specialMeleeCounter = 0;
            _specialPrepared = false;

            _recoveryTimer = SpecialRecovery;
            _turnAroundTimer = TurnAroundCooldown;
        }

        private void DoneMelee()
        {
            // Sets the wait before Idle's front moves run again; back moves such as turning are
            // not held by it.
            _recoveryTimer = MeleeRecovery;
        }

        private void DoneRearKick()
        {
            _recoveryTimer = RearKickRecovery;
            // Example: with 0.1 s left on the turn cooldown and the default of 0.8, the cooldown
            // becomes 0.8; with 1 s left it stays 1.
            _turnAroundTimer = Math.Max(_turnAroundTimer, RearKickTurnAroundCooldown);
        }

        /// <summary>
        /// Overridden with an empty body, so leaving the scene bounds has no effect on this actor.
        /// </summary>
        public override void OnMovedOutsideScene()
        {
        }

        public void OnWendigoKilled()
        {
            // Lets WaitForPlayer start the intro on its next tick once the burden is known.
            _waitForWendigo = false;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (CanDoBehavior())
            {
                // While CanDoBehavior is false, every timer holds its value.
                _waitTimer -= deltaTime;
                _turnAroundTimer -= deltaTime;
                _recoveryTimer -= deltaTime;
                _moveIntoMeleeTimer -= deltaTime;
                _downStabReactionTimer -= deltaTime;

                // Counts up, unlike the others, because it measures time since the last committed
                // guard change.
                _shieldChangeTimer += deltaTime;
            }

            // Runs every tick regardless of state, so guard changes can be scheduled even
            // mid-action and committed afterward.
            PrepareGuard();
        }

        /// <summary>
        /// Reacts to a target whose melee attack has started while the horseman faces it. It picks
        /// a guard height and schedules it with ChangeGuardReactionChance; ApplyGuard in Idle, or
        /// RestoreGuard after an action, commits it later.
        /// </summary>
        private void PrepareGuard()
        {
            if (_target != null && _target.HasStartedMeleeAttack && IsFacingTarget())
            {
                Rectangle targetRect = _target.BodyComponent.GetCollisionAtWorldPos();
                Rectangle selfRect = BodyComponent.GetCollisionAtWorldPos();

                ShieldHeight desiredGuard = ShieldHeight.Middle;
                // Screen Y grows downward. Example: a target whose collision bottom is at 100,
                // against a horseman center at 120, gives 92 < 120, so the attacker counts as
                // above and High is chosen.
                if (targetRect.Bottom - BACK_ATTACK_HEIGHT_BELOW_POSITION < selfRect.Center.Y)
                {
                    // For back attacks: switch to high guard (if they are obviously above us)
                    desiredGuard = ShieldHeight.High;
                }
                else
                {
                    // For front attacks: switch guard height in anticipation
                    switch (_target.MeleeAttackHeight)
                    {
                        // Low attacks get a low guard and Middle attacks a middle guard; High and
                        // any other height fall through to Middle.
                        case ShieldHeight.Low:
                            desiredGuard = ShieldHeight.Low;
                            break;
                        case ShieldHeight.Middle:
                            desiredGuard = ShieldHeight.Middle;
                            break;
                        default:
                        case ShieldHeight.High:
                            desiredGuard = ShieldHeight.Middle;
                            break;
                    }
                }

                // The check compares against the current guard, not a pending one, so every tick
                // of the same attack can roll and schedule again.
                if (_shieldHeight != desiredGuard && ParisMath.GetRandom(BehaviorRandomizer) < ChangeGuardReactionChance)
                {
                    _nextShieldHeight = desiredGuard; // Change shield height after a delay
                }
            }

        }

        /// <summary>
        /// Called from the Exit of each action state after that state forced Middle. If no change
        /// is scheduled, or the delay since the last commit has not passed, the last committed
        /// guard comes back. Otherwise the scheduled height is committed now. In the first case the
        /// schedule stays in place for Idle's ApplyGuard to commit later.
        /// </summary>
        private void RestoreGuard()
        {
            if (_nextShieldHeight == ShieldHeight.None || _shieldChangeTimer < ChangeGuardCompletionDelay)
            {
                _shieldHeight = _previousShieldHeight;
                ApplyCurrentShieldHeightAnim();
            }
            else
            {
                ApplyGuard(); // Restore scheduled guard
            }
        }

        /// <summary>
        /// Replays the pose for the current _shieldHeight. The flag passed to PlayAnimation depends
        /// on whether one of the three guard poses is already playing.
        /// </summary>
        private void ApplyCurrentShieldHeightAnim()
        {
            if (Animator.CurrentAnimationName == "Shieldlow" || Animator.CurrentAnimationName == "Idle" || Animator.CurrentAnimationName == "Shieldhigh")
                PlayAnimation(GetIdleAnimName(), true);
            else
                PlayAnimation(GetIdleAnimName(), false);
        }

        /// <summary>
        /// Example with the 0.05 s default: a change scheduled 0.02 s after the last commit waits
        /// about 0.03 s more. Once the delay has passed, the schedule and the timer are cleared
        /// even when the height already matches.
        /// </summary>
        private void ApplyGuard()
        {
            if (_nextShieldHeight != ShieldHeight.None && _shieldChangeTimer >= ChangeGuardCompletionDelay)
            {
                if (_shieldHeight != _nextShieldHeight)
                {
                    _previousShieldHeight = _nextShieldHeight;
                    _shieldHeight = _nextShieldHeight;

                    ApplyCurrentShieldHeightAnim();
                }

                _nextShieldHeight = ShieldHeight.None;
                _shieldChangeTimer = 0.0F;
            }
        }

        public override String GetIdleAnimName()
        {
            // Any height other than Low or High maps to the plain Idle pose.
            switch (_shieldHeight)
            {
                case ShieldHeight.Low:
                    return "Shieldlow";
                default:
                case ShieldHeight.Middle:
                    return "Idle";
                case ShieldHeight.High:
                    return "Shieldhigh";
            }
        }

        /// <summary>
        /// Only a hit that succeeded and is flagged as a down attack through the DamageInfoEx
        /// subtype triggers a reaction.
        /// </summary>
        public override bool Hurt(DamageInfo damageInfo)
        {
            bool wasHurt = base.Hurt(damageInfo);
            if (wasHurt)
            {
                DamageInfoEx damageInfoEx = damageInfo as DamageInfoEx;
                if (damageInfoEx != null && damageInfoEx.IsDownAttack)
                {
                    HandleDownStabReaction();
                }
            }
            return wasHurt;
        }

        /// <summary>
        /// In Idle the only effect is scheduling a high guard, and during a hop nothing happens and
        /// the window is left alone. In every other state a reaction is rolled if the window has
        /// expired, and the window restarts on each such hit. Example with the 5 s default: hits at
        /// 0 s and 3 s give one roll, and the next roll needs a hit 5 s or more after the one at 3
        /// s.
        /// </summary>
        private void HandleDownStabReaction()
        {
            // Immediately apply shield high if guarding
            if (_fsm.IsInState((byte)CharacterStates.Idle))
            {
                _nextShieldHeight = ShieldHeight.High;
                return;
            }

            // Don't apply while hopping
            if (_fsm.IsInState((byte)HorsemanStates.Hop))
                return;

            if (_downStabReactionTimer <= 0.0F)
            {
                DownStabReactions reaction = (DownStabReactions)ParisMath.GetRandom(BehaviorRandomizer, (int)DownStabReactions.Ignore, (int)DownStabReactions.Count - 1);
                switch (reaction)
                {
                    case DownStabReactions.CancelAndLiftShield:
                        _nextShieldHeight = ShieldHeight.High;
                        // Leaving the current state runs its Exit, which restores shield and
                        // guard; Idle's ApplyGuard then commits the high guard once the delay
                        // allows.
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                        break;
                    case DownStabReactions.CancelAndStepBack:
                        // Both hop starters switch straight to Hop, cutting short whatever action
                        // was running.
                        StartBackHop();
                        break;
                    case DownStabReactions.CancelAndJumpToCorner:
                        StartHopToCorner();
                        break;
                    default:
                    case DownStabReactions.Ignore:
                        // Do nothing
                        break;
                }
                _previousDownStabReaction = reaction;
            }

            _downStabReactionTimer = DownStabReactionWindow;
        }

        /// <summary>
        /// Animation events time the sounds and the projectile spawn to frames of the Stab, Kick
        /// and Throw animations.
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if (messageName == "Stab")
            {
                AudioManager.Singleton.PlaySound(StabSound);
            }
            else if (messageName == "Kick")
            {
                AudioManager.Singleton.PlaySound(RearKickSound);
            }
            else if (messageName == "ThrowProjectile")
            {
                AudioManager.Singleton.PlaySound(ThrowSound);

                // Spawned from the pool registered in Init at anchor point 0. Start and max speeds
                // are flipped to the facing direction, while the acceleration is passed as +X
                // without flipping.
                _thrownProjectile = (HorsemanProjectile)GameObjectPoolManager.Singleton.SpawnObject(HorsemanProjectile.PROJECT_TEMPLATE, ParisMath.ToVector3(GetAnchorPoint(0)), true, true);
                _thrownProjectile.Throw(ThrowProjectileAccel * Vector3.UnitX,
                                     ParisMath.InvertFacing(Vector3.UnitX * ThrowProjectileStartSpeed, IsFacingRight),
                                     ParisMath.InvertFacing(Vector3.UnitX * ThrowProjectileMaxSpeed, IsFacingRight));
                // The projectile gets this horseman as its return target; StateThrow waits for it
                // to go inactive before playing the catch.
                _thrownProjectile.ReturnTarget = this;
            }
        }

        /// <summary>
        /// Returns true only when a weapon was waiting to drop and clears that flag, so the later
        /// calls from Dying's jump and off-screen paths do nothing.
        /// </summary>
        protected override bool DropWeapon()
        {
            if (_hasWeaponToDrop)
            {
                if (IsEndOfStageBoss)
                    return base.DropWeapon();


                WeaponPickup weaponPickup = null;

                if (GameInfo.Singleton.CurrentGameMode == GameMode.Speedrun || GameInfo.Singleton.CurrentGameMode == GameMode.Challenge)
                {
                    // In speedrun and challenge modes the pickup carries the horseman weapon
                    // configured for the current speedrun stage; other modes spawn the pooled
                    // blacksmith pickup.
                    weaponPickup = (WeaponPickup)GameObjectPoolManager.Singleton.SpawnObject("Objects\\WeaponPickup", Position + ParisMath.InvertFacing(PickupSpawnOffset, IsFacingRight), true, true);
                    weaponPickup.Weapon = new Weapon(GameInfo.Singleton.CurrentSpeedrunStage.SpeedHorsemanDrop.GetWeaponInfo());
                }
                else
                {
                    weaponPickup = (WeaponPickup)GameObjectPoolManager.Singleton.SpawnObject("Objects\\BlacksmithPickup", Position + ParisMath.InvertFacing(PickupSpawnOffset, IsFacingRight), true, true);
                }

                if (weaponPickup != null)
                {
                    weaponPickup.StartDropImpulse();
                }
                _hasWeaponToDrop = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps the burden read from the save to the encounter. Low plays the intro and then leaves
        /// through Dying, Neutral hides the horseman, and High plays the intro and then fights; any
        /// other level leaves it waiting in WaitForPlayer.
        /// </summary>
        private void HandleBurdenStartState()
        {
            switch (_burden)
            {
                case SpiritBurdenLevel.Low:
                    _hasEncountered = true;
                    _stateAfterIntro = (byte)CharacterStates.Dying;
                    _fsm.ChangeState((byte)EnemyBossStates.Intro);
                    break;
                case SpiritBurdenLevel.Neutral:
                    Active = false; // Do not show
                    break;
                case SpiritBurdenLevel.High:
                    _hasEncountered = true;
                    _stateAfterIntro = (byte)CharacterStates.Idle;
                    _fsm.ChangeState((byte)EnemyBossStates.Intro);
                    break;
                default:
                    // No new encounters from this point on
                    break;
            }

        }

        /// <summary>
        /// Shared start of every hop. It cancels any wait, records the hop kind for the landing
        /// logic, starts the spline tween and switches to Hop.
        /// </summary>
        private void StartHop(HopTypes hopType, Vector2 start, Vector2 end, Vector2 control, float duration)
        {
            _waitActive = false;
            _waitAlreadyUsed = false;
            _waitTimer = 0;

            _hopType = hopType;

            _hopTween.Start(start, end, control, duration);

            _fsm.ChangeState((byte)HorsemanStates.Hop);
        }

        /// <summary>
        /// Targets the corner farther from the horseman. isMostlyLeft is true when it is farther
        /// from the left destination than from the right. Example: bounds 0 to 640 give
        /// destinations 64 and 576, and from X 500 the distances are 436 and 76, so it hops left.
        /// If the target stood at X 50, within 96 of the left edge, it would hop right instead.
        /// </summary>
        private void StartHopToCorner()
        {
            Vector2 selfPos = Position2D;

            Rectangle roomBounds = Scene2d.Active.Playfield.CollisionLayer.GetLayerRect();
            int edgeDstLeft = roomBounds.Left + JumpToCornerDistanceFromEdge;
            int edgeDstRight = roomBounds.Right - JumpToCornerDistanceFromEdge;

            bool isMostlyLeft = Math.Abs(selfPos.X - edgeDstLeft) > Math.Abs(selfPos.X - edgeDstRight);

            // If distance to player is less than X, don't jump away from that side (to avoid weirdness, as it looks cheap)
            if (_target != null)
            {
                int edge = isMostlyLeft ? roomBounds.Left : roomBounds.Right;
                if (Math.Abs(edge - _target.Position.X) < REQUIRED_PLAYER_DISTANCE_FROM_CORNER)
                {
                    isMostlyLeft = !isMostlyLeft; // Toggle between left and right
                }
            }

            int desiredEndX = isMostlyLeft ? edgeDstLeft : edgeDstRight;

            StartHop(
                isMostlyLeft ? HopTypes.CornerLeft : HopTypes.CornerRight,
                selfPos,
                new Vector2(desiredEndX, selfPos.Y),
                new Vector2(desiredEndX, selfPos.Y + HopIntensity),
                HopDuration);
        }

        /// <summary>
        /// True once the walk-in cooldown is over and the target is at least
        /// MoveIntoMeleeCheckThreshold away on X.
        /// </summary>
        private bool ShouldMoveIntoMelee()
        {
            return _moveIntoMeleeTimer <= 0.0F
                 && _target != null
                 && Math.Abs(_target.Position.X - Position.X) >= MoveIntoMeleeCheckThreshold;
        }

        /// <summary>
        /// Lands MoveIntoMeleeTargetDistance short of the target on the side the horseman comes
        /// from. Example: with the target at X 300 and the horseman facing right, it aims for X
        /// 244.
        /// </summary>
        private void StartHopIntoMelee()
        {
            if (_target == null)
                return;

            Vector2 selfPos = Position2D;
            Vector2 targetPos = new Vector2(_target.Position.X + (IsFacingRight ? -MoveIntoMeleeTargetDistance : MoveIntoMeleeTargetDistance), selfPos.Y);

            StartHop(
                HopTypes.IntoMelee,
                selfPos,
                targetPos,
                new Vector2(targetPos.X, targetPos.Y + HopIntensity),
                HopDuration);
        }

        /// <summary>
        /// Cancels any wait and starts walking; StateWalkIntoMelee decides when to stop.
        /// </summary>
        private void StartWalkIntoMelee()
        {
            if (_target == null)
                return;

            _waitActive = false;
            _waitAlreadyUsed = false;
            _waitTimer = 0;

            _fsm.ChangeState((byte)HorsemanStates.WalkIntoMelee);
        }

        /// <summary>
        /// Lands on the far side of the target from the horseman. Example: horseman at X 600 and
        /// target at X 520 lands at 420, then Hop's Exit turns it back toward the target.
        /// </summary>
        private void StartHopBehindPlayer()
        {
            if (_target == null)
                return;

            Vector2 selfPos = Position2D;
            Vector2 targetPos = new Vector2(_target.Position.X + (_target.Position.X < Position.X ? -HopBehindWhenCorneredTargetDistance : HopBehindWhenCorneredTargetDistance), selfPos.Y);

            StartHop(
                HopTypes.BehindPlayer,
                selfPos,
                targetPos,
                new Vector2(targetPos.X, targetPos.Y + HopIntensity),
                HopDuration);
        }

        /// <summary>
        /// Checks only the requested sides, each against the playfield collision layer bounds.
        /// Example with the left bound at 0 and a distance of 72: X 50 is near the left edge, X 80
        /// is not.
        /// </summary>
        private static bool IsNearEdge(Vector3 pos, bool checkLeft, bool checkRight, float cornerDistance)
        {
            Rectangle roomBounds = Scene2d.Active.Playfield.CollisionLayer.GetLayerRect();
            return (checkLeft && Math.Abs(pos.X - roomBounds.Left) < cornerDistance) || (checkRight && Math.Abs(pos.X - roomBounds.Right) < cornerDistance);
        }

        /// <summary>
        /// Moves BackHopRange against the facing direction without checking the edge; for example,
        /// facing right at X 300 it lands at 252. Idle skips back hops when cornered, but
        /// HandleDownStabReaction does not check for that.
        /// </summary>
        private void StartBackHop()
        {
            Vector2 selfPos = Position2D;
            Vector2 targetPos = new Vector2(selfPos.X + (IsFacingRight ? -BackHopRange : BackHopRange), selfPos.Y);

            StartHop(
                HopTypes.BackHop,
                selfPos,
                targetPos,
                new Vector2(targetPos.X, targetPos.Y + BackHopIntensity),
                BackHopDuration);
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Does nothing in this class; StateDying and ResetCheckpoint call
        /// base.CleanupSpawnedAssets directly to get the base behavior.
        /// </summary>
        protected override void CleanupSpawnedAssets(bool kill)
        {
            // Do nothing; this enemy does not have spawned assets
        }

        #endregion

        #region Ending methods

        /// <summary>
        /// Commands from the ending script. Each is ignored unless Reset set this instance up as
        /// Ravenous's ending actor.
        /// </summary>
        public void StartEndingHopDown()
        {
            if (_waitForRavenous)
            {
                _fsm.ChangeState((byte)HorsemanStates.EndingHopDown);
            }
        }

        /// <summary>
        /// Stored for the EndgameHorsemanSpeaks message sent when EndingTalk starts.
        /// </summary>
        private float _endingTalkWaitDuration;
        public void StartEndingTalk(float waitDuration)
        {
            if (_waitForRavenous)
            {
                _endingTalkWaitDuration = waitDuration;
                _fsm.ChangeState((byte)HorsemanStates.EndingTalk);
            }
        }

        /// <summary>
        /// Returning to EndingWait runs EndingTalk's Exit, which sends EndgameHorsemanDone.
        /// </summary>
        public void StopEndingTalk()
        {
            if (_waitForRavenous)
            {
                _fsm.ChangeState((byte)HorsemanStates.EndingWait);
            }
        }

        public void StartEndingHopUp()
        {
            if (_waitForRavenous)
            {
                _fsm.ChangeState((byte)HorsemanStates.EndingHopUp);
            }
        }

        #endregion

        #region States

        /// <summary>
        /// Holds the horseman off-screen until its burden and any Wendigo wait allow the encounter,
        /// or until it turns out to be the ending actor.
        /// </summary>
        private void StateWaitForPlayer(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        PlayAnimation(GetIdleAnimName());
                        // Placed at the initial X with zero Y and Z, with displacement and
                        // playfield-edge collision off, so it stays there until the intro tween
                        // moves it; the intro's Exit turns both back on.
                        Position = new Vector3(InitialPosition.X, 0f, 0f);


                        BodyComponent.Displacement.Enabled = false;
                        BodyComponent.CollisionMask = BodyComponent.CollisionMask & ~CollisionFlag.Playfield;     // Disable collision with playfield edges

                    }
                    break;
                case FSM.StateStep.Tick:
                    {

                        // Sync burden
                        PlayerInfo playerInfo = PlayerManager.Singleton.Players.FirstOrDefault();
                        // Read once, from the first player, and only after that save is ready and
                        // in use; end-of-stage bosses already have High and skip this.
                        if (_burden == SpiritBurdenLevel.Count && playerInfo != null && playerInfo.Save.Ready && playerInfo.Save.Used)
                        {
                            PlayerInventory inventory = ((SaveGame)playerInfo.Save).Inventory;
                            _burden = inventory.CurrentSpiritBurdenLevel;
                        }


                        if (_waitForRavenous)
                        {
                            // The ending actor stays hidden and can neither hurt nor be hurt until
                            // StartEndingHopDown shows it again.
                            Animator.Visible = false;
                            CanBeHurt = false;
                            CanDoDamage = false;

                            // Ignore player behaviors, wait for Ravenous's command
                            _fsm.ChangeState((byte)HorsemanStates.EndingWait);
                        }
                        else if (_burden != SpiritBurdenLevel.Count && _waitForWendigo == false)
                        {
                            // Runs only after the burden is known and no Wendigo remains to wait
                            // for.
                            HandleBurdenStartState();
                        }

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs in phases keyed by the current animation: hidden wait, drop-in tween, standing
        /// idle, then Anticjoust loops. Example with defaults outside tournaments: a 6 s wait, a
        /// 0.7 s drop and a 1.7 s stand, then five Anticjoust plays before the next state.
        /// </summary>
        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // Sent on entry so other objects learn that the horseman appears; tournament
                    // runs keep their own music.
                    SendMessageAll(GameMessageType.HorsemanAppear);


                    if (GameInfo.Singleton.CurrentGameMode != GameMode.Tournament)
                        GameInfo.Singleton.PlayMusic("Panzer_Horseman_Intro", false);


                    Animator.CurrentAnimationName = "Jumpdown";

                    // Tween from the current position to the initial position, with the control
                    // point set to the initial position as well.
                    _hopTween.Start(Position2D, ParisMath.ToVector2(InitialPosition), ParisMath.ToVector2(InitialPosition), INTRO_APPEAR_DURATION);

                    _localTimer = 0.0F;
                    _showBossHUD = false;
                    _introAnticLoopCounter = 0;

                    break;
                case FSM.StateStep.Tick:
                    {
                        _localTimer += deltaTime;


                        if (Animator.CurrentAnimationName == "Anticjoust")
                        {
                            if (Animator.Finished)
                            {
                                // Counts only finished plays of Anticjoust.
                                _introAnticLoopCounter++;

                                if (_introAnticLoopCounter >= INTRO_ANTIC_LOOP_COUNT)
                                {
                                    _fsm.ChangeState(_stateAfterIntro);
                                }
                            }
                        }
                        else if (Animator.CurrentAnimationName == "Idle")
                        {
                            if (_localTimer >= INTRO_IDLE_DURATION)
                            {
                                // A Low burden skips the Anticjoust loops: the intro end is
                                // announced here and the horseman goes straight to Dying to leave.
                                if (_stateAfterIntro == (byte)CharacterStates.Dying)
                                {
                                    SendMessageAll(GameMessageType.BossIntroEnd);
                                    _fsm.ChangeState(_stateAfterIntro);
                                }
                                else
                                {
                                    // Clearing the flag turns BossIntroType back to NoWarning once
                                    // the horseman stands up.
                                    _manualBossIntroEnd = false;
                                    AudioManager.Singleton.PlaySound(StandingUpSound);
                                    Animator.CurrentAnimationName = "Anticjoust";
                                    _showBossHUD = true;
                                }
                            }
                        }
                        else if (_localTimer >= INTRO_APPEAR_DELAY || GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)  // Avoid initial speedrun timing issues
                        {
                            // Progress is kept from before the Tick so the landing is detected on
                            // the one tick the tween crosses 1.
                            float progress = _hopTween.Progress;
                            _hopTween.Tick(deltaTime);

                            Position = ParisMath.ToVector3(_hopTween.Position);

                            if (_hopTween.Progress >= 1.0f && progress < 1.0f)
                            {
                                AudioManager.Singleton.PlaySound(LandSound);
                                Animator.CurrentAnimationName = "Idle";
                                _localTimer = 0.0F;
                            }
                        }

                        break;
                    }
                case FSM.StateStep.Exit:
                    {
                        // Restores the physics that WaitForPlayer switched off, whichever state
                        // follows the intro.
                        BodyComponent.Displacement.Enabled = true;
                        BodyComponent.CollisionMask = BodyComponent.CollisionMask | CollisionFlag.Playfield;     // Enable collision with playfield edges

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks one action per tick in a fixed order. A prepared special runs first. Next, once
        /// enough melee attacks have passed, a corner hop prepares the special. Otherwise the
        /// horseman kicks or turns when the target is behind it, and uses front moves (walk-in,
        /// wait, melee, back hop or behind-player hop) when the target is in front and recovery is
        /// over.
        /// </summary>
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _showBossHUD = true;
        
                    PlayAnimation(GetIdleAnimName());

                    ApplyGuard();

                    break;
                case FSM.StateStep.Tick:
                    {
                        // The target is re-read on every tick, so every later check uses the
                        // current one.
                        _target = GetTarget();

                        // Commits any guard change scheduled by PrepareGuard or a down-stab
                        // reaction once its delay has passed.
                        ApplyGuard();

                        if (_target != null)
                        {
                            bool bTargetInfront = IsFacingTarget();
                            Vector3 distFromTarget = _target.Position - Position;

                            // True when the edge behind the horseman is within
                            // CorneredDistanceFromEdge; that is the left edge when facing right
                            // and the right edge when facing left.
                            bool bCorneredToRight = IsNearEdge(Position, IsFacingRight, !IsFacingRight, CorneredDistanceFromEdge);

                            if (_specialPrepared)
                            {
                                // Set up for special already; perform!
                                StartSpecial();
                            }
                            else if (_specialMeleeCounter >= SpecialMeleeCountRequired)
                            {
                                // Set up a special now that we haven't fired in a while
                                if (_recoveryTimer <= 0.0F)
                                {
                                    // Recovery must run out first. The corner hop's landing sets
                                    // _specialPrepared, so the special starts on the next Idle
                                    // tick.
                                    StartHopToCorner();
                                }
                            }
                            else
                            {
                                if (!bTargetInfront) // Back moves
                                {
                                    // Rear kick (if in range)
                                    if ((_rearKickAllowImmediately || _recoveryTimer <= 0.0F) // Switching kicks allowed while in cooldown
                                        && _rearKickCounter < RearKickLimit
                                        && Math.Abs(distFromTarget.X) <= RearKickReach && -BACK_ATTACK_HEIGHT_ABOVE_POSITION < distFromTarget.Y && distFromTarget.Y < BACK_ATTACK_HEIGHT_BELOW_POSITION)
                                    {
                                        // Kicking uses up the free kick and counts toward
                                        // RearKickLimit, so another kick waits for a turn or a
                                        // front attack.
                                        _rearKickAllowImmediately = false;
                                        _rearKickCounter++;

                                        _fsm.ChangeState((byte)HorsemanStates.RearKick);
                                        return;
                                    }

                                    // Turning needs both the cooldown and a horizontal gap of at
                                    // least 16. It resets the rear-kick count and restarts the
                                    // cooldown.
                                    if (_turnAroundTimer <= 0.0F && Math.Abs(distFromTarget.X) >= TURN_AROUND_DISTANCE_REQUIRED)
                                    {
                                        FaceTarget();

                                        _rearKickAllowImmediately = false;
                                        _rearKickCounter = 0;
                                        _turnAroundTimer = TurnAroundCooldown;
                                    }
                                }
                                else if (_recoveryTimer <= 0.0F)    // Front moves
                                {
                                    // A walk-in counts as a defensive move toward
                                    // DefensiveMoveLimit.
                                    if (ShouldMoveIntoMelee())
                                    {
                                        _defensiveMoveCounter++;
                                        StartWalkIntoMelee();
                                        return;
                                    }

                                    // When a wait ends without a melee decision nothing happens
                                    // here; on the next tick _waitActive is false and a new choice
                                    // is made.
                                    if (_waitActive && _waitTimer <= 0.0F)
                                    {
                                        _waitActive = false;
                                        if (_meleeAfterWait)
                                        {
                                            // A front melee clears the defensive counters and
                                            // grants one free rear kick.
                                            _backHopCounter = 0;
                                            _defensiveMoveCounter = 0;

                                            _rearKickCounter = 0;
                                            _rearKickAllowImmediately = true;

                                            _meleeAfterWait = false;
                                            _specialMeleeCounter++;

                                            bool bTargetCornered = IsNearEdge(_target.Position, true, true, CorneredDistanceFromEdge);

                                            // Stab vs Swing testing:
                                            // Stab if random stab
                                            // Stab if test target is cornered
                                            // Stab if swing count is saturated

                                            bool doStab = ParisMath.GetRandom(BehaviorRandomizer) < MeleeStabVsSwingChance || bTargetCornered || _swingRepeats > StabSwingMaxRepeats;

                                            // Example: with _swingRepeats at 3 and the default
                                            // limit of 2, 3 > 2 forces a stab whatever the roll.
                                            _fsm.ChangeState(doStab ? (byte)HorsemanStates.Stab : (byte)HorsemanStates.Swing);
                                        }
                                    }
                                    else if (!_waitActive)
                                    {
                                        // Wait for attack or change guard

                                        double rand = ParisMath.GetRandom(BehaviorRandomizer);
                                        // The roll is drawn before the cornered check. A back hop
                                        // needs hops left and no wall behind, and it wins whenever
                                        // a wait has already been used; otherwise it wins with
                                        // WaitVsBackHopChance.
                                        bool doBackHop = _backHopCounter < BackHopMaxRepeats && !bCorneredToRight && (_waitAlreadyUsed || rand < WaitVsBackHopChance);
                                        // Cornered with the target closer than
                                        // HopBehindWhenCorneredRequiredPlayerDistance: the
                                        // horseman either hops over the target or arms a special.
                                        if (bCorneredToRight && Math.Abs(_target.Position.X - Position.X) < HopBehindWhenCorneredRequiredPlayerDistance)
                                        {
                                            // Cornered to the right, wait for player to approach, jump behind
                                            double rand2 = ParisMath.GetRandom(BehaviorRandomizer);
                                            if (_prioritizeJumpBehind || rand2 < HopBehindWhenCorneredChance)
                                                StartHopBehindPlayer();
                                            else
                                                _specialMeleeCounter = SpecialMeleeCountRequired; // do a special move after this.
                                        }
                                        else if (doBackHop)
                                        {
                                            // The counter limits back hops in a row; the defensive
                                            // counter feeds DefensiveMoveLimit.
                                            _backHopCounter++; // For repeated hops
                                            _defensiveMoveCounter++;
                                            StartBackHop();
                                        }
                                        else
                                        {
                                            // Get ready for melee moves: Optionally change shield height (to a new level, to make mixups possible)
                                            if (ParisMath.GetRandom(BehaviorRandomizer) < ChangeGuardBeforeMeleeChance)
                                            {
                                                // Any of the three heights can be picked, including
                                                // the current one. ApplyGuard commits it only if the
                                                // delay since the last commit has passed; otherwise
                                                // it stays scheduled for a later Idle tick.
                                                switch (ParisMath.GetRandom(BehaviorRandomizer, 0, 2))
                                                {
                                                    case 0: _nextShieldHeight = ShieldHeight.Low; break;
                                                    case 1: _nextShieldHeight = ShieldHeight.Middle; break;
                                                    case 2: _nextShieldHeight = ShieldHeight.High; break;
                                                }
                                                ApplyGuard();
                                            }

                                            // Wait timer before trying to hit
                                            _backHopCounter = 0;

                                            // After a timer, try melee moves
                                            _meleeAfterWait = ((_defensiveMoveCounter >= DefensiveMoveLimit) || (ParisMath.GetRandom(BehaviorRandomizer) < MeleeChanceAfterWaiting));
                                            // Example with the default limit of 2: a wait without
                                            // melee at a defensive count of 1 raises it to 2, so
                                            // the following wait is forced to end in melee.
                                            if (!_meleeAfterWait) 
                                                _defensiveMoveCounter++;
                                            // Wait length rolled between WaitDelayMin and
                                            // WaitDelayMax, 0.25 to 0.6 s by default.
                                            _waitTimer = ParisMath.GetRandom(BehaviorRandomizer, WaitDelayMin, WaitDelayMax);
                                            _waitActive = true;
                                            _waitAlreadyUsed = true;
                                        }
                                    }
                                }
                            }
                        }

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Warns with Anticjoust for DashWarningDuration, charges with Joust until the body hits a
        /// playfield edge on X, then keeps going for DashEndDuration before returning to Idle. The
        /// charge cannot be blocked and the horseman cannot be pushed back during it.
        /// </summary>
        private void StateDash(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _hasShield = false;

                    AudioManager.Singleton.PlaySound(StandingUpSound);
                    PlayAnimation("Anticjoust");

                    _localTimer = 0.0F;
                    _dashHitWall = false;
                    // _dashStartPosition, _moveTargetPosition and _moveTargetDirection are filled
                    // here; this state's Tick does not read them.
                    _dashStartPosition = Position;

                    _weaponDamageInfo.RefreshAttack();
                    _weaponDamageInfo.CanBeBlocked = false;
                    _weaponDamageInfo.AttackID = Int32.MinValue;

                    _pushback.CanPushbackBeMirrored = false;
                    _pushback.CanBePushedBack = false;

                    if (_target != null)
                    {
                        _moveTargetPosition = _target.Position;
                        _moveTargetDirection = Math.Sign(_moveTargetPosition.X - Position.X);
                        if (_moveTargetDirection == 0)
                        {
                            _moveTargetDirection = IsFacingRight ? -1 : 1;
                        }
                    }

                    // The guard drops to Middle for the attack; RestoreGuard on Exit brings back
                    // the committed height.
                    _shieldHeight = ShieldHeight.Middle;

                    break;
                case FSM.StateStep.Tick:
                    {
                        _localTimer += deltaTime;
                        // Phases are checked in reverse order, so once the wall is hit only the
                        // end timer matters.
                        if (_dashHitWall)
                        {
                            if (_localTimer > DashEndDuration)
                                _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                        else if (Animator.CurrentAnimationName == "Joust")
                        {
                            if (BodyComponent.HasCollidedWithPlayfieldOnX)
                            {
                                _dashHitWall = true;
                                _localTimer = 0.0F;
                            }
                        }
                        else if (_localTimer >= DashWarningDuration)
                        {
                            // The speed cap points in the facing direction, while the acceleration
                            // keeps its magnitude.
                            BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(ParisMath.WithX(BodyComponent.Displacement.MaxSpeed, DashMaxSpeed), IsFacingRight);
                            BodyComponent.Displacement.Acceleration = ParisMath.WithX(BodyComponent.Displacement.Acceleration, DashAccel);

                            PlayAnimation("Joust");

                            AudioManager.Singleton.PlaySound(DashSound);
                        }
                        
                        break;
                    }
                // Puts back everything Enter changed, stops the body, and books the special as
                // done before restoring the guard.
                case FSM.StateStep.Exit:
                    {
                        _hasShield = true;

                        _waitTimer = 0.0F;
                        BodyComponent.Displacement.ResetSpeed();

                        _pushback.CanPushbackBeMirrored = true;
                        _pushback.CanBePushedBack = true;

                        _weaponDamageInfo.NullifyAttack();
                        _weaponDamageInfo.CanBeBlocked = true;

                        DoneSpecial();
                        RestoreGuard();

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// The projectile is spawned by the ThrowProjectile animation event, not here. The state
        /// ends once the thrown projectile has gone inactive and the catch has started.
        /// </summary>
        private void StateThrow(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        _hasShield = false;

                        PlayAnimation("Throw");

                        _weaponDamageInfo.RefreshAttack();

                        _thrownProjectile = null;

                        _shieldHeight = ShieldHeight.Middle;

                        break;
                    }
                case FSM.StateStep.Tick:
                    {
                        // The projectile going inactive is the only shown path that starts Catch.
                        if (_thrownProjectile != null && _thrownProjectile.Active == false)
                        {
                            _thrownProjectile = null;

                            AudioManager.Singleton.PlaySound(CatchSound);
                            PlayAnimation("Catch");
                        }

                        if (Animator.CurrentAnimationName == "Catch")
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        break;
                    }
                case FSM.StateStep.Exit:
                    {
                        _hasShield = true;

                        DoneSpecial();
                        RestoreGuard();

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// An unblockable swipe. The swing count added on Exit is cleared by the next stab, and
        /// Idle uses it to force a stab after too many swings.
        /// </summary>
        private void StateSwing(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        _hasShield = false;

                        PlayAnimation("Swipe");

                        _weaponDamageInfo.RefreshAttack();
                        _weaponDamageInfo.CanBeBlocked = false;

                        _shieldHeight = ShieldHeight.Middle;

                        break;
                    }
                case FSM.StateStep.Tick:
                    if (Animator.Finished)
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                    break;
                case FSM.StateStep.Exit:
                    {
                        _swingRepeats++;
                        _hasShield = true;

                        DoneMelee();

                        _weaponDamageInfo.CanBeBlocked = true;

                        RestoreGuard();

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// A kick at a target behind the horseman. Exit sets RearKickRecovery and can lengthen the
        /// turn cooldown through DoneRearKick.
        /// </summary>
        private void StateRearKick(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        _hasShield = false;

                        PlayAnimation("Kick");

                        _weaponDamageInfo.RefreshAttack();

                        _shieldHeight = ShieldHeight.Middle;

                        break;
                    }
                case FSM.StateStep.Tick:
                    if (Animator.Finished)
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                    break;
                case FSM.StateStep.Exit:
                    {
                        _hasShield = true;

                        DoneRearKick();
                        RestoreGuard();

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks Down or Mid, rerolling away from the previous type once its streak reaches
        /// StabSwingMaxRepeats. Example with the default of 2: Down sets the streak to 0, then Down
        /// gives 1 and Down gives 2, so the fourth stab must be Mid.
        /// </summary>
        private void StateStab(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        _hasShield = false;

                        StabTypes next;
                        if (_previousStabType == StabTypes.Count || _stabRepeats < StabSwingMaxRepeats)
                        {
                            next = (StabTypes)ParisMath.GetRandom(BehaviorRandomizer,(int)StabTypes.Down, (int)StabTypes.Mid);
                        }
                        else
                        {
                            // Not too many repeat stab types in a row
                            next = (StabTypes)ParisMath.GetRandomExclude(BehaviorRandomizer,(int)StabTypes.Down, (int)StabTypes.Mid, (int)_previousStabType);
                        }

                        // Any stab breaks a swing streak.
                        _swingRepeats = 0;

                        if (next == _previousStabType)
                            _stabRepeats++;
                        else
                        {
                            _stabRepeats = 0;
                            _previousStabType = next;
                        }

                        switch (next)
                        {
                            case StabTypes.Down:
                                PlayAnimation("Stabdown");
                                break;
                            default:
                            case StabTypes.Mid:
                                PlayAnimation("Stabmid");
                                break;
                        }

                        _weaponDamageInfo.RefreshAttack();

                        _shieldHeight = ShieldHeight.Middle;

                        break;
                    }
                case FSM.StateStep.Tick:
                    if (Animator.Finished)
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                    break;
                case FSM.StateStep.Exit:
                    {
                        _hasShield = true;

                        DoneMelee();
                        RestoreGuard();

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// After death the horseman falls if airborne, waits on the ground, stands up and jumps off
        /// the top of the screen, dropping or handing off its weapon on the way. A Low burden uses
        /// this same path to leave without being fought.
        /// </summary>
        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        base.CleanupSpawnedAssets(true);
                        StopHurt();
                        Die();

                        if (IsOnGround)
                            PlayAnimation("Idle");
                        else
                            PlayAnimation("Jumpdown");

                        _hasShield = false;

                        // Burdens other than High wait the longer delay without a flash or death
                        // sound; a High burden plays the hurt flash and death sound and uses the
                        // shorter delay.
                        if (_burden != SpiritBurdenLevel.High)
                        {
                            _localTimer = ESCAPE_BEFRIENDED_DELAY;
                        }
                        else
                        {
                            _paletteFlashFX.Start(PaletteFlashAnimation.HURT);
                            _localTimer = ESCAPE_DEFEATED_DELAY;

                            PlayDeathSound();
                        }

                        if (_thrownProjectile != null)
                        {
                            _thrownProjectile.Active = false;
                        }

                        AudioManager.Singleton.StopMusic(0.5f);


                        BodyComponent.Displacement.ResetSpeed();

                        _deathLanded = false;

                        // Rewards and the defeat counter apply only to a real death, and are
                        // skipped when the recorder has authority.
                        if (IsDead == true && RecorderManager.Singleton.HasAuthority == false)
                        {
                            CheckEndOfStageBossDeathAchievements();
                            SendMessageAll(GameMessageType.BossDeath);

                            // Update Horseman Defeated Counter
                            Player player = Player.GetScenePlayer();
                            if (player != null && player.CurrentSave != null)
                            {
                                player.CurrentSave.HorsemanDefeated++;

                                // The save is flagged for writing only when the unlock check
                                // returns true.
                                if(AchievementData.UnlockOnRequirement(AchievementID.WorthyOpponent, player.CurrentSave.HorsemanDefeated) == true)
                                    player.CurrentSave.RequestSave = true;
                            }
                        }
                        break;
                    }
                case FSM.StateStep.Tick:
                    {
                        // The falling branch breaks out of the whole Tick, so the off-screen check
                        // cannot run before the body has landed.
                        if (_deathLanded == false && IsOnGround == false)
                        {
                            // Do gravity if mid air
                            BodyComponent.Displacement.Acceleration = FallAcceleration * Vector3.UnitY;
                            BodyComponent.Displacement.MaxSpeed = FallMaxSpeed * Vector3.UnitY;
                            break;
                        }
                        else
                        {
                            _deathLanded = true;

                            // The previous value is kept so the stand-up starts only on the tick
                            // the delay crosses zero.
                            float lastTimer = _localTimer;
                            _localTimer -= deltaTime;

                            if (_localTimer <= 0.0F && lastTimer > 0.0F)
                            {
                                AudioManager.Singleton.PlaySound(StandingUpSound);
                                PlayAnimation("Anticjoust");
                            }


                            if (Animator.Finished && Animator.CurrentAnimationName == "Anticjoust")
                            {
                                PlayAnimation("Jumpantic");

                            }
                            else if (Animator.Finished && Animator.CurrentAnimationName == "Jumpantic")
                            {
                                AudioManager.Singleton.PlaySound(JumpSound);
                                PlayAnimation("Jumpup");

                                BodyComponent.Displacement.Speed = Vector3.UnitY * ESCAPE_JUMP_INIT_SPEED;
                                BodyComponent.Displacement.Acceleration = Vector3.UnitY * ESCAPE_JUMP_ACCEL;
                                BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * ESCAPE_JUMP_MAX_SPEED;
                                // With no collision mask and fall-through on, the jump passes
                                // through the playfield.
                                BodyComponent.CollisionMask = 0;
                                BodyComponent.FallThru = true;

                                // Outside tournaments the weapon leaves at the moment of the jump:
                                // by message to the Avalon ship when one was present at Reset,
                                // otherwise as a normal drop. Tournaments drop it only once the
                                // horseman is off-screen.
                                if (GameInfo.Singleton.CurrentGameMode != GameMode.Tournament)
                                {
                                    if (_waitForAvalon)
                                    {
                                        // Send the information to the Avalon to speedup spawning
                                        SendMessageAll(GameMessageType.AvalonShipEvent,
                                                        new AvalonShipEventMessageInfo(new Weapon(WeaponDrop.GetWeaponInfo())));
                                    }
                                    else
                                    {
                                        // Let the weapon drop in place
                                        DropWeapon();
                                    }
                                }


                            }
                        }

                        // Despawn soon as it exits the screen
                        
                        if (Position.Y < 0.0f && IsVisibleOnScreen == false)
                        {
                            if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
                            {
                                // Avoid triggering Ravenous early, only applies for tournaments

                                DropWeapon();
                                _fsm.ChangeState((byte)CharacterStates.Dead);
                            }
                            else if (_burden == SpiritBurdenLevel.Low)
                            {
                                Active = false;
                            }
                            else
                            {
                                _fsm.ChangeState((byte)CharacterStates.Dead);
                            }
                        }

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// After the Jumpantic wind-up, physics and playfield collision are switched off and the
        /// spline tween drives Position until it finishes. The hop cannot be blocked or pushed and
        /// holds a high shield throughout.
        /// </summary>
        private void StateHop(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        _weaponDamageInfo.RefreshAttack();
                        _weaponDamageInfo.CanBeBlocked = false;
                        _weaponDamageInfo.AttackID = Int32.MinValue; // Never hit these

                        _pushback.CanBePushedBack = false;
                        _pushback.CanPushbackBeMirrored = false;

                        Animator.CurrentAnimationName = "Jumpantic";
                        _hasShield = true;
                        _shieldHeight = ShieldHeight.High;

                        break;
                    }
                case FSM.StateStep.Tick:
                    {
                        if (Animator.CurrentAnimationName == "Jumpantic")
                        {
                            if (Animator.Finished)
                            {
                                // Without this the collision manager would keep the body against
                                // playfield edges while the tween moves it. Invalidation keeps the
                                // manager in step with the new mask.
                                BodyComponent.CollisionMask = BodyComponent.CollisionMask & ~CollisionFlag.Playfield;     // Disable collision with playfield edges

                                BodyComponent.Displacement.Enabled = false;
                                Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
                                Animator.CurrentAnimationName = "Jumpup";
                            }
                        }
                        else
                        {
                            _hopTween.Tick(deltaTime);

                            Position = ParisMath.ToVector3(_hopTween.Position);

                            // Switches to the falling pose from the tween's halfway point on.
                            if (_hopTween.Progress >= 0.5f)
                            {
                                Animator.CurrentAnimationName = "Jumpdown";
                            }

                            if (_hopTween.Finished)
                                _fsm.ChangeState((byte)CharacterStates.Idle);
                        }

                        break;
                    }
                // Landing restores physics, zeroes X speed and cap so no momentum carries over,
                // starts the walk-in cooldown and HopRecovery, and settles the facing.
                case FSM.StateStep.Exit:
                    {
                        AudioManager.Singleton.PlaySound(LandSound);


                        _moveIntoMeleeTimer = MoveIntoMeleeCooldown;


                        _prioritizeJumpBehind = false;

                        switch (_hopType)
                        {
                            // Corner hops face inward, CornerLeft to the right and CornerRight to
                            // the left, and arm the special for the next Idle tick.
                            case HopTypes.CornerLeft:
                                HorizontalFlipped = false;
                                _specialPrepared = true;
                                break;
                            case HopTypes.CornerRight:
                                HorizontalFlipped = true;
                                _specialPrepared = true;
                                break;
                            case HopTypes.BehindPlayer:
                                if (_target != null)
                                    HorizontalFlipped = _target.Position.X < Position.X;
                                break;
                        }

                        _hasShield = true;
                        _weaponDamageInfo.NullifyAttack();
                        _weaponDamageInfo.CanBeBlocked = true;

                        _pushback.CanBePushedBack = true;
                        _pushback.CanPushbackBeMirrored = true;

                        BodyComponent.CollisionMask = BodyComponent.CollisionMask | CollisionFlag.Playfield;     // Re-enable collision with playfield edges

                        BodyComponent.Displacement.Enabled = true;
                        BodyComponent.Displacement.Speed = ParisMath.WithX(BodyComponent.Displacement.Speed, 0.0F);
                        BodyComponent.Displacement.MaxSpeed = ParisMath.WithX(BodyComponent.Displacement.MaxSpeed, 0.0F);
                        Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);

                        _recoveryTimer = HopRecovery;

                        RestoreGuard();

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Walks toward the faced direction at WalkSpeed. It stops on reaching
        /// MoveIntoMeleeTargetDistance, on losing the target or facing away from it, on hitting a
        /// playfield edge, or after WalkMaxDuration.
        /// </summary>
        private void StateWalkIntoMelee(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        _hasShield = false;

                        PlayAnimation("Walk");
                        _weaponDamageInfo.RefreshAttack();

                        _pushback.CanBePushedBack = false;
                        _pushback.CanPushbackBeMirrored = false;

                        BodyComponent.Displacement.Speed = ParisMath.WithX(BodyComponent.Displacement.Speed, 0.0f);
                        BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(ParisMath.WithX(BodyComponent.Displacement.MaxSpeed, WalkSpeed), IsFacingRight);
                        BodyComponent.Displacement.Acceleration = ParisMath.WithX(BodyComponent.Displacement.Acceleration, WalkAcceleration);

                        _localTimer = WalkMaxDuration;

                        _shieldHeight = ShieldHeight.Middle;

                        break;
                    }
                case FSM.StateStep.Tick:
                    {
                        _target = GetTarget();
                        _localTimer -= deltaTime;

                        // Example with defaults: starting 120 away, the walk stops within 56, or
                        // after 3 s if the target keeps retreating.
                        if (_target == null || (Math.Abs(Position.X - _target.Position.X) <= MoveIntoMeleeTargetDistance)
                            || IsFacingTarget() == false || BodyComponent.HasCollidedWithPlayfieldOnX || _localTimer < 0.0F)
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                    }
                    break;
                case FSM.StateStep.Exit:
                    {
                        _prioritizeJumpBehind = false;

                        _moveIntoMeleeTimer = MoveIntoMeleeCooldown;

                        _hasShield = true;
                        _weaponDamageInfo.NullifyAttack();
                        _weaponDamageInfo.CanBeBlocked = true;

                        _pushback.CanBePushedBack = true;
                        _pushback.CanPushbackBeMirrored = true;

                        RestoreGuard();

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Holding state for the ending actor; only the public ending methods move it on.
        /// </summary>
        protected void StateEndingWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    break;
                case FSM.StateStep.Tick:
                    break;
                case FSM.StateStep.Exit:
                    break;
            }
        }

        /// <summary>
        /// Replays the intro drop for the ending without its tournament shortcut or boss HUD, and
        /// ends standing in EndingWait.
        /// </summary>
        protected void StateEndingHopDown(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        Animator.Visible = true; // After Horseman hides after dvonnik
                        Position = new Vector3(InitialPosition.X, 0f, 0f); // Instantly go to initial position, to hide the 'go down' animation (transform effect)


                        GameInfo.Singleton.PlayMusic("Panzer_Horseman_Intro", false);


                        Animator.CurrentAnimationName = "Jumpdown";

                        _hopTween.Start(Position2D, ParisMath.ToVector2(InitialPosition), ParisMath.ToVector2(InitialPosition), INTRO_APPEAR_DURATION);

                        _localTimer = 0.0F;
                        _showBossHUD = false;
                        _introAnticLoopCounter = 0;


                        break;
                    }
                case FSM.StateStep.Tick:
                    {
                        _localTimer += deltaTime;


                        if (Animator.CurrentAnimationName == "Anticjoust")
                        {
                            if (Animator.Finished)
                            {
                                _introAnticLoopCounter++;

                                if (_introAnticLoopCounter >= INTRO_ANTIC_LOOP_COUNT)
                                {
                                    // The idle pose is set before the state change because
                                    // EndingWait plays no animation of its own.
                                    Animator.CurrentAnimationName = "Idle";
                                    _fsm.ChangeState((byte)HorsemanStates.EndingWait);
                                }
                            }
                        }
                        else if (Animator.CurrentAnimationName == "Idle")
                        {
                            if (_localTimer >= INTRO_IDLE_DURATION)
                            {
                                _manualBossIntroEnd = false;

                                AudioManager.Singleton.PlaySound(StandingUpSound);
                                Animator.CurrentAnimationName = "Anticjoust";
                            }

                        }
                        else if (_localTimer >= INTRO_APPEAR_DELAY)
                        {
                            float progress = _hopTween.Progress;
                            _hopTween.Tick(deltaTime);

                            Position = ParisMath.ToVector3(_hopTween.Position);

                            if (_hopTween.Progress >= 1.0f && progress < 1.0f)
                            {
                                AudioManager.Singleton.PlaySound(LandSound);
                                Animator.CurrentAnimationName = "Idle";
                                _localTimer = 0.0F;
                            }
                        }

                        break;
                    }
                case FSM.StateStep.Exit:
                    {
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Announces the talk with its wait duration, then plays Jumpantic forward, then in
        /// reverse, then settles on Idle. The talk lasts until StopEndingTalk, whose state change
        /// sends EndgameHorsemanDone through this Exit.
        /// </summary>
        protected void StateEndingTalk(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        SendMessageAll(GameMessageType.EndgameHorsemanSpeaks, new EndgameHorsemanSpeaksMessageInfo(_endingTalkWaitDuration));

                        PlayAnimation("Jumpantic");
                        AudioManager.Singleton.PlaySound(EndingTalkSound);

                        break;
                    }
                case FSM.StateStep.Tick:
                    {
                        if (Animator.Finished && Animator.CurrentAnimationName == "Jumpantic")
                        {
                            if (Animator.IsPlayingReversed)
                            {
                                PlayAnimation("Idle");
                            }
                            else
                            {
                                Animator.PlayReversed();
                            }

                        }

                        break;
                    }
                case FSM.StateStep.Exit:
                    {
                        SendMessageAll(GameMessageType.EndgameHorsemanDone);

                        break;
                    }
                default:
                    break;
            }

        }

        /// <summary>
        /// Same stand-up and escape jump as Dying, without any weapon handling, ending in
        /// EndingWait once off-screen.
        /// </summary>
        protected void StateEndingHopUp(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        AudioManager.Singleton.PlaySound(StandingUpSound);
                        PlayAnimation("Anticjoust");

                        break;
                    }
                case FSM.StateStep.Tick:
                    {
                        if (Animator.Finished && Animator.CurrentAnimationName == "Anticjoust")
                        {
                            PlayAnimation("Jumpantic");
                        }
                        else if (Animator.Finished && Animator.CurrentAnimationName == "Jumpantic")
                        {
                            AudioManager.Singleton.PlaySound(JumpSound);
                            PlayAnimation("Jumpup");

                            // Displacement must be turned back on here because WaitForPlayer
                            // switched it off and the ending states never restore it.
                            BodyComponent.Displacement.Enabled = true;
                            BodyComponent.Displacement.Speed = Vector3.UnitY * ESCAPE_JUMP_INIT_SPEED;
                            BodyComponent.Displacement.Acceleration = Vector3.UnitY * ESCAPE_JUMP_ACCEL;
                            BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * ESCAPE_JUMP_MAX_SPEED;
                            BodyComponent.CollisionMask = 0;
                            BodyComponent.FallThru = true;
                        }

                        // Despawn soon as it exits the screen
                        if (Position.Y < 0.0f && IsVisibleOnScreen == false)
                        {
                            _fsm.ChangeState((byte)HorsemanStates.EndingWait);
                        }

                        break;
                    }
                case FSM.StateStep.Exit:
                    {
                        break;
                    }
                default:
                    break;
            }

        }

        #endregion
    }
}
