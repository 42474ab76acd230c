/*
 * Restores the target player's health when applied, after the shared Spell.Apply work of
 * achievements, effect and sound.
 */
using ComponentStuff = System.ComponentModel;

using Paris.Game.Actor;
using Paris.Damage;
using Paris.Engine;
using Paris.Game;
using Paris.Engine.Graphics;
using Paris.Game.System;
using static Paris.Engine.GameObjectAttributes;

namespace Paris.Game.Spells
{
    public class Heal : Spell
    {
        #region Properties
        [GameObjectAttributes(PropertyScope.Local | PropertyScope.General)]
        [ComponentStuff.Category("Class"), ComponentStuff.Description("Amount healed")]
        public int Amount { get; set; }
        #endregion // Properties

        public override void Apply(Player player)
        {
            base.Apply(player);

            // A negative Amount or the AlwaysMaxHeal key heals by MaxHP; the default Amount of 0
            // heals nothing.
            if (Amount < 0 || GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.AlwaysMaxHeal))
            {
                player.Heal(player.MaxHP);
            }
            else
            {
                player.Heal(Amount);
            }
        }
    }
}
