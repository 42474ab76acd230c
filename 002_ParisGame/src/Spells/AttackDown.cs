/*
 * Attack-lowering mod that only sets the AttackDown status effect on its AttackMod base.
 */
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    public class AttackDown : AttackMod
    {
        public AttackDown()
        {
            _statusEffect = PlayerStatus.StatusEffect.AttackDown;
        }
    }
}
