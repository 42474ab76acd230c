/*
 * Drives a stationary javelin-throwing enemy that fires straight horizontal projectiles on a
 * repeating timer. Tick counts the attack timer down only while the enemy is idle (FSM state 0),
 * not hurt, not already in its attack animation, and has a target; when the timer runs out,
 * DoAttack starts the attack animation. The projectile itself is spawned later, when that
 * animation sends a "Shoot" frame message. AnimationFinished then returns the enemy to idle, which
 * reopens the attack gate in Tick.
 */
using Microsoft.Xna.Framework;

using Paris;

using Paris.Engine;
using Paris.Game;
using Paris.Game.Actor;
using Paris.Game.Actor.Projectiles;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Combat;


using Paris.System.FSM;

namespace Paris.Game.Actor
{
    public class GoblinJavelin : Enemy
    {
        /// <summary>
        /// Default projectile template, assigned to ProjectilePath in the constructor and used as
        /// the pool key.
        /// </summary>
        public static string JAVELIN_PROJECTILE_PROJECT_TEMPLATE = @"Projectiles\GoblinJavelinProjectile";

        /// <summary>
        /// Seconds left before the next attack; it can go negative, and DoAttack carries that
        /// overshoot into the next cycle.
        /// </summary>
        protected float _attackTimer;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [global::System.ComponentModel.Category("Instance"),
        global::System.ComponentModel.Description("Additional delay to apply before first attack")]
        public float InitialAttackDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [global::System.ComponentModel.Category("Instance"),
        global::System.ComponentModel.Description("Attack Delay")]
        public float AttackDelay { get; set; }


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category("Class"),
        global::System.ComponentModel.Description("Projectile Speed")]
        public float ProjectileSpeed { get; set; }

        [ActorPath(@"Projectiles", typeof(EnemyProjectile)), GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category("Class"),
        global::System.ComponentModel.Description("Projectile to spawn")]
        public string ProjectilePath { get; set; }


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [global::System.ComponentModel.Category("Instance"),
        global::System.ComponentModel.Description("Should it always face its current target?")]
        public bool AlwaysFaceTarget { get; set; }


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category("Sounds"),
        global::System.ComponentModel.Description("")]
        public SoundID ShootSound { get; set; } = new SoundID(@"FoeGoblinArrowThrow");

        #region Overrides
        public GoblinJavelin() : base()
        {
            // Defaults for a new instance: one throw every 2 seconds, at 200 units per second,
            // always turned toward the target.
            AttackDelay = 2f;
            ProjectilePath = JAVELIN_PROJECTILE_PROJECT_TEMPLATE;
            ProjectileSpeed = 200f;

            AlwaysFaceTarget = true;
        }


        public override void Init()
        {
            // Cleared before base.Init runs, so base initialisation already sees the flag as
            // false.
            _canThink = false;
            base.Init();
            _pushback.CanPushbackBeMirrored = false;

            // Registers a pool of 3 objects for the projectile path, so each "Shoot" message can
            // take a projectile from it with SpawnObject.
            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 3);
        }



        public override void BehaviorReset()
        {
            base.BehaviorReset();

            // Each behaviour reset restarts the countdown from the per-instance initial delay, not
            // from AttackDelay.
            _attackTimer = InitialAttackDelay;

            // Super Key handling
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
			{
				// This overwrites the property itself, so the zero delay stays in place for the
				// rest of this instance's life.
				AttackDelay = 0f;
			}
        }


        /// <summary>
        /// Ticks the game object
        /// </summary>
        /// <param name="deltaTime">Time (in seconds) elapsed since the last update</param>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Attacks only start from the idle state, while not hurt and not already in the attack
            // animation, so one throw cannot cut off another.
            if (!IsInAttackAnim && _fsm.IsInState(0) && !_isHurt)
            {
                _target = GetTarget();

                if (_target != null)
                {
                    // The timer pauses whenever there is no target, so time spent without a target
                    // does not count toward the next throw.
                    _attackTimer -= deltaTime;

                    if (_attackTimer <= 0)
                    {
                        DoAttack();
                    }
                }
            }

            //always face the target
            if(AlwaysFaceTarget)
            {
                // Runs every tick, even while attacking or hurt, and fetches the target again
                // because the attack gate above may have been skipped.
                _target = GetTarget();
                FaceTarget();
            }
        }

        /// <summary>
        /// Will cause the enemy to do it's attack.
        /// </summary>
        protected virtual void DoAttack()
        {
            PlayAnimation(GetAttackAnim(ShieldHeight.None), false);

            // Adds the delay instead of assigning it, so overshoot is kept. For example, a timer
            // at -0.1 with AttackDelay 2 becomes 1.9. With a zero delay the timer stays at or
            // below zero, so the next throw begins as soon as the enemy is back in idle.
            _attackTimer = _attackTimer + AttackDelay;
        }
        #endregion
  
        /// <summary>
        /// Any strings sent via the animation msg frame will
        /// be sent to this GameObject via this function
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            // A projectile is spawned only while the enemy is on screen, so off-screen "Shoot"
            // frames do nothing.
            if(messageName == @"Shoot" && IsVisibleOnScreen)
			{
                AudioManager.Singleton.PlaySound(ShootSound);

                EnemyProjectile proj = GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, GetAnchorPoint(0).ToVector3()) as EnemyProjectile;

                // The throw is purely horizontal. With HorizontalFlipped set and a speed of 200,
                // the velocity is (-200, 0, 0).
                Vector3 dir = Vector3.Right * (HorizontalFlipped ? -1 : 1);
                proj.Throw(Vector3.Zero, Vector3.Zero, dir * ProjectileSpeed);
			}
        }


        /// <summary>
        /// The  Play() animation has finished
        /// </summary>
        public override void AnimationFinished()
        {
            // Base AnimationFinished is not called. Only the end of the attack animation is
            // handled, by switching back to the idle animation.
            if(Animator.CurrentAnimationName == GetAttackAnim(ShieldHeight.None))
			{
                PlayAnimation(GetIdleAnimName());
            }
        }

        /// <summary>
        /// Determines if the enemy is currently in the middle of an attack animation.
        /// </summary>
        protected virtual bool IsInAttackAnim
        {
            get
            {
                // Compares animation names, so the attack is in progress for as long as the attack
                // animation is the current one.
                return Animator.CurrentAnimationName == GetAttackAnim(ShieldHeight.None);
            }
        }
    }
}
