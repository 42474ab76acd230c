/*
 * Base for spells whose player modifier targets the attack damage factor stat.
 */
using Paris.Engine;
using Paris.Game.Actor;

using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    public abstract class AttackMod : PlayerMod
    {
        public override PlayerStat GetPlayerStat()
        {
            return PlayerStat.AttackDamageFactor;
        }
    }
}
