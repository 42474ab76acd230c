// Stand-in for the game's engine, which is not part of this code.
// ParticleSystem: runs a ParticleSystemProject: emitters wait their delays, then spawn particles of
// their patterns at their intervals; particles move, play their animations and die at their time limit.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Graphics
{
    public class ParticleSystem
    {
        private class Emitter
        {
            public ParticleEmitterInstance Instance;
            public ParticleEmitterPattern Pattern;
            public float Delay;
            public bool Running;
            public bool Done;
            public float[] SpawnTimers;
            public int[] Loops;
        }

        private class Particle
        {
            public ParticlePattern Pattern;
            public AnimatedObject2d Animator;
            public Vector2 Position;
            public Vector2 Speed;
            public float Rotation;
            public float Age;
            public float Life;
        }

        private static readonly Random Rand = new Random();

        private readonly List<Emitter> _emitters = new List<Emitter>();
        private readonly List<Particle> _particles = new List<Particle>();
        private readonly Dictionary<string, AnimatedObject2dData> _animationSets = new Dictionary<string, AnimatedObject2dData>();
        private ParticleSystemProject _project;

        public Vector2 Position { get; set; }
        public Vector2 InitialPosition { get; set; }
        public bool HorizontalFlipped { get; set; }
        public bool TrackAttackBoxes { get; set; }
        public bool TrackVulnerabilityBoxes { get; set; }
        public List<Rectangle> AttackBoxes { get; } = new List<Rectangle>();
        public List<Rectangle> VulnerabilityBoxes { get; } = new List<Rectangle>();

        /// <summary>Raised for the string messages of the particles' animation frames.</summary>
        public event EventHandler<AnimMessageEventArgs> AnimMessageTriggered;

        public ParticleSystemProject Project
        {
            get { return _project; }
            set
            {
                _project = value;
                _particles.Clear();
                BuildEmitters();
            }
        }

        public List<ParticleEmitterPattern> EmitterPatterns
        {
            get { return _project != null ? _project.EmitterPatterns : new List<ParticleEmitterPattern>(); }
        }

        /// <summary>No emitter will spawn any more and no particle is alive.</summary>
        public bool Finished
        {
            get
            {
                if (_particles.Count > 0)
                {
                    return false;
                }
                foreach (Emitter emitter in _emitters)
                {
                    if (!emitter.Done)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void Init()
        {
            BuildEmitters();
        }

        public void Reset()
        {
            _particles.Clear();
            AttackBoxes.Clear();
            VulnerabilityBoxes.Clear();
            BuildEmitters();
        }

        public void Uninit()
        {
            _particles.Clear();
            _emitters.Clear();
        }

        private void BuildEmitters()
        {
            _emitters.Clear();
            if (_project == null)
            {
                return;
            }
            foreach (ParticleEmitterInstance instance in _project.EmitterInstances)
            {
                if (instance.PatternID < 0 || instance.PatternID >= _project.EmitterPatterns.Count)
                {
                    continue;
                }
                ParticleEmitterPattern pattern = _project.EmitterPatterns[instance.PatternID];
                Emitter emitter = new Emitter
                {
                    Instance = instance,
                    Pattern = pattern,
                    Delay = instance.EmitterInstanceDelay + pattern.EmitterClassDelay,
                    Running = !instance.Stopped && !pattern.Stopped,
                    SpawnTimers = new float[pattern.ParticleInstances.Count],
                    Loops = new int[pattern.ParticleInstances.Count],
                };
                emitter.Done = !emitter.Running;
                for (int i = 0; i < pattern.ParticleInstances.Count; i++)
                {
                    emitter.SpawnTimers[i] = pattern.ParticleInstances[i].ParticleInstanceDelay;
                }
                _emitters.Add(emitter);
            }
        }

        public void StartEmitters()
        {
            for (int i = 0; i < _emitters.Count; i++)
            {
                StartEmitter(i);
            }
        }

        public void StartEmitter(int index)
        {
            if (index < 0 || index >= _emitters.Count)
            {
                return;
            }
            Emitter emitter = _emitters[index];
            emitter.Running = true;
            emitter.Done = false;
            emitter.Delay = emitter.Instance.EmitterInstanceDelay + emitter.Pattern.EmitterClassDelay;
            for (int i = 0; i < emitter.SpawnTimers.Length; i++)
            {
                emitter.SpawnTimers[i] = emitter.Pattern.ParticleInstances[i].ParticleInstanceDelay;
                emitter.Loops[i] = 0;
            }
        }

        /// <summary>Emitters spawn no more; living particles live on.</summary>
        public void StopEmitters()
        {
            foreach (Emitter emitter in _emitters)
            {
                emitter.Running = false;
                emitter.Done = true;
            }
        }

        /// <summary>Stops the emitters and lets go of every particle.</summary>
        public void ReleaseEmitters()
        {
            StopEmitters();
            _particles.Clear();
            AttackBoxes.Clear();
            VulnerabilityBoxes.Clear();
        }

        public void Tick(float deltaTime)
        {
            foreach (Emitter emitter in _emitters)
            {
                TickEmitter(emitter, deltaTime);
            }
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                Particle particle = _particles[i];
                particle.Age += deltaTime;
                particle.Speed += particle.Pattern.GravityAccel * deltaTime;
                particle.Speed += (particle.Age < particle.Pattern.MidAccelDelay ? particle.Pattern.StartAccel : particle.Pattern.MidAccel) * deltaTime;
                particle.Position += particle.Speed * deltaTime;
                particle.Rotation += particle.Pattern.RotationSpeed * deltaTime;
                bool dead = particle.Life > 0f ? particle.Age >= particle.Life : particle.Animator == null || particle.Animator.Finished;
                if (particle.Animator != null)
                {
                    particle.Animator.SetPosition(particle.Position);
                    particle.Animator.Rotation = particle.Rotation;
                    particle.Animator.Tick(deltaTime);
                }
                if (dead)
                {
                    _particles.RemoveAt(i);
                }
            }
            AttackBoxes.Clear();
            VulnerabilityBoxes.Clear();
            foreach (Particle particle in _particles)
            {
                if (particle.Animator == null)
                {
                    continue;
                }
                for (int b = 0; TrackAttackBoxes && b < particle.Animator.GetAttackBoxCount(); b++)
                {
                    AttackBoxes.Add(particle.Animator.GetAttackBox(b));
                }
                for (int b = 0; TrackVulnerabilityBoxes && b < particle.Animator.GetVulnerabilityBoxCount(); b++)
                {
                    VulnerabilityBoxes.Add(particle.Animator.GetVulnerabilityBox(b));
                }
            }
        }

        private void TickEmitter(Emitter emitter, float deltaTime)
        {
            if (!emitter.Running)
            {
                return;
            }
            if (emitter.Delay > 0f)
            {
                emitter.Delay -= deltaTime;
                return;
            }
            bool allDone = true;
            for (int i = 0; i < emitter.Pattern.ParticleInstances.Count; i++)
            {
                ParticleInstance instance = emitter.Pattern.ParticleInstances[i];
                int maxLoops = emitter.Pattern.Looping ? instance.SpawnMaxLoops : Math.Max(1, instance.SpawnMaxLoops);
                if (instance.Disabled || (maxLoops > 0 && emitter.Loops[i] >= maxLoops))
                {
                    continue;
                }
                allDone = false;
                emitter.SpawnTimers[i] -= deltaTime;
                if (emitter.SpawnTimers[i] > 0f)
                {
                    continue;
                }
                emitter.SpawnTimers[i] = Math.Max(Between(instance.SpawnIntervalMin, instance.SpawnIntervalMax), 1f / 60f);
                emitter.Loops[i]++;
                if (Rand.NextDouble() <= instance.SpawnChance)
                {
                    for (int n = 0; n <= instance.SpawnExtraParticlesPerEmit; n++)
                    {
                        Spawn(emitter, instance, n);
                    }
                }
            }
            if (allDone)
            {
                emitter.Running = false;
                emitter.Done = true;
            }
        }

        private void Spawn(Emitter emitter, ParticleInstance instance, int extraIndex)
        {
            if (instance.PatternID < 0 || instance.PatternID >= _project.ParticlePatterns.Count)
            {
                return;
            }
            ParticlePattern pattern = _project.ParticlePatterns[instance.PatternID];
            if (pattern.Disabled)
            {
                return;
            }
            float flip = HorizontalFlipped ? -1f : 1f;
            Vector2 offset = emitter.Instance.Offset + instance.Offset + instance.OffsetStep * extraIndex;
            offset += new Vector2(Between(-instance.SpawnRange.X, instance.SpawnRange.X), Between(-instance.SpawnRange.Y, instance.SpawnRange.Y)) * 0.5f;
            offset.X *= flip;
            float angle = MathHelper.ToRadians(instance.Angle + Between(instance.AngleSpreadMin, instance.AngleSpreadMax) + instance.AngleSpreadPerExtraParticle * extraIndex);
            Vector2 speed = pattern.StartSpeed * Between(instance.SpeedRatioMin, instance.SpeedRatioMax);
            speed = new Vector2(speed.X * (float)Math.Cos(angle) - speed.Y * (float)Math.Sin(angle), speed.X * (float)Math.Sin(angle) + speed.Y * (float)Math.Cos(angle));
            speed.X *= flip;
            Particle particle = new Particle
            {
                Pattern = pattern,
                Position = Position + offset,
                Speed = speed + new Vector2(Between(pattern.GravityStartSpeedMin.X, pattern.GravityStartSpeedMax.X), Between(pattern.GravityStartSpeedMin.Y, pattern.GravityStartSpeedMax.Y)),
                Rotation = MathHelper.ToRadians(instance.RotationAngle),
                Life = instance.TimeLimitOverrideEnabled ? Between(instance.TimeLimitOverrideMin, instance.TimeLimitOverrideMax) : Between(pattern.TimeLimitMin, pattern.TimeLimitMax),
            };
            AnimatedObject2dData data = GetAnimationSet(pattern.AnimationPath);
            if (data != null)
            {
                particle.Animator = new AnimatedObject2d();
                particle.Animator.AnimationData = data;
                particle.Animator.Reset();
                AnimationID first = pattern.StartAnimationEnabled ? pattern.StartAnimation : pattern.IdleAnimation;
                if (first != null && !first.IsEmpty)
                {
                    particle.Animator.CurrentAnimationName = first.ID;
                }
                particle.Animator.HorizontalFlipped = instance.HorizontalFlipped != HorizontalFlipped;
                particle.Animator.VerticalFlipped = instance.VerticalFlipped;
                particle.Animator.SetPosition(particle.Position);
                particle.Animator.AnimMessageTriggered += OnParticleAnimMessage;
            }
            _particles.Add(particle);
        }

        private void OnParticleAnimMessage(object sender, AnimMessageEventArgs e)
        {
            if (AnimMessageTriggered != null)
            {
                AnimMessageTriggered(this, e);
            }
        }

        private AnimatedObject2dData GetAnimationSet(string path)
        {
            if (string.IsNullOrEmpty(path) || ContextManager.Singleton == null)
            {
                return null;
            }
            AnimatedObject2dData data;
            if (!_animationSets.TryGetValue(path, out data))
            {
                data = ContextManager.Singleton.LoadContent<AnimatedObject2dData>(path);
                if (data != null)
                {
                    data.Init();
                }
                _animationSets[path] = data;
            }
            return data;
        }

        private static float Between(float min, float max)
        {
            return max <= min ? min : min + (float)Rand.NextDouble() * (max - min);
        }

        // Drawing: the stand-in renderer draws nothing.

        public void Render()
        {
        }

        public void RenderDebug()
        {
        }

        public void RenderEditor()
        {
        }
    }
}
