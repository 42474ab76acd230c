/*
 * Runs one clone of a boss fight as a state-machine enemy whose health, tuning values and attack
 * orders all come from an owning BabaYagaBoss attached through SetupOwner. While idle, blocking or
 * swinging its pestle, the clone circles an orbit centre: UpdateOrbit turns the wanted point on
 * the circle into a displacement speed every tick. The owner starts the shroom, stomp and dash
 * attacks through the public Start* methods. These store a target, a motion kind and a follow-up
 * state in the shared _transition* fields, then enter Transition, or FlyAway first, which leaves
 * the screen and teleports before running the stored transition. Transition, when asked to, and
 * FlyAway always, hold the clone until owner.IsAllInReadyPosition reports every clone ready, so
 * the clones act together. After an attack a clone either waits for the next order or returns to
 * its orbit slot and to idle state 0.
 */
using Microsoft.Xna.Framework;
using Paris.Combat;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.System.FSM;
using System;


namespace Paris.Game.Actor
{
    public class BabaYagaClone : Enemy
    {
        public const string PROJECT_TEMPLATE = "Boss\\Russia\\BabaYagaClone";
        private const float TOP_MARGIN = 16f;
        /// <summary>
        /// Distance beyond the playfield edge used by GetOffscreenPosition: a left-edge request on
        /// a playfield 640 wide gives X = -80, a right-edge request gives X = 720.
        /// </summary>
        private const float OFFSCREEN_MARGIN = 80f;

        /// <summary>
        /// Null while the clone is unowned. Apart from the guards in Hurt, ShouldProcess and
        /// UpdateOrbit, the state methods and Start* methods dereference it directly, so SetupOwner
        /// must come first.
        /// </summary>
        private BabaYagaBoss _owner = null;
        /// <summary>
        /// The clone's own health stat, captured once in Init so that ClearOwner can put it back
        /// after SetupOwner redirected damage to the owner.
        /// </summary>
        private IHealthStat _defaultHealthStat = null;

        /// <summary>
        /// Set when the clone is hit while blocking; the owner reads it through
        /// ShouldStartAttackEarly. Each special-attack state clears it on entry, and so do Reset
        /// and StartPhaseTransition.
        /// </summary>
        private bool _shouldStartAttackEarly = false;
        /// <summary>
        /// Counts down every Tick with no floor, so it sits below zero once expired; StateIdle only
        /// starts a pestle attack while it is &lt;= 0.
        /// </summary>
        private float _pestleAttackCooldown = 0f;
        /// <summary>
        /// True from pestle entry until the animation sends "Attack". During that window the clone
        /// may still turn toward its target and play Stagger.
        /// </summary>
        private bool _pestleAttackTurningAllowed = false;

        /// <summary>
        /// Sub-phase flags shared by FlyAway, ShroomAttack, StompAttack, PostStompRiseBack and
        /// DashAttack. Each of those states sets the flags it reads on Enter, and
        /// CanPlayStaggerAnim reads them too.
        /// </summary>
        private bool _stateStarting = false;
        private bool _stateEnding = false;
        /// <summary>
        /// Sign only: negative makes the clone face flipped (HorizontalFlipped true) for the shroom
        /// and dash attacks.
        /// </summary>
        private int _specialAttackDirection = 0;
        /// <summary>
        /// Shots dropped in the current shroom attack; compared against owner.ShroomDropCount.
        /// </summary>
        private int _shroomAttackCounter = 0;
        /// <summary>
        /// Set by the "Shoot" animation message, cleared when the next Drop animation starts, so
        /// only one shot is in flight per Drop.
        /// </summary>
        private bool _shroomAttackCurrentShotCompleted = false;

        /// <summary>
        /// Exit direction used by FlyAway; StartFlyAwayInner derives it from the orbit angle and
        /// StartFlyAwayThenIdle may replace it.
        /// </summary>
        private Vector3 _flyAwayDirection;
        /// <summary>
        /// Where FlyAway teleports the clone once it is off screen, together with the facing to
        /// apply there.
        /// </summary>
        private Vector3 _flyAwayPositionAfter;
        private bool _flyAwayHorizontalFlipAfter = false;

        /// <summary>
        /// Parameters carried from the Start* methods into StateTransition and StateFlyAway. A
        /// timed transition lerps from start to end over _transitionDuration. A speed transition
        /// accelerates by _transitionAccel up to _transitionMaxSpeed and then treats
        /// _transitionDuration as a hold time at the end.
        /// </summary>
        private Vector3 _transitionStartPosition;
        private Vector3 _transitionEndPosition;
        private float _transitionTimer = 0f;
        private float _transitionDelay = 0f;
        private float _transitionDuration = 0f;
        private bool _transitionIsTimed = false;
        private float _transitionAccel = 0f;
        private float _transitionMaxSpeed = 0f;
        private bool _transitionAwaitOthers = false;
        /// <summary>
        /// State entered when the transition completes; 0 means idle, and in that case orbiting is
        /// resumed first.
        /// </summary>
        private byte _transitionStateAfter = 0;
        /// <summary>
        /// While set, the clone cannot stagger and Transition plays "Stagger" instead of "Idle".
        /// </summary>
        private bool _phaseTransitionActive = false;

        /// <summary>
        /// The clone's wanted position is _orbitPosition + direction(_orbitAngle) * _orbitDistance.
        /// _orbitPosition is the centre and may glide toward _orbitTargetPosition while
        /// _orbitTargetActive is set.
        /// </summary>
        private bool _orbitActive = false;
        private bool _orbitTargetActive = false;
        private Vector3 _orbitTargetPosition;
        private Vector3 _orbitPosition;
        private float _orbitAngle = 0f;
        private float _orbitDistance = 0f;
        private float _orbitAngleSpeed;
        private float _orbitTargetInterpolateSpeed = 0f;
        private float _orbitGrowthSpeed = 0f;

        /// <summary>
        /// Readiness handshake read by the owner. _justStartedMovingToReadyPosition is raised when
        /// a move begins, and the next Tick turns it into _isInReadyPosition = false. Each state
        /// sets _isInReadyPosition back to true when its move is done.
        /// </summary>
        private bool _isInReadyPosition = false;
        private bool _justStartedMovingToReadyPosition = false;

        /// <summary>
        /// Values start at 10 and run to 18. Idle is state 0, the value StartIdle and the returns
        /// to idle use.
        /// </summary>
        private enum BabaYagaCloneStates : byte
        {
            PestleAttack = 10,
            Block,
            Transition,
            ShroomAttack,
            FlyAway,
            StompAttack,
            PostStompRiseBack,
            WaitForOrders,
            DashAttack,
        }

        public BabaYagaBoss Owner
        {
            get
            {
                return _owner;
            }
        }

        /// <summary>
        /// An owned clone stops processing while its owner is inactive; an unowned clone follows
        /// the base rule.
        /// </summary>
        public override bool ShouldProcess
        {
            get
            {
                return base.ShouldProcess && (Owner == null || Owner.Active);
            }
        }

        public bool IsBlocking
        {
            get
            {
                return _fsm.IsInState((byte)BabaYagaCloneStates.Block);
            }
        }

        public bool IsBusyAttacking
        {
            get
            {
                // Counts every state except idle, WaitForOrders and Block as busy, so Transition
                // and FlyAway are busy as well as the attack states.
                return (!_fsm.IsInState((byte)0) && !_fsm.IsInState((byte)BabaYagaCloneStates.WaitForOrders) && !IsBlocking);
            }
        }

