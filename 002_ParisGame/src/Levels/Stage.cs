using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Messaging;
using Paris.Engine.Scene;
using Paris.Engine.Scene.HUD;
using Paris.Engine.System;
using Paris.Game.Actor;
using Paris.Game.Actor.Objects;
using Paris.Game.Actor.Pickups;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Progression;
using Paris.Game.System;

namespace Paris.Game.Levels
{
    /// <summary>
    /// The context that plays a stage: it loads the stage's scenes (one per LevelInfo), plays the one
    /// the players are in, switches scenes when a level switch trigger asks, keeps the active checkpoint
    /// and plays the stage music; it starts the level as the stage switch asked (the Paladin's landing,
    /// or at once). One HUD serves every scene of the stage.
    /// </summary>
    public class Stage : Context
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>Seconds the HUD keeps a checkpoint notice after the checkpoint changed.</summary>
        public const float CHECKPOINT_NOTICE_DURATION = 3f;

        private readonly List<string> _scenePaths = new List<string>();
        private readonly HashSet<Scene2d> _initializedScenes = new HashSet<Scene2d>();
        private GameHUD _hud;
        private Checkpoint _checkpoint;
        private Scene2d _checkpointScene;
        private float _checkpointNoticeTimer;
        private PendingSwitch _pendingSwitch;
        private PendingSwitch _enteredSwitch;
        private bool _stageMusicPending;
        private bool _levelStartPending;

        private readonly StageMessages _messages;

        /// <summary>Receives the messages the stage reacts to (a context is no message receiver).</summary>
        private class StageMessages : ParisObject
        {
            private readonly Stage _stage;

            public StageMessages(Stage stage)
            {
                _stage = stage;
            }

            protected override void AddMessageLinks()
            {
                base.AddMessageLinks();
                LinkMessage((int)GameMessageType.LevelCompleted);
                LinkMessage((int)GameMessageType.WeaponOutroTransition);
            }

            public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
            {
                base.ProcessMessage(sender, messageType, param);
                if (messageType == (int)GameMessageType.LevelCompleted || messageType == (int)GameMessageType.WeaponOutroTransition)
                {
                    _stage.OnLevelCompleted();
                }
            }
        }

        private class PendingSwitch
        {
            public string ScenePath;
            public string Entrance;
            public Vector3 Offset;
            public int PaladinHP;
            public int SquireHP;
            public bool SquireOut;
        }

        public Stage()
        {
            _messages = new StageMessages(this);
        }

        public StageInfo Info { get; private set; }
        public List<Scene2d> Scenes { get; } = new List<Scene2d>();

        public Paladin Paladin
        {
            get { return Scene2d.Active?.GetGameObjectsOfType<Paladin>().FirstOrDefault(); }
        }

        public Squire Squire
        {
            get { return Scene2d.Active?.GetGameObjectsOfType<Squire>().FirstOrDefault(); }
        }

        public bool CheckpointJustChanged
        {
            get { return _checkpointNoticeTimer > 0f; }
        }

        /// <summary>
        /// Counted when read: a pickup tells the HUD before it goes inactive, so a count taken then would
        /// miss it.
        /// </summary>
        public int ChallengePickupsCollected
        {
            get { return Scenes.SelectMany(s => s.GameObject2dList).Select(d => d.GameObject).OfType<ChallengePickup>().Count(p => !p.Active); }
        }

        public int ChallengePickupsRequired { get; private set; }

        public override Color ClearColor
        {
            get { return Scene2d.Active != null ? Scene2d.Active.BackgroundColor : Color.Black; }
        }

        public override bool IsPausable
        {
            get { return true; }
        }

        public override void Init()
        {
            base.Init();
            _messages.Init();
            Info = StageManager.Singleton.NextStage;
            if (Info == null)
            {
                _log.Error("No stage to play; back to level select");
                ContextManager.Singleton.SwitchToContext(GameSettings.Singleton.GameContextLevelSelect);
                return;
            }
            GameMode mode = GameInfo.Singleton.CurrentGameMode;
            if (mode == GameMode.Speedrun || mode == GameMode.Challenge)
            {
                GameInfo.Singleton.CurrentSpeedrunStage = Info;
            }
            foreach (LevelInfo level in Info.LevelsToLoad)
            {
                Scene2d scene = ContextManager.Singleton.LoadContent<Scene2d>(level.Path);
                Scenes.Add(scene);
                _scenePaths.Add(level.Path);
            }
            _log.Info("Stage {0} loaded: {1} scenes", Info.ID, Scenes.Count);
            if (Scenes.Count == 0)
            {
                return;
            }
            _hud = CreateHUD(Scenes[0].HUDType);
            ActivateScene(Scenes[0]);
            _hud?.Reset();
            ShowChallengeProgress();
            GameInfo.Singleton.TimeInLevel = 0f;
            RecalculateChallengeProgress();
            PlayStageMusic(false);
            StartIntro();
        }

