using System.Linq;
using System.Reflection;
using Paris;
using Paris.Engine.Context;
using Paris.Engine.Save;
using Paris.Engine.Scene;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Menu;
using Paris.Game.Recorder;
using Paris.Game.System;
using Xunit;
using Assert = Xunit.Assert;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class TournamentTests
    {
        /// <summary>
        /// A tournament started from its menu: its score adds up over two fights (each boss beaten once its intro is
        /// over, with the score screen between them), and at its end the save keeps the best score, which a lower
        /// score does not replace.
        /// </summary>
        [Fact]
        public void TheScoreGrowsFightByFightAndTheBestIsKept()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                SaveGame save = TestGame.TakeSlot();
                GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
                ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextTournamentMenu, 0f, Microsoft.Xna.Framework.Color.Black, true, true);
                Assert.True(StartTests.RunUntil(game, c => c is TournamentMenu && !ContextManager.Singleton.Loading, 60 * 5));
                TestGame.Press(game, "Menu", "MenuAccept");

                TournamentManager tournament = TournamentManager.Singleton;
                int score = 0;
                for (int fight = 0; fight < 2; fight++)
                {
                    BossArenaTests.BossMessages messages = new BossArenaTests.BossMessages();
                    Assert.True(StartTests.RunUntil(game, c => c is Scene2d && !ContextManager.Singleton.Loading, 60 * 10));
                    Assert.Equal(fight, tournament.CurrentLevelIndex);
                    IBoss boss = Scene2d.Active.GetGameObjectsOfType<IBoss>().First(b => b.IsEndOfStageBoss);
                    Assert.True(StartTests.RunUntil(game, c => messages.Received.Contains((int)GameMessageType.BossIntroEnd), 60 * 20));
                    ((Character)boss.GameObject).Kill();
                    Assert.True(StartTests.RunUntil(game, c => c is TournamentScoreScreen, 60 * 30));
                    Assert.True(tournament.CurrentScore > score);
                    score = tournament.CurrentScore;
                }

                tournament.FinishTournament(save);
                Assert.Equal(score, save.BestTournamentScore);
                tournament.StartNewTournament(save, false);
                tournament.OnBossHit(1);
                tournament.FinishTournament(save);
                Assert.Equal(score, save.BestTournamentScore);
            }
        }

        /// <summary>
        /// A fight's timer stands until a player is hurt, then runs until a player respawns or a character (the boss)
        /// dies.
        /// </summary>
        [Fact]
        public void TheFightTimerRunsFromAPlayersHurtToARespawnOrADeath()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                SaveGame save = TestGame.TakeSlot();
                GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
                TournamentManager tournament = TournamentManager.Singleton;
                tournament.StartNewTournament(save, false);
                tournament.StartFight();
                BossArenaTests.BossMessages messages = new BossArenaTests.BossMessages();
                Assert.True(StartTests.RunUntil(game, c => messages.Received.Contains((int)GameMessageType.BossIntroEnd), 60 * 30));
                float timer = tournament.CurrentTimer;
                TestGame.Wait(game, 30);
                Assert.Equal(timer, tournament.CurrentTimer);
                for (int step = 0; step < 2; step++)
                {
                    Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().First();
                    paladin.HurtDirect(1);
                    TestGame.Wait(game, 60);
                    Assert.InRange(tournament.CurrentTimer, timer - 1.1f, timer - 0.9f);
                    if (step == 0)
                        typeof(Player).GetMethod("DeathAndRespawn", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(paladin, null);
                    else
                        ((Character)Scene2d.Active.GetGameObjectsOfType<IBoss>().First(b => b.IsEndOfStageBoss).GameObject).Kill();
                    timer = tournament.CurrentTimer;
                    TestGame.Wait(game, 60);
                    Assert.Equal(timer, tournament.CurrentTimer);
                }
            }
        }

        /// <summary>
        /// A replay writes each recorded character's HP every frame: the Putrid Paladin's recorded death, held at HP 0
        /// frame after frame while he goes on to his outro, starts his death once (one BossDeath).
        /// </summary>
        [Fact]
        public void AReplayedDeathHeldForManyFramesStartsTheDeathOnce()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
                TournamentManager tournament = TournamentManager.Singleton;
                tournament.StartNewTournament(TestGame.TakeSlot(), false);
                while (tournament.TOURNAMENT_LEVELS[tournament.CurrentLevelIndex] != "SkyGate\\skygate_boss")
                    tournament.SetupNextFight();
                BossArenaTests.BossMessages messages = new BossArenaTests.BossMessages();
                tournament.StartFight();
                Assert.True(StartTests.RunUntil(game, c => messages.Received.Contains((int)GameMessageType.BossIntroEnd), 60 * 20));

                PutridPaladinBoss boss = Scene2d.Active.GetGameObjectsOfType<PutridPaladinBoss>().First();
                GameRecording recording = new GameRecording();
                for (int frame = 0; frame < 300; frame++)
                {
                    // The first recorded frame holds him alive, the rest dead.
                    recording.ApplyGameObjectProperties(new() { new GameRecording.GameObjectInfo(boss) { HP = frame == 0 ? boss.HP : 0 } });
                    game.RunOneFrame();
                }
                Assert.Single(messages.Received, m => m == (int)GameMessageType.BossDeath);
            }
        }

        /// <summary>
        /// X on the board replays the saved tournament run; when its recording ends before the tournament does (as a run
        /// saved after a continue, which holds only the fights from the continue on), the game goes back to the board.
        /// </summary>
        [Fact]
        public void AReplayWhoseRecordingEndsFirstGoesBackToTheBoard()
        {
            TestGame.InOwnFolders("TournamentReplay", () =>
            {
                using (Start.ParisGame game = TestGame.StartToMainMenu())
                {
                    TestGame.TakeSlot();
                    GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
                    // No run or tournament left from an earlier test.
                    RecorderManager.Singleton.Reset();
                    TournamentManager.Singleton.Reset();
                    try
                    {
                        // A second of the first fight, recorded and saved as a tournament run; then the fight is quit.
                        ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextTournamentLeaderboard, 0f, Microsoft.Xna.Framework.Color.Black, true, true);
                        Assert.True(StartTests.RunUntil(game, c => c is TournamentLeaderboardMenu, 60 * 5));
                        TestGame.Wait(game, 60);
                        TestGame.Press(game, "Menu", "MenuActionX");
                        Assert.True(StartTests.RunUntil(game, c => RecorderManager.Singleton.Recorder.IsRecording, 60 * 10));
                        TestGame.Wait(game, 60);
                        RecorderManager.Singleton.Recorder.PauseRecording();
                        RecorderManager.Singleton.Recorder.SaveCurrentRecording(out _, out _, out _, out _, out bool saved);
                        Assert.True(saved);
                        RecorderManager.Singleton.Reset();
                        TournamentManager.Singleton.Reset();
                        ContextManager.Singleton.SwitchToContext("", 0f, Microsoft.Xna.Framework.Color.Black, false, true);
                        Assert.True(StartTests.RunUntil(game, c => c is TournamentLeaderboardMenu && !ContextManager.Singleton.Loading, 60 * 5));
                        TestGame.Wait(game, 60);

                        TestGame.Press(game, "Menu", "MenuActionX");
                        Assert.True(StartTests.RunUntil(game, c => RecorderManager.Singleton.IsPlayback, 60 * 10));
                        Assert.True(StartTests.RunUntil(game, c => c is TournamentLeaderboardMenu, 60 * 10));
                        Assert.Equal(TournamentManager.TournamentState.Inactive, TournamentManager.Singleton.State);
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