        public bool CanPrepareAttack
        {
            get
            {
                // Also true in the middle of a pestle swing, which lets an ordered special attack
                // cut a pestle attack short.
                return !IsBusyAttacking || _fsm.IsInState((byte)BabaYagaCloneStates.PestleAttack);
            }
        }

        public bool IsInReadyPosition
        {
            get
            {
                return _isInReadyPosition;
            }
        }

        public bool IsInOrbitPosition
        {
            get
            {
                // Example: OrbitRadius 100 and threshold 5 accept any distance from 95 to 105.
                return (Math.Abs(_owner.OrbitRadius - _orbitDistance) <= _owner.CirclingAttackOrbitDistanceThreshold);
            }
        }

        public bool ShouldStartAttackEarly
        {
            get
            {
                return _shouldStartAttackEarly;
            }
        }

        public float OrbitAngle
        {
            get
            {
                return _orbitAngle;
            }
        }

        /// <summary>
        /// Decides whether a hit may switch the animation to "Stagger". It never may during a phase
        /// transition. In the calm states it always may. In attacks it may only in sub-phases that
        /// don't rely on the current animation: a stomp after landing, a dash once it has started
        /// moving, a pestle swing before its hit frame, and a shroom run while the Idle animation
        /// plays.
        /// </summary>
        private bool CanPlayStaggerAnim
        {
            get
            {
                if (_phaseTransitionActive)
                {
                    return false;
                }

                switch (_fsm.CurrentState)
                {
                    case 0:
                    case (byte)BabaYagaCloneStates.Transition:
                    case (byte)BabaYagaCloneStates.FlyAway:
                    case (byte)BabaYagaCloneStates.WaitForOrders:
                    case (byte)BabaYagaCloneStates.Block:
                    {
                        return true;
                    }
                    case (byte)BabaYagaCloneStates.StompAttack:
                    {
                        return _stateEnding;
                    }
                    case (byte)BabaYagaCloneStates.PostStompRiseBack:
                    {
                        return true;
                    }
                    case (byte)BabaYagaCloneStates.DashAttack:
                    {
                        return !_stateStarting;
                    }
                    case (byte)BabaYagaCloneStates.PestleAttack:
                    {
                        return _pestleAttackTurningAllowed;
                    }
                    case (byte)BabaYagaCloneStates.ShroomAttack:
                    {
                        return Animator.CurrentAnimationName == "Idle";
                    }

                    default:
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Block is left out because, once Stagger finishes while blocking, StateBlock switches to
        /// "Blockloop" instead of going back to "Idle".
        /// </summary>
        private bool CanRevertStaggerAnim
        {
            get
            {
                return CanPlayStaggerAnim && !_fsm.IsInState((byte)BabaYagaCloneStates.Block);
            }
        }

        public override bool IsDemon
        {
            get
            {
                return false;
            }
        }

        public BabaYagaClone()
            : base()
        {
        }

        public override void Init()
        {
            // The clone is not left to think on its own; the owner's orders and the state machine
            // drive it.
            _canThink = false;

            // Recorded only on the first Init, so a later Init cannot record the owner's stat as
            // the default.
            if (_defaultHealthStat == null)
            {
                _defaultHealthStat = _damageTaker.HealthStat;
            }

            // Registers a pool of 3 projectiles under the same key that AnimationMessageReceived
            // spawns from when a shroom is dropped.
            GameObjectPoolManager.Singleton.AddPool("Boss\\Russia\\BabaYagaShroomProjectile", 3);
            base.Init();

            // Assigned after base.Init, so these values override whatever the base set-up left
            // there.
            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StatePestleAttack));
            _fsm.AddState(new FSM.State(StateBlock));
            _fsm.AddState(new FSM.State(StateTransition));
            _fsm.AddState(new FSM.State(StateShroomAttack));
            _fsm.AddState(new FSM.State(StateFlyAway));
            _fsm.AddState(new FSM.State(StateStompAttack));
            _fsm.AddState(new FSM.State(StatePostStompRiseBack));
            _fsm.AddState(new FSM.State(StateWaitForOrders));
            _fsm.AddState(new FSM.State(StateDashAttack));
        }

        public override void Reset()
        {
            // The owner link and its health redirection are dropped before base.Reset runs.
            ClearOwner();

            base.Reset();

            _hasShield = true;
            _shieldHeight = ShieldHeight.Low;
            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;

            // The weapon attack stays off until an attack state enables it; body contact damage
            // goes back to the default BodyDamage.
            _weaponDamageInfo.NullifyAttack();
            _bodyDamageInfo.Damage = BodyDamage;
            _bodyDamageInfo.AttackID = Int32.MinValue;
            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                // Tile and boundary collision are switched off, so the clone can move through the
                // playfield freely and leave it, which the offscreen teleports rely on.
                // StompAttack turns tile collision on for its fall only.
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }

            _orbitTargetActive = false;
            _orbitTargetPosition = Vector3.Zero;

            _shouldStartAttackEarly = false;
            _pestleAttackCooldown = 0f;

            _isInReadyPosition = false;
            _justStartedMovingToReadyPosition = false;

            _phaseTransitionActive = false;
            _orbitActive = false;
            // The orbit centre restarts at the current position with zero radius and speeds, so
            // nothing moves until StartOrbiting or a transition.
            _orbitPosition = Position;
            _orbitAngle = 0f;
            _orbitDistance = 0f;
            _orbitAngleSpeed = 0f;
            _orbitTargetInterpolateSpeed = 0f;
            _orbitGrowthSpeed = 0f;
        }

        public void ClearOwner()
        {
            _owner = null;
            // Hits taken afterwards reduce the clone's own health stat again.
            _damageTaker.HealthStat = _defaultHealthStat;
        }

        public void SetupOwner(BabaYagaBoss owner)
        {
            _owner = owner;
            // The owner doubles as the health stat, so every hit on any owned clone drains the
            // owner's shared health.
            _damageTaker.HealthStat = owner;
        }

        /// <summary>
        /// The empty override keeps the base handling from running when the clone leaves the scene,
        /// which FlyAway and the offscreen positions make it do.
        /// </summary>
        public override void OnMovedOutsideScene()
        {
        }

        public override void OnAttackBlock(DamageInfoEx attackInfo, AttackResult attackResult)
        {
            // A blocked down attack during Block resets the countdown to BlockDurationMax, so the
            // clone keeps blocking longer.
            if (attackInfo != null && attackInfo.IsDownAttack && _fsm.IsInState((byte)BabaYagaCloneStates.Block))
            {
                _localTimer = _owner.BlockDurationMax;
            }

            base.OnAttackBlock(attackInfo, attackResult);
        }

