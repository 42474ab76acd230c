/*
 * A one-shot trigger that plays a short burst of background lightning on either side of the dragon
 * silhouette and then wakes the dragon. ProcessActivation queues a random number of strikes, each
 * with a position and a start time. Tick then spawns each pooled effect when its time comes and
 * waits until every spawned effect has gone inactive. After a short delay it runs HandleMainEvent
 * once. Reset clears all of this state and finds the silhouette and boss again, so the trigger can
 * fire again after a checkpoint reset.
 */
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Effects;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Gameplay;
using Paris.Engine.Messaging;
using Paris.Engine.Scene;
using Paris.Engine.Data;
using Paris.Game.Actor.Objects;
using Paris.Game.Data;
using ComponentModel = System.ComponentModel;
using Microsoft.Xna.Framework;
using System.Linq;

namespace Paris.Game.Actor
{
    public class DragonLightningTrigger : Trigger, ICheckpointedObject
    {
        public const string LIGHTNING_FX = "FX\\BackgroundLightningFX";
        /// <summary>
        /// Bounds for how many strikes ProcessActivation queues, drawn from the boss's randomizer.
        /// </summary>
        public const int LIGHTNING_COUNT_MIN = 4;
        public const int LIGHTNING_COUNT_MAX = 6;
        /// <summary>
        /// Margins in screen units: strikes stay this far from the screen edges and from the
        /// silhouette's frame rect.
        /// </summary>
        public const int LIGHTNING_BORDER_FROM_SCREEN_EDGE = 20;
        public const int LIGHTNING_BORDER_FROM_BOSS = 10;
        public const float THUNDER_SFX_DELAY = 0.3f;
        public const float FLASH_DURATION = 0.2f;
        /// <summary>
        /// Seconds the main event waits after the last lightning effect has finished.
        /// </summary>
        public const float MAIN_EVENT_DELAY = 0.02f;

        DragonSilhouette _silhouette;
        DragonBoss _boss;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [ComponentModel.Category("Sounds")]
        [ComponentModel.Description("")]
        public SoundID ThunderSound { get; set; } = new SoundID("LightningStrike2");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [ComponentModel.Category("Class")]
        [ComponentModel.Description("Vertical offset of background lightning")]
        public float BackgroundLightningOffsetY { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [ComponentModel.Category("Instance")]
        [ComponentModel.Description("Whether or not this affects the dragon silhouette in the scene")]
        public bool ChangeDragonSilhouette { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Local)]
        [ComponentModel.Category("Instance")]
        [ComponentModel.Description("Whether or not this affects the main dragon boss in the scene")]
        public bool ChangeDragonBoss { get; set; }

        /// <summary>
        /// Strikes not yet spawned; each Delay is measured from activation, not from the previous
        /// strike.
        /// </summary>
        global::System.Collections.Generic.List<LightningSpawn> _pendingLightningSpawns = new global::System.Collections.Generic.List<LightningSpawn>();
        float _lightningSpawnTimer;
        /// <summary>
        /// Spawned effects still playing; the main event is held back until this list is empty.
        /// </summary>
        global::System.Collections.Generic.List<FX> _activeLightningEffects = new global::System.Collections.Generic.List<FX>();

        /// <summary>
        /// Makes CanActivate false after the first activation, so the trigger fires only once until
        /// Reset clears it.
        /// </summary>
        bool _wasActivated;

        bool _mainEventRequested;
        bool _mainEventCompleted;
        float _mainEventDelayTimer;

        bool _thunderSFXRequested;
        bool _thunderSFXCompleted;
        float _thunderSFXDelayTimer;

        public override bool CanActivate { get { return !_wasActivated; } }

