/*
 * Shows one speedrun leaderboard per stage by giving LeaderboardMenu the board to open on, the
 * test for which boards belong here, and the text of each row. Times are posted in seconds but
 * stored as whole milliseconds on the board named after the stage, and each row turns them back
 * into minutes, seconds and hundredths. The first board shown follows
 * GameInfo.CurrentSpeedrunStage, which the speedrun menu sets before switching here.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.System.Leaderboards;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.System;

namespace Paris.Game.Menu
{
    /// <summary>
    /// The speedrun times: one board per stage, named after the stage, fastest first. Opens on the
    /// stage of the current speedrun; LB and RB go to the other stages' boards.
    /// </summary>
    public class SpeedrunLeaderboardMenu : LeaderboardMenu
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>The stage's board; times are kept in milliseconds, the lowest first.</summary>
        public static Leaderboard GetStageLeaderboard(StageInfo stage)
        {
            // Boards are looked up by stage name, the same key IsLeaderboardValid checks against
            // the stage list.
            return LeaderboardManagerBase.Singleton.GetLeaderboard(stage.Name, LeaderboardBase.DisplayType.Default, true);
        }

        /// <summary>Posts a finished speedrun's time, in seconds, to the stage's board.</summary>
        public static void PostTime(StageInfo stage, float time)
        {
            // Seconds become rounded milliseconds: 83.4567 s gives 83456.7, posted as 83457.
            GetStageLeaderboard(stage).PostScore((int)Math.Round(time * 1000f));
        }

        protected override bool IsLeaderboardValid(LeaderboardBase leaderboard)
        {
            return StageManager.Singleton.Stages.Exists(s => s.Name == leaderboard.Name);
        }

        protected override Leaderboard GetLeaderboard(out string name)
        {
            // When no speedrun stage is set, this falls back to the first speedrunnable stage,
            // then to the first stage of all; First throws if there are no stages.
            StageInfo stage = GameInfo.Singleton.CurrentSpeedrunStage
                ?? StageManager.Singleton.Stages.FirstOrDefault(s => s.SpeedRunnable)
                ?? StageManager.Singleton.Stages.First();
            name = stage.Name;
            return GetStageLeaderboard(stage);
        }

        protected override void SelectInitialLeaderboard()
        {
            string name;
            _nextLeaderboard = LeaderboardManagerBase.Singleton.Leaderboards.IndexOf(GetLeaderboard(out name));
        }

        protected override void CreateSelectionFromInfo(int rank, string onlineID, int score)
        {
            // 83457 ms becomes 01:23.45, because the hundredths are cut rather than rounded.
            string time = string.Format("{0:mm\\:ss\\.ff}", TimeSpan.FromMilliseconds(score));
            AddSelection(new LeaderboardSelectionItem(rank, onlineID, time));
            _log.Info("Leaderboard row shown: {0} {1} {2}", rank, onlineID, time);
        }

        public override void PressedUp()
        {
            // The selection is read before the base moves it, so a press that cannot move the
            // highlight logs nothing.
            int selection = _selectionControl.Selection;
            base.PressedUp();
            LogSelection(selection);
        }

        public override void PressedDown()
        {
            int selection = _selectionControl.Selection;
            base.PressedDown();
            LogSelection(selection);
        }

        private void LogSelection(int previous)
        {
            LeaderboardSelectionItem item = _selectionControl.SelectedItem as LeaderboardSelectionItem;
            if (item != null && _selectionControl.Selection != previous)
                _log.Info("Leaderboard row selected: {0} {1} {2}", item.Text, item.OnlineID, item.Data);
        }

        /// <summary>Back to the speedrun menu.</summary>
        public override bool Cancel()
        {
            // Nothing switches when the base refuses the cancel.
            if (!base.Cancel())
                return false;
            ContextManager.Singleton.SwitchToContext(GameInfo.Singleton.SpeedrunReturnMenuContext, 1f, Color.Black, false, true);
            return true;
        }
    }
}
