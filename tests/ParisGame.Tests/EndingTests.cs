using System.Linq;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine.Context;
using Paris.Engine.Save;
using Paris.Engine.Scene;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.Menu;
using Paris.Game.System;
using Xunit;
using Assert = Xunit.Assert;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class EndingTests
    {
        /// <summary>
        /// The story's last boss, beaten in his two forms: after the Horseman has spoken, the Paladin walks off to the
        /// right leaving the dropped weapon (the lawful choice); the lawful ending plays, then the credits, then the
        /// main menu opens.
        /// </summary>
        [Fact]
        public void TheLastBossEndsThroughTheEndingAndTheCreditsToTheMainMenu()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                RavenousBoss boss = EnterTheLastArena(game);
                BossArenaTests.BossMessages messages = new BossArenaTests.BossMessages();

                Assert.True(BossArenaTests.StrikeUntilTheBossDies(game, messages, boss));
                messages.Received.Clear();
                Assert.True(BossArenaTests.StrikeUntilTheBossDies(game, messages, boss));

                // Once the weapon drops, the players are free to take it or leave it.
                messages.Received.Clear();
                Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().First();
                Assert.True(StartTests.RunUntil(game, c => paladin.HasControl, 60 * 60));
                paladin.Position = new Vector3(316, paladin.Position.Y, 0);
                Assert.True(StartTests.RunUntil(game, c => c is CutsceneContext, 60 * 60));
                Assert.Equal(new[] { GameSettings.Singleton.EndOfGameLawfulCutscenePath, GameSettings.Singleton.CreditsCutscenePath }, CutsceneContext.CutscenesToLoad);
                Assert.True(StartTests.RunUntil(game, c => c is MainMenu, 60 * 30));
            }
        }

        /// <summary>
        /// A sword thrown at the last boss breaks on him and goes back to its pool: beaten in his two forms, he
        /// lets the Paladin walk off to the right, and the lawful ending plays.
        /// </summary>
        [Fact]
        public void AfterAThrownWeaponBrokeOnTheLastBossTheChoiceGoesOnToItsEnding()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                RavenousBoss boss = EnterTheLastArena(game);
                BossArenaTests.BossMessages messages = new BossArenaTests.BossMessages();
                Assert.True(StartTests.RunUntil(game, c => messages.Received.Contains((int)GameMessageType.BossIntroEnd), 60 * 20));

                Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().First();
                paladin.AddWeapon(new Weapon(WeaponManager.Singleton.Weapons["ArmingSword"]), true);
                // Thrown at his back while he attacks, as he holds up no shield: the sword breaks on him and, once it has
                // blinked out, goes back to its pool.
                Assert.True(StartTests.RunUntil(game, c => boss.GetVulnerabilityBoxCount() == 1, 60 * 20));
                Rectangle body = boss.GetVulnerabilityBox(0);
                float behind = boss.IsFacingRight ? -30 : 30;
                paladin.Position = new Vector3(body.Center.X + behind, body.Bottom, 0);
                paladin.HorizontalFlipped = behind > 0;
                TestGame.WithPressedAction("Player", "Throw", key => { key.Pressed = true; game.RunOneFrame(); });
                WeaponProjectile thrown = null;
                Assert.True(StartTests.RunUntil(game, c => (thrown = Scene2d.Active.GetGameObjectsOfType<WeaponProjectile>().FirstOrDefault(p => p.Active)) != null, 60));
                Assert.True(StartTests.RunUntil(game, c => !thrown.Active, 60 * 2));
                Assert.Null(thrown.Weapon);

                Assert.True(BossArenaTests.StrikeUntilTheBossDies(game, messages, boss));
                messages.Received.Clear();
                Assert.True(BossArenaTests.StrikeUntilTheBossDies(game, messages, boss));
                Assert.True(StartTests.RunUntil(game, c => paladin.HasControl, 60 * 60));
                paladin.Position = new Vector3(316, paladin.Position.Y, 0);
                Assert.True(StartTests.RunUntil(game, c => c is CutsceneContext, 60 * 60));
                Assert.Equal(GameSettings.Singleton.EndOfGameLawfulCutscenePath, CutsceneContext.CutscenesToLoad[0]);
            }
        }

        /// <summary>SpiritForge started from a slot, then its arena entered: the last boss found there.</summary>
        private static RavenousBoss EnterTheLastArena(Start.ParisGame game)
        {
            SaveGame save = TestGame.TakeSlot();
            StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("SpiritForge"), save, false);
            Assert.True(StartTests.RunUntil(game, c => c is Stage && !ContextManager.Singleton.Loading, 60 * 5));
            ((Stage)ContextManager.Singleton.CurrentContext).RequestLevelSwitch("2d\\Level\\Scene2d\\Stage\\SpiritForge\\spiritforge_boss", "Start", Vector3.Zero, Vector3.UnitX);
            Assert.True(StartTests.RunUntil(game, c => Scene2d.Active.GetGameObjectsOfType<RavenousBoss>().Any(), 60 * 5));
            return Scene2d.Active.GetGameObjectsOfType<RavenousBoss>().First();
        }

        /// <summary>
        /// The last boss given no weapon to drop: beaten in his two forms, he drops none, the players are let go, and the
        /// Paladin walking off to the right ends the game through the lawful ending.
        /// </summary>
        [Fact]
        public void WithNoWeaponToDropTheLastBossStillEndsThroughTheEnding()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                RavenousBoss boss = EnterTheLastArena(game);
                boss.WeaponDrop = new WeaponID();
                BossArenaTests.BossMessages messages = new BossArenaTests.BossMessages();

                Assert.True(BossArenaTests.StrikeUntilTheBossDies(game, messages, boss));
                messages.Received.Clear();
                Assert.True(BossArenaTests.StrikeUntilTheBossDies(game, messages, boss));
                Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().First();
                Assert.True(StartTests.RunUntil(game, c => paladin.HasControl, 60 * 60));
                paladin.Position = new Vector3(316, paladin.Position.Y, 0);
                Assert.True(StartTests.RunUntil(game, c => c is CutsceneContext, 60 * 60));
                Assert.Equal(GameSettings.Singleton.EndOfGameLawfulCutscenePath, CutsceneContext.CutscenesToLoad[0]);
            }
        }
    }
}
