using System;
using System.IO;
using System.Linq;
using Paris;
using Paris.Engine;
using Paris.Engine.Game.Data;
using Paris.Engine.Menu.Control;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Engine.System.Leaderboards;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.Menu;
using Paris.Game.System;
using Paris.System.Input;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class SpeedrunTests
    {
        /// <summary>Runs the first stage as a speedrun from the speedrun menu for about the given frames, then ends it as its stage-end weapon does.</summary>
        private static float Run(Start.ParisGame game, SaveGame save, StageInfo forest, int frames, Func<Stage, bool> check)
        {
            StageManager.Singleton.SwitchToStage(forest, save, false);
            Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
            Stage stage = (Stage)Paris.Engine.Context.ContextManager.Singleton.CurrentContext;
            StartTests.RunUntil(game, c => false, frames);
            Assert.True(check(stage));
            stage.Paladin.SendMessageAll(GameMessageType.WeaponOutroTransition);
            Assert.True(StartTests.RunUntil(game, c => c is SpeedrunMenu, 60 * 3));
            Assert.True(GameInfo.Singleton.HasSuccessfullyFinishedSpeedrun);
            return GameInfo.Singleton.LastSpeedrunTime;
        }

        /// <summary>
        /// A speedrun's time is kept as the slot's best and posted to the stage's board; the next run races the
        /// first one's recording as a ghost, and its better time replaces the best and ranks first on the board.
        /// </summary>
        [Fact]
        public void ARunsTimeIsSavedAndPostedAndTheNextRunRacesItsGhost()
        {
            // Its saves, scores and recordings are kept apart from the other tests'.
            string folder = Environment.CurrentDirectory;
            string userFolder = SaveSystemBase.UserFolder;
            SaveSystemBase.UserFolder = Path.Combine(userFolder, "Speedrun");
            Environment.CurrentDirectory = Directory.CreateDirectory(SaveSystemBase.UserFolder).FullName;
            try
            {
                using (Start.ParisGame game = new Start.ParisGame(ParamManager.ParseParams(new[] { "-windowed", "-nosound" })))
                {
                    Assert.True(StartTests.RunUntil(game, c => c is MainMenu, 60 * 30));
                    GameInfo.Singleton.FetchWeapons();
                    PlayerInfo player = PlayerManager.Singleton.HostPlayer ?? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1);
                    SaveGame save = SaveSystemBase.Singleton.GetSaveOfType<SaveGame>(0, SaveSlot.Story);
                    player.Save = save;
                    GameInfo.Singleton.CurrentGameMode = GameMode.Speedrun;
                    StageInfo forest = StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart);

                    float first = Run(game, save, forest, 120, s => true);
                    Assert.Equal(first, save.GetStageInfo(forest.ID).BestSpeedrunTime);

                    float second = Run(game, save, forest, 60, s => s.Scenes[0].GetGameObjectsOfType<PaladinGhost>().Any());
                    Assert.True(second < first);
                    Assert.Equal(second, save.GetStageInfo(forest.ID).BestSpeedrunTime);

                    Leaderboard board = SpeedrunLeaderboardMenu.GetStageLeaderboard(forest);
                    board.Refresh(LeaderboardManagerBase.FilterType.GLOBAL);
                    Assert.Equal(new[] { (int)Math.Round(second * 1000f), (int)Math.Round(first * 1000f) },
                        board.HighScores[(int)LeaderboardManagerBase.FilterType.GLOBAL].Select(e => e.value));
                }
            }
            finally
            {
                Environment.CurrentDirectory = folder;
                SaveSystemBase.UserFolder = userFolder;
                GameInfo.Singleton.CurrentGameMode = GameMode.Story;
            }
        }

        private class AchievementsMenuProbe : AchievementsMenu
        {
            public string[] Rows
            {
                get { return ((SelectionMenuControl)_menu.GetGameObjectByName("AchievementSelection")).Items.Select(i => i.ToString()).ToArray(); }
            }
        }

        /// <summary>The awards list every achievement; those unlocked show so, a hidden one stays hidden until it is unlocked.</summary>
        [Fact]
        public void TheAchievementsMenuShowsWhatIsUnlockedAndHidesLockedHiddenOnes()
        {
            TestGame.Setup();
            PlayerInfo added = PlayerManager.Singleton.HostPlayer == null ? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1) : null;
            try
            {
                Assert.True(AchievementData.Unlock(AchievementID.Kinship));
                Assert.True(AchievementData.UnlockOnRequirement(AchievementID.SwordMaster, 10));
                AchievementsMenuProbe menu = new AchievementsMenuProbe();
                menu.Init();
                menu.Reset();

                string[] rows = menu.Rows;
                Assert.Equal((int)AchievementID.Count, rows.Length);
                Assert.Equal("Kinship Unlocked", rows[(int)AchievementID.Kinship]);
                Assert.Equal("SwordMaster Unlocked", rows[(int)AchievementID.SwordMaster]);
                Assert.Equal("Pugilist Locked", rows[(int)AchievementID.Pugilist]);
                Assert.Equal(AchievementsMenu.HIDDEN_TEXT + " Locked", rows[(int)AchievementID.MoralCode]);
            }
            finally
            {
                if (added != null)
                    PlayerManager.Singleton.Players.Remove(added);
            }
        }
    }
}
