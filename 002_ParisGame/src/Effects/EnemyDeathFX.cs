/*
 * Plays an enemy death effect by spawning pooled flame effects over the enemy's body for a set
 * duration. Start arms the effect: it captures the enemy's current frame rectangle and inflated
 * vulnerability boxes, sets the lifetime, and works out how many flames to spawn and the delay
 * between them. Tick then spawns flames at that pace, sweeping them upward over the frame. It
 * deactivates the object once the duration runs out.
 */
using Paris.Engine;
using Paris.Engine.Effects;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace Paris.Game.Effects
{
    public class EnemyDeathFX : GameObject2d
    {
        [GameObjectAttributes()]
        [Category("Class")]
        [Description("How many flames for each 8x8px sprite area")]
        public float FlameSpawnQuantityFactor { get; set; } = 1.75f * 0.2f;

        public override void Init()
        {
            base.Init();

            // Keeps 50 flame objects pooled for reuse.
            GameObjectPoolManager.Singleton.AddPool(FLAME_FX_PROJECT_TEMPLATE, 50);
        }

        public override void Reset()
        {
            base.Reset();

            _stateTimer = 0;
            _spawnTimer = 0;

            _flameSpawnDelay = 0;
            _flamesToSpawn = 0;
            _flamesCount = 0;

            _preciseSpawnAreas.Clear();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            
            _stateTimer -= deltaTime;

            // The lifetime check runs before spawning, so no flame is spawned on the tick the
            // effect ends.
            if (_stateTimer <= 0)
            {
                Active = false;
                return;
            }

            _spawnTimer -= deltaTime;

            if (_spawnTimer <= 0)
            {
                // Fraction of flames already spawned, rising from 0 toward 1; it sets the height,
                // so flames start at the bottom of the frame and climb.
                float slope = (float)_flamesCount / _flamesToSpawn;

                Vector3 initialPos = ParisMath.ToVector3(_spawnArea.Location);

                Vector3 randomPos = Vector3.Zero;
                bool valid = false;

                int attempts = 16;

                while (!valid)
                {
                    // X is random across the frame width. Y is the frame height scaled by 1 -
                    // slope, plus up to 5 units of jitter in either direction.
                    Vector3 randomOffset = new Vector3(ParisMath.GetRandom(0, _spawnArea.Size.ToVector2().X), _spawnArea.Size.ToVector2().Y * (1 - slope) + ParisMath.GetRandom(-5f, 5f), 0);
                    randomPos = initialPos + randomOffset;

                    valid = false;

                    // A candidate position is kept only if it lies in one of the inflated
                    // vulnerability boxes, which keeps flames on the body rather than in the empty
                    // parts of the frame.
                    foreach (Rectangle rect in _preciseSpawnAreas)
                    {
                        if (rect.Contains(randomPos))
                        {
                            valid = true;
                            break;
                        }
                    }

                    // After 16 tries the last candidate is used even if it lies outside every box;
                    // the same happens when the enemy has no vulnerability boxes.
                    attempts--;
                    if (attempts <= 0)
                        break;
                }

                FX fx = (FX)GameObjectPoolManager.Singleton.SpawnObject(FLAME_FX_PROJECT_TEMPLATE, randomPos);

                _flamesCount++;

                // Adding the delay, rather than setting the timer to it, carries any overshoot
                // into the next interval, so the average pace stays at one flame per delay.
                _spawnTimer += _flameSpawnDelay;
            }
        }

        public void Start(Enemy enemy, float duration)
        {
            Reset();

            Active = true;
            _enemy = enemy;
            Position = _enemy.Position;
            _spawnArea = _enemy.Animator.GetCurrentFrameRect(true);

            for (int i = 0; i < _enemy.GetVulnerabilityBoxCount(); i++)
            {
                Rectangle rect = _enemy.GetVulnerabilityBox(i);
                // Each box grows by 4 pixels on every side, so flames can spill slightly past its
                // edge.
                rect.Inflate(4, 4);

                _preciseSpawnAreas.Add(rect);
            }
                
            _stateTimer = duration;

            // Example: a 32 by 48 frame gives 32 * 1.2 / 8 = 4.8, plus 1536 * 0.35 / 64 = 8.4.
            // That is 13 flames after truncation, spawned duration / 13 apart.
            float horizontalAmount = _spawnArea.Size.ToVector2().X * FLAME_SPAWN_BASE_AMOUNT_WIDTH_FACTOR / 8;
            float areaAmount = (_spawnArea.Size.ToVector2().X * _spawnArea.Size.ToVector2().Y) * FlameSpawnQuantityFactor / (8 * 8);

            _flamesToSpawn = (int)(horizontalAmount + areaAmount);
            _flameSpawnDelay = duration / _flamesToSpawn;
        }

        #region Private

        const float FLAME_SPAWN_BASE_AMOUNT_WIDTH_FACTOR = 1.2f;
        const float FLAME_SPAWN_HEIGHT_NOISE = 5f;

        static string FLAME_FX_PROJECT_TEMPLATE = "FX\\EnemyDeathFlame";

        Enemy _enemy;

        List<Rectangle> _preciseSpawnAreas = new List<Rectangle>();

        Rectangle _spawnArea = new Rectangle();
        float _stateTimer;

        float _spawnTimer;

        float _flameSpawnDelay;
        int _flamesToSpawn;
        int _flamesCount;

        #endregion
    }
}
