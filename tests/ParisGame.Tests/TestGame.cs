using System;
using System.IO;
using System.Runtime.CompilerServices;
using Paris.Engine.Data;
using Paris.Engine.Save;
using Paris.Game;
using Paris.Game.Data;

namespace ParisGame.Tests
{
    /// <summary>The game's settings and context manager, set up from content as Start.ParisGame does, without a window.</summary>
    public static class TestGame
    {
        /// <summary>Saves, achievements and scores of a test run go to a folder of its own.</summary>
        [ModuleInitializer]
        public static void UseOwnUserFolder()
        {
            SaveSystemBase.UserFolder = Path.Combine(Path.GetTempPath(), "ParisGame.Tests", Guid.NewGuid().ToString("N"));
        }

        public static GameContextManager Setup()
        {
            if (GameContextManager.Singleton == null)
            {
                GameContextManager contextManager = new GameContextManager();
                EngineSettings.Singleton = contextManager.LoadContent<EngineSettings>(Start.ParisGame.ENGINE_SETTINGS_PATH, true, false);
                GameSettings.Singleton = contextManager.LoadContent<GameSettings>(GameContextManager.GAME_SETTINGS_PATH, true, false);
            }
            return GameContextManager.Singleton;
        }
    }
}
