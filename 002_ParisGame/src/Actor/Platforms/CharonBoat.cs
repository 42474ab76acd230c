/*
 * Steers a platform along X towards a fixed point or a followed actor, with its own speed and
 * acceleration, and adds a fading bob to its drawn position. SetMovementTarget stores the goal and
 * Tick refreshes it from a followed actor. UpdateMovement turns the goal into the body's
 * Displacement settings, choosing to cruise or to brake from the stopping distance. A pooled
 * ripple spawned on Reset is moved after each update to a fixed height below the boat. StartBob
 * restarts a timer that AnimationOffset reads.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Scene;

namespace Paris.Game.Actor.Platforms
{
    /// <summary>
    /// Charon's boat: a platform on the water that Charon sends along X, to a point or after a
    /// player, speeding up and braking on the way. Waves make it bob. A ripple effect
    /// (RippleGeneratorPath) follows it on the water line.
    /// </summary>
    public class CharonBoat : Platform
    {
        /// <summary>
        /// The bob lasts 1 second, peaks at 3 units and makes 3 full swings per second.
        /// </summary>
        private const float BOB_DURATION = 1f;
        private const float BOB_AMPLITUDE = 3f;
        private const float BOB_FREQUENCY = 3f;

        /// <summary>
        /// True while the boat has somewhere to go; UpdateMovement only runs while it is set.
        /// </summary>
        private bool _hasTargetPosition;
        private float _targetX;
        private float _maxSpeed;
        private float _acceleration;
        private float _bobTimer;
        /// <summary>
        /// The one ripple object kept for the boat. Reset checks it, so it is spawned at most once,
        /// and only Uninit drops it.
        /// </summary>
        private GameObject2d _ripple;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Height of the ripple effect below the boat's position")]
        public float RippleGeneratorOffsetY { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Ripple effect that follows the boat")]
        public string RippleGeneratorPath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("Played when a wave hits the boat")]
        public SoundID SplashSound { get; set; } = new SoundID();

        /// <summary>The actor the boat follows, if any.</summary>
        public GameObject2d TargetActor { get; private set; }

        public override Vector3 AnimationOffset
        {
            get
            {
                if (_bobTimer <= 0f)
                {
                    return Vector3.Zero;
                }
                float t = BOB_DURATION - _bobTimer;
                // A sine that fades linearly. With 0.75 s of bob left, t is 0.25, the sine is
                // sin(1.5 pi) = -1 and the offset is 3 * 0.75 * -1 = -2.25 along Y. The factor
                // reaches 0 at the end, so there is no jump.
                return Vector3.UnitY * BOB_AMPLITUDE * (_bobTimer / BOB_DURATION) * (float)Math.Sin(t * MathHelper.TwoPi * BOB_FREQUENCY);
            }
        }

        public override void Init()
        {
            base.Init();
            if (!string.IsNullOrEmpty(RippleGeneratorPath))
            {
                GameObjectPoolManager.Singleton.AddPool(RippleGeneratorPath, 1);
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Reset stops any motion and bob, but keeps an existing ripple instead of spawning
            // another.
            ClearMovementTarget();
            _bobTimer = 0f;
            if (_ripple == null && !string.IsNullOrEmpty(RippleGeneratorPath))
            {
                _ripple = GameObjectPoolManager.Singleton.SpawnObject(RippleGeneratorPath, GetRipplePosition(), true, true);
            }
        }

        public override void Uninit()
        {
            _ripple = null;
            base.Uninit();
        }

        private Vector3 GetRipplePosition()
        {
            return Position + Vector3.UnitY * RippleGeneratorOffsetY;
        }

        /// <summary>Sends the boat to that point's X.</summary>
        public void SetMovementTarget(Vector3 position, float maxSpeed, float acceleration)
        {
            // A point target cancels any followed actor, so no actor overwrites _targetX on the
            // next Tick.
            TargetActor = null;
            _hasTargetPosition = true;
            _targetX = position.X;
            _maxSpeed = maxSpeed;
            _acceleration = acceleration;
        }

        /// <summary>Has the boat follow the actor along X.</summary>
        public void SetMovementTarget(GameObject2d actor, float maxSpeed, float acceleration)
        {
            TargetActor = actor;
            // Passing null stops steering but leaves the current speed. Only ClearMovementTarget
            // zeroes the body's speeds.
            _hasTargetPosition = actor != null;
            _maxSpeed = maxSpeed;
            _acceleration = acceleration;
        }

        /// <summary>Stops the boat where it is.</summary>
        public void ClearMovementTarget()
        {
            TargetActor = null;
            _hasTargetPosition = false;
            if (BodyComponent != null)
            {
                BodyComponent.Displacement.Speed = Vector3.Zero;
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
            }
        }

        /// <summary>A wave hit the boat: it bobs for a moment.</summary>
        public void StartBob()
        {
            _bobTimer = BOB_DURATION;
            AudioManager.Singleton.PlaySound(SplashSound);
        }

        /// <summary>Whether the actor, falling straight down from where it is, would land on the boat.</summary>
        public bool CanTargetLandSafely(GameObject2d actor)
        {
            if (actor == null || BodyComponent == null)
            {
                return false;
            }
            Rectangle boat = BodyComponent.GetCollisionAtWorldPos();
            Rectangle body = actor.BodyComponent != null ? actor.BodyComponent.GetCollisionAtWorldPos()
                : new Rectangle((int)actor.Position.X, (int)actor.Position.Y, 1, 1);
            // Only the horizontal span counts: the actor's box must lie wholly between the boat's
            // left and right edges, whatever its height. An actor without a body is treated as a 1
            // by 1 box at its position.
            return body.Left >= boat.Left && body.Right <= boat.Right;
        }

        public override void Tick(float deltaTime)
        {
            if (_bobTimer > 0f)
            {
                _bobTimer -= deltaTime;
            }

            if (_hasTargetPosition && BodyComponent != null)
            {
                if (TargetActor != null)
                {
                    // A followed actor's X is read again every Tick, so the boat keeps chasing it
                    // and never ends the movement by itself.
                    _targetX = TargetActor.Position.X;
                }
                UpdateMovement();
            }

            base.Tick(deltaTime);

            if (_ripple != null)
            {
                // The ripple is placed after the base update, so it uses the boat's position as it
                // stands at the end of this Tick.
                _ripple.Position = GetRipplePosition();
            }
        }

        /// <summary>Speeds towards the target X and brakes so as to stop on it.</summary>
        private void UpdateMovement()
        {
            float distance = _targetX - Position.X;
            float speed = Math.Abs(BodyComponent.Displacement.Speed.X);
            // Stopping distance is v squared over 2a: at speed 100 with acceleration 200, braking
            // starts 25 units out. With no acceleration it is 0, so only the 1-unit window stops
            // the boat.
            float brakingDistance = _acceleration > 0f ? speed * speed / (2f * _acceleration) : 0f;

            BodyComponent.Displacement.Enabled = true;
            // The acceleration is set along X as given, whichever way the boat heads; the heading
            // comes from the sign of MaxSpeed below.
            BodyComponent.Displacement.Acceleration = new Vector3(_acceleration, 0f, 0f);

            if (Math.Abs(distance) < 1f || Math.Abs(distance) <= brakingDistance)
            {
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                if (_acceleration <= 0f)
                {
                    // With no acceleration there is no ramp, so the speed is set directly.
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                }
                if (Math.Abs(distance) < 1f && speed < 1f)
                {
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    // Within 1 unit and slower than 1, the boat is brought to rest. A followed
                    // actor keeps the target alive, so the boat sets off again when the actor
                    // moves.
                    if (TargetActor == null)
                    {
                        // Reached the point: the boat stops there.
                        _hasTargetPosition = false;
                    }
                }
            }
            else
            {
                // The boat cruises towards the target: a distance of -50 with a max speed of 80
                // gives a MaxSpeed of (-80, 0, 0).
                BodyComponent.Displacement.MaxSpeed = new Vector3(Math.Sign(distance) * _maxSpeed, 0f, 0f);
                if (_acceleration <= 0f)
                {
                    // Without acceleration, the boat takes its full speed at once.
                    BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;
                }
            }
        }
    }
}