        /// <summary>
        /// The start the stage switch recorded: after a level intro (a stage chosen on the level select),
        /// with the default stage intro, the Paladin lands (the HUD hidden meanwhile) and starts the level
        /// once he is down; any other start starts the level as soon as the players are in. The intro type
        /// and the loading screen are used up: the switches that want none set them again, and the starts that
        /// don't go through the stage switch (a Continue, the debug level select) have none.
        /// </summary>
        private void StartIntro()
        {
            GameContextManager manager = GameContextManager.Singleton;
            bool levelIntro = manager.LoadingCutscene == GameLoadingCutscene.LevelIntro || manager.LoadingCutscene == GameLoadingCutscene.LevelIntroNoCutscene;
            Paladin paladin = Paladin;
            bool land = levelIntro && GameInfo.Singleton.StageIntroType == StageIntroTypes.Default && paladin != null;
            GameInfo.Singleton.StageIntroType = StageIntroTypes.Default;
            _log.Info("Stage {0} starts after the {1} loading screen: {2}", Info.ID, manager.LoadingCutscene,
                !land ? "no intro" : manager.SkippedLevelIntro ? "the Paladin lands at once (level intro skipped), HUD hidden" : "the Paladin lands, HUD hidden");
            manager.SetLoadingCutscene(GameLoadingCutscene.None);
            if (land)
            {
                paladin.DoIntroLand();
            }
            else
            {
                _levelStartPending = true;
            }
        }

        /// <summary>The HUD named by the first scene: a content path, or a class name.</summary>
        private static GameHUD CreateHUD(string hudType)
        {
            if (string.IsNullOrEmpty(hudType))
            {
                return null;
            }
            GameHUD hud;
            if (hudType.IndexOf('\\') >= 0 || hudType.IndexOf('/') >= 0)
            {
                hud = ContextManager.Singleton.LoadContent<GameHUD>(hudType);
            }
            else
            {
                Type type = Type.GetType(hudType, false) ?? typeof(MainHUD).Assembly.GetType(hudType, false);
                hud = type != null ? (GameHUD)Activator.CreateInstance(type) : null;
            }
            if (hud != null)
            {
                hud.Init();
            }
            return hud;
        }

        private void ActivateScene(Scene2d scene)
        {
            scene.HUD = _hud;
            if (_initializedScenes.Add(scene))
            {
                scene.Init();
            }
            Scene2d.Active = scene;
            scene.Start();
            _log.Info("Scene {0} of stage {1} entered", scene.PlayfieldPath, Info.ID);
        }

        public void PlayStageMusic(bool restart)
        {
            if (Info != null && !string.IsNullOrEmpty(Info.Music))
            {
                GameInfo.Singleton.PlayMusic(Info.Music, true, restart);
            }
        }

        /// <summary>
        /// Asks to move the players to the entrance of the scene at targetScenePath, keeping their
        /// offset from the trigger; the switch happens at the start of the next tick.
        /// </summary>
        public void RequestLevelSwitch(string targetScenePath, string targetEntrance, Vector3 offsetFromTrigger, Vector3 exitDirection)
        {
            _pendingSwitch = new PendingSwitch { ScenePath = targetScenePath, Entrance = targetEntrance, Offset = offsetFromTrigger };
        }

