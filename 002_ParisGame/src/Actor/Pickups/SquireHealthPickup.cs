/*
 * A pickup taken only while the player's squire is below its maximum HP. On collection it starts
 * the heal palette flash on the player and heals the squire by HealAmount, and then the base class
 * deactivates it.
 */
using Paris.Engine;
using System.ComponentModel;

namespace Paris.Game.Actor.Pickups
{
    public sealed class SquireHealthPickup : Pickup
    {
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Amount of HP to heal to the Squire")]
        public int HealAmount { get; set; } = 100;

        public override bool CanFlashDuringIdle => false;

        public override bool CanPickup(Player player)
        {
            // At full squire HP, or with no status, this returns false, so touching the pickup
            // gives the denied shake and sound instead of collecting it.
            return player.Status != null && player.Status.SquireHP < player.Status.SquireMaxHP && base.CanPickup(player);
        }

        public override void CompletePickup()
        {
            if (_targetPlayer != null)
            {
                _targetPlayer.PaletteFlashEffect.Start(Effects.PaletteFlashAnimation.HEAL_CHARGING_STATION);

                if (_targetPlayer.Status != null)
                    _targetPlayer.Status.HealSquire(HealAmount);
            }
            base.CompletePickup();
        }
    }
}
