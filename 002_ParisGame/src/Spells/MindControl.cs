/*
 * Mind control mod that reports PlayerStat.MindControl and sets the matching status effect.
 */
using Paris.Game.Progression;
using Paris.Game.Actor;

namespace Paris.Game.Spells
{
    public class MindControl : PlayerMod
    {
        public MindControl()
        {
            _statusEffect = PlayerStatus.StatusEffect.MindControl;
        }

        public override PlayerStat GetPlayerStat()
        {
            return PlayerStat.MindControl;
        }
    }
}
