using System.Linq;
using Paris.Engine.Game.Data;
using Paris.Engine.Save;
using Paris.Game;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.System;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class StageListTests
    {
        /// <summary>
        /// On a new save only the world stages are open; each one played and cleared as the stage-end weapon clears it
        /// (StageManager.CompleteStage on the running stage) counts, and the last one opens the inverted tower (every
        /// world stage cleared), the remixed story and the tournament.
        /// </summary>
        [Fact]
        public void ClearingEveryWorldStageOpensTheTowerRemixedAndTheTournament()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                // A slot of its own: the clears are saved.
                SaveGame save = TestGame.TakeSlot((SaveSlot)3);
                save.Reset();
                save.StartGameMode(GameMode.Story, Difficulty.Normal);
                GameInfo.Singleton.IsStoryModeRemixed = false;

                StageManager stages = StageManager.Singleton;
                var worldStages = stages.Stages.Where(s => !s.IsRemix && s.InvertedTowerIndex < 0 && !s.TargetStageName.IsEmpty).ToList();
                Assert.Equal(worldStages.Count, stages.GetWorldStagesCount());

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

                // The remixed story starts with none of its world stages cleared.
                GameInfo.Singleton.IsStoryModeRemixed = true;
                Assert.False(stages.HasClearedAllWorldStages(save));
                GameInfo.Singleton.IsStoryModeRemixed = false;
            }
        }
    }
}
