/*
 * Moves an enemy projectile along a hand-computed gravity arc: CurveThrow switches off the body's
 * own displacement and stores a start point and per-tick velocity, then each Tick adds a constant
 * acceleration to Y and writes the new position straight into the displacement. moveSpeed scales
 * both the step and the acceleration.
 */
using Paris.Game.Actor;
using Paris.Game.Combat;
using Paris.Game.Effects;
using Paris.Game.System;
using Paris.System;
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Damage;
using Paris.Engine.Physic;

namespace Paris.Game.Actor.Projectiles
{
    public class CurveProjectile : EnemyProjectile
    {
        public static string PROJECT_TEMPLATE = "Projectiles\\CurveProjectile";

        const int TICKS_PER_SECOND = 60;
        const double YAcceleration = 0.0027222222222222222;
        const float InitSpeed = 20;

        double _bulletX;
        double _bulletY;
        double _vx;
        double _vy;
        float _moveSpeed;

        public override bool HasTimeLimit => false;

        public void CurveThrow(Vector3 position, double angle, float moveSpeed, float vx = 1, float vy = 1)
        {
            BodyComponent.Displacement.Enabled = false;

            _moveSpeed = moveSpeed;
            // Velocity is per tick: with vx = 1 and angle 0, _vx = 20 / 60 ≈ 0.333 units per tick;
            // Y is negated so a positive angle starts against the positive-Y pull added in Tick.
            _vx = vx * InitSpeed * Math.Cos(angle) / TICKS_PER_SECOND;
            _vy = - ( vy * InitSpeed * Math.Sin(angle) )/ TICKS_PER_SECOND;
            _bulletX = position.X;
            _bulletY = position.Y;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Steps are per call, not scaled by deltaTime; with angle π/2, vy = 1 and moveSpeed =
            // 1, _vy starts at -0.333 and reaches 0 after about 122 ticks.
            _vy += YAcceleration * _moveSpeed;
            _bulletX += _vx * _moveSpeed;
            _bulletY += _vy * _moveSpeed;

            BodyComponent.Displacement.Position = new Vector3((float)_bulletX, (float)_bulletY, 0);
        }
    }
}
