using System.ComponentModel;

using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Engine.Scene;

using Paris.Game.Combat;
using Paris.Game.Actor.Projectiles;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Knife goblin that follows AttackPattern. Each DoAttack runs the next entry, either a jump
    /// throw or a ground throw, with SUB_ATTACK_DELAY between entries.
    /// </summary>
    public class GoblinKnife : GoblinJavelin
    {
        /// <summary>
        /// Projetile template to use.
        /// </summary>
        private static string KNIFE_PROJECTILE_PROJECT_TEMPLATE = "Projectiles\\GoblinKnifeProjectile";

        /// <summary>
        /// Délai de l'attaque suivante
        /// </summary>
        private static float SUB_ATTACK_DELAY = 0.4f;

        /// <summary>
        /// Gets or sets the horizontal speed during attack jump.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"),
            Description("Jump impulse speed. See also FallAcceleration.")]
        public float JumpSpeed { get; set; }

        /// <summary>
        /// Gets or sets the patternt
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"),
            Description("")]
        public AttackPatternType AttackPattern { get; set; }

        /// <summary>
        /// Represents a type of attack for the pattern types
        /// </summary>
        private enum AttackType
        {
            /// <summary>
            /// The values index the inner arrays of AttackPatterns.
            /// </summary>
            Jump = 0,
            Ground
        }

        /// <summary>
        /// Represents attack patterns with sub attacks
        /// </summary>
        private AttackType[][] AttackPatterns = new AttackType[][]
        {
            new AttackType[] { AttackType.Jump },
            new AttackType[] { AttackType.Jump, AttackType.Ground, AttackType.Jump },
            new AttackType[] { AttackType.Ground }
        };

        /// <summary>
        /// Represents the available enum value
        /// </summary>
        public enum AttackPatternType
        {
            /// <summary>
            /// From ground, Up
            /// </summary>
            UpOnly = 0,

            /// <summary>
            /// From ground, Up, Ground, Up.
            /// </summary>
            UpDownUp,

            /// <summary>
            /// From ground, Ground
            /// </summary>
            DownOnly,

            /// <summary>
            /// Internal use.
            /// </summary>
            [Browsable(false)]
            Count,
        }

        /// <summary>
        /// Gets or sets the sound to play when jumping.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Sounds"),
                Description("")]
        public SoundID JumpSound { get; set; } = new SoundID("SquireJump");

        /// <summary>
        /// the index of current step to play
        /// </summary>
        private int _attackPatternStep;


        /// <summary>
        /// Create a new GoblinKnife.
        /// </summary>
        public GoblinKnife()
        {
            this.JumpSpeed = 275f;
            this.AttackPattern = AttackPatternType.UpDownUp;
            this.ProjectilePath = KNIFE_PROJECTILE_PROJECT_TEMPLATE;
        }

        public override void Reset()
        {
            base.Reset();

            _attackPatternStep = 0;

            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                this.AttackDelay = 0;
            }
        }


        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (base.Animator.Finished)
            {
                // The jump impulse is applied only when the wind-up animation ends. Speed is
                // negative Y, which is upward, and "Attack" plays at double speed during the rise.
                if (base.Animator.CurrentAnimationName == "Anticjump")
                {
                    base.BodyComponent.Displacement.Speed = base.BodyComponent.Displacement.Speed.WithY(-this.JumpSpeed);
                    this.PlayAnimation("Attack", false);
                    base.Animator.PlaySpeed = 2f;
                    if (base.IsVisibleOnScreen)
                    {
                        AudioManager.Singleton.PlaySound(this.JumpSound);
                    }
                    return;
                }

                // If the throw finishes in the air, "Jumpdown" continues the fall.
                if (base.Animator.CurrentAnimationName == "Attack")
                {
                    this.PlayAnimation("Jumpdown", false);
                    base.Animator.PlaySpeed = 1f;
                    return;
                }
            }

            // Landing takes priority over the airborne animations, and an "Attack" that is still
            // running is cut short on touchdown. This check comes after the Finished branch, so a
            // jump that has just started is not cancelled in the same tick.
            if (IsOnGround)
            {
                if (base.Animator.CurrentAnimationName == "Jumpdown"
                    || base.Animator.CurrentAnimationName == "Attack")
                {
                    this.PlayAnimation("Land", false);
                    base.Animator.PlaySpeed = 1f;
                    return;
                }
            }

            if (base.Animator.Finished && base.Animator.CurrentAnimationName == "Land")
            {
                PlayAnimation(this.GetIdleAnimName(), false);
            }
        }

        protected override void DoAttack()
        {
            base.DoAttack();

            // The outer index comes from AttackPattern, so the rows must stay in the same order as
            // AttackPatternType. Count has no row, and using it would go past the end. A Ground
            // entry leaves the animation to base.DoAttack.
            if (this.AttackPatterns[(int)this.AttackPattern][_attackPatternStep] == AttackType.Jump)
            {
                this.PlayAnimation("Anticjump", false);
                base.Animator.PlaySpeed = 1f;
            }

            // While entries remain, the next attack is queued after 0.4 s. After the last entry
            // the step index wraps to 0, and the timer set by base.DoAttack is left as it is.
            _attackPatternStep++;

            if (_attackPatternStep < this.AttackPatterns[(int)this.AttackPattern].Length)
            {
                _attackTimer = GoblinKnife.SUB_ATTACK_DELAY;
            }
            else
            {
                _attackPatternStep = 0;
                return;
            }

        }

        /// <summary>
        /// The jump throw's wind-up, throw and fall count as attack animations, as the base ground throw does.
        /// </summary>
        protected override bool IsInAttackAnim
        {
            get
            {
                return base.IsInAttackAnim
                || base.Animator.CurrentAnimationName == "Anticjump"
                || base.Animator.CurrentAnimationName == "Attack"
                || base.Animator.CurrentAnimationName == "Jumpdown";
            }
        }
        

        /// <summary>
        /// The only attack animation from the base class is the ground throw, whatever the shield
        /// height. The jump throw uses "Attack" instead.
        /// </summary>
        public override string GetAttackAnim(ShieldHeight attackHeight)
        {
            return "Attackground";
        }

    }
}
