using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.System;

namespace Paris.Game.Menu
{
    /// <summary>
    /// The tournament's menu (GameSettings.GameContextTournamentMenu), opened from the main menu's game mode list:
    /// shows the save's best tournament score; Accept starts a tournament, Y opens the tournament leaderboard and
    /// Cancel goes back to the game mode list. A fight left through the pause menu comes back here.
    /// </summary>
    public class TournamentMenu : MenuBase
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        private bool _leaving;

        public TournamentMenu()
            : base(MenuButtons.Ok | MenuButtons.Cancel | MenuButtons.Y, "Menu\\Project\\TournamentMenu")
        { }

        private SaveGame Save
        {
            get { return (SaveGame)PlayerManager.Singleton.HostPlayer.Save; }
        }

        public override void Init()
        {
            base.Init();
            ButtonDisplay.SetLocID(MenuButtons.Ok, new LocID("mnuStart"));
            ButtonDisplay.SetLocID(MenuButtons.Y, new LocID("mnuLeaderboards"));
        }

        public override void Reset()
        {
            base.Reset();
            _leaving = false;
            // A continue after a game over comes back here (the fight's empty return context): the same fight
            // starts again.
            if (TournamentManager.Singleton.State == TournamentManager.TournamentState.Started && TournamentManager.Singleton.IsRestartingFromContinue)
            {
                _leaving = true;
                TournamentManager.Singleton.SetupNextFight();
                TournamentManager.Singleton.StartFight();
                return;
            }
            int best = Save.BestTournamentScore;
            string text = best == TournamentManager.HIGH_SCORE_NOT_SET ? "-" : TournamentManager.ToScoreString(best);
            ((FloatTextControl)_menu.GetGameObjectByName("BestScore")).StringValue = text;
            _log.Info("Tournament best score: {0}", text);
        }

        public override bool Accept(bool mouseClick)
        {
            if (_leaving)
                return false;
            _leaving = true;
            AudioManager.Singleton.PlaySound(MenuSounds.CONFIRM_SOUND);
            TournamentManager.Singleton.StartNewTournament(Save, false);
            TournamentManager.Singleton.StartFight();
            return true;
        }

        public override bool Cancel()
        {
            if (_leaving)
                return false;
            _leaving = true;
            AudioManager.Singleton.PlaySound(MenuSounds.CANCEL_SOUND);
            GameInfo.Singleton.ExitToMainMenuGameModeSelection = true;
            ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextMainMenu, 1f, Color.Black, false, true);
            return true;
        }

        public override void MenuActionY()
        {
            if (_leaving)
                return;
            _leaving = true;
            AudioManager.Singleton.PlaySound(MenuSounds.SELECT_SOUND);
            ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextTournamentLeaderboard, 1f, Color.Black, false, true);
        }
    }
}
