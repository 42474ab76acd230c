/*
 * Runs a player-triggered shuttle on the base platform's trip helpers through a four-state
 * machine. Waiting polls the body's linked children for a Player. Moving starts the outward trip
 * with SetDirection, brakes when ShouldDecelerate says so and snaps to the far end. Arrived counts
 * MoveBackDelay down only while nobody is aboard. MovingBack returns at the back speed and
 * acceleration, snaps to _origin and waits again. Reset always drops the machine into Waiting,
 * after the base reset has stopped the body.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.System.FSM;

namespace Paris.Game.Actor.Platforms
{
    /// <summary>
    /// A platform that carries a player: it sets off when one lands on it, goes MoveDistance
    /// towards MoveDirection, and MoveBackDelay after the player has stepped off it goes back to
    /// its start (at MoveBackSpeed). With ChangeDirectionOnPlayerLanding, a player landing on it
    /// on its way back sends it forward again.
    /// </summary>
    public class TransporterPlatform : Platform
    {
        /// <summary>
        /// Cast to byte when passed to _fsm. AddStates registers the handlers in the same order as
        /// these values.
        /// </summary>
        protected enum States
        {
            Waiting,
            Moving,
            Arrived,
            MovingBack
        }

        /// <summary>
        /// Countdown for Arrived. It is loaded on entry and reloaded on every tick a player is
        /// aboard.
        /// </summary>
        private float _timer;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time at the end, once empty, before going back")]
        public float MoveBackDelay { get; set; } = 1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("Played while the platform moves")]
        public AnimationID AnimationMoving { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("A player landing on it while it goes back sends it forward again")]
        public bool ChangeDirectionOnPlayerLanding { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Acceleration on the way back (0: full speed at once)")]
        public float MoveBackAcceleration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID MoveBackSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Speed on the way back")]
        public float MoveBackSpeed { get; set; } = 64f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID MoveSound { get; set; } = new SoundID();

        public override void Init()
        {
            base.Init();
            // Bound the same way the base binds Animation in its Init.
            AnimationMoving.Source = Animator;
        }

        protected override void AddStates()
        {
            // Called first so any states the base adds come before these four.
            base.AddStates();
            _fsm.AddState(StateWaiting);
            _fsm.AddState(StateMoving);
            _fsm.AddState(StateArrived);
            _fsm.AddState(StateMovingBack);
        }

        public override void Reset()
        {
            base.Reset();
            _fsm.SetState((byte)States.Waiting);
        }

        private bool IsPlayerOnBoard()
        {
            // Children are linked because the base Reset sets LinkWithCollidedObjects. Any other
            // kind of object riding along is ignored.
            foreach (RigidBody child in BodyComponent.LinkedChildren)
            {
                if (child.Owner is Player)
                {
                    return true;
                }
            }
            return false;
        }

        private void PlayIdleAnimation()
        {
            // With no id set, the current animation keeps playing.
            if (!Animation.IsEmpty)
            {
                Animator.CurrentAnimationID = Animation.GetAnimID();
            }
        }

        private void PlayMovingAnimation()
        {
            // Same rule: an empty id leaves the animation unchanged.
            if (!AnimationMoving.IsEmpty)
            {
                Animator.CurrentAnimationID = AnimationMoving.GetAnimID();
            }
        }

        private void Stop(Vector3 at)
        {
            // Speed and top speed are zeroed and the position is snapped to the exact end,
            // dropping any overshoot from the last tick. Acceleration is left for the next
            // SetDirection to overwrite.
            BodyComponent.Displacement.Speed = Vector3.Zero;
            BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
            _isDecelerating = false;
            Position = at;
        }

        protected void StateWaiting(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayIdleAnimation();
                    break;
                case FSM.StateStep.Tick:
                    // Checked every tick, so the trip starts on the first tick a player is linked.
                    if (IsPlayerOnBoard())
                    {
                        _fsm.ChangeState((byte)States.Moving);
                    }
                    break;
            }
        }

        protected void StateMoving(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayMovingAnimation();
                    AudioManager.Singleton.PlaySound(MoveSound);
                    // Always starts from the current position. Entering from MovingBack therefore
                    // sends it outward again, with the remaining distance measured to the far end.
                    SetDirection(MoveDirection, MoveSpeed, MoveAcceleration);
                    break;
                case FSM.StateStep.Tick:
                    if (ShouldDecelerate())
                    {
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        _isDecelerating = true;
                    }
                    if (IsDestinationReached())
                    {
                        // Snaps to the far end even when braking stopped a little short of it.
                        Stop(_origin + ToVector(MoveDirection) * MoveDistance);
                        _fsm.ChangeState((byte)States.Arrived);
                    }
                    break;
            }
        }

        protected void StateArrived(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayIdleAnimation();
                    _timer = MoveBackDelay;
                    break;
                case FSM.StateStep.Tick:
                    // The delay starts over while someone is still on board.
                    if (IsPlayerOnBoard())
                    {
                        _timer = MoveBackDelay;
                    }
                    else
                    {
                        // Example: MoveBackDelay 1 with ticks of 0.25 leaves on the fourth empty
                        // tick. A delay of 0 or less leaves on the first empty tick.
                        _timer -= deltaTime;
                        if (_timer <= 0f)
                        {
                            _fsm.ChangeState((byte)States.MovingBack);
                        }
                    }
                    break;
            }
        }

        protected void StateMovingBack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayMovingAnimation();
                    AudioManager.Singleton.PlaySound(MoveBackSound);
                    // The reversed direction makes IsCurrentDirectionAwayFromOrigin false, so the
                    // remaining distance is now measured to _origin.
                    SetDirection(GetReverseDirection(MoveDirection), MoveBackSpeed, MoveBackAcceleration);
                    break;
                case FSM.StateStep.Tick:
                    // The break skips the braking and arrival checks on the tick the machine turns
                    // round.
                    if (ChangeDirectionOnPlayerLanding && IsPlayerOnBoard())
                    {
                        _fsm.ChangeState((byte)States.Moving);
                        break;
                    }
                    if (ShouldDecelerate())
                    {
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        _isDecelerating = true;
                    }
                    if (IsDestinationReached())
                    {
                        // Snaps to the start point, ready for the next rider.
                        Stop(_origin);
                        _fsm.ChangeState((byte)States.Waiting);
                    }
                    break;
            }
        }
    }
}
