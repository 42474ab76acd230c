/*
 * Moves a platform back and forth between its origin and a point MoveDistance away, pausing at
 * each end. Outside editor mode, Reset enters the Initialize state, which waits for a player on a
 * linked body when WaitForPlayer is set and then counts down InitialDelay. Moving watches for the
 * deceleration point and for the destination, snaps onto the end point and hands over to Paused.
 * Paused waits PauseDuration and then reverses the direction. With LockCamera, Moving and Paused
 * each override the camera on Enter and restore it on Exit, and focus changes repeat or undo that
 * override.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.System.FSM;
using Paris.Engine;
using Paris.Game.Actor;
using Paris.Engine.Physic;
using Paris.Engine.Graphics;
using Paris.Engine.Messaging;
using Paris.Engine.Scene;

namespace Paris.Game.Actor.Platforms
{
    public class MovingPlatform : Platform
    {
        protected enum States
        {
            Initialize,
            Moving,
            Paused,
            Count, // always last
        }

        /// <summary>
        /// Squared distance mark computed in Init for starting deceleration; it stays null when
        /// MoveAcceleration is zero or negative.
        /// </summary>
        protected float? _decelerationMarkSqr;
        #region Custom Properties

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Duration of the pause when changing direction. A negative pause will stall the platform indefinitely")]
        public float PauseDuration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Initial Delay before moving")]
        public float InitialDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Wait for player to activate")]
        public bool WaitForPlayer { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Lock camera when active")]
        public bool LockCamera { get; set; }
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("offset when camera locked")]
        public Vector2 LockCameraOffset { get; set; } = Vector2.Zero;

        #endregion

        /// <summary>
        /// Defaults are 256 units to the right, with no pause and no initial delay.
        /// </summary>
        public MovingPlatform()
        {
            MoveDistance = 256f;
            MoveDirection = Direction.Right;
            this.PauseDuration = 0f;
            this.InitialDelay = 0;
        }
        private float _timer = 0.0f;
        private bool _playerActivated;
        public override void Init()
        {
            base.Init();

            if (MoveAcceleration > 0f)
            {
                // v²/(2a) is the distance needed to reach MoveSpeed from rest, and subtracting it
                // from MoveDistance gives the mark, which is stored squared. Example: MoveSpeed
                // 100 with MoveAcceleration 50 gives 100, so a MoveDistance of 256 yields 156² =
                // 24336.
                float timeFullSpeed = ((float)Math.Pow(MoveSpeed, 2)) / (MoveAcceleration * 2);
                _decelerationMarkSqr = (float)Math.Pow((MoveDistance - timeFullSpeed), 2);
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Without WaitForPlayer, the platform counts as activated from the start.
            _playerActivated = !WaitForPlayer;
            if (!Paris.Engine.Context.ContextManager.Singleton.EditorMode)
                _fsm.SetState((byte)States.Initialize);
        }

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(StateInitialize);
            _fsm.AddState(StateMoving);
            _fsm.AddState(StatePaused);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
        }

        public override void RegainFocus()
        {
            base.RegainFocus();
            if (LockCamera)
            {
                // The camera override is sent again only in Moving or Paused, the states that hold
                // it.
                if(_fsm.IsInState((byte)States.Moving) || _fsm.IsInState((byte)States.Paused))
                    SendMessageAll(GameMessageType.CameraOverride, new CameraOverrideMessageInfo() { Target = this, CameraOffset = LockCameraOffset, OverrideDuration = -1 });
            }
        }

        public override void LoseFocus()
        {
            base.LoseFocus();
            if (LockCamera)
            {
                if (_fsm.IsInState((byte)States.Moving) || _fsm.IsInState((byte)States.Paused))
                {
                    // Lifts the collision bound set by Moving before handing the camera back.
                    Scene2d.Active.Playfield.GOLayer.OverrideCollisionBounds = null;
                    SendMessageAll(GameMessageType.CameraRestore);
                }
            }
        }

        #region State Handlers
        public virtual void StateInitialize(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _timer = InitialDelay;
                    break;
                case FSM.StateStep.PostTick:

                    // Activation is checked before the countdown, so the delay starts on the frame
                    // after a player is first seen. Any Player owner counts, whether or not it has
                    // control.
                    if (!_playerActivated)
                    {
                        // check if player stands on one of the child rigid bodies
                        foreach (RigidBody child in BodyComponent.LinkedChildren)
                        {
                            if (child.Owner is Player)
                            {
                                _playerActivated = true;
                            }
                        }
                    }
                    else
                    {
                        _timer -= deltaTime;

                        if (_timer <= 0)
                        {
                            // Starts in the configured direction with the configured speed and
                            // acceleration.
                            SetDirection(MoveDirection, MoveSpeed, MoveAcceleration);
                            _fsm.ChangeState((byte)States.Moving);
                        }
                    }
                    break;
            }
        }

        public virtual void StateMoving(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:

                    // Pairs with the CameraRestore sent when Moving exits.
                    if (LockCamera)
                    {
                        SendMessageAll(GameMessageType.CameraOverride, new CameraOverrideMessageInfo() { Target = this, CameraOffset = LockCameraOffset, OverrideDuration = -1 });
                    }
                    break;

                case FSM.StateStep.Tick:

                    if (LockCamera)
                    {
                        // The bounds keep the layer's full width, end one ScreenUnitVertical below
                        // the platform's Y, and are rebuilt every tick as the platform moves.
                        Paris.Engine.Graphics.Playfield.GameObjectLayer gol = Scene2d.Active.Playfield.GOLayer;
                        // bases collision bounds on camera position (position + screen hight)
                        gol.OverrideCollisionBounds = new Rectangle(0, 0, gol.CollisionLayerBounds.Width, (int)Position.Y+(Scene2d.ScreenUnitVertical*1));
                    }

                    // check if we have to decelerate
                    if (ShouldDecelerate())
                    {
                        // _isDecelerating becomes true only when the displacement still has a
                        // nonzero acceleration.
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        _isDecelerating = BodyComponent.Displacement.Acceleration != Vector3.Zero;
                    }

                    if (IsDestinationReached())
                    {
                        // Snaps exactly onto the far end or the origin, so each leg starts from
                        // the exact end point.
                        BodyComponent.Displacement.Speed = Vector3.Zero;

                        if (IsCurrentDirectionAwayFromOrigin)
                        {
                            Position = _origin + (_movementDir * MoveDistance);
                        }
                        else
                        {
                            Position = _origin;
                        }
                        _fsm.ChangeState((byte)States.Paused);
                    }
                    break;
                case FSM.StateStep.Exit:

                    if (LockCamera)
                    {
                        Scene2d.Active.Playfield.GOLayer.OverrideCollisionBounds = null;
                        SendMessageAll(GameMessageType.CameraRestore);
                    }
                    break;
            }
        }

        public virtual void StatePaused(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    // Speed, the speed limit and the deceleration flag are cleared, so the next
                    // SetDirection starts from rest.
                    _isDecelerating = false;

                    _timer = PauseDuration;
                    // Sent again here because Moving's Exit has just restored the camera.
                    if (LockCamera)
                    {
                        SendMessageAll(GameMessageType.CameraOverride, new CameraOverrideMessageInfo() { Target = this, CameraOffset = LockCameraOffset, OverrideDuration = -1 });
                    }
                    break;

                case FSM.StateStep.Tick:
                    // A negative PauseDuration never counts down, so the platform stays paused
                    // until something else changes its state.
                    if (PauseDuration >= 0f)
                    {
                        _timer -= deltaTime;

                        if (_timer <= 0f)
                        {
                            // Reverses from the current direction, so the platform alternates
                            // between the origin and the far end.
                            SetDirection(GetReverseDirection(_currentDirection), MoveSpeed, MoveAcceleration);
                            _fsm.ChangeState((byte)States.Moving);
                        }
                    }
                    break;
                case FSM.StateStep.Exit:
                    if (LockCamera)
                    {
                        SendMessageAll(GameMessageType.CameraRestore);
                    }
                    break;
            }
        }
        #endregion
    }
}
