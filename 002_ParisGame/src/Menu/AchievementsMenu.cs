using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu.Control;
using Paris.Engine.System.Achievements;
using Paris.Game.Data;

namespace Paris.Game.Menu
{
    /// <summary>
    /// The awards: every achievement of AchievementData with its unlocked state (a hidden one shows as hidden
    /// until it is unlocked). Cancel goes back to the main menu.
    /// </summary>
    public class AchievementsMenu : MenuBase
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        public const string HIDDEN_TEXT = "achHidden";

        public AchievementsMenu()
            : base(MenuButtons.B, "Menu\\Project\\Achievements")
        {
        }

        /// <summary>The row of an achievement: its ID (or the hidden text) and whether it is unlocked.</summary>
        private static string GetRowText(AchievementID achievement)
        {
            bool unlocked = AchievementManager.Singleton.AlreadyUnlocked((int)achievement);
            AchievementData.AchievementInfo info = AchievementData.ACHIEVEMENTINFO[(int)achievement];
            return string.Format("{0} {1}", info.IsHidden && !unlocked ? HIDDEN_TEXT : info.ID, unlocked ? "Unlocked" : "Locked");
        }

        public override void Reset()
        {
            base.Reset();
            SelectionMenuControl list = (SelectionMenuControl)_menu.GetGameObjectByName("AchievementSelection");
            list.Clear();
            for (int i = 0; i < (int)AchievementID.Count; i++)
            {
                string text = GetRowText((AchievementID)i);
                list.Add(new TextSelectionItem(text, new FontID(), PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled));
                _log.Info("Achievement shown: {0}", text);
            }
            _menu.Focus = list;
        }

        public override bool Cancel()
        {
            AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND);
            ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextMainMenu, 1f, Color.Black, false, true);
            return true;
        }
    }
}
