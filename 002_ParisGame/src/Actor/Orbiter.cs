/*
 * Moves an owner actor around a circle whose centre can glide toward a target point. StartOrbiting
 * anchors the centre at the owner's current position with a radius of zero. Each UpdateOrbit call
 * then eases the centre toward the target, turns the angle, and grows or shrinks the radius toward
 * the provider's current radius. Acceleration, speed caps, direction and radius are read from the
 * IOrbitProvider on every update. The result is written to the owner's body as a velocity, not as
 * a position.
 */
using Paris.Engine;
using Paris.Engine.GameObject;
using System;
using Microsoft.Xna.Framework;

namespace Paris.Game.Actor
{
    public class Orbiter
    {
        /// <summary>
        /// Holds the tuning values. They are re-read on every update, so changes take effect on the
        /// next frame.
        /// </summary>
        IOrbitProvider _orbit;
        Actor2d _owner;

        bool _orbitActive;
        bool _orbitTargetActive;
        Vector3 _orbitTargetPosition;
        /// <summary>
        /// Centre of the circle. It starts at the owner's position and then moves only toward
        /// _orbitTargetPosition.
        /// </summary>
        Vector3 _orbitPosition;
        float _orbitAngle;
        float _orbitDistance;
        float _orbitAngleSpeed;
        float _orbitTargetInterpolateSpeed;
        float _orbitGrowthSpeed;

        public Orbiter(IOrbitProvider orbit, Actor2d owner)
        {
            _orbit = orbit;
            _owner = owner;
        }

        public void SetOrbitTarget(Vector3 pos)
        {
            _orbitTargetActive = true;
            _orbitTargetPosition = pos;
        }

        public void ClearOrbitTarget()
        {
            _orbitTargetActive = false;
        }

        public void StartOrbiting(float angle, bool fastStart)
        {
            _orbitActive = true;
            _orbitAngle = angle;
            _orbitDistance = 0f;
            _orbitPosition = _owner.Position;
            // A fast start begins at full rotation speed, signed by the provider's direction.
            // Otherwise the angle speed ramps up from zero.
            _orbitAngleSpeed = (fastStart ? _orbit.OrbitRotationMaxSpeed : 0) * Math.Sign(_orbit.OrbitDirection);
            _orbitTargetInterpolateSpeed = (fastStart ? 0 : 0);
            _orbitGrowthSpeed = (fastStart ? 0 : 0);
        }

        public void StopOrbiting()
        {
            _orbitActive = false;
            _orbitPosition = _owner.Position;
        }

        void ResumeOrbiting()
        {
            _orbitActive = true;
            _orbitAngleSpeed = 0;
            _orbitTargetInterpolateSpeed = 0;
            _orbitGrowthSpeed = 0;
        }

        public void UpdateOrbit(float deltaTime)
        {
            if (_owner == null)
            {
                return;
            }

            if (_orbitActive == false)
            {
                return;
            }

            if (_orbitTargetActive)
            {
                Vector3 diff = _orbitTargetPosition - _orbitPosition;

                // Within 3 units the centre snaps onto the target and its speed resets, so it
                // settles instead of overshooting.
                if (diff.Length() <= 3)
                {
                    _orbitPosition = _orbitTargetPosition;
                    _orbitTargetInterpolateSpeed = 0;
                }
                else
                {
                    // The centre's speed builds by the acceleration each frame and is capped at
                    // the maximum speed.
                    _orbitTargetInterpolateSpeed = ParisMath.Clamp(_orbitTargetInterpolateSpeed + _orbit.OrbitTargetInterpolateAccel * deltaTime, 0, _orbit.OrbitTargetInterpolateMaxSpeed);

                    _orbitPosition += Vector3.Normalize(diff) * _orbitTargetInterpolateSpeed * deltaTime;
                }
            }

            // The angle advances with last frame's speed before that speed is updated below.
            _orbitAngle += _orbitAngleSpeed * deltaTime;

            // Accelerates toward OrbitDirection; the clamp to plus or minus the maximum lets a
            // direction change reverse the spin smoothly.
            _orbitAngleSpeed = ParisMath.Clamp(_orbitAngleSpeed + _orbit.OrbitRotationAccel * _orbit.OrbitDirection * deltaTime, -_orbit.OrbitRotationMaxSpeed, _orbit.OrbitRotationMaxSpeed);
            _orbitGrowthSpeed = ParisMath.Clamp(_orbitGrowthSpeed + _orbit.OrbitGrowthAccel * deltaTime, 0, _orbit.OrbitGrowthMaxSpeed);

            // The threshold is a dead band. With radius 50 and threshold 2, a distance of 47 grows
            // (49 < 50), but 49 holds because 51 is not below 50 and 47 is not above 50.
            if (_orbitDistance + _orbit.OrbitDistanceThreshold < _orbit.CurrentOrbitRadius)
            {
                _orbitDistance += deltaTime * _orbitGrowthSpeed;

                // Stops at the radius so growth never overshoots it.
                if (_orbitDistance > _orbit.CurrentOrbitRadius)
                {
                    _orbitDistance = _orbit.CurrentOrbitRadius;
                }
            }
            else if (_orbitDistance - _orbit.OrbitDistanceThreshold > _orbit.CurrentOrbitRadius)
            {
                _orbitDistance -= deltaTime * _orbitGrowthSpeed;

                if (_orbitDistance < _orbit.CurrentOrbitRadius)
                {
                    _orbitDistance = _orbit.CurrentOrbitRadius;
                }
            }

            // Offset from the owner's current position to the point on the circle at the current
            // angle and distance.
            Vector3 displacement = (_orbitPosition + ParisMath.Vector3FromAngle(_orbitAngle) * _orbitDistance) - _owner.Position;

            _owner.BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
            // Dividing by deltaTime makes the body cover the whole offset in one tick. A zero
            // deltaTime gives zero speed instead of a division by zero.
            _owner.BodyComponent.Displacement.Speed = deltaTime > 0 ? displacement / deltaTime : Vector3.Zero;
            _owner.BodyComponent.Displacement.Acceleration = deltaTime > 0 ? displacement / deltaTime : Vector3.Zero;
        }
    }
}
