/*
 * Durability-lowering mod that only sets the DurabilityDown status effect.
 */
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    public class DurabilityDown : DurabilityMod
    {
        public DurabilityDown()
        {
            _statusEffect = PlayerStatus.StatusEffect.DurabilityDown;
        }
    }
}
