using Paris.Engine;
using Paris.Engine.Game.Data;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Game;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.System;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class StageTests
    {
        /// <summary>
        /// The story's first stage, started from the title screen as the difficulty choice starts it: the stage
        /// context comes up and the Paladin lands on its floor, unhurt.
        /// </summary>
        [Fact]
        public void TheFirstStageStartsWithThePaladinOnItsFloor()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                // What the press on the title screen, a new game on slot 0 and the difficulty choice do.
                SaveGame save = TestGame.TakeSlot();
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart), save, false, false);

                Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
                Stage stage = (Stage)Paris.Engine.Context.ContextManager.Singleton.CurrentContext;
                TestGame.Wait(game, 60 * 2);

                Assert.NotNull(stage.Paladin);
                Assert.Equal(320f, stage.Paladin.Position.Y);
                Assert.Equal(stage.Paladin.MaxHP, stage.Paladin.HP);
            }
        }
    }
}
