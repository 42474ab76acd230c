// Stand-in for the game's engine, which is not part of this code.
// Moves an object to a destination at a speed; each axis's progress follows its curve (linear
// when it has none).
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Types;

namespace Paris.Engine.Gameplay
{
    public class CurveFollower
    {
        private readonly GameObject2d _owner;
        private readonly ParisCurve _curveX;
        private readonly ParisCurve _curveY;
        private Vector2 _start;
        private Vector2 _destination;
        private float _duration;
        private float _time;
        private bool _running;

        public bool HasReachedDestination { get; private set; } = true;

        /// <summary>How far along the move is, from 0 to 1.</summary>
        public float Progress => _duration > 0f ? MathHelper.Clamp(_time / _duration, 0f, 1f) : (_running ? 0f : 1f);

        public CurveFollower(GameObject2d owner, ParisCurve curveX, ParisCurve curveY)
        {
            _owner = owner;
            _curveX = curveX;
            _curveY = curveY;
        }

        /// <summary>One curve for both axes.</summary>
        public CurveFollower(GameObject2d owner, ParisCurve curve)
            : this(owner, curve, curve)
        {
        }

        public void StartWithSpeed(Vector2 destination, float speed)
        {
            _start = _owner.Position2D;
            _destination = destination;
            float distance = Vector2.Distance(_start, destination);
            _duration = speed > 0f ? distance / speed : 0f;
            _time = 0f;
            _running = true;
            HasReachedDestination = distance <= 0f;
        }

        public void StartWithSpeed(Vector3 destination, float speed)
        {
            StartWithSpeed(new Vector2(destination.X, destination.Y), speed);
        }

        public void Reset()
        {
            _running = false;
            _time = 0f;
            _duration = 0f;
            HasReachedDestination = true;
        }

        public void Stop()
        {
            _running = false;
        }

        public void PostTick(float deltaTime)
        {
            if (!_running)
                return;
            _time += deltaTime;
            float t = _duration > 0f ? MathHelper.Clamp(_time / _duration, 0f, 1f) : 1f;
            float px = _curveX != null ? _curveX.Evaluate(t) : t;
            float py = _curveY != null ? _curveY.Evaluate(t) : t;
            _owner.Position2D = new Vector2(MathHelper.Lerp(_start.X, _destination.X, px), MathHelper.Lerp(_start.Y, _destination.Y, py));
            if (t >= 1f)
            {
                _owner.Position2D = _destination;
                HasReachedDestination = true;
                _running = false;
            }
        }
    }
}
