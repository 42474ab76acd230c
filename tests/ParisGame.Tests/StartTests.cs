/*
 * Starts the real game with command-line parameters and steps it frame by frame to check that it
 * reaches the logo screen and then the main menu.
 */
using System;
using Paris;
using Context = Paris.Engine.Context.Context;
using ContextManager = Paris.Engine.Context.ContextManager;
using Paris.Game.Menu;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        /// <summary>Starts the game as Program does and steps it until the given context is current.</summary>
        public static bool RunUntil(Start.ParisGame game, Func<Context, bool> reached, int maxFrames)
        {
            // The loop stops at the first frame whose current context passes the check; a context
            // that is still null before the first screen never passes.
            for (int frame = 0; frame < maxFrames; frame++)
            {
                game.RunOneFrame();
                if (ContextManager.Singleton.CurrentContext != null && reached(ContextManager.Singleton.CurrentContext))
                    return true;
            }
            return false;
        }

        [Fact]
        public void TheGameStartsOnTheLogoScreenAndReachesTheTitleScreen()
        {
            using (Start.ParisGame game = new Start.ParisGame(ParamManager.ParseParams(new[] { "-windowed", "-nosound" })))
            {
                Assert.True(RunUntil(game, c => c is LogoScreen, 10));
                // The same game goes on from the logo screen, with up to 1800 more frames to reach
                // the main menu.
                Assert.True(RunUntil(game, c => c is MainMenu, 60 * 30));
            }
        }
    }
}
