using Paris.Engine;
using Paris.Engine.Context;
using Paris.Game.Levels;
using Xunit;
using Assert = Xunit.Assert;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class DebugTests
    {
        /// <summary>
        /// With debug on, the debug level select's button (F10) opens it over the main menu, and X starts the
        /// selected stage.
        /// </summary>
        [Fact]
        public void TheDebugLevelSelectStartsTheChosenStage()
        {
            try
            {
                using (Start.ParisGame game = TestGame.StartToMainMenu("+paris_debug"))
                {
                    TestGame.TakeSlot();
                    TestGame.Press(game, "Debug", "DebugLevelSelect");
                    TestGame.Press(game, "Menu", "MenuActionX");
                    Assert.True(StartTests.RunUntil(game, c => c is Stage && !ContextManager.Singleton.Loading, 60 * 5));
                }
            }
            finally
            {
                ParisGameHost.DebugEnabled = false;
            }
        }
    }
}
