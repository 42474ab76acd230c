/*
 * Tracks one tournament run: a fixed series of boss fights played in order, with a running score
 * and a per-fight countdown. StartNewTournament resets state, StartFight loads the current boss
 * stage, and FinishFight either opens the score screen or, after the last boss, ends the run.
 * Between fights SetupNextFight advances the index, except after a continue, when the same fight
 * is replayed. Player-hurt, death and respawn messages start and stop the timer, Tick counts it
 * down, and the remaining time, player HP and a no-hit flag become bonus points.
 */
using Paris.Engine;
using System;
using System.Globalization;
using System.Linq;
using Paris.Engine.Context;
using Paris.Engine.Save;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using Paris.Game.Data;
using Paris.Game.Recorder;
using Math = System.Math;
using Paris.Engine.Messaging;
using Paris.Game.Levels;
using Paris.Game.HUD;

namespace Paris.Game.System
{
    public class TournamentManager : ParisObject
    {
        static private NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        private const string STAGE_PATH = "2d\\Level\\Scene2d\\Stage\\";
        /// <summary>
        /// Sentinel meaning no best score has been recorded yet; the best-score checks treat it as
        /// beatable by any score.
        /// </summary>
        public const int HIGH_SCORE_NOT_SET = Int32.MinValue;
        public const string TOURNAMENT_LEADERBOARD_NAME = "Tournament";
        public const int TOURNAMENT_LEADERBOARD_KEY = 600;

        /// <summary>
        /// Spaces separate digit groups and no decimals are shown, so 1234567 is formatted as "1
        /// 234 567".
        /// </summary>
        private static NumberFormatInfo nfi = new NumberFormatInfo() { NumberGroupSeparator = " ", NumberDecimalDigits = 0 };
        
        public static string ToScoreString(int score)
        {
            return score.ToString("N", nfi);
        }


        /// <summary>
        /// Fights run in this order; each entry is a stage path relative to STAGE_PATH, and its
        /// text before the first backslash is what CurrentStage returns.
        /// </summary>
        public readonly string[] TOURNAMENT_LEVELS = 
    {
        "Canada\\canada_boss", "China\\china_boss", "Egypt\\egypt_boss",
        "Greece\\greece_boss", "Japan\\japan_boss", "Mexico\\mexico_boss",
        "Russia\\russia_boss", "Scotland\\scotland_boss", "Switzerland\\switzerland_boss",
        "Tanzania\\tanzania_boss", "USA\\usa_boss", "SkyGate\\skygate_boss", 
        "RavenousCity\\ravenouscity_boss", "GoblinFactory\\goblinfactory_boss",
        "Canals\\canals_boss", "Catacombs\\catacombs_boss", "SpiritForge\\spiritforge_boss"
    };
        public enum TournamentState
        {
            Inactive,
            Started,
            StartedReplayFromLeaderboard,
            FinishedPlayback,
        }

        public int CurrentLevelIndex { get; private set; }
        public int CurrentScore { get; private set; }
        public bool IsPerfectMatch { get; private set; }
        public float CurrentTimer { get; private set; }
        public bool IsTimerStarted { get; private set; }
        public bool IsRestartingFromContinue { get; private set; }
        public TournamentState State { get; private set; }
        public bool WasStartedFromLeaderboard { get; private set; }

        public bool WasFightingLastBoss
        {
            // Uses >= so the last entry also counts after SetupNextFight has clamped the index
            // there.
            get { return CurrentLevelIndex >= TOURNAMENT_LEVELS.Length - 1; }
        }
        public string CurrentStage
        {
            // Returns the folder part of the entry: "Canada\\canada_boss" gives "Canada".
            get { return TOURNAMENT_LEVELS[CurrentLevelIndex].Substring(0, TOURNAMENT_LEVELS[CurrentLevelIndex].IndexOf('\\')); }
        }

        private static TournamentManager _instance = null;
        public static TournamentManager Singleton
        {
            get 
            {
                if (_instance == null)
                    _instance = new TournamentManager();
                return _instance;
            } 
        }

