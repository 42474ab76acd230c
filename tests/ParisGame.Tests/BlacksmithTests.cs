using Paris.Engine.System.UGC;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.System;
using Paris.Game.System.Weapons;
using Xunit;

namespace ParisGame.Tests
{
    [Collection("Game")]
    public class BlacksmithTests
    {
        /// <summary>
        /// A weapon forged as the blacksmith submits it (a new workshop item with its points and spell) is listed
        /// among the game's weapons as read back from its Weapon.pbn, with its spell loaded.
        /// </summary>
        [Fact]
        public void AForgedWeaponReadsBackWithItsSpell()
        {
            using (Start.ParisGame game = TestGame.StartToMainMenu())
            {
                GameInfo.Singleton.FetchWeapons();

                CustomWeaponInfo forged = new CustomWeaponInfo();
                forged.SetUGCItem(new UGCItem("UGC", "", UGCItem.Visibility.PUBLIC, false));
                forged.SetColor(new Microsoft.Xna.Framework.Vector2(8, 30), 1);
                forged.Pivot = new Microsoft.Xna.Framework.Vector2(8, 37);
                forged.Name = "TESTBLADE";
                forged.DMGPoints = 3;
                CustomWeaponData.CustomSpellInfo thunder = CustomWeaponData.AVAILABLE_SPELLS[CustomWeaponData.GetSpellIDFromName("splThunder")];
                forged.CustomSpell = thunder.Name.ID;
                forged.Spell = thunder.GameObjectTemplate;
                forged.Submit();

                CustomWeaponInfo read = (CustomWeaponInfo)WeaponManager.Singleton.GetWeaponInfo(forged.ID);
                Assert.NotSame(forged, read);
                Assert.Equal("TESTBLADE", read.Name);
                Assert.Equal(forged.Damage, read.Damage);
                Assert.Equal("splThunder", read.CustomSpell);
                Assert.Equal("splThunder", read.GetSpellName().ID);
            }
        }
    }
}
