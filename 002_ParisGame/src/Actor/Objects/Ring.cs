/*
 * A whip target that can always be attached to and swung from, with the attach point at its own
 * position.
 */
using Paris.Engine;
using Microsoft.Xna.Framework;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor.Objects;

namespace Paris.Game.Actor.Objects
{
    public sealed class Ring : Actor2d, IWhipTarget
    {
        public Vector3 WhipAttachPoint => Position;

        public bool CanAttach => true;

        public bool CanSwing => true;

        public float Activate()
        {
            return 0;
        }

        public override Rectangle GetSelectionZone()
        {
            //fallback to parent to handle the physical interaction with the mouse cursor
            if (CollisionBox.Width <= 2 || CollisionBox.Height <= 2)
                return base.GetSelectionZone();

            return CollisionBox.OffsetExt(Position);
        }
    }
}
