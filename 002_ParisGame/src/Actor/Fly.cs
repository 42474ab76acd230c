/*
 * Moves a flying enemy along a staircase path and has it fire straight pooled projectiles. Reset
 * picks a first destination one MovementSize.X step ahead and at some height level. Tick then
 * drives speed along the current axis, and PostTick notices when the destination is passed,
 * switches between horizontal and vertical legs and builds the next destination. A pause stops
 * movement and then plays Attack, either from the attack timer or at the end of a horizontal leg.
 * That animation's Shoot message spawns the projectile, and AnimationFinished returns to the Fly
 * animation.
 */
using System.ComponentModel;

using Microsoft.Xna.Framework;

using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Engine.Scene;

using Paris.Game.Actor.Projectiles;

namespace Paris.Game.Actor
{
    public class Fly : Enemy
    {
        /// <summary>
        /// Template of the projectile used by the Fly
        /// </summary>
        private static string DEFAULT_PROJECTILE_PROJECT_TEMPLATE = "Projectiles\\FlyProjectile";

        /// <summary>
        /// Gets or sets the movement distance on X and Y axes
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"),
            Description("Hozizontal (X) and Vertical (Y) distances to move")]
        public Vector2 MovementSize { get; set; }

        /// <summary>
        /// Gets or sets wether height steps should be randomized or not.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"),
            Description("Should Fly follow Upward/Downward pattern, or random pattern?")]
        public bool IsMovementHeightRandom { get; set; }

        /// <summary>
        /// Gets ors sets the number of steps.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"),
            Description("Number of steps (height values to reach, so number of times to ) there is.")]
        public int HeightSteps { get; set; }

        /// <summary>
        /// Attack delay; 0 to disable; -1 to shoot when finished each step.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"),
            Description("Attack Delay; 0 to disable; -1 to shoot when finished each step.")]
        public float AttackDelay { get; set; }

        /// <summary>
        /// Pause duration before attacking
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"),
            Description("Pause duration before attacking")]
        public float AttackPauseDuration { get; set; }

        /// <summary>
        /// Projectile speed.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"),
            Description("Projectile Speed")]
        public float ProjectileSpeed { get; set; }

        /// <summary>
        /// Template of the projectile used by the Fly
        /// </summary>
        [ActorPath("Projectiles", typeof(Game.Actor.Projectiles.EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"),
            Description("Projectile to spawn")]
        public string ProjectilePath { get; set; }

        /// <summary>
        /// Sound to play when shooting.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Sounds"),
        Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("CrawlerShoot");

        /// <summary>
        /// Attack timer;
        /// </summary>
        protected float _attackTimer;

        /// <summary>
        /// Pause timer between move-attack
        /// </summary>
        protected float _pauseTimer = -1;

        /// <summary>
        /// Indicate whether we are currently moving on the X Axis.
        /// </summary>
        protected bool _isMovingHorizontally;

        /// <summary>
        /// Indicate whether we are currently moving upward..
        /// </summary>
        protected bool _isMovingUp;

        /// <summary>
        /// Last height step that Fly were assigned (index) of.
        /// </summary>
        protected int _currentHeightStep;

        /// <summary>
        /// Current destination
        /// </summary>
        protected Vector2 _currentDestination = Vector2.Zero;

        /// <summary>
        /// Last RANDOM height step that Fly were assigned (index) of.
        /// </summary>
        protected int _lastRandomHeightStep = -1;

        /// <summary>
        /// Creates a new Fly.
        /// </summary>
        public Fly()
        {
            this.MovementSize = new Vector2(16f, 16f);
            this.IsMovementHeightRandom = true;
            this.HeightSteps = 2;
            // -1 makes PostTick start a pause and a shot at the end of every horizontal leg
            // instead of on a timer.
            this.AttackDelay = -1;
            this.AttackPauseDuration = 350f / 1000f;
            this.ProjectileSpeed = 200f;
            this.ProjectilePath = DEFAULT_PROJECTILE_PROJECT_TEMPLATE;
            this.WalkSpeed = 96f;
            this.WalkAcceleration = 1600f;
        }

        public override void Init()
        {
            _canThink = false;

            base.Init();

            _pushback.CanPushbackBeMirrored = false;

            // One projectile of ProjectilePath is pooled up front; AnimationMessageReceived spawns
            // from this pool.
            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 1);
        }

        public override void Reset()
        {
            base.Reset();

            if (base.BodyComponent != null)
            {
                base.BodyComponent.Displacement.ResetSpeed();
                // With no tile collision the fly passes through playfield tiles, and Body is
                // removed from its collision mask.
                base.BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                base.BodyComponent.CollisionMask &= ~CollisionFlag.Body;
                base.BodyComponent.Displacement.Acceleration = Vector3.One * this.WalkAcceleration;
            }

            // A positive AttackDelay is the full wait before the first timed attack.
            _attackTimer = this.AttackDelay;
            // 0 instead of -1 arms the pause branch of Tick: the first Tick drops it below zero
            // and plays Attack at once, so a fly shoots right after a reset.
            this._pauseTimer = 0f;
            _isMovingHorizontally = true;
            _isMovingUp = true;

            // Level = random % (HeightSteps + 1), so 0..HeightSteps. For example, HeightSteps 2
            // and a draw of 7 give level 1, so the destination is (InitialPosition.X ± 16,
            // InitialPosition.Y - 16), since up is negative Y.
            if (this.IsMovementHeightRandom)
            {
                _lastRandomHeightStep = ParisMath.GetRandomInt(this.BehaviorRandomizer) % (HeightSteps + 1);
                _currentDestination = base.InitialPosition.ToVector2() + new Vector2(
                    this.MovementSize.X * (this.IsFacingRight ? +1 : -1),
                    this.MovementSize.Y * (-_lastRandomHeightStep));
            }
            else
            {
                // The first vertical leg goes one MovementSize.Y up, and _currentHeightStep counts
                // the levels reached from 0.
                _currentDestination = base.InitialPosition.ToVector2() + new Vector2(
                    this.MovementSize.X * (this.IsFacingRight ? +1 : -1),
                    this.MovementSize.Y * (_isMovingUp ? -1 : +1));
                _currentHeightStep = 0;
            }

            // This runs after _attackTimer was copied. With AttackDelay 0, neither the timed
            // branch in Tick nor the per-leg branch in PostTick starts a pause.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                this.AttackDelay = 0;
                this.AttackPauseDuration = 0;
            }
        }

        public override void SetNewRandomizersSeed(int seed)
        {
            base.SetNewRandomizersSeed(seed);
            // Redraws the starting level after the base call, so the first destination follows
            // BehaviorRandomizer as it stands after reseeding.
            if (this.IsMovementHeightRandom)
            {
                _lastRandomHeightStep = ParisMath.GetRandomInt(this.BehaviorRandomizer) % (HeightSteps + 1);
                _currentDestination = base.InitialPosition.ToVector2() + new Vector2(
                    this.MovementSize.X * (this.IsFacingRight ? +1 : -1),
                    this.MovementSize.Y * (-_lastRandomHeightStep));
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (!this.IsDead && !this.IsFrozen)
            {
                // A non-negative _pauseTimer means a pause is running; MaxSpeed was zeroed where
                // it began. When it reaches zero Attack plays and the timer stays negative, ending
                // the pause.
                if (_pauseTimer >= 0f)
                {
                    _pauseTimer -= deltaTime;
                    if (_pauseTimer <= 0f)
                    {
                        this.PlayAnimation("Attack", false);
                    }
                    return;
                }

                // While Attack plays, MaxSpeed stays zero and the attack timer is held until
                // AnimationFinished returns to Fly.
                if (base.Animator.CurrentAnimationName == "Attack")
                {
                    return;
                }

                // The sign of MaxSpeed sets direction: negative X when not facing right, negative
                // Y (up) when _isMovingUp.
                if (_isMovingHorizontally)
                {
                    base.BodyComponent.Displacement.MaxSpeed = new Vector3(
                        WalkSpeed * (this.IsFacingRight ? +1 : -1),
                        0, 0);
                }
                else
                {
                    base.BodyComponent.Displacement.MaxSpeed = new Vector3(
                        0,
                        WalkSpeed * (_isMovingUp ? -1 : 1),
                        0);
                }

                // Only a positive delay runs the timer; 0 and -1 skip it, and -1 is handled in
                // PostTick.
                if (this.AttackDelay > 0f)
                {
                    _attackTimer -= deltaTime;

                    if (_attackTimer <= 0f)
                    {
                        // Adding instead of assigning keeps the overshoot: AttackDelay 2 and a
                        // timer at -0.1 give 1.9.
                        _attackTimer += this.AttackDelay;
                        _pauseTimer = this.AttackPauseDuration;
                        base.BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    }
                }
            }


        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);

            // A leg ends once the position passes the destination coordinate. The next destination
            // is built from the previous destination, not the position, so overshoot does not add
            // up across legs.
            if (_isMovingHorizontally)
            {
                if ((this.IsFacingRight && (base.Position2D.X > _currentDestination.X)) ||
                    (!this.IsFacingRight && (base.Position2D.X < _currentDestination.X)))
                {
                    _isMovingHorizontally = false;

                    // In per-leg mode the fly pauses and stops right after the horizontal leg,
                    // before the vertical leg starts.
                    if (this.AttackDelay == -1)
                    {
                        _pauseTimer = this.AttackPauseDuration;
                        base.BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    }
                }
            }
            else
            {
                if ((_isMovingUp && (base.Position2D.Y < _currentDestination.Y)) ||
                   (!_isMovingUp && (base.Position2D.Y > _currentDestination.Y)))
                {
                    _isMovingHorizontally = true;

                    if (this.IsMovementHeightRandom)
                    {
                        int newHeightStep = _lastRandomHeightStep;
                        // Redraws until the level differs from the last one, so each vertical leg
                        // always moves. With HeightSteps 0 the only level is 0, so no redraw is
                        // made.
                        while (HeightSteps > 0 && newHeightStep == _lastRandomHeightStep) { newHeightStep = ParisMath.GetRandomInt(this.BehaviorRandomizer) % (HeightSteps + 1); }

                        // The fly moves up only if the new level is higher. For example, going
                        // from level 2 to 0 with MovementSize.Y 16 moves it 32 units down.
                        _isMovingUp = (newHeightStep > _lastRandomHeightStep);
                        // X advances one step from the previous destination, while Y is set from
                        // InitialPosition.Y, keeping heights on the level grid.
                        _currentDestination = new Vector2(
                            _currentDestination.X + this.MovementSize.X * (this.IsFacingRight ? +1 : -1),
                            base.InitialPosition.Y + this.MovementSize.Y * (-newHeightStep)
                            );

                        _lastRandomHeightStep = newHeightStep;
                    }
                    else
                    {
                        // The counter holds the level just reached. With HeightSteps 2 it goes 1,
                        // 2 (turns down), 1, 0 (turns up), so the fly bounces between levels 0 and
                        // 2.
                        this._currentHeightStep += (_isMovingUp ? +1 : -1);

                        if ((_isMovingUp && _currentHeightStep >= HeightSteps) || (!_isMovingUp && (_currentHeightStep <= 0)))
                        {
                            _isMovingUp = !_isMovingUp;
                        }

                        _currentDestination = _currentDestination + new Vector2(
                            this.MovementSize.X * (this.IsFacingRight ? +1 : -1),
                            this.MovementSize.Y * (_isMovingUp ? -1 : +1)
                            );
                    }
                }
            }

        }

        /// <summary>
        /// Message From animation are handled here.
        /// </summary>
        /// <param name="messageName">Name of the message.</param>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            // Shots happen only on screen; the Shoot message comes from the Attack animation.
            if (messageName == "Shoot" && base.IsVisibleOnScreen)
            {
                AudioManager.Singleton.PlaySound(this.ShootSound);

                EnemyProjectile projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(
                   ProjectilePath,
                    this.GetAnchorPoint(0).ToVector3(), true, true);

                // The projectile flies straight along X: +ProjectileSpeed (200 by default) when
                // not flipped, -200 when HorizontalFlipped.
                projectile.Throw(Vector3.Zero, Vector3.Zero,
                    new Vector3((this.HorizontalFlipped ? -1 : +1), 0, 0) * this.ProjectileSpeed);
            }
        }

        public override void AnimationFinished()
        {
            // Only the end of Attack is handled; going back to Fly lets Tick move the fly again.
            if (base.Animator.CurrentAnimationName == "Attack")
            {
                this.PlayAnimation(this.GetIdleAnimName(), false);
                return;
            }
        }

        public override string GetIdleAnimName()
        {
            return "Fly";
        }

        public override string GetDeathAnimName()
        {
            return this.GetIdleAnimName();
        }
    }
}
