/*
 * Drives one summoned hand through a state machine. It waits its turn, shows a warning below the
 * surface, rises, sweeps sideways, then sinks and deactivates. A player it hits while rising or
 * sweeping is grappled until he is no longer grappled; the hand then sinks too. The owning
 * CharonBoss supplies every timing, offset, speed and sound, so SetupOwner must run before the
 * hand's states tick. A single _localTimer is reused by every state: it counts down in Wait and
 * Warning and counts up in Rise, Sweep, Grapple and Fall. Charon reads IsGrapplingAndReadyForBoss
 * from that count.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Scene;
using Paris.Game.Actor.Platforms;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
    /// <summary>
    /// One of the hands Charon summons from the water: after its turn comes it shows a warning,
    /// rises through the bridge (or beside the boat), sweeps and sinks again. A player it touches
    /// is grappled until he mashes free, the time runs out or Charon strikes. Its timings are the
    /// owner's HandAttack* settings.
    /// </summary>
    public class CharonHand : Enemy
    {
        public enum HandTypes
        {
            Edge,
            Middle
        }

        private enum CharonHandStates
        {
            /// <summary>
            /// Numbering starts at EnemyStates.Count so these states follow the base Enemy states
            /// instead of sharing their byte values in the FSM.
            /// </summary>
            Wait = EnemyStates.Count,
            Warning,
            Rise,
            Sweep,
            Grapple,
            Fall
        }

        private CharonBoss _owner;
        private HandTypes _handType;
        /// <summary>
        /// The player this hand is holding, or null. Every way out of a grapple clears it.
        /// </summary>
        private Player _grappledPlayer;
        /// <summary>
        /// Spawn position below the screen. Wait returns the hand there, and Fall sinks back to its
        /// Y.
        /// </summary>
        private Vector3 _hiddenPosition;
        /// <summary>
        /// Top of the rise: the spawn X at the bridge surface, or at the boat's surface when the
        /// hand is under the boat.
        /// </summary>
        private Vector3 _raisedPosition;
        private Vector3 _fallStart;
        /// <summary>
        /// Y at which the warning shows and from which the rise starts: the surface Y plus the
        /// bridge or boat warning offset.
        /// </summary>
        private float _warningY;

        public CharonHand()
        {
            _canThink = false;
        }

        public HandTypes HandType
        {
            get { return _handType; }
        }

        /// <summary>Still on its way up (waiting its turn, warning or rising).</summary>
        public bool IsRising
        {
            get
            {
                return _fsm.IsInState((byte)CharonHandStates.Wait) || _fsm.IsInState((byte)CharonHandStates.Warning)
                    || _fsm.IsInState((byte)CharonHandStates.Rise);
            }
        }

        /// <summary>Holds a player long enough for Charon to come and strike.</summary>
        public bool IsGrapplingAndReadyForBoss
        {
            get
            {
                // In Grapple, _localTimer counts up from 0 at StateStart. This turns true once the
                // hand has held the player for HandAttackGrappleBossInterventionDelay seconds.
                return _fsm.IsInState((byte)CharonHandStates.Grapple) && _owner != null
                    && _localTimer >= _owner.HandAttackGrappleBossInterventionDelay;
            }
        }

        public override bool SpawnDefaultVFXOnDeath
        {
            get { return false; }
        }

        /// <summary>A hand waits and sinks below the canal's bottom: it is not a fall to its death.</summary>
        public override void OnMovedOutsideScene()
        {
        }

        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateWait));
            _fsm.AddState(new FSM.State(StateWarning));
            _fsm.AddState(new FSM.State(StateRise));
            _fsm.AddState(new FSM.State(StateSweep));
            _fsm.AddState(new FSM.State(StateGrapple));
            _fsm.AddState(new FSM.State(StateFall));
        }

        public override void Reset()
        {
            base.Reset();
            _grappledPlayer = null;
            // A hand can only be hurt from the start of Rise until Fall begins.
            CanBeHurt = false;
            if (BodyComponent != null)
            {
                // With displacement off, the hand moves only by the positions its states set.
                BodyComponent.Displacement.Enabled = false;
            }
        }

        /// <summary>
        /// Called by Charon right after spawning the hand (below the screen): the order is its
        /// turn, each turn later by HandAttackExtraDelayPerHand.
        /// </summary>
        public void SetupOwner(CharonBoss owner, HandTypes handType, int order)
        {
            _owner = owner;
            _handType = handType;
            // Must run after the hand is placed at its spawn point, because the current position
            // is recorded as the hidden position.
            _hiddenPosition = Position;

            // Bridge surface, measured up from the playfield's bottom. For example, a height of
            // 540 and an offset of 100 give a surface Y of 440.
            float surfaceY = Scene2d.Active.PlayfieldSize.Y - owner.HandAttackBridgeOffsetY;
            float warningOffset = owner.HandAttackWarningBridgeOffsetY;
            CharonBoat boat = Scene2d.Active.GetGameObjectsOfType<CharonBoat>().FirstOrDefault();
            if (boat != null && boat.BodyComponent != null)
            {
                Rectangle boatRect = boat.BodyComponent.GetCollisionAtWorldPos();
                // The hand counts as under the boat when its X lies within the boat's collision
                // rectangle widened by HandAttackBoatOffsetY on each side. Its surface is then the
                // boat's top plus that same offset.
                if (Position.X >= boatRect.Left - owner.HandAttackBoatOffsetY && Position.X <= boatRect.Right + owner.HandAttackBoatOffsetY)
                {
                    surfaceY = boatRect.Top + owner.HandAttackBoatOffsetY;
                    warningOffset = owner.HandAttackWarningBoatOffsetY;
                }
            }
            _raisedPosition = new Vector3(Position.X, surfaceY, 0f);

            // Edge hands on the right half of the playfield are mirrored. For example, with a
            // width of 960, an edge hand at X 700 is flipped and one at X 200 is not.
            HorizontalFlipped = _handType == HandTypes.Edge && Position.X > Scene2d.Active.PlayfieldSize.X / 2f;
            // Wait counts this down, so turns are staggered. With HandAttackExtraDelayPerHand 0.5,
            // the hand of order 2 waits 1 s and order 0 shows its warning on the first tick.
            _localTimer = order * owner.HandAttackExtraDelayPerHand;
            _warningY = surfaceY + warningOffset;
            _fsm.ChangeState((byte)CharonHandStates.Wait);
        }

        /// <summary>Charon stops the attack: a held player is let go and the hand sinks.</summary>
        public void CancelAttack()
        {
            // Lets go first, so a held player is freed even if the hand is already sinking or
            // dying.
            ReleasePlayer();
            // A hand already sinking or dying is left alone, so an earlier Fall is not entered
            // again.
            if (!_fsm.IsInState((byte)CharonHandStates.Fall) && !IsInStateDyingOrDead)
            {
                _fsm.ChangeState((byte)CharonHandStates.Fall);
            }
        }

        private void ReleasePlayer()
        {
            if (_grappledPlayer != null)
            {
                _grappledPlayer.StopGrappledState();
                _grappledPlayer = null;
            }
        }

        public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
            base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);

            Player player = victim as Player;
            // Only a clean hit during Rise or Sweep grapples. A dead player, or one already
            // grappled by another hand, is not caught.
            if (_owner != null && player != null && attackResult != null && attackResult.Result == AttackResult.Outcome.Hit
                && (_fsm.IsInState((byte)CharonHandStates.Rise) || _fsm.IsInState((byte)CharonHandStates.Sweep))
                && !player.IsDead && !player.IsGrappled)
            {
                _grappledPlayer = player;
                // The damage per interval, mash limit and time limit of the grapple all come from
                // the owner.
                player.StartGrappledState(this, _owner.HandAttackGrappleDamageAmount, _owner.HandAttackGrappleDamageInterval,
                    _owner.HandAttackGrappleMashLimit, _owner.HandAttackGrappleTimeLimit);
                _fsm.ChangeState((byte)CharonHandStates.Grapple);
            }
        }

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            // A hand is only ever out as part of Charon's attack.
        }

        private void StateWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    // Holds the hand hidden, and harmless, until its turn comes.
                    Position = _hiddenPosition;
                    CanDoDamage = false;
                    break;
                case StateTick:
                    _localTimer -= deltaTime;
                    if (_localTimer <= 0f)
                    {
                        _fsm.ChangeState((byte)CharonHandStates.Warning);
                    }
                    break;
            }
        }

        private void StateWarning(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    // Jumps the hand to the warning height at its rise X. Rise then starts from
                    // this same point.
                    Position = new Vector3(_raisedPosition.X, _warningY, 0f);
                    PlayAnimation("Warning");
                    _localTimer = _owner.HandAttackWarningDuration;
                    break;
                case StateTick:
                    _localTimer -= deltaTime;
                    if (_localTimer <= 0f)
                    {
                        _fsm.ChangeState((byte)CharonHandStates.Rise);
                    }
                    break;
            }
        }

        private void StateRise(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    PlayAnimation("Rise");
                    AudioManager.Singleton.PlaySound(_owner.HandRiseSound);
                    // From here until Fall starts, the hand can hit and grapple players and can be
                    // hurt.
                    CanDoDamage = true;
                    CanBeHurt = true;
                    _localTimer = 0f;
                    break;
                case StateTick:
                    _localTimer += deltaTime;
                    // t runs from 0 to 1 over HandAttackRiseDuration. A duration of 0 or less
                    // makes t 1 at once, so the hand snaps to the surface and sweeps on the next
                    // state. For example, with a duration of 0.4 s, 0.1 s in gives t = 0.25.
                    float t = _owner.HandAttackRiseDuration > 0f ? MathHelper.Clamp(_localTimer / _owner.HandAttackRiseDuration, 0f, 1f) : 1f;
                    Position = Vector3.Lerp(new Vector3(_raisedPosition.X, _warningY, 0f), _raisedPosition, t);
                    if (t >= 1f)
                    {
                        _fsm.ChangeState((byte)CharonHandStates.Sweep);
                    }
                    break;
            }
        }

        private void StateSweep(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    PlayAnimation("Sweep");
                    _localTimer = 0f;
                    break;
                case StateTick:
                    _localTimer += deltaTime;
                    if (_localTimer >= _owner.HandAttackSweepDelay)
                    {
                        // Edge hands sweep in towards the middle of the arena; the others go for
                        // the nearest player.
                        float targetX = Scene2d.Active.PlayfieldSize.X / 2f;
                        if (_handType == HandTypes.Middle)
                        {
                            Player target = GetTarget();
                            if (target != null)
                            {
                                targetX = target.Position.X;
                            }
                        }
                        // Speed ramps up from 0 at HandAttackSweepDelay by HandAttackSweepAccel
                        // per second, capped at HandAttackSweepMaxSpeed. For example, accel 400
                        // and max 300 give 100 px/s 0.25 s after the delay and 300 from 0.75 s on.
                        float speed = Math.Min(_owner.HandAttackSweepMaxSpeed, _owner.HandAttackSweepAccel * (_localTimer - _owner.HandAttackSweepDelay));
                        // The step is never longer than the distance left, so the hand stops on
                        // targetX instead of passing it. A Middle hand follows its target as that
                        // target moves.
                        float step = Math.Sign(targetX - Position.X) * Math.Min(speed * deltaTime, Math.Abs(targetX - Position.X));
                        Position = new Vector3(Position.X + step, Position.Y, Position.Z);
                    }
                    // The sweep lasts HandAttackSweepDelay + HandAttackSweepDuration seconds from
                    // StateStart, whether or not the target was reached.
                    if (_localTimer >= _owner.HandAttackSweepDelay + _owner.HandAttackSweepDuration)
                    {
                        _fsm.ChangeState((byte)CharonHandStates.Fall);
                    }
                    break;
            }
        }

        private void StateGrapple(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    PlayAnimation("Grab");
                    // A held player is not hit again by the hand's attack box. Damage now comes
                    // through the grappled state started in OnAttackOutcome.
                    CanDoDamage = false;
                    _localTimer = 0f;
                    break;
                case StateTick:
                    _localTimer += deltaTime;
                    // The player breaks free by mashing, or is let go when the grapple time ends.
                    if (_grappledPlayer == null || !_grappledPlayer.IsGrappled)
                    {
                        // The player has already left his grappled state here. Clearing the
                        // reference first keeps StateEnd's ReleasePlayer from calling
                        // StopGrappledState on him a second time.
                        _grappledPlayer = null;
                        _fsm.ChangeState((byte)CharonHandStates.Fall);
                    }
                    break;
                case StateEnd:
                    // Any way out of Grapple, including dying or CancelAttack, frees the held
                    // player.
                    ReleasePlayer();
                    break;
            }
        }

        private void StateFall(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    PlayAnimation("Fall");
                    CanDoDamage = false;
                    CanBeHurt = false;
                    // Sinks from wherever the hand is: the surface, a point along the sweep, or
                    // the warning height when cancelled early.
                    _fallStart = Position;
                    _localTimer = 0f;
                    break;
                case StateTick:
                    _localTimer += deltaTime;
                    float t = _owner.HandAttackFallDuration > 0f ? MathHelper.Clamp(_localTimer / _owner.HandAttackFallDuration, 0f, 1f) : 1f;
                    // Only Y changes, from the start of the fall down to the hidden Y. A
                    // HandAttackFallDuration of 0 or less sinks the hand in one tick.
                    Position = Vector3.Lerp(_fallStart, new Vector3(_fallStart.X, _hiddenPosition.Y, _fallStart.Z), t);
                    if (t >= 1f)
                    {
                        // Deactivating is the hand's end. Nothing here sends it back to Wait.
                        Active = false;
                    }
                    break;
            }
        }

        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            if (stateStep == StateStart)
            {
                // Frees a held player as soon as the hand starts dying, before the base dying
                // behaviour runs.
                ReleasePlayer();
            }
            base.StateDying(stateStep, deltaTime);
        }
    }
}
