// Stand-in for the game's engine, which is not part of this code.
// A visual effect: plays its start animation where it was spawned and goes when its animation
// finishes or its time limit passes, as its settings ask.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Effects
{
    public class FX : AnimatedGameObject
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static readonly Random Rand = new Random();

        private float _timer;
        private float _timeLimit;

        public bool DieOnAnimationFinish;
        public bool DieOnTimeLimit;
        public Vector2 ParallaxFactor = Vector2.One;
        public bool Persistent;
        public AnimationID StartAnimation = new AnimationID();
        public float TimeLimitMax;
        public float TimeLimitMin;

        /// <summary>Render priority used instead of the class's when 0 or more.</summary>
        public float PriorityOverride { get; set; } = -1f;

        public override void Reset()
        {
            base.Reset();
            _timer = 0f;
            _timeLimit = TimeLimitMax > TimeLimitMin ? TimeLimitMin + (float)Rand.NextDouble() * (TimeLimitMax - TimeLimitMin) : TimeLimitMin;
            PriorityOverride = -1f;
            if (StartAnimation != null && !StartAnimation.IsEmpty)
            {
                Animator.CurrentAnimationName = StartAnimation.ID;
            }
            Animator.Replay();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _timer += deltaTime;
            if ((DieOnTimeLimit && _timer >= _timeLimit) || (DieOnAnimationFinish && Animator.Finished))
            {
                Stop();
            }
        }

        public override float GetRenderPriority()
        {
            return PriorityOverride >= 0f ? PriorityOverride : base.GetRenderPriority();
        }

        /// <summary>Ends the effect: it leaves its scene (a pooled one goes back to its pool).</summary>
        public virtual void Stop()
        {
            Log.Debug("FX {0} ended", Name);
            Remove();
        }
    }
}