        private void DoLevelSwitch(PendingSwitch request)
        {
            int index = _scenePaths.FindIndex(p => string.Equals(p, request.ScenePath, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                _log.Warn("Level switch to {0}: not a scene of stage {1}", request.ScenePath, Info.ID);
                return;
            }
            Scene2d scene = Scenes[index];
            PlayerStatus status = ((SaveGame)PlayerManager.Singleton.HostPlayer.Save).Status;
            request.PaladinHP = status.PaladinHP;
            request.SquireHP = status.SquireHP;
            request.SquireOut = Squire != null && Squire.IsActivePlayerObject;
            _enteredSwitch = request;
            ActivateScene(scene);
            GameObject2d entrance = scene.GetGameObject2dByName(request.Entrance);
            if (entrance == null)
            {
                _log.Warn("Level switch: no entrance {0} in {1}", request.Entrance, request.ScenePath);
                return;
            }
            Vector3 position = entrance.Position + request.Offset;
            foreach (Player player in scene.GetGameObjectsOfType<Player>())
            {
                player.TeleportTo(position);
            }
        }

        /// <summary>
        /// The players go on in the scene they entered as they left the last one. The scene's own players take their load
        /// when it is first entered or after its reset (the load's full health, the Squire riding in the Paladin): the HP
        /// they came in with is put back, and a Squire who was out (the Paladin down) is let out again, and plays on.
        /// </summary>
        private void GoOnAsTheyLeft(PendingSwitch entered)
        {
            PlayerStatus status = ((SaveGame)PlayerManager.Singleton.HostPlayer.Save).Status;
            status.PaladinHP = entered.PaladinHP;
            status.SquireHP = entered.SquireHP;
            if (Paladin != null && entered.SquireOut)
            {
                Paladin.ForcefulSquireEjection(0f);
                // She is out at once, not at his Open's Eject: a boss intro that starts on the entry ends his Open.
                Paladin.AnimationMessageReceived("Eject");
            }
        }

        /// <summary>Brings the Paladin into the current scene at position when it has none.</summary>
        public void SummonPaladin(Vector3 position)
        {
            if (Paladin == null)
            {
                GameObjectPoolManager.Singleton.SpawnObject<Paladin>(PlayerSettings.PALADIN_TEMPLATE, position);
            }
        }

        public void ActivateCheckpoint(Checkpoint checkpoint)
        {
            _checkpoint = checkpoint;
            _checkpointScene = Scene2d.Active;
            _checkpointNoticeTimer = CHECKPOINT_NOTICE_DURATION;
            foreach (ICheckpointedObject obj in Scene2d.Active.GetGameObjectsOfType<ICheckpointedObject>())
            {
                obj.ActivatedCheckpoint(checkpoint);
            }
            _log.Info("Checkpoint activated in {0}", Scene2d.Active.PlayfieldPath);
        }

        public void DeactivateCheckpoint(Checkpoint checkpoint)
        {
            if (_checkpoint != checkpoint)
            {
                return;
            }
            _checkpoint = null;
            _checkpointScene = null;
            _checkpointNoticeTimer = CHECKPOINT_NOTICE_DURATION;
            foreach (ICheckpointedObject obj in Scene2d.Active.GetGameObjectsOfType<ICheckpointedObject>())
            {
                obj.DeactivatedCheckpoint(checkpoint);
            }
            _log.Info("Checkpoint deactivated");
        }

        /// <summary>
        /// After a death: back to the active checkpoint's scene with its objects in their checkpoint
        /// state and the players at the checkpoint, every other scene back to its start (a boss arena
        /// to its intro); without a checkpoint, the stage starts over.
        /// </summary>
        public void ResetCheckpoint()
        {
            if (_checkpoint == null)
            {
                Reset();
                return;
            }
            ResetScenes(_initializedScenes.Where(s => s != _checkpointScene));
            if (Scene2d.Active != _checkpointScene)
            {
                ActivateScene(_checkpointScene);
            }
            foreach (ICheckpointedObject obj in _checkpointScene.GetGameObjectsOfType<ICheckpointedObject>())
            {
                obj.ResetCheckpoint();
            }
            foreach (Player player in _checkpointScene.GetGameObjectsOfType<Player>())
            {
                player.Reset();
                player.TeleportTo(_checkpoint.PaladinRespawnPosition);
            }
            _log.Info("Restart from the checkpoint in {0}", _checkpointScene.PlayfieldPath);
            _stageMusicPending = true;
        }

        /// <summary>
        /// Each scene is reset as the active one, as its load resets it: its objects look up their partners in the
        /// active scene (the Paladin his Squire), not in the scene the players were in.
        /// </summary>
        private static void ResetScenes(IEnumerable<Scene2d> scenes)
        {
            Scene2d active = Scene2d.Active;
            foreach (Scene2d scene in scenes)
            {
                Scene2d.Active = scene;
                scene.Reset();
            }
            Scene2d.Active = active;
        }

        /// <summary>Starts the stage over: every scene back to its start, the first scene entered.</summary>
        public override void Reset()
        {
            base.Reset();
            if (Scenes.Count == 0)
            {
                return;
            }
            _checkpoint = null;
            _checkpointScene = null;
            _pendingSwitch = null;
            ResetScenes(_initializedScenes);
            ActivateScene(Scenes[0]);
            _hud?.Reset();
            ShowChallengeProgress();
            GameInfo.Singleton.TimeInLevel = 0f;
            RecalculateChallengeProgress();
            _log.Info("Stage {0} restarted", Info.ID);
            _stageMusicPending = true;
            _levelStartPending = true;
        }

        /// <summary>
        /// The stage's goal was reached (a challenge's end, or the stage-end weapon's outro). A speedrun
        /// or challenge ends here: its time (the stage time without pauses) is recorded and play returns
        /// to the speedrun menu. Story stages end through the HUD's weapon outro.
        /// </summary>
        private void OnLevelCompleted()
        {
            GameMode mode = GameInfo.Singleton.CurrentGameMode;
            if (Info == null || (mode != GameMode.Speedrun && mode != GameMode.Challenge))
            {
                return;
            }
            float time = GameInfo.Singleton.TimeInLevel;
            _log.Info("{0} of {1} finished in {2:F3} s", mode, Info.ID, time);
            SaveGame save = PlayerManager.Singleton.HostPlayer?.Save as SaveGame;
            if (save != null)
            {
                StageManager.Singleton.FinishSpeedrun(Info, time, save);
            }
            ContextManager.Singleton.SwitchToContext(GameInfo.Singleton.SpeedrunReturnMenuContext, 1f, Color.Black, false, true);
        }

        /// <summary>
        /// The HUD's reset hides the challenge count that the scene's pickups asked for when they were reset
        /// before it: they ask again.
        /// </summary>
        private void ShowChallengeProgress()
        {
            if (_hud is MainHUD hud)
            {
                foreach (ChallengePickup pickup in Scene2d.Active.GetGameObjectsOfType<ChallengePickup>())
                {
                    hud.AddChallengePickupRequirement(pickup);
                }
            }
        }

        /// <summary>Counts the challenge pickups of every scene of the stage.</summary>
        public void RecalculateChallengeProgress()
        {
            ChallengePickupsRequired = Scenes
                .SelectMany(s => s.GameObject2dList)
                .Select(d => d.GameObject)
                .OfType<ChallengePickup>()
                .Count();
        }

        public override void Pause()
        {
            Scene2d scene = Scene2d.Active;
            if (scene == null || scene.PauseDisabled || scene.Paused)
            {
                return;
            }
            scene.Paused = true;
            if (scene.HUD != null)
            {
                scene.HUD.Paused = true;
            }
            _log.Info("Stage paused");
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (_pendingSwitch != null)
            {
                PendingSwitch request = _pendingSwitch;
                _pendingSwitch = null;
                DoLevelSwitch(request);
            }
            Scene2d scene = Scene2d.Active;
            if (scene == null)
            {
                return;
            }
            if (scene.ShouldReset)
            {
                scene.ShouldReset = false;
                ResetCheckpoint();
            }
            if (!scene.Paused)
            {
                GameInfo.Singleton.TimeInLevel += deltaTime;
                _checkpointNoticeTimer = Math.Max(0f, _checkpointNoticeTimer - deltaTime);
            }
            scene.Tick(deltaTime);
            if (_enteredSwitch != null)
            {
                GoOnAsTheyLeft(_enteredSwitch);
                _enteredSwitch = null;
            }
            if (_hud != null)
            {
                _hud.Tick(deltaTime);
            }
            UpdateLevelStart(scene);
            // A restart (a death's) comes in the middle of a scene's tick: the stage's music starts once the tick
            // is over, so that what is left of the scene left behind (a boss waiting for its fight) cannot stop it.
            if (_stageMusicPending)
            {
                _stageMusicPending = false;
                PlayStageMusic(false);
            }
        }

        /// <summary>A start without the Paladin's landing starts the level (its "to arms" display) once a player is in.</summary>
        private void UpdateLevelStart(Scene2d scene)
        {
            if (_levelStartPending && _hud is MainHUD hud && scene.GetGameObjectsOfType<Player>().Any(p => p.IsActivePlayerObject))
            {
                _levelStartPending = false;
                hud.StartLevel();
            }
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            if (_hud != null)
            {
                _hud.PostTick(deltaTime);
            }
        }

        public override void Render()
        {
            base.Render();
            if (Scene2d.Active != null)
            {
                Scene2d.Active.Render();
            }
            if (_hud != null)
            {
                _hud.Render();
            }
        }

        public override void Uninit()
        {
            _messages.Uninit();
            foreach (Scene2d scene in _initializedScenes)
            {
                scene.Uninit();
            }
            _initializedScenes.Clear();
            Scenes.Clear();
            _scenePaths.Clear();
            if (_hud != null)
            {
                _hud.Uninit();
                _hud = null;
            }
            base.Uninit();
        }
    }
}
