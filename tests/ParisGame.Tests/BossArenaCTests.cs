using System.Linq;
using NLog;
using NLog.Targets;
using Paris;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Game.Data;
using Paris.Engine.Save;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.System;
using Paris.System.Input;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class BossArenaCTests
    {
        /// <summary>
        /// The tournament's fight in each arena, as the game starts it: the boss plays its intro until the HUD starts the
        /// fight, attacks, is hurt by the Paladin's hits, dies and drops the stage-end weapon.
        /// </summary>
        [Theory]
        [InlineData("Switzerland\\switzerland_boss")]
        [InlineData("Tanzania\\tanzania_boss")]
        [InlineData("USA\\usa_boss")]
        public void TheArenasBossFightsFromIntroToDeath(string arena)
        {
            MemoryTarget log = new MemoryTarget { Layout = "${message}" };
            LogManager.Setup().LoadConfiguration(b => b.ForLogger().FilterMinLevel(LogLevel.Debug).WriteTo(log));
            using (Start.ParisGame game = new Start.ParisGame(ParamManager.ParseParams(new[] { "-windowed", "-nosound" })))
            {
                Assert.True(StartTests.RunUntil(game, c => c is Paris.Game.Menu.MainMenu, 60 * 30));
                GameInfo.Singleton.FetchWeapons();
                PlayerInfo player = PlayerManager.Singleton.HostPlayer ?? PlayerManager.Singleton.AddPlayer(ParisInputType.Paris1);
                SaveGame save = SaveSystemBase.Singleton.GetSaveOfType<SaveGame>(0, SaveSlot.Story);
                player.Save = save;
                GameInfo.Singleton.CurrentGameMode = GameMode.Tournament;
                GameInfo.Singleton.DifficultySetting = Difficulty.Normal;
                TournamentManager tournament = TournamentManager.Singleton;
                tournament.StartNewTournament(save, false);
                while (tournament.TOURNAMENT_LEVELS[tournament.CurrentLevelIndex] != arena)
                    tournament.SetupNextFight();
                tournament.StartFight();

                Assert.True(StartTests.RunUntil(game, c => c is Scene2d s && s.GetGameObjectsOfType<IBoss>().Any(), 60 * 5));
                Scene2d scene = Scene2d.Active;
                Enemy boss = (Enemy)scene.GetGameObjectsOfType<IBoss>().First();
                Paladin paladin = scene.GetGameObjectsOfType<Paladin>().First();
                Assert.True(StartTests.RunUntil(game, c => log.Logs.Any(l => l.StartsWith("Boss fight started")), 60 * 15));
                Assert.Contains(log.Logs, l => l.StartsWith("Music started: Panzer_Boss"));

                // It fights a while: its attacks spawn what they throw.
                Assert.True(StartTests.RunUntil(game, c => log.Logs.Any(l => l.StartsWith("Spawned Boss\\")), 60 * 60));

                // The Paladin's sword hits it until it dies.
                for (int hit = 0; hit < 200 && !boss.IsDead; hit++)
                {
                    boss.ApplyAttack(null, 0, new DamageInfoEx(paladin, 3, WeaponType.Cut), 0);
                    StartTests.RunUntil(game, c => false, 20);
                }
                Assert.True(boss.IsDead);
                Assert.True(StartTests.RunUntil(game, c => ((IBoss)boss).IsDeathComplete, 60 * 10));
                Assert.Contains(log.Logs, l => l.StartsWith("Boss defeated"));
                Assert.Contains(scene.GetGameObjectsOfType<StageEndWeapon>(), w => w.Active);
            }
        }
    }
}
