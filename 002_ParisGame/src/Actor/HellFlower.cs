/*
 * Drives a stationary enemy that fires two mirrored fans of curving projectiles. Reset turns off
 * displacement and loads InitialDelay into the attack timer. Tick counts that timer down only
 * while the flower is idle, unhurt, on screen and has a target. At zero it plays Attack and
 * reloads AttackDelay. The Attack animation's Shoot message spawns 2 × ProjectileNumberOfEachSide
 * pooled CurveProjectiles, and AnimationFinished goes back to idle so the countdown can resume.
 */
using System;
using System.ComponentModel;

using Microsoft.Xna.Framework;

using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Scene;

using Paris.Game.Actor.Projectiles;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Defines a simple HellFlower ennemy.
    /// </summary>
    public class HellFlower : Enemy
    {
        /// <summary>
        /// Attack timer;
        /// </summary>
        protected float _attackTimer;

        protected bool _faceUpOnStart = true;

        /// <summary>
        /// Gets or sets the start angle of the first projectile of each side.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"),
            Description("Start Angle of the first projectile for each side")]
        public float ProjectileStartAngle { get; set; }

        /// <summary>
        /// Gets or sets the delta angle between projectile of each side.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"),
            Description("Delta Angle of the first projectile for each side")]
        public float ProjectileDeltaAngle { get; set; }

        /// <summary>
        /// Gets or sets the horizontal acceleration of projectiles.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"),
            Description("Delta Angle of the first projectile for each side")]
        public float ProjectileAccelerationX { get; set; }

        /// <summary>
        /// Gets or sets the vertical acceleration of projectiles.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"),
            Description("Delta Angle of the first projectile for each side")]
        public float ProjectileAccelerationY { get; set; }

        /// <summary>
        /// Gets or sets the movement speed of projectiles.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"),
            Description("Delta Angle of the first projectile for each side")]
        public float ProjectileMoveSpeed { get; set; }

        /// <summary>
        /// Gets or sets the number of projectile for each side.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"),
            Description("Number of projectile for each side (min:1, max:4)")]
        public int ProjectileNumberOfEachSide { get; set; }

        /// <summary>
        /// Gets or sets the initial delay
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"),
            Description("Initial Delay")]
        public float InitialDelay { get; set; }

        /// <summary>
        /// Gets or sets the attack delay.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"),
            Description("Attack Delay")]
        public float AttackDelay { get; set; }

        /// <summary>
        /// Sound to play when shooting.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Sounds"),
        Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("FoeHellFlowerAttack");

        /// <summary>
        /// Create a new HellFlower.
        /// </summary>
        public HellFlower()
        {
            // With InitialDelay 0, the first qualifying Tick drives the timer below zero and
            // attacks at once.
            this.InitialDelay = 0f;
            this.AttackDelay = 5f;
            this.ProjectileNumberOfEachSide = 2;
            // These defaults give angles of 80 and 70 degrees on one side and 100 and 110 on the
            // other.
            this.ProjectileStartAngle = 80f;
            this.ProjectileDeltaAngle = 10f;
            this.ProjectileAccelerationX = 1f;
            this.ProjectileAccelerationY = 1.5f;
            this.ProjectileMoveSpeed = 5f;
        }

        public override void Init()
        {
            _canThink = false;

            base.Init();

            _pushback.CanPushbackBeMirrored = false;

            // Eight pooled projectiles cover the largest volley, 4 per side.
            GameObjectPoolManager.Singleton.AddPool(CurveProjectile.PROJECT_TEMPLATE, 8);
        }


        public override void Reset()
        {
            base.Reset();

            if (base.BodyComponent != null)
            {
                base.BodyComponent.Displacement.ResetSpeed();
                // With displacement off, the flower stays where it was placed.
                base.BodyComponent.Displacement.Enabled = false;
            }

            _attackTimer = this.InitialDelay;

            // With AttackDelay 0, a new Attack starts on the first qualifying Tick after each one
            // ends.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                this.AttackDelay = 0;
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // The timer is frozen while Attack plays, so AttackDelay measures the gap from the end
            // of one attack to the start of the next.
            if (base.Animator.CurrentAnimationName == "Attack")
            {
                return;
            }

            if (this._fsm.IsInState((byte)CharacterStates.Idle) && !_isHurt)
            {
                if (base.IsVisibleOnScreen)
                {
                    // This assigns base._target as a side effect; a null target pauses the
                    // countdown without resetting it.
                    if ((base._target = GetTarget()) != null)
                    {
                        _attackTimer -= deltaTime;

                        if (_attackTimer <= 0f)
                        {
                            this.PlayAnimation("Attack", false);
                            _attackTimer = this.AttackDelay;
                        }
                    }
                }
            }
        }

        public override void AnimationMessageReceived(string messageName)
        {
            // In editor mode the message is dropped before the base class sees it, so nothing
            // spawns.
            if (ContextManager.Singleton.EditorMode) { return; }

            base.AnimationMessageReceived(messageName);

            if (messageName == "Shoot")
            {
                
                AudioManager.Singleton.PlaySound(this.ShootSound);

                // Clamps to 1..4 and writes the value back to the property, keeping each volley
                // within the 8 pooled projectiles.
                if (this.ProjectileNumberOfEachSide <= 1) { this.ProjectileNumberOfEachSide = 1; }
                if (this.ProjectileNumberOfEachSide >= 4) { this.ProjectileNumberOfEachSide = 4; }

                int index = 0;
                Vector3 anchor = this.GetAnchorPoint(0).ToVector3();
                while (index < this.ProjectileNumberOfEachSide * 2)
                {
                    CurveProjectile projectile = (CurveProjectile)GameObjectPoolManager.Singleton.SpawnObject(CurveProjectile.PROJECT_TEMPLATE,
                        anchor,
                        true, true);

                    // Indices below N form one fan at StartAngle - index × Delta. The rest mirror
                    // it about 90 degrees at 180 - StartAngle + (index - N) × Delta. With 80, 10
                    // and N 2 this gives 80, 70, 100 and 110 degrees, converted to radians.
                    double radAngle = (
                        (index < this.ProjectileNumberOfEachSide) ?
                        ((double)(this.ProjectileStartAngle - index * this.ProjectileDeltaAngle))
                        : (
                            (double)(
                                180f - this.ProjectileStartAngle + (index - this.ProjectileNumberOfEachSide) * this.ProjectileDeltaAngle)
                            )
                        ) * Math.PI / 180d;


                    projectile.CurveThrow(
                        anchor,
                        radAngle,
                        this.ProjectileMoveSpeed,
                        this.ProjectileAccelerationX,
                        this.ProjectileAccelerationY);

                    index++;
                }
            }

            return;
        }

        public override void AnimationFinished()
        {
            // Returning to idle only after Attack lets Tick leave its early return and run the
            // timer again.
            if (base.Animator.CurrentAnimationName == "Attack")
            {
                this.PlayAnimation(this.GetIdleAnimName(), false);
            }
        }
    }
}