        public override void Init()
        {
            base.Init();

            // Eight pooled effects cover the largest burst of six strikes; one camera hint is
            // enough because it is spawned only once per activation.
            GameObjectPoolManager.Singleton.AddPool(LIGHTNING_FX, 8);
            GameObjectPoolManager.Singleton.AddPool(GameSettings.Singleton.CameraHintTemplate, 1);
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        public override void Reset()
        {
            base.Reset();

            _pendingLightningSpawns.Clear();
            _lightningSpawnTimer = 0f;
            _activeLightningEffects.Clear();

            // ProcessActivation reads both objects with no null check, so the scene must contain a
            // silhouette and a boss before this trigger is activated.
            _silhouette = Scene2d.Active.GetGameObjectsOfType<DragonSilhouette>().FirstOrDefault();
            _boss = Scene2d.Active.GetGameObjectsOfType<DragonBoss>().FirstOrDefault();

            _wasActivated = false;
            _mainEventRequested = false;
            _mainEventCompleted = false;
            // Both delay timers count down; the thunder timer gets its real value only when
            // HandleMainEvent requests the sound.
            _mainEventDelayTimer = MAIN_EVENT_DELAY;
            _thunderSFXRequested = false;
            _thunderSFXCompleted = false;
            _thunderSFXDelayTimer = 0f;
        }

        public void ResetCheckpoint()
        {
            Reset();
        }

        public void ActivatedCheckpoint(Checkpoint checkpoint)
        {
        }

        public void DeactivatedCheckpoint(Checkpoint checkpoint)
        {
        }

        protected override void ProcessActivation(GameObject2d activator)
        {
            base.ProcessActivation(activator);

            _wasActivated = true;

            float spawnDelay = 0f;
            // Even indices go left of the silhouette and odd indices go right, so five strikes
            // give three on the left and two on the right.
            int spawnCount = ParisMath.GetRandom(_boss.BehaviorRandomizer, LIGHTNING_COUNT_MIN, LIGHTNING_COUNT_MAX);
            Rectangle screenRect = _silhouette.Animator.GetCurrentFrameRect(true);
            for (int i = 0; i < spawnCount; ++i)
            {
                Vector3 pos;
                // For example, with a frame rect spanning X 150 to 250 and a screen width of 480,
                // even strikes land between 20 and 140 and odd strikes between 260 and 460.
                if (i % 2 == 0)
                {
                    pos = new Vector3(ParisMath.GetRandom(_boss.BehaviorRandomizer, LIGHTNING_BORDER_FROM_SCREEN_EDGE, screenRect.Left - LIGHTNING_BORDER_FROM_BOSS), 0, 0);
                }
                else
                {
                    pos = new Vector3(ParisMath.GetRandom(_boss.BehaviorRandomizer, screenRect.Right + LIGHTNING_BORDER_FROM_BOSS, EngineSettings.Singleton.GameResolution.X - LIGHTNING_BORDER_FROM_SCREEN_EDGE), 0, 0);
                }
                _pendingLightningSpawns.Add(new LightningSpawn
                {
                    Position = (pos + BackgroundLightningOffsetY * Vector3.UnitY),
                    Delay = spawnDelay,
                });
                // Each strike starts 0.06 to 0.1 seconds after the one before it, so with five
                // strikes the last starts between 0.24 and 0.4 seconds.
                spawnDelay += ParisMath.GetRandom(_boss.BehaviorRandomizer, 0.06f, 0.1f);
            }

            if (ChangeDragonBoss)
            {
                // The boss path starts the intro, slows the camera to a fixed speed, and hands the
                // camera to a hint at the boss's X. The hint keeps the camera's current center Y,
                // so the camera only pans sideways.
                SendMessageAll(GameMessageType.BossIntroStart);

                SendMessageAll(GameMessageType.CameraSetMovementSettings, new CameraSetMovementSettingsMessageInfo
                {
                    MinSpeed = 60,
                    MaxSpeed = 60,
                    Accel = 200,
                });

                GameCamera2d camera = Scene2d.Active.CurrentCamera;
                GameObject2d cameraHint = GameObjectPoolManager.Singleton.SpawnObject(GameSettings.Singleton.CameraHintTemplate, new Vector3(_boss.Position.X, camera.CenterPos.Y, 0), true, true);

                SendMessageAll(GameMessageType.CameraOverride, new CameraOverrideMessageInfo
                {
                    Target = cameraHint,
                    CameraOffset = new Vector2(0, 0),
                    OverrideDuration = 30
                });
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (_wasActivated)
            {
                _lightningSpawnTimer += deltaTime;
                // Walks backwards so that RemoveAt does not skip the entry after the one it
                // removes.
                for (int i = _pendingLightningSpawns.Count - 1; i >= 0; --i)
                {
                    LightningSpawn spawn = _pendingLightningSpawns[i];
                    if(_lightningSpawnTimer >= spawn.Delay)
                    {
                        FX lightning = GameObjectPoolManager.Singleton.SpawnObject(LIGHTNING_FX, spawn.Position, true, true) as FX;
                        _activeLightningEffects.Add(lightning);
                        _pendingLightningSpawns.RemoveAt(i);
                    }
                }

                // Drops effects the pool has deactivated; this list emptying is what ends the
                // lightning phase.
                for (int i = _activeLightningEffects.Count - 1; i >= 0; --i)
                {
                    if (!_activeLightningEffects[i].Active)
                    {
                        _activeLightningEffects.RemoveAt(i);
                    }
                }

                // Once both lists are empty the request stays set, so the countdown keeps running
                // on later ticks even if nothing else changes.
                bool allLightningCompleted = _pendingLightningSpawns.Count <= 0 && _activeLightningEffects.Count <= 0;
                if (allLightningCompleted)
                {
                    _mainEventRequested = true;
                }

                if (_mainEventRequested)
                {
                    _mainEventDelayTimer -= deltaTime;
                    // _mainEventCompleted keeps HandleMainEvent to a single call while the timer
                    // keeps going below zero.
                    if (_mainEventDelayTimer < 0 && !_mainEventCompleted)
                    {
                        HandleMainEvent();
                        _mainEventCompleted = true;
                    }
                }

                if (_thunderSFXRequested)
                {
                    _thunderSFXDelayTimer -= deltaTime;
                    if (_thunderSFXDelayTimer < 0 && !_thunderSFXCompleted)
                    {
                        // Played once, guarded by _thunderSFXCompleted just like the main event.
                        AudioManager.Singleton.PlaySound(ThunderSound, -1);
                        _thunderSFXCompleted = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs once, after all lightning has finished. It wakes whichever dragons this instance is
        /// set to change and flashes the foreground white for FLASH_DURATION.
        /// </summary>
        private void HandleMainEvent()
        {
            if (ChangeDragonSilhouette)
            {
                _silhouette.Awaken();
            }

            if (ChangeDragonBoss)
            {
                _boss.Awaken();
            }

            Scene2d.Active.ApplyPlayfieldFlash(Playfield.FlashLayers.Foreground, Color.White, Color.White, 0, 1, FLASH_DURATION);

            // prevent sound overlap with the music transition
            if (!ChangeDragonBoss)
            {
                // The thunder plays THUNDER_SFX_DELAY seconds later, counted down by Tick.
                _thunderSFXRequested = true;
                _thunderSFXDelayTimer = THUNDER_SFX_DELAY;
            }
        }

        /// <summary>
        /// One queued strike: where to spawn it, and how many seconds after activation.
        /// </summary>
        struct LightningSpawn
        {
            public Vector3 Position;
            public float Delay;
        }
    }
}
