/*
 * Slowing mod that reports PlayerStat.Slowdown and sets the matching status effect.
 */
using Paris.Game.Actor;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    public class Slowdown : PlayerMod
    {
        public Slowdown()
        {
            _statusEffect = PlayerStatus.StatusEffect.Slowdown;
        }

        public override PlayerStat GetPlayerStat()
        {
            return PlayerStat.Slowdown;
        }
    }
}
