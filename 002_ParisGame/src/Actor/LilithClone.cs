/*
 * Sets up an enemy that never thinks, idles on each reset, and moves without tile or wall
 * collisions.
 */
using Paris.Engine.Physic;

namespace Paris.Game.Actor
{
    public class LilithClone : Enemy
    {
        public override bool IsDemon => false;

        public override void Init()
        {
            _canThink = false;

            base.Init();

            _pushback.CanPushbackBeMirrored = false;
        }

        public override void Reset()
        {
            base.Reset();

            PlayAnimation("Idle", false, 1f);

            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                // Clears only the Wall bit; other collision flags stay as set.
                BodyComponent.CollisionMask &= ~CollisionFlag.Wall;
            }
        }

        public override string GetDeathAnimName()
        {
            // Dying shows the idle animation rather than a separate death one.
            return this.GetIdleAnimName();
        }
    }
}
