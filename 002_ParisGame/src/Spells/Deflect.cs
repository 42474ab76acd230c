/*
 * Modifier spell on the projectile-deflection stat that also shows the Deflect status effect.
 */
using Paris.Game.Progression;
using Paris.Game.Actor;

namespace Paris.Game.Spells
{
    public class Deflect : DeflectMod
    {
        public Deflect()
            : base()
        {
            _statusEffect = PlayerStatus.StatusEffect.Deflect;
        }
    }
}
