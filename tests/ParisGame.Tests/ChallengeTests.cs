/*
 * Tests a challenge run from start to finish on a real game booted to the main menu. The test
 * takes a save slot, switches to Challenge mode and loads the first challenge stage. It checks
 * that the end pad starts unlit and that the HUD challenge group is visible. It then teleports the
 * Paladin onto each challenge pickup, and finally onto the end pad, where it presses Throw. The
 * finally block puts the game mode back to Story, because the "Game" collection shares this
 * singleton state with the other tests.
 */
using System.IO;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Game;
using Paris.Game.Actor.Objects;
using Paris.Game.Actor.Pickups;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.Menu;
using Paris.Game.System;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class ChallengeTests
    {
        /// <summary>
        /// The HUD counts a challenge's pickups, and its end pad lights once the Paladin has taken every challenge pickup; activating it ends the
        /// run, whose time becomes the slot's best, and play goes back to the challenge menu.
        /// </summary>
        [Fact]
        public void TakingThePickupsLightsTheEndWhichSavesTheRunsTime()
        {
            try
            {
                // The folder name "Challenge" is passed to TestGame.InOwnFolders, which wraps the
                // whole run.
                TestGame.InOwnFolders("Challenge", () =>
                {
                    using (Start.ParisGame game = TestGame.StartToMainMenu())
                    {
                        SaveGame save = TestGame.TakeSlot();
                        GameInfo.Singleton.CurrentGameMode = GameMode.Challenge;
                        // First throws if no stage has SpeedrunIsChallenge set, so the content
                        // must ship at least one challenge stage.
                        StageInfo challenge = StageManager.Singleton.Stages.First(s => s.SpeedrunIsChallenge);

                        StageManager.Singleton.SwitchToStage(challenge, save, false);
                        // The check polls until the current context is a Stage, giving up after 60
                        // * 5 = 300 of RunUntil's steps.
                        Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
                        Stage stage = (Stage)Paris.Engine.Context.ContextManager.Singleton.CurrentContext;
                        TestGame.Wait(game, 30);
                        // Single fails unless the first scene holds exactly one ChallengeEnd.
                        ChallengeEnd end = stage.Scenes[0].GetGameObjectsOfType<ChallengeEnd>().Single();
                        // Before any pickup is taken, the pad must still be unlit.
                        Assert.False(end.CheckIfLaunchPadEnabled());
                        // The HUD shows the challenge's count.
                        object grp = typeof(MainHUD).GetField("_challengeGroup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Paris.Engine.Scene.Scene2d.Active.HUD);
                        Assert.True((bool)grp.GetType().GetProperty("Visible").GetValue(grp));
                        // ToList copies the pickups first, so the loop never enumerates the
                        // scene's own collection while the waits run frames that may change it.
                        foreach (ChallengePickup pickup in stage.Scenes[0].GetGameObjectsOfType<ChallengePickup>().ToList())
                        {
                            stage.Paladin.TeleportTo(pickup.Position);
                            // Thirty frames at each pickup give the game time to register it
                            // before the next teleport.
                            TestGame.Wait(game, 30);
                        }
                        // The pad is asserted lit only after every pickup listed above has been
                        // visited.
                        Assert.True(end.CheckIfLaunchPadEnabled());

                        stage.Paladin.TeleportTo(end.Position);
                        TestGame.Wait(game, 10);
                        // The test presses Throw while standing on the pad.
                        TestGame.Press(game, "Player", "Throw");
                        Assert.True(StartTests.RunUntil(game, c => c is SpeedrunMenu, 60 * 5));
                        Assert.True(GameInfo.Singleton.HasSuccessfullyFinishedSpeedrun);
                        // The slot's best time for this stage must equal the time just recorded
                        // for the run.
                        Assert.Equal(GameInfo.Singleton.LastSpeedrunTime, save.GetStageInfo(challenge.ID).BestSpeedrunTime);
                    }
                });
            }
            finally
            {
                GameInfo.Singleton.CurrentGameMode = GameMode.Story;
            }
        }
    }
}
