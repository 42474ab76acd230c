/*
 * Base for spells whose player modifier targets the Wings stat.
 */
using Paris;
using Paris.Game.Actor;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    public abstract class WingsMod : PlayerMod
    {
        public override PlayerStat GetPlayerStat()
        {
            return PlayerStat.Wings;
        }
    }
}
