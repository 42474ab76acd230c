using System;
using NLog;
using Paris;
using Paris.Engine;
using Paris.Engine.Data;
using Paris.Game;

namespace Start
{
    /// <summary>
    /// The game: the engine's host window with the game's context manager, started on the settings in content.
    /// </summary>
    public class ParisGame : ParisGameHost
    {
        public const string ENGINE_SETTINGS_PATH = "Settings\\EngineSettings";

        public ParisGame(ParamFlag flags)
        {
            Graphics.IsFullScreen = !SettingsSaveGame.ForceStartWindowed;
            Graphics.SynchronizeWithVerticalRetrace = (flags & ParamFlag.DisableVSync) == 0;
            // ForceDraw renders one frame for each update; PowerSave leaves the 60 Hz pacing to the timer's sleep.
            IsFixedTimeStep = (flags & ParamFlag.ForceDraw) == 0 || (flags & ParamFlag.PowerSave) != 0;
            Window.Title = Project.ProjectTitle;
        }

        protected override void Initialize()
        {
            GameContextManager contextManager = new GameContextManager();
            EngineSettings.Singleton = contextManager.LoadContent<EngineSettings>(ENGINE_SETTINGS_PATH, true, false);
            base.Initialize();
            contextManager.Start();
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            LogManager.Setup().LoadConfiguration(builder => builder.ForLogger().FilterMinLevel(LogLevel.Info).WriteToConsole("${level:uppercase=true} ${logger:shortName=true}: ${message}"));
            ParamFlag flags = ParamManager.ParseParams(args);
            using (ParisGame game = new ParisGame(flags))
            {
                game.Run();
            }
        }
    }
}
