// Stand-in for the game's engine, which is not part of this code.
// A moving point: each tick its speed goes towards MaxSpeed (per axis, at the rate of
// Acceleration; an axis with no acceleration takes its MaxSpeed at once, zero or not, as a thrown projectile's
// does) and its position moves by the speed.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine
{
    public class Vector3Displacement
    {
        private Vector3 _position;

        public Vector3 Speed;
        public Vector3 Acceleration;
        /// <summary>The speed to reach, signed, per axis.</summary>
        public Vector3 MaxSpeed;
        /// <summary>Scales the time of each step (slow motion below 1).</summary>
        public float Factor = 1f;
        public bool Enabled = true;

        /// <summary>Told when someone sets Position (a body moves its owner with it).</summary>
        internal Action<Vector3> PositionSet;

        public Vector3 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                PositionSet?.Invoke(value);
            }
        }

        internal void SetPositionQuiet(Vector3 position)
        {
            _position = position;
        }

        /// <summary>Stops the point: no speed, acceleration or target speed is left (a flyer hovers, a faller stops).</summary>
        public void ResetSpeed()
        {
            Speed = Vector3.Zero;
            Acceleration = Vector3.Zero;
            MaxSpeed = Vector3.Zero;
        }

        /// <summary>Updates the speed and returns how far it moves in this step.</summary>
        public Vector3 UpdateSpeed(float deltaTime)
        {
            if (!Enabled)
                return Vector3.Zero;
            float dt = deltaTime * Factor;
            Speed.X = Approach(Speed.X, MaxSpeed.X, Math.Abs(Acceleration.X) * dt);
            Speed.Y = Approach(Speed.Y, MaxSpeed.Y, Math.Abs(Acceleration.Y) * dt);
            Speed.Z = Approach(Speed.Z, MaxSpeed.Z, Math.Abs(Acceleration.Z) * dt);
            return Speed * dt;
        }

        public void Tick(float deltaTime)
        {
            Vector3 move = UpdateSpeed(deltaTime);
            _position += move;
        }

        private static float Approach(float value, float target, float step)
        {
            if (step <= 0f)
                return target;
            if (value < target)
                return Math.Min(value + step, target);
            return Math.Max(value - step, target);
        }
    }
}
