/*
 * Turns a placed object into a solid platform body and gives moving sub-classes the tools to run
 * one straight trip at a time. Init registers the sub-class states before starting the state
 * machine, then builds a body whose box is CustomCollisionBox or the current frame widened by
 * Size. Reset puts the object back at InitialPosition with a still body that links anything
 * landing on it. A sub-class starts a trip with SetDirection, then each tick asks ShouldDecelerate
 * and IsDestinationReached. SetDirection and these checks share _origin, _movementDir,
 * _currentDirection and _isDecelerating.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.System.FSM;

namespace Paris.Game.Actor.Platforms
{
    /// <summary>
    /// A solid platform the players stand on: Size copies of its art side by side (or
    /// CustomCollisionBox), riders linked to its body. Moving sub-classes go MoveDistance towards
    /// MoveDirection at MoveSpeed, speeding up and braking with MoveAcceleration (0: at once).
    /// </summary>
    public class Platform : AnimatedGameObject
    {
        /// <summary>
        /// ToVector maps Up to negative Y, so Y grows downward in this code's space.
        /// </summary>
        public enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }

        /// <summary>
        /// Ticked from Tick and PostTick. The base class registers no states in it, so it does
        /// nothing unless a sub-class overrides AddStates.
        /// </summary>
        protected FSM _fsm = new FSM();

        /// <summary>
        /// Start of the outward trip, copied from InitialPosition at each Reset. Both trip ends are
        /// measured from it.
        /// </summary>
        protected Vector3 _origin;
        /// <summary>
        /// Unit vector of the trip in progress; GetRemainingDistance projects the gap to the end
        /// onto it.
        /// </summary>
        protected Vector3 _movementDir;
        protected Direction _currentDirection;
        /// <summary>
        /// Braking flag. Once it is set, ShouldDecelerate returns false and IsDestinationReached
        /// also accepts a near-stop. SetDirection and Reset clear it.
        /// </summary>
        protected bool _isDecelerating;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Way the platform moves first")]
        public Direction MoveDirection { get; set; } = Direction.Right;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Length of one trip")]
        public float MoveDistance { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Animation played at reset")]
        public AnimationID Animation { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Solid box, relative to the position (empty: the frame times Size)")]
        public Rectangle CustomCollisionBox { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Acceleration and braking (0: full speed at once)")]
        public float MoveAcceleration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Top speed")]
        public float MoveSpeed { get; set; } = 64f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Copies of the art side by side")]
        public int Size { get; set; } = 1;

        /// <summary>Whether the current trip goes away from the start point (else it comes back).</summary>
        protected bool IsCurrentDirectionAwayFromOrigin
        {
            get { return _currentDirection == MoveDirection; }
        }

        public override void Init()
        {
            // Runs before _fsm.Init so the sub-class states are already in the machine when it
            // starts.
            AddStates();
            base.Init();
            Animation.Source = Animator;
            CreateBody();
            _fsm.Init();
        }

        public override void Uninit()
        {
            // Shuts down in the reverse order of Init: the state machine first, then the base
            // object.
            _fsm.Uninit();
            base.Uninit();
        }

        protected virtual void AddStates()
        {
        }

        public override void CreateBody()
        {
            base.CreateBody();
            // Keeps a body the base already made. Otherwise the new body uses GetPlatformBox,
            // which may read the animator's current frame.
            if (BodyComponent == null)
            {
                BodyComponent = new RigidBody(this, GetPlatformBox());
            }
        }

        /// <summary>The solid box, relative to the position.</summary>
        protected Rectangle GetPlatformBox()
        {
            // An XNA Rectangle is empty only when X, Y, Width and Height are all zero, so a custom
            // box with an offset but no size still wins here.
            if (!CustomCollisionBox.IsEmpty)
            {
                return CustomCollisionBox;
            }
            // Only the width is multiplied, so the copies sit side by side, and a Size below 1
            // counts as 1. Example: a 32 by 16 frame with Size 3 gives a 96 by 16 box; with Size 0
            // it gives 32 by 16.
            Rectangle frame = Animator.GetFrameRect(Animator.CurrentAnimationID, Animator.CurrentFrameID, false);
            frame.Width *= Math.Max(1, Size);
            return frame;
        }

        public override void Reset()
        {
            base.Reset();
            Position = InitialPosition;
            // Every reset starts on the outward leg, so IsCurrentDirectionAwayFromOrigin stays
            // true until a sub-class reverses.
            _origin = InitialPosition;
            _currentDirection = MoveDirection;
            _movementDir = ToVector(MoveDirection);
            _isDecelerating = false;

            if (!Animation.IsEmpty)
            {
                Animator.CurrentAnimationID = Animation.GetAnimID();
            }

            if (BodyComponent != null)
            {
                BodyComponent.Reset();
                // Recomputed here because the animation switch above can change the frame the box
                // is taken from.
                BodyComponent.CollisionRect = GetPlatformBox();
                // The body is typed as a platform but tests against nothing and ignores tiles.
                // Bodies that land on it get linked to it as children.
                BodyComponent.CollisionType = CollisionFlag.Platform;
                BodyComponent.CollisionMask = CollisionFlag.None;
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.PlayfieldType = PlayfieldFlag.Platform;
                BodyComponent.LinkWithCollidedObjects = true;
                // All motion is zeroed so the platform stays still until SetDirection gives it a
                // speed.
                BodyComponent.Displacement.Speed = Vector3.Zero;
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                BodyComponent.Displacement.Acceleration = Vector3.Zero;
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _fsm.Tick(deltaTime);
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            _fsm.PostTick(deltaTime);
        }

        public override Rectangle GetSelectionZone()
        {
            Rectangle box = GetPlatformBox();
            // The box is relative to the position. The casts drop the fractional part before the
            // offset.
            box.Offset((int)Position.X, (int)Position.Y);
            return box;
        }

        protected static Vector3 ToVector(Direction direction)
        {
            switch (direction)
            {
                case Direction.Up: return -Vector3.UnitY;
                case Direction.Down: return Vector3.UnitY;
                case Direction.Left: return -Vector3.UnitX;
                // Right, and any value outside the enum, map to positive X.
                default: return Vector3.UnitX;
            }
        }

        protected static Direction GetReverseDirection(Direction direction)
        {
            switch (direction)
            {
                case Direction.Up: return Direction.Down;
                case Direction.Down: return Direction.Up;
                case Direction.Left: return Direction.Right;
                // Right, and any value outside the enum, reverse to Left.
                default: return Direction.Left;
            }
        }

        /// <summary>Starts a trip that way: up to speed at once, or with the acceleration.</summary>
        protected void SetDirection(Direction direction, float speed, float acceleration)
        {
            _currentDirection = direction;
            _movementDir = ToVector(direction);
            _isDecelerating = false;

            BodyComponent.Displacement.Enabled = true;
            // MaxSpeed is signed along the trip: Left at speed 64 gives (-64, 0, 0).
            BodyComponent.Displacement.MaxSpeed = _movementDir * speed;
            if (acceleration > 0f)
            {
                // Acceleration uses the absolute axis, so it is a non-negative magnitude on the
                // trip's axis. Example: Left with 100 gives (100, 0, 0) while MaxSpeed points the
                // other way.
                BodyComponent.Displacement.Acceleration = new Vector3(Math.Abs(_movementDir.X), Math.Abs(_movementDir.Y), 0f) * acceleration;
            }
            else
            {
                BodyComponent.Displacement.Acceleration = Vector3.Zero;
                // With zero or negative acceleration the speed jumps to full at once. The zero
                // Acceleration then makes ShouldDecelerate skip braking.
                BodyComponent.Displacement.Speed = _movementDir * speed;
            }
        }

        /// <summary>Distance left to the end of the current trip.</summary>
        protected float GetRemainingDistance()
        {
            // Outward, the end is the origin plus MoveDistance along MoveDirection; on the way
            // back it is the origin. Example: origin (0, 0), Right, distance 100 and position (40,
            // 0) leave 60 to go. Past the end the dot product turns negative and Max returns 0.
            Vector3 end = IsCurrentDirectionAwayFromOrigin ? _origin + ToVector(MoveDirection) * MoveDistance : _origin;
            return Math.Max(0f, Vector3.Dot(end - Position, _movementDir));
        }

        /// <summary>Time to brake: the distance left is within the braking distance at this speed.</summary>
        protected bool ShouldDecelerate()
        {
            // There is no braking twice and none in instant mode, which also keeps the division
            // below away from zero.
            if (_isDecelerating || BodyComponent.Displacement.Acceleration == Vector3.Zero)
            {
                return false;
            }
            float speed = BodyComponent.Displacement.Speed.Length();
            float acceleration = BodyComponent.Displacement.Acceleration.Length();
            // Braking distance is v squared over 2a. Example: speed 64 and acceleration 128 give
            // 4096 / 256 = 16, so braking starts with 16 or less to go.
            return GetRemainingDistance() <= speed * speed / (2f * acceleration);
        }

        /// <summary>The trip's end is reached (or the platform has braked to a stop).</summary>
        protected bool IsDestinationReached()
        {
            if (GetRemainingDistance() <= 0f)
            {
                return true;
            }
            // A braking platform counts as arrived once its speed is under 1, even if it is short
            // of the end.
            return _isDecelerating && BodyComponent.Displacement.Speed.LengthSquared() < 1f;
        }
    }
}
