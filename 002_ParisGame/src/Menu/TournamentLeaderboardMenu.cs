/*
 * Shows the single tournament leaderboard through LeaderboardMenu, with rows formatted by
 * TournamentManager.ToScoreString. Finished tournament scores are posted to the same board, which
 * is found by TournamentManager's leaderboard name. Besides browsing the board, the menu hands
 * control to TournamentManager to start fights, both from X and from Reset when the manager
 * reports a restart from a continue.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.System.Leaderboards;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.System;

namespace Paris.Game.Menu
{
    /// <summary>The tournament scores: the one tournament board, highest first.</summary>
    public class TournamentLeaderboardMenu : LeaderboardMenu
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        public static Leaderboard GetTournamentLeaderboard()
        {
            // The board is looked up by the same constant name that IsLeaderboardValid accepts, so
            // it is the only board this menu treats as its own.
            return LeaderboardManagerBase.Singleton.GetLeaderboard(TournamentManager.TOURNAMENT_LEADERBOARD_NAME, LeaderboardBase.DisplayType.Numeric, false);
        }

        /// <summary>Posts a finished tournament's score.</summary>
        public static void PostScore(int score)
        {
            GetTournamentLeaderboard().PostScore(score);
        }

        protected override bool IsLeaderboardValid(LeaderboardBase leaderboard)
        {
            return leaderboard.Name == TournamentManager.TOURNAMENT_LEADERBOARD_NAME;
        }

        protected override Leaderboard GetLeaderboard(out string name)
        {
            name = TournamentManager.TOURNAMENT_LEADERBOARD_NAME;
            return GetTournamentLeaderboard();
        }

        protected override void SelectInitialLeaderboard()
        {
            string name;
            // Finds where the tournament board sits in the manager's list so the menu opens on it;
            // the name output is not used.
            _nextLeaderboard = LeaderboardManagerBase.Singleton.Leaderboards.IndexOf(GetLeaderboard(out name));
        }

        protected override void CreateSelectionFromInfo(int rank, string onlineID, int score)
        {
            string text = TournamentManager.ToScoreString(score);
            AddSelection(new LeaderboardSelectionItem(rank, onlineID, text));
            _log.Info("Leaderboard row shown: {0} {1} {2}", rank, onlineID, text);
        }

        public override void PressedUp()
        {
            // Reading the selection before the base moves it lets LogSelection log only the
            // presses that actually changed the row.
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

        /// <summary>A continue after a game over of the fight X started comes back here (the fight's return context): the same fight starts again.</summary>
        public override void Reset()
        {
            base.Reset();
            // Without a pending restart, Reset does nothing beyond the base Reset; with one, the
            // fight is set up before it is started.
            if (TournamentManager.Singleton.IsRestartingFromContinue)
            {
                TournamentManager.Singleton.SetupNextFight();
                TournamentManager.Singleton.StartFight();
            }
        }

        /// <summary>X (the board's "start"): the best tournament run recorded is played back from its first fight.</summary>
        public override void MenuActionX()
        {
            if (!_isInputActive)
                return;
            // Clearing the flag first makes any further X press return at once, until the flag is
            // set again.
            _isInputActive = false;
            AudioManager.Singleton.PlaySound(MenuSounds.CONFIRM_SOUND);
            TournamentManager.Singleton.StartNewTournament(CurrentSave, true);
            TournamentManager.Singleton.StartReplayFromLeaderboard();
            TournamentManager.Singleton.StartFight();
        }

        /// <summary>Back to the tournament menu, which opens this board.</summary>
        public override bool Cancel()
        {
            // Nothing switches when the base refuses the cancel.
            if (!base.Cancel())
                return false;
            ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextTournamentMenu, 1f, Color.Black, false, true);
            return true;
        }
    }
}
