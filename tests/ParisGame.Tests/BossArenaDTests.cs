using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using NLog.Targets;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Context;
using Paris;
using Paris.Game.HUD;
using Paris.Engine.Save;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Data;
using Paris.Game.System;
using Paris.System.Input;
using Xunit;
using Assert = Xunit.Assert;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class BossArenaDTests
    {
        /// <summary>
        /// A tournament fight in the arena, as the tournament starts it: the boss plays its intro and starts its
        /// fight, attacks, takes the Paladin's hits (delivered as the scene delivers an attack box's hit) and dies,
        /// and the fight hands on to the tournament's score screen.
        /// </summary>
        [Theory]
        [InlineData("RavenousCity\\ravenouscity_boss")]
        [InlineData("GoblinFactory\\goblinfactory_boss")]
        [InlineData("Catacombs\\catacombs_boss")]
        public void TheBossFightsInItsArenaFromIntroToDeath(string arena)
        {
            MemoryTarget log = new MemoryTarget { Layout = "${message}" };
            using (Start.ParisGame game = new Start.ParisGame(ParamManager.ParseParams(new[] { "-windowed", "-nosound" })))
            {
                LogManager.Setup().LoadConfiguration(b => b.ForLogger().FilterMinLevel(LogLevel.Info).WriteTo(log));
                Assert.True(StartTests.RunUntil(game, c => c is Paris.Game.Menu.MainMenu, 60 * 30));
                GameInfo.Singleton.FetchWeapons();
                PlayerInfo player = PlayerManager.Singleton.HostPlayer ?? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1);
                SaveGame save = SaveSystemBase.Singleton.GetSaveOfType<SaveGame>(0, SaveSlot.Story);
                player.Save = save;
                GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
                TournamentManager tournament = TournamentManager.Singleton;
                tournament.StartNewTournament(save, false);
                while (tournament.TOURNAMENT_LEVELS[tournament.CurrentLevelIndex] != arena)
                    tournament.SetupNextFight();
                tournament.StartFight();

                Assert.True(StartTests.RunUntil(game, c => c is Scene2d && log.Logs.Any(l => l.StartsWith("Boss fight started")), 60 * 20));
                Scene2d scene = (Scene2d)ContextManager.Singleton.CurrentContext;
                Paladin paladin = scene.GetGameObjectsOfType<Paladin>().First();
                EnemyBoss boss = scene.GetGameObjectsOfType<EnemyBoss>().First();
                Assert.True(GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Boss"));
                HashSet<string> moves = new HashSet<string>();
                StartTests.RunUntil(game, c => false, 60 * 8);

                // The Paladin (kept alive) strikes every enemy that can be struck once a second, until the boss is dead.
                for (int frame = 0; frame < 60 * 100 && !boss.IsInStateDead; frame++)
                {
                    game.RunOneFrame();
                    // What the boss and what it spawned play: its attacks.
                    moves.UnionWith(scene.GetGameObjectsOfType<Enemy>().Where(e => e.Active).Select(e => e.GetType().Name + " " + e.Animator.CurrentAnimationName));
                    if (frame % 60 != 0)
                        continue;
                    paladin.HP = paladin.MaxHP;
                    foreach (Enemy enemy in scene.GetGameObjectsOfType<Enemy>().Where(e => e.Active && e.GetVulnerabilityBoxCount() > 0).ToList())
                        enemy.ApplyAttack(paladin, 0, new DamageInfoEx(paladin, 3, WeaponType.Cut));
                }
                Assert.True(moves.Count > 3, string.Join(", ", moves));
                Assert.True(boss.IsDeathComplete);
                Assert.Contains(log.Logs, l => l.StartsWith("Boss defeated"));
                Assert.True(StartTests.RunUntil(game, c => c is TournamentScoreScreen, 60 * 40));
            }
        }
    }
}
