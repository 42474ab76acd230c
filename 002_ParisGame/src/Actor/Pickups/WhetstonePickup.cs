/*
 * A pickup that restores durability to a Paladin's weapon. Only a Paladin whose weapon is below
 * its maximum durability can take it, and any other player is refused.
 */
using Paris.Engine;
using Paris.Engine.Data;
using Paris.Game.Combat;
using System.ComponentModel;

namespace Paris.Game.Actor.Pickups
{
    public sealed class WhetstonePickup : Pickup
    {
        /// <summary>
        /// Idle flashing is always off for this pickup.
        /// </summary>
        public override bool CanFlashDuringIdle => false;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Amount for this pickup to heal.")]
        public int DurabilityHealAmount { get; set; }

        public override bool CanPickup(Player player)
        {
            if (player is Paladin paladin)
            {
                return base.CanPickup(player) && paladin.Weapon != null && paladin.Weapon.Durability < paladin.Weapon.MaxDurability;
            }
            return false;
        }

        public override void CompletePickup()
        {
            if (_targetPlayer != null && _targetPlayer is Paladin paladin)
            {
                if (paladin.Weapon != null)
                {
                    // Heals by DurabilityHealAmount; the weapon's own HealDurability decides how
                    // that meets MaxDurability.
                    paladin.Weapon.HealDurability(_targetPlayer, DurabilityHealAmount);
                }
            }

            base.CompletePickup();
        }
    }
}
