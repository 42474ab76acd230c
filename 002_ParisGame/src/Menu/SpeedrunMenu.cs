/*
 * Rebuilds the stage list on every Reset from the speedrunnable stages whose challenge flag
 * matches the current game mode, showing each stage's best time from the host's save and the medal
 * that time earns. GameInfo carries this menu's state across contexts. CurrentSpeedrunStage is set
 * when a run starts or a leaderboard opens, and it is highlighted again on return.
 * HasSuccessfullyFinishedSpeedrun decides whether the last run's time is shown.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.System;

namespace Paris.Game.Menu
{
    /// <summary>
    /// The speedrun and challenge menu: the stages that can be run in the current mode (the challenges in
    /// Challenge mode, the others in Speedrun mode), each with its best time and medal, and the last run's time when one has just finished.
    /// Accept starts the chosen stage, Y opens its leaderboard, Cancel goes back to the main menu's mode list.
    /// </summary>
    public class SpeedrunMenu : MenuBase
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        private SelectionMenuControl _stageSelection;

        public SpeedrunMenu()
            : base(MenuButtons.A | MenuButtons.B | MenuButtons.Y, "Menu\\Project\\Speedrun")
        {
        }

        public override void Reset()
        {
            base.Reset();
            bool challenge = GameInfo.Singleton.CurrentGameMode == GameMode.Challenge;
            SaveGame save = PlayerManager.Singleton.HostPlayer.Save as SaveGame;
            _stageSelection = (SelectionMenuControl)_menu.GetGameObjectByName("StageSelection");
            _stageSelection.Clear();
            foreach (StageInfo stage in StageManager.Singleton.Stages.Where(s => s.SpeedRunnable && s.SpeedrunIsChallenge == challenge))
            {
                SaveGameStageInfo info = save.GetStageInfo(stage.ID);
                // A stage with no save record counts as never run and shows --:--.-- in place of a
                // time.
                float best = info != null ? info.BestSpeedrunTime : SaveGame.INVALID_SPEEDRUN_TIME;
                MenuHelper.MedalType medal = MenuHelper.EvaluateStageSpeedrunTime(stage, best);
                // MedalType.Count stands for no medal; its empty text leaves a trailing space that
                // TrimEnd removes.
                string text = string.Format("{0} {1} {2}", stage.Name, best == SaveGame.INVALID_SPEEDRUN_TIME ? "--:--.--" : ToTimeString(best),
                    medal == MenuHelper.MedalType.Count ? "" : MenuHelper.MedalNames[(int)medal]).TrimEnd();
                TextSelectionItem item = new TextSelectionItem(text, new FontID(), PanzerPaladinColors.TextSelected, PanzerPaladinColors.TextDeselected, PanzerPaladinColors.TextDisabled);
                // The Tag holds the StageInfo that StageSelected, MenuActionY and the index search
                // below read back.
                item.Tag = stage;
                item.SelectCallback = StageSelected;
                _stageSelection.Add(item);
            }
            // Tags are compared by reference. When the current stage is null or not in this mode's
            // list, the selection stays where the control left it.
            int current = _stageSelection.Items.FindIndex(i => i.Tag == GameInfo.Singleton.CurrentSpeedrunStage);
            if (current >= 0)
            {
                _stageSelection.Selection = current;
            }

            MenuTextControl lastTime = (MenuTextControl)_menu.GetGameObjectByName("LastTime");
            // The flag is cleared by starting a stage or by cancelling, so a later Reset hides the
            // label unless the flag is set again.
            lastTime.Visible = GameInfo.Singleton.HasSuccessfullyFinishedSpeedrun;
            if (lastTime.Visible)
            {
                lastTime.OverrideString = ToTimeString(GameInfo.Singleton.LastSpeedrunTime);
                _log.Info("Last run: {0}", lastTime.OverrideString);
                // This runs on every Reset while the last time is shown, not only once per finish.
                AchievementData.UnlockRankAchievements();
            }
            _menu.Focus = _stageSelection;
        }

        private static string ToTimeString(float seconds)
        {
            return DateHelper.ConvertFloatToTimeString(seconds, TimeFormat.MilliSeconds, "{0:00}");
        }

        private void StageSelected(SelectionItem item)
        {
            StageInfo stage = (StageInfo)item.Tag;
            GameInfo.Singleton.CurrentSpeedrunStage = stage;
            // The flag is cleared before the stage starts, so the last-run label stays hidden
            // until the flag is set again.
            GameInfo.Singleton.HasSuccessfullyFinishedSpeedrun = false;
            StageManager.Singleton.SwitchToStage(stage, (SaveGame)PlayerManager.Singleton.HostPlayer.Save, false);
        }

        /// <summary>Opens the leaderboard of the chosen stage.</summary>
        public override void MenuActionY()
        {
            // With no stages in this mode nothing is selected, and Y does nothing.
            if (_stageSelection.SelectedItem == null)
            {
                return;
            }
            // The leaderboard menu opens on CurrentSpeedrunStage's board, so it is set to the
            // highlighted stage first.
            GameInfo.Singleton.CurrentSpeedrunStage = (StageInfo)_stageSelection.SelectedItem.Tag;
            AudioManager.Singleton.PlaySound(MenuSounds.CONFIRM_SOUND);
            ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextSpeedrunLeaderboard, 1f, Color.Black, false, true);
        }

        public override bool Cancel()
        {
            AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND);
            GameInfo.Singleton.ExitToMainMenuGameModeSelection = true;
            GameInfo.Singleton.HasSuccessfullyFinishedSpeedrun = false;
            ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextMainMenu, 1f, Color.Black, false, true);
            return true;
        }
    }
}
