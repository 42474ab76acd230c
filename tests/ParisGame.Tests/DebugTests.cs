using System.Reflection;
using Paris;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Menu;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Game;
using Paris.System.Input;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.Menu;
using Xunit;
using Assert = Xunit.Assert;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class DebugTests
    {
        /// <summary>
        /// With debug on, the debug level select the engine loads from content (the game's GameDebugLevelSelect) lists
        /// the Stages folder by name; X starts the selected stage.
        /// </summary>
        [Fact]
        public void TheDebugLevelSelectStartsTheChosenStage()
        {
            try
            {
                using (Start.ParisGame game = new Start.ParisGame(ParamManager.ParseParams(new[] { "-windowed", "-nosound", "+paris_debug" })))
                {
                    Assert.True(StartTests.RunUntil(game, c => c is MainMenu, 60 * 30));
                    // What the press on the title screen and a slot's choice do.
                    GameInfo.Singleton.FetchWeapons();
                    PlayerInfo player = PlayerManager.Singleton.HostPlayer ?? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1);
                    player.Save = SaveSystemBase.Singleton.GetSaveOfType<SaveGame>(0, SaveSlot.Story);
                    DebugLevelSelect menu = ContextManager.Singleton.LoadContent<DebugLevelSelect>("Menu\\Debug\\DebugLevelSelect");
                    Assert.Equal("GameDebugLevelSelect", menu.GetType().Name);
                    menu.Init();
                    menu.Visible = true;

                    Assert.Equal("Stages", menu.CurrentFolder);
                    typeof(GameMenu).GetMethod("MenuActionX", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, null);

                    Assert.False(menu.Visible);
                    Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
                    Assert.Equal("Canada", ((Stage)ContextManager.Singleton.CurrentContext).Info.ID);
                }
            }
            finally
            {
                ParisGameHost.DebugEnabled = false;
            }
        }
    }
}
