/*
 * Drives a ceiling crawler that walks, stops briefly and fires a projectile upward on a repeating
 * timer. In StateCrawl, _attackTimer counts down while walking. When it runs out, _pauseTimer
 * starts and movement is zeroed. When the pause ends, the Attack animation plays. Its "Shoot"
 * message spawns the pooled projectile, and finishing Attack returns to the walk animation, which
 * lets walking and the countdown resume.
 */
namespace Paris.Game.Actor
{
    using global::System.ComponentModel;
    using Engine;
    using Game.Actor.Projectiles;
    using Engine.Audio;
    using Microsoft.Xna.Framework;
    using Game.Actor;
    using Engine.Scene;

    /// <summary>
    /// Crawler with pauses and attacks
    /// </summary>
    public class CrawlerCeiling : Crawler
    {
        /// <summary>
        /// Default projectile template
        /// </summary>
        private static string DEFAULT_PROJECTILE_PROJECT_TEMPLATE = @"Projectiles\CrawlerCeilingProjectile";

        /// <summary>
        /// Attack timer
        /// </summary>
        protected float _attackTimer;

        /// <summary>
        /// Timer for the pause
        /// </summary>
        protected float _pauseTimer;

        /// <summary>
        /// Initializes the actor
        /// </summary>
        public CrawlerCeiling()
            : base()
        {
            InitialShootDelay = 0f;
            ShootDelay = 2f;
            ShootPauseDuration = .25f;
            ProjectileSpeed = 200f;
            ProjectilePath = DEFAULT_PROJECTILE_PROJECT_TEMPLATE;
        }

        /// <summary>
        /// Sound played when shooting
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ShootSound
        {
            get;
            set;
        } = new SoundID();
        
        /// <summary>
        /// Shoot Delay
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Shoot Delay")]
        public float ShootDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Pause duration before shooting
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Pause duration before shooting")]
        public float ShootPauseDuration
        {
            get;
            set;
        }

        /// <summary>
        /// Initial Shoot Delay
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Initial Shoot Delay")]
        public float InitialShootDelay
        {
            get;
            set;
        }

        /// <summary>
        /// Projectile Speed
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Projectile Speed")]
        public float ProjectileSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// Path of the projectile
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [Description("Projectile to spawn")]
        public string ProjectilePath
        {
            get;
            set;
        }

        /// <summary>
        /// Initalizes the object
        /// </summary>
        public override void Init()
        {
            base.Init();
            // ProjectilePath is read here to register its pool, so it must already hold its final
            // value when Init runs.
            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 1);
        }

        /// <summary>
        /// Resets the state
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // Every reset restarts the countdown from InitialShootDelay and drops any pause in
            // progress.
            _attackTimer = InitialShootDelay;
            _pauseTimer = 0f;
            // Multiplying by UnitX is component-wise and keeps only X: an acceleration of (300,
            // 50, 10) becomes (300, 0, 0), so the crawler has no vertical drive.
            BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Acceleration * Vector3.UnitX;
            BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed * Vector3.UnitX;

            // With ShootDelay 0 the countdown never climbs back above zero, so a new pause and
            // attack begin on the first walking tick after each Attack ends. Nothing here restores
            // the old delay on later resets.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                ShootDelay = 0f;
            }
        }

        /// <summary>
        /// Animation message received callback
        /// </summary>
        /// <param name="messageName">the message received</param>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            // Shots come only from the animation message and only while on screen, so an
            // off-screen Attack plays without sound or projectile.
            if (messageName == "Shoot" && this.IsVisibleOnScreen)
            {
                // The projectile comes from the pool registered in Init, so the object at
                // ProjectilePath must be an EnemyProjectile for the cast. It is placed at anchor
                // point 0 and thrown with Vector3.Up scaled by ProjectileSpeed.
                AudioManager.Singleton.PlaySound(ShootSound);

                ((EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, ParisMath.ToVector3(GetAnchorPoint(0)), true)).
                    Throw(Vector3.Zero, Vector3.Zero, Vector3.Up * ProjectileSpeed);
            }
        }

        /// <summary>
        /// Animation Finished
        /// </summary>
        public override void AnimationFinished()
        {
            base.AnimationFinished();

            // StateCrawl tests the animation name, so walking and the countdown resume only once
            // this switches away from Attack.
            if (Animator.CurrentAnimationName == "Attack")
            {
                PlayAnimation(GetWalkAnimName(), false);
            }
        }

        /// <summary>
        /// Evaluate state walk
        /// </summary>
        /// <param name="stateStep">Indicated whether the state was just entered, just left, or is being updated</param>
        public override void StateCrawl(Paris.System.FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case Paris.System.FSM.FSM.StateStep.Enter:
                    base.StateCrawl(stateStep, deltaTime);
                    break;

                case Paris.System.FSM.FSM.StateStep.Tick:
                    // When CanDoBehavior is false, the base crawl runs as usual and both timers
                    // stay frozen.
                    if (CanDoBehavior())
                    {
                        // The base crawl is skipped while pausing and MaxSpeed is still zero, so
                        // the crawler stands still. Attack starts on the tick the pause runs out.
                        if (_pauseTimer > 0f)
                        {
                            _pauseTimer -= deltaTime;

                            if (_pauseTimer <= 0f)
                            {
                                PlayAnimation(@"Attack", false);
                            }
                        }
                        else if (Animator.CurrentAnimationName != "Attack")
                        {
                            // Speed is rebuilt every walking tick because a pause zeroed it: X is
                            // WalkSpeed turned by facing, and Y is kept.
                            BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0f), IsFacingRight);
                            base.StateCrawl(stateStep, deltaTime);

                            _attackTimer -= deltaTime;

                            if (_attackTimer <= 0f)
                            {
                                // Adding the delay instead of assigning it carries the overshoot.
                                // With ShootDelay 2, a timer at 0.01 and deltaTime 0.016, the
                                // timer ends at 1.994.
                                _attackTimer += ShootDelay;
                                _pauseTimer = ShootPauseDuration;
                                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                            }
                        }
                    }
                    else
                    {
                        base.StateCrawl(stateStep, deltaTime);
                    }

                    break;

                case Paris.System.FSM.FSM.StateStep.Exit:
                    base.StateCrawl(stateStep, deltaTime);
                    break;
            }
        }
    }
}
