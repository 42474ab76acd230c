/*
 * Runs a one-shot mine on an armed flag and a countdown. Init reserves a pool of projectiles for
 * the burst. Each Tick an unarmed mine looks for a living player in range. Once armed, it moves
 * from the arming animation to the warning animation and counts down. Burst plays its sound,
 * spawns projectiles evenly around the mine and deactivates it; only Reset makes it ready again.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Game.Actor.Projectiles;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// A mine that arms when a player comes within DetectionRadius, warns for WarningDuration and
    /// then bursts into eight projectiles flying out in every direction.
    /// </summary>
    public class ProximityMine : Obstacle
    {
        /// <summary>
        /// Projectiles per burst. This is also the number of pooled objects reserved in Init.
        /// </summary>
        private const int BURST_COUNT = 8;

        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        private bool _armed;
        private float _timer;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("Played when the mine arms")]
        public SoundID ActivateSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("Played when the mine arms")]
        public AnimationID AnimationActivate { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("Played once armed, until it bursts")]
        public AnimationID AnimationWarning { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Distance at which a player arms the mine")]
        public float DetectionRadius { get; set; } = 48f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("Played when the mine bursts")]
        public SoundID ExplodeSound { get; set; } = new SoundID();

        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Projectile of the burst (an EnemyProjectile)")]
        public string Projectile { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Speed of the burst's projectiles")]
        public float ProjectileSpeed { get; set; } = 150f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Time between arming and bursting")]
        public float WarningDuration { get; set; } = 1f;

        public override void Init()
        {
            base.Init();
            AnimationActivate.Source = Animator;
            AnimationWarning.Source = Animator;
            if (!string.IsNullOrEmpty(Projectile))
            {
                // With no projectile path, no pool is made and Burst spawns nothing.
                GameObjectPoolManager.Singleton.AddPool(Projectile, BURST_COUNT);
            }
        }

        public override void Reset()
        {
            base.Reset();
            _armed = false;
            _timer = 0f;
        }

        public override void Tick(float deltaTime)
        {
            // The base update runs before the mine's own logic here.
            base.Tick(deltaTime);

            if (!_armed)
            {
                if (IsPlayerNear())
                {
                    _armed = true;
                    _timer = WarningDuration;
                    AudioManager.Singleton.PlaySound(ActivateSound);
                    if (!AnimationActivate.IsEmpty)
                    {
                        Animator.CurrentAnimationID = AnimationActivate.GetAnimID();
                    }
                }
                // Returning here means the countdown only starts on the Tick after arming.
                return;
            }

            // The warning follows the arming animation.
            if (Animator.Finished && !AnimationWarning.IsEmpty && Animator.CurrentAnimationID != AnimationWarning.GetAnimID())
            {
                // Comparing the current ID keeps the warning from restarting every Tick once it
                // plays. With no arming animation, the warning starts as soon as the animator
                // reports Finished.
                Animator.CurrentAnimationID = AnimationWarning.GetAnimID();
            }

            _timer -= deltaTime;
            if (_timer <= 0f)
            {
                Burst();
            }
        }

        private bool IsPlayerNear()
        {
            // Every player in the active scene is checked. Inactive or dead players and those
            // without a body are skipped, and the first one in range is enough.
            foreach (Player player in Scene2d.Active.GetGameObjectsOfType<Player>())
            {
                if (player.Active && !player.IsDead && player.BodyComponent != null)
                {
                    Vector2 center = player.BodyComponent.GetCollisionAtWorldPos().Center.ToVector2();
                    // Distance runs from the centre of the player's collision box to the mine's
                    // position, and the edge counts: with the default radius, a player exactly 48
                    // units away arms it.
                    if (Vector2.Distance(center, Position2D) <= DetectionRadius)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void Burst()
        {
            AudioManager.Singleton.PlaySound(ExplodeSound);
            if (!string.IsNullOrEmpty(Projectile))
            {
                for (int i = 0; i < BURST_COUNT; ++i)
                {
                    // Angles step by a full turn over BURST_COUNT, 45 degrees for 8. For example,
                    // i = 2 gives pi/2 and a direction of (0, 1, 0).
                    float angle = MathHelper.TwoPi * i / BURST_COUNT;
                    Vector3 direction = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0f);
                    // Each projectile comes from the pool and is placed at the mine's position.
                    EnemyProjectile projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(Projectile, Position, true, true);
                    projectile.Throw(Vector3.Zero, direction * ProjectileSpeed, direction * ProjectileSpeed);
                }
            }
            _log.Debug("{0} burst", Name);
            // The mine is spent after one burst, even when no projectile path is set; Reset clears
            // _armed for the next use.
            Active = false;
        }
    }
}