        public override bool Hurt(DamageInfo damageInfo)
        {
            // The base damage handling runs even for an unowned clone, but an unowned clone always
            // reports no hit.
            bool isHit = base.Hurt(damageInfo);

            if (_owner == null)
            {
                return false;
            }

            DamageInfoEx damageInfoEx = damageInfo as DamageInfoEx;

            if (isHit)
            {
                _owner.OnHurtClone(this);

                // Stagger is only played where CanPlayStaggerAnim allows; the state itself is not
                // changed here, except for the two cases below.
                if (CanPlayStaggerAnim)
                {
                    PlayAnimation("Stagger", false, 1f);
                }

                switch (_fsm.CurrentState)
                {
                    case 0:
                    {
                        // In idle, a down attack always leads to blocking; any other hit blocks
                        // when the random roll is at or below BlockChanceAfterHurt. For example, a
                        // chance of 0.3 and a roll of 0.25 block, and a roll of 0.4 does not.
                        if ((damageInfoEx != null && damageInfoEx.IsDownAttack)
                            || ParisMath.GetRandom(_owner.BehaviorRandomizer) <= _owner.BlockChanceAfterHurt)
                        {
                            _fsm.ChangeState((byte)BabaYagaCloneStates.Block);
                        }

                        break;
                    }
                    case (byte)BabaYagaCloneStates.Block:
                    {
                        // attacking again to interrupt blocking
                        _shouldStartAttackEarly = true;
                        // Leaving Block through idle also resets the shield height in StateBlock's
                        // Exit.
                        _fsm.ChangeState((byte)0);
                        break;
                    }
                }
            }

            return isHit;
        }

        /// <summary>
        /// UpdateOrbit glides the orbit centre toward this point; StartFlyAwayThenIdle jumps the
        /// centre straight to it.
        /// </summary>
        public void SetOrbitTarget(Vector3 pos)
        {
            _orbitTargetActive = true;
            _orbitTargetPosition = pos;
        }

        public void ClearOrbitTarget()
        {
            _orbitTargetActive = false;
        }

        /// <summary>
        /// The centre is placed at the current position with distance 0, so the clone spirals
        /// outward from where it stands toward OrbitRadius. With fastStart, rotation starts at full
        /// speed in the direction of the owner's OrbitDirection (only its sign is used); otherwise
        /// it starts from rest and accelerates.
        /// </summary>
        public void StartOrbiting(float angle, bool fastStart)
        {
            _orbitActive = true;

            _orbitAngle = angle;
            _orbitDistance = 0f;
            _orbitPosition = Position;
            _orbitAngleSpeed = (fastStart ? _owner.CirclingAttackRotationMaxSpeed : 0f)
                * Math.Sign(_owner.OrbitDirection);
            _orbitTargetInterpolateSpeed = 0f;
            _orbitGrowthSpeed = 0f;
        }

        public void StopOrbiting()
        {
            _orbitActive = false;
            // The centre is moved to the current position, so a later ResumeOrbiting starts
            // circling around here.
            _orbitPosition = Position;
        }

        /// <summary>
        /// Keeps the angle, distance and centre but zeroes all three speeds, so rotation, centre
        /// glide and radius growth ramp up again from rest.
        /// </summary>
        private void ResumeOrbiting()
        {
            _orbitActive = true;
            _orbitAngleSpeed = 0f;
            _orbitTargetInterpolateSpeed = 0f;
            _orbitGrowthSpeed = 0f;
        }

        public void WaitForOrders()
        {
            _fsm.ChangeState((byte)BabaYagaCloneStates.WaitForOrders);
        }

        public void StartIdle()
        {
            _fsm.ChangeState((byte)0);
        }

        /// <summary>
        /// Shared set-up for both transition kinds. It also clears the delay, so callers must set
        /// _transitionDelay after calling this (as the phase-1 attack paths do). Marks the clone
        /// as not ready on the next Tick.
        /// </summary>
        private void StartTransitionInner(Vector3 targetPosition, byte stateAfter)
        {
            _transitionStartPosition = Position;
            _transitionEndPosition = targetPosition;
            _transitionTimer = 0f;
            _transitionDelay = 0f;
            _transitionStateAfter = stateAfter;
            _transitionAwaitOthers = true;
            _justStartedMovingToReadyPosition = true;
        }

        private void StartTimedTransition(Vector3 targetPosition, float duration, byte stateAfter)
        {
            StartTransitionInner(targetPosition, stateAfter);
            _transitionDuration = duration;
            _transitionIsTimed = true;
            _fsm.ChangeState((byte)BabaYagaCloneStates.Transition);
        }

        private void StartSpeedTransition(Vector3 targetPosition, float accel, float maxSpeed, byte stateAfter)
        {
            StartTransitionInner(targetPosition, stateAfter);
            _transitionAccel = accel;
            _transitionMaxSpeed = maxSpeed;
            _transitionIsTimed = false;
            _fsm.ChangeState((byte)BabaYagaCloneStates.Transition);
        }

        /// <summary>
        /// A non-zero edge.X picks a side and keeps the target's Y; otherwise edge.Y picks the
        /// value for Y and keeps the target's X. Z is always 0. For a playfield 640x360, edge
        /// (-1,0) gives X = -80, edge (0,-1) gives Y = -80, and edge (0,1) gives Y = 280.
        /// </summary>
        private Vector3 GetOffscreenPosition(Vector2 edge, Vector3 targetPosition)
        {
            Vector2 playfield = Scene2d.Active.PlayfieldSize;
            if (edge.X != 0f)
            {
                return new Vector3(
                    (edge.X < 0f ? -OFFSCREEN_MARGIN : playfield.X + OFFSCREEN_MARGIN),
                    targetPosition.Y,
                    0f);
            }
            else
            {
                return new Vector3(
                    targetPosition.X,
                    (edge.Y < 0f ? -OFFSCREEN_MARGIN : playfield.Y - OFFSCREEN_MARGIN),
                    0f);
            }
        }

        /// <summary>
        /// The stored transition fields are read only when FlyAway reaches its final phase, so
        /// callers may still change them after this method has switched the state.
        /// </summary>
        private void StartFlyAwayInner(Vector3 teleportAfter, bool flip, Vector3 targetPosition, byte stateAfter)
        {
            // The clone leaves along its current orbit direction unless the caller replaces
            // _flyAwayDirection afterwards.
            _flyAwayDirection = ParisMath.Vector3FromAngle(_orbitAngle);
            _flyAwayPositionAfter = teleportAfter;
            _flyAwayHorizontalFlipAfter = flip;

            _transitionEndPosition = targetPosition;
            _transitionDuration = 0f;
            _transitionStateAfter = stateAfter;
            _transitionIsTimed = true;
            _transitionAwaitOthers = true;
            _justStartedMovingToReadyPosition = true;

            _fsm.ChangeState((byte)BabaYagaCloneStates.FlyAway);
        }

        private void StartFlyAwayThenTimedTransition(Vector3 teleportAfter, bool flip, Vector3 targetPosition, float duration, byte stateAfter)
        {
            StartFlyAwayInner(teleportAfter, flip, targetPosition, stateAfter);
            // The duration is set after the inner call, which reset it to 0.
            _transitionDuration = duration;
            _transitionIsTimed = true;
        }

        private void StartFlyAwayThenSpeedTransition(Vector3 teleportAfter, bool flip, Vector3 targetPosition, float accel, float maxSpeed, byte stateAfter)
        {
            StartFlyAwayInner(teleportAfter, flip, targetPosition, stateAfter);
            _transitionAccel = accel;
            _transitionMaxSpeed = maxSpeed;
            _transitionIsTimed = false;
            _fsm.ChangeState((byte)BabaYagaCloneStates.FlyAway);
        }

