using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// An obstacle that reaches Size segments of RenderWidth pixels in the direction it points
    /// (a jet, a beam): the art is drawn once per segment and the attack box covers them all.
    /// </summary>
    public class ExpandableObstacle : OrientableObstacle
    {
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Number of segments")]
        public int Size { get; set; } = 1;

        /// <summary>Segments out now (sub-classes grow and shrink it).</summary>
        protected virtual int CurrentSize
        {
            get { return Size; }
        }

        /// <summary>First segment drawn again by Render (segment 0 is the object's own drawing).</summary>
        protected virtual int RenderStartIndex
        {
            get { return 1; }
        }

        protected virtual int RenderItemCount
        {
            get { return CurrentSize - 1; }
        }

        /// <summary>Length of one segment, in pixels.</summary>
        protected virtual int RenderWidth
        {
            get { return 16; }
        }

        public override void Render()
        {
            base.Render();
            if (!ShouldRenderAnimator)
            {
                return;
            }

            Vector2 step = new Vector2(Orientation2Normal().X, Orientation2Normal().Y) * RenderWidth;
            for (int i = RenderStartIndex; i < RenderStartIndex + RenderItemCount; ++i)
            {
                Animator.Render(Position2D + step * i, GetRenderPriority(), Animator.CurrentAnimationID, Animator.CurrentFrameID,
                    Animator.CurrentAnimationTextureID, Animator.HorizontalFlipped, Animator.VerticalFlipped, Animator.AnimColor);
            }
        }

        /// <summary>The frame's attack box (or the frame) stretched over every segment that is out.</summary>
        protected override void ComputeAttackBox()
        {
            if (CurrentSize <= 0 || Animator.CurrentFrame == null)
            {
                _resizedAttackBox = Rectangle.Empty;
                return;
            }

            _resizedAttackBox = Animator.CurrentFrame.AttackBoxes.Count > 0
                ? Animator.CurrentFrame.AttackBoxes[0].Box
                : Animator.GetFrameRect(Animator.CurrentAnimationID, Animator.CurrentFrameID, false);
            int extension = RenderWidth * (CurrentSize - 1);
            _resizedAttackBox.Y -= extension;
            _resizedAttackBox.Height += extension;
            RotateAndTranslateAttackBox();
        }
    }
}
