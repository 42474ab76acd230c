/*
 * Base for spells whose player modifier targets the projectile deflection stat.
 */
using Paris;
using Paris.Game.Actor;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    public abstract class DeflectMod : PlayerMod
    {
        public override PlayerStat GetPlayerStat()
        {
            return PlayerStat.DeflectProjectiles;
        }
    }
}