        /// <summary>
        /// Sends the clone back to its orbit slot after a special attack, ending in idle with
        /// orbiting resumed.
        /// </summary>
        private void StartFlyAwayThenIdle()
        {
            Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;
            Vector2 fieldCenter = playfieldSize / 2f;

            if (_owner.CurrentPhase == BabaYagaBoss.PhaseTypes.Healthy)
            {
                // in phase 1, position so they resume orbiting at the upper left corner
                _orbitAngle = (float)(Math.PI * 3f / 2f + ((_orbitAngleSpeed < 0f ? -1 : 1) * Math.PI / 4f));
            }
           
            Vector2 orbitDirection = ParisMath.Vector2FromAngle(_orbitAngle);

            // The return point lies on the full orbit circle, so orbiting resumes at full radius
            // with no spiral.
            _orbitDistance = _owner.OrbitRadius;

            // A pending orbit target becomes the centre at once rather than being glided toward.
            if (_orbitTargetActive)
            {
                _orbitPosition = _orbitTargetPosition;
            }

            Vector3 returnPos = _orbitPosition + ParisMath.ToVector3(orbitDirection) * _orbitDistance;

            if (_owner.CurrentPhase == BabaYagaBoss.PhaseTypes.Healthy)
            {
                // The clone faces the direction of its orbit slot during the approach.
                HorizontalFlipped = orbitDirection.X > 0f;

                StartSpeedTransition(
                    returnPos,
                    _owner.Phase1AttackReturnTransitionAccel,
                    _owner.Phase1AttackReturnTransitionMaxSpeed,
                    (byte)0);

                // Set after StartSpeedTransition, which clears it.
                _transitionDelay = _owner.Phase1AttackTransitionDelay;

                // For a speed transition this is the hold time after arriving within 4 units,
                // before the clone leaves Transition.
                _transitionDuration = _owner.Phase1AttackReturnTransitionRecovery;
            }
            else
            {
                // The teleport point lies far out along the orbit direction: the centre plus the
                // direction times the larger playfield side, for example 640 units on a 640x360
                // playfield. The clone then flies back in toward its slot from there.
                float destDist = Math.Max(playfieldSize.X, playfieldSize.Y);
                StartFlyAwayThenSpeedTransition(
                    ParisMath.ToVector3(orbitDirection * destDist) + _orbitPosition,
                    orbitDirection.X > 0f,
                    returnPos,
                    _owner.Phase2AttackReturnTransitionAccel,
                    _owner.Phase2AttackReturnTransitionMaxSpeed,
                    (byte)0);

                _transitionDuration = _owner.Phase2AttackReturnTransitionRecovery;
                // Each clone returns to orbiting on its own once it arrives, without waiting for
                // the others.
                _transitionAwaitOthers = false;

                // The exit direction is rebuilt from a fixed vector, mirrored by InvertFacing
                // according to which half of the playfield the clone is in. A random offset of up
                // to π/8 (22.5°) with a random sign is then added; a roll of 0.5 with the negative
                // sign, for example, turns the angle by -π/16.
                Vector3 dir = ParisMath.Vector3FromAngle(
                    ParisMath.Angle(
                        ParisMath.InvertFacing(
                            new Vector3(0.66f, -0.33f, 0f), // direction towards arena center
                                                            // hard correction of angle to make clones leave towards arena center
                            Position.X < fieldCenter.X))
                    +
                    (float)ParisMath.GetRandom(_owner.BehaviorRandomizer) * (float)(Math.PI / 8)
                    * (ParisMath.GetRandom(_owner.BehaviorRandomizer) < 0.5 ? -1 : 1)
                    );

                _flyAwayDirection = dir;
            }
        }

        /// <summary>
        /// Starts the clone's part of a boss phase change: it cannot be hurt, deals no contact
        /// damage, staggers while moving, and ends in WaitForOrders until the owner calls
        /// EndPhaseTransition.
        /// </summary>
        public void StartPhaseTransition(Vector3 targetPosition, float duration)
        {
            _shouldStartAttackEarly = false;
            _pestleAttackCooldown = 0f;

            CanBeHurt = false;
            _bodyDamageInfo.NullifyAttack();

            _phaseTransitionActive = true;
            StartTimedTransition(
                targetPosition,
                duration,
                (byte)BabaYagaCloneStates.WaitForOrders);
        }

        /// <summary>
        /// Undoes StartPhaseTransition. The full pestle cooldown keeps the clone from swinging the
        /// moment it becomes idle again.
        /// </summary>
        public void EndPhaseTransition()
        {
            CanBeHurt = true;
            _bodyDamageInfo.AttackID = Int32.MinValue;
            _pestleAttackCooldown = _owner.PestleAttackCooldownDuration;
            _phaseTransitionActive = false;

            StartIdle();
        }

        public void StartShroomAttack(Vector3 targetPosition, int direction)
        {
            _specialAttackDirection = direction;

            // Computed up front but used only in the second-phase branch: a point above the screen
            // at the target's X.
            Vector3 offscreenPos = GetOffscreenPosition(-Vector2.UnitY, targetPosition);

            // In the Healthy phase the clone flies straight to the target after the phase-1 delay.
            // Otherwise it leaves the screen, teleports above the target, and descends over a
            // fixed duration.
            if (_owner.CurrentPhase == BabaYagaBoss.PhaseTypes.Healthy)
            {
                StartSpeedTransition(
                    targetPosition,
                    _owner.Phase1AttackTransitionAccel,
                    _owner.Phase1AttackTransitionMaxSpeed,
                    (byte)BabaYagaCloneStates.ShroomAttack);

                // Set after StartSpeedTransition, which clears the delay.
                _transitionDelay = _owner.Phase1AttackTransitionDelay;
            }
            else
            {
                StartFlyAwayThenTimedTransition(
                    offscreenPos,
                    direction < 0,
                    targetPosition,
                    _owner.Phase2AttackAfterGoOffSideTransitionDuration,
                    (byte)BabaYagaCloneStates.ShroomAttack);
            }
        }

        public void StartStompAttack(Vector3 targetPosition)
        {
            // Only the first attack of a series (index 0) approaches the way the shroom attack
            // does. Later stomps reuse the clone's current spot after its rise-back.
            if (_owner.CurrentAttackIndex == 0)
            {
                if (_owner.CurrentPhase == BabaYagaBoss.PhaseTypes.Healthy)
                {
                    StartSpeedTransition(
                        targetPosition,
                        _owner.Phase1AttackTransitionAccel,
                        _owner.Phase1AttackTransitionMaxSpeed,
                        (byte)BabaYagaCloneStates.StompAttack);

                    _transitionDelay = _owner.Phase1AttackTransitionDelay;
                }
                else
                {
                    Vector3 offscreenPos = GetOffscreenPosition(-Vector2.UnitY, targetPosition);
                    StartFlyAwayThenTimedTransition(
                        offscreenPos,
                        false,
                        targetPosition,
                        _owner.Phase2AttackAfterGoOffSideTransitionDuration,
                        (byte)BabaYagaCloneStates.StompAttack);
                }
            }
            else
            {
                // An offscreen clone is moved to the target X first, so the timed move becomes a
                // purely vertical descent.
                if (!IsVisibleOnScreen)
                {
                    Position = Position.WithX(targetPosition.X);
                }

                // MortarStompRepeatTransitionSpeed is passed in as the duration of the timed move.
                StartTimedTransition(
                    targetPosition,
                    _owner.MortarStompRepeatTransitionSpeed,
                    (byte)BabaYagaCloneStates.StompAttack);
            }
        }

