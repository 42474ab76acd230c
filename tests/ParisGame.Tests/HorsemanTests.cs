using System.Linq;
using Paris;
using Paris.Engine.Context;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using Paris.Game.Actor.Pickups;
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
    }
}
