using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Messaging;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.System;

namespace Paris.Game.Recorder
{
    /// <summary>
    /// Drives the <see cref="GameRecorder"/>: records every speedrun, challenge and tournament run, races
    /// the best earlier run of the same stage as a ghost, replays a tournament run from the leaderboard,
    /// and saves each finished run under Recordings/.
    /// </summary>
    public class RecorderManager : ParisObject
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();
        private static RecorderManager _singleton;

        public const string RECORDINGS_FOLDER = "Recordings";
        public const string RECORDING_FILE = "recording.dat";
        public const string TOURNAMENT_CONTEXT_NAME = "Tournament";

        public enum RecorderModeType
        {
            None,
            Speedrun,
            Tournament,
        }

        public enum GhostInteractionType
        {
            /// <summary>No recording is played.</summary>
            None,
            /// <summary>The player races a ghost of an earlier run.</summary>
            RaceGhost,
            /// <summary>A recorded run plays by itself.</summary>
            ReplayGhost,
        }

        private GameRecorder _recorder;
        private Stage _recordedStage;

        public static RecorderManager Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new RecorderManager();
                    _singleton.Init();
                }
                return _singleton;
            }
        }

        public GameRecorder Recorder
        {
            get { return _recorder ?? (_recorder = new GameRecorder()); }
        }

        public RecorderModeType RecorderMode { get; set; }
        public GhostInteractionType GhostType { get; set; }
        public int RandomSeed { get; set; }

        /// <summary>The recording that the next speedrun plays back by itself instead of racing the best one (the recording browser's choice).</summary>
        public string ReplayRecording { get; set; }

        /// <summary>True while the ghost being raced plays in another scene than the player.</summary>
        public bool IsGhostInDifferentLevel { get; private set; }

        public bool IsPlayback
        {
            get { return _recorder != null && _recorder.IsPlayback; }
        }

        public bool IsPlayingAgainstGhost
        {
            get { return GhostType == GhostInteractionType.RaceGhost; }
        }

        /// <summary>True while a recording drives the game (a replay, not a race).</summary>
        public bool HasAuthority
        {
            get { return IsPlayback && !IsPlayingAgainstGhost; }
        }

        protected override void AddMessageLinks()
        {
            base.AddMessageLinks();
            LinkMessage((int)GameMessageType.WeaponOutroTransition);
            LinkMessage((int)GameMessageType.LevelCompleted);
            LinkMessage((int)GameMessageType.RecordedPaladinPetrified);
            LinkMessage((int)GameMessageType.RecordedPaladinEjectSpell);
            LinkMessage((int)GameMessageType.RecordedFurfurSecondForm);
            LinkMessage((int)GameMessageType.GameRecorderPlaybackCompleted);
        }

        /// <summary>Called every frame: starts and stops runs as the game mode and context change, then ticks the recorder.</summary>
        public void Tick(float deltaTime)
        {
            GameMode mode = GameInfo.Singleton.CurrentGameMode;
            Stage stage = ContextManager.Singleton.CurrentContext as Stage;
            TournamentManager.TournamentState tournamentState = TournamentManager.Singleton.State;
            FadeState fade = ContextManager.Singleton.Fadestate;
            bool leaving = fade == FadeState.FadingOut || fade == FadeState.FadedOut;
            if (RecorderMode == RecorderModeType.None && !leaving)
            {
                if ((mode == GameMode.Speedrun || mode == GameMode.Challenge) && stage != null)
                {
                    StartSpeedrun(stage);
                }
                else if (mode == GameMode.Tournament
                    && (tournamentState == TournamentManager.TournamentState.Started || tournamentState == TournamentManager.TournamentState.StartedReplayFromLeaderboard))
                {
                    StartTournament(tournamentState == TournamentManager.TournamentState.StartedReplayFromLeaderboard);
                }
            }
            else if (RecorderMode == RecorderModeType.Speedrun && stage != _recordedStage && !ContextManager.Singleton.Loading)
            {
                // The stage was left without finishing: the run is dropped.
                Reset();
            }
            else if (RecorderMode == RecorderModeType.Tournament && mode != GameMode.Tournament)
            {
                // The tournament was left for another mode: its run is dropped.
                Reset();
            }
            if (RecorderMode != RecorderModeType.None)
            {
                Recorder.Tick(deltaTime);
            }
        }

        private void StartSpeedrun(Stage stage)
        {
            RecorderMode = RecorderModeType.Speedrun;
            _recordedStage = stage;
            RandomSeed = stage.Info.SpeedrunSeed;
            string ghost = ReplayRecording ?? FindBestRecording(stage.Info.ID);
            if (ghost != null)
            {
                GhostType = ReplayRecording != null ? GhostInteractionType.ReplayGhost : GhostInteractionType.RaceGhost;
                Recorder.RecDirName = ghost;
                Recorder.StartLoading();
                _log.Info(ReplayRecording != null ? "Speedrun of {0} played back from {1}" : "Speedrun of {0} against ghost {1}", stage.Info.ID, ghost);
            }
            else
            {
                GhostType = GhostInteractionType.None;
                Recorder.SetInputStateRecording();
                _log.Info("Speedrun of {0} recorded", stage.Info.ID);
            }
        }

        private void StartTournament(bool replay)
        {
            RecorderMode = RecorderModeType.Tournament;
            RandomSeed = GameSettings.Singleton.TournamentSeed;
            string best = replay ? FindBestRecording(TOURNAMENT_CONTEXT_NAME) : null;
            if (best != null)
            {
                GhostType = GhostInteractionType.ReplayGhost;
                Recorder.RecDirName = best;
                Recorder.StartLoading();
                _log.Info("Tournament replay {0}", best);
            }
            else
            {
                GhostType = GhostInteractionType.None;
                Recorder.SetInputStateRecording();
                _log.Info("Tournament recorded");
            }
        }

        /// <summary>Starts the run over: a fresh recording, or the same ghost again.</summary>
        public void RestartSpeedrun()
        {
            Recorder.Reset();
            Recorder.CleanUpRecordings();
            if (IsPlayingAgainstGhost)
            {
                Recorder.StartLoading();
            }
            else
            {
                Recorder.SetInputStateRecording();
            }
            _log.Info("Speedrun restarted");
        }

        /// <summary>
        /// The last fight is over: the run is saved when it set the best score, and the tournament ends where it was
        /// started (the menu or the board), as a quit from the pause menu does.
        /// </summary>
        public void OnTournamentCompleted(bool hasPlayerSetBestScore)
        {
            if (RecorderMode == RecorderModeType.Tournament && Recorder.IsRecording && hasPlayerSetBestScore)
            {
                SaveRecording();
            }
            Reset();
            TournamentManager.Singleton.Reset();
            ContextManager.Singleton.SwitchToContext("", 1f, Microsoft.Xna.Framework.Color.Black, false, true);
        }

        public void NotifyGhostInDifferentLevel()
        {
            IsGhostInDifferentLevel = true;
        }

        /// <summary>Plays back a message the recording stored, as the recorded run sent it.</summary>
        public void SendRecordedMessage(int messageType)
        {
            MessageSystem.Singleton.SendMessage(this, messageType, null, false, false);
        }

        public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
        {
            base.ProcessMessage(sender, messageType, param);
            if (messageType == (int)GameMessageType.WeaponOutroTransition || messageType == (int)GameMessageType.LevelCompleted)
            {
                // The stage is cleared: the run is kept (while racing, the run is recorded beside the ghost's playback).
                if (RecorderMode == RecorderModeType.Speedrun && (Recorder.IsRecording || (Recorder.IsPlayback && IsPlayingAgainstGhost)))
                {
                    SaveRecording();
                }
            }
            else if (messageType == (int)GameMessageType.GameRecorderPlaybackCompleted)
            {
                // A tournament replay's recording is over (it may end before the tournament does): the replay ends
                // where it was started, as a finished tournament does.
                if (RecorderMode == RecorderModeType.Tournament)
                {
                    TournamentManager.Singleton.FinishedPlayback();
                    OnTournamentCompleted(false);
                }
            }
            else if (sender != this && _recorder != null && (_recorder.IsRecording || IsPlayingAgainstGhost))
            {
                _recorder.RecordMessage(messageType);
            }
        }

        /// <summary>Stops any recording or playback and forgets the run.</summary>
        public override void Reset()
        {
            base.Reset();
            if (_recorder != null)
            {
                _recorder.Reset();
                _recorder.CleanUpRecordings();
            }
            RecorderMode = RecorderModeType.None;
            GhostType = GhostInteractionType.None;
            ReplayRecording = null;
            IsGhostInDifferentLevel = false;
            _recordedStage = null;
        }

        private void SaveRecording()
        {
            Recorder.PauseRecording();
            string dirName;
            string contextName;
            float duration;
            byte[] buffer;
            bool canBeSaved;
            Recorder.SaveCurrentRecording(out dirName, out contextName, out duration, out buffer, out canBeSaved);
            // The saved recording is released: a ghost's playback, which recorded into it, stops too.
            Recorder.Reset();
            if (canBeSaved)
            {
                _log.Info("Recording saved: {0} ({1:F3} s)", dirName, duration);
            }
            else
            {
                _log.Warn("Recording of {0} could not be saved", contextName);
            }
        }

        /// <summary>
        /// The saved run of this context with the shortest duration, or null; of the tournament's, the one saved last,
        /// since a tournament run is saved only when it sets the best score.
        /// </summary>
        private static string FindBestRecording(string contextName)
        {
            string folder = Path.Combine(Environment.CurrentDirectory, RECORDINGS_FOLDER);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            // Folder names are "<date>_<time>_<duration>_<context>" (see GameRecording.SaveBin).
            var runs = Directory.GetFiles(folder, RECORDING_FILE, SearchOption.AllDirectories)
                .Select(file => new { File = file, Parts = Path.GetRelativePath(folder, Path.GetDirectoryName(file)).Split(new[] { '_' }, 4) })
                .Where(run => run.Parts.Length == 4 && run.Parts[3] == contextName)
                .Select(run => new { run.File, Duration = float.TryParse(run.Parts[2], NumberStyles.Float, CultureInfo.CurrentCulture, out float d) ? d : float.MaxValue })
                .OrderBy(run => run.Duration);
            if (contextName == TOURNAMENT_CONTEXT_NAME)
            {
                return runs.Select(run => run.File).OrderBy(file => file, StringComparer.Ordinal).LastOrDefault();
            }
            return runs.Select(run => run.File).FirstOrDefault();
        }
    }
}