        public void StartDashAttack(Vector3 targetPosition, int direction)
        {
            _specialAttackDirection = direction;

            // A negative direction makes the clone enter from the right edge (playfield.X + 80)
            // facing flipped; otherwise it enters from the left edge at -80. There is no phase
            // check, so the dash always goes through FlyAway.
            Vector3 offscreenPos = GetOffscreenPosition(direction < 0 ? Vector2.UnitX : -Vector2.UnitX, targetPosition);

            StartFlyAwayThenTimedTransition(
                    offscreenPos,
                    direction < 0,
                    targetPosition,
                    _owner.Phase2AttackAfterGoOffSideTransitionDuration,
                    (byte)BabaYagaCloneStates.DashAttack);
        }

        /// <summary>
        /// Moves the clone along its orbit by setting the body speed needed to reach this tick's
        /// orbit point. It does nothing without an owner or while orbiting is off.
        /// </summary>
        private void UpdateOrbit(float deltaTime)
        {
            if (_owner == null || !_orbitActive)
            {
                return;
            }

            // interpolating to target
            if (_orbitTargetActive)
            {
                // The centre accelerates toward the target up to a maximum glide speed and snaps
                // onto it once within 3 units, which resets the glide speed.
                Vector3 diff = _orbitTargetPosition - _orbitPosition;
                // close enough, stop interpolating
                if (diff.Length() <= 3f)
                {
                    _orbitPosition = _orbitTargetPosition;
                    _orbitTargetInterpolateSpeed = 0f;
                }
                else
                {
                    _orbitTargetInterpolateSpeed = ParisMath.Clamp(
                        _orbitTargetInterpolateSpeed + _owner.CirclingAttackOrbitTargetInterpolateAccel * deltaTime,
                        0f,
                        _owner.CirclingAttackOrbitTargetInterpolateMaxSpeed);

                    _orbitPosition += Vector3.Normalize(diff) * _orbitTargetInterpolateSpeed * deltaTime;
                }
            }

            // orbiting angle
            _orbitAngle += _orbitAngleSpeed * deltaTime;
            _orbitAngleSpeed = ParisMath.Clamp(
                _orbitAngleSpeed + _owner.CirclingAttackRotationAccel * _owner.OrbitDirection * deltaTime,
                -_owner.CirclingAttackRotationMaxSpeed,
                _owner.CirclingAttackRotationMaxSpeed);

            // orbiting distance
            _orbitGrowthSpeed = ParisMath.Clamp(
                _orbitGrowthSpeed + _owner.CirclingAttackOrbitGrowthAccel * deltaTime,
                0f,
                _owner.CirclingAttackOrbitGrowthMaxSpeed);

            // The radius only moves while it is outside the threshold band around OrbitRadius, and
            // it is clamped so it cannot overshoot. Example: radius 100, threshold 5, distance 50,
            // growth 40/s and dt 0.5 step 50→70→90; at 96 the test 96+5 < 100 fails and the radius
            // stays at 96.
            if (_orbitDistance + _owner.CirclingAttackOrbitDistanceThreshold < _owner.OrbitRadius)
            {
                _orbitDistance += deltaTime * _orbitGrowthSpeed;

                if (_orbitDistance > _owner.OrbitRadius)
                {
                    _orbitDistance = _owner.OrbitRadius;
                }
            }
            else if (_orbitDistance - _owner.CirclingAttackOrbitDistanceThreshold > _owner.OrbitRadius)
            {
                _orbitDistance -= deltaTime * _orbitGrowthSpeed;

                if (_orbitDistance < _owner.OrbitRadius)
                {
                    _orbitDistance = _owner.OrbitRadius;
                }
            }

            // face player (interpolated)
            if (_target != null)
            {
                // During a pestle swing, turning stops once the hit frame is reached. The 4-unit
                // dead zone keeps the clone from flipping back and forth when the target is almost
                // directly above or below.
                if (!_fsm.IsInState((byte)BabaYagaCloneStates.PestleAttack)
                    || _pestleAttackTurningAllowed)
                {
                    float xDiff = Math.Abs(_target.Position.X - Position.X);

                    if (xDiff >= 4f)
                    {
                        Animator.HorizontalFlipped = _target.Position.X < Position.X;
                    }
                }
            }

            // The gap to the wanted orbit point is divided by dt to get a per-second speed that
            // covers it in this tick. For example, a gap of (6,0) at dt = 1/60 gives (360,0). A
            // zero dt yields zero speed instead of a division by zero.
            Vector3 dist = _orbitPosition + ParisMath.Vector3FromAngle(_orbitAngle) * _orbitDistance - Position;
            BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
            BodyComponent.Displacement.Speed = deltaTime > 0f ? dist / deltaTime : Vector3.Zero;
            BodyComponent.Displacement.Acceleration = deltaTime > 0f ? dist / deltaTime : Vector3.Zero;
        }

        public override void Tick(float deltaTime)
        {
            // Readiness is dropped at the start of the tick that follows the call which began a
            // new move.
            if (_justStartedMovingToReadyPosition)
            {
                _isInReadyPosition = false;
                _justStartedMovingToReadyPosition = false;
            }

            base.Tick(deltaTime);

            // Once a stagger finishes in a state that permits it, the clone goes back to "Idle";
            // during Block, StateBlock handles the switch instead.
            if (CanRevertStaggerAnim && Animator.CurrentAnimationName == "Stagger" && Animator.Finished)
            {
                PlayAnimation("Idle", false, 1f);
            }

            _pestleAttackCooldown -= deltaTime;
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if (messageName == "Attack")
            {
                // The pestle hit frame ends the window in which the clone may turn and stagger
                // mid-swing.
                _pestleAttackTurningAllowed = false;
            }
            else if (messageName == "Shoot")
            {
                // "Shoot" only spawns a shroom during ShroomAttack. The projectile starts at
                // anchor point 0 and falls along +Y with the owner's acceleration and speed cap,
                // facing the same way as the clone.
                if (_fsm.IsInState((byte)BabaYagaCloneStates.ShroomAttack))
                {
                    AudioManager.Singleton.PlaySound(_owner.ShroomDropSound);

                    BabaYagaShroomProjectile shroom = (BabaYagaShroomProjectile)GameObjectPoolManager.Singleton.SpawnObject(
                         "Boss\\Russia\\BabaYagaShroomProjectile",
                         GetAnchorPoint(0).ToVector3(),
                         true,
                         true);

                    shroom.Throw(
                        _owner.ShroomDropProjectileFallAccel * Vector3.UnitY,
                        Vector3.Zero,
                        _owner.ShroomDropProjectileFallMaxSpeed * Vector3.UnitY);

                    shroom.HorizontalFlipped = HorizontalFlipped;

                    // The drop interval in StateShroomAttack is measured from this shot.
                    _localTimer = 0f;
                    _shroomAttackCounter++;
                    _shroomAttackCurrentShotCompleted = true;
                }
            }
        }

        /// <summary>
        /// The strike box before any offset is Range.X wide and twice Range.Y tall, centred
        /// vertically. For Range (40,20) it is (0,-20,40,40) when facing right and (-40,-20,40,40)
        /// when facing left; OffsetExt then moves it by the given position.
        /// </summary>
        private Rectangle GetPestleAttackZone(Vector3 position)
        {
            return new Rectangle(
                (int)(IsFacingRight ? 0 : -_owner.PestleAttackRange.X),
                (int)-_owner.PestleAttackRange.Y,
                (int)_owner.PestleAttackRange.X,
                (int)(_owner.PestleAttackRange.Y * 2)
             ).OffsetExt(position);
        }

