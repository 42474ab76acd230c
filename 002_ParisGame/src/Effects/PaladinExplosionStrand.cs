/*
 * Emits a short line of particles along one direction. ApplyDirection sets the direction and a
 * random speed multiplier. After that, each tick can spawn one pooled particle, placed further
 * along the line than the previous one. The strand tracks its particles and deactivates finished
 * ones. It reports IsFinished once it has spawned its whole random count and every particle has
 * finished, and the owning explosion then releases it.
 */
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Paris.Game.Effects
{
    public class PaladinExplosionStrand : GameObject2d
    {
        public int ParticleMinCount = 3;
        public int ParticleMaxCount = 6;
        public int ParticleSpacing = 12;
        public float ParticleDelay = 0.1f;

        public float SpeedMultiplierMin = 0.9f;
        public float SpeedMultiplierMax = 1.5f;

        public bool IsFinished { get => _particleCount == 0 && _particles.Count == 0; }

        public override void Reset()
        {
            base.Reset();
            
            // Each reuse picks a new particle count between the minimum and maximum.
            _particleCount = ParisMath.GetRandom(ParticleMinCount, ParticleMaxCount);
            _particles.Clear();
            _timer = 0;
            _offset = Vector3.Zero;
        }

        public void ApplyDirection(Vector3 direction)
        {
            _direction = direction;
            _speedMultiplier = ParisMath.GetRandom(SpeedMultiplierMin, SpeedMultiplierMax);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // At most one finished particle is released per tick; the break stops the foreach
            // after the list changes.
            foreach (PaladinExplosionParticle particle in _particles)
                if (particle.IsFinished)
                {
                    particle.Active = false;
                    _particles.Remove(particle);
                    break;
                }

            if (_particleCount > 0)
            {
                _timer -= deltaTime;
                // The timer starts at zero, so the first particle appears on the first tick and
                // then one every ParticleDelay.
                if (_timer <= 0)
                {
                    _particleCount--;

                    PaladinExplosionParticle particle = (PaladinExplosionParticle)GameObjectPoolManager.Singleton.SpawnObject(PaladinExplosionFX.FX_PROJECT_TEMPLATE, Position + _offset, clampPool: true);
                    particle.ApplyMovement(_direction, _speedMultiplier);

                    _particles.Add(particle);
                    // Spacing scales with the multiplier: with 1.2, each particle spawns 14.4
                    // units past the previous one.
                    _offset += (float)ParticleSpacing * _direction * _speedMultiplier;
                    _timer = ParticleDelay;
                }
            }

        }

        #region Private

        List<PaladinExplosionParticle> _particles = new List<PaladinExplosionParticle>();
        
        int _particleCount;
        float _timer;

        Vector3 _direction = Vector3.Zero;
        Vector3 _offset = Vector3.Zero;
        float _speedMultiplier = 1;

        #endregion
    }
}
