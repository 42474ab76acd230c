/*
 * A pickup that adds lives to the collecting player. When given a treasure index, it also records
 * that index as a bit in the player's save, so an achievement can unlock once enough treasures are
 * counted.
 */
using Paris.Engine;
using Paris.Game.Data;
using Paris.Game.Recorder;
using System.ComponentModel;
using Paris.Game.HUD;

namespace Paris.Game.Actor.Pickups
{
    public sealed class LifePickup : Pickup
    {
        /// <summary>
        /// Used as a bit position in a long mask, so two pickups sharing an index count as one
        /// treasure.
        /// </summary>
        [GameObjectAttributes]
        [Category("Instance")]
        [Description("Unique (important!) index for the Treasure Hunter achievement. -1 means not taken into account.")]
        public int TreasureIndex { get; set; } = -1;

        public override bool CanFlashDuringIdle => false;

        public override bool CanPickup(Player player)
        {
            return base.CanPickup(player);
        }

        public override void CompletePickup()
        {
            if (_targetPlayer != null && _targetPlayer.Status != null)
            {
                int amount = 1;
                // Starts at one life; HasKey receives amount by ref and may replace it.
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.LifePickupAddValue, ref amount);
                _targetPlayer.IncreaseLifeCount(amount);
            }

            base.CompletePickup();

            if (TreasureIndex >= 0 && !RecorderManager.Singleton.HasAuthority && !GameInfo.Singleton.IsStoryModeRemixed)
            {
                Player player = Player.GetScenePlayer();
                if (player != null && player.CurrentSave != null)
                {
                    // Example: index 3 ORs in 8 (1L << 3), and taking the same treasure again
                    // leaves the mask unchanged.
                    player.CurrentSave.HiddenTreasuresPickedUp |= 1L << TreasureIndex;
                    // A save is requested only when UnlockOnRequirement returns true.
                    if (AchievementData.UnlockOnRequirement(AchievementID.TreasureHunter, player.CurrentSave.HiddenTreasuresPickedUpCount))
                        player.CurrentSave.RequestSave = true;
                }
            }
        }
    }
}
