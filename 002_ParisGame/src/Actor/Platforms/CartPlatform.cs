/*
 * Drives a cart along a polyline of editor-set points once a controlling player steps on it, and
 * carries every linked body by the same per-frame displacement. Tick samples whether a player with
 * control stands on the cart and keeps the previous frame's answer, and the Idle state starts
 * moving only on the frame that answer turns true. While moving, UpdateMovement ramps up the speed
 * and MoveBy walks the segments, carrying any overshoot into the next one. A straight-down
 * segment, or a path end without StopOnEnd, hands over to Fall, which drops the cart with gravity
 * until it lands on the next segment or leaves the scene. Respawn blinks the cart and calls Reset,
 * which puts it back in Idle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Paris;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Types;
using Paris.Engine.Scene;
using Paris.Engine.Audio;
using Paris.Engine.Messaging;
using Microsoft.Xna.Framework;
using Paris.Engine.Physic;
using Paris.System.FSM;

namespace Paris.Game.Actor.Platforms
{
    /// <summary>
    /// The cart platform.
    /// Has Idle, Move, Stopped, respawn and fall (on cliff edge) states.
    /// Note: Unlike other platforms, this never pauses. Instead, at the end of the path it stops or falls off, and can fade away to respawn.
    /// </summary>
    public class CartPlatform : Platform
    {
        /// <summary>
        /// Seconds between visibility toggles while blinking, in both Idle and Respawn; each toggle
        /// flips MasterVisibility, so a full on-off cycle takes twice this.
        /// </summary>
        protected const float BLINK_INTERVAL = 0.05f;
        /// <summary>
        /// Length of the blink window after a respawn, compared against _localTimer, which counts
        /// up from zero when Idle is entered.
        /// </summary>
        protected const float BLINK_AFTER_RESET_DURATION = 1.0f;

        protected enum States
        {
            Idle,
            Move,
            Stopped,
            Fall,
            Respawn,
        }

        // instance variables
        protected float _currentSpeed;
        /// <summary>
        /// Index of the path point the current segment starts from; the segment runs from
        /// Path[_currentSegment] to Path[_currentSegment + 1]. In Fall it may point past the last
        /// segment, which means there is nothing to land on.
        /// </summary>
        private int _currentSegment;
        /// <summary>
        /// Counts up from zero in Idle for the blink-after-reset window, and counts down in Respawn
        /// as the time left before respawning.
        /// </summary>
        private float _localTimer;
        /// <summary>
        /// Time left until the next visibility toggle; because it starts at zero, the first toggle
        /// happens on the first blinking tick.
        /// </summary>
        private float _blinkTimer;

        /// <summary>
        /// Set by OnMovedOutsideScene only while falling; Fall reads it to learn that the cart has
        /// left the scene with no segment below.
        /// </summary>
        private bool _fellOff;
        /// <summary>
        /// Set right after a respawn Reset so that Idle blinks for BLINK_AFTER_RESET_DURATION
        /// seconds; cleared when that window ends or when Idle exits.
        /// </summary>
        private bool _shouldBlinkDuringIdle;

        /// <summary>
        /// Whether a player with control stands on the cart this frame, together with the value
        /// from the previous frame; the pair forms a rising-edge check.
        /// </summary>
        private bool _playerDetected;
        private bool _previousPlayerDetected;

        // public members
        /// <summary>
        /// Maximum fall speed
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Maximum fall speed.")]
        public float FallSpeed { get; set; } = 300f;

        /// <summary>
        /// fall gravity speed
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Fall gravity speed.")]
        public float FallAcceleration { get; set; } = 600f;

        /// <summary>
        /// Stop on end or fall off the track
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Stop on end or fall off the track")]
        public bool StopOnEnd { get; set; } = true;

        /// <summary>
        /// Trajectory for the cart
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Trajectory for the cart")]
        public List<PropertyVector2> Path { get; set; } = new List<PropertyVector2>();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID MoveSound { get; set; } = new SoundID("MinecartRide");

        /// <summary>
        /// Time before the platform respawn after stopping/falling
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Instance"), Description("Time before respawning back to the start. (0=no respawn)")]
        public float RespawnTime { get; set; } = 3.0f;

        public CartPlatform()
        {
        }

        /// <summary>
        /// Velocity used by Fall. MoveBy sets it to the segment direction times the current speed,
        /// so a cart leaving a ramp keeps its horizontal motion, while Fall changes only the Y
        /// part.
        /// </summary>
        protected Vector2 _currentFallSpeed = Vector2.Zero;

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(StateIdle);
            _fsm.AddState(StateMove);
            _fsm.AddState(StateStopped);
            _fsm.AddState(StateFall);
            _fsm.AddState(StateRespawn);
        }

        /// <summary>
        /// Returns the zone used by spawn fading visibility effect.
        /// </summary>
        /// <returns></returns>
        public override Rectangle GetVisibilityZone()
        {
            // Uses the current animation frame rectangle, so the fade zone follows the sprite
            // being shown.
            return Animator.GetCurrentFrameRect();
        }

        /// <summary>
        /// resets the platform to default values.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _shouldBlinkDuringIdle = false;
            MasterVisibility = true;
            _fellOff = false;

            // Clearing both flags means that a controlling player already standing on the cart
            // still counts as a new arrival on the next Tick, because Tick copies false into the
            // previous value before sampling.
            _previousPlayerDetected = _playerDetected = false;
            // Idle's Enter handler resets the segment, speed and timers, so the cart restarts the
            // path from rest.
            _fsm.SetState((byte)States.Idle);
        }

        public override void Tick(float deltaTime)
        {
            // The flag is shifted before sampling so that Idle can compare this frame with the
            // last one.
            _previousPlayerDetected = _playerDetected;
            _playerDetected = false;

            foreach(RigidBody child in BodyComponent.LinkedChildren)
            {
                Player player = child.Owner as Player;
                // Only players with control count, so a player without control standing on the
                // cart does not start it.
                if(player != null && player.HasControl)
                {
                    _playerDetected = true;
                }
            }
            base.Tick(deltaTime);
        }

        /// <summary>
        /// Returns true if something is in the way of spawning this.
        /// </summary>
        /// <returns></returns>
        private bool IsSomethingObstructingSpawn()
        {
            CollisionManager collMgr = Scene2d.Active.CollisionManager;

            // The collision rect is shifted by InitialPosition so the test covers the spot where
            // the cart will reappear, not where it is now.
            Rectangle rect = BodyComponent.CollisionRect;
            rect.Offset((int)InitialPosition.X, (int)InitialPosition.Y);

            // Only hard platforms and destructibles block a respawn; any contact with either
            // returns true.
            CollisionObject nearby = collMgr.FindContactingObject(rect,
                CollisionFlag.HardPlatform | CollisionFlag.Destructible);
            if (nearby != null)
                return true;

            return false;
        }

        /// <summary>
        /// Advances the cart by distance along the current segment. Returns true when the path
        /// hands control away, which happens when the segment points straight down or the end of
        /// the final segment is passed. Overshoot past a segment end is carried into the next
        /// segment by recursion, so a large step loses no distance.
        /// </summary>
        private bool MoveBy(float distance)
        {
            Vector2 start = Path[_currentSegment].Vector;
            Vector2 dest = Path[_currentSegment + 1].Vector;

            Vector2 dir = dest - start;
            dir.Normalize();

            // fall off the cliff (vertical line)
            if (dir == Vector2.UnitY)
            {
                return true;
            }

            /// sets falling speed
            _currentFallSpeed = dir * _currentSpeed;

            Vector2 move = dir * distance;
            Position2D += move;

            bool lastSegment = false;

            // Checks whether the end has been passed in X: moving right and now right of dest, or
            // moving left and now left of it. A zero X component skips this test, leaving only the
            // Y test.
            if (dir.X != 0f && (dir.X > 0f) == (Position.X > dest.X))
            {
                lastSegment = true;
            }

            // on the last segment we're done
            if ((dir.Y != 0f && (dir.Y > 0f) == (Position.Y > dest.Y)) || lastSegment)
            {
                // When this segment ends at the last point, StopOnEnd snaps the cart onto that
                // point. Otherwise the cart keeps its overshot position and returns true, so
                // UpdateMovement sends it into Fall.
                if (_currentSegment + 1 == Path.Count - 1)
                {
                    if (StopOnEnd)
                        Position2D = dest;
                    return true;
                }

                // remaining points back from the overshoot to dest, and its length is the
                // overshoot. Example: heading right at x 98 with distance 5, the cart ends at 103
                // while dest is 100, so it snaps to 100 and moves 3 along the next segment.
                Vector2 remaining = dest - Position2D;
                Position2D = dest;
                _currentSegment++;
                return MoveBy(remaining.Length());
            }

            return false;
        }

        /// <summary>
        /// Shifts every linked body by the same delta and records that delta as LinkDisplacement,
        /// so riders move with the cart.
        /// </summary>
        private void MoveLinkedBodies(Vector3 dist)
        {
            foreach (RigidBody body in BodyComponent.LinkedChildren)
            {
                body.Position += dist;
                body.LinkDisplacement = dist;
            }
        }

        public override void OnMovedOutsideScene()
        {
            base.OnMovedOutsideScene();
            // Only leaving the scene while falling counts as falling off; leaving it in any other
            // state sets nothing.
            if (_fsm.IsInState((byte)States.Fall))
            {
                _fellOff = true;
            }
        }

        /// <summary>
        /// Accelerates toward MoveSpeed, moves along the path for one frame, and picks the next
        /// state when MoveBy reports it is done.
        /// </summary>
        private bool UpdateMovement(float deltaTime)
        {
            Vector3 last = this.Position;

            if (_currentSpeed < MoveSpeed)
            {
                // Zero acceleration gives full speed at once. Example: MoveSpeed 120 with
                // MoveAcceleration 240 reaches full speed after 0.5 s of Move ticks.
                if (MoveAcceleration == 0f)
                {
                    _currentSpeed = MoveSpeed;
                }
                else
                {
                    _currentSpeed += MoveAcceleration * deltaTime;
                    if (_currentSpeed > MoveSpeed)
                    {
                        _currentSpeed = MoveSpeed;
                    }
                }
            }

            // A path needs at least two points to form a segment; with fewer, the cart gains speed
            // but stays where it is.
            if (Path.Count > 1)
            {
                bool done = MoveBy(_currentSpeed * deltaTime);

                // The delta is measured from the position before MoveBy, so it covers every
                // segment crossed this frame.
                Vector3 move = this.Position - last;
                MoveLinkedBodies(move);

                if (done)
                {
                    // Done on the final segment with StopOnEnd means the cart parks; with a
                    // RespawnTime of 0 it stays Stopped for good.
                    if ((_currentSegment + 1) == Path.Count - 1 && StopOnEnd)
                    {
                        if (RespawnTime > 0f)
                        {
                            _fsm.ChangeState((byte)States.Respawn);
                        }
                        else
                        {
                            _fsm.ChangeState((byte)States.Stopped);
                        }
                    }
                    else
                    {
                        // Any other finish, such as a cliff or the path end without StopOnEnd,
                        // leads to a fall. The increment makes Fall test the segment after the
                        // cliff, or no segment at all past the end of the path.
                        _currentSegment++;
                        _fsm.ChangeState((byte)States.Fall);
                    }
                }

                // flip sprite
                Animator.HorizontalFlipped = move.X < 0f;
            }

            return false;
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            // Path points are drawn only for the selected cart, at their absolute positions.
            if (Selected)
            {
                Renderer renderer = Renderer.Singleton;
                foreach (PropertyVector2 vector in Path)
                {
                    renderer.DrawCircle(vector.Vector, 4f, Color.Red, 0f); // depth is not used because debug text is drawn after.
                }
            }
        }

        public void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // Entering Idle always starts again from the first segment at zero speed.
                    this._currentSegment = 0;
                    this._currentSpeed = 0;
                    this._localTimer = 0;
                    this._blinkTimer = 0;
                    this.PlayAnimation("Static");
                    break;

                case FSM.StateStep.Tick:
                    this._localTimer += deltaTime;

                    // Blink if it just got reset
                    if (_localTimer < BLINK_AFTER_RESET_DURATION && _shouldBlinkDuringIdle)
                    {
                        _blinkTimer -= deltaTime;
                        if (_blinkTimer < 0f)
                        {
                            _blinkTimer += BLINK_INTERVAL;
                            MasterVisibility = !MasterVisibility;
                        }
                    }
                    else if (_shouldBlinkDuringIdle)
                    {
                        // Once the window is over, blinking ends and the cart is left visible.
                        _shouldBlinkDuringIdle = false;
                        MasterVisibility = true;
                    }

                    /// we change states only if the player was detected and wasn't previously detected
                    if (_playerDetected && !_previousPlayerDetected)
                        _fsm.ChangeState((byte)States.Move);
                    break;
                case FSM.StateStep.Exit:
                    // Makes sure that leaving Idle mid-blink does not leave the cart hidden.
                    _shouldBlinkDuringIdle = false;
                    MasterVisibility = true;
                    break;
            }
        }

        public void StateMove(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    if (this.IsVisibleOnScreen)
                        AudioManager.Singleton.PlaySound(this.MoveSound, -1);
                    this.PlayAnimation("Move");
                    break;
                case FSM.StateStep.Tick:
                    // The sound is requested on every tick while the cart is on screen, so a cart
                    // that enters the screen mid-move still starts its sound.
                    if (this.IsVisibleOnScreen)
                        AudioManager.Singleton.PlaySound(this.MoveSound, -1);
                    UpdateMovement(deltaTime);
                    break;
            }
        }

        public void StateStopped(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    this.PlayAnimation("Static");
                    break;
            }
        }

        public void StateFall(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    this.PlayAnimation("Static");
                    break;
                case FSM.StateStep.Tick:
                    /// update fall speed
                    if (_currentFallSpeed.Y != FallSpeed)
                    {
                        // Fall speed ramps toward FallSpeed and is clamped there, starting from
                        // the Y the segment velocity left. Example: Y at 0 with FallAcceleration
                        // 600 and deltaTime 0.1 gives 60 this tick, and the value is capped at
                        // 300.
                        _currentFallSpeed.Y += FallAcceleration * deltaTime;

                        if (_currentFallSpeed.Y >= FallSpeed)
                        {
                            _currentFallSpeed.Y = FallSpeed;
                        }
                    }

                    Vector3 last = this.Position;
                    Position2D += _currentFallSpeed * deltaTime;

                    // With no segment left to land on, the cart keeps falling until
                    // OnMovedOutsideScene sets _fellOff.
                    if ((_currentSegment + 1) >= Path.Count)
                    {
                        // didnt update movement for a full frame and fell of the screen
                        if (_fellOff)
                        {
                            if (RespawnTime > 0)
                            {
                                _fsm.ChangeState((byte)States.Respawn);
                            }
                            else
                            {
                                // Without a respawn time, the cart deactivates instead of coming
                                // back.
                                Active = false;
                            }
                            _fellOff = false;
                        }
                    }
                    else
                    {
                        // stop when we reach the segment cliff
                        Vector2 start = Path[_currentSegment].Vector;
                        Vector2 dest = Path[_currentSegment + 1].Vector;

                        // Finds the height of the segment line at the cart's current X, where xMod
                        // is the fraction of the segment's X span covered. Example: for a segment
                        // from (100,200) to (200,250) and a cart at X 150, xMod is 0.5 and y is
                        // 225. Once the cart's Y reaches 225, it snaps onto the line.
                        Vector2 dir = dest - start;
                        float xMod = (this.Position.X - start.X) / dir.X;
                        float y = (dir.Y * xMod) + start.Y;

                        if (this.Position.Y >= y)
                        {
                            this.Position = this.Position.WithY(y);
                            // Landing resumes Move on the same segment, keeping the _currentSpeed
                            // the cart already had.
                            _fsm.ChangeState((byte)States.Move);
                        }
                    }

                    Vector3 move = this.Position - last;
                    // Riders are carried by the fall delta, just as they are in Move.
                    MoveLinkedBodies(move);
                    break;
            }
        }

        public void StateRespawn(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    this.PlayAnimation("Static");
                    // Clears the body's speed so that no motion carries into the wait.
                    BodyComponent.Displacement.ResetSpeed();
                    // If _fellOff is still set on entry, the wait is skipped; otherwise the cart
                    // waits the full RespawnTime.
                    _localTimer = _fellOff ? 0f : RespawnTime;
                    _blinkTimer = 0f;
                    break;
                case FSM.StateStep.Tick:

                    _localTimer -= deltaTime;
                    // Blinking runs only during the last second before the respawn.
                    if (_localTimer < 1.0f)
                    {
                        _blinkTimer -= deltaTime;
                        if (_blinkTimer < 0f)
                        {
                            _blinkTimer += BLINK_INTERVAL;
                            MasterVisibility = !MasterVisibility;
                        }

                        // While the start spot stays blocked, the timer runs below zero and the
                        // cart keeps blinking until the spot is clear.
                        if (_localTimer < 0 && !IsSomethingObstructingSpawn())
                        {
                            Reset();
                            // Reset switches to Idle and clears this flag, so the flag is set only
                            // afterwards to keep Idle blinking.
                            _shouldBlinkDuringIdle = true;
                        }
                    }

                    break;
                case FSM.StateStep.Exit:
                    // Makes sure the cart is shown even if the state is left mid-blink.
                    MasterVisibility = true;
                    break;
            }
        }
    }
}
