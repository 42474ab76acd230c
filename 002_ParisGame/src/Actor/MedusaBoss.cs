/*
 * Runs the Medusa end-of-stage boss as a state machine: after the intro it enters
 * PauseSelectAttack, whose timer leads to SelectAttack. SelectAttack picks the next attack chain
 * from a fixed per-phase rotation and moves the phase forward as the HP ratio falls. Each chain
 * (spin dash, petrify with snakes, peekaboo, make it rain, hundred sword slap) steps through its
 * own states and returns to the pause state. The one exception is PetrifyWait, which can call
 * SelectAttack directly when hurt. The states share _stateTimer as a countdown or as a -1 "idle"
 * marker, plus _spawnCount, the saved movement start and target, and the last valid target. Much
 * of the visible attack work is handed to the MedusaWeapon found in the scene by Reset, so Reset
 * must run before any state that touches _weapon. Animation events arrive through
 * AnimationMessageReceived and arm the projectile and snake timers or trigger the peekaboo sword
 * strike.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Recorder;
using Paris.System.FSM;
using Paris.System.Helper;
using System;
using System.ComponentModel;
using System.Linq;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Boss actor that adds its own states on top of the EnemyBoss state machine and exposes the
    /// IBoss HUD and intro flags; every movement is driven by setting BodyComponent.Displacement
    /// per state rather than by gravity.
    /// </summary>
    public class MedusaBoss : EnemyBoss, IBoss
    {
        #region MedusaBossStates

        /// <summary>
        /// State ids for this boss; the first is pinned at 11 and the rest follow in order, and
        /// AddStates registers the matching handlers in this same order after the base states, so a
        /// new state must be added to both lists in the same place.
        /// </summary>
        public enum MedusaBossStates
        {
            PauseSelectAttack = 11,
            SpinDashAntic,
            SpinDash,
            SpinDashWait,
            SpinDashBackIn,
            Petrify,
            PetrifySpawnSnakes,
            PetrifyWait,
            PeekabooFlyOff,
            PeekabooFlyOffWait,
            PeekabooPopIn,
            PeekabooAttack,
            PeekabooGoDown,
            PeekabooGoDownWait,
            MakeItRainMoveIn,
            MakeItRainSummon,
            MakeItRainMoveOut,
            HundredSwordSlap,
            Count
        }

        #endregion MedusaBossStates

        #region Others

        /// <summary>
        /// Chooses which of the two spin dash end positions Medusa drops back in from in
        /// StateSpinDashBackIn; the peekaboo chain also ends there, so the choice applies after
        /// both attacks, and Random is also used whenever no target has ever been found.
        /// </summary>
        public enum OutOfFrameRepositionType
        {
            /// <summary>
            /// Spin dash will be calculate based on which position is the nearest
            /// </summary>
            NearestToAttackEndPosition = 0,

            /// <summary>
            /// Spin dash position will be selected base on the current target position
            /// </summary>
            ClosestToTarget,

            /// <summary>
            /// Spin dash position will be calculated base on the current target position
            /// </summary>
            FarthestFromTarget,

            /// <summary>
            /// Spin dash position will be selected randomly
            /// </summary>
            Random,
        }

        #endregion Others

        /// <summary>
        /// Ground height for Medusa: Reset snaps to it, pop-in eases to it, and the falling states
        /// clamp to it; Y grows downward, so values above 161 are below the floor.
        /// </summary>
        public static readonly float FLOOR_POSITION_Y = 161.0f;

        private const string SPELL_PETRIFY_PROJECTILE_PATH = @"Boss\Greece\MedusaProjectile";
        /// <summary>
        /// Hard cap on snakes per petrify, which ends the snake state even if the Paladin is still
        /// petrified or SnakeSpawnCountMin is set higher.
        /// </summary>
        private const int PETRIFY_SNAKES_SUMMONED_COUNT_MAX = 8;
        private const string SNAKE_ENEMY_PATH = @"Boss\Greece\MedusaSnake";

        /// <summary>
        /// The two re-entry points for StateSpinDashBackIn, both at Y 0, so Medusa always falls
        /// from Y 0 to FLOOR_POSITION_Y at X 48 or X 272.
        /// </summary>
        private readonly Vector2 SPIN_DASH_END_POSITION1 = new Vector2(48.0f, 0.0f);
        private readonly Vector2 SPIN_DASH_END_POSITION2 = new Vector2(272.0f, 0.0f);
        /// <summary>
        /// Peekaboo pop-in spots, all at Y 280 (below the floor at 161), so Medusa rises into view;
        /// the pop-in logic needs at least two entries because it picks the second closest one.
        /// </summary>
        private readonly Vector2[] PEEKABOO_MEDUSA_POSITIONS = new Vector2[] { new Vector2(80, 280), new Vector2(160, 280), new Vector2(240, 280) };
        /// <summary>
        /// Candidate sword X positions for the peekaboo attack, kept in ascending order; the pop-in
        /// search only accepts swords more than 32 units from the target.
        /// </summary>
        private readonly float[] PEEKABOO_SWORD_X_POSITIONS = new float[] { 32, 80, 119, 121, 160, 199, 201, 240, 288 };
        /// <summary>
        /// Point Medusa flies to for Make It Rain; StateMakeItRainMoveIn computes the offset from
        /// her current position to here.
        /// </summary>
        private readonly Vector2 MAKE_IT_RAIN_POSITION = new Vector2(160f, 88f);
        /// <summary>
        /// Camera follow offset applied during all three Make It Rain states and cleared on each of
        /// their exits.
        /// </summary>
        private readonly Vector2 MAKE_IT_RAIN_CAMERA_FOLLOW_OFFSET = new Vector2(0f, -48f);

        /// <summary>
        /// HP ratios at which the boss changes phase (1 = 100%, 0 = 0%)
        /// </summary>
        private readonly float[] PHASE_CHANGE_HP_RATIO_THRESHOLD = new float[] { 0.5f, 0.15f, 0.0f };

        #region Inspector
        /// <summary>
        /// Default is NearestToAttackEndPosition (value 0), which ignores the target and uses
        /// Medusa's own position.
        /// </summary>
        [Category("Out Of Frame Reposition")]
        [Description("Where Medusa will appear after the exiting the screen with Spin Dash or Peekaboo")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        public OutOfFrameRepositionType OutOfFrameRepositioning { get; set; }

        /// <summary>
        /// Projectiles fired per "Shoot" event in Petrify; because the count is checked after the
        /// first shot, a value of 0 or 1 still fires one.
        /// </summary>
        [Category("Petrify")]
        [Description("Number of Petrify Spell FX to spawn")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("SpellCount")]
        public int PetrifySpellCount { get; set; } = 1;
        /// <summary>
        /// Gap between petrify shots, for example 3 shots at 0.1 fire at about 0, 0.1 and 0.2
        /// seconds after the "Shoot" event.
        /// </summary>
        [Category("Petrify")]
        [Description("Interval between Petrify Spell FX spawn")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("SpellDelay")]
        public float PetrifySpellDelay { get; set; } = 0.1f;
        /// <summary>
        /// X speed handed to each projectile's Throw call, negated when Medusa is horizontally
        /// flipped.
        /// </summary>
        [Category("Petrify")]
        [Description("Speed of Petrify Spell FX")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("SpellSpeed")]
        public float PetrifySpellSpeed { get; set; } = 350.0f;

        /// <summary>
        /// When true, snakes keep spawning after the minimum until the Paladin is no longer
        /// petrified or the cap of 8 is hit; when false, spawning stops at SnakeSpawnCountMin.
        /// </summary>
        [Category("Petrify")]
        [Description("Are snakes spawned until the Paladin is out of the Petrify effect?")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        public bool SnakesSpawnedUntilFree { get; set; } = true;

        /// <summary>
        /// Seconds between snakes once the first one is armed by the animation's "Shoot" event.
        /// </summary>
        [Category("Petrify")]
        [Description("Delay between snake spawning")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        public float SnakeSpawnDelay { get; set; } = 1.25f;

        /// <summary>
        /// Snakes spawned before any end check can pass; values above 8 are cut off by the cap.
        /// </summary>
        [Category("Petrify")]
        [Description("Minimum number of snakes to spawn")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        public int SnakeSpawnCountMin { get; set; } = 3;

        /// <summary>
        /// Countdown for StatePetrifyWait; a hurt interrupt zeroes it and skips the pause state.
        /// </summary>
        [Category("Petrify")]
        [Description("Amount of time to wait after last snake is spawned before pausing & selecting a new attack. Interrupted if hurt.")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("EndWaitDuration")]
        public float PetrifyEndWaitDuration { get; set; } = 1.0f;

        /// <summary>
        /// Magnitude of Displacement.MaxSpeed on X during the dash; its sign follows the facing
        /// direction.
        /// </summary>
        [Category("Spin Dash")]
        [Description("Top speed of the Spin Dash")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("Speed")]
        public float SpinDashSpeed { get; set; } = 400.0f;

        /// <summary>
        /// With the defaults, 400 / 900 gives about 0.44 seconds to reach top speed from rest.
        /// </summary>
        [Category("Spin Dash")]
        [Description("Acceleration of the Spin Dash")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("Acceleration")]
        public float SpinDashAcceleration { get; set; } = 900.0f;

        /// <summary>
        /// Countdown in StateSpinDashWait while Medusa is hidden, harmless and unhurtable.
        /// </summary>
        [Category("Spin Dash")]
        [Description("Amount of time Medusa is not visible at all after Spin Dashing off screen")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("WaitOffScreen")]
        public float SpinDashWaitOffScreen { get; set; } = 1.0f;

        [Category("Peekaboo")]
        [Description("Speed of Medusa when flying off screen before Peekaboo attack.")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("FlyOffSpeed")]
        public float PeekabooFlyOffSpeed { get; set; } = 400f;

        [Category("Peekaboo")]
        [Description("Amount of time Medusa takes to reach the ground level when popping in")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("PopInDuration")]
        public float PeekabooPopInDuration { get; set; } = 0.8f;

        /// <summary>
        /// Used both after flying off and after going down in the peekaboo chain, each time while
        /// Medusa is hidden and cannot be hurt.
        /// </summary>
        [Category("Peekaboo")]
        [Description("Amount of time Medusa is not visible at all after Spin Dashing off screen")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("WaitOffScreen")]
        public float PeekabooWaitOffScreen { get; set; } = 1.0f;

        /// <summary>
        /// Countdown in StatePauseSelectAttack before SelectAttack runs.
        /// </summary>
        [Category("Pause")]
        [Description("Amount of time Medusa waits between attacks")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("PauseDuration")]
        public float PauseSelectAttackDuration { get; set; } = 1.5f;
        /// <summary>
        /// Also read by StatePetrifyWait, where a hurt interrupt goes straight to SelectAttack.
        /// </summary>
        [Category("Pause")]
        [Description("Should the pause be interrupted if hurt? (will select new attack right away)")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        public bool InterruptPauseOnHurt { get; set; } = true;

        /// <summary>
        /// Evaluated on progress clamped to 0..1 and multiplied by the X distance to
        /// MAKE_IT_RAIN_POSITION, so an output of 1 means the full distance.
        /// </summary>
        [Category("Make It Rain")]
        [Description("Curve for the X axis movement when flying in position")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("FlyInDisplacementCurveX")]
        public ParisCurve MakeItRainFlyInDisplacementCurveX { get; set; } = new ParisCurve();
        /// <summary>
        /// Same scheme as the X curve, applied to the Y distance.
        /// </summary>
        [Category("Make It Rain")]
        [Description("Curve for the Y axis movement when flying in position")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("FlyInDisplacementCurveY")]
        public ParisCurve MakeItRainFlyInDisplacementCurveY { get; set; } = new ParisCurve();
        /// <summary>
        /// Seconds for _stateProgress to go from 0 to 1 during the Make It Rain fly-in; at 0.6,
        /// progress reaches 0.5 after 0.3 seconds.
        /// </summary>
        [Category("Make It Rain")]
        [Description("Duration of the movement to fly in position")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("FlyInDisplacementDuration")]
        public float MakeItRainFlyInDisplacementDuration { get; set; } = 0.6f;

        /// <summary>
        /// Countdown for StateHundredSwordSlap before returning to the pause state.
        /// </summary>
        [Category("Hundred Sword Slap")]
        [Description("Amount of time Medusa will do the Hundred Sword Slap attack")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        [DisplayName("AttackDuration")]
        public float HundredSwordSlapAttackDuration { get; set; } = 5f;

        /// <summary>
        /// Played once per projectile shot in StatePetrify, whether or not the spawn anchor is
        /// found.
        /// </summary>
        [Category("Sounds")]
        [Description("")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        public SoundID PetrifySpellShootSound { get; set; } = new SoundID("FoeMedusaParalyzeRippleAttack");
        /// <summary>
        /// Played once per snake spawn attempt in StatePetrifySpawnSnakes.
        /// </summary>
        [Category("Sounds")]
        [Description("")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        public SoundID SnakeSpawnSound { get; set; } = new SoundID("FoeMedusaDeploySnake");
        /// <summary>
        /// Played only on the full Make It Rain entry, not on the Desperate phase's chained second
        /// wave.
        /// </summary>
        [Category("Sounds")]
        [Description("")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        public SoundID MakeItRainBeginSound { get; set; } = new SoundID("FoeMedusaTaunt");
        /// <summary>
        /// Played on entering StateSpinDash.
        /// </summary>
        [Category("Sounds")]
        [Description("")]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InEditMode)]
        public SoundID SpinDashStartSound { get; set; } = new SoundID("FoeMedusaTornadoAttack");
        #endregion Inspector

        /// <summary>
        /// Localisation id for the boss name shown through IBoss.
        /// </summary>
        public LocID BossName { get; } = new LocID("bossGreece");

        #region Vars
        /// <summary>
        /// Normalised 0..1 progress of the Make It Rain fly-in; it starts at 1 on the chained
        /// second wave so the move ends on the first update.
        /// </summary>
        private float _stateProgress;
        /// <summary>
        /// Set only in StatePetrifyWait when hurt, and reset on each entry to that state.
        /// </summary>
        private bool _skipPause;
        /// <summary>
        /// Current phase; it only ever moves forward, inside SelectAttack, and Reset returns it to
        /// Healthy.
        /// </summary>
        private MedusaBossPhase _phase;
        /// <summary>
        /// First MedusaWeapon found in the scene at Reset; the intro, pause and attack states call
        /// into it without a null check.
        /// </summary>
        private MedusaWeapon _weapon;
        /// <summary>
        /// Remembers the last non-null target so attacks keep aiming when GetTarget returns null;
        /// it stays null until a target is first found.
        /// </summary>
        private Player _lastValidTarget;
        /// <summary>
        /// Count of projectiles or snakes in the current petrify step; zeroed on entry to
        /// StatePetrify and StatePetrifySpawnSnakes.
        /// </summary>
        private int _spawnCount;
        /// <summary>
        /// Start point of the eased movements, shared by StatePeekabooPopIn and
        /// StateMakeItRainMoveIn.
        /// </summary>
        private Vector2 _movementInitialPosition;
        /// <summary>
        /// Offset from the fly-in start to MAKE_IT_RAIN_POSITION; its per-axis sign sets the
        /// direction the curves are applied in.
        /// </summary>
        private Vector2 _movementTargetPositionDelta;
        #endregion Vars

        /// <summary>
        /// One-time setup: registers object pools for the snakes and petrify projectiles, turns off
        /// pushback, and subscribes to the recorded-petrify message that ProcessMessage handles.
        /// </summary>
        public override void Init()
        {
            base.Init();

            GameObjectPoolManager.Singleton.AddPool(SNAKE_ENEMY_PATH, 3);
            GameObjectPoolManager.Singleton.AddPool(SPELL_PETRIFY_PROJECTILE_PATH, 3);

            // Medusa is never knocked back; Reset and StateSpinDash set these flags again.
            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;

            // Without this link, ProcessMessage would not receive RecordedPaladinPetrified and the
            // Paladin would never be petrified through it.
            LinkMessage((int)GameMessageType.RecordedPaladinPetrified);
        }

        /// <summary>
        /// Registers one FSM handler per MedusaBossStates value, grouped by attack, after the base
        /// states.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StatePauseSelectAttack));

            _fsm.AddState(new FSM.State(StateSpinDashAntic));
            _fsm.AddState(new FSM.State(StateSpinDash));
            _fsm.AddState(new FSM.State(StateSpinDashWait));
            _fsm.AddState(new FSM.State(StateSpinDashBackIn));

            _fsm.AddState(new FSM.State(StatePetrify));
            _fsm.AddState(new FSM.State(StatePetrifySpawnSnakes));
            _fsm.AddState(new FSM.State(StatePetrifyWait));

            _fsm.AddState(new FSM.State(StatePeekabooFlyOff));
            _fsm.AddState(new FSM.State(StatePeekabooFlyOffWait));
            _fsm.AddState(new FSM.State(StatePeekabooPopIn));
            _fsm.AddState(new FSM.State(StatePeekabooAttack));
            _fsm.AddState(new FSM.State(StatePeekabooGoDown));
            _fsm.AddState(new FSM.State(StatePeekabooGoDownWait));

            _fsm.AddState(new FSM.State(StateMakeItRainMoveIn));
            _fsm.AddState(new FSM.State(StateMakeItRainSummon));
            _fsm.AddState(new FSM.State(StateMakeItRainMoveOut));

            _fsm.AddState(new FSM.State(StateHundredSwordSlap));
        }

        /// <summary>
        /// Puts the boss back into its starting state: no tile, boundary or gravity collision, on
        /// the floor, Healthy phase, rotation counter at 0, weapon looked up again, and the intro
        /// started outside the editor.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            _pushback.CanBePushedBack = false;

            PlayAnimation("Idle");
            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                // Clears the GRAVITY bit; the falling states set a Y acceleration themselves
                // instead.
                BodyComponent.CollisionMask &= ~CollisionFlag.GRAVITY;
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }

            // Only Y is changed, so Medusa keeps the X she was placed at.
            Position = Position.WithY(FLOOR_POSITION_Y);

            _phase = MedusaBossPhase.Healthy;
            // Starts at 0 because SelectAttack increments before switching, so the first attack
            // uses slot 1.
            _subPhase = 0;
            _hasUsedFirstMakeItRainPattern = false;

            // Looked up here rather than in Init, so a weapon present when the scene resets is
            // picked up.
            _weapon = Scene.GetGameObjectsOfType<MedusaWeapon>().FirstOrDefault();

            // In the editor the FSM is not pushed into the intro, so Medusa stays idle.
            if (!GameContextManager.Singleton.EditorMode)
            {
                _fsm.SetState((int)EnemyBossStates.Intro);
            }
        }

        public BossIntroTypes BossIntroType => BossIntroTypes.Warning;

        /// <summary>
        /// Spin dash and peekaboo carry Medusa out of view on purpose and later bring her back, so
        /// this override leaves her as she is.
        /// </summary>
        public override void OnMovedOutsideScene()
        {
            // Medusa don't disappear or get disabled when moved outside scene
        }

        /// <summary>
        /// The HUD shows once the intro warning is playing or as soon as the FSM has left the intro
        /// state.
        /// </summary>
        public bool IsHUDVisible => _introPlayWarning || !_fsm.IsInState((int)EnemyBossStates.Intro);

        public bool IsEndOfStageBoss => true;

        /// <summary>
        /// Handles the recorded petrify message; every other message type only reaches the base
        /// handler.
        /// </summary>
        public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
        {
            base.ProcessMessage(sender, messageType, param);
            if (messageType != (int)GameMessageType.RecordedPaladinPetrified)
            {
                return;
            }

            // Only the instance whose RecorderManager has authority applies the petrify, so it is
            // applied from that one side.
            if (RecorderManager.Singleton.HasAuthority == false)
            {
                return;
            }

            // Uses the first Paladin in the scene; if none exists the message is dropped.
            var paladin = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
            if (paladin == null)
            {
                return;
            }

            paladin.OnPetrify();
        }

        /// <summary>
        /// After the intro the fight begins with a pause, not with an attack.
        /// </summary>
        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();

            _fsm.ChangeState((int)MedusaBossStates.PauseSelectAttack);
        }

        /// <summary>
        /// Reacts to animation events. "Shoot" arms the petrify shot timer or the snake timer by
        /// setting _stateTimer to 0, and "AttackWithSword" triggers the peekaboo sword hit; each
        /// checks both the current animation and the FSM state.
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if (messageName == "Shoot")
            {
                // Sets the timer to 0 even if a volley is running, so another "Shoot" in the same
                // Petrify animation restarts firing on the next update.
                if (Animator.CurrentAnimationName == "Petrify")
                {
                    if (_fsm.IsInState((int)MedusaBossStates.Petrify))
                    {
                        _stateTimer = 0;
                    }
                }
                else if (Animator.CurrentAnimationName == "100swords")
                {
                    // The "100swords" animation also plays in StateHundredSwordSlap, so the state
                    // check keeps its events from spawning snakes, and the -1 check keeps a
                    // running snake countdown from being reset.
                    if (_fsm.IsInState((int)MedusaBossStates.PetrifySpawnSnakes)
                    && _stateTimer == -1)
                    {
                        _stateTimer = 0;
                    }
                }
            }
            else if (messageName == "AttackWithSword")
            {
                // The strike itself is done by the weapon, timed by this animation event.
                if (_fsm.IsInState((int)MedusaBossStates.PeekabooAttack))
                {
                    _weapon.AttackPeekaboo();
                }
            }
        }

        #region States

        #region PauseSelectAttack

        /// <summary>
        /// Slot in the current phase's attack rotation; it is not reset on a phase change, so the
        /// new phase continues from the old count.
        /// </summary>
        private int _subPhase;
        /// <summary>
        /// Tracks whether the first of the two Desperate Make It Rain waves has run;
        /// StateMakeItRainSummon sets it and SelectAttack clears it.
        /// </summary>
        private bool _hasUsedFirstMakeItRainPattern = false;

        /// <summary>
        /// Phase index also indexes PHASE_CHANGE_HP_RATIO_THRESHOLD: Healthy ends at or below 0.5,
        /// Unhealthy at or below 0.15, and Desperate's 0.0 threshold is clamped.
        /// </summary>
        public enum MedusaBossPhase
        {
            Healthy,
            Unhealthy,
            Desperate,
            Count
        }

        /// <summary>
        /// Picks the next attack. It may first move up one phase, then advances _subPhase, wraps it
        /// for that phase, and changes to the first state of the chosen attack.
        /// </summary>
        private void SelectAttack()
        {
            // When behavior is blocked it returns without changing state, so the pause state, and
            // the petrify wait state after a hurt interrupt, call it again on each update until it
            // goes through.
            if (!CanDoBehavior())
            {
                return;
            }

            // Moves at most one phase per call: at HP ratio 0.1 while Healthy, this call goes to
            // Unhealthy and Desperate comes on the next SelectAttack.
            if (HPRatio <= PHASE_CHANGE_HP_RATIO_THRESHOLD[(int)_phase])
            {
                // In Desperate with HP ratio at 0, the increment reaches Count and is clamped
                // back, which also keeps the array index in range.
                _phase++;
                if (_phase > MedusaBossPhase.Desperate)
                {
                    _phase = MedusaBossPhase.Desperate;
                }
            }

            // Example: Healthy with _subPhase 2, then HP falls to 40%; the phase becomes
            // Unhealthy, _subPhase becomes 3, and a spin dash is chosen.
            _subPhase++;
            switch (_phase)
            {
                case MedusaBossPhase.Healthy:

                    // Healthy rotation: spin dash, petrify, spin dash, peekaboo, then back to slot
                    // 1.
                    if (_subPhase > 4)
                    {
                        _subPhase = 1;
                    }

                    switch (_subPhase)
                    {
                        case 1:
                            _fsm.ChangeState((int)MedusaBossStates.SpinDashAntic);
                            break;

                        case 2:
                            _fsm.ChangeState((int)MedusaBossStates.Petrify);
                            break;

                        case 3:
                            _fsm.ChangeState((int)MedusaBossStates.SpinDashAntic);
                            break;

                        case 4:
                            _fsm.ChangeState((int)MedusaBossStates.PeekabooFlyOff);
                            break;
                    }
                    break;

                case MedusaBossPhase.Unhealthy:

                    if (_subPhase > 4)
                    {
                        _subPhase = 1;
                    }

                    switch (_subPhase)
                    {
                        case 1:
                            _fsm.ChangeState((int)MedusaBossStates.SpinDashAntic);
                            break;

                        case 2:
                            _fsm.ChangeState((int)MedusaBossStates.MakeItRainMoveIn);
                            break;

                        case 3:
                            _fsm.ChangeState((int)MedusaBossStates.SpinDashAntic);
                            break;

                        case 4:
                            _fsm.ChangeState((int)MedusaBossStates.HundredSwordSlap);
                            break;
                    }
                    break;

                case MedusaBossPhase.Desperate:

                    // Desperate uses a five-slot rotation: spin dash, hundred sword slap, double
                    // Make It Rain, petrify, peekaboo.
                    if (_subPhase > 5)
                    {
                        _subPhase = 1;
                    }

                    switch (_subPhase)
                    {
                        case 1:
                            _fsm.ChangeState((int)MedusaBossStates.SpinDashAntic);
                            break;

                        case 2:
                            _fsm.ChangeState((int)MedusaBossStates.HundredSwordSlap);
                            break;

                        case 3:
                            _hasUsedFirstMakeItRainPattern = false; // Force next try to be a second wave.
                            _fsm.ChangeState((int)MedusaBossStates.MakeItRainMoveIn);
                            break;

                        case 4:
                            _fsm.ChangeState((int)MedusaBossStates.Petrify);
                            break;

                        case 5:
                            _fsm.ChangeState((int)MedusaBossStates.PeekabooFlyOff);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Refreshes _target and falls back to the last non-null one, so _target is null only
        /// before any target was ever found.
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

        #endregion PauseSelectAttack

        #region StateIntro

        /// <summary>
        /// Adds to the base intro by having the weapon follow Medusa from the moment the intro
        /// starts.
        /// </summary>
        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIntro(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _weapon.Follow();
                    break;
            }
        }

        #endregion StateIntro

        #region StatePauseSelectAttack

        /// <summary>
        /// Idle wait between attacks: movement stopped, weapon following, and SelectAttack called
        /// once the countdown runs out or at once when hurt, if InterruptPauseOnHurt is set.
        /// </summary>
        private void StatePauseSelectAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    _weapon.Follow();
                    _stateTimer = PauseSelectAttackDuration;
                    PlayAnimation("Idle");
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_isHurt && InterruptPauseOnHurt)
                    {
                        _stateTimer = 0;
                    }

                    // The state does not end here itself; it stays until SelectAttack changes it.
                    if (_stateTimer <= 0)
                    {
                        SelectAttack();
                    }
                    break;
            }
        }

        #endregion StatePauseSelectAttack

        #region StatePetrify

        /// <summary>
        /// Faces the target and plays "Petrify". Shots wait for the animation's "Shoot" event, and
        /// the state moves to snake spawning when the animation ends, whether or not all shots were
        /// fired.
        /// </summary>
        private void StatePetrify(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    _weapon.Follow();
                    UpdateTarget();
                    FaceTarget();
                    PlayAnimation("Petrify");
                    _spawnCount = 0;
                    // -1 means no volley armed; only the "Shoot" animation event starts the
                    // countdown.
                    _stateTimer = -1;
                    break;

                case FSM.StateStep.UPDATE:
                    // After the event sets 0, the first update subtracts deltaTime, so the first
                    // shot fires on that update.
                    if (_stateTimer >= 0)
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            AudioManager.Singleton.PlaySound(PetrifySpellShootSound);
                            Vector2 fireballSpawnPosition = Vector2.Zero;
                            // If the animation has no "SpellSpawnPosition" anchor, no projectile
                            // appears, but the sound and the shot count still go ahead.
                            if (Animator.TryGetAnchorPointByName("SpellSpawnPosition", ref fireballSpawnPosition))
                            {
                                MedusaProjectile fireball = (MedusaProjectile)GameObjectPoolManager.Singleton.SpawnObject(SPELL_PETRIFY_PROJECTILE_PATH, fireballSpawnPosition.ToVector3(), true);
                                fireball.Throw(Vector3.Zero, Vector3.Zero, new Vector3(PetrifySpellSpeed, 0.0f, 0.0f) * (HorizontalFlipped ? -1 : 1));
                            }

                            // Adding the delay to a timer that is already slightly negative
                            // carries the overshoot forward: at -0.01 plus 0.1, the next shot
                            // comes 0.09 seconds later.
                            _spawnCount++;
                            if (_spawnCount < PetrifySpellCount)
                            {
                                _stateTimer += PetrifySpellDelay;
                            }
                            else
                            {
                                _stateTimer = -1;
                            }
                        }
                    }

                    // Ending on Animator.Finished means a delay that outlasts the animation cuts
                    // the remaining shots.
                    if (Animator.Finished)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.PetrifySpawnSnakes);
                    }

                    break;
            }
        }

        #endregion StatePetrify

        #region StatePetrifySpawnSnakes

        /// <summary>
        /// Plays "100swords" and spawns snakes at the animation anchor, each aimed at the current
        /// target, until one of the end rules below holds; then it moves to StatePetrifyWait.
        /// </summary>
        private void StatePetrifySpawnSnakes(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    UpdateTarget();
                    FaceTarget();
                    PlayAnimation("100swords");
                    _spawnCount = 0;
                    // Idle until the first "Shoot" event from "100swords"; later snakes follow on
                    // SnakeSpawnDelay without needing more events.
                    _stateTimer = -1;
                    break;

                case FSM.StateStep.UPDATE:
                    // Refreshed each update so every snake gets the latest target.
                    UpdateTarget();
                    if (_stateTimer >= 0)
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            AudioManager.Singleton.PlaySound(SnakeSpawnSound);
                            Vector2 slapSlashPosition = Vector2.Zero;
                            // A missing "SnakeSummonPosition" anchor skips the snake but still
                            // counts it toward the minimum and the cap.
                            if (Animator.TryGetAnchorPointByName("SnakeSummonPosition", ref slapSlashPosition))
                            {
                                MedusaSnake snake = (MedusaSnake)GameObjectPoolManager.Singleton.SpawnObject(SNAKE_ENEMY_PATH, slapSlashPosition.ToVector3(), true);
                                snake.Active = true;
                                // Snakes are switched on and given Medusa's current target as
                                // their default.
                                snake.DefaultTarget = _target;
                            }

                            _spawnCount++;
                            // With SnakesSpawnedUntilFree the countdown never stops by itself; the
                            // end checks below or the cap of 8 end the state.
                            if (_spawnCount < SnakeSpawnCountMin || SnakesSpawnedUntilFree)
                            {
                                _stateTimer += SnakeSpawnDelay;
                            }
                            else
                            {
                                _stateTimer = -1;
                            }
                        }
                    }

                    // Example: minimum 3, spawn until free, Paladin freed after snake 2; spawning
                    // continues to snake 3, and the state ends on that update.
                    bool shouldEndState = false;
                    if (_spawnCount >= PETRIFY_SNAKES_SUMMONED_COUNT_MAX)
                    {
                        shouldEndState = true;
                    }
                    else if (SnakesSpawnedUntilFree && _spawnCount >= SnakeSpawnCountMin)
                    {
                        // If no Paladin exists, shouldEndState stays false and only the cap of 8
                        // ends the state.
                        Paladin paladin = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
                        if (paladin != null)
                        {
                            shouldEndState = !paladin.IsPetrified;
                        }
                    }
                    else if (!SnakesSpawnedUntilFree && _spawnCount >= SnakeSpawnCountMin)
                    {
                        // Without the until-free rule the state ends on the same update the
                        // minimum is reached.
                        shouldEndState = true;
                    }

                    if (shouldEndState)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.PetrifyWait);
                    }
                    break;
            }
        }

        #endregion StatePetrifySpawnSnakes

        #region StatePetrifyWait

        /// <summary>
        /// Short idle after the snakes: when it ends normally it goes to the pause state, and when
        /// hurt (with InterruptPauseOnHurt) it skips that pause and selects the next attack at
        /// once.
        /// </summary>
        private void StatePetrifyWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    PlayAnimation("Idle");
                    _stateTimer = PetrifyEndWaitDuration;
                    // Cleared on each entry so a hurt flag from an earlier petrify does not carry
                    // over.
                    _skipPause = false;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;

                    // Hurt during MedusaBossStates.PetrifyWait
                    if (_isHurt && InterruptPauseOnHurt)
                    {
                        _stateTimer = 0;
                        _skipPause = true;
                    }

                    // Once _skipPause is set it stays set, so SelectAttack is retried on each
                    // update until it changes state.
                    if (_stateTimer <= 0)
                    {
                        if (_skipPause)
                        {
                            SelectAttack();
                        }
                        else
                        {
                            _fsm.ChangeState((int)MedusaBossStates.PauseSelectAttack);
                        }
                    }
                    break;
            }
        }

        #endregion StatePetrifyWait

        #region StateSpinDashAntic

        /// <summary>
        /// Wind-up before the dash: stops, leaves the weapon where it is, turns to the target, and
        /// dashes when the "Spindashantic" animation ends.
        /// </summary>
        private void StateSpinDashAntic(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    // The weapon is left in place here and only asked to follow again when the
                    // pause state is entered.
                    _weapon.StayInPosition();
                    UpdateTarget();
                    FaceTarget();
                    PlayAnimation("Spindashantic");
                    break;

                case FSM.StateStep.UPDATE:
                    if (Animator.Finished)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.SpinDash);
                    }
                    break;
            }
        }

        #endregion StateSpinDashAntic

        #region StateSpinDash

        /// <summary>
        /// Accelerates Medusa along X in her facing direction, with an attack that cannot be
        /// blocked, until she is no longer visible on screen; there is no time limit.
        /// </summary>
        private void StateSpinDash(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    // Facing was set toward the target in the wind-up state, so the dash heads at
                    // where the target was then.
                    float direction = IsFacingRight ? 1 : -1;
                    // Acceleration and MaxSpeed share the same sign, so speed builds from 0 toward
                    // ±SpinDashSpeed in a straight line.
                    BodyComponent.Displacement.Acceleration = Vector3.UnitX * SpinDashAcceleration * direction;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.UnitX * SpinDashSpeed * direction;
                    AudioManager.Singleton.PlaySound(SpinDashStartSound);
                    PlayAnimation("Spindash");
                    _weaponDamageInfo.RefreshAttack(false);
                    _weaponDamageInfo.CanBeBlocked = false;
                    _weaponDamageInfo.AttackID = int.MinValue; // force new attack every time, it shouldn't record wether the same attack has already hit or not.
                    _pushback.CanPushbackBeMirrored = false;
                    break;

                case FSM.StateStep.UPDATE:
                    // Leaving the visible frame is the only exit, so the dash always runs off
                    // screen.
                    if (!IsVisibleOnScreen)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.SpinDashWait);
                    }
                    break;
            }
        }

        #endregion StateSpinDash

        #region StateSpinDashWait

        /// <summary>
        /// Hidden pause after the dash: Medusa cannot be hurt, cannot deal damage and is not drawn
        /// for SpinDashWaitOffScreen seconds.
        /// </summary>
        private void StateSpinDashWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    // These three flags are changed only for this state; EXIT restores them on any
                    // transition out.
                    CanBeHurt = false;
                    CanDoDamage = false;
                    Animator.Visible = false;
                    _stateTimer = SpinDashWaitOffScreen;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.SpinDashBackIn);
                    }
                    break;

                // Restoring here rather than in the next state's ENTER also covers an exit through
                // some other state change.
                case FSM.StateStep.EXIT:
                    CanBeHurt = true;
                    CanDoDamage = true;
                    Animator.Visible = true;
                    break;
            }
        }

        #endregion StateSpinDashWait

        #region StateSpinDashBackIn

        /// <summary>
        /// Drops Medusa back in from Y 0 at one of the two end positions and hands over to the
        /// pause state on landing; the peekaboo chain also ends here.
        /// </summary>
        private void StateSpinDashBackIn(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    // Speed is not reset here; both wait states that lead in have already zeroed
                    // it, so the fall starts from rest.
                    BodyComponent.Displacement.Acceleration = new Vector3(0.0f, FallAcceleration, 0.0f);
                    BodyComponent.Displacement.MaxSpeed = new Vector3(0.0f, FallMaxSpeed, 0.0f);
                    UpdateTarget();

                    // Target-based and nearest modes need a remembered target; without one, the
                    // random choice below is used.
                    if (_lastValidTarget != null && OutOfFrameRepositioning != OutOfFrameRepositionType.Random)
                    {
                        if (OutOfFrameRepositioning == OutOfFrameRepositionType.NearestToAttackEndPosition)
                        {
                            // Place Medusa on the closest position
                            float d1 = Vector2.DistanceSquared(Position2D, SPIN_DASH_END_POSITION1);
                            float d2 = Vector2.DistanceSquared(Position2D, SPIN_DASH_END_POSITION2);
                            // Both end positions have Y 0, so only X decides: from the peekaboo
                            // spot at X 160 the distances are equal, d1 < d2 fails, and Medusa
                            // comes back at X 272.
                            if (d1 < d2)
                            {
                                Position2D = SPIN_DASH_END_POSITION1;
                            }
                            else
                            {
                                Position2D = SPIN_DASH_END_POSITION2;
                            }
                        }
                        else
                        {
                            // Place Medusa on the position the closest/fardest from current target
                            bool useFardestPosition = OutOfFrameRepositioning == OutOfFrameRepositionType.FarthestFromTarget;
                            float d1 = Vector2.DistanceSquared(_lastValidTarget.Position2D, SPIN_DASH_END_POSITION1);
                            float d2 = Vector2.DistanceSquared(_lastValidTarget.Position2D, SPIN_DASH_END_POSITION2);
                            // Example: target at X 100 is closer to X 48, so ClosestToTarget puts
                            // Medusa at 48 and FarthestFromTarget at 272.
                            if (d1 < d2)
                            {
                                Position2D = useFardestPosition ? SPIN_DASH_END_POSITION2 : SPIN_DASH_END_POSITION1;
                            }
                            else
                            {
                                Position2D = useFardestPosition ? SPIN_DASH_END_POSITION1 : SPIN_DASH_END_POSITION2;
                            }
                        }
                    }
                    else
                    {
                        // Default behavior
                        Position2D = ParisMath.GetRandom(BehaviorRandomizer) < 0.5 ? SPIN_DASH_END_POSITION1 : SPIN_DASH_END_POSITION2;
                    }

                    // Checked after the frame's movement, so any overshoot below the floor is
                    // snapped back to FLOOR_POSITION_Y before the pause starts.
                    FaceTarget();
                    PlayAnimation("Jumpdown");
                    break;

                // Checked after the frame's movement, so any overshoot below the floor is snapped
                // back to FLOOR_POSITION_Y before the pause starts.
                case FSM.StateStep.LATE_UPDATE:
                    if (BodyComponent.Position.Y > FLOOR_POSITION_Y)
                    {
                        BodyComponent.Position = new Vector3(BodyComponent.Position.X, FLOOR_POSITION_Y, BodyComponent.Position.Z);
                        _fsm.ChangeState((int)MedusaBossStates.PauseSelectAttack);
                    }
                    break;
            }
        }
        #endregion StateSpinDashBackIn

        #region StatePeekabooFlyOff

        /// <summary>
        /// Starts the peekaboo by launching Medusa straight up at full speed and leaving the weapon
        /// in place, until she is off screen.
        /// </summary>
        private void StatePeekabooFlyOff(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    // Negative Y is up; speed starts at the maximum with no acceleration, so the
                    // climb is at a constant rate.
                    BodyComponent.Displacement.MaxSpeed = new Vector3(0.0f, -PeekabooFlyOffSpeed, 0.0f);
                    BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;
                    _weapon.StayInPosition();
                    PlayAnimation("Jumpup");
                    break;

                case FSM.StateStep.UPDATE:
                    if (!IsVisibleOnScreen)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.PeekabooFlyOffWait);
                    }
                    break;
            }
        }

        #endregion StatePeekabooFlyOff

        #region StatePeekabooFlyOffWait

        /// <summary>
        /// Hidden wait before popping in: the weapon starts its peekaboo rotation while Medusa is
        /// invisible and cannot be hurt for PeekabooWaitOffScreen seconds.
        /// </summary>
        private void StatePeekabooFlyOffWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    _weapon.RotatePeekaboo();
                    // Unlike StateSpinDashWait, CanDoDamage is left as it is here.
                    CanBeHurt = false;
                    Animator.Visible = false;
                    _stateTimer = PeekabooWaitOffScreen;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.PeekabooPopIn);
                    }
                    break;

                // Restores visibility and hurtability on any exit.
                case FSM.StateStep.EXIT:
                    CanBeHurt = true;
                    Animator.Visible = true;
                    break;
            }
        }

        #endregion StatePeekabooFlyOffWait

        #region StatePeekabooPopIn

        /// <summary>
        /// Moves the sword to a spot beside the target and raises Medusa from below the floor at
        /// the pop-in spot second closest to that sword, easing her Y up to the floor over
        /// PeekabooPopInDuration.
        /// </summary>
        private void StatePeekabooPopIn(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    UpdateTarget();

                    // Find the closest sword, and also the best usable position to place Medusa
                    int? xIndexClosest = null;
                    // Reused below for the Medusa position search and reset before that.
                    float bestXDelta = float.MaxValue;
                    int worstXIndex = 0;
                    // Without a remembered target no sword is chosen in the loop and the fallback
                    // index 0 puts the sword at X 32.
                    if (_lastValidTarget != null)
                    {
                        // Compares the target with the weapon's current X to decide which side of
                        // the target the sword must be on.
                        bool targetOnRightHalf = _lastValidTarget.Position.X > _weapon.Position.X;
                        float worstXDelta = float.MaxValue;
                        for (int i = 0; i < PEEKABOO_SWORD_X_POSITIONS.Length; i++)
                        {
                            float newXDelta = Math.Abs(_lastValidTarget.Position.X - PEEKABOO_SWORD_X_POSITIONS[i]);
                            // Fallback: the nearest sword more than 32 units from the target, on
                            // either side.
                            if (newXDelta < worstXDelta && newXDelta > 32)
                            {
                                worstXDelta = newXDelta;
                                worstXIndex = i;
                            }

                            // Keeps only swords between the target and the weapon side: if the
                            // target is right of the weapon, swords left of the target qualify,
                            // and the reverse.
                            if ((_lastValidTarget.Position.X > PEEKABOO_SWORD_X_POSITIONS[i]) == targetOnRightHalf)
                            {
                                if (newXDelta < bestXDelta && newXDelta > 32)
                                {
                                    bestXDelta = newXDelta;
                                    xIndexClosest = i;
                                }
                            }
                        }
                    }

                    // Example: weapon at X 160, target at X 200; swords left of 200 and more than
                    // 32 away are 32, 80, 119, 121 and 160, so 160 (distance 40) is chosen.
                    if (xIndexClosest == null)
                    {
                        xIndexClosest = worstXIndex;
                    }
                    _weapon.MovePeekaboo(PEEKABOO_SWORD_X_POSITIONS[xIndexClosest.Value]);

                    // Position Medusa on one of the three positions, the second closest to the selected sword
                    int result = xIndexClosest.Value;

                    // Reset because it now holds the nearest distance from the chosen sword to a
                    // Medusa spot.
                    bestXDelta = float.MaxValue;

                    int? closestPositionIndex = null;
                    float secondClosestPositionDelta = float.MaxValue;
                    int? secondClosestPositionIndex = null;
                    // Tracks the closest and second closest spot in one pass; a spot that becomes
                    // closest pushes the old closest into second place.
                    for (int j = 0; j < PEEKABOO_MEDUSA_POSITIONS.Length; j++)
                    {
                        float delta = Math.Abs(PEEKABOO_SWORD_X_POSITIONS[result] - PEEKABOO_MEDUSA_POSITIONS[j].X);
                        // Ties do not replace: for a sword at 160 the distances are 80, 0 and 80,
                        // so the second closest stays index 0 and Medusa appears at (80, 280).
                        if (delta < bestXDelta)
                        {
                            if (closestPositionIndex != null)
                            {
                                secondClosestPositionDelta = bestXDelta;
                                secondClosestPositionIndex = closestPositionIndex.Value;
                            }

                            bestXDelta = delta;
                            closestPositionIndex = j;
                        }
                        else if (delta < secondClosestPositionDelta)
                        {
                            secondClosestPositionDelta = delta;
                            secondClosestPositionIndex = j;
                        }
                    }
                    // With two or more spots the second closest is always set, so .Value cannot
                    // fail for the three spots defined.
                    Position2D = PEEKABOO_MEDUSA_POSITIONS[secondClosestPositionIndex.Value];
                    FaceTarget();
                    PlayAnimation("Peekabooup");
                    // Counts up here, unlike most states, to measure pop-in progress.
                    _stateTimer = 0.0f;
                    _movementInitialPosition = Position2D;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer += deltaTime;
                    // With PeekabooPopInDuration 0.8, progress is 0.5 after 0.4 seconds and Y is
                    // halfway, 220.5 between 280 and 161.
                    float progress = _stateTimer / PeekabooPopInDuration;
                    // Clamping keeps the ease within the start and floor heights when the last
                    // frame passes the duration.
                    float newY = Easing.EaseInOut(_movementInitialPosition.Y, FLOOR_POSITION_Y, ParisMath.Clamp(progress, 0.0f, 1.0f), EasingType.Sinusoidal, EasingType.Sinusoidal);
                    Position2D = new Vector2(Position.X, newY);
                    // Y is set exactly to the floor before attacking, so small easing error does
                    // not carry over.
                    if (progress >= 1.0f)
                    {
                        Position2D = new Vector2(Position.X, FLOOR_POSITION_Y);
                        _fsm.ChangeState((int)MedusaBossStates.PeekabooAttack);
                    }
                    break;
            }
        }

        #endregion StatePeekabooPopIn

        #region StatePeekabooAttack

        /// <summary>
        /// Holds still facing the target while "Peekabooattack" plays; the actual sword hit comes
        /// from the "AttackWithSword" animation event, and the animation's end moves on to going
        /// down.
        /// </summary>
        private void StatePeekabooAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    UpdateTarget();
                    FaceTarget();
                    PlayAnimation("Peekabooattack");
                    _weaponDamageInfo.RefreshAttack(false);
                    // Unlike the spin dash, this attack can be blocked.
                    _weaponDamageInfo.CanBeBlocked = true;
                    break;

                case FSM.StateStep.UPDATE:
                    if (Animator.Finished)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.PeekabooGoDown);
                    }
                    break;
            }
        }

        #endregion StatePeekabooAttack

        #region StatePeekabooGoDown

        /// <summary>
        /// Drops Medusa from the floor downward with the fall settings until she is out of view,
        /// reversing the pop-in.
        /// </summary>
        private void StatePeekabooGoDown(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    // Positive Y is down, so this accelerates her below the floor out of sight;
                    // nothing clamps her to the floor here.
                    BodyComponent.Displacement.Acceleration = new Vector3(0.0f, FallAcceleration, 0.0f);
                    BodyComponent.Displacement.MaxSpeed = new Vector3(0.0f, FallMaxSpeed, 0.0f);
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    PlayAnimation("Peekaboodown");
                    break;

                case FSM.StateStep.UPDATE:
                    if (!IsVisibleOnScreen)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.PeekabooGoDownWait);
                    }
                    break;
            }
        }

        #endregion StatePeekabooGoDown

        #region StatePeekabooGoDownWait

        /// <summary>
        /// Hidden, unhurtable wait after sinking, then the spin dash drop-in is reused so the
        /// peekaboo ends with the same reposition rules.
        /// </summary>
        private void StatePeekabooGoDownWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    CanBeHurt = false;
                    Animator.Visible = false;
                    _stateTimer = PeekabooWaitOffScreen;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        // Goes to StateSpinDashBackIn, so Medusa reappears from Y 0 at X 48 or
                        // 272, not at the peekaboo spot.
                        _fsm.ChangeState((int)MedusaBossStates.SpinDashBackIn);
                    }
                    break;

                // Restores visibility and hurtability on any exit.
                case FSM.StateStep.EXIT:
                    CanBeHurt = true;
                    Animator.Visible = true;
                    break;
            }
        }

        #endregion StatePeekabooGoDownWait

        #region StateMakeItRainMoveIn

        /// <summary>
        /// Flies Medusa along the two curves to MAKE_IT_RAIN_POSITION while the weapon prepares;
        /// for the Desperate phase's second wave it skips the weapon's first tweener and ends at
        /// once.
        /// </summary>
        private void StateMakeItRainMoveIn(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    // True only on the chained second wave, since SelectAttack clears the flag
                    // before each Desperate Make It Rain and StateMakeItRainSummon sets it.
                    if (_phase == MedusaBossPhase.Desperate && _hasUsedFirstMakeItRainPattern)
                    {
                        // Skip the weapon first tweener & delay
                        int tweenerIndex = 1;
                        _weapon.PrepareMakeItRain(tweenerIndex, alreadyInPlace: true);
                        _stateProgress = 1;        // Immediately skip the movetween state
                    }
                    else
                    {
                        // Full entry: taunt sound, weapon tweener 0 from its current spot, and
                        // progress from 0.
                        AudioManager.Singleton.PlaySound(MakeItRainBeginSound);
                        _weapon.PrepareMakeItRain(0, false);
                        _stateProgress = 0;
                        PlayAnimation("Jumpup");

                    }
                    // On the second wave Medusa is already at the target spot, so this offset is
                    // close to zero and the instant finish hardly moves her.
                    _movementInitialPosition = Position2D;
                    _movementTargetPositionDelta = MAKE_IT_RAIN_POSITION - Position2D;
                    // Applied on each ENTER of the three Make It Rain states because each EXIT
                    // clears it.
                    Scene.CurrentCamera.FollowOffset = MAKE_IT_RAIN_CAMERA_FOLLOW_OFFSET;
                    break;

                case FSM.StateStep.UPDATE:
                    // Progress can pass 1 on the last frame; the curve input is clamped below, but
                    // the transition check uses the raw value.
                    _stateProgress += deltaTime / MakeItRainFlyInDisplacementDuration;
                    // Example: start X 48, target X 160, offset 112; a curve value of 0.5 gives X
                    // 104; a zero offset gives sign 0 and no X movement.
                    float curveXProgress = Math.Abs(_movementTargetPositionDelta.X) * MakeItRainFlyInDisplacementCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0.0f, 1.0f)) * Math.Sign(_movementTargetPositionDelta.X);
                    float curveYProgress = Math.Abs(_movementTargetPositionDelta.Y) * MakeItRainFlyInDisplacementCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0.0f, 1.0f)) * Math.Sign(_movementTargetPositionDelta.Y);
                    Position2D = _movementInitialPosition + new Vector2(curveXProgress, curveYProgress);
                    // On the second wave _stateProgress already starts at 1, so this passes on the
                    // first update.
                    if (_stateProgress >= 1.0f)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.MakeItRainSummon);
                    }
                    break;

                // Cleared on exit; the next Make It Rain state sets it again on entry.
                case FSM.StateStep.EXIT:
                    Scene.CurrentCamera.FollowOffset = Vector2.Zero;
                    break;
            }
        }

        #endregion StateMakeItRainMoveIn

        #region StateMakeItRainSummon

        /// <summary>
        /// Hangs in place while the weapon performs the rain and waits for it to report done, then
        /// either chains a second wave (Desperate phase) or drops back down.
        /// </summary>
        private void StateMakeItRainSummon(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    // Starts the rain on the weapon; this state only polls IsMakeItRainDone and
                    // has no timeout.
                    _weapon.ReadyToMakeItRain();
                    PlayAnimation("Jumphang");
                    Scene.CurrentCamera.FollowOffset = MAKE_IT_RAIN_CAMERA_FOLLOW_OFFSET;
                    break;

                case FSM.StateStep.UPDATE:
                    if (_weapon.IsMakeItRainDone)
                    {
                        // In the Desperate phase the first finished wave loops back to the fly-in
                        // with the flag set, so the second finished wave falls through to the
                        // drop.
                        if (_phase == MedusaBossPhase.Desperate && !_hasUsedFirstMakeItRainPattern)
                        {
                            // Force an uninterrupted 2nd Make It Rain for the Desperate phase.
                            _hasUsedFirstMakeItRainPattern = true;
                            _fsm.ChangeState((int)MedusaBossStates.MakeItRainMoveIn);
                        }
                        else
                        {
                            // In Unhealthy the flag is never checked, so each Make It Rain turn
                            // has one wave.
                            _fsm.ChangeState((int)MedusaBossStates.MakeItRainMoveOut);
                        }
                    }
                    break;

                case FSM.StateStep.EXIT:
                    Scene.CurrentCamera.FollowOffset = Vector2.Zero;
                    break;
            }
        }

        #endregion StateMakeItRainSummon

        #region StateMakeItRainMoveOut

        /// <summary>
        /// Drops Medusa from the rain spot with the fall settings, weapon following, and ends in
        /// the pause state once she reaches the floor.
        /// </summary>
        private void StateMakeItRainMoveOut(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = new Vector3(0.0f, FallAcceleration, 0.0f);
                    BodyComponent.Displacement.MaxSpeed = new Vector3(0.0f, FallMaxSpeed, 0.0f);
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    // The weapon follows again from here, after staying in its rain positions.
                    _weapon.Follow();
                    UpdateTarget();
                    FaceTarget();
                    PlayAnimation("Jumpdown");
                    Scene.CurrentCamera.FollowOffset = MAKE_IT_RAIN_CAMERA_FOLLOW_OFFSET;
                    break;

                // Checked after the frame's movement, so any overshoot below the floor is snapped
                // back to FLOOR_POSITION_Y before the pause.
                case FSM.StateStep.LATE_UPDATE:
                    if (BodyComponent.Position.Y > FLOOR_POSITION_Y)
                    {
                        BodyComponent.Position = new Vector3(BodyComponent.Position.X, FLOOR_POSITION_Y, BodyComponent.Position.Z);
                        _fsm.ChangeState((int)MedusaBossStates.PauseSelectAttack);
                    }
                    break;

                case FSM.StateStep.EXIT:
                    Scene.CurrentCamera.FollowOffset = Vector2.Zero;
                    break;
            }
        }

        #endregion StateMakeItRainMoveOut

        #region StateHundredSwordSlap

        /// <summary>
        /// Medusa stands facing the target playing "100swords" while the weapon performs the slap,
        /// then returns to the pause state after HundredSwordSlapAttackDuration.
        /// </summary>
        private void StateHundredSwordSlap(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    // The damage comes from the weapon; "Shoot" events from this animation are
                    // ignored because AnimationMessageReceived only spawns snakes in
                    // StatePetrifySpawnSnakes.
                    _weapon.AttackHundredSwordSlap();
                    UpdateTarget();
                    FaceTarget();
                    PlayAnimation("100swords");
                    // A plain countdown: being hurt does not shorten the slap, and the animation's
                    // end is not checked.
                    _stateTimer = HundredSwordSlapAttackDuration;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState((int)MedusaBossStates.PauseSelectAttack);
                    }
                    break;
            }
        }

        #endregion StateHundredSwordSlap

        #endregion States
    }
}