        /// <summary>
        /// Subscribes to the three messages that ProcessMessage reads to start and stop the fight
        /// timer.
        /// </summary>
        public TournamentManager()
        {
            LinkMessage((int)BasicMessage.OnPlayerHurt);
            LinkMessage((int)BasicMessage.Die);
            LinkMessage((int)BasicMessage.OnPlayerRespawned);
        }

        public void FinishedPlayback()
        {
            State = TournamentState.FinishedPlayback;
        }

        public override void Reset()
        {
            base.Reset();
            CurrentLevelIndex = 0;
            CurrentScore = 0;
            IsRestartingFromContinue = false;
            State = TournamentState.Inactive;
            // ResetMatch also runs, so a reset refills the timer and the perfect-match flag as
            // well as the score and index.
            ResetMatch();
        }

        private void ResetMatch()
        {
            IsPerfectMatch = true;
            // The timer starts full and counts down toward zero.
            CurrentTimer = GameSettings.Singleton.TournamentFightStartingTime;
            IsTimerStarted = false;
        }

        public void Tick(float deltaTime)
        {
            // The countdown stops while the timer is off, while there is no active scene or HUD,
            // and while the HUD is paused.
            if (IsTimerStarted && Scene2d.Active != null && Scene2d.Active.HUD != null && !Scene2d.Active.HUD.Paused)
            {
                // Elapsed time is scaled by the configured multiplier and clamped at zero. With a
                // multiplier of 2, a 0.5 s frame removes 1 s.
                CurrentTimer = Math.Max(0, CurrentTimer - deltaTime * GameSettings.Singleton.TournamentFightDeltaTimeMultiplier);
            }
        }

        public void StartNewTournament(SaveGame save, bool fromLeaderboard)
        {
            // Reset runs first, so WasStartedFromLeaderboard and State set after it are not
            // cleared.
            Reset();
            save.StartGameMode(GameInfo.Singleton.CurrentGameMode, GameInfo.Singleton.DifficultySetting);
            WasStartedFromLeaderboard = fromLeaderboard;
            State = TournamentState.Started;
        }

        public void StartReplayFromLeaderboard()
        {
            State = TournamentState.StartedReplayFromLeaderboard;
        }

        /// <summary>
        /// Really only meant to be used with Tournament
        /// </summary>
        public bool FinishTournament(SaveGame save)
        {
            // No score is recorded while GameGoblin is active.
            if (GameGoblin.Singleton.IsActive)
            {
                _log.Error("Exit early: GameGoblin");
                return false;
            }

            _log.Info("BestTournamentScore={0} CurrentScore={1} BestOverallTournamentScore={2}", save == null ? "NULL" : save.BestTournamentScore.ToString(), CurrentScore, GameUserSave.Singleton.BestOverallTournamentScore);

            if (save != null)
            {
                // The save's own best is updated first. The overall best is checked only inside
                // this branch, so a score that does not beat the save's best is never posted.
                if (save.BestTournamentScore == HIGH_SCORE_NOT_SET || CurrentScore > save.BestTournamentScore)
                {
                    SaveScore(save);

                    if (GameUserSave.Singleton.BestOverallTournamentScore == HIGH_SCORE_NOT_SET || CurrentScore > GameUserSave.Singleton.BestOverallTournamentScore)
                    {
                        GameUserSave.Singleton.BestOverallTournamentScore = CurrentScore;
                        GameUserSave.Singleton.RequestSave = true;
                        _log.Info("Best overall tournament");
                        Paris.Game.Menu.TournamentLeaderboardMenu.PostScore(CurrentScore);
                        // Returns true only when the score beats both the save's best and the
                        // overall best. Beating only the save's best still saves it, but the
                        // method returns false.
                        return true;
                    }
                }
            }

            _log.Info("Discarding tournament");
            return false;
        }

        public void StartFight()
        {
            string path = STAGE_PATH + TOURNAMENT_LEVELS[CurrentLevelIndex];
            // Loads the boss stage for the current index; SetupNextFight has to move the index
            // before the next fight is started.
            ContextManager.Singleton.SwitchToContext(path, 1f, Microsoft.Xna.Framework.Color.Black, true, true);
        }

