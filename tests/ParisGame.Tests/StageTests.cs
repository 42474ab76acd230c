using Paris.Game.Levels;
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
                Stage stage = GameOverTests.StartFirstStage(game, TestGame.TakeSlot());

                Assert.NotNull(stage.Paladin);
                Assert.Equal(320f, stage.Paladin.Position.Y);
                Assert.Equal(stage.Paladin.MaxHP, stage.Paladin.HP);
            }
        }
    }
}
