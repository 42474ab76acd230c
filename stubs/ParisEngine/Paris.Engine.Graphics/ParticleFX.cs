// Stand-in for the game's engine, which is not part of this code.
// A particle effect placed in a scene: runs a ParticleSystem at its position; after TimeLimit
// seconds (when one is set) the emitters stop, and the object goes once its particles are gone.
using System;
using Paris.Engine.Context;

namespace Paris.Engine.Graphics
{
    public class ParticleFX : GameObject2d
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private float _timer;

        public string ParticleSystemProjectPath;
        public float TimeLimit;

        public ParticleSystem ParticleSystem { get; } = new ParticleSystem();

        public override void Init()
        {
            base.Init();
            if (!string.IsNullOrEmpty(ParticleSystemProjectPath) && ContextManager.Singleton != null)
            {
                ParticleSystem.Project = ContextManager.Singleton.LoadContent<ParticleSystemProject>(ParticleSystemProjectPath);
            }
            ParticleSystem.Init();
        }

        public override void Reset()
        {
            base.Reset();
            _timer = 0f;
            ParticleSystem.Position = ParticleSystem.InitialPosition = Position2D;
            ParticleSystem.HorizontalFlipped = HorizontalFlipped;
            ParticleSystem.Reset();
        }

        public override void Uninit()
        {
            ParticleSystem.Uninit();
            base.Uninit();
        }

        public void StartEmitters()
        {
            _timer = 0f;
            ParticleSystem.StartEmitters();
        }

        public void StopEmitters()
        {
            ParticleSystem.StopEmitters();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            ParticleSystem.Position = Position2D;
            ParticleSystem.HorizontalFlipped = HorizontalFlipped;
            ParticleSystem.Tick(deltaTime);
            _timer += deltaTime;
            if (TimeLimit > 0f && _timer >= TimeLimit)
            {
                ParticleSystem.StopEmitters();
                if (ParticleSystem.Finished && Scene != null)
                {
                    Log.Debug("Particle effect {0} ended", ParticleSystemProjectPath);
                    Remove();
                }
            }
        }

        public override void Render()
        {
            base.Render();
            ParticleSystem.Render();
        }
    }
}
