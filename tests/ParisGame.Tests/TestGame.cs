using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine.Data;
using Paris.Engine.Game.Data;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Game;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Menu;
using Paris.System.Input;
using Xunit;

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

        /// <summary>
        /// Starts the game as Program does (windowed, no sound, one frame drawn for each update with no wait for the
        /// screen: the steps follow one another at once; and the given switches) and steps it to the main menu.
        /// </summary>
        public static Start.ParisGame StartToMainMenu(params string[] switches)
        {
            string[] args = new string[switches.Length + 4];
            args[0] = "-windowed";
            args[1] = "-nosound";
            args[2] = "-forcedraw";
            args[3] = "-disablevsync";
            switches.CopyTo(args, 4);
            Start.ParisGame game = new Start.ParisGame(ParamManager.ParseParams(args));
            Assert.True(StartTests.RunUntil(game, c => c is MainMenu, 60 * 30));
            return game;
        }

        /// <summary>
        /// What the title screen's press and the choice of a slot do: the weapons fetched and the host player holding
        /// the slot's save, begun in story mode on normal.
        /// </summary>
        public static SaveGame TakeSlot(SaveSlot slot = SaveSlot.Story)
        {
            GameInfo.Singleton.FetchWeapons();
            PlayerInfo player = PlayerManager.Singleton.HostPlayer ?? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1);
            SaveGame save = SaveSystemBase.Singleton.GetSaveOfType<SaveGame>(0, slot);
            player.Save = save;
            GameInfo.Singleton.CurrentGameMode = GameMode.Story;
            GameInfo.Singleton.DifficultySetting = Difficulty.Normal;
            save.StartGameMode(GameMode.Story, Difficulty.Normal);
            return save;
        }

        /// <summary>Steps the game for the given number of frames.</summary>
        public static void Wait(Start.ParisGame game, int frames)
        {
            StartTests.RunUntil(game, c => false, frames);
        }

        /// <summary>An action of the content's input sets that the test presses: it counts as just pressed while Pressed is on.</summary>
        public class PressedAction : RecordableInputAction
        {
            public bool Pressed;

            public override bool IsJustTriggered
            {
                get { return Pressed || base.IsJustTriggered; }
            }
        }

        /// <summary>Runs the test with a PressedAction in place of the named action of an input set, as the players' controllers read it.</summary>
        public static void WithPressedAction(string setName, string actionName, Action<PressedAction> test)
        {
            InputActionSet set = InputActionManager.Singleton.GetActionSet(setName);
            int index = set.JsonActions.FindIndex(a => a.Name == actionName);
            InputAction action = set.JsonActions[index];
            set.JsonActions[index] = new PressedAction { Name = actionName, JsonInputs = action.JsonInputs };
            try
            {
                test((PressedAction)set.JsonActions[index]);
            }
            finally
            {
                set.JsonActions[index] = action;
            }
        }

        /// <summary>Presses the named action of an input set for one frame, as a key press does, then steps the game for a second.</summary>
        public static void Press(Start.ParisGame game, string setName, string actionName)
        {
            WithPressedAction(setName, actionName, key =>
            {
                key.Pressed = true;
                game.RunOneFrame();
            });
            Wait(game, 60);
        }

        /// <summary>Runs the test with the players' movement held in the given direction, as the recorder plays a movement back.</summary>
        public static void WithMovementHeld(Vector2 direction, Action test)
        {
            RecordableInputDirectionAction movement = (RecordableInputDirectionAction)InputActionManager.Singleton.GetActionSet("Player").GetDirectionAction("Movement");
            movement.UseRecordedData = true;
            movement.RecordedData.Direction = direction;
            try
            {
                test();
            }
            finally
            {
                movement.UseRecordedData = false;
            }
        }

        /// <summary>Runs the test with the user folder and the current folder (recordings) in a folder of its own.</summary>
        public static void InOwnFolders(string name, Action test)
        {
            string folder = Environment.CurrentDirectory;
            string userFolder = SaveSystemBase.UserFolder;
            SaveSystemBase.UserFolder = Path.Combine(userFolder, name);
            Environment.CurrentDirectory = Directory.CreateDirectory(SaveSystemBase.UserFolder).FullName;
            try
            {
                test();
            }
            finally
            {
                Environment.CurrentDirectory = folder;
                SaveSystemBase.UserFolder = userFolder;
            }
        }
    }
}