        public void FinishFight(SaveGame save)
        {
            // After the last boss the run is scored and handed to the recorder; otherwise the
            // score screen comes next.
            if (WasFightingLastBoss)
            {
                bool hasPlayerSetBestScore = FinishTournament(save);

                RecorderManager.Singleton.OnTournamentCompleted(hasPlayerSetBestScore);
            }
            else
            {
                ContextManager.Singleton.SwitchToContext(TournamentScoreScreen.CONTEXT_PATH, 1f, Microsoft.Xna.Framework.Color.Black, false, true);
            }
        }

        public void SetupNextFight()
        {
            // The timer and perfect-match flag are refilled in both cases, including a retry after
            // a continue.
            ResetMatch();

            if (IsRestartingFromContinue)
            {
                // After a continue the index stays the same, so the fight that was lost is played
                // again, and the flag is cleared so the next call advances normally.
                IsRestartingFromContinue = false;
                return;
            }

            CurrentLevelIndex++;

            if (CurrentLevelIndex >= TOURNAMENT_LEVELS.Length)
            {
                // This is at the last scene
                CurrentLevelIndex = TOURNAMENT_LEVELS.Length - 1;
            }
        }

        public void OnPlayerHit()
        {
            IsPerfectMatch = false;
        }

        public void OnPlayerDeath()
        {
            IsTimerStarted = false;
        }

        public void OnBossHit(int hpLoss)
        {
            // Each HP taken from a boss is worth 10 points, so a 5 HP hit adds 50.
            CurrentScore += hpLoss * 10;
        }

        public void OnGameOverContinue()
        {
            // Adds the configured continue value, then clamps so the score never drops below zero.
            CurrentScore = Math.Max(0, CurrentScore + GameSettings.Singleton.TournamentContinueValue);
            IsRestartingFromContinue = true;
        }

        public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
        {
            base.ProcessMessage(sender, messageType, param);

            // The timer is only driven by these messages during Tournament mode.
            if (GameInfo.Singleton.CurrentGameMode != GameMode.Tournament)
                return;

            switch (messageType)
            {
                case (int)BasicMessage.OnPlayerHurt:
                    // The countdown starts when the player is first hurt and keeps running until a
                    // death or respawn message stops it.
                    IsTimerStarted = true;
                    break;

                case (int)BasicMessage.Die:
                case (int)BasicMessage.OnPlayerRespawned:
                    IsTimerStarted = false;
                    break;
            }
        }

        public int GetBonusEnergyPoints()
        {
            int sum = 0; 

            // Only the first Paladin and first Squire in the scene are counted; a missing one adds
            // nothing.
            Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();
            if (paladin != null)
            {
                sum += paladin.HP * GameSettings.Singleton.TournamentFightPlayerHPLeftValue;
            }

            Squire squire = Scene2d.Active.GetGameObjectsOfType<Squire>().FirstOrDefault();
            if (squire != null)
            {
                sum += squire.HP * GameSettings.Singleton.TournamentFightPlayerHPLeftValue;
            }

            return sum;
        }

        public int GetBonusTimePoints()
        {
            // Partial seconds round up: 12.3 s left counts as 13 seconds times the per-second
            // value.
            return (int)Math.Ceiling(CurrentTimer) * GameSettings.Singleton.TournamentFightTimeSecondValue;
        }

        public int GetBonusPerfectPoints()
        {
            if (IsPerfectMatch)
                return GameSettings.Singleton.TournamentFightPerfectMatchValue;
            return 0;
        }

        public int GetAllBonusPoints()
        {
            return GetBonusEnergyPoints() + GetBonusTimePoints() + GetBonusPerfectPoints();
        }

        public void UpdateScoreWithAllBonusPoints()
        {
            // This adds to the score each time it is called, so it should run once per fight.
            CurrentScore += GetAllBonusPoints();
        }

        public void SaveScore(SaveGame save)
        {
            save.BestTournamentScore = CurrentScore;
            
            // Writing the best score enables saving again and asks for a save.
            save.SaveDisabled = false;
            save.RequestSave = true;
        }
    }
}
