// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Cutscenes
{
    /// <summary>A cast member of many small animated particles drifting at Speed through SpawnZone.</summary>
    public class ParticleFXCast : CutsceneCast
    {
        private static readonly Random Rand = new Random();
        private readonly List<AnimatedObject2d> _particles = new List<AnimatedObject2d>();

        public string AnimationSet;
        public int ParticleCount;
        public float ParticleSpread;
        public Rectangle SpawnZone;
        public Vector2 Speed;
        public AnimationID StartAnimation = new AnimationID();

        public override void Init()
        {
            base.Init();
            _particles.Clear();
            for (int i = 0; i < ParticleCount; i++)
            {
                AnimatedObject2d particle = new AnimatedObject2d();
                particle.Load(AnimationSet);
                _particles.Add(particle);
            }
        }

        public override void Reset()
        {
            base.Reset();
            foreach (AnimatedObject2d particle in _particles)
            {
                particle.Reset();
                if (StartAnimation != null && !StartAnimation.IsEmpty)
                {
                    particle.CurrentAnimationName = StartAnimation.ID;
                }
                particle.SetPosition(Position + new Vector2(SpawnZone.X + (float)Rand.NextDouble() * SpawnZone.Width, SpawnZone.Y + (float)Rand.NextDouble() * SpawnZone.Height));
            }
        }

        public override void Tick(float deltaTime)
        {
            Rectangle zone = new Rectangle((int)Position.X + SpawnZone.X, (int)Position.Y + SpawnZone.Y, SpawnZone.Width, SpawnZone.Height);
            foreach (AnimatedObject2d particle in _particles)
            {
                Vector2 position = particle.Position2D + Speed * (1f + ParticleSpread * ((float)Rand.NextDouble() - 0.5f)) * deltaTime;
                // A particle leaving the zone comes back in on the other side.
                if (zone.Width > 0)
                {
                    position.X = zone.X + ((position.X - zone.X) % zone.Width + zone.Width) % zone.Width;
                }
                if (zone.Height > 0)
                {
                    position.Y = zone.Y + ((position.Y - zone.Y) % zone.Height + zone.Height) % zone.Height;
                }
                particle.SetPosition(position);
                particle.Tick(deltaTime);
            }
        }
    }
}
