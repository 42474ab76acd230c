/*
 * Drives game saves through the save system the way the game uses them: a test sets fields, raises
 * a save request and lets Update write the file, then checks the data by loading a fresh instance
 * through Reload. Speedrun results and settings reach the saves through the game's own managers,
 * not through direct field writes. Tests that change shared singletons or static settings restore
 * them in a finally block, because every class in the "Game" collection shares that state.
 */
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Game.Data;
using Paris.Engine.Save;
using Paris.Game;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.System;
using Paris.System.Input;
using Xunit;

namespace ParisGame.Tests
{
    /// <summary>The saves go through the save system as the game registers them: written, then read by another.</summary>
    [Collection("Game")]
    public class SaveTests
    {
        /// <summary>
        /// Loading is checked on a fresh instance that shares only PlayerID, Slot and FileName with
        /// the written save, so the values come from the file and not from memory; the tests depend
        /// on a single Update of a new system loading an added save.
        /// </summary>
        internal static T Reload<T>(T written) where T : PlayerSave, new()
        {
            SaveSystemBase system = new SaveSystemBase();
            T read = new T { PlayerID = written.PlayerID, Slot = written.Slot, FileName = written.FileName };
            system.Add(read);
            system.Update();
            return read;
        }

        /// <summary>A slot and the user save are read back as written; the slot is emptied when deleted.</summary>
        [Fact]
        public void ASaveSlotAndTheUserSaveAreReadBackAsWrittenAndTheSlotEmptiedWhenDeleted()
        {
            TestGame.Setup();
            // Slot 0 of the shared user folder is played in by other tests: this one starts from an empty folder.
            TestGame.InOwnFolders("Slots", () =>
            {
                SaveSystemBase system = new SaveSystemBase();
                // Asking the system for the save adds it, so the Update below tries to load it
                // along with the user save.
                SaveGame save = system.GetSaveOfType<SaveGame>(0, SaveSlot.Story);
                GameUserSave user = new GameUserSave();
                system.Add(user);
                system.Update();
                // The folder is empty, so there is no file to load and Loaded stays false.
                Assert.False(save.Loaded);

                save.StagesInfo.Add(new SaveGameStageInfo { StageName = "World1/Forest", HighestDifficulty = Difficulty.Hard, WasCompletedWithMaxBurden = true, BestSpeedrunTime = 83.5f });
                save.LastSelectedStage = "World1/Forest";
                save.LastStoryDifficulty = Difficulty.Hard;
                save.InvertedTowerProgress = 2;
                save.BestTournamentScore = 4200;
                save.DemonsSlayed = 12;
                // This is a bit mask, and the reload checks its count of set bits: 0b1011 has bits
                // 0, 1 and 3 set, so HiddenTreasuresPickedUpCount is expected to be 3.
                save.HiddenTreasuresPickedUp = 0b1011;
                save.HasViewedPopupWorkshop = true;
                save.Status.PaladinHealthUpgradeCount = 3;
                // TimePlayed starts at zero here, so one Tick of 95 is what reads back as 95.
                save.Tick(95f);
                // Setting the flag writes nothing yet; the file is written by the Update after the
                // user save is also flagged, so one Update writes both.
                save.RequestSave = true;
                user.HasUnlockedAlternateTitleScreenMusic = true;
                user.BestOverallTournamentScore = 9100;
                user.StagesInfo.Add(new UserSaveGameStageInfo { StageName = "World1/Forest", BestOverallSpeedrunTime = 61.25f });
                user.RequestSave = true;
                system.Update();

                SaveGame read = Reload(save);
                Assert.True(read.Loaded);
                SaveGameStageInfo stage = Assert.Single(read.StagesInfo);
                // BeatOnHardAtMaxBurden was never set, so it is expected to read back false even
                // though the stage was recorded on Hard with max burden.
                Assert.Equal(("World1/Forest", Difficulty.Hard, true, false, 83.5f),
                    (stage.StageName, stage.HighestDifficulty, stage.WasCompletedWithMaxBurden, stage.BeatOnHardAtMaxBurden, stage.BestSpeedrunTime));
                Assert.Equal(("World1/Forest", Difficulty.Hard, 2, 4200, 12, 3, true, 3),
                    (read.LastSelectedStage, read.LastStoryDifficulty, read.InvertedTowerProgress, read.BestTournamentScore,
                     read.DemonsSlayed, read.HiddenTreasuresPickedUpCount, read.HasViewedPopupWorkshop, read.Status.PaladinHealthUpgradeCount));
                Assert.Equal(95f, read.TimePlayed);
                Assert.Equal(save.Timestamp, read.Timestamp);
                GameUserSave readUser = Reload(user);
                Assert.Equal((true, 9100, 61.25f), (readUser.HasUnlockedAlternateTitleScreenMusic, readUser.BestOverallTournamentScore, Assert.Single(readUser.StagesInfo).BestOverallSpeedrunTime));

                // Deleting a save clears the in-memory fields as well as the file, which is why
                // both are checked after the Update.
                save.RequestDelete = true;
                system.Update();
                Assert.Empty(save.StagesInfo);
                Assert.Equal(0, save.DemonsSlayed);
                Assert.False(Reload(save).Loaded);
            });
        }

