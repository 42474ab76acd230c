using System.Linq;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using Paris.Game.Actor.Pickups;
using Paris.Game.Actor.Projectiles;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.System;
using Xunit;
using Assert = Xunit.Assert;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class HorsemanTests
    {
        /// <summary>
        /// The Horseman met in Russia's first scene reads the spirit burden: low, he comes down, leaves and drops a
        /// blacksmith weapon; neutral, he stays hidden; high, he comes down and fights.
        /// </summary>
        [Theory]
        [InlineData(PlayerSpiritBurdenCheatValues.ForceLow)]
        [InlineData(PlayerSpiritBurdenCheatValues.ForceNeutral)]
        [InlineData(PlayerSpiritBurdenCheatValues.ForceHigh)]
        public void TheSpiritBurdenDecidesWhatTheHorsemanDoes(PlayerSpiritBurdenCheatValues burden)
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                try
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.PlayerSpiritBurden, (int)burden);
                    StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("Russia"), TestGame.TakeSlot(), false);
                    Assert.True(StartTests.RunUntil(game, c => c is Stage && !ContextManager.Singleton.Loading, 60 * 5));
                    Horseman horseman = Scene2d.Active.GetGameObjectsOfType<Horseman>().Single();
                    switch (burden)
                    {
                        case PlayerSpiritBurdenCheatValues.ForceLow:
                            Assert.True(StartTests.RunUntil(game, c => horseman.IsDead, 60 * 15));
                            Assert.True(StartTests.RunUntil(game, c => !horseman.Active, 60 * 10));
                            Assert.Contains(Scene2d.Active.GetGameObjectsOfType<WeaponPickup>(), p => p.Active && p.SpawnBlacksmithWeapon && p.Weapon != null);
                            break;
                        case PlayerSpiritBurdenCheatValues.ForceNeutral:
                            TestGame.Wait(game, 60 * 2);
                            Assert.False(horseman.Active);
                            break;
                        default:
                            Assert.True(StartTests.RunUntil(game, c => horseman.IsHUDVisible && !horseman.IsDead, 60 * 15));
                            break;
                    }
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.PlayerSpiritBurden, (int)PlayerSpiritBurdenCheatValues.Off);
                }
            }
        }

        /// <summary>
        /// Baba Yaga's arena entered, then a death there with no checkpoint restarts the stage: the fighting Horseman's
        /// intro end in the first scene starts his fight and music alone, not hers in her arena.
        /// </summary>
        [Fact]
        public void AfterARestartTheHorsemansFightDoesNotStartBabaYagasInHerArena()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                try
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.PlayerSpiritBurden, (int)PlayerSpiritBurdenCheatValues.ForceHigh);
                    StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("Russia"), TestGame.TakeSlot(), false);
                    Assert.True(StartTests.RunUntil(game, c => c is Stage && !ContextManager.Singleton.Loading, 60 * 5));
                    Stage stage = (Stage)ContextManager.Singleton.CurrentContext;
                    stage.RequestLevelSwitch(stage.Info.LevelsToLoad.Last().Path, "Start", Vector3.Zero, Vector3.UnitX);
                    Assert.True(StartTests.RunUntil(game, c => Scene2d.Active == stage.Scenes.Last(), 60));
                    GameOverTests.KillPaladinThenSquire(game, stage);
                    Assert.True(StartTests.RunUntil(game, c => GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Horseman")
                        || GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Boss"), 60 * 20));
                    Assert.True(GameInfo.Singleton.IsCurrentMusicPlaying("Panzer_Horseman"));
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.PlayerSpiritBurden, (int)PlayerSpiritBurdenCheatValues.Off);
                }
            }
        }

        /// <summary>
        /// Russia chosen on the level select: the Horseman comes down (low burden, a new slot's) while the Paladin
        /// lands, and the landing still ends with the level started.
        /// </summary>
        [Fact]
        public void TheHorsemansAppearanceLetsThePaladinsLandingStartTheLevel()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("Russia"), TestGame.TakeSlot(), true, true);
                Assert.True(StartTests.RunUntil(game, c => c is Stage && !ContextManager.Singleton.Loading, 60 * 5));
                Assert.True(StartTests.RunUntil(game, c => ((MainHUD)Scene2d.Active.HUD).LevelStarted, 60 * 10));
            }
        }

        /// <summary>
        /// The remixed Canada's arena: the Horseman, its end-of-stage boss, stays up while the Wendigo lives; his spear
        /// strikes the Wendigo down, he comes down and fights; beaten, he hands the stage-end weapon to the Avalon ship,
        /// which sends it out.
        /// </summary>
        [Fact]
        public void AsTheRemixedCanadasBossTheHorsemanWaitsForTheWendigoAndHandsHisWeaponToTheShip()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("CanadaRemix"), TestGame.TakeSlot(), false);
                Assert.True(StartTests.RunUntil(game, c => c is Stage && !ContextManager.Singleton.Loading, 60 * 5));
                Stage stage = (Stage)ContextManager.Singleton.CurrentContext;
                stage.RequestLevelSwitch(stage.Info.LevelsToLoad.Last().Path, "Start", Vector3.Zero, Vector3.UnitX);
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active.GetGameObjectsOfType<Horseman>().Any(), 60));
                Horseman horseman = Scene2d.Active.GetGameObjectsOfType<Horseman>().Single();
                Wendigo wendigo = Scene2d.Active.GetGameObjectsOfType<Wendigo>().Single();
                BossArenaTests.BossMessages messages = new BossArenaTests.BossMessages();

                Assert.True(StartTests.RunUntil(game, c => wendigo.IsDead, 60 * 20));
                Assert.False(horseman.IsHUDVisible);
                Assert.True(StartTests.RunUntil(game, c => horseman.IsHUDVisible, 60 * 20));
                Assert.True(BossArenaTests.StrikeUntilTheBossDies(game, messages, horseman));
                Assert.True(StartTests.RunUntil(game, c => Scene2d.Active.GetGameObjectsOfType<StageEndWeapon>()
                    .Any(w => w.Active && w.Weapon != null && w.Weapon.Info.Name == "CanadaSword"), 60 * 20));
            }
        }

        /// <summary>
        /// Russia's first scene, the Horseman fighting (high burden): right after his dash (his joust), his rear kick at
        /// a Paladin standing behind him in its reach and facing him meets the Paladin's shield and is blocked.
        /// </summary>
        [Fact]
        public void AfterHisDashTheHorsemansRearKickIsBlockedByThePaladinsShield()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                try
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.PlayerSpiritBurden, (int)PlayerSpiritBurdenCheatValues.ForceHigh);
                    StageManager.Singleton.SwitchToStage(StageManager.Singleton.GetStageByName("Russia"), TestGame.TakeSlot(), false);
                    Assert.True(StartTests.RunUntil(game, c => c is Stage && !ContextManager.Singleton.Loading, 60 * 5));
                    Paladin paladin = ((Stage)ContextManager.Singleton.CurrentContext).Paladin;
                    Horseman horseman = Scene2d.Active.GetGameObjectsOfType<Horseman>().Single();
                    bool dashed = false, kicked = false, blocked = false;
                    Assert.True(StartTests.RunUntil(game, c =>
                    {
                        paladin.HP = paladin.MaxHP;
                        dashed |= horseman.Animator.CurrentAnimationName == "Joust";
                        return dashed && horseman.Animator.CurrentAnimationName != "Joust";
                    }, 60 * 120));
                    // The Paladin stands 28 px behind him, facing him, until the kick has ended.
                    Assert.True(StartTests.RunUntil(game, c =>
                    {
                        paladin.Position = new Vector3(horseman.Position.X + (horseman.HorizontalFlipped ? 28f : -28f), horseman.Position.Y, 0f);
                        paladin.HorizontalFlipped = horseman.HorizontalFlipped;
                        bool kicking = horseman.Animator.CurrentAnimationName == "Kick";
                        if (kicking && horseman.GetAttackBoxCount() > 1)
                            blocked |= ((Paris.Damage.DamageInfoEx)horseman.GetAttackBoxDamageInfo(1)).WasBlockedBy.Contains(paladin);
                        kicked |= kicking;
                        return kicked && !kicking;
                    }, 60 * 10));
                    Assert.True(blocked);
                }
                finally
                {
                    CheatManager.Singleton.SetValue((int)GameCheats.PlayerSpiritBurden, (int)PlayerSpiritBurdenCheatValues.Off);
                }
            }
        }

        /// <summary>
        /// A spear whose time is up flies back to its thrower (here the Paladin, in Canada's first scene): its swing sound,
        /// one that lasts 1 s, starts as it turns back and plays on, not started again on each frame of the return.
        /// </summary>
        [Fact]
        public void TheReturningSpearStartsItsSwingSoundOnce()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                Paladin paladin = GameOverTests.StartFirstStage(game, TestGame.TakeSlot()).Paladin;
                GameObjectPoolManager.Singleton.AddPool(HorsemanProjectile.PROJECT_TEMPLATE, 1);
                HorsemanProjectile spear = (HorsemanProjectile)GameObjectPoolManager.Singleton.SpawnObject(HorsemanProjectile.PROJECT_TEMPLATE, paladin.Position + new Vector3(0f, -60f, 0f));
                spear.ReturnTarget = paladin;
                TestGame.Wait(game, 1);
                AudioManager.SoundInstance swing = AudioManager.Singleton.GetSFX(spear.MovingSound);
                swing.Duration = 1f;
                Assert.True(StartTests.RunUntil(game, c => !spear.Active, 60 * 5));
                Assert.True(swing.Time > 0.25f, swing.Time.ToString());
                swing.Duration = 0f;
            }
        }
    }
}
