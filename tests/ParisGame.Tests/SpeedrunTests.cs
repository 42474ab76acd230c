using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Game.Data;
using Paris.Engine.Scene;
using Paris.Engine.System.Leaderboards;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.Menu;
using Paris.Game.System;
using Paris.Game.Triggers;
using Xunit;
using Assert = Xunit.Assert;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class SpeedrunTests
    {
        /// <summary>A spot of the first scene, between the frog and the exit, where the Paladin of the first run stands.</summary>
        private static readonly Vector3 Mark = new Vector3(1300f, 320f, 0f);

        /// <summary>
        /// Starts the stage chosen in the speedrun menu; the Paladin does what inFirstScene makes him do, then walks
        /// through the exit into the boss arena, where the boss dies once its intro is over and its stage-end weapon
        /// ends the run back in the speedrun menu.
        /// </summary>
        private static float Run(Start.ParisGame game, StageInfo stage, Action<Paladin> inFirstScene)
        {
            TestGame.Press(game, "Menu", "MenuAccept");
            Assert.True(StartTests.RunUntil(game, c => c is Stage && !ContextManager.Singleton.Loading, 60 * 5));
            Assert.Same(stage, ((Stage)ContextManager.Singleton.CurrentContext).Info);
            Paladin paladin = ((Stage)ContextManager.Singleton.CurrentContext).Paladin;
            inFirstScene(paladin);

            BossArenaTests.BossMessages messages = new BossArenaTests.BossMessages();
            // A step before the first scene's exit into the boss arena.
            paladin.TeleportTo(Scene2d.Active.GetGameObjectsOfType<LevelSwitchTrigger>().First().Position - new Vector3(36f, 0f, 0f));
            TestGame.WithMovementHeld(Vector2.UnitX, () => Assert.True(StartTests.RunUntil(game, c => !Scene2d.Active.PlayfieldPath.EndsWith("canada_1"), 60 * 5)));
            Assert.True(StartTests.RunUntil(game, c => messages.Received.Contains((int)GameMessageType.BossIntroEnd), 60 * 20));
            ((Character)Scene2d.Active.GetGameObjectsOfType<IBoss>().First(b => b.IsEndOfStageBoss).GameObject).Kill();
            Assert.True(StartTests.RunUntil(game, c => c is SpeedrunMenu, 60 * 30));
            Assert.True(GameInfo.Singleton.HasSuccessfullyFinishedSpeedrun);
            return GameInfo.Singleton.LastSpeedrunTime;
        }

        /// <summary>
        /// A speedrun's time is kept as the slot's best and posted to the stage's board; the next run races the
        /// first one's recording as a ghost (the ghost goes where the first run's Paladin went), and its better time
        /// replaces the best and ranks first on the board.
        /// </summary>
        [Fact]
        public void ARunsTimeIsSavedAndPostedAndTheNextRunRacesItsGhost()
        {
            try
            {
                TestGame.InOwnFolders("Speedrun", () =>
                {
                    using (Start.ParisGame game = TestGame.StartToMainMenu())
                    {
                        SaveGame save = TestGame.TakeSlot();
                        GameInfo.Singleton.CurrentGameMode = GameMode.Speedrun;
                        save.StartGameMode(GameMode.Speedrun, Difficulty.Normal);
                        // The menu focuses the stage last run: the first stage.
                        StageInfo forest = StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart);
                        GameInfo.Singleton.CurrentSpeedrunStage = forest;
                        ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextSpeedrunMenu, 0f, Color.Black, true, true);
                        Assert.True(StartTests.RunUntil(game, c => c is SpeedrunMenu && !ContextManager.Singleton.Loading, 60 * 5));

                        float first = Run(game, forest, paladin =>
                        {
                            TestGame.Wait(game, 60);
                            paladin.TeleportTo(Mark);
                            TestGame.Wait(game, 60 * 2);
                        });
                        Assert.Equal(first, save.GetStageInfo(forest.ID).BestSpeedrunTime);

                        float second = Run(game, forest, paladin =>
                            Assert.True(StartTests.RunUntil(game, c => paladin.Position.X < Mark.X - 200f
                                && Scene2d.Active.GetGameObjectsOfType<PaladinGhost>().Any(g => Math.Abs(g.Position.X - Mark.X) < 4f), 60 * 3)));
                        Assert.True(second < first);
                        Assert.Equal(second, save.GetStageInfo(forest.ID).BestSpeedrunTime);

                        Leaderboard board = SpeedrunLeaderboardMenu.GetStageLeaderboard(forest);
                        board.Refresh(LeaderboardManagerBase.FilterType.GLOBAL);
                        Assert.Equal(new[] { (int)Math.Round(second * 1000f), (int)Math.Round(first * 1000f) },
                            board.HighScores[(int)LeaderboardManagerBase.FilterType.GLOBAL].Select(e => e.value));
                    }
                });
            }
            finally
            {
                GameInfo.Singleton.CurrentGameMode = GameMode.Story;
            }
        }
    }
}
