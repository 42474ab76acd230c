/*
 * A pooled particle effect that moves in a fixed direction, with a speed that grows each tick up
 * to a cap. It reports finished when its animation ends.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Effects;
using System;
using System.Linq;

namespace Paris.Game.Effects
{
    public class PaladinExplosionParticle : FX
    {
        public float MoveSpeed = 30;
        public float MoveAccel = 200;
        public float MoveMaxSpeed = 500;

        public bool IsFinished { get => Animator.Finished; }

        public void ApplyMovement(Vector3 direction, float speedMultiplier)
        {
            _direction = direction;
            _speed = MoveSpeed * speedMultiplier;
            _speedMultiplier = speedMultiplier;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Start speed and acceleration scale with the multiplier, but the cap does not. With a
            // multiplier of 1.5, the particle starts at 45, gains 300 per second and reaches 500
            // after about 1.5 seconds.
            _speed = Math.Min(_speed + MoveAccel * _speedMultiplier * deltaTime, MoveMaxSpeed);

            Position += _speed * _direction * deltaTime;
        }

        #region Private

        Vector3 _direction = Vector3.Zero;
        float _speed;
        float _speedMultiplier = 1;

        #endregion
    }
}
