/*
 * Records a play session frame by frame into a GameRecording and plays one back, either by
 * re-feeding its inputs or by racing the live player against ghost copies of the Paladin and
 * Squire. Tick is the per-frame driver: it waits until IsReady, consumes a one-shot start/stop
 * request in CheckControl, then records, plays back or loads, and finally runs AdjustPlayback and
 * advances _recorderTimer. A stored recording goes through StartLoading, LoadPlayerRecording and
 * StartPlayback, and ApplySeed gives enemies the recording's random seed so the recorded and
 * replayed runs share it. When racing a ghost, the live run is written into _ghostRecording while
 * ghost actor state is read from the player recording's stream, and SaveCurrentRecording later
 * hands out whichever of the two holds data. In speedrun mode, first-entry times per playfield are
 * compared with the ghost's to show a temporary time difference, and Render and RenderHUD draw the
 * timer and a progress gauge.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Graphics.Shaders;
using Paris.Engine.Messaging;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Scene;
using Paris.Engine.System.Leaderboards;
using Paris.Game.Actor;
using Paris.Game.Combat;
using Paris.Engine.Graphics;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Game.System;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Paris.Game.Recorder
{
    /// <summary>
    /// Holds one recorder session; the ghost actors are static, so they are shared by all instances
    /// and cleared by any instance's Reset.
    /// </summary>
    public class GameRecorder
    {
        /// <summary>
        /// Seconds the scene-entry time difference stays on screen; Tick counts _timestampDiffTimer
        /// down from this value and RenderHUD clears the difference once it reaches zero.
        /// </summary>
        private const float ENTER_NEW_SCENE_TIME_DIFF_SHOW_DURATION = 3f;

        /// <summary>
        /// Holds the run being recorded, or the loaded run being played back; during a race it is
        /// only read for ghost actor data.
        /// </summary>
        private GameRecording _playerRecording = null;
        /// <summary>
        /// Receives the live player's run while racing a ghost, and is what SaveCurrentRecording
        /// prefers when it has a positive duration.
        /// </summary>
        private GameRecording _ghostRecording = null;
        /// <summary>
        /// Maps a playfield path to the _recorderTimer value at the player's first entry; only the
        /// first entry per path is kept.
        /// </summary>
        private Dictionary<string, float> _timestampPlayerEnterScene = new Dictionary<string, float>();
        /// <summary>
        /// Same mapping for the ghost run, filled from a stream by LoadTimestampsGhostEnterNewScene
        /// and used to compute _timestampDiff.
        /// </summary>
        private Dictionary<string, float> _timestampGhostEnterScene = new Dictionary<string, float>();

        /// <summary>
        /// Seconds elapsed in the current recording or playback, summed from Tick's deltaTime after
        /// each frame is handled.
        /// </summary>
        private float _recorderTimer = 0.0f;
        /// <summary>
        /// Delta of the last advanced tick, kept so RewindPlayback can step the timer back by one
        /// frame.
        /// </summary>
        private float _lastDeltaTime = 0.0f;

        /// <summary>
        /// _currentState is the active mode, while _inputState is a pending request that
        /// IsRecorderStateInput consumes once and resets to Idle.
        /// </summary>
        private RecorderState _currentState = RecorderState.Idle;
        private RecorderState _inputState = RecorderState.Idle;

        /// <summary>
        /// Loading means a playback was requested and waits for a ready scene before
        /// LoadPlayerRecording runs in Tick.
        /// </summary>
        enum RecorderState
        {
            Idle,
            Recording,
            Playback,
            Loading,
        }

        /// <summary>
        /// When null or empty, LoadPlayerRecording reads the recording from RecBuff instead of from
        /// this path.
        /// </summary>
        public string RecDirName { get; set; }
        public byte[] RecBuff { get; set; }
        private bool IsPlayingAgainstGhost => RecorderManager.Singleton.IsPlayingAgainstGhost;

        /// <summary>
        /// Ghost copies of the Paladin and Squire created on the first playback frame;
        /// UpdateGhostPlayback writes recorded state into them and AddGhosts re-inserts them into
        /// the active scene.
        /// </summary>
        private static Ghost GhostPaladin { get; set; } = null;
        private static Ghost GhostSquire { get; set; } = null;

        /// <summary>
        /// Index of the recording frame played on the next Tick; incremented after each played
        /// frame and decremented by RewindPlayback.
        /// </summary>
        private int _playbackFrameIndex = 0;
        /// <summary>
        /// Frame fetched during this Tick and read later in the same Tick by AdjustPlayback,
        /// UpdateGameObject and UpdatePlayerObject; null makes them skip their work.
        /// </summary>
        GameRecording.RecordingFrame _playbackFrameData = null;

        /// <summary>
        /// Index under which frames and messages are written; starting at -1 makes the first Tick's
        /// increment record frame 0.
        /// </summary>
        private int _recorderFrameIndex = 0;
        private static Logger _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// If the game is in Stage recording mode, and we are recording the speedrun, this holds the name of the ghost player of the previous speedrun we want to beat.
        /// </summary>
        public string GhostPlayerName { get; set; } = null;

        /// <summary>
        /// Optimization - since this code will execute the FirstOrDefault on every frame during each playback, we bypass it once we have matching Paladin and Squire in our playfield
        /// </summary>
        private bool _isFirstFrameProcessed = false;

        /// <summary>
        /// One animation set reused for the gauge and both arrows by switching CurrentAnimationName
        /// before each Render call.
        /// </summary>
        private global::Paris.Engine.Graphics.Animations.AnimatedObject2d _animGhostHUD;
        /// <summary>
        /// Shader data for the gradient 'TIME:' label, swapped in only for that single draw in
        /// Render.
        /// </summary>
        private GradientFontShaderData _gradientFontShaderData;
        private static FontID TIME_DISPLAY_FONT = new FontID("MiniSkirt");

        // helper variable for new scene enter timestamps

        private float? _timestampDiff = null;
        /// <summary>
        /// _timestampDiff holds the player's entry time minus the ghost's for the latest shared
        /// playfield, and this countdown decides how long it is shown.
        /// </summary>
        private float _timestampDiffTimer = 0f;

        public bool IsPlayback
        {
            get { return _currentState == RecorderState.Playback; }
        }

        public bool IsIdle
        {
            get { return _currentState == RecorderState.Idle; }
        }

        public bool IsRecording
        {
            get { return _currentState == RecorderState.Recording; }
        }

        public bool IsLoading
        {
            get { return _currentState == RecorderState.Loading; }
        }

        /// <summary>
        /// True while any mode is active or a recording request is still waiting to be consumed.
        /// </summary>
        public bool IsBusy
        {
            get { return (_currentState != RecorderState.Idle || _inputState != RecorderState.Idle); }
        }

        /// <summary>
        /// Reset leaves both states Idle before the HUD animation and the yellow to near-white
        /// gradient shader data are built.
        /// </summary>
        public GameRecorder()
        {
            Reset();

            _animGhostHUD = new AnimatedObject2d();
            _animGhostHUD.AnimationSetPath = @"2d\Animations\Menu\HUD\Speedrun\Speedrun";
            _animGhostHUD.Init();

            _gradientFontShaderData = Renderer.Singleton.GradientFontShader.CreateData() as GradientFontShaderData;
            _gradientFontShaderData.TextColor = PanzerPaladinColors.Yellow;
            _gradientFontShaderData.TextColor2 = PanzerPaladinColors.NearWhite;
            _gradientFontShaderData.GradientY = 3;
        }

        /// <summary>
        /// Discards the previous player recording, and the ghost recording unless racing a ghost,
        /// then starts a fresh one with the timer at zero and the frame index at -1. ApplySeed runs
        /// last so enemies take the new recording's seed.
        /// </summary>
        public void StartRecording()
        {
            if (!IsPlayingAgainstGhost && _ghostRecording != null)
            {
                _ghostRecording.Uninit();
                _ghostRecording.Dispose();
                _ghostRecording = null;
            }
            if (_playerRecording != null)
            {
                _playerRecording.Uninit();
                _playerRecording.Dispose();
                _playerRecording = null;
            }

            _playerRecording = new GameRecording();
            _playerRecording.Init(false);

            _recorderTimer = 0.0f;
            _lastDeltaTime = 0.0f;

            _playbackFrameIndex = 0;
            _recorderFrameIndex = -1;
            _currentState = RecorderState.Recording;

            ApplySeed();
        }

        /// <summary>
        /// Prepares a race: a fresh _ghostRecording collects the live run from frame 0, and
        /// rewinding the player recording's stream lets UpdateGhostPlayback read ghost data from
        /// its start.
        /// </summary>
        private void StartRecordingPlayerAgainstGhost()
        {
            if (_ghostRecording != null)
            {
                _ghostRecording.Uninit();
                _ghostRecording.Dispose();
                _ghostRecording = null;
            }

            _ghostRecording = new GameRecording();
            _ghostRecording.Init(false);

            _recorderFrameIndex = -1;

            _playerRecording.MemoryStream.Position = 0;
        }

        /// <summary>
        /// Invalid recordings are skipped entirely, so nothing is added, written or timestamped for
        /// them. In speedrun mode every written frame also checks whether the active playfield is
        /// entered for the first time.
        /// </summary>
        private void RecordNewFrame(GameRecording recording, float deltaTime)
        {
            if (recording.IsValid)
            {
                recording.AddFrame(_recorderFrameIndex, _recorderTimer, deltaTime);
                recording.Write(_recorderFrameIndex);

                if (RecorderManager.Singleton.RecorderMode == RecorderManager.RecorderModeType.Speedrun)
                {
                    RecordTimestampPlayerEnterNewScene();
                }
            }
        }

        /// <summary>
        /// Reads an Int32 count, then that many pairs of length-prefixed string and Single,
        /// replacing the ghost map; a repeated path keeps its last value. LoadPlayerRecording
        /// clears this map, so timestamps loaded before it are lost.
        /// </summary>
        public void LoadTimestampsGhostEnterNewScene(global::System.IO.MemoryStream stream)
        {
            _timestampGhostEnterScene = new Dictionary<string, float>();

            var reader = new global::System.IO.BinaryReader(stream);
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string level = reader.ReadString();
                float timestamp = reader.ReadSingle();

                _timestampGhostEnterScene[level] = timestamp;
            }
        }

        /// <summary>
        /// Writes the player map in the format LoadTimestampsGhostEnterNewScene reads, and returns
        /// a copy of the whole stream contents, including anything the stream held before.
        /// </summary>
        public byte[] SaveTimestampsPlayerEnterNewScene(global::System.IO.MemoryStream stream)
        {
            var writer = new global::System.IO.BinaryWriter(stream);
            writer.Write(_timestampPlayerEnterScene.Count);
            foreach (var timestamp in _timestampPlayerEnterScene)
            {
                writer.Write(timestamp.Key);
                writer.Write(timestamp.Value);
            }

            return stream.ToArray();
        }

        /// <summary>
        /// Keyed by Scene2d.Active.PlayfieldPath, so only the first frame in each playfield stores
        /// a time. Example: entering a playfield at 65.2 s where the ghost entered at 62.0 s sets
        /// the difference to +3.2 s and shows it for 3 s.
        /// </summary>
        public void RecordTimestampPlayerEnterNewScene()
        {
            // add timestamp when player enter new scene
            string level = Scene2d.Active.PlayfieldPath;

            if (_timestampPlayerEnterScene.ContainsKey(level) == false)
            {
                _timestampPlayerEnterScene.Add(level, _recorderTimer);

                // if ghost player has already been in this level, save and show the timestamp compare between 2 players
                if (_timestampGhostEnterScene.ContainsKey(level))
                {
                    float enterTime = _timestampGhostEnterScene[level];
                    _timestampDiff = _recorderTimer - enterTime;
                    _timestampDiffTimer = ENTER_NEW_SCENE_TIME_DIFF_SHOW_DURATION;
                }
            }   
        }

        /// <summary>
        /// Rebuilds the Paladin's inventory from a recorded weapon: all equipped and stored weapons
        /// are removed, then the named weapon is added, equipped and given its recorded durability.
        /// A null record or empty name leaves the Paladin with no weapon; nothing happens when
        /// there is no Paladin or inventory.
        /// </summary>
        public void UpdateWeapon(WeaponRec wr)
        {
            Paladin p = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();
            if (p != null && p.Inventory != null)
            {
                p.Inventory.EquippedWeapons.Clear();
                p.Inventory.StorageWeapons.Clear();
                if (wr != null && wr.Name != String.Empty)
                {
                    WeaponInfo wi = WeaponManager.Singleton.Weapons[wr.Name];
                    Assert.Throw(wi != null, "Weapon '{0} not found in WeaponManager", wr.Name);
                    if (wi != null)
                    {
                        Weapon weapon = new Weapon(wi);
                        p.Inventory.AddWeapon(weapon, true);
                        Weapon currentWeapon = p.Inventory.CurrentEquippedWeapon;
                        Assert.Throw(currentWeapon != null, "GameRecorder.UpdateWeapon logic error: CurrentEquippedWeapon is null");
                        if (currentWeapon != null)
                        {
                            currentWeapon.Durability = wr.Durability;
                        }
                        // The break effect is replayed at the weapon renderer's position so a
                        // weapon that broke in the recording also breaks visibly in playback.
                        if (wr.WeaponEvent == Weapon.WeaponEventType.BreakFromDurabilityLoss)
                        {
                            weapon.SpawnWeaponBreakFX(p.WeaponRenderer.Position2D, true);
                        }
                    }
                }
                // Marking the list dirty and calling WeaponChanged runs even when no weapon was
                // added, so an emptied inventory is applied as well.
                p.Inventory.EquippedWeapons.Dirty();
                p.WeaponChanged(false);
            }
        }

        /// <summary>
        /// Needs a player recording, normally set by LoadPlayerRecording; resets the timer and
        /// indices and clears the first-frame flag so ghosts are rebuilt on the next Tick.
        /// </summary>
        public void StartPlayback()
        {
            if (_playerRecording == null)
            {
                _log.Warn("_playerRecording == null");
                return;
            }

            _currentState = RecorderState.Playback;

            _playbackFrameIndex = 0;

            _recorderTimer = 0.0f;
            _lastDeltaTime = 0.0f;

            _recorderFrameIndex = 0;
            _playbackFrameData = null;
            _isFirstFrameProcessed = false;

            ApplySeed();
        }

        /// <summary>
        /// Both recording and playback take the seed stored in _playerRecording. Speedrun reseeds
        /// enemies in every scene of the current Stage, so later scenes match too; Tournament
        /// reseeds only the active scene; other modes only set the manager's seed.
        /// </summary>
        private void ApplySeed()
        {
            RecorderManager.Singleton.RandomSeed = _playerRecording.RandomSeed;

            switch (RecorderManager.Singleton.RecorderMode)
            {
                    case RecorderManager.RecorderModeType.Speedrun:
                        {
                            Stage stage = ContextManager.Singleton.CurrentContext as Stage;
                            Assert.Throw(stage != null, "StartPlayback + Speedrun -> no stage set.");
                            foreach (Scene2d scene in stage.Scenes)
                            {
                                foreach (Enemy enemy in scene.GetGameObjectsOfType<Enemy>())
                                    enemy.SetNewRandomizersSeed(_playerRecording.RandomSeed);
                            }
                        }
                        break;
                    case RecorderManager.RecorderModeType.Tournament:
                        Assert.Throw(Scene2d.Active != null, "StartPlayback + Tournament -> no active scene.");
                        foreach (Enemy enemy in Scene2d.Active.GetGameObjectsOfType<Enemy>())
                        {
                            enemy.SetNewRandomizersSeed(_playerRecording.RandomSeed);
                        }
                        break;
                    default:
                        break;
            }
        }

        /// <summary>
        /// Resets state first, then reports completion with the error flag, so listeners see an
        /// Idle recorder.
        /// </summary>
        public void FinishPlayback(bool causedByError)
        {
            Reset();
            MessageSystem.Singleton.SendMessage(null, (int)GameMessageType.GameRecorderPlaybackCompleted, new GameRecorderPlaybackCompletedMessageInfo(causedByError), false, false);
        }


        /// <summary>
        /// Steps back one frame only: the timer drops by the last delta, so calling it twice
        /// between ticks subtracts that same delta twice.
        /// </summary>
        public void RewindPlayback()
        {
            if (IsPlayback)
            {
                _playbackFrameIndex--;
                _recorderTimer -= _lastDeltaTime;
            }
        }

        /// <summary>
        /// During playback the message goes to _ghostRecording, and only while racing; otherwise it
        /// goes to the player recording. It is keyed by _recorderFrameIndex, the frame recorded in
        /// the current Tick.
        /// </summary>
        public void RecordMessage(int messageType)
        {
            if (IsPlayback)
            {
                if (IsPlayingAgainstGhost && _ghostRecording != null && _ghostRecording.IsValid)
                {
                    _ghostRecording.PlayerSaveListDiff.AddMessage(_recorderFrameIndex, messageType);
                }
            }
            else
            {
                if (_playerRecording != null && _playerRecording.IsValid)
                {
                    _playerRecording.PlayerSaveListDiff.AddMessage(_recorderFrameIndex, messageType);
                }
            }
        }

        /// <summary>
        /// A plain playback ends through FinishPlayback and sends the completion message; recording
        /// and racing a ghost only Reset, so no message is sent.
        /// </summary>
        public void Stop()
        {
            if (IsIdle)
                return;

            if (IsPlayback && !IsPlayingAgainstGhost)
            {
                FinishPlayback(false);
                return;
            }

            Reset();
        }

        /// <summary>
        /// Moves Recording or Loading to Idle; a running playback is left as it is.
        /// </summary>
        public void PauseRecording()
        {
            if (IsIdle)
                return;

            if (IsPlayback)
            {
                return;
            }

            _currentState = RecorderState.Idle;
        }

        /// <summary>
        /// Only an Idle recorder becomes Recording; the recording object, timer and frame index are
        /// kept, so frames continue where they paused.
        /// </summary>
        public void ResumeRecording()
        {
            if (!IsIdle)
                return;

            if (IsPlayback)
            {
                return;
            }

            _currentState = RecorderState.Recording;
        }

        /// <summary>
        /// Releases both recordings with Uninit but keeps their references; CleanUpRecordings also
        /// disposes them and sets them to null.
        /// </summary>
        public void Reset()
        {
            GhostPaladin = null;
            GhostSquire = null;
            _playbackFrameData = null;
            _currentState = RecorderState.Idle;
            _inputState = RecorderState.Idle;

            if (_ghostRecording != null)
            {
                _ghostRecording.Uninit();
            }

            if (_playerRecording != null)
            {
                _playerRecording.Uninit();
            }
        }

        /// <summary>
        /// Full teardown of both recordings, unlike Reset, which leaves the objects referenced.
        /// </summary>
        public void CleanUpRecordings()
        {
            if (_ghostRecording != null)
            {
                _ghostRecording.Uninit();
                _ghostRecording.Dispose();
                _ghostRecording = null;
            }

            if (_playerRecording != null)
            {
                _playerRecording.Uninit();
                _playerRecording.Dispose();
                _playerRecording = null;
            }
        }

        /// <summary>
        /// Small function to determine if we can record or play at this particular moment in the simulation
        /// Idea is to avoid making a recording when dialogs, level transitions etc. happen
        /// </summary>
        /// <returns></returns>
        public bool IsReady()
        {
            // Are we loading ? abort
            if (ContextManager.Singleton.Loading)
                return false;

            // Are we in a scene ? 
            if (Scene2d.Active == null || Scene2d.Active.Started == false || Scene2d.Active.Playfield == null)
                return false;

            // Are we paused ?
            if (Scene2d.Active.Paused)
                return false;

            // Are there any protagonists ?
            Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();
            Squire squire = Scene2d.Active.GetGameObjectsOfType<Squire>().FirstOrDefault();
            // Either protagonist is enough to be ready; playback still needs both to build its
            // ghosts.
            if (paladin == null && squire == null)
            {
                return false;
            }

            // Are we messing with the inventory ? abort
            if (Scene2d.Active.HUD is MainHUD && !(Scene2d.Active.HUD as MainHUD).HUDVisible)
            {    
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requests a start or stop of recording, applied by the next CheckControl run that reaches
        /// it.
        /// </summary>
        public void SetInputStateRecording()
        {
            _inputState = RecorderState.Recording;
        }

        /// <summary>
        /// Returns true and clears the request only when the pending input matches the asked state;
        /// a different request stays pending.
        /// </summary>
        private bool IsRecorderStateInput(RecorderState stateNeedCheck)
        {
            if (stateNeedCheck == RecorderState.Recording)
            {
                if (_inputState == RecorderState.Recording)
                {
                    _inputState = RecorderState.Idle;
                    return true;
                }
            }
            else if (stateNeedCheck == RecorderState.Playback)
            {
                if (_inputState == RecorderState.Playback)
                {
                    _inputState = RecorderState.Idle;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Consumes a pending recording request when not playing back: Idle starts a recording,
        /// Recording stops it, and in Loading the request is dropped and false returned. A playback
        /// request, when not recording, reloads and starts playback or finishes with an error. True
        /// makes Tick skip the rest of this frame.
        /// </summary>
        public bool CheckControl()
        {
            if (!IsPlayback && IsRecorderStateInput(RecorderState.Recording))
            {
                if (IsIdle)
                {
                    StartRecording();
                    return true;
                }
                else if (IsRecording)
                {
                    Stop();
                    return true;
                }
            }
            else if (!IsRecording && IsRecorderStateInput(RecorderState.Playback))
            {
                // always try start with idle state
                _currentState = RecorderState.Idle;

                if (LoadPlayerRecording())
                {
                    StartPlayback();
                }
                else
                {
                    FinishPlayback(true);
                    _log.Warn("LoadPlayerRecording failed");
                }

                return true;
            }

            return false;
        }


        /// <summary>
        /// This function serves multiple purposes
        ///  a) record your inputs 
        ///  b) play back your session, including showing ghosts 
        ///  c) load previous session, load ghosts
        /// </summary>
        public void Tick(float deltaTime)
        {
            // Are we busy or recorder is not ready ?
            if (!IsReady())
                return;

            if (CheckControl())
                return;

            // Handle recording state
            if (IsRecording)
            {
                // The increment comes first, so the frame written this Tick carries the same index
                // that RecordMessage uses.
                _recorderFrameIndex++;

                RecordNewFrame(_playerRecording, deltaTime);
            }

            // Handle playback state
            else if (IsPlayback)
            {
                if (!_isFirstFrameProcessed)
                {
                    // Ghosts are built from the live Paladin and Squire at the origin; they join
                    // the scene only when racing, and otherwise only receive recorded state.
                    Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();
                    if (paladin != null)
                    {
                        GameObjectData go = paladin.CreateRecordableActor(Vector2.Zero);
                        if (IsPlayingAgainstGhost)
                        {
                            Scene2d.Active.AddGameObject(go);
                        }
                        GhostPaladin = go.GameObject as Ghost;
                    }

                    Squire squire = Scene2d.Active.GetGameObjectsOfType<Squire>().FirstOrDefault();
                    if (squire != null)
                    {
                        GameObjectData go = squire.CreateRecordableActor(Vector2.Zero);
                        if (IsPlayingAgainstGhost)
                        {
                            Scene2d.Active.AddGameObject(go);
                        }
                        GhostSquire = go.GameObject as Ghost;
                    }

                    // we couldn't find both, abort
                    if (GhostPaladin == null || GhostSquire == null)
                    {
                        // Missing either protagonist ends the playback before any frame is used.
                        Stop();
                        return;
                    }

                    _isFirstFrameProcessed = true;

                    // The race starts here rather than in StartPlayback because the ghosts must
                    // exist first.
                    if (IsPlayingAgainstGhost)
                    {
                        StartRecordingPlayerAgainstGhost();
                    }
                }

                // we are calling this function so when clicking rewind button - _playerRecording.FrameAt() will release previous frame game object(save stream position is known)
                _playerRecording.FrameAt(_playbackFrameIndex - 1);
                // we need to call this function to keep track of the stream position - this is checked when calling CreateNextFrameGameGameObject()
                var frame = _playerRecording.FrameAt(_playbackFrameIndex);
                // Kept for AdjustPlayback later in this Tick; null once the index is past the
                // recorded frames.
                _playbackFrameData = frame;

                // update ghosts
                if (_playbackFrameIndex < _playerRecording.RecordInfo.FrameCount)
                {
                    // Ghost state is only read while the index is inside the recorded frame count.
                    UpdateGhostPlayback(_playbackFrameIndex);
                }

                // Record the frame of the ghost
                if (IsPlayingAgainstGhost)
                {
                    // In a race the live run is recorded instead of replaying inputs, so the
                    // player keeps control.
                    _recorderFrameIndex++;

                    RecordNewFrame(_ghostRecording, deltaTime);
                }
                // Playback inputs
                else
                {
                    if (frame != null)
                    {
                        frame.InputInfo.Playback(_playerRecording.Actions);
                    }
                    else
                    {
                        // No frame at this index means the recording has ended, so plain playback
                        // finishes through Stop.
                        Stop();
                        return;
                    }
                }

                // Incremented before AdjustPlayback runs, which therefore sees the index of the
                // next frame.
                _playbackFrameIndex++;
            }

            // Handle load state - or just try to load
            else if (IsLoading)
            {
                // always try start with idle state
                _currentState = RecorderState.Idle;

                // Reached on the first ready Tick after StartLoading, once the level has been
                // loaded.
                if (LoadPlayerRecording())
                {
                    StartPlayback();
                    return;
                }
                else
                {
                    FinishPlayback(true);
                    _log.Warn("LoadPlayerRecording failed");
                }
            }

            // Runs on every ready Tick, but acts only in plain playback with frame data.
            AdjustPlayback();

            if (IsRecording || IsPlayback)
            {
                // The timer advances after the frame is handled, so frame 0 is stamped 0 s; at a
                // steady 1/60 s delta, frame 60 is stamped 1.0 s.
                _recorderTimer += deltaTime;
                _lastDeltaTime = deltaTime;
            }

            // Counts down the display time of the scene-entry difference; RenderHUD clears the
            // difference once this reaches zero.
            if (_timestampDiffTimer > 0)
            {
                _timestampDiffTimer -= deltaTime;
            }
        }

        /// <summary>
        /// This function serves both recording and playback. It can
        ///  a) create list of Actors to insert into game for gameplay purposes (teleport actors, redo "pickups", ..)
        ///  b) adjust currently playing actors (primarily from ghost file for visual purposes)
        /// </summary>
        public void AdjustPlayback()
        {
            // Are we busy or recorder is not ready ?
            if (!IsReady())
                return;

            // In a race the recorded inputs, objects, inventory and messages are not applied; only
            // the ghost actors follow the recording.
            if (IsPlayingAgainstGhost)
                return;

            if (!IsPlayback || _playbackFrameData == null)
                return;

            UpdateGameObject();
            UpdatePlayerObject();

            // Gets the already incremented index, so objects for the coming frame are created.
            _playerRecording.CreateNextFrameGameGameObject(_playbackFrameIndex);
        }

        /// <summary>
        /// Returns a 1-based scene position in the current Stage and sets total to its scene count;
        /// outside a Stage total is 1 and 0 is returned. The player form returns the active scene's
        /// position, or 1 when no scene matches. The ghost form reads both GhostPaladin and
        /// GhostSquire and takes the further of the two. Example: five scenes with the ghost
        /// Paladin at index 2 and the Squire at index 1 return 3.
        /// </summary>
        public int GetProgress(out int total, bool isPlayer)
        {
            total = 1;

            if (ContextManager.Singleton.CurrentContext is Stage)
            {
                Stage stage = ContextManager.Singleton.CurrentContext as Stage;
                total = stage.Scenes.Count;
                int paladin = 0;
                int squire = 0;
                for (int i = 0; i < stage.Scenes.Count; i++)
                {
                    if (isPlayer)
                    {
                        if (Scene2d.Active.PlayfieldPath == stage.Scenes[i].PlayfieldPath)
                            return i + 1;
                    }
                    else
                    {
                        if (GhostPaladin.CurrentLevelPath == stage.Scenes[i].PlayfieldPath)
                            paladin = i;
                        if (GhostSquire.CurrentLevelPath == stage.Scenes[i].PlayfieldPath)
                            squire = i;
                    }

                }
                return Math.Max(paladin, squire) + 1;
            }

            return 0;
        }

        public void RenderHUD()
        {
            // Shown only while racing with the ghost Paladin built and outside Challenge mode.
            if (IsPlayingAgainstGhost && GhostPaladin != null && GameInfo.Singleton.CurrentGameMode != GameMode.Challenge)
            {
                Renderer renderer = Renderer.Singleton;

                // render timestamp
                if (_timestampDiff != null)
                {
                    // Custom TimeSpan formats drop the sign, so the minus or plus is written by
                    // hand; a lead of 1.5 s shows as -00:01.50 in the deselected color, a lag of
                    // 3.2 s as +00:03.20 in red.
                    if  (_timestampDiff < 0)
                    {
                        string str = string.Format("-{0:mm\\:ss\\.ff}", TimeSpan.FromSeconds(_timestampDiff.Value));
                        renderer.DrawText(TIME_DISPLAY_FONT.GetFontIndex(), new Vector2(20, 175), str, PanzerPaladinColors.TextDeselected, Color.Black);
                    }
                    else
                    {
                        string str = string.Format("+{0:mm\\:ss\\.ff}", TimeSpan.FromSeconds(_timestampDiff.Value));
                        renderer.DrawText(TIME_DISPLAY_FONT.GetFontIndex(), new Vector2(20, 175), str, Color.Red, Color.Black);
                    }

                    // The difference is drawn one last time after the countdown reaches zero, then
                    // cleared here rather than in Tick.
                    if (_timestampDiffTimer <= 0)
                    {
                        _timestampDiff = null;
                    }
                }

                // render gauge
                _animGhostHUD.CurrentAnimationName = "Stageprogressbar";
                _animGhostHUD.SetPosition(new Vector2(230, 170));
                _animGhostHUD.Render(0f);

                int total = 1;
                int ghostProgress = GetProgress(out total, false);
                // Example: ghost progress 3 of 5 scenes gives 42, so the arrow is placed at x 272.
                Vector2 position = new Vector2(70f * ghostProgress / total, 168);
                position.X = position.X + 230f;
                float ghostXPos = position.X;
                _animGhostHUD.CurrentAnimationName = "Ghostarrow";
                _animGhostHUD.SetPosition(position);
                _animGhostHUD.Render(0f);

                int player = GetProgress(out total, true);
                position = new Vector2(70f * player / total, 168);
                position.X = position.X + 230f;
                _animGhostHUD.CurrentAnimationName = "Playerarrow";
                _animGhostHUD.SetPosition(position);
                _animGhostHUD.Render(0f);

                // Only an empty name is replaced by the local leaderboard user; a null name is
                // kept.
                if (GhostPlayerName == string.Empty)
                {
                    GhostPlayerName = LeaderboardManagerBase.Singleton.Username;
                }
                int font = TIME_DISPLAY_FONT.GetFontIndex();
                // Half the name width decides whether a centred label would cross either end of
                // the gauge.
                float nickWidth = renderer.MeasureString(font, GhostPlayerName).X / 2;
                
                Renderer.Alignment alignment = Renderer.Alignment.Center;
                float xOffset = ghostXPos;

                // Example: a 40-pixel name over an arrow at 244 would start at 224, so it is
                // left-aligned at 230 instead; the right end clamps to 300 the same way.
                if (xOffset - nickWidth <= 230)
                {
                    xOffset = 230;
                    alignment = Renderer.Alignment.Left;
                }
                else if (xOffset + nickWidth >= 300)
                {
                    xOffset = 300;
                    alignment = Renderer.Alignment.Right;
                }

                renderer.DrawTextAligned(font, new Vector2(xOffset, 160), 
                    GhostPlayerName, Color.White, Color.Black, alignment);
            }
        }

        /// <summary>
        /// Draws nothing until IsReady; the timer shows only while recording or playing back.
        /// </summary>
        public void Render()
        {
            if (!IsReady())
                return;

            RenderHUD();

            // record time show gradient color
            if (IsRecording || IsPlayback)
            {
                Renderer renderer = Renderer.Singleton;

                // Save shader
                IFontShader oldShader = renderer.CurrentFontShader;
                IFontShaderData oldData = renderer.CurrentFontShaderData;

                // The gradient shader covers only the 'TIME:' label; the previous shader and data
                // are restored before the value is drawn.
                renderer.CurrentFontShader = Renderer.Singleton.GradientFontShader;
                renderer.CurrentFontShaderData = _gradientFontShaderData;

                Renderer.Singleton.DrawText(TIME_DISPLAY_FONT.GetFontIndex(), new Vector2(10, 155), "TIME:",
                    _gradientFontShaderData.TextColor, Color.Black);

                // Restore shader
                renderer.CurrentFontShader = oldShader;
                renderer.CurrentFontShaderData = oldData;

                // Recording and racing show elapsed time; plain playback shows the time left, the
                // recording's Duration minus the timer.
                string str = string.Format(" {0:mm\\:ss\\.ff}", TimeSpan.FromSeconds(_recorderTimer));
                if (IsPlayback)
                {
                    if (!IsPlayingAgainstGhost)
                    {
                        str = string.Format("{0:mm\\:ss\\.ff}", TimeSpan.FromSeconds(_playerRecording.RecordInfo.Duration - _recorderTimer));
                    }
                }

                renderer.DrawText(TIME_DISPLAY_FONT.GetFontIndex(), new Vector2(20, 165), str, 
                    Color.White, Color.Black);
            }
        }

        /// <summary>
        /// Pass GameObjects
        /// </summary>
        public void AddGhosts()
        {
            // Re-inserts the ghost actors into the active scene when it lacks them, only while
            // racing and once both ghosts exist.
            if (!IsPlayingAgainstGhost)
                return;

            if (Scene2d.Active == null || GhostPaladin == null || GhostSquire == null)
                return;

            if (Scene2d.Active.GetGameObject(GhostPaladin) == null)
                Scene2d.Active.AddGameObject(new GameObjectData(GhostPaladin));

            if (Scene2d.Active.GetGameObject(GhostSquire) == null)
                Scene2d.Active.AddGameObject(new GameObjectData(GhostSquire));
        }

        /// <summary>
        /// Reads one ghost record from the player recording's stream: an Int32 frame index, then a
        /// flag and data for the Paladin and for the Squire. A record for another frame is left
        /// unread by restoring the position, so it waits for its own frame; reaching the end of the
        /// stream rewinds it to 0.
        /// </summary>
        public void UpdateGhostPlayback(int currentFrame)
        {
            var position = _playerRecording.MemoryStream.Position;
            if (position >= _playerRecording.MemoryStream.Length)
            {
                _playerRecording.MemoryStream.Position = 0;
                return;
            }

            int frameIndex = _playerRecording.BinaryReader.ReadInt32();
            if (frameIndex != currentFrame)
            {
                _playerRecording.MemoryStream.Position = position;
                return;
            }

            bool hasGhostPaladin = _playerRecording.BinaryReader.ReadBoolean();
            if (hasGhostPaladin)
            {
                GhostPaladin.ReadRecorder(_playerRecording.RecordInfo.Version, _playerRecording.BinaryReader);
            }

            bool hasGhostSquire = _playerRecording.BinaryReader.ReadBoolean();
            if (hasGhostSquire)
            {
                GhostSquire.ReadRecorder(_playerRecording.RecordInfo.Version, _playerRecording.BinaryReader);
            }
        }

        /// <summary>
        /// Applies the recorded object properties of the current frame data through the player
        /// recording.
        /// </summary>
        private void UpdateGameObject()
        {
            if (!IsPlayback || _playbackFrameData == null)
                return;

            _playerRecording.ApplyGameObjectProperties(_playbackFrameData.GameObjectInfos);
        }

        /// <summary>
        /// Inventory uses the frame before the current index and only from index 2 on; messages use
        /// the current index; both need the recording's diff list.
        /// </summary>
        private void UpdatePlayerObject()
        {
            if (!IsPlayback || _playbackFrameData == null)
                return;

            if (_playerRecording.PlayerSaveListDiff != null)
            {
                if (_playbackFrameIndex > 1)
                {
                    UpdateInventory(_playbackFrameIndex - 1);
                }

                UpdateRecordedMessages(_playbackFrameIndex);
            }
        }

        /// <summary>
        /// Frames without a weapon record, or with a null one, leave the inventory unchanged.
        /// </summary>
        private void UpdateInventory(int frameIndex)
        {
            if (!_playerRecording.PlayerSaveListDiff.InfoFrames.ContainsKey(frameIndex))
                return;
            WeaponRec wr = _playerRecording.PlayerSaveListDiff.InfoFrames[frameIndex];
            if (wr == null)
                return;
            UpdateWeapon(wr);
        }

        /// <summary>
        /// Resends at most one stored message type for this frame through RecorderManager.
        /// </summary>
        private void UpdateRecordedMessages(int frameIndex)
        {
            if (!_playerRecording.PlayerSaveListDiff.Messages.ContainsKey(frameIndex))
                return;
            int type = _playerRecording.PlayerSaveListDiff.Messages[frameIndex];
            RecorderManager.Singleton.SendRecordedMessage(type);
        }

        /// <summary>
        /// This sets the state manually to State.Loading, this function is called when the player pressed the 'Play' button
        /// We can't play back immediately, because we are in the menu, so we first have to load the level, then we have
        /// to renew our frame indicies and set the correct level just after menu exits
        /// Note: set breakpoint to Tick, because it is at the beginning usage of recorder in game loop
        /// </summary>
        public void StartLoading()
        {
            _currentState = RecorderState.Loading;
        }

        /// <summary>
        /// Saves at most one recording: a ghost recording with positive duration returns 1, else a
        /// player recording with positive duration returns 2, else 0. Duration is reported even for
        /// an invalid recording, but buffer and canBeSaved are set only for a valid one. The chosen
        /// recording is uninitialized and dropped, so a second call moves on to the other.
        /// </summary>
        public int SaveCurrentRecording(out string fileName, out string contextName, out float duration, out byte[] buffer, out bool canBeSaved)
        {
            buffer = null;
            fileName = "";
            contextName = "";
            duration = 0f;
            canBeSaved = false;

            _log.Info("_ghostRecording null={0} frames={6} duration={1} valid={2}  _playerRecording null={3} frames={7} duration={4} valid={5}",
               _ghostRecording == null, _ghostRecording == null ? "NULL" : _ghostRecording.Duration.ToString(), 
                    _ghostRecording == null ? "NULL" : _ghostRecording.IsValid.ToString(),
               _playerRecording == null, _playerRecording == null ? "NULL" : _playerRecording.Duration.ToString(), 
                    _playerRecording == null ? "NULL" : _playerRecording.IsValid.ToString(),
                _ghostRecording == null ? "NULL" : _ghostRecording.FrameCount.ToString(),
                    _playerRecording == null ? "NULL" : _playerRecording.FrameCount.ToString());
            
            // While racing, _ghostRecording holds the live run, so it takes priority over the
            // replayed player recording.
            if (_ghostRecording != null && _ghostRecording.Duration > 0f)
            {
                duration = _ghostRecording.Duration;
                
                if (_ghostRecording.IsValid)
                {
                    _ghostRecording.SaveBin(out fileName, out contextName, out buffer);
                    canBeSaved = true;
                }

                _ghostRecording.Uninit();
                _ghostRecording = null;
                return 1;
            }

            if (_playerRecording != null && _playerRecording.Duration > 0f)
            {
                duration = _playerRecording.Duration;

                if (_playerRecording.IsValid)
                {
                    _playerRecording.SaveBin(out fileName, out contextName, out buffer);
                    canBeSaved = true;
                }

                _playerRecording.Uninit();
                _playerRecording = null;
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// Clears both timestamp maps, then loads from RecBuff when RecDirName is null or empty,
        /// otherwise from that path. Exceptions are logged and count as failure. On success the old
        /// player recording is disposed and replaced; on failure the new one is released and the
        /// old one kept.
        /// </summary>
        public bool LoadPlayerRecording()
        {
            _timestampGhostEnterScene.Clear();
            _timestampPlayerEnterScene.Clear();

            GameRecording loadingRecording = new GameRecording();
            loadingRecording.Init(true);

            bool loadedSuccessfully = false;

            try
            {
                if (string.IsNullOrEmpty(RecDirName))
                {
                    loadedSuccessfully = loadingRecording.LoadBin(RecBuff);
                }
                else
                {
                    loadedSuccessfully = loadingRecording.LoadBin(RecDirName);
                }
            }
            catch(global::System.Exception e)
            {
                _log.Error("Could not load recording file '{0}' (exception) : {1}", RecDirName, e.Message);
            }

            // save the loaded recording
            if (loadedSuccessfully)
            {
                if (_playerRecording != null)
                {
                    _playerRecording.Dispose();
                }
                
                _playerRecording = loadingRecording;
            }
            else
            {
                loadingRecording.Uninit();
                loadingRecording.Dispose();
                _log.Error("Could not load recording file '{0}' (internal)", RecDirName);
            }

            return loadedSuccessfully;
        }
    }
}
