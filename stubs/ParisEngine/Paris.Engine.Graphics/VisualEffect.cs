// Stand-in for the game's engine, which is not part of this code.
// A timed screen or colour effect: active from Start until its duration has passed.
using System;

namespace Paris.Engine.Graphics
{
    public class VisualEffect
    {
        protected float _duration;
        protected float _timer;

        public bool Active { get; protected set; }

        /// <summary>How far the effect has gone, 0 to 1.</summary>
        public float Progress
        {
            get { return _duration > 0f ? Math.Min(1f, _timer / _duration) : 1f; }
        }

        public virtual void Init()
        {
        }

        public virtual void Reset()
        {
            Active = false;
            _timer = 0f;
        }

        public virtual void Tick(float deltaTime)
        {
            if (!Active)
            {
                return;
            }
            _timer += deltaTime;
            if (_timer >= _duration)
            {
                Active = false;
            }
        }
    }
}
