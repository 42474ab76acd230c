/*
 * Base class for projectiles that are drawn by the Animator: it binds palette and animation IDs to
 * that animator, builds the damage info, and orients the sprite on throw and on impact. Init must
 * run before the state methods, because it sets the Source of each ID and creates _damageInfo,
 * which Reset then refreshes. Throw sets the flight rotation and flip. OnHitTarget and OnHitWall
 * re-aim the sprite for the hit effect. The FSM's idle state plays ActiveAnimation. The dead state
 * plays DeathAnimation, then an optional PostDeathAnimation, and sets _dead once they are done.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine.Physic;
using Paris.Damage;
using Paris.Game.System;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.System;
using Paris.Engine.Context;
using Paris.Engine.Messaging;
using Paris.Engine.Gameplay;
using Paris.Engine.Types;
using Paris.Game.Combat;
using Paris.Game.Recorder;
using Paris.System.FSM;
using Paris.Engine.Scene;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.System.Input;

namespace Paris.Game.Actor.Projectiles
{
    public abstract class AnimatedProjectile : Projectile
    {
        /// <summary>
        /// Backing fields stay separate so the setters below can push changes into the Animator as
        /// well as storing them.
        /// </summary>
        protected AnimationID _activeAnimation = new AnimationID();
        protected AnimationTextureID _defaultPalette = new AnimationTextureID();
        protected Vector3 _animationOffset = Vector3.Zero;

        [GameObjectAttributes( GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("")]
        public bool RotateHitEffect { get; set; } = true;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("")]
        public float InitialRotation { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("")]
        public float InitialRotationHitEffect { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("")]
        public bool RotateOnThrow { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Damage")]
        public float Damage { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Damage Type")]
        public Paris.Game.System.WeaponType DamageType { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Pushback. -1 to use the default value from Game Settings.")]
        public float Pushback { get; set; } = -1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Active animation")]
        public AnimationID ActiveAnimation
        {
            get { return _activeAnimation; }
            set
            {
                _activeAnimation = value;
                // At runtime the animation is applied when the idle state initializes; the editor
                // has no running FSM, so it previews the change here.
                if (ContextManager.Singleton.EditorMode)
                {
                    Animator.CurrentAnimationID = _activeAnimation.GetAnimID();
                }
            }
        }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Death animation")]
        public AnimationID DeathAnimation { get; set; } = new AnimationID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Amount of time the projectile will loop playing the Death animation before becoming inactive; 0 means just play & wait for anim to finish.")]
        public float DeathDuration { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Post-death animation")]
        public AnimationID PostDeathAnimation { get; set; } = new AnimationID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("")]
        public bool StopAnimationForBlinkOnDeath { get; set; } = true;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Palette used for this projectile")]
        public AnimationTextureID DefaultPalette
        {
            get { return _defaultPalette; }
            set
            {
                _defaultPalette = value;
                // Unlike ActiveAnimation, the palette is pushed to the Animator whether or not the
                // editor is running.
                Animator.CurrentAnimationTextureID = value.GetTextureID();
            }
        }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("")]
        public bool CanBeBlocked { get; set; } = true;

        public override Vector3 AnimationOffset
        {
            // Always zero after Reset; derived classes can change the field to shift the sprite.
            get { return _animationOffset; }
        }

        public override void Init()
        {
            base.Init();

            // Each ID object gets this Animator as its Source before any state method calls
            // GetAnimID or GetTextureID on it.
            DefaultPalette.Source = Animator;
            ActiveAnimation.Source = Animator;
            DeathAnimation.Source = Animator;
            PostDeathAnimation.Source = Animator;

            // The damage info is built from the editor-set Damage and DamageType, so changes to
            // them after Init do not reach it.
            _damageInfo = new DamageInfoEx(this, Damage, DamageType);
            // Only a positive Pushback overrides the default: the -1 default and 0 both leave the
            // DamageInfoEx value unchanged.
            if (Pushback > 0f)
            {
                _damageInfo.PushbackImpulse = Pushback;
            }
            _damageInfo.CanBeBlocked = CanBeBlocked;
        }

        #region Abstract Methods
        public override void Reset()
        {
            base.Reset();
            if (BodyComponent != null)
            {
                // Restores the collision mask on reuse; WizardProjectile overrides it again after
                // this call.
                BodyComponent.CollisionMask = CollisionFlag.Case;
            }

            Animator.CurrentAnimationTextureID = DefaultPalette.GetTextureID();
            _animationOffset = Vector3.Zero;

            // Null-conditional because Reset can run before Init has created _damageInfo.
            _damageInfo?.RefreshAttack();
        }

        public override void Throw(Vector3 acceleration, Vector3 speed, Vector3 maxSpeed)
        {
            base.Throw(acceleration, speed, maxSpeed);
            // Rotation starts from InitialRotation in degrees. With RotateOnThrow it also adds the
            // angle of maxSpeed; for example, 0° plus a straight-down max speed gives the angle of
            // (0, 1, 0).
            Animator.Rotation = ParisMath.DegreeToRadian(InitialRotation);
            if (RotateOnThrow)
            {
                Animator.Rotation += ParisMath.Angle(maxSpeed);
            }
            if (CanFlip)
            {
                // Uses the body's MaxSpeed after base.Throw has applied it, so a leftward throw
                // (negative X) flips the sprite.
                HorizontalFlipped = BodyComponent.Displacement.MaxSpeed.X < 0;
            }
        }

        protected override void OnHitTarget(AttackResult attackResult)
        {
            base.OnHitTarget(attackResult);

            // Flips are cleared because the direction is then encoded only in the rotation,
            // starting from InitialRotationHitEffect.
            if (RotateHitEffect && attackResult != null && attackResult.Victim != null)
            {
                HorizontalFlipped = false;
                VerticalFlipped = false;
                Animator.Rotation = ParisMath.DegreeToRadian(InitialRotationHitEffect);
                // When vertical speed is larger, the effect turns ±90°: a victim with a larger Y
                // gives -90°. Otherwise a victim with a larger X gives 180° and a smaller X leaves
                // the base rotation.
                if (Math.Abs(BodyComponent.Displacement.Speed.Y) > Math.Abs(BodyComponent.Displacement.Speed.X))
                {
                    Animator.Rotation += attackResult.Victim.Position.Y > Position.Y ? -ParisMath.Deg90Rad : ParisMath.Deg90Rad;
                }
                else
                {
                    Animator.Rotation += attackResult.Victim.Position.X > Position.X ? ParisMath.Deg180Rad : 0f;
                }
            }
        }

        protected override void OnHitWall()
        {
            base.OnHitWall();

            if (RotateHitEffect)
            {
                HorizontalFlipped = false;
                VerticalFlipped = false;
                Animator.Rotation = ParisMath.DegreeToRadian(InitialRotationHitEffect);
                // The dominant axis of the playfield collision picks the facing. Dominant X:
                // positive gives 0° and negative gives 180°. Dominant Y: positive gives 90° and
                // negative gives 270°.
                if (Math.Abs(BodyComponent.PlayfieldCollision.X) > Math.Abs(BodyComponent.PlayfieldCollision.Y))
                {
                    Animator.Rotation += BodyComponent.PlayfieldCollision.X > 0 ? 0 : ParisMath.Deg180Rad;
                }
                else
                {
                    Animator.Rotation += BodyComponent.PlayfieldCollision.Y > 0 ? ParisMath.Deg90Rad : ParisMath.Deg180Rad + ParisMath.Deg90Rad;
                }
            }
        }
        #endregion

        #region State Methods

        public override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Initialize:
                    // Applied on entering idle so that a pooled projectile starts its flight
                    // animation again after Reset.
                    if (ActiveAnimation != null)
                    {
                        Animator.CurrentAnimationID = ActiveAnimation.GetAnimID();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Seconds spent in the dead state; cleared on Initialize and advanced only while
        /// BlinkOnDeath is off.
        /// </summary>
        protected float _deathTimer = 0;
        public override void StateDead(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDead(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Initialize:
                    // With no death animation the sprite is hidden, and Execute then relies on
                    // DeathDuration or Animator.Finished.
                    if (DeathAnimation.IsEmpty)
                    {
                        Animator.Visible = false;
                    }
                    else
                    {
                        Animator.CurrentAnimationID = DeathAnimation.GetAnimID();
                    }

                    if (StopAnimationForBlinkOnDeath && BlinkOnDeath)
                    {
                        // Freezes the current frame while blinking; when BlinkOnDeath is set,
                        // Execute below does nothing in this method.
                        Animator.Paused = true;
                    }

                    _deathTimer = 0;

                    break;
                case FSM.StateStep.Execute:
                    if (!BlinkOnDeath)
                    {
                        _deathTimer += deltaTime;
                        // First phase: the death animation (or none) is playing. With
                        // DeathDuration 0.5 and 60 ticks per second, the timer reaches 0.5 after
                        // about 30 ticks. With DeathDuration 0, it waits until the animation
                        // finishes.
                        if (DeathAnimation.IsEmpty || Animator.CurrentAnimationID == DeathAnimation.GetAnimID())
                        {
                            if (((DeathDuration <= 0) && Animator.Finished)
                                || ((DeathDuration > 0) && (_deathTimer >= DeathDuration)))
                            {
                                if (!PostDeathAnimation.IsEmpty)
                                {
                                    Animator.CurrentAnimationID = PostDeathAnimation.GetAnimID();
                                }
                                else
                                {
                                    _dead = true;
                                }                                
                            }
                        }
                        else if (!PostDeathAnimation.IsEmpty || Animator.CurrentAnimationID == PostDeathAnimation.GetAnimID())
                        {
                            if (Animator.Finished)
                            {
                                _dead = true;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
