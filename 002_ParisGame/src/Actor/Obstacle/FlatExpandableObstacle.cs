using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// An obstacle lying on a surface that spans Size copies of its art along that surface (a row
    /// of spikes, a damaging strip).
    /// </summary>
    public class FlatExpandableObstacle : OrientableObstacle
    {
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Number of copies along the surface")]
        public int Size { get; set; } = 1;

        /// <summary>The frame's attack box (or the frame) stretched over the Size copies.</summary>
        protected override void ComputeAttackBox()
        {
            if (Animator.CurrentFrame == null)
            {
                _resizedAttackBox = Rectangle.Empty;
                return;
            }

            _resizedAttackBox = Animator.CurrentFrame.AttackBoxes.Count > 0
                ? Animator.CurrentFrame.AttackBoxes[0].Box
                : Animator.GetFrameRect(Animator.CurrentAnimationID, Animator.CurrentFrameID, false);
            _resizedAttackBox.Width += _resizedAttackBox.Width * (Size - 1);
            RotateAndTranslateAttackBox();
        }

        public override Rectangle GetSelectionZone()
        {
            return _resizedAttackBox.IsEmpty ? base.GetSelectionZone() : _resizedAttackBox;
        }
    }
}
