/*
 * Keeps one save slot and switches the live Status and Inventory between the stored story objects
 * and throwaway ones for the other modes. StartGameMode picks the objects for a mode and
 * StartStage readies them for a stage; the derived counts, unlock checks and upgrade checks read
 * the current ones. Write saves the private story fields, never the live references, so non-story
 * runs leave nothing in the slot. Read and Write must keep the same field order after the
 * PlayerSave base data, and the read version is passed on to each stage record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Engine.Game.Data;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Progression;
using Paris.Game.System;

namespace Paris.Game
{
    /// <summary>
    /// One save slot: the story's status and inventory, the stages cleared, tower progress, workshop
    /// counters and the popups already seen. Speedrun, challenge and tournament runs play on a status
    /// and inventory of their own that are not saved.
    /// </summary>
    public class SaveGame : PlayerSave
    {
        /// <summary>Raise when the layout changes and gate each newly added read on it in Read.</summary>
        const int CURRENTVERSION = 1;
        /// <summary>
        /// Reported to the PlayerSave base; Read hands the read Version to each SaveGameStageInfo.
        /// </summary>
        protected override int CurrentVersion { get { return CURRENTVERSION; } }

        /// <summary>Speedrun time of a stage never finished.</summary>
        public const float INVALID_SPEEDRUN_TIME = -1f;

        /// <summary>
        /// One status serves both the classic and the remixed story; only the inventory is split by
        /// mode.
        /// </summary>
        private PlayerStatus _storyStatus = new PlayerStatus();
        private PlayerInventory _storyInventory = new PlayerInventory();
        private PlayerInventory _remixedInventory = new PlayerInventory();

        /// <summary>
        /// Points at _storyStatus in story mode, or at a fresh object that Write never saves.
        /// </summary>
        public PlayerStatus Status { get; private set; }
        /// <summary>
        /// Points at one of the two story inventories, or at a fresh one outside story mode.
        /// </summary>
        public PlayerInventory Inventory { get; private set; }
        public List<SaveGameStageInfo> StagesInfo { get; private set; } = new List<SaveGameStageInfo>();

        public Difficulty LastStoryDifficulty { get; set; } = Difficulty.Normal;
        public bool LastStoryModeRemixed { get; set; }
        public string LastSelectedStage { get; set; } = "";
        public string LastSelectedStageRemixed { get; set; } = "";
        /// <summary>Index of the next inverted tower stage; -1 before the tower is entered.</summary>
        public int InvertedTowerProgress { get; set; } = -1;
        /// <summary>
        /// Remixed counterpart of InvertedTowerProgress, also -1 before the tower is entered.
        /// </summary>
        public int InvertedTowerProgressRemixed { get; set; } = -1;
        public int SpiritsReleasedClassic { get; set; }
        public int SpiritsReleasedRemixed { get; set; }
        public bool HasPickedUpUltimateWeaponClassic { get; set; }
        public bool HasPickedUpUltimateWeaponRemixed { get; set; }
        public bool HasViewedPopupBlacksmith { get; set; }
        public bool HasViewedPopupInvertedTowerWarning { get; set; }
        public bool HasViewedPopupUnlockedRemixed { get; set; }
        public bool HasViewedPopupWorkshop { get; set; }
        public bool WorkshopHasVisitedBefore { get; set; }
        /// <summary>
        /// Stays at TournamentManager.HIGH_SCORE_NOT_SET until a tournament score is stored.
        /// </summary>
        public int BestTournamentScore { get; set; } = TournamentManager.HIGH_SCORE_NOT_SET;

        // Counters of the achievements.
        public int WallsDestroyed { get; set; }
        public int DemonsSlayed { get; set; }
        public int HorsemanDefeated { get; set; }
        public int WeaponsThrown { get; set; }
        public int WeaponsBroken { get; set; }
        public int SuccessfulParries { get; set; }
        public int SuccessfulDeflections { get; set; }
        /// <summary>One bit per hidden treasure index picked up.</summary>
        public long HiddenTreasuresPickedUp { get; set; }
        /// <summary>One bit per paladin spell type cast.</summary>
        public int PaladinSpellTypesCast { get; set; }

        public int HiddenTreasuresPickedUpCount
        {
            // Counts the set bits; example: 0b1011 gives 3. The cast to ulong makes bit 63 count
            // like any other bit.
            get { return global::System.Numerics.BitOperations.PopCount((ulong)HiddenTreasuresPickedUp); }
        }

        public int PaladinSpellTypesCastCount
        {
            // Same bit count over the 32 bits of PaladinSpellTypesCast.
            get { return global::System.Numerics.BitOperations.PopCount((uint)PaladinSpellTypesCast); }
        }

        public SaveGame() : base()
        {
            // A new slot starts on the story objects until StartGameMode chooses otherwise.
            Status = _storyStatus;
            Inventory = _storyInventory;
        }

        /// <summary>Seconds played on this slot.</summary>
        public float TimePlayed { get; private set; }

        /// <summary>When the slot was last written (UTC ticks); the latest slot is offered first.</summary>
        public long Timestamp { get; private set; }

        /// <summary>True once no load or delete is pending for the slot.</summary>
        public bool Ready
        {
            // RequestLoad and RequestDelete come from the PlayerSave base.
            get { return !RequestLoad && !RequestDelete; }
        }

        public void Tick(float deltaTime)
        {
            // Adds every tick's seconds with no cap; Reset puts it back to 0.
            TimePlayed += deltaTime;
        }

        /// <summary>Empties the slot for a new game.</summary>
        public override void Reset()
        {
            base.Reset();
            TimePlayed = 0f;
            Timestamp = 0;
            // New objects replace the old ones, so anything still holding the previous Status or
            // Inventory keeps the old values.
            _storyStatus = new PlayerStatus();
            _storyInventory = new PlayerInventory();
            _remixedInventory = new PlayerInventory();
            Status = _storyStatus;
            Inventory = _storyInventory;
            StagesInfo.Clear();
            WallsDestroyed = 0;
            DemonsSlayed = 0;
            HorsemanDefeated = 0;
            WeaponsThrown = 0;
            WeaponsBroken = 0;
            SuccessfulParries = 0;
            SuccessfulDeflections = 0;
            HiddenTreasuresPickedUp = 0;
            PaladinSpellTypesCast = 0;
            LastStoryDifficulty = Difficulty.Normal;
            LastStoryModeRemixed = false;
            LastSelectedStage = "";
            LastSelectedStageRemixed = "";
            InvertedTowerProgress = -1;
            InvertedTowerProgressRemixed = -1;
            SpiritsReleasedClassic = 0;
            SpiritsReleasedRemixed = 0;
            HasPickedUpUltimateWeaponClassic = false;
            HasPickedUpUltimateWeaponRemixed = false;
            HasViewedPopupBlacksmith = false;
            HasViewedPopupInvertedTowerWarning = false;
            HasViewedPopupUnlockedRemixed = false;
            HasViewedPopupWorkshop = false;
            WorkshopHasVisitedBefore = false;
            BestTournamentScore = TournamentManager.HIGH_SCORE_NOT_SET;
        }

        /// <summary>
        /// Story plays on the slot's status and on the classic or remixed inventory; the other modes on
        /// fresh ones.
        /// </summary>
        public void StartGameMode(GameMode mode, Difficulty difficulty)
        {
            if (mode == GameMode.Story)
            {
                Status = _storyStatus;
                // The inventory follows GameInfo's remixed flag, while the status is the same
                // object in both story modes.
                Inventory = GameInfo.Singleton.IsStoryModeRemixed ? _remixedInventory : _storyInventory;
                LastStoryDifficulty = difficulty;
                // Lives carry over between story sessions and are refilled only when none are
                // left.
                if (Status.LifeCount <= 0)
                {
                    Status.ResetLives(difficulty);
                }
            }
            else
            {
                // Throwaway objects: Write saves only the private story fields, so these never
                // reach the slot.
                Status = new PlayerStatus();
                Inventory = new PlayerInventory();
                Status.ResetLives(difficulty);
            }
        }

        /// <summary>A stage starts with both characters healed, no status effect, and lives again after a game over.</summary>
        public void StartStage(GameMode mode, Difficulty difficulty)
        {
            // Clearing the list directly sends no StatusEffectRemoved messages.
            Status.CurrentStatusEffects.Clear();
            // Also recomputes max HP, so a new upgrade count takes effect from the next stage.
            Status.RestoreFullHealth();
            // Non-story modes get full lives every stage; story refills only after a game over (0
            // lives).
            if (mode != GameMode.Story || Status.LifeCount <= 0)
            {
                Status.ResetLives(difficulty);
            }
        }

        /// <summary>The first clear of a classic stage hands a copy of the classic weapons to the remixed story.</summary>
        public void SetupRemixedInventory(bool isFirstTimeCompletingLevel)
        {
            if (!isFirstTimeCompletingLevel)
            {
                return;
            }
            // Reset first, so a repeated first clear replaces the remixed weapons instead of
            // adding to them.
            _remixedInventory.Reset();
            foreach (Weapon weapon in _storyInventory.EquippedWeapons)
            {
                // Clones keep the two inventories from sharing weapon objects, so wear in one
                // never changes the other.
                _remixedInventory.AddWeapon(weapon.Clone());
            }
            foreach (Weapon weapon in _storyInventory.StorageWeapons)
            {
                _remixedInventory.StorageWeapons.Add(weapon.Clone());
            }
            // Called once, after both the equipped and the storage copies are added.
            _remixedInventory.EquippedWeapons.Dirty();
        }

        public SaveGameStageInfo GetStageInfo(string stageName)
        {
            // Returns null when the stage has no record yet.
            return StagesInfo.Find(x => x.StageName == stageName);
        }

        public void ResetInvertedTowerProgress(bool remixed)
        {
            if (remixed)
            {
                InvertedTowerProgressRemixed = -1;
            }
            else
            {
                InvertedTowerProgress = -1;
            }
        }

        /// <summary>Remixed story opens once every world stage is cleared.</summary>
        public bool IsRemixModeEnabled()
        {
            // Same unlock as the tournament; the RemixMode cheat opens it without clearing any
            // stage.
            return StageManager.Singleton.HasClearedAllWorldStages(this) || CheatManager.Singleton.IsActive((int)GameCheats.RemixMode);
        }

        /// <summary>The tournament of bosses opens once every world stage is cleared.</summary>
        public bool IsTournamentModeEnabled()
        {
            return StageManager.Singleton.HasClearedAllWorldStages(this) || CheatManager.Singleton.IsActive((int)GameCheats.TournamentMode);
        }

        public bool IsPaladinUpgradedToCurrentMax()
        {
            GameSettings settings = GameSettings.Singleton;
            // The classic rank cap holds until the remixed story opens; the overall cap then
            // applies.
            int max = IsRemixModeEnabled() ? settings.WorkshopUpgradeMaxRankOverall : settings.WorkshopUpgradeMaxRankClassic;
            return Status.PaladinHealthUpgradeCount >= max;
        }

        public bool IsPaladinUpgradedToOverallMax()
        {
            return Status.PaladinHealthUpgradeCount >= GameSettings.Singleton.WorkshopUpgradeMaxRankOverall;
        }

        /// <summary>True when the carried spirit burden pays for the next health upgrade.</summary>
        public bool CanPaladinUpgrade()
        {
            // Example: upgrade count below the cap, burden 30 and a next requirement of 25 gives
            // true.
            return !IsPaladinUpgradedToCurrentMax()
                && Inventory.CurrentSpiritBurden >= GameSettings.Singleton.GetNextWorkshopUpgradeSpiritPointsRequirement(Status.PaladinHealthUpgradeCount);
        }

        public override bool Read(BinaryReader reader)
        {
            // When the base read fails, the method returns before any of this slot's fields
            // change.
            if (!base.Read(reader)) return false;
            TimePlayed = reader.ReadSingle();
            Timestamp = reader.ReadInt64();
            // Fresh objects are read so nothing from the previous contents leaks into the loaded
            // slot.
            _storyStatus = new PlayerStatus();
            _storyStatus.Read(reader);
            _storyInventory = new PlayerInventory();
            _storyInventory.Read(reader);
            _remixedInventory = new PlayerInventory();
            _remixedInventory.Read(reader);
            // A loaded slot starts on the classic story objects; StartGameMode selects the remixed
            // inventory when needed.
            Status = _storyStatus;
            Inventory = _storyInventory;
            StagesInfo.Clear();
            // A count followed by that many stage records, each read with the slot's Version.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var info = new SaveGameStageInfo();
                info.Read(reader, Version);
                StagesInfo.Add(info);
            }
            // From here on, the order must match Write field for field.
            LastStoryDifficulty = (Difficulty)reader.ReadInt32();
            LastStoryModeRemixed = reader.ReadBoolean();
            LastSelectedStage = reader.ReadString();
            LastSelectedStageRemixed = reader.ReadString();
            InvertedTowerProgress = reader.ReadInt32();
            InvertedTowerProgressRemixed = reader.ReadInt32();
            SpiritsReleasedClassic = reader.ReadInt32();
            SpiritsReleasedRemixed = reader.ReadInt32();
            HasPickedUpUltimateWeaponClassic = reader.ReadBoolean();
            HasPickedUpUltimateWeaponRemixed = reader.ReadBoolean();
            HasViewedPopupBlacksmith = reader.ReadBoolean();
            HasViewedPopupInvertedTowerWarning = reader.ReadBoolean();
            HasViewedPopupUnlockedRemixed = reader.ReadBoolean();
            HasViewedPopupWorkshop = reader.ReadBoolean();
            WorkshopHasVisitedBefore = reader.ReadBoolean();
            BestTournamentScore = reader.ReadInt32();
            WallsDestroyed = reader.ReadInt32();
            DemonsSlayed = reader.ReadInt32();
            HorsemanDefeated = reader.ReadInt32();
            WeaponsThrown = reader.ReadInt32();
            WeaponsBroken = reader.ReadInt32();
            SuccessfulParries = reader.ReadInt32();
            SuccessfulDeflections = reader.ReadInt32();
            HiddenTreasuresPickedUp = reader.ReadInt64();
            PaladinSpellTypesCast = reader.ReadInt32();
            return true;
        }

        /// <summary>Always writes the current layout, in the order Read reads it.</summary>
        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);
            // Stamped just before writing, so the value in memory matches the saved one.
            Timestamp = DateTime.UtcNow.Ticks;
            writer.Write(TimePlayed);
            writer.Write(Timestamp);
            // The private story fields are written, not Status or Inventory, so a non-story run is
            // never saved.
            _storyStatus.Write(writer);
            _storyInventory.Write(writer);
            _remixedInventory.Write(writer);
            writer.Write(StagesInfo.Count);
            foreach (var info in StagesInfo)
            {
                info.Write(writer);
            }
            writer.Write((int)LastStoryDifficulty);
            writer.Write(LastStoryModeRemixed);
            writer.Write(LastSelectedStage ?? "");
            writer.Write(LastSelectedStageRemixed ?? "");
            writer.Write(InvertedTowerProgress);
            writer.Write(InvertedTowerProgressRemixed);
            writer.Write(SpiritsReleasedClassic);
            writer.Write(SpiritsReleasedRemixed);
            writer.Write(HasPickedUpUltimateWeaponClassic);
            writer.Write(HasPickedUpUltimateWeaponRemixed);
            writer.Write(HasViewedPopupBlacksmith);
            writer.Write(HasViewedPopupInvertedTowerWarning);
            writer.Write(HasViewedPopupUnlockedRemixed);
            writer.Write(HasViewedPopupWorkshop);
            writer.Write(WorkshopHasVisitedBefore);
            writer.Write(BestTournamentScore);
            writer.Write(WallsDestroyed);
            writer.Write(DemonsSlayed);
            writer.Write(HorsemanDefeated);
            writer.Write(WeaponsThrown);
            writer.Write(WeaponsBroken);
            writer.Write(SuccessfulParries);
            writer.Write(SuccessfulDeflections);
            writer.Write(HiddenTreasuresPickedUp);
            writer.Write(PaladinSpellTypesCast);
        }
    }
}
