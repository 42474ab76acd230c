/*
 * Runs a walking enemy that turns at walls, can stop for a set time at each "StepEnd" animation
 * message, and swings when a target it faces comes within reach. Tick does most of the work: it
 * ends step pauses, clears mirrored pushback, turns on playfield collision and starts the Attack.
 * The Direction setter, the step pause and the attack share horizontal MaxSpeed. Each one zeroes
 * it or rebuilds it as WalkSpeed * Direction, and the Y component is kept throughout.
 */
namespace Paris.Game.Actor
{
    using Engine;
    using Engine.System;
    using Game.Combat;
    using Math = global::System.Math;
    using global::System.ComponentModel;
    using Microsoft.Xna.Framework;
    using Damage;

    /// <summary>
    /// Deprived but standard enemy
    /// </summary>
    public class Deprived : Enemy
    {
        #region Attributes
        /// <summary>
        /// Step pause duration
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Duration of the pause taken each step (if > 0 and if messages are set properly in animations)")]
        public float StepPauseDuration
        {
            get;
            set;
        }
        #endregion Attributes

        /// <summary>
        /// Timer for a step pause
        /// </summary>
        private float _stepPauseTimer;

        /// <summary>
        /// Initializes the actor.
        /// </summary>
        public Deprived()
            : base()
        {
            // At 0 the step pause is disabled, because AnimationMessageReceived requires a
            // positive duration.
            StepPauseDuration = 0f;
        }

        #region Properties
        /// <summary>
        /// Direction state (-1 == left, 1 == right)
        /// </summary>
        private float _direction = -1;
        public float Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;

                // During a step pause the new direction is stored but speed stays zero, and Tick
                // applies it when the pause ends. Direction -1 gives MaxSpeed.X = -WalkSpeed.
                if (BodyComponent != null && _stepPauseTimer <= 0f)
                {
                    BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * _direction, BodyComponent.Displacement.MaxSpeed.Y, 0);
                }

                HorizontalFlipped = Direction < 0;
            }
        }
        #endregion Properties

        /// <summary>
        /// Can be staggered
        /// </summary>
        public override bool CanBeStaggered
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Initializes the enemy
        /// </summary>
        public override void Init()
        {
            _canThink = false;
            base.Init();
        }

        /// <summary>
        /// Resets the behavior to the initial instance state
        /// </summary>
        public override void BehaviorReset()
        {
            base.BehaviorReset();

            if (BodyComponent != null)
            {
                // Only the X acceleration is replaced; Y is kept.
                BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, BodyComponent.Displacement.Acceleration.Y, 0);
            }

            // This goes through the setter for speed and flip. The timer is cleared only
            // afterwards, so a step pause still running at reset makes the setter skip the speed.
            Direction = Animator.HorizontalValue;
            _stepPauseTimer = 0f;

            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                StepPauseDuration = 0f;
            }
        }

        /// <summary>
        /// Animation Finished callback
        /// </summary>
        public override void AnimationFinished()
        {
            // GetIdleAnimName returns the walk animation, so finishing Attack resumes walking.
            // Speed is restored here unless a mirrored pushback is pending; Tick restores it once
            // horizontal speed reaches 0.
            if (Animator.CurrentAnimationName == "Attack")
            {
                PlayAnimation(GetIdleAnimName(), false);

                if (!_pushback.WasPushbackMirrored)
                {
                    BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * Direction, BodyComponent.Displacement.MaxSpeed.Y, 0);
                }
            }
        }

        /// <summary>
        /// Animation message received callback
        /// </summary>
        /// <param name="messageName">the message received</param>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            // Multiplying by UnitY zeroes only X, so the vertical speed limit survives while the
            // animator is frozen.
            if (messageName == "StepEnd" && StepPauseDuration > 0f)
            {
                _stepPauseTimer = StepPauseDuration;
                Animator.Paused = true;
                BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;
            }
        }

        /// <summary>
        /// Tick method
        /// </summary>
        /// <param name="deltaTime">Time elapsed since last frame, in seconds</param>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (_stepPauseTimer > 0f)
            {
                _stepPauseTimer -= deltaTime;

                // The pause also ends early when another animation has replaced walking. Speed is
                // restored only if still walking, so a stop set by Attack is left alone.
                if (_stepPauseTimer <= 0f || Animator.CurrentAnimationName != GetWalkAnimName())
                {
                    Animator.Paused = false;

                    if (Animator.CurrentAnimationName == GetWalkAnimName())
                    {
                        BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * Direction, BodyComponent.Displacement.MaxSpeed.Y, 0);
                    }
                }
            }

            // This is skipped while attacking, because AnimationFinished handles the return from
            // Attack.
            if (Animator.CurrentAnimationName != "Attack" && BodyComponent != null)
            {
                if (_pushback.WasPushbackMirrored && BodyComponent.Displacement.Speed.X == 0)
                {
                    _pushback.ResetMirroredPushback();
                    BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * Direction, BodyComponent.Displacement.MaxSpeed.Y, 0);
                }

                if (CanDoBehavior())
                {
                    // The collision sign picks the direction. X collision -3 with Direction 1
                    // gives -1, so Direction becomes -1, while 0 (no contact) leaves it unchanged.
                    float collX = Math.Sign(BodyComponent.PlayfieldCollision.X);

                    if (collX != 0 && collX != Direction)
                    {
                        Direction = collX;
                    }

                    // An attack needs FSM state 0, no hurt, and a living target it faces that the
                    // high weapon attack can reach.
                    if (_fsm.IsInState((byte)0) && !_isHurt)
                    {
                        _target = GetTarget();

                        if (_target != null && !_target.IsDead && IsFacing(_target))
                        {

                            AttackStats attack = GetWeaponAttack(ShieldHeight.High);

                            if (CanAttackReachTarget(attack))
                            {
                                // Horizontal speed is zeroed before Attack starts, and the attack
                                // is refreshed so it can hit anew.
                                BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;

                                PlayAnimation("Attack", false);
                                _weaponDamageInfo.RefreshAttack(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the idle animation name.
        /// </summary>
        /// <returns>The name of the idle animation</returns>
        public override string GetIdleAnimName()
        {
            // Idle and walk share one animation, so going idle after Attack keeps the walk cycle
            // and its StepEnd messages.
            return GetWalkAnimName();
        }

        /// <summary>
        /// Get the death animation ID
        /// </summary>
        /// <returns>The collection's ID</returns>
        public override string GetDeathAnimName()
        {
            // Death reuses the staggered animation's ID.
            return GetStaggeredAnim().ID;
        }
    }
}
