/*
 * A player animated projectile whose damage never triggers hit freeze and which redoes
 * player-projectile setup on every reset.
 */
using Paris.Game.Effects;

namespace Paris.Game.Actor.Projectiles
{
    public class BeamProjectile : AnimatedProjectile
    {
        public override void Init()
        {
            base.Init();

            if (_damageInfo != null)
            {
                _damageInfo.DisableHitFreeze = true;
            }
        }

        public override void Reset()
        {
            base.Reset();

            SetupPlayerProjectile();
        }
    }
}
