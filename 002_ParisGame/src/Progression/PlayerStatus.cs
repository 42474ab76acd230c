/*
 * Holds the two characters' health, the shared life count and the active status effects for one
 * run, and announces changes through MessageSystem. RestoreFullHealth derives max HP from
 * GameSettings and the upgrade count, so it must run again after either changes. The lives methods
 * and the status effect methods always go through helpers that log the change and send a message.
 * Write and Read store only HP, max HP, upgrade count and lives, in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine.Game.Data;
using Paris.Engine.Messaging;
using Paris.Game.Data;

namespace Paris.Game.Progression
{
    /// <summary>
    /// The Paladin's and the Squire's health, the lives left and the status effects active on them.
    /// </summary>
    public class PlayerStatus
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        public enum StatusEffect
        {
            AttackUp,
            AttackDown,
            DefenseUp,
            DefenseDown,
            DurabilityUp,
            DurabilityDown,
            SpeedUp,
            Slowdown,
            Blessing,
            Curse,
            Deflect,
            Beam,
            MindControl,
            Wings,
        }

        /// <summary>
        /// Lower bound that HealPaladin clamps to; RestoreFullHealth sets it back to 0.
        /// </summary>
        public int PaladinHP { get; set; }
        public int PaladinMinHP { get; set; }
        public int PaladinMaxHP { get; set; }
        public int SquireHP { get; set; }
        public int SquireMinHP { get; set; }
        public int SquireMaxHP { get; set; }
        /// <summary>
        /// Adds one WorkshopUpgradePaladinMaxHPBonusPerRank to PaladinMaxHP per rank, but only when
        /// RestoreFullHealth runs next.
        /// </summary>
        public int PaladinHealthUpgradeCount { get; set; }
        /// <summary>
        /// Read sets this directly without sending LivesChanged; every other change goes through
        /// SendLivesChanged.
        /// </summary>
        public int LifeCount { get; private set; }
        /// <summary>
        /// AddStatusEffect keeps one entry per effect; clearing the list directly sends no
        /// StatusEffectRemoved message.
        /// </summary>
        public List<StatusEffect> CurrentStatusEffects { get; } = new List<StatusEffect>();

        public PlayerStatus()
        {
            // Without GameSettings both max HP stay 0, so a new status starts at 0 HP.
            RestoreFullHealth();
        }

        /// <summary>Max HP from the settings plus the workshop upgrades, both characters healed to it.</summary>
        public void RestoreFullHealth()
        {
            GameSettings settings = GameSettings.Singleton;
            // With no settings the max HP keep their previous values and HP is still refilled to
            // them.
            if (settings != null)
            {
                // Example: PaladinHP 100, bonus 20 per rank, 2 ranks gives PaladinMaxHP 140.
                PaladinMaxHP = settings.PaladinHP + PaladinHealthUpgradeCount * settings.WorkshopUpgradePaladinMaxHPBonusPerRank;
                SquireMaxHP = settings.SquireHP;
            }
            PaladinMinHP = 0;
            SquireMinHP = 0;
            PaladinHP = PaladinMaxHP;
            SquireHP = SquireMaxHP;
        }

        /// <summary>Lives for a new run at this difficulty.</summary>
        public void ResetLives(Difficulty difficulty)
        {
            // Falls back to 0 lives when no settings are loaded.
            LifeCount = GameSettings.Singleton != null ? GameSettings.Singleton.StartingLives.Get(difficulty) : 0;
            SendLivesChanged();
        }

        public void IncreaseLifeCount(int amount)
        {
            int max = GameSettings.Singleton != null ? GameSettings.Singleton.MaximumLives : int.MaxValue;
            // Example: 4 lives plus 3 with a maximum of 5 gives 5; without settings there is no
            // cap.
            LifeCount = Math.Min(LifeCount + amount, max);
            SendLivesChanged();
        }

        public void DecreaseLifeCount()
        {
            // Floors at 0; LivesChanged is still sent when the count was already 0.
            LifeCount = Math.Max(LifeCount - 1, 0);
            SendLivesChanged();
        }

        /// <summary>Heals up to the max HP and returns the HP actually gained.</summary>
        public int HealPaladin(int amount)
        {
            int before = PaladinHP;
            // Example: HP 80, max 100, heal 50 clamps to 100 and returns 20; a negative amount
            // lowers HP no further than the min and returns a negative gain.
            PaladinHP = Math.Clamp(PaladinHP + amount, PaladinMinHP, PaladinMaxHP);
            return PaladinHP - before;
        }

        /// <summary>Heals up to the max HP and returns the HP actually gained.</summary>
        public int HealSquire(int amount)
        {
            int before = SquireHP;
            SquireHP = Math.Clamp(SquireHP + amount, SquireMinHP, SquireMaxHP);
            return SquireHP - before;
        }

        public void AddStatusEffect(StatusEffect effect)
        {
            // The Contains check keeps duplicates out and sends StatusEffectAdded only on a real
            // add.
            if (!CurrentStatusEffects.Contains(effect))
            {
                CurrentStatusEffects.Add(effect);
                _log.Info("Status effect added: {0}", effect);
                MessageSystem.Singleton.SendMessage(null, (int)GameMessageType.StatusEffectAdded, new StatusEffectMessageInfo(effect), false, false);
            }
        }

        public void RemoveStatusEffect(StatusEffect effect)
        {
            // Remove returns false when the effect is absent, so no message is sent then.
            if (CurrentStatusEffects.Remove(effect))
            {
                _log.Info("Status effect removed: {0}", effect);
                MessageSystem.Singleton.SendMessage(null, (int)GameMessageType.StatusEffectRemoved, new StatusEffectMessageInfo(effect), false, false);
            }
        }

        private void SendLivesChanged()
        {
            _log.Info("Lives: {0}", LifeCount);
            // Carries no payload; listeners read LifeCount themselves.
            MessageSystem.Singleton.SendMessage(null, (int)GameMessageType.LivesChanged, null, false, false);
        }

        public void Write(BinaryWriter writer)
        {
            // Min HP and status effects are not part of this layout.
            writer.Write(PaladinHP);
            writer.Write(PaladinMaxHP);
            writer.Write(SquireHP);
            writer.Write(SquireMaxHP);
            writer.Write(PaladinHealthUpgradeCount);
            writer.Write(LifeCount);
        }

        public void Read(BinaryReader reader)
        {
            PaladinHP = reader.ReadInt32();
            PaladinMaxHP = reader.ReadInt32();
            SquireHP = reader.ReadInt32();
            SquireMaxHP = reader.ReadInt32();
            PaladinHealthUpgradeCount = reader.ReadInt32();
            LifeCount = reader.ReadInt32();
            // Status effects are not stored, so a loaded status starts with none; min HP keep
            // their current values.
            CurrentStatusEffects.Clear();
        }
    }
}
