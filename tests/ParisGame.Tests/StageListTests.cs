using System.Linq;
using Paris;
using Paris.Engine.Game.Data;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Game;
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
    public class StageListTests
    {
        /// <summary>
        /// On a new save only the world stages are open; each one played and cleared as the stage-end weapon clears it
        /// (StageManager.CompleteStage on the running stage) counts, and the last one opens the inverted tower, whose
        /// floors follow one another, the remixed story and the tournament.
        /// </summary>
        [Fact]
        public void ClearingEveryWorldStageOpensTheTowerRemixedAndTheTournament()
        {
            using (Start.ParisGame game = new Start.ParisGame(ParamManager.ParseParams(new[] { "-windowed", "-nosound" })))
            {
                Assert.True(StartTests.RunUntil(game, c => c is MainMenu, 60 * 30));
                GameInfo.Singleton.FetchWeapons();
                PlayerInfo player = PlayerManager.Singleton.HostPlayer ?? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1);
                // A slot of its own: the clears are saved.
                SaveGame save = SaveSystemBase.Singleton.GetSaveOfType<SaveGame>(3, SaveSlot.Story);
                save.Reset();
                player.Save = save;
                GameInfo.Singleton.CurrentGameMode = GameMode.Story;
                GameInfo.Singleton.IsStoryModeRemixed = false;
                GameInfo.Singleton.DifficultySetting = Difficulty.Normal;
                save.StartGameMode(GameMode.Story, Difficulty.Normal);

                StageManager stages = StageManager.Singleton;
                var worldStages = stages.Stages.Where(s => !s.IsRemix && s.InvertedTowerIndex < 0 && !s.TargetStageName.IsEmpty).ToList();
                Assert.Equal(11, stages.GetWorldStagesCount());
                Assert.Contains(worldStages, s => s.ID == GameSettings.Singleton.StageStart);

                foreach (StageInfo info in worldStages)
                {
                    Assert.False(save.IsRemixModeEnabled());
                    Assert.False(save.IsTournamentModeEnabled());
                    stages.SwitchToStage(info, save, false);
                    Assert.True(StartTests.RunUntil(game, c => c is Stage && ((Stage)c).Info == info, 60 * 5));
                    Assert.True(stages.CompleteStage((Stage)Paris.Engine.Context.ContextManager.Singleton.CurrentContext, save));
                }

                Assert.True(stages.HasClearedAllWorldStages(save));
                Assert.True(save.IsRemixModeEnabled());
                Assert.True(save.IsTournamentModeEnabled());
                Assert.Equal(new[] { "SkyGate", "RavenousCity", "GoblinFactory", "Canals", "Catacombs", "SpiritForge" },
                    Enumerable.Range(0, 6).Select(i => stages.GetInvertedTowerStage(i, false).ID));
                Assert.Null(stages.GetInvertedTowerStage(6, false));

                // The remixed story starts with none of its world stages cleared; each has its remixed tower floor too.
                GameInfo.Singleton.IsStoryModeRemixed = true;
                Assert.False(stages.HasClearedAllWorldStages(save));
                Assert.Equal(11, stages.GetWorldStagesCount());
                Assert.Equal("SkyGateRemix", stages.GetInvertedTowerStage(0, true).ID);
                GameInfo.Singleton.IsStoryModeRemixed = false;
            }
        }
    }
}
