using Paris;
using Paris.Engine;
using Paris.Engine.Game.Data;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Game;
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
    public class StageTests
    {
        /// <summary>
        /// The story's first stage, started from the title screen as the difficulty choice starts it: the stage
        /// context comes up and the Paladin lands on its floor, unhurt.
        /// </summary>
        [Fact]
        public void TheFirstStageStartsWithThePaladinOnItsFloor()
        {
            using (Start.ParisGame game = new Start.ParisGame(ParamManager.ParseParams(new[] { "-windowed", "-nosound" })))
            {
                Assert.True(StartTests.RunUntil(game, c => c is MainMenu, 60 * 30));
                // What the press on the title screen, a new game on slot 0 and the difficulty choice do.
                GameInfo.Singleton.FetchWeapons();
                PlayerInfo player = PlayerManager.Singleton.HostPlayer ?? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1);
                SaveGame save = SaveSystemBase.Singleton.GetSaveOfType<SaveGame>(0, SaveSlot.Story);
                player.Save = save;
                GameInfo.Singleton.CurrentGameMode = GameMode.Story;
                GameInfo.Singleton.DifficultySetting = Difficulty.Normal;
                save.StartGameMode(GameMode.Story, Difficulty.Normal);
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart), save, false, false);

                Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
                Stage stage = (Stage)Paris.Engine.Context.ContextManager.Singleton.CurrentContext;
                StartTests.RunUntil(game, c => false, 60 * 2);

                Assert.NotNull(stage.Paladin);
                Assert.Equal(320f, stage.Paladin.Position.Y);
                Assert.Equal(stage.Paladin.MaxHP, stage.Paladin.HP);
            }
        }
    }
}
