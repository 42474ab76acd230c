using ContextManager = Paris.Engine.Context.ContextManager;
using System.Linq;
using Paris.Engine.Scene;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.Menu;
using Paris.Game.Recorder;
using Paris.Game.System;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class GameOverTests
    {
        /// <summary>Starts the story's first stage on the save, as the difficulty choice does, and lets the players land.</summary>
        internal static Stage StartFirstStage(Start.ParisGame game, SaveGame save)
        {
            StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName(GameSettings.Singleton.StageStart), save, false, false);
            Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
            TestGame.Wait(game, 60 * 2);
            return (Stage)ContextManager.Singleton.CurrentContext;
        }

        /// <summary>Starts a stage on a new slot and switches at once to its last scene, the boss arena, the Paladin in control.</summary>
        internal static Stage StartInItsArena(Start.ParisGame game, string stageName)
        {
            StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName(stageName), TestGame.TakeSlot(), false, false);
            Assert.True(StartTests.RunUntil(game, c => c is Stage, 60 * 5));
            Stage stage = (Stage)ContextManager.Singleton.CurrentContext;
            stage.RequestLevelSwitch(stage.Info.LevelsToLoad.Last().Path, "Start", Microsoft.Xna.Framework.Vector3.Zero, Microsoft.Xna.Framework.Vector3.UnitX);
            Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes.Last() && stage.Paladin.HasControl, 60 * 20));
            return stage;
        }

        /// <summary>Kills the Paladin, then the Squire he ejects: a life lost.</summary>
        internal static void KillPaladinThenSquire(Start.ParisGame game, Stage stage)
        {
            stage.Paladin.Kill();
            Assert.True(StartTests.RunUntil(game, c => stage.Squire.IsActivePlayerObject, 60 * 3));
            stage.Squire.Kill();
        }

        /// <summary>A speedrun has no lives: its game over waits on the game-over music until Accept leads back to the speedrun menu.</summary>
        [Fact]
        public void ASpeedrunsGameOverLeadsBackToTheSpeedrunMenu()
        {
            TestGame.InOwnFolders("GameOver", () =>
            {
                using (Start.ParisGame game = TestGame.StartToMainMenu())
                {
                    SaveGame save = TestGame.TakeSlot();
                    try
                    {
                        GameInfo.Singleton.CurrentGameMode = GameMode.Speedrun;
                        Stage stage = StartFirstStage(game, save);
                        KillPaladinThenSquire(game, stage);
                        Assert.True(StartTests.RunUntil(game, c => GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Gameover_Long"), 60 * 8));

                        TestGame.Press(game, "Menu", "MenuAccept");
                        Assert.True(StartTests.RunUntil(game, c => c is SpeedrunMenu, 60 * 3));
                    }
                    finally
                    {
                        GameInfo.Singleton.CurrentGameMode = GameMode.Story;
                    }
                }
            });
        }

        /// <summary>A tournament fight started by X on the tournament leaderboard: Continue at its game over starts the same fight again (not the board), still recorded.</summary>
        [Fact]
        public void ContinueStartsTheFightTheLeaderboardStartedAgain()
        {
            // In folders of its own, where no tournament run is saved: X starts a run of the player's own (not a replay).
            TestGame.InOwnFolders("TournamentBoard", () =>
            {
                using (Start.ParisGame game = TestGame.StartToMainMenu())
                {
                    TestGame.TakeSlot();
                    GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
                    try
                    {
                        ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextTournamentLeaderboard, 0f, Microsoft.Xna.Framework.Color.Black, true, true);
                        Assert.True(StartTests.RunUntil(game, c => c is TournamentLeaderboardMenu, 60 * 5));
                        TestGame.Wait(game, 60);
                        TestGame.Press(game, "Menu", "MenuActionX");
                        Assert.True(StartTests.RunUntil(game, c => c is Scene2d && !ContextManager.Singleton.Loading, 60 * 10));
                        TestGame.Wait(game, 60);
                        object fight = ContextManager.Singleton.CurrentContext;
                        Scene2d.Active.GetGameObjectsOfType<Paladin>().First().Kill();
                        Assert.True(StartTests.RunUntil(game, c => Scene2d.Active.GetGameObjectsOfType<Squire>().First().IsActivePlayerObject, 60 * 3));
                        Scene2d.Active.GetGameObjectsOfType<Squire>().First().Kill();
                        Assert.True(StartTests.RunUntil(game, c => GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Gameover_Long"), 60 * 8));
                        TestGame.Wait(game, 2);

                        TestGame.Press(game, "Menu", "MenuAccept");
                        Assert.True(StartTests.RunUntil(game, c => c is Scene2d && c != fight && !ContextManager.Singleton.Loading, 60 * 5));
                        Assert.True(StartTests.RunUntil(game, c => RecorderManager.Singleton.Recorder.IsRecording, 60 * 2), "the fight is recorded");
                    }
                    finally
                    {
                        GameInfo.Singleton.CurrentGameMode = GameMode.Story;
                    }
                }
            });
        }
    }
}
