/*
 * Runs a rain or snow effect over a rectangular zone. Each tick it plays an intro sound and then a
 * looping one, advances its particles, drops the inactive ones and spawns new ones in a window
 * around the camera. Particles come from one static pool shared by every instance and are handed
 * back on Uninit. The pattern chosen by WeatherType in Init supplies the animation, fall speed,
 * spawn rate and sway. Wind, the spawn rate scale, sound and music muting can change at runtime
 * and return to their start values on Reset, which a checkpoint reset also calls.
 */
using Paris.Engine;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using Paris.Engine.Graphics;
using System;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Game.Actor.Objects;

namespace Paris.Game.Effects
{
    /// <summary>
    /// A class representing a weather effect (rain, snow)
    /// </summary>
    public class WeatherFX : GameObject2d, ICheckpointedObject
    {
        /// <summary>
        /// Passed as the capacity of the static pool that every WeatherFX instance shares.
        /// </summary>
        private const int PARTICLE_CAPACITY = 350; 

        /// <summary>
        /// Types of weather.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Type of weather pattern to apply for this effect")]
        public WeatherTypes WeatherType { get; set; } = WeatherTypes.Rain;
        /// <summary>
        /// The intro sound for the weather
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("The intro sound for the weather")]
        public SoundID IntroSound { get; set; } = new SoundID();
        /// <summary>
        /// The looped sound for the weather (after the intro finishes)
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("The looped sound for the weather (after the intro finishes)")]
        public SoundID LoopSound { get; set; } = new SoundID();
        /// <summary>
        /// The zone where this weather effect is allowed to spawn.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("The zone where this weather effect is allowed to spawn.")]
        public Rectangle SpawnZone { get; set; } = new Rectangle(0, 0, 200, 200);
        /// <summary>
        /// The amount of scattering (minimum spacing) between random weather particles.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("The amount of scattering (minimum spacing) between random weather particles.")]
        public int ParticleScatter { get; set; } = 12;
        /// <summary>
        /// Whether music should be muted
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Whether music should be muted")]
        public bool StartMuteMusic { get; set; } = false;
        /// <summary>
        /// Whether sfx should play
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Whether sfx should play")]
        public bool StartEnableSound { get; set; } = false;

        /// <summary>
        /// SpawnZone is stored relative to the object, so it is offset by Position to get world
        /// coordinates.
        /// </summary>
        public Rectangle SpawnZoneAtWorldPos { get { return SpawnZone.OffsetExt(Position); } }
        /// <summary>
        /// These are the runtime copies of StartEnableSound and StartMuteMusic, and Reset
        /// overwrites them with the start values.
        /// </summary>
        public bool EnableSound { get; set; }
        public bool MuteMusic { get; set; }
        /// <summary>
        /// Added to every particle's fall velocity each tick; Reset sets it back to zero.
        /// </summary>
        public Vector2 WindForce { get; set; } = new Vector2(0.0f, 0.0f);
        /// <summary>
        /// Multiplies the pattern's spawn interval, so values above 1 spawn less often. The product
        /// is floored at 0.02 s.
        /// </summary>
        public float SpawnIntervalScale { get; set; } = 1.0f;

        private static AllocationPool<WeatherParticle> _globalParticlePool = new AllocationPool<WeatherParticle>(PARTICLE_CAPACITY);
        private List<WeatherParticle> _particles = new List<WeatherParticle>();
        /// <summary>
        /// X positions of the most recent spawns, oldest first and capped at 16. New particles are
        /// kept apart from these positions.
        /// </summary>
        private List<float> _spawnPositionHistory = new List<float>();
        private const float SPAWN_POSITION_HISTORY_COUNT = 16.0f;
        private float _spawnTimer = 0.0f;
        /// <summary>
        /// This has three states: null means the intro hasn't started, true means the intro is
        /// playing, and false means the loop has taken over.
        /// </summary>
        private bool? _isPlayingSoundIntro = null;
        private float _introSoundTimer = 0.0f;
        private AnimatedObject2dData _particleAnimationData = null;
        private WeatherPattern _pattern = null;

        public override void Init()
        {
            base.Init();

            // Casting the enum to an index ties the WeatherTypes order to the PATTERNS order. A
            // value past the end leaves _pattern unset.
            if ((int)WeatherType < WeatherPattern.PATTERNS.Length)
            {
                _pattern = WeatherPattern.PATTERNS[(int)WeatherType];
            }

            // Content loads only outside the editor, and Render likewise skips particles in editor
            // mode.
            if (!ContextManager.Singleton.EditorMode)
            {
                _particleAnimationData = ContextManager.Singleton.LoadContent<AnimatedObject2dData>(_pattern.AnimationSet); 
                // Textures load from the animation set's folder, which is the path up to and
                // including the last backslash. For the rain set that folder is
                // 2d\Animations\FX\Rain\.
                _particleAnimationData.LoadTextures(_pattern.AnimationSet.Substring(0, _pattern.AnimationSet.LastIndexOf('\\') + 1));
            }
        }
        public override void Uninit()
        {
            // Particles are marked inactive first, so the pool's release of inactive objects
            // includes them.
            ReleaseParticles();
            _globalParticlePool.ReleaseInactiveObjects();
            base.Uninit();
        }
        public void ReleaseParticles()
        {
            foreach (var particle in _particles)
            {
                particle.Release();
            }
            _particles.Clear();
        }
        public override void Reset()
        {
            base.Reset();
            // This clears the live particles and sets _isPlayingSoundIntro back to null, so sound
            // starts again from the intro.
            ReleaseParticles();
            _particles.Clear();
            EnableSound = StartEnableSound;
            MuteMusic = StartMuteMusic;
            WindForce = Vector2.Zero;
            SpawnIntervalScale = 1.0f;
            _isPlayingSoundIntro = null;
        }
        public void ResetCheckpoint()
        {
            this.Reset();
        }
        public void ActivatedCheckpoint(Checkpoint checkpoint)
        {
        }

        public void DeactivatedCheckpoint(Checkpoint checkpoint)
        {
        }

        public override Rectangle GetSelectionZone()
        {
            return new Rectangle(0, 0, 32, 32).OffsetExt(Position);
        }
        public override void RenderEditor()
        {
            base.RenderEditor();
            Renderer.Singleton.DrawBox(this.GetSelectionZone(), Color.FromNonPremultiplied(0, 0, 255, Selected ? 160 : 96), 0.0f);
            // The label sits 16 units below the object's position.
            Renderer.Singleton.DrawText(Renderer.Singleton.DebugFontID, Position2D + new Vector2(0.0f, SPAWN_POSITION_HISTORY_COUNT), "WeatherFX", Color.White, Color.Black);
            if (Selected)
            {
                Renderer.Singleton.DrawRectangle(SpawnZoneAtWorldPos, new Color(32, 0, 255), 0.0f);
            }
        }
        public override void Render()
        {
            base.Render();

            if (ContextManager.Singleton.EditorMode)
                return;

            float renderPriority = GetRenderPriority();

            foreach(var particle in _particles)
            {
                particle.Render(renderPriority);
            }
        }
        private void ProcessSounds(float deltaTime)
        {
            // This is checked every tick, so music that starts again while MuteMusic is set gets
            // stopped again.
            if (MuteMusic && AudioManager.Singleton.IsMusicPlaying)
            {
                AudioManager.Singleton.StopMusic(0.5f);
            }

            if (EnableSound)
            {
                // Once the intro has begun, the timer keeps counting down each tick; when it falls
                // to within one frame of zero, the intro is stopped and the loop is played once.
                if (_isPlayingSoundIntro == true)
                {
                    _introSoundTimer -= deltaTime;
                    if (_introSoundTimer <= deltaTime)
                    {
                        AudioManager.Singleton.StopSound(IntroSound, true);
                        AudioManager.Singleton.PlaySound(LoopSound, -1);
                        _isPlayingSoundIntro = false;
                    }
                }
                else if (_isPlayingSoundIntro == null)
                {
                    AudioManager.Singleton.PlaySound(IntroSound, -1);
                    // If the intro has no SFX entry, the duration is 0 and the next tick switches
                    // straight to the loop. The switch happens once the timer is at or below one
                    // frame's time. For example, a 2.0 s intro at 0.5 s ticks goes 1.5, 1.0, 0.5
                    // and switches on that third countdown tick.
                    _introSoundTimer = AudioManager.Singleton.GetSFX(IntroSound)?.Duration ?? 0;
                    _isPlayingSoundIntro = true;
                }
            }
        }
        public override Rectangle GetVisibilityZone()
        {
            return SpawnZone.OffsetExt(Position);
        }
        private void ProcessSpawns(float deltaTime)
        {
            _spawnTimer += deltaTime;
            // Spawning follows only the first game camera.
            GameCamera2d camera = Scene2d.Active.GameCameras[0];
            Rectangle spawnZone = SpawnZoneAtWorldPos;
            Rectangle cameraScreenZone = camera.GetScreenZone();

            // Adjust the spawning zone based on the camera's X position.
            float spawnZonePosX = cameraScreenZone.Center.X;
            // Keep the entirety of the spawn zone within the bounds.
            if(spawnZonePosX - camera.Size.X <= spawnZone.Left)
            {
                // The spawn window is the camera centre plus or minus one camera width. For
                // example, with a zone from 0 to 1000, a width of 320 and a centre of 100, 100 -
                // 320 ≤ 0, so the centre moves to 320 and the window becomes 0 to 640. If the zone
                // is narrower than two camera widths, the left rule wins and the window can run
                // past the right edge; the clamp on each spawn X keeps particles inside the zone.
                spawnZonePosX = spawnZone.Left + camera.Size.X;
            }
            else if(spawnZonePosX + camera.Size.X >= spawnZone.Right)
            {
                spawnZonePosX = spawnZone.Right - camera.Size.X;
            }

            // Time to spawn.
            float spawnInterval = Math.Max(_pattern.SpawnInterval * SpawnIntervalScale, 0.02f);
            // The loop catches up on every missed spawn after a long frame, and each pass emits
            // ParticlesPerSpawn particles. For example, rain's 0.1 s interval with a 0.25 s frame
            // spawns twice and carries 0.05 s over.
            while (_spawnTimer >= spawnInterval)
            {
                _spawnTimer -= spawnInterval;
                for (int i = 0; i < _pattern.ParticlesPerSpawn; i++)
                {
                    // Check for a position that's not too close to recent particle spawns (only up to 30 approximations)
                    float spawnPosX = 0.0f;
                    // If all 30 tries land within ParticleScatter of a recent spawn, the last try
                    // is used anyway, so a narrow window or a large scatter still spawns.
                    int failsafe = 30;
                    bool isValidSpot = false;
                    while (!isValidSpot && failsafe > 0)
                    {
                        isValidSpot = true;
                        spawnPosX = ParisMath
                            .GetRandom(spawnZonePosX - camera.Size.X, spawnZonePosX + camera.Size.X)
                            .Clamp(spawnZone.Left, spawnZone.Right);
                        foreach (float historyPosition in _spawnPositionHistory)
                        {
                            float distance = Math.Abs(historyPosition - spawnPosX);
                            if (distance < ParticleScatter)
                            {
                                isValidSpot = false;
                            }
                        }
                        failsafe--;
                    }
                    _spawnPositionHistory.Add(spawnPosX);
                    // Only the 16 most recent X positions are kept, and the oldest is dropped
                    // first.
                    if (_spawnPositionHistory.Count > SPAWN_POSITION_HISTORY_COUNT)
                    {
                        _spawnPositionHistory.RemoveAt(0);
                    }

                    // The start point is moved back along the fall direction by a random delay, so
                    // the particle reaches world Y 0 at this X after that delay. For example, rain
                    // with a 0.05 s delay gives (-150, 300) × 0.05 = (-7.5, 15), so it starts at
                    // (X + 7.5, -15).
                    Vector2 spawnPos = new Vector2(spawnPosX, 0.0f) - (_pattern.FallSpeed * ParisMath.GetRandom(_pattern.AppearDelayMin, _pattern.AppearDelayMax));

                    WeatherParticle particle = _globalParticlePool.CreateObject();
                    particle.Reset(this, WeatherType, spawnPos, ParisMath.GetRandom(_pattern.WaveSpeedMin, _pattern.WaveSpeedMax));
                    _particles.Add(particle);
                }
            }
        }
        private void TickParticles(float deltaTime)
        {
            foreach (var particle in _particles)
            {
                particle.Tick(deltaTime);
            }
        }
        private void CleanupInactiveParticles()
        {
            // The loop walks backwards so RemoveAt doesn't shift entries still to be checked.
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                if (!_particles[i].Active)
                {
                    _particles.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Particles spawned this tick skip their first Tick, so they render once at their spawn
        /// point. Cleanup runs after ticking, so particles that went off screen this tick are
        /// dropped before new ones are added.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            ProcessSounds(deltaTime);
            TickParticles(deltaTime);
            CleanupInactiveParticles();
            ProcessSpawns(deltaTime);
        }
    }
}
