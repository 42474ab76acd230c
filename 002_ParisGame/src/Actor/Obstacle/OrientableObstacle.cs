using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// An obstacle that can point up, down, left or right. Its art points up; other orientations
    /// rotate it (or, with UseFlips, flip it). Its attack box is the frame's first attack box,
    /// turned the same way and placed in the world.
    /// </summary>
    public class OrientableObstacle : Obstacle
    {
        public enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }

        protected Rectangle _resizedAttackBox = Rectangle.Empty;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Where the obstacle points")]
        public virtual Direction Orientation { get; set; } = Direction.Up;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Flip the art instead of rotating it")]
        public bool UseFlips { get; set; }

        public bool IsVertical
        {
            get { return Orientation == Direction.Up || Orientation == Direction.Down; }
        }

        /// <summary>Unit vector of where the obstacle points.</summary>
        public Vector3 Orientation2Normal()
        {
            switch (Orientation)
            {
                case Direction.Down: return Vector3.UnitY;
                case Direction.Left: return -Vector3.UnitX;
                case Direction.Right: return Vector3.UnitX;
                default: return -Vector3.UnitY;
            }
        }

        /// <summary>Unit vector along the surface the obstacle stands on (how flat ones extend).</summary>
        public Vector3 FlatOrientation2Normal()
        {
            switch (Orientation)
            {
                case Direction.Down: return -Vector3.UnitX;
                case Direction.Left: return -Vector3.UnitY;
                case Direction.Right: return Vector3.UnitY;
                default: return Vector3.UnitX;
            }
        }

        public override void Reset()
        {
            base.Reset();
            RecomputeVisuals();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            RecomputeVisuals();
        }

        /// <summary>Turns the art to the orientation and updates the attack box.</summary>
        protected virtual void RecomputeVisuals()
        {
            if (UseFlips)
            {
                Animator.Rotation = IsVertical ? 0f : MathHelper.PiOver2;
                Animator.VerticalFlipped = Orientation == Direction.Down;
                Animator.HorizontalFlipped = Orientation == Direction.Left;
            }
            else
            {
                switch (Orientation)
                {
                    case Direction.Down: Animator.Rotation = MathHelper.Pi; break;
                    case Direction.Left: Animator.Rotation = -MathHelper.PiOver2; break;
                    case Direction.Right: Animator.Rotation = MathHelper.PiOver2; break;
                    default: Animator.Rotation = 0f; break;
                }
            }
            ComputeAttackBox();
        }

        /// <summary>The attack box in world space, from the frame's first attack box.</summary>
        protected virtual void ComputeAttackBox()
        {
            if (Animator.CurrentFrame == null || Animator.CurrentFrame.AttackBoxes.Count == 0)
            {
                _resizedAttackBox = Rectangle.Empty;
                return;
            }
            _resizedAttackBox = Animator.CurrentFrame.AttackBoxes[0].Box;
            RotateAndTranslateAttackBox();
        }

        /// <summary>Turns _resizedAttackBox (given pointing up, around the position) and moves it to the world.</summary>
        protected void RotateAndTranslateAttackBox()
        {
            Rectangle r = _resizedAttackBox;
            switch (Orientation)
            {
                case Direction.Right:
                    r = new Rectangle(-(r.Y + r.Height), r.X, r.Height, r.Width);
                    break;
                case Direction.Down:
                    r = new Rectangle(-(r.X + r.Width), -(r.Y + r.Height), r.Width, r.Height);
                    break;
                case Direction.Left:
                    r = new Rectangle(r.Y, -(r.X + r.Width), r.Height, r.Width);
                    break;
            }
            r.Offset((int)Math.Round(Position.X), (int)Math.Round(Position.Y));
            _resizedAttackBox = r;
        }

        public override int GetAttackBoxCount()
        {
            return _resizedAttackBox.IsEmpty ? 0 : 1;
        }

        public override Rectangle GetAttackBox(int index)
        {
            return _resizedAttackBox;
        }
    }
}