        /// <summary>
        /// Predicts where the clone will be on its orbit. The lookahead is added straight to the
        /// angle as radians in the direction of the current rotation sign: 0.3 puts the point 0.3
        /// rad (about 17°) ahead, whatever the actual rotation speed.
        /// </summary>
        private Vector3 GetEstimatedPosition(float lookaheadTime)
        {
            return _orbitPosition
                + ParisMath.Vector3FromAngle(
                    _orbitAngle + Math.Sign(_orbitAngleSpeed) * lookaheadTime)
                * _orbitDistance;
        }

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    // A stagger that is already playing is left to finish; Tick swaps it back to
                    // Idle afterwards.
                    if (Animator.CurrentAnimationName != "Stagger")
                    {
                        PlayAnimation("Idle", false, 1f);
                    }
                    break;
                }
                case FSM.StateStep.Execute:
                {
                    _target = GetTarget();

                    if (_target != null && _owner != null)
                    {
                        // Two predicted positions widen the window in which a target counts as in
                        // reach as the clone sweeps past it.
                        Rectangle attackZone = GetPestleAttackZone(GetEstimatedPosition(0.3f));
                        Rectangle attackZone2 = GetPestleAttackZone(GetEstimatedPosition(0.7f));
                        Rectangle targetZone = _target.BodyComponent.GetCollisionAtWorldPos();

                        if (_pestleAttackCooldown <= 0f)
                        {
                            if (attackZone.Intersects(targetZone) || attackZone2.Intersects(targetZone))
                            {
                                _fsm.ChangeState((byte)BabaYagaCloneStates.PestleAttack);
                            }
                        }
                    }

                    // Orbiting continues whether or not a target was found.
                    UpdateOrbit(deltaTime);
                    break;
                }
            }
        }

        /// <summary>
        /// A blockable melee swing made while the clone keeps orbiting; it returns to idle when the
        /// animation ends.
        /// </summary>
        private void StatePestleAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    PlayAnimation("Pestleattack", false, 1f);

                    _pestleAttackTurningAllowed = true;
                    _weaponDamageInfo.RefreshAttack(true);
                    _weaponDamageInfo.CanBeBlocked = true;
                    _weaponDamageInfo.Damage = _owner.PestleAttackDamage;
                    break;
                }
                case FSM.StateStep.Execute:
                {
                    UpdateOrbit(deltaTime);

                    if (Animator.Finished)
                    {
                        _fsm.ChangeState((byte)0);
                    }
                    break;
                }
                case FSM.StateStep.Exit:
                {
                    _weaponDamageInfo.NullifyAttack();
                    _weaponDamageInfo.CanBeBlocked = false;
                    // The cooldown starts when the swing ends for any reason, including being cut
                    // short by an ordered special attack.
                    _pestleAttackCooldown = _owner.PestleAttackCooldownDuration;
                    _pestleAttackTurningAllowed = false;
                    break;
                }
            }
        }

        private void StateBlock(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    // The raised shield lasts only while blocking and is lowered again in Exit.
                    _shieldHeight = ShieldHeight.High;

                    if (Animator.CurrentAnimationName != "Stagger")
                    {
                        PlayAnimation("Block", false, 1f);
                    }

                    // The block lasts a random time between BlockDurationMin and BlockDurationMax.
                    // A blocked down attack can reset the countdown, and any hit ends it at once
                    // through Hurt.
                    _localTimer = ParisMath.GetRandom(_owner.BehaviorRandomizer, _owner.BlockDurationMin, _owner.BlockDurationMax);
                    break;
                }
                case FSM.StateStep.Execute:
                {
                    _localTimer -= deltaTime;

                    if (Animator.Finished && Animator.CurrentAnimationName != "Blockloop")
                    {
                        PlayAnimation("Blockloop", false, 1f);
                    }

                    UpdateOrbit(deltaTime);

                    if (_localTimer <= 0f)
                    {
                        _fsm.ChangeState((byte)0);
                    }

                    break;
                }
                case FSM.StateStep.Exit:
                {
                    _shieldHeight = ShieldHeight.Low;
                    break;
                }
            }
        }

        /// <summary>
        /// Moves the clone to _transitionEndPosition and then enters _transitionStateAfter. Its
        /// parameters come from StartTimedTransition, StartSpeedTransition or FlyAway's final
        /// phase.
        /// </summary>
        private void StateTransition(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    PlayAnimation(_phaseTransitionActive ? "Stagger" : "Idle", false, 1f);

                    if (_transitionIsTimed)
                    {
                        // A timed transition writes Position directly, so physics displacement is
                        // switched off to keep it from interfering; Exit switches it back on.
                        BodyComponent.Displacement.Enabled = false;
                    }
                    else
                    {
                        BodyComponent.Displacement.ResetSpeed();
                    }

                    // A negative delay becomes 0, so the delay phase below still runs for at least
                    // one tick.
                    _transitionDelay = Math.Max(_transitionDelay, 0f);
                    _localTimer = 0f;
                    break;
                }
                case FSM.StateStep.Execute:
                {
                    // The tick on which the delay runs out only arms the motion, so movement
                    // begins on the next tick. A speed transition gets its acceleration aimed at
                    // the end point here; a zero vector is used when it is already there.
                    if (_transitionDelay >= 0f)
                    {
                        _transitionDelay -= deltaTime;

                        if (_transitionDelay < 0f && !_transitionIsTimed)
                        {
                            // speed transition start
                            Vector3 da = (_transitionEndPosition != Position ? Vector3.Normalize(_transitionEndPosition - Position) : Vector3.Zero);
                            BodyComponent.Displacement.MaxSpeed = _transitionMaxSpeed * da;
                            BodyComponent.Displacement.Speed = Vector3.Zero;
                            BodyComponent.Displacement.Acceleration = _transitionAccel * da;
                        }

                        break;
                    }

                    bool endTransition = false;

                    if (_transitionIsTimed)
                    {
                        _transitionTimer += deltaTime;

                        // Example: duration 2 and timer 0.5 give ratio 0.25, a quarter of the way.
                        // The ratio stays at 1 after arrival, so the end check is repeated on
                        // every later tick.
                        float ratio = ParisMath.Clamp(_transitionTimer / _transitionDuration, 0f, 1f);

                        Position = (
                            _transitionStartPosition * (1f - ratio)
                            + _transitionEndPosition * ratio);

                        endTransition = (ratio >= 1f);
                    }
                    else
                    {
                        // speed transition

                        Vector3 da = (_transitionEndPosition != Position ? Vector3.Normalize(_transitionEndPosition - Position) : Vector3.Zero);

                        // Within 4 units the clone stops and holds for _transitionDuration
                        // seconds. Until then the acceleration is re-aimed at the end point each
                        // tick, so it homes in even if pushed off course.
                        if ((_transitionEndPosition - Position).Length() < 4f)
                        {
                            BodyComponent.Displacement.ResetSpeed();

                            _localTimer += deltaTime;

                            if (_localTimer >= _transitionDuration)
                            {
                                endTransition = true;
                            }
                        }
                        else
                        {
                            BodyComponent.Displacement.MaxSpeed = _transitionMaxSpeed * da;
                            BodyComponent.Displacement.Acceleration = _transitionAccel * da;
                        }
                    }

                    if (endTransition)
                    {
                        // The clone snaps to the end and reports ready. When it must await others,
                        // it stays in this state, re-checking every tick, until the owner reports
                        // that all clones are ready.
                        _isInReadyPosition = true;
                        Position = _transitionEndPosition;

                        if (!_transitionAwaitOthers || _owner.IsAllInReadyPosition())
                        {
                            if (_transitionStateAfter == 0)
                            {
                                // Orbiting must be back on before idle runs, or UpdateOrbit would
                                // leave the clone standing still.
                                ResumeOrbiting();
                            }

                            _fsm.ChangeState(_transitionStateAfter);
                        }
                    }

                    break;
                }
                case FSM.StateStep.Exit:
                {
                    if (_transitionIsTimed)
                    {
                        BodyComponent.Displacement.Enabled = true;
                    }

                    BodyComponent.Displacement.ResetSpeed();
                    break;
                }
            }
        }

        /// <summary>
        /// Leaves the screen in three phases: a wait of Phase2AttackTransitionDelay, then
        /// acceleration along _flyAwayDirection until the clone is no longer visible, where it is
        /// teleported and re-faced; finally a recovery wait. After that it reports ready and, once
        /// every clone is ready, starts the stored transition.
        /// </summary>
        private void StateFlyAway(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    PlayAnimation("Idle", false, 1f);

                    _localTimer = 0f;
                    _stateStarting = true;
                    _stateEnding = false;

                    BodyComponent.Displacement.ResetSpeed();
                    break;
                }
                case FSM.StateStep.Execute:
                {
                    _localTimer += deltaTime;

                    if (_stateStarting)
                    {
                        if (_localTimer >= _owner.Phase2AttackTransitionDelay)
                        {
                            BodyComponent.Displacement.MaxSpeed = _flyAwayDirection * _owner.Phase2AttackGoOffSideMaxSpeed;
                            BodyComponent.Displacement.Speed = Vector3.Zero;
                            // The direction comes from MaxSpeed; the acceleration vector carries
                            // the same magnitude on X and Y.
                            BodyComponent.Displacement.Acceleration = new Vector3(_owner.Phase2AttackGoOffSideAccel, _owner.Phase2AttackGoOffSideAccel, 0f);

                            _stateStarting = false;
                            _localTimer = 0f;
                        }
                    }
                    else if (!_stateEnding)
                    {
                        if (!IsVisibleOnScreen)
                        {
                            BodyComponent.Displacement.ResetSpeed();
                            Position = _flyAwayPositionAfter;
                            HorizontalFlipped = _flyAwayHorizontalFlipAfter;

                            _stateEnding = true;
                            _localTimer = 0f;
                        }
                    }
                    else
                    {
                        if (_localTimer >= _owner.Phase2AttackGoOffSideRecovery)
                        {
                            _isInReadyPosition = true;

                            if (_owner.IsAllInReadyPosition())
                            {
                                // The duration and the await flag are saved because
                                // StartTransitionInner forces the await flag to true. Restoring
                                // them keeps the choices made earlier, such as the phase-2 return
                                // that does not wait for the others.
                                float duration = _transitionDuration;
                                bool awaitOthers = _transitionAwaitOthers;

                                if (_transitionIsTimed)
                                {
                                    StartTimedTransition(
                                        _transitionEndPosition,
                                        duration,
                                        _transitionStateAfter);
                                }
                                else
                                {
                                    StartSpeedTransition(
                                        _transitionEndPosition,
                                        _transitionAccel,
                                        _transitionMaxSpeed,
                                        _transitionStateAfter);
                                }

                                _transitionDuration = duration;
                                _transitionAwaitOthers = awaitOthers;
                            }
                        }
                    }
                    break;
                }
                case FSM.StateStep.Exit:
                {
                    BodyComponent.Displacement.ResetSpeed();
                    break;
                }
            }
        }

        /// <summary>
        /// Flies horizontally in the facing direction and drops a shroom per "Drop" animation.
        /// After ShroomDropCount shots and ShroomDropEndRecovery seconds it returns to orbit
        /// through StartFlyAwayThenIdle. With a count of 3, for example, the third shot makes the
        /// counter 3 and the next phase is recovery.
        /// </summary>
        private void StateShroomAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    _localTimer = 0f;
                    _shouldStartAttackEarly = false;
                    
                    _stateStarting = true;
                    HorizontalFlipped = _specialAttackDirection < 0;
                    _shroomAttackCounter = 0;
                    _shroomAttackCurrentShotCompleted = false;

                    BodyComponent.Displacement.ResetSpeed();
                    break;
                }
                case FSM.StateStep.Execute:
                {
                    _localTimer += deltaTime;

                    if (_stateStarting)
                    {
                        if (_localTimer >= _owner.ShroomDropStartWait)
                        {
                            _localTimer = 0f;
                            _stateStarting = false;

                            PlayAnimation("Drop", false, 1f);

                            // Speed is set straight to the cap with no acceleration, so the flight
                            // runs at constant speed until StateFlyAway's Enter resets it.
                            BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(_owner.ShroomDropFlyingSpeed * Vector3.UnitX, IsFacingRight);
                            BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;
                            BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        }
                    }
                    else if (_shroomAttackCurrentShotCompleted)
                    {
                        if (Animator.Finished)
                        {
                            PlayAnimation("Idle", false, 1f);
                        }

                        if (_shroomAttackCounter < _owner.ShroomDropCount)
                        {
                            if (_localTimer >= _owner.ShroomDropInterval)
                            {
                                PlayAnimation("Drop", false, 1f);

                                _shroomAttackCurrentShotCompleted = false;
                            }
                        }
                        else
                        {
                            if (_localTimer >= _owner.ShroomDropEndRecovery)
                            {
                                StartFlyAwayThenIdle();
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Falls onto the target area dealing unblockable damage through both weapon and body,
        /// bounces on landing, and after MortarStompLandRecovery moves on to PostStompRiseBack. The
        /// damage value depends on the owner's phase.
        /// </summary>
        private void StateStompAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    _localTimer = 0f;
                    _shouldStartAttackEarly = false;

                    _stateStarting = true;
                    _stateEnding = false;

                    BodyComponent.Displacement.ResetSpeed();

                    _weaponDamageInfo.RefreshAttack(false);
                    _weaponDamageInfo.CanBeBlocked = false;
                    _weaponDamageInfo.Damage = (_owner.CurrentPhase == BabaYagaBoss.PhaseTypes.Healthy
                        ? _owner.MortarStompDamage
                        : _owner.StompTrioDamage);
                    _weaponDamageInfo.AttackID = Int32.MinValue;

                    _bodyDamageInfo.Damage = _weaponDamageInfo.Damage;
                    _owner.OnMortarStompStart();
                    break;
                }
                case FSM.StateStep.Execute:
                {
                    _localTimer += deltaTime;

                    if (_stateStarting)
                    {
                        if (_localTimer >= _owner.MortarStompStartWait)
                        {
                            _stateStarting = false;
                            PlayAnimation("StompAntic", false, 1f);

                            // Displacement is switched on again because it may still be off if a
                            // timed transition ran just before. Tile collision is enabled only for
                            // this fall, so HasCollidedWithPlayfieldOnY can detect the landing.
                            BodyComponent.Displacement.Enabled = true;
                            BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * _owner.MortarStompMaxSpeed;
                            BodyComponent.Displacement.Speed = Vector3.Zero;
                            BodyComponent.Displacement.Acceleration = Vector3.UnitY * _owner.MortarStompAccel;

                            BodyComponent.CollideWithTiles = PlayfieldFlag.X | PlayfieldFlag.Y;
                            FaceTarget();
                        }
                    }
                    else if (!_stateEnding)
                    {
                        if (Animator.Finished && Animator.CurrentAnimationName != "Stomp")
                        {
                            PlayAnimation("Stomp", false, 1f);
                        }

                        if (BodyComponent.HasCollidedWithPlayfieldOnY)
                        {
                            // save stabbing spot
                            _owner.OnMortarStompLand();

                            PlayAnimation("StompAntic", false, 1f);

                            // Only the Y speed is replaced; the bounce reuses the StompAntic
                            // animation.
                            BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithY(_owner.MortarStompBounceImpulse);
                            _stateEnding = true;
                            _localTimer = 0f;
                        }
                    }
                    else
                    {
                        if (_localTimer >= _owner.MortarStompLandRecovery)
                        {
                            _fsm.ChangeState((byte)BabaYagaCloneStates.PostStompRiseBack);
                        }
                    }

                    break;
                }
                case FSM.StateStep.Exit:
                {
                    _weaponDamageInfo.NullifyAttack();
                    _weaponDamageInfo.CanBeBlocked = false;
                    // Contact damage goes back to BodyDamage and tile collision is switched off
                    // again, whatever sub-phase the stomp ended in.
                    _bodyDamageInfo.Damage = BodyDamage;
                    BodyComponent.CollideWithTiles = PlayfieldFlag.None;

                    break;
                }
            }
        }

        /// <summary>
        /// Moves along Y back to MortarStompRiseBackY, reports ready after a recovery time, and
        /// once every clone is ready either waits for the next stomp or returns to orbit.
        /// </summary>
        private void StatePostStompRiseBack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    _localTimer = 0f;

                    BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * _owner.MortarStompRiseBackMaxSpeed;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.Acceleration = Vector3.UnitY * _owner.MortarStompRiseBackAccel;

                    // Readiness drops on the next Tick, so the owner cannot see this clone as
                    // ready while it is still rising.
                    _justStartedMovingToReadyPosition = true;
                    _stateEnding = false;
                    break;
                }
                case FSM.StateStep.Execute:
                {
                    // The target height counts as reached at or above it (smaller Y). A negative
                    // target also counts as reached once the clone is off screen, and the clone is
                    // then snapped to it. After the snap the test stays true on every tick.
                    if (Position.Y <= _owner.MortarStompRiseBackY
                        || (_owner.MortarStompRiseBackY < 0 && !IsVisibleOnScreen))
                    {
                        BodyComponent.Displacement.ResetSpeed();
                        Position = Position.WithY(_owner.MortarStompRiseBackY);
                        _stateEnding = true;
                    }

                    if (_stateEnding)
                    {
                        _localTimer += deltaTime;

                        if (_localTimer >= _owner.MortarStompRiseBackRecovery)
                        {

                            _isInReadyPosition = true;

                            if (_owner.IsAllInReadyPosition())
                            {
                                // More attacks remain while the index is below total - 1. With a
                                // total of 3, indices 0 and 1 wait for orders and index 2 returns
                                // to orbit.
                                if (_owner.CurrentAttackIndex < _owner.CurrentAttackTotal - 1)
                                {
                                    _fsm.ChangeState((byte)BabaYagaCloneStates.WaitForOrders);
                                }
                                else
                                {
                                    StartFlyAwayThenIdle();
                                }
                            }
                        }
                    }
                    break;
                }
                case FSM.StateStep.Exit:
                {
                    BodyComponent.Displacement.ResetSpeed();
                    break;
                }
            }
        }

        /// <summary>
        /// Deliberately does nothing: the clone does not orbit and stays where the previous state
        /// left it until the owner calls a Start* method, StartIdle or EndPhaseTransition.
        /// </summary>
        private void StateWaitForOrders(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    break;
                }
                case FSM.StateStep.Execute:
                {
                    break;
                }
                case FSM.StateStep.Exit:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// An unblockable horizontal dash across the playfield. The clone waits DashTrioStartWait,
        /// plays DashAntic and then accelerates in the facing direction. It stops near the far edge
        /// and, after DashTrioEndRecovery, waits for orders or returns to orbit the way the stomp
        /// does.
        /// </summary>
        private void StateDashAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    _localTimer = 0f;
                    _shouldStartAttackEarly = false;

                    _stateStarting = true;
                    _stateEnding = false;

                    BodyComponent.Displacement.ResetSpeed();

                    _weaponDamageInfo.RefreshAttack(false);
                    _weaponDamageInfo.CanBeBlocked = false;
                    _weaponDamageInfo.Damage = _owner.DashTrioDamage;
                    _weaponDamageInfo.AttackID = Int32.MinValue;

                    _bodyDamageInfo.Damage = _weaponDamageInfo.Damage;
                    AudioManager.Singleton.PlaySound(_owner.FallWarningSound);
                    break;
                }
                case FSM.StateStep.Execute:
                {
                    _localTimer += deltaTime;

                    if (_stateStarting)
                    {
                        // PlayAnimation is only called while a different animation is current, so
                        // DashAntic is started once and then left to finish.
                        if (Animator.CurrentAnimationName == "DashAntic")
                        {
                            // once dash antic finishes, start dashing
                            if (Animator.Finished)
                            {
                                _stateStarting = false;

                                // The direction comes from the mirrored MaxSpeed; the acceleration
                                // is given along +X.
                                BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(_owner.DashTrioMaxSpeed * Vector3.UnitX, IsFacingRight);
                                BodyComponent.Displacement.Speed = Vector3.Zero;
                                BodyComponent.Displacement.Acceleration = _owner.DashTrioAccel * Vector3.UnitX;
                            }
                        }
                        else
                        {
                            // idle and face dash direction before dash antic
                            if (_localTimer >= _owner.DashTrioStartWait)
                            {
                                PlayAnimation("DashAntic", false, 1f);
                            }
                        }
                    }
                    else if (!_stateEnding)
                    {
                        float playfieldX = Scene2d.Active.PlayfieldSize.X;

                        if (Animator.Finished && Animator.CurrentAnimationName != "DashLoop")
                        {
                            PlayAnimation("DashLoop", false, 1f);
                        }

                        // toward left
                        if (!IsFacingRight && Position.X <= _owner.DashTrioStopMarginX)
                        {
                            BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                            _stateEnding = true;
                            _localTimer = 0f;
                        }

                        // toward right
                        if (IsFacingRight && Position.X >= playfieldX - _owner.DashTrioStopMarginX)
                        {
                            BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                            _stateEnding = true;
                            _localTimer = 0f;
                        }
                    }
                    else
                    {
                        if (_localTimer >= _owner.DashTrioEndRecovery)
                        {
                            if (_owner.CurrentAttackIndex < _owner.CurrentAttackTotal - 1)
                            {
                                _fsm.ChangeState((byte)BabaYagaCloneStates.WaitForOrders);
                            }
                            else
                            {
                                StartFlyAwayThenIdle();
                            }
                        }
                    }

                    break;
                }
                case FSM.StateStep.Exit:
                {
                    _weaponDamageInfo.NullifyAttack();
                    _weaponDamageInfo.CanBeBlocked = false;
                    _bodyDamageInfo.Damage = BodyDamage;
                    break;
                }
            }
        }

        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    // When the previous state is 1, Enter returns before base.StateDying runs for
                    // that step and without killing the owner.
                    if (_fsm.PreviousState == 1)
                    {
                        return;
                    }

                    if (Owner != null)
                    {
                        // An owned clone's death kills the owner as well.
                        Owner.Kill();
                    }

                    break;
                }
            }

            base.StateDying(stateStep, deltaTime);
        }
    }
}
