/*
 * Shoots pooled projectiles along the trap's orientation whenever a player stands in a lane in
 * front of it. After each shot it waits FireDelay seconds before looking again. Each tick either
 * counts the cooldown down or tests the detection lane; the lane is a DETECTION_THICKNESS-wide
 * rectangle of DetectionLength, centred on the trap's position and turned with its orientation.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Scene;
using Paris.Game.Actor.Projectiles;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// A trap that shoots a projectile when a player comes within DetectionLength in front of it,
    /// then waits FireDelay before it can shoot again.
    /// </summary>
    public class ArrowTrap : OrientableObstacle
    {
        /// <summary>Width of the lane in front of the trap in which players are seen.</summary>
        private const int DETECTION_THICKNESS = 32;

        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Seconds left before the trap may shoot again. 0 after Reset, so a player already in the
        /// lane is shot at on the first tick.
        /// </summary>
        private float _cooldown;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Distance in front of the trap at which players are seen")]
        public float DetectionLength { get; set; } = 128f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time between two shots")]
        public float FireDelay { get; set; } = 2f;

        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Projectile shot (an EnemyProjectile)")]
        public string ProjectilePath { get; set; } = "Projectiles\\GenericEnemyProjectile";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Where the projectile appears, for a trap pointing right (turned with the trap)")]
        public Vector2 ProjectileSpawnOffset { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Projectile speed")]
        public float ProjectileSpeed { get; set; } = 200f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID ShootSound { get; set; } = new SoundID();

        public override void Init()
        {
            base.Init();
            if (!string.IsNullOrEmpty(ProjectilePath))
            {
                // Makes two projectiles ready up front. An empty ProjectilePath skips the pool,
                // and Shoot then does nothing.
                GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 2);
            }
        }

        public override void Reset()
        {
            base.Reset();
            _cooldown = 0f;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (_cooldown > 0f)
            {
                _cooldown -= deltaTime;
                // While cooling down, the lane is not even tested. With FireDelay 2, a player who
                // stays in the lane is shot at once about every 2 s.
                return;
            }

            if (IsPlayerInZone(GetDetectionZone()))
            {
                Shoot();
                _cooldown = FireDelay;
            }
        }

        /// <summary>The lane DetectionLength long in front of the trap.</summary>
        public Rectangle GetDetectionZone()
        {
            // The length is truncated to whole pixels and the lane is centred across the shot. For
            // example, a trap at (100, 200) facing right with length 128 watches the rectangle
            // (100, 184, 128, 32).
            int length = (int)DetectionLength;
            int half = DETECTION_THICKNESS / 2;
            int x = (int)Position.X;
            int y = (int)Position.Y;
            switch (Orientation)
            {
                case Direction.Right: return new Rectangle(x, y - half, length, DETECTION_THICKNESS);
                case Direction.Left: return new Rectangle(x - length, y - half, length, DETECTION_THICKNESS);
                case Direction.Down: return new Rectangle(x - half, y, DETECTION_THICKNESS, length);
                // Up, and any orientation not listed above, gets the lane above the trap.
                default: return new Rectangle(x - half, y - length, DETECTION_THICKNESS, length);
            }
        }

        private void Shoot()
        {
            if (string.IsNullOrEmpty(ProjectilePath))
            {
                return;
            }

            Vector3 normal = Orientation2Normal();
            // The offset is given for a trap pointing right: X along the shot, Y across it.
            Vector3 spawnOffset = IsVertical
                ? new Vector3(ProjectileSpawnOffset.Y, normal.Y * ProjectileSpawnOffset.X, 0f)
                : new Vector3(normal.X * ProjectileSpawnOffset.X, ProjectileSpawnOffset.Y, 0f);

            AudioManager.Singleton.PlaySound(ShootSound);
            // The pooled object at ProjectilePath is cast to EnemyProjectile, so that path must
            // name one.
            EnemyProjectile projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, Position + spawnOffset, true, true);
            // Only the third argument is set: velocity along the trap's normal scaled by
            // ProjectileSpeed.
            projectile.Throw(Vector3.Zero, Vector3.Zero, normal * ProjectileSpeed);
            _log.Debug("{0} shot {1}", Name, ProjectilePath);
        }
    }
}
