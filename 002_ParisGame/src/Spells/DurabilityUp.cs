/*
 * Durability-loss modifier spell that also adds the DurabilityUp status effect to the player.
 */
using Paris;
using Paris.Game.Actor;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    public class DurabilityUp : DurabilityMod
    {
        public DurabilityUp()
            : base()
        {
            _statusEffect = PlayerStatus.StatusEffect.DurabilityUp;
        }
    }
}
