using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Scene;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.System;
using Xunit;
using Assert = Xunit.Assert;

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

        /// <summary>
        /// A stage chosen on the level select starts with the Paladin's landing, the HUD hidden; the game over's Continue
        /// after it starts the stage again at once, the HUD shown.
        /// </summary>
        [Fact]
        public void AContinueAfterALevelSelectStartStartsAtOnce()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart), TestGame.TakeSlot(), true, true);
                Assert.True(StartTests.RunUntil(game, c => c is Stage s && !((MainHUD)s.Scenes[0].HUD).HUDVisible, 60 * 5));
                Stage landed = (Stage)ContextManager.Singleton.CurrentContext;

                ContextManager.Singleton.SwitchToContext(ContextManager.Singleton.CurrentContextPath);
                Assert.True(StartTests.RunUntil(game, c => c is Stage s && s != landed, 60 * 5));
                Assert.True(((MainHUD)((Stage)ContextManager.Singleton.CurrentContext).Scenes[0].HUD).HUDVisible);
            }
        }

        /// <summary>
        /// Canada: the players die in the boss arena and the stage starts over; the Paladin is killed in the first scene and
        /// his Squire walks into the arena: she is in control there, the Paladin still down.
        /// </summary>
        [Fact]
        public void TheSquireWhoWalksIntoAnArenaEnteredBeforeWithThePaladinDownIsInControlThere()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Stage stage = GameOverTests.StartFirstStage(game, TestGame.TakeSlot());
                string arena = stage.Info.LevelsToLoad.Last().Path;
                stage.RequestLevelSwitch(arena, "Start", Vector3.Zero, Vector3.UnitX);
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes.Last() && stage.Paladin.HasControl, 60 * 20));
                GameOverTests.KillPaladinThenSquire(game, stage);
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes[0] && stage.Paladin.HasControl, 60 * 10));

                stage.Paladin.Kill();
                Assert.True(StartTests.RunUntil(game, c => stage.Squire.HasControl, 60 * 3));
                stage.RequestLevelSwitch(arena, "Start", Vector3.Zero, Vector3.UnitX);
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes.Last() && stage.Squire.HasControl, 60 * 10));
                Assert.True(stage.Paladin.IsDead);
                Assert.True(stage.Squire.Whip.Active);
            }
        }

        /// <summary>
        /// RavenousCity: the Squire let out with the Paladin alive walks into Pazuzu's arena, whose intro starts as she
        /// comes in: she is in control there.
        /// </summary>
        [Fact]
        public void TheSquireOutWalkingIntoRavenousCitysArenaIsInControlThere()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("RavenousCity"), TestGame.TakeSlot(), false, false);
                Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
                TestGame.Wait(game, 60 * 2);
                Stage stage = (Stage)ContextManager.Singleton.CurrentContext;
                TestGame.Press(game, "Player", "Eject");
                Assert.True(stage.Squire.HasControl);
                stage.RequestLevelSwitch(stage.Info.LevelsToLoad.Last().Path, "Start", Vector3.Zero, Vector3.UnitX);
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes.Last() && stage.Squire.HasControl, 60 * 20));
            }
        }
    }
}
