using Microsoft.Xna.Framework;
using ContextManager = Paris.Engine.Context.ContextManager;
using Paris.Engine.Save;
using Paris.Game;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Menu;
using Paris.Game.System;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class WorkshopTests
    {
        /// <summary>
        /// From the level select (its workshop popup answered), X opens the workshop; once Bloom has spoken, the weapon
        /// carried is checked and released: the Paladin's health is upgraded one rank and the spirits released (its
        /// durability) are kept, both saved in the slot.
        /// </summary>
        [Fact]
        public void ReleasingACarriedWeaponUpgradesThePaladinsHealthInTheSave()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                // A slot of its own: its weapon and upgrade are saved.
                SaveGame save = TestGame.TakeSlot((SaveSlot)2);
                // A weapon carried, as the stage-end weapon puts it in the slot's inventory.
                Weapon sword = new Weapon(WeaponManager.Singleton.Weapons["ArmingSword"]);
                save.Inventory.AddWeapon(sword, false);
                // The level select, as the main menu opens it on a story begun; X once it takes input (after its scan).
                ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextLevelSelect, 1.0f, Color.Black, false, true);
                Assert.True(StartTests.RunUntil(game, c => c is LevelSelectMenu && ContextManager.Singleton.Popup.IsVisible, 60 * 10));
                TestGame.Press(game, "Menu", "MenuAccept");
                TestGame.WithPressedAction("Menu", "MenuActionX", x =>
                {
                    x.Pressed = true;
                    Assert.True(StartTests.RunUntil(game, c => c is WorkshopMenu, 60 * 10));
                });

                // Bloom's greeting and her word that there is enough, each ended by Accept; Accept checks the weapon, X releases it.
                TestGame.Wait(game, 60 * 2);
                TestGame.Press(game, "Menu", "MenuAccept");
                TestGame.Press(game, "Menu", "MenuAccept");
                TestGame.Press(game, "Menu", "MenuAccept");
                TestGame.Press(game, "Menu", "MenuActionX");
                Assert.True(StartTests.RunUntil(game, c => save.Status.PaladinHealthUpgradeCount == 1, 60 * 10));
                TestGame.Wait(game, 1);

                SaveGame read = SaveTests.Reload(save);
                Assert.Equal((1, sword.MaxDurability, 0), (read.Status.PaladinHealthUpgradeCount, read.SpiritsReleasedClassic, read.Inventory.CurrentSpiritBurden));
            }
        }
    }
}
