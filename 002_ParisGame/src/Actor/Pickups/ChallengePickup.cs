/*
 * A pickup that, outside editor mode, registers itself with the active MainHUD as a challenge
 * requirement on each reset. When a player has taken it, it reports the collection to that HUD
 * before the base class deactivates it.
 */
using Paris.Engine;
using Paris.Engine.Scene;
using Paris.Game.HUD;

namespace Paris.Game.Actor.Pickups
{
    public sealed class ChallengePickup : Pickup
    {
        public override bool CanPickup(Player player)
        {
            return base.CanPickup(player);
        }

        public override void Reset()
        {
            base.Reset();
            if (!GameContextManager.Singleton.EditorMode)
            {
                if (Scene2d.Active?.HUD is MainHUD hud)
                    hud.AddChallengePickupRequirement(this);
            }
        }

        public override void CompletePickup()
        {
            if (_targetPlayer != null)
            {
                if (Scene2d.Active?.HUD is MainHUD hud)
                    hud.CollectedChallengePickup(this);
            }

            base.CompletePickup();
        }
    }
}