        /// <summary>A speedrun's time is kept when it beats the slot's best; the user's best across slots likewise.</summary>
        [Fact]
        public void OnlyAFasterSpeedrunBecomesTheSlotsAndTheUsersBestTime()
        {
            TestGame.Setup();
            SaveSystemBase system = new SaveSystemBase();
            // A separate file name keeps the overall bests in this test apart from the user save
            // the other tests write.
            GameUserSave user = new GameUserSave { FileName = "GameUserSave-Speedruns.sav" };
            system.Add(user);
            SaveGame slot = system.GetSaveOfType<SaveGame>(1, SaveSlot.Story);
            SaveGame otherSlot = system.GetSaveOfType<SaveGame>(2, SaveSlot.Story);
            system.Update();
            StageInfo stage = new StageInfo { ID = "World1/Forest" };

            // FinishSpeedrun returns true when the time is a new best: 80 is the first time, 90 is
            // slower than 80, and 70 beats 80.
            Assert.True(StageManager.Singleton.FinishSpeedrun(stage, 80f, slot));
            Assert.False(StageManager.Singleton.FinishSpeedrun(stage, 90f, slot));
            Assert.True(StageManager.Singleton.FinishSpeedrun(stage, 70f, slot));
            // This returns false because 75 does not beat the user's overall best of 70, yet 75
            // still becomes this slot's best, as the reload below shows.
            Assert.False(StageManager.Singleton.FinishSpeedrun(stage, 75f, otherSlot));
            try
            {
                // While this code is active, a run of 10 is neither reported nor kept, so the
                // slot's best stays 70; the finally deactivates it so that later tests play
                // without it.
                GameGoblin.Singleton.ActivateCode(0, (int)GameGoblin.CodeKey.Lives, true, 0, 9, 9f);
                Assert.False(StageManager.Singleton.FinishSpeedrun(stage, 10f, slot));
            }
            finally
            {
                GameGoblin.Singleton.DeactivateCode(0);
            }
            // Nothing here sets RequestSave, so the reloads below pass only if FinishSpeedrun asks
            // for the writes itself.
            system.Update();

            Assert.Equal(70f, Reload(slot).GetStageInfo(stage.ID).BestSpeedrunTime);
            Assert.Equal(75f, Reload(otherSlot).GetStageInfo(stage.ID).BestSpeedrunTime);
            Assert.Equal(70f, Reload(user).GetStageInfo(stage.ID).BestOverallSpeedrunTime);
        }

        [Fact]
        public void SettingsAndRemappedButtonsAreWrittenAndAppliedOnLoad()
        {
            TestGame.Setup();
            // Another test may already have loaded the action sets, and loading only when they are
            // missing avoids loading them twice.
            if (InputActionManager.Singleton.GetActionSet("Player") == null)
                InputActionManager.Singleton.Load();
            InputAction jump = InputActionManager.Singleton.GetActionSet("Player").GetAction("Jump");
            // The live values are kept here so the finally can put them back for the other tests.
            float music = AudioManager.Singleton.MusicVolume;
            WeaponBlacksmithSetting blacksmith = GameInfo.Singleton.BlacksmithSettings;
            try
            {
                SaveSystemBase system = new SaveSystemBase();
                SettingsSaveGame settings = new SettingsSaveGame();
                system.Add(settings);
                system.Update();
                AudioManager.Singleton.MusicVolume = 0.25f;
                SettingsSaveGame.StaticVibration = false;
                SettingsSaveGame.StaticDisplayFilterType = 2;
                GameInfo.Singleton.BlacksmithSettings = WeaponBlacksmithSetting.Everything;
                jump.CustomInputs = new List<InputData> { new InputData { Source = InputSource.Keyboard, InputID = 88 } };
                system.RequestSave(typeof(SettingsSaveGame));
                system.Update();

                // The live values are overwritten before reloading, so the asserts below pass only
                // if loading the settings applies them again.
                AudioManager.Singleton.MusicVolume = 1f;
                GameInfo.Singleton.BlacksmithSettings = WeaponBlacksmithSetting.Personal;
                jump.CustomInputs = null;
                Assert.True(Reload(settings).Loaded);

                Assert.Equal(0.25f, AudioManager.Singleton.MusicVolume);
                Assert.False(SettingsSaveGame.StaticVibration);
                // The filter written through the static setting is checked on GameContextManager,
                // which shows that loading applies it to the display.
                Assert.Equal(2, GameContextManager.Singleton.DisplayFilterType);
                Assert.Equal(WeaponBlacksmithSetting.Everything, GameInfo.Singleton.BlacksmithSettings);
                // Jump's CustomInputs was cleared before the reload, so this single key, keyboard
                // input 88, must come from the settings file.
                InputData key = Assert.Single(jump.Inputs);
                Assert.Equal((InputSource.Keyboard, 88), (key.Source, key.InputID));
            }
            finally
            {
                AudioManager.Singleton.MusicVolume = music;
                GameInfo.Singleton.BlacksmithSettings = blacksmith;
                jump.CustomInputs = null;
                // Reset on a new settings save and filter 0 put the shared static settings back
                // for later tests.
                new SettingsSaveGame().Reset();
                GameContextManager.Singleton.ApplyDisplayFilter(0);
            }
        }
    }
}
