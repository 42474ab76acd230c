using System.IO;
using Paris;
using Paris.Engine;
using ContextManager = Paris.Engine.Context.ContextManager;
using Paris.Engine.Controller;
using Paris.Engine.Game.Data;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Game;
using Paris.Game.Actor;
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
    public class PlayTests
    {
        /// <summary>A menu action that counts as just pressed while its name is Pressed: a key press without a keyboard.</summary>
        private class PressedAction : InputAction
        {
            public static string Pressed;

            public override bool IsJustTriggered
            {
                get { return Pressed == Name; }
            }
        }

        private static void Press(Start.ParisGame game, string action)
        {
            PressedAction.Pressed = action;
            game.RunOneFrame();
            PressedAction.Pressed = null;
            StartTests.RunUntil(game, c => false, 60);
        }

        private static SaveGame StartSave(int slot)
        {
            SaveGame save = SaveSystemBase.Singleton.GetSaveOfType<SaveGame>(0, (SaveSlot)slot);
            save.StartGameMode(GameMode.Story, Difficulty.Normal);
            return save;
        }

        private static void KillPaladinThenSquire(Start.ParisGame game, Stage stage)
        {
            stage.Paladin.Kill();
            Assert.True(StartTests.RunUntil(game, c => stage.Squire.IsActivePlayerObject, 60 * 3));
            stage.Squire.Kill();
            StartTests.RunUntil(game, c => false, 60 * 6);
        }

        /// <summary>
        /// The Paladin's death ejects the Squire and the Squire's death costs a life; with the last life lost the
        /// stage is not restarted but the game-over menu comes, with its music.
        /// </summary>
        [Fact]
        public void DeathsCostLivesUntilTheGameIsOver()
        {
            using (Start.ParisGame game = new Start.ParisGame(ParamManager.ParseParams(new[] { "-windowed", "-nosound" })))
            {
                Assert.True(StartTests.RunUntil(game, c => c is MainMenu, 60 * 30));
                GameInfo.Singleton.FetchWeapons();
                PlayerInfo player = PlayerManager.Singleton.HostPlayer ?? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1);
                player.Save = StartSave(0);
                GameInfo.Singleton.CurrentGameMode = GameMode.Story;
                GameInfo.Singleton.DifficultySetting = Difficulty.Normal;
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart), (SaveGame)player.Save, false, false);
                Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
                Stage stage = (Stage)ContextManager.Singleton.CurrentContext;
                StartTests.RunUntil(game, c => false, 60 * 2);
                while (stage.Paladin.Status.LifeCount > 1)
                {
                    stage.Paladin.Status.DecreaseLifeCount();
                }

                KillPaladinThenSquire(game, stage);
                Assert.Equal(0, stage.Paladin.Status.LifeCount);
                Assert.Equal(stage.Paladin.MaxHP, stage.Paladin.HP);
                Assert.False(GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Gameover_Long"));

                KillPaladinThenSquire(game, stage);
                Assert.True(StartTests.RunUntil(game, c => GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Gameover_Long"), 60 * 5));
                Assert.Same(stage, ContextManager.Singleton.CurrentContext);
            }
        }

        /// <summary>
        /// On the save-slot screen X deletes a used slot (after the question), and Accept on the emptied slot in
        /// Load Game, which offers no Ok, does nothing: the deleted save is not written back.
        /// </summary>
        [Fact]
        public void TheSaveSlotScreenAnswersOnlyTheButtonsItShows()
        {
            using (Start.ParisGame game = new Start.ParisGame(ParamManager.ParseParams(new[] { "-windowed", "-nosound" })))
            {
                Assert.True(StartTests.RunUntil(game, c => c is LogoScreen, 10));
                PlayerInfo player = PlayerManager.Singleton.HostPlayer ?? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1);
                MenuController controller = (MenuController)player.Controller;
                InputActionSet keys = new InputActionSet();
                InputActionID[] pressed = { controller.MenuAccept, controller.MenuCancel, controller.MenuActionX };
                foreach (InputActionID id in pressed)
                {
                    keys.JsonActions.Add(new PressedAction { Name = id.ID });
                    id.Set = keys;
                }
                try
                {
                    SaveGame save = StartSave(0);
                    save.RequestSave = true;
                    SaveSystemBase.Singleton.Update();
                    string path = Path.Combine(SaveSystemBase.UserFolder, save.FileName);
                    Assert.True(File.Exists(path));

                    // Back from the game modes to the slots and the main menu, as from a game; then Load Game.
                    GameInfo.Singleton.ExitToMainMenuGameModeSelection = true;
                    Assert.True(StartTests.RunUntil(game, c => c is MainMenu, 60 * 30));
                    StartTests.RunUntil(game, c => false, 60 * 2);
                    Press(game, "MenuCancel");
                    Press(game, "MenuCancel");
                    Press(game, "MenuAccept");

                    Press(game, "MenuActionX");
                    Press(game, "MenuAccept");
                    Assert.False(File.Exists(path));
                    Press(game, "MenuAccept");
                    Press(game, "MenuAccept");
                    StartTests.RunUntil(game, c => false, 60 * 2);
                    Assert.IsType<MainMenu>(ContextManager.Singleton.CurrentContext);
                    Assert.False(File.Exists(path));
                }
                finally
                {
                    foreach (InputActionID id in pressed)
                    {
                        id.Set = null;
                    }
                }
            }
        }
    }
}
