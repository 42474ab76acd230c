/*
 * Drives a boss-fight weapon enemy through a byte-indexed state machine, with public command
 * methods that set a few fields and switch state. Intro places the weapon at an offset from the
 * boss's collision centre. Orbit eases an orbit centre toward a target and circles it. Peekaboo
 * and Hundred Sword Slap turn the weapon a quarter turn, move it to a computed spot, then play an
 * attack. Make It Rain spawns pooled duplicates, spreads them to a pattern, sways them, then
 * throws them and deactivates them. `_moveTimer` and `_moveTargetPosition` are shared by many
 * states, so each state's Init resets them before its Update reads them.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.System;
using Paris.System.FSM;
using Paris.System.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Paris.Game.Actor
{
    /// <summary>
    /// The weapon manipulated by Medusa
    /// </summary>
    public class MedusaWeapon : Enemy
    {
        #region MedusaWeapon states
        /// <summary>
        /// Numbering starts at 10 and counts up by one per member. Values are passed to the FSM as
        /// bytes, and AddStates registers the handlers in the same order as these members. Count is
        /// never registered as a state.
        /// </summary>
        public enum MedusaWeaponStates
        {
            Intro = 10,
            Orbit,
            WaitAboveGround,
            HundredSwordSlapRotate,
            HundredSwordSlapMove,
            HundredSwordSlapAttack,
            PeekabooRotate,
            PeekabooMove,
            PeekabooAttack,
            MakeItRainMove,
            MakeItRainDuplicate,
            MakeItRainFallWait,
            MakeItRainFall,
            MakeItRainDone,
            Count,
        }
        #endregion
        /// <summary>
        /// Duplications give the illusion of creating several weapons following the exact same pattern.
        /// These arrays contains the positions of all duplicates.
        /// </summary>
        private readonly Vector2[][] DUPLICATES_POSITIONS = new Vector2[][]
        {
            new Vector2[]
            {
                new Vector2(48, 80),
                new Vector2(112, 80),
                new Vector2(208, 80),
                new Vector2(272, 80),
            },
            new Vector2[]
            {
                new Vector2(16, 80),
                new Vector2(64, 80),
                new Vector2(80, 80),
                new Vector2(240, 80),
                new Vector2(256, 80),
                new Vector2(304, 80),
            },
            new Vector2[]
            {
                new Vector2(16, 80),
                new Vector2(80, 80),
                new Vector2(144, 80),
                new Vector2(176, 80),
                new Vector2(240, 80),
                new Vector2(304, 80),
            },
            new Vector2[]
            {
                new Vector2(16, 80),
                new Vector2(64, 80),
                new Vector2(80, 80),
                new Vector2(128, 80),
                new Vector2(192, 80),
                new Vector2(240, 80),
                new Vector2(256, 80),
                new Vector2(304, 80),
            },
        };
        /// <summary>
        /// Screen-space point held alongside the duplicate layouts.
        /// </summary>
        private readonly Vector2 MAKE_IT_RAIN_OFFSCREEN_POSITION = new Vector2(160, -16);

        /// <summary>
        /// Half-width of the dead band around OrbitRadius. `_orbitDistance` is only adjusted while
        /// it is more than this far from the radius.
        /// </summary>
        private const float ORBIT_DISTANCE_THRESHOLD = 5.0f;
        /// <summary>
        /// Seconds a quarter turn takes in the rotate states. The rate is HALF_PI / 0.1, about 15.7
        /// radians per second.
        /// </summary>
        private const float ROTATION_DURATION = 0.1f;
        /// <summary>
        /// Height WaitAboveGround sends the weapon to after a Peekaboo attack. The current X is
        /// kept.
        /// </summary>
        private readonly float PEEKABOO_WAIT_POSITION_Y = 96.0f;

        /// <summary>
        /// Looked up once in Reset. GetOrbitTarget and StateMakeItRainMove read it without a null
        /// check, so a MedusaBoss must be in the scene before Reset.
        /// </summary>
        private MedusaBoss _boss;

        /// <summary>
        /// Centre of the circle the weapon draws in Orbit. It moves toward `_orbitTarget` at
        /// OrbitInterpolateSpeed and is not the weapon's own position.
        /// </summary>
        private Vector3 _orbitPosition;
        /// <summary>
        /// Point the orbit centre heads for. It is refreshed from the boss every frame while
        /// FollowMedusa is true. Otherwise it keeps the last value, set by WaitAboveGround or by
        /// earlier following.
        /// </summary>
        private Vector3 _orbitTarget;
        /// <summary>
        /// Angle around the orbit centre. It keeps advancing across state changes because nothing
        /// resets it.
        /// </summary>
        private float _orbitAngle;
        /// <summary>
        /// Current circle radius. It starts at 0 and moves toward OrbitRadius at OrbitGrowthRate
        /// per second.
        /// </summary>
        private float _orbitDistance;
        /// <summary>
        /// Angular speed, kept within plus or minus OrbitMaxRotationSpeed.
        /// </summary>
        private float _orbitAngleSpeed;
        /// <summary>
        /// Timer shared by many states. It counts down the remaining travel or delay in the move,
        /// attack, fall-wait and fall states. It counts up the elapsed easing time in
        /// MakeItRainMove and MakeItRainDuplicate.
        /// </summary>
        private float _moveTimer;
        /// <summary>
        /// Sine phase in radians used by MakeItRainFallWait.
        /// </summary>
        private float _moveAccumulatedTime;

        /// <summary>
        /// Destination in the move states and in WaitAboveGround. In MakeItRainMove it is instead
        /// the starting point the easing runs from.
        /// </summary>
        private Vector2 _moveTargetPosition;

        /// <summary>
        /// While false, MakeItRainMove keeps easing toward the boss and does not continue to the
        /// duplicate step.
        /// </summary>
        private bool _makeItRainMedusaInPosition;
        /// <summary>
        /// Index into DUPLICATES_POSITIONS. It must stay between 0 and 3, and it must not change
        /// while duplicates exist, because loops index `_duplicates` by that pattern's length.
        /// </summary>
        private int _duplicatesPatternIndex;
        /// <summary>
        /// X the weapon had when duplicating began. Every duplicate eases outward from here.
        /// </summary>
        private float _duplicatesInitialPositionX;
        /// <summary>
        /// Duplicates spawned for the current Make It Rain. Each duplicate's index matches its slot
        /// in the selected pattern.
        /// </summary>
        private List<Projectile> _duplicates = new List<Projectile>();

        /// <summary>
        /// X passed in by MovePeekaboo and read when PeekabooMove starts.
        /// </summary>
        private float _peekabooPositionX;

        /// <summary>
        /// Pool key used both to create the pool in Init and to spawn duplicates.
        /// </summary>
        private const string DUPLICATES_ENEMY_PATH = "Boss\\Greece\\MedusaWeaponDuplicate";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Sounds"), Description("")]
        public SoundID MakeItRainShootDownSound { get; set; } = new SoundID("FoeMedusaThrowArrowsDownward");


        /// <summary>
        /// Constructor
        /// </summary>
        public MedusaWeapon()
            : base()
        {
            // Orbit
            OrbitPositionOffset = new Vector2(-32, -48);
            // OrbitInterpolateSpeed is units per second for the orbit centre. At 80 and 60 frames
            // per second the centre moves about 1.33 units a frame.
            OrbitInterpolateSpeed = 80;
            // OrbitGrowthRate is units per second by which `_orbitDistance` grows or shrinks
            // toward OrbitRadius.
            OrbitGrowthRate = 60;
            // OrbitRotationAccel adds 4 to the angular speed per second, and OrbitMaxRotationSpeed
            // caps it at 2. Starting from rest, the cap is reached after 0.5 s.
            OrbitRotationAccel = 4;
            OrbitMaxRotationSpeed = 2;
            // OrbitRadius is the target radius. With the 5-unit dead band, a radius growing from 0
            // stops changing once it reaches 5.
            OrbitRadius = 10;

            // Peekaboo
            PeekabooAttackReach = 48;
            // PeekabooMedusaReach and MoveBorderDistanceMin are in world units.
            // MoveBorderDistanceMin keeps Hundred Sword Slap destinations at least 16 units inside
            // the screen edges.
            PeekabooMedusaReach = 48;
            MoveBorderDistanceMin = 16;
            // PeekabooMoveSpeed is travel speed in units per second. PeekabooAttackDelay is the
            // seconds between AttackPeekaboo and the attack animation starting.
            PeekabooMoveSpeed = 250;
            PeekabooAttackDelay = 0.175f;

            // Make It Rain
            MakeItRainPositionOffset = new Vector2(0, -8);
            // MakeItRainMoveInPositionDuration is the weapon's easing time to the boss.
            // MakeItRainDuplicatesMoveInPositionDuration is how long duplicates take to spread to
            // their pattern.
            MakeItRainMoveInPositionDuration = 0.5f;
            MakeItRainDuplicatesMoveInPositionDuration = 0.8f;
            // MakeItRainFallDelay is how long the duplicates sway before falling.
            MakeItRainFallDelay = 0.8f;
            // MakeItRainMotionRange is the peak vertical speed of the sway. MakeItRainMotionSpeed
            // is sway cycles per second, so 1.0 gives one full sine wave each second.
            MakeItRainMotionRange = 16;
            MakeItRainMotionSpeed = 1.0f;
            // MakeItRainFallDuration is seconds from the throw until MakeItRainDone.
            // MakeItRainFallSpeed scales Vector3.Up to give the throw velocity.
            MakeItRainFallDuration = 1.0f;
            MakeItRainFallSpeed = 600;

            // Hundred Sword Slap
            HundredSwordSlapMoveSpeed = 250;
            // HundredSwordSlapAttackReach is added to the estimated vulnerability rectangle's
            // right edge. The result is the horizontal gap kept from the target.
            HundredSwordSlapAttackReach = 30;
        }

        #region Exposed properties

        /// <summary>
        /// Read by GetOrbitTarget, which passes it through ParisMath.InvertFacing with the boss's
        /// facing before adding it to the boss's collision centre.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Orbit"), Description("Orbit position is Medusa's position plus this offset"), DisplayName("PositionOffset")]
        public Vector2 OrbitPositionOffset { get; set; }

        /// <summary>
        /// Used as the orbit centre's travel speed in units per second.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Orbit"), Description("Speed of position adjustement"), DisplayName("InterpolateSpeed")]
        public float OrbitInterpolateSpeed { get; set; }

        /// <summary>
        /// Rate per second at which the orbit radius approaches OrbitRadius.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Orbit"), Description("Growth rate of the orbit (center VS orbit distance) when not at the orbit position"), DisplayName("GrowthRate")]
        public float OrbitGrowthRate { get; set; }

        /// <summary>
        /// Upper bound, in both directions, on the angular speed.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Orbit"), Description("Rotational max speed for weapon to orbit around the boss"), DisplayName("MaxRotationSpeed")]
        public float OrbitMaxRotationSpeed { get; set; }

        /// <summary>
        /// Added to the angular speed each second before clamping.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Orbit"), Description("Rotational acceleration for weapon to orbit around the boss"), DisplayName("RotationAccel")]
        public float OrbitRotationAccel { get; set; }

        /// <summary>
        /// Target radius. Radii within ORBIT_DISTANCE_THRESHOLD of it are left unchanged.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Orbit"), Description("Radius around the boss to orbit"), DisplayName("Radius")]
        public float OrbitRadius { get; set; }


        /// <summary>
        /// Peekaboo reach setting. The Peekaboo position itself comes from the X passed to
        /// MovePeekaboo.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Peekaboo"), Description("Estimated reach of the Weapon's Peekaboo attack anim, in the X axis. Helps select a position where the attack will hit the player."), DisplayName("AttackReach")]
        public float PeekabooAttackReach { get; set; }

        /// <summary>
        /// Peekaboo setting for keeping Medusa and the weapon apart.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Peekaboo"), Description("Estimated reach of Medusa's Peekaboo attack, in the X axis. Helps make sure Medusa & Weapon do not overlap."), DisplayName("MedusaReach")]
        public float PeekabooMedusaReach { get; set; }

        /// <summary>
        /// Divides the travel distance to give the Peekaboo move time.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Peekaboo"), Description("Movement speed when Weapon moves to the selected Peekaboo attack position."), DisplayName("MoveSpeed")]
        public float PeekabooMoveSpeed { get; set; }

        /// <summary>
        /// Loaded into `_moveTimer` when PeekabooAttack starts.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Peekaboo"), Description("Delay between Medusa's Peekaboo attack message and the sword's actual time of attack."), DisplayName("AttackDelay")]
        public float PeekabooAttackDelay { get; set; }

        /// <summary>
        /// Compared against the candidate X of the Hundred Sword Slap destination. The lower bound
        /// is this value; the upper bound is the screen width minus it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Movement"), Description("Minimum distance with screen border when selecting a position for Peekaboo or Hundred Sword Slap attack"), DisplayName("BorderDistanceMin")]
        public float MoveBorderDistanceMin { get; set; }


        /// <summary>
        /// Read every MakeItRainMove update. The destination follows the boss even while it moves.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Make It Rain"), Description("Weapon's position is Medusa's position plus this offset"), DisplayName("PositionOffset")]
        public Vector2 MakeItRainPositionOffset { get; set; }

        /// <summary>
        /// Divides the elapsed time to get the easing ratio in MakeItRainMove.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Make It Rain"), Description("Time is takes for the original sword to move in position"), DisplayName("MoveInPositionDuration")]
        public float MakeItRainMoveInPositionDuration { get; set; }

        /// <summary>
        /// Divides the elapsed time to get the duplicates' easing ratio.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Make It Rain"), Description("Time is takes for duplicates to move in position"), DisplayName("DuplicatesMoveInPositionDuration")]
        public float MakeItRainDuplicatesMoveInPositionDuration { get; set; }

        /// <summary>
        /// Starting value of the countdown in MakeItRainFallWait.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Make It Rain"), Description("Amount of time duplicates wait before falling"), DisplayName("FallDelay")]
        public float MakeItRainFallDelay { get; set; }

        /// <summary>
        /// Multiplies the sine to give each duplicate's vertical MaxSpeed.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Make It Rain"), Description("Motion Range of duplicates waiting to fall"), DisplayName("MotionRange")]
        public float MakeItRainMotionRange { get; set; }

        /// <summary>
        /// Multiplies deltaTime before it is turned into radians with TWO_PI.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Make It Rain"), Description("Motion Speed of duplicates waiting to fall"), DisplayName("MotionSpeed")]
        public float MakeItRainMotionSpeed { get; set; }

        /// <summary>
        /// Speed of the throw given to each duplicate when MakeItRainFall starts.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Make It Rain"), Description("Speed at which the duplicates will fall"), DisplayName("FallSpeed")]
        public float MakeItRainFallSpeed { get; set; }

        /// <summary>
        /// Countdown that ends MakeItRainFall and enters MakeItRainDone.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Make It Rain"), Description("Amount of time before the attack is deemed done & Medusa selects another"), DisplayName("FallDuration")]
        public float MakeItRainFallDuration { get; set; }


        /// <summary>
        /// Part of the horizontal gap computed in StateHundredSwordSlapMove.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Hundred Sword Slap"), Description("Estimated reach of the Weapon's HundredSwordSlap attack anim, in the X axis. Helps select a position where the attack will hit the player."), DisplayName("AttackReach")]
        public float HundredSwordSlapAttackReach { get; set; }

        /// <summary>
        /// Divides the travel distance to give the slap move time.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Component)]
        [Category("Hundred Sword Slap"), Description("Movement speed when Weapon moves to the selected Hundred Sword Slap attack position."), DisplayName("MoveSpeed")]
        public float HundredSwordSlapMoveSpeed { get; set; }

        #endregion

        /// <summary>
        /// Read by StateOrbit each update. Follow sets it true. StayInPosition and each attack
        /// command set it false, which freezes `_orbitTarget`.
        /// </summary>
        private bool FollowMedusa { get; set; }

        protected override bool IsPushbackHorizontalLocked => false;

        /// <summary>
        /// Polled by callers to tell when the Make It Rain sequence has finished and its duplicates
        /// are deactivated.
        /// </summary>
        public bool IsMakeItRainDone => _fsm.IsInState((byte)MedusaWeaponStates.MakeItRainDone);

        public override bool IsDemon => false;


        /// <summary>
        /// Init object, enroll components
        /// </summary>
        public override void Init()
        {
            // Set before base.Init runs.
            _canThink = false;

            // Init all components
            base.Init();

            // Pushback is not mirrored for this weapon.
            _pushback.CanPushbackBeMirrored = false;

            // Add the weapon duplicates pool
            int maxDuplicates = -1;
            // Sizes the pool to the largest pattern, which is 8 entries. All duplicates of any
            // pattern can then be spawned at once in MakeItRainDuplicate.
            foreach (var pattern in DUPLICATES_POSITIONS)
            {
                if (maxDuplicates < pattern.Length)
                    maxDuplicates = pattern.Length;
            }
            // Registering the pool here, in Init, puts it in place before any MakeItRainDuplicate
            // spawns from it.
            GameObjectPoolManager.Singleton.AddPool(DUPLICATES_ENEMY_PATH, maxDuplicates);
        }

        /// <summary>
        /// Fsm states definition
        /// the Paris.System.FSM.FSM.State is a delegate, the name of the state function should correspond to the state name
        /// ex : "public void StateIdle(Paris.System.FSM.FSM.StateStep stateStep, float deltaTime)"
        /// </summary>
        protected override void AddStates()
        {
            // Base states are registered first. The handlers below are then added in the same
            // order as the MedusaWeaponStates members.
            base.AddStates();

            _fsm.AddState(new FSM.State(StateIntro));
            _fsm.AddState(new FSM.State(StateOrbit));
            _fsm.AddState(new FSM.State(StateWaitAboveGround));
            _fsm.AddState(new FSM.State(StateHundredSwordSlapRotate));
            _fsm.AddState(new FSM.State(StateHundredSwordSlapMove));
            _fsm.AddState(new FSM.State(StateHundredSwordSlapAttack));
            _fsm.AddState(new FSM.State(StatePeekabooRotate));
            _fsm.AddState(new FSM.State(StatePeekabooMove));
            _fsm.AddState(new FSM.State(StatePeekabooAttack));
            _fsm.AddState(new FSM.State(StateMakeItRainMove));
            _fsm.AddState(new FSM.State(StateMakeItRainDuplicate));
            _fsm.AddState(new FSM.State(StateMakeItRainFallWait));
            _fsm.AddState(new FSM.State(StateMakeItRainFall));
            _fsm.AddState(new FSM.State(StateMakeItRainDone));
        }

        /// <summary>
        /// Reset object to its initial state
        /// </summary>
        public override void Reset()
        {
            // After base.Reset, the body is reconfigured so the weapon moves freely. Speed is
            // cleared, tile collision is turned off, the Character flag is removed from the
            // collision mask with AND-NOT, and X and Y boundary collision are disabled.
            base.Reset();

            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.CollisionMask = BodyComponent.CollisionMask & ~CollisionFlag.Character;
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }

            // FirstOrDefault yields null when the scene has no MedusaBoss.
            _boss = Scene.GetGameObjectsOfType<MedusaBoss>().FirstOrDefault();

            // CanBeHurt is switched off.
            CanBeHurt = false;

            // This must come after `_boss` is assigned, because Intro's Init calls GetOrbitTarget,
            // which reads `_boss`.
            _fsm.SetState((byte)MedusaWeaponStates.Intro);
        }

        /// <summary>
        /// Enters Orbit with the centre tracking the boss every frame.
        /// </summary>
        public void Follow()
        {
            FollowMedusa = true;
            _fsm.ChangeState((byte)MedusaWeaponStates.Orbit);
        }

        /// <summary>
        /// Enters Orbit without tracking, so the weapon keeps circling its current `_orbitTarget`.
        /// </summary>
        public void StayInPosition()
        {
            FollowMedusa = false;
            _fsm.ChangeState((byte)MedusaWeaponStates.Orbit);
        }


        /// <summary>
        /// alreadyInPlace decides whether MakeItRainMove may finish on its own. When false, the
        /// weapon keeps tracking the boss until ReadyToMakeItRain is called.
        /// </summary>
        public void PrepareMakeItRain(int patternIndex, bool alreadyInPlace)
        {
            _makeItRainMedusaInPosition = alreadyInPlace;

            _duplicatesPatternIndex = patternIndex;
            _fsm.ChangeState((byte)MedusaWeaponStates.MakeItRainMove);
        }

        /// <summary>
        /// Releases a MakeItRainMove that is waiting. Once the easing ratio reaches 1, the next
        /// update moves on to duplication.
        /// </summary>
        public void ReadyToMakeItRain()
        {
            _makeItRainMedusaInPosition = true;
        }


        /// <summary>
        /// Begins the slap sequence: rotate, then move, then attack. The attack animation is left
        /// playing with no automatic exit, so a later command has to change state.
        /// </summary>
        public void AttackHundredSwordSlap()
        {
            FollowMedusa = false;
            _fsm.ChangeState((byte)MedusaWeaponStates.HundredSwordSlapRotate);
        }

        /// <summary>
        /// Only turns the weapon. It stays in PeekabooRotate until MovePeekaboo is called.
        /// </summary>
        public void RotatePeekaboo()
        {
            FollowMedusa = false;
            _fsm.ChangeState((byte)MedusaWeaponStates.PeekabooRotate);
        }

        /// <summary>
        /// The X is stored before ChangeState so PeekabooMove's Init can read it.
        /// </summary>
        public void MovePeekaboo(float posX)
        {
            FollowMedusa = false;
            _peekabooPositionX = posX;
            _fsm.ChangeState((byte)MedusaWeaponStates.PeekabooMove);
        }

        /// <summary>
        /// Starts the delayed Peekaboo strike. When its animation finishes, the weapon goes to
        /// WaitAboveGround and then back to Orbit.
        /// </summary>
        public void AttackPeekaboo()
        {
            FollowMedusa = false;
            _fsm.ChangeState((byte)MedusaWeaponStates.PeekabooAttack);
        }

        /// <summary>
        /// Message received from within the animation data itself
        /// </summary>
        /// <param name="messageName"></param>
        public override void AnimationMessageReceived(string messageName)
        {
            // Base handling runs first for every message.
            base.AnimationMessageReceived(messageName);

            // The NewAttack case adds nothing beyond the base handling.
            switch (messageName)
            {
                case "NewAttack":
                    break;
            }
        }

        /// <summary>
        /// There is no fixed "ground" in Medusa's fight
        /// This method finds a position on ground using the character's target
        /// </summary>
        /// <returns></returns>
        private Vector2 GetGroundedTargetPosition()
        {
            // With no target, X falls back to 160. Y is always the boss floor height, so the
            // result sits on the floor under the target.
            Vector2 targetPosition = Vector2.Zero;
            if (_target != null)
                targetPosition = _target.Position2D;
            else
                targetPosition = new Vector2(160, 0);

            return new Vector2(targetPosition.X, MedusaBoss.FLOOR_POSITION_Y);
        }

        private Vector3 GetOrbitTarget()
        {
            // Takes the boss's collision-rectangle centre and adds OrbitPositionOffset after
            // ParisMath.InvertFacing adjusts it for the boss's facing. With offset (-32, -48), the
            // point sits 48 units above the centre and 32 units to one side.
            return ParisMath.Offset(ParisMath.ToVector3(_boss.BodyComponent.GetCollisionAtWorldPos().Center), ParisMath.ToVector3(ParisMath.InvertFacing(OrbitPositionOffset, _boss.IsFacingRight)));
        }

        /// <summary>
        /// Intro state of the FSM
        /// </summary>
        /// <param name="stateStep">Initializing, Terminating or Update step</param>
        /// <param name="deltaTime">Elapsed time since last update</param>
        public void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            // Intro stops all motion and places the weapon at the orbit target in one step. It
            // stays idle until a command moves it on.
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    Position = GetOrbitTarget();

                    PlayAnimation("Idle", false);

                    break;
                case FSM.StateStep.Update:
                    break;
                case FSM.StateStep.Terminate:
                    break;
            }
        }

        /// <summary>
        /// Runs for a single update after a Peekaboo attack. It freezes the orbit target at the
        /// current X and height 96, then hands over to Orbit.
        /// </summary>
        public void StateWaitAboveGround(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    // `Position.X` is captured in Init, so the wait point is directly above where
                    // the attack ended.
                    _moveTargetPosition.X = Position.X;
                    _moveTargetPosition.Y = PEEKABOO_WAIT_POSITION_Y;

                    PlayAnimation("Idle", false);

                    // Rotation is cleared after the quarter turn the Peekaboo states left.
                    Animator.Rotation = 0;
                    break;
                case FSM.StateStep.Update:
                    // FollowMedusa is still false from AttackPeekaboo, so this target is not
                    // overwritten. The orbit centre rises toward it and stays there.
                    _orbitTarget = ParisMath.ToVector3(_moveTargetPosition);
                    _fsm.ChangeState((byte)MedusaWeaponStates.Orbit);
                    break;
                case FSM.StateStep.Terminate:
                    break;
            }
        }

        /// <summary>
        /// Orbit state of the FSM
        /// </summary>
        /// <param name="stateStep">Initializing, Terminating or Update step</param>
        /// <param name="deltaTime">Elapsed time since last update</param>
        public void StateOrbit(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    // Keeps the existing centre when Orbit is re-entered from Orbit, so the circle
                    // does not jump to the weapon's current point. Otherwise the centre starts at
                    // the weapon's position.
                    if (_fsm.PreviousState != (byte)MedusaWeaponStates.Orbit)
                        _orbitPosition = Position;

                    PlayAnimation("Idle", false);
                    break;
                case FSM.StateStep.Update:
                    if (FollowMedusa)
                        _orbitTarget = GetOrbitTarget();

                    // Move
                    Vector3 orbitGap = _orbitTarget - _orbitPosition;
                    // Within 3 units the centre snaps to the target. This stops it overshooting
                    // back and forth by up to one frame's step.
                    if (orbitGap.Length() <= 3)
                        _orbitPosition = _orbitTarget;
                    else
                        _orbitPosition += Vector3.Normalize(orbitGap) * OrbitInterpolateSpeed * deltaTime;

                    // Rotate
                    _orbitAngle += _orbitAngleSpeed * deltaTime;
                    // The speed only grows by OrbitRotationAccel per second and is clamped to the
                    // maximum. Once it reaches the cap, the weapon circles at a constant 2 radians
                    // per second.
                    _orbitAngleSpeed = ParisMath.Clamp(_orbitAngleSpeed + deltaTime * OrbitRotationAccel, -OrbitMaxRotationSpeed, OrbitMaxRotationSpeed);

                    // Update position
                    Vector3 displacement = _orbitPosition + ParisMath.Vector3FromAngle(_orbitAngle) * _orbitDistance - Position;
                    // The gap divided by deltaTime is the velocity that closes it in one frame.
                    // The guard avoids dividing by zero on a paused frame.
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    BodyComponent.Displacement.Speed = deltaTime > 0 ? displacement / deltaTime : Vector3.Zero;
                    BodyComponent.Displacement.Acceleration = deltaTime > 0 ? displacement / deltaTime : Vector3.Zero;

                    // Adjust distance
                    if (_orbitDistance - OrbitRadius < -ORBIT_DISTANCE_THRESHOLD)
                        _orbitDistance += deltaTime * OrbitGrowthRate;
                    else if (_orbitDistance - OrbitRadius > ORBIT_DISTANCE_THRESHOLD)
                        _orbitDistance -= deltaTime * OrbitGrowthRate;

                    // Face target
                    _target = GetTarget();
                    // The 4-unit margin stops the sprite flipping back and forth when the target
                    // is almost directly above or below.
                    if (_target != null && Math.Abs(_target.Position.X - Position.X) > 4.0f)
                        Animator.HorizontalFlipped = _target.Position.X > Position.X;

                    break;
                case FSM.StateStep.Terminate:
                    break;
            }
        }


        /// <summary>
        /// Turns the weapon a quarter turn in the negative direction over ROTATION_DURATION, then
        /// continues to HundredSwordSlapMove.
        /// </summary>
        public void StateHundredSwordSlapRotate(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    _target = GetTarget();

                    FaceTarget();

                    PlayAnimation("Idle", false);

                    Animator.Rotation = 0;
                    break;
                case FSM.StateStep.Update:
                    float rotateIn = -1;
                    // At 60 frames per second each frame adds about -0.26 radians. The angle
                    // passes HALF_PI after about 7 frames, and that overshoot is clamped back.
                    Animator.Rotation += ParisMath.HALF_PI * rotateIn * deltaTime / ROTATION_DURATION;
                    if (Math.Abs(Animator.Rotation) > ParisMath.HALF_PI)
                    {
                        Animator.Rotation = rotateIn * ParisMath.HALF_PI;
                        _fsm.ChangeState((byte)MedusaWeaponStates.HundredSwordSlapMove);
                    }
                    break;
                case FSM.StateStep.Terminate:
                    float rotateOut = -1;
                    // Rotation is pinned to the full quarter turn whatever state comes next,
                    // including an early exit.
                    Animator.Rotation = rotateOut * ParisMath.HALF_PI;
                    break;
            }
        }

        public void StateHundredSwordSlapMove(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    _target = GetTarget();
                    if (_target != null)
                    {
                        // The estimated vulnerability rectangle depends on whether the target is a
                        // Paladin. Its right edge plus the attack reach gives the horizontal gap,
                        // and half its height raises the destination off the floor.
                        Rectangle vulnerabilityRect = (_target is Paladin) ? Enemy.ESTIMATED_VULNERABILITY_RECT_PALADIN : Enemy.ESTIMATED_VULNERABILITY_RECT_SQUIRE;
                        Vector2 targetToDestination = new Vector2(HundredSwordSlapAttackReach + vulnerabilityRect.X + vulnerabilityRect.Width, -vulnerabilityRect.Height * 0.5f);

                        _combatSlot = CombatSlotType.None;
                        Vector2 destLeft = GetGroundedTargetPosition();
                        // Two mirrored candidates are built, one on each side of the target.
                        // InvertFacing flips the gap for each side.
                        Vector2 left = ParisMath.Offset(destLeft, ParisMath.InvertFacing(targetToDestination, false));
                        Vector2 right = ParisMath.Offset(destLeft, ParisMath.InvertFacing(targetToDestination, true));
                        // The nearer candidate wins. A candidate closer than MoveBorderDistanceMin
                        // to its screen edge hands over to the other side; for example, a left X
                        // of 10 with a minimum of 16 picks Right. The right check runs after the
                        // left one, so it can send the choice back to Left.
                        _combatSlot = (Vector2.DistanceSquared(Position2D, left) < Vector2.DistanceSquared(Position2D, right)) ? CombatSlotType.Left : CombatSlotType.Right;
                        if (_combatSlot == CombatSlotType.Left && left.X < MoveBorderDistanceMin)
                            _combatSlot = CombatSlotType.Right;
                        if (_combatSlot == CombatSlotType.Right && right.X > EngineSettings.Singleton.GameResolution.X - MoveBorderDistanceMin)
                            _combatSlot = CombatSlotType.Left;
                        _moveTargetPosition = ((_combatSlot == CombatSlotType.Left) ? left : right);

                        Vector3 displacement = ParisMath.ToVector3(_moveTargetPosition) - Position;
                        float displacementLength = displacement.Length();
                        displacement.Normalize();
                        // Travel is a constant velocity held in MaxSpeed with no acceleration. The
                        // timer is distance divided by speed, so 125 units at 250 takes 0.5 s.
                        BodyComponent.Displacement.MaxSpeed = displacement * HundredSwordSlapMoveSpeed;
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        _moveTimer = displacementLength / HundredSwordSlapMoveSpeed;
                    }
                    else
                        StayInPosition();
                    break;
                case FSM.StateStep.Update:
                    if (_moveTimer > 0)
                    {
                        _moveTimer -= deltaTime;
                        if (_moveTimer <= 0)
                        {
                            // On arrival the position snaps to the exact destination, which
                            // discards any overshoot from the last frame.
                            Position2D = _moveTargetPosition;
                            _fsm.ChangeState((byte)MedusaWeaponStates.HundredSwordSlapAttack);
                        }
                    }
                    break;
                case FSM.StateStep.Terminate:
                    // Leaving the move clears the quarter turn, so the slap animation plays
                    // upright.
                    Animator.Rotation = 0;
                    break;
            }
        }

        /// <summary>
        /// Stops all motion, faces the target and plays the slap animation. No transition is coded,
        /// so the weapon stays here until another command arrives.
        /// </summary>
        public void StateHundredSwordSlapAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    FaceTarget();

                    PlayAnimation("100swords", false);
                    break;
                case FSM.StateStep.Update:
                    break;
                case FSM.StateStep.Terminate:
                    break;
            }
        }


        /// <summary>
        /// Same quarter turn as the slap rotation, except it does not continue on its own. It holds
        /// the turned pose until MovePeekaboo changes state.
        /// </summary>
        public void StatePeekabooRotate(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    _target = GetTarget();

                    FaceTarget();

                    PlayAnimation("Idle", false);

                    Animator.Rotation = 0;
                    break;
                case FSM.StateStep.Update:
                    float rotateIn = -1;
                    Animator.Rotation += ParisMath.HALF_PI * rotateIn * deltaTime / ROTATION_DURATION;
                    if (Math.Abs(Animator.Rotation) > ParisMath.HALF_PI)
                    {
                        Animator.Rotation = rotateIn * ParisMath.HALF_PI;
                    }
                    break;
                case FSM.StateStep.Terminate:
                    float rotateOut = -1;
                    Animator.Rotation = rotateOut * ParisMath.HALF_PI;
                    break;
            }
        }

        public void StatePeekabooMove(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    _target = GetTarget();

                    // Compute appropriate location
                    ShieldHeight attackHeight = SelectAttackHeight();
                    Vector2 targetPosition = GetGroundedTargetPosition();
                    Vector2 targetDestination = new Vector2(_peekabooPositionX, targetPosition.Y + ((attackHeight == ShieldHeight.Middle) ? -8 : -28));
                         
                    _moveTargetPosition = targetDestination;
                    
                    Vector3 displacement = ParisMath.ToVector3(_moveTargetPosition) - Position;
                    float displacementLength = displacement.Length();
                    displacement.Normalize();
                    // Constant-velocity travel, timed like the slap move. On arrival the weapon
                    // snaps to the destination, stops, and waits for AttackPeekaboo.
                    BodyComponent.Displacement.MaxSpeed = displacement * PeekabooMoveSpeed;
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    _moveTimer = displacementLength / PeekabooMoveSpeed;

                    PlayAnimation("Idle", false);
                    break;
                case FSM.StateStep.Update:
                    if (_moveTimer > 0)
                    {
                        _moveTimer -= deltaTime;
                        if (_moveTimer <= 0)
                        {
                            Position2D = _moveTargetPosition;

                            BodyComponent.Displacement.Acceleration = Vector3.Zero;
                            BodyComponent.Displacement.Speed = Vector3.Zero;
                            BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        }
                    }
                    break;
                case FSM.StateStep.Terminate:
                    // Rotation returns to upright before the attack state starts.
                    Animator.Rotation = 0;
                    break;
            }
        }

        /// <summary>
        /// Counts down PeekabooAttackDelay, then starts the attack. It leaves once the animation
        /// has finished.
        /// </summary>
        public void StatePeekabooAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    // With the default of 0.175 s, the strike starts on the first update after
                    // 0.175 s have passed.
                    _moveTimer = PeekabooAttackDelay;
                    break;
                case FSM.StateStep.Update:
                    if (_moveTimer >= 0)
                    {
                        _moveTimer -= deltaTime;
                        if (_moveTimer <= 0)
                        {
                            FaceTarget();
                            PlayAnimation("Peekaboo", false);
                            // The animation is started from frame 2. The weapon's damage info is
                            // then refreshed so this strike counts as a new attack.
                            Animator.CurrentFrameID = 2;
                            _weaponDamageInfo.RefreshAttack();
                            // -1 fails the `>= 0` check, so the strike can only start once per
                            // entry.
                            _moveTimer = -1;
                        }
                    }

                    // Before the strike, `_moveTimer` is still positive, so this cannot fire while
                    // the delay is running.
                    if (_moveTimer <= 0 && Animator.Finished)
                    {
                        _fsm.ChangeState((byte)MedusaWeaponStates.WaitAboveGround);
                    }
                    break;
                case FSM.StateStep.Terminate:
                    break;
            }
        }


        public void StateMakeItRainMove(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    // When Medusa is already in place, the timer starts at the full duration. The
                    // ratio is then 1 on the first update, so the weapon snaps to the destination
                    // and continues. Otherwise the easing runs from 0.
                    _moveTimer = (_makeItRainMedusaInPosition) ? MakeItRainMoveInPositionDuration : 0;
                    // The starting point is captured here and stays fixed while the destination
                    // follows the boss.
                    _moveTargetPosition = Position2D;

                    PlayAnimation("Idle", false);
                    break;
                case FSM.StateStep.Update:
                    _moveTimer += deltaTime;

                    Vector2 destination = ParisMath.Offset(ParisMath.ToVector2(_boss.BodyComponent.GetCollisionAtWorldPos().Center), ParisMath.InvertFacing(MakeItRainPositionOffset, _boss.IsFacingRight));
                    // The ratio is clamped to 0..1. After the easing completes, the weapon keeps
                    // sitting on the moving destination until `_makeItRainMedusaInPosition`
                    // becomes true.
                    float ratio = ParisMath.Clamp(_moveTimer / MakeItRainMoveInPositionDuration, 0, 1);

                    float posX = Easing.EaseInOut(_moveTargetPosition.X, destination.X, ratio, EasingType.Exponential, EasingType.Exponential);
                    float posY = Easing.EaseInOut(_moveTargetPosition.Y, destination.Y, ratio, EasingType.Exponential, EasingType.Exponential);
                    Position2D = new Vector2(posX, posY);

                    if (_makeItRainMedusaInPosition && ratio >= 1)
                    {
                        _fsm.ChangeState((byte)MedusaWeaponStates.MakeItRainDuplicate);
                    }
                    break;
                case FSM.StateStep.Terminate:
                    break;
            }
        }

        /// <summary>
        /// Spawns one pooled duplicate per entry of the selected pattern at the weapon's position.
        /// The duplicates then ease out horizontally to the pattern's X values over
        /// MakeItRainDuplicatesMoveInPositionDuration.
        /// </summary>
        public void StateMakeItRainDuplicate(FSM.StateStep stateStep, float deltaTime)
        {

            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    // Clearing first keeps `_duplicates` index-aligned with the pattern entries.
                    _duplicates.Clear();

                    // Create weapon duplicates
                    for (int i = 0; i < DUPLICATES_POSITIONS[_duplicatesPatternIndex].Length; ++i)
                    {
                        // The pooled object is cast to EnemyProjectile so it can later be thrown
                        // with Throw.
                        EnemyProjectile weapon = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(DUPLICATES_ENEMY_PATH, Position);
                        weapon.BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                        _duplicates.Add(weapon);
                    }

                    PlayAnimation("Flash", false);

                    _moveTimer = 0;
                    _duplicatesInitialPositionX = Position2D.X;
                    break;
                case FSM.StateStep.Update:
                    _moveTimer += deltaTime;
                    // The ratio has a lower bound only. With the default of 0.8 s, it reaches 1
                    // after 0.8 s and the state moves on.
                    float ratio = Math.Max(0, _moveTimer / MakeItRainDuplicatesMoveInPositionDuration);
                    for (int i = 0; i < DUPLICATES_POSITIONS[_duplicatesPatternIndex].Length; ++i)
                    {
                        float posX = Easing.EaseInOut(_duplicatesInitialPositionX, DUPLICATES_POSITIONS[_duplicatesPatternIndex][i].X, ratio, EasingType.Exponential, EasingType.Exponential);
                        // Only X is eased. Each duplicate keeps the Y it was spawned with.
                        _duplicates[i].Position2D = new Vector2(posX, _duplicates[i].Position2D.Y);
                    }

                    if (ratio >= 1.0f)
                    {
                        _fsm.ChangeState((byte)MedusaWeaponStates.MakeItRainFallWait);
                    }
                    break;
                case FSM.StateStep.Terminate:
                    break;
            }
        }

        /// <summary>
        /// Sways every duplicate vertically for MakeItRainFallDelay seconds before the throw.
        /// </summary>
        public void StateMakeItRainFallWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    _moveTimer = MakeItRainFallDelay;
                    _moveAccumulatedTime = 0;
                    break;
                case FSM.StateStep.Update:
                    // Phase grows by TWO_PI times MakeItRainMotionSpeed per second. At speed 1.0,
                    // the 0.8 s default delay covers 0.8 of a sine cycle.
                    _moveAccumulatedTime += (deltaTime * MakeItRainMotionSpeed) * ParisMath.TWO_PI;
                    float motion = (float)Math.Sin(_moveAccumulatedTime);
                    // Every duplicate gets the same vertical MaxSpeed, peaking at plus or minus
                    // MakeItRainMotionRange, so they move in unison.
                    for (int i = 0; i < DUPLICATES_POSITIONS[_duplicatesPatternIndex].Length; ++i)
                        _duplicates[i].BodyComponent.Displacement.MaxSpeed = new Vector3(0, -motion * MakeItRainMotionRange, 0);

                    _moveTimer -= deltaTime;
                    if (_moveTimer <= 0)
                    {
                        _fsm.ChangeState((byte)MedusaWeaponStates.MakeItRainFall);
                    }

                    break;
                case FSM.StateStep.Terminate:
                    // Speeds are reset on exit so the sway velocity does not carry into the throw.
                    foreach (var duplicate in _duplicates)
                        duplicate.BodyComponent.Displacement.ResetSpeed();
                    break;
            }
        }

        public void StateMakeItRainFall(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    AudioManager.Singleton.PlaySound(MakeItRainShootDownSound);

                    // Each duplicate is thrown with only the third vector set, to Vector3.Up
                    // scaled by MakeItRainFallSpeed.
                    foreach (var duplicate in _duplicates)
                        duplicate.Throw(Vector3.Zero, Vector3.Zero, Vector3.Up * MakeItRainFallSpeed);
                    // The sequence ends a fixed time after the throw, whether or not the
                    // duplicates are still active.
                    _moveTimer = MakeItRainFallDuration;
                    break;
                case FSM.StateStep.Update:
                    _moveTimer -= deltaTime;
                    if (_moveTimer <= 0)
                    {
                        _fsm.ChangeState((byte)MedusaWeaponStates.MakeItRainDone);
                    }
                    break;
                case FSM.StateStep.Terminate:
                    break;
            }
        }

        public void StateMakeItRainDone(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    // Only duplicates that are still active are deactivated. The list is then
                    // emptied, so a new Make It Rain starts with no leftovers.
                    foreach (var duplicate in _duplicates)
                    {
                        if (duplicate.Active)
                            duplicate.Active = false;
                    }
                    _duplicates.Clear();
                    // The weapon idles here, and IsMakeItRainDone stays true until a command
                    // changes state.
                    PlayAnimation("Idle", false);
                    break;
                case FSM.StateStep.Update:
                    break;
                case FSM.StateStep.Terminate:
                    break;
            }
        }
    }
}
