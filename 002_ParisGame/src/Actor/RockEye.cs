/*
 * A crawling enemy that walks along platforms and turns around when it runs into a collision. It
 * periodically plays an attack animation whose Shoot message fires a pooled projectile along
 * negative Y. A whip hit while it crawls flips it over instead of dealing damage, and in the
 * Flipped state it stops moving and ends on a Vulnerable animation. Reset puts it back into Crawl
 * with its shot timer reloaded, and animation callbacks drive both the firing and the return to
 * walking.
 */
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Game.Actor.Obstacle;
using Paris.Game.Actor.Projectiles;
using Paris.Game.System;
using Paris.System.FSM;
using System;
using System.ComponentModel;

namespace Paris.Game.Actor
{
    public class RockEye : Enemy
    {
        protected enum RockEyeStates
        {
            /// <summary>
            /// Custom state ids start at EnemyStates.Count so they follow the base enemy states
            /// without overlapping them.
            /// </summary>
            Crawl = (int)EnemyStates.Count,
            Flipped,
            Count
        }

        private static string DEFAULT_PROJECTILE_PROJECT_TEMPLATE =  "Projectiles\\RockEyeProjectile";

        #region Editor Properties

        /// <summary>
        /// Projectile to spawn
        /// </summary>
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Projectile to spawn")]
        public string ProjectilePath { get; set; } = DEFAULT_PROJECTILE_PROJECT_TEMPLATE;

        /// <summary>
        /// Shoot sound
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Sounds"), Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("CrawlerShoot");

        #region Instance
        /// <summary>
        /// Shoot Delay
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Shoot Delay")]
        public float ShootDelay { get; set; }

        /// <summary>
        /// Initial Shoot Delay
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Instance"), Description("Initial Shoot Delay")]
        public float InitialShootDelay { get; set; }

        /// <summary>
        /// Projectile Speed
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Projectile Speed")]
        public float ProjectileSpeed { get; set; }

        #endregion // Instance
        #endregion // Editor Properties


        #region Static Fields
        private static readonly Vector3 ProjectileSpawnOffset = new Vector3(0,-8,0);
        #endregion // Static Fields

        /// <summary>
        /// Seconds left until the next attack animation: InitialShootDelay on reset, then reloaded
        /// by ShootDelay after each attempt.
        /// </summary>
        protected float _attackTimer;

        /// <summary>
        /// True when the last walk animation picked was the blink variant, so a blink is never
        /// picked twice in a row.
        /// </summary>
        protected bool _hasPlayedBlink;

        private AnimationID _flipAnim = new AnimationID("Flip");

        #region  implementation

        public RockEye()
        {
            InitialShootDelay = 0.0f;
            ShootDelay = 2;
            ProjectileSpeed = 200;
        }

        public override void Init()
        {
            _canThink = false;
            // The flip id is bound to the animator here so StateFlipped can compare it against the
            // current animation id.
            _flipAnim.Source = Animator;
            base.Init();
            _pushback.CanPushbackBeMirrored = false;
            // Registers a pool of one projectile for ProjectilePath ahead of the first Shoot
            // message.
            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 1);
        }

        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateCrawl));
            _fsm.AddState(new FSM.State(StateFlipped));
        }

        public override void Reset()
        {
            base.Reset();
            _attackTimer = InitialShootDelay;

            if (BodyComponent != null)
            {
                BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, BodyComponent.Displacement.Acceleration.Y, 0);
                // Sets the crawl acceleration and a walk max speed whose X sign follows the
                // current facing, keeping the existing Y components.
                BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0), IsFacingRight);
            }


            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                // This writes the property itself, so ShootDelay stays 0 on later resets as well,
                // and the timer check in StateCrawl then passes on every update.
                ShootDelay = 0;
            }

            _fsm.SetState((byte)RockEyeStates.Crawl);
        }

        public override bool Hurt(DamageInfo damageInfo)
        {
            var wDamageInfo = (damageInfo as DamageInfoEx);

            // A whip hit while not flipped reports true whatever base.Hurt returns; DoHurt turns
            // it into a flip with zero damage.
            if(!_fsm.IsInState((byte)RockEyeStates.Flipped) && wDamageInfo.DamageType == WeaponType.Whip)
            {
                base.Hurt(damageInfo);
                return true;
            }

            return base.Hurt(damageInfo);
        }

        protected override void DoHurt(DamageInfo dmg, int effectiveDamage)
        {
            int newEffectiveDamage = effectiveDamage;
            var wDamageInfo = (dmg as DamageInfoEx);

            // Example: crawling and hit by a whip for 3 damage, the state changes to Flipped and
            // base.DoHurt receives 0. Once flipped, whip hits pass their damage through unchanged.
            if (!_fsm.IsInState((byte)RockEyeStates.Flipped) && wDamageInfo.DamageType == WeaponType.Whip)
            {
                _fsm.ChangeState((byte)RockEyeStates.Flipped);
                newEffectiveDamage = 0;
            }

            base.DoHurt(dmg, newEffectiveDamage);
        }

        protected override bool ProcessSpecialBlock(DamageInfoEx damageInfoEx)
        {
            // Damage owned by Spikes returns false at once. Any other hit that is neither a down
            // attack nor a whip returns true without consulting base, so only down attacks and
            // whips reach base.ProcessSpecialBlock.
            if (damageInfoEx.Owner is Spikes)
                return false;
            return ((!damageInfoEx.IsDownAttack && damageInfoEx.DamageType != WeaponType.Whip) || base.ProcessSpecialBlock(damageInfoEx));
        }

        #endregion

        #region Animations
        public override string GetIdleAnimName()
        {
            return GetWalkAnimName(true);
        }

        public override string GetWalkAnimName(bool isForward = true)
        {
            // When the previous pick was not a blink there is a 25% chance of Walkblink. Any other
            // call clears the flag and returns the base walk animation.
            if (!_hasPlayedBlink && 0.25 > ParisMath.GetRandom())
            {
                _hasPlayedBlink = true;
                return "Walkblink";
            }
            else
            {
                _hasPlayedBlink = false;
                return base.GetWalkAnimName(isForward);
            }
        }

        public override string GetDeathAnimName()
        {
            return GetWalkAnimName(true);
        }
        #endregion Animations


        #region FSM States
        public void StateCrawl(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayAnimation(GetWalkAnimName());
                    break;

                case FSM.StateStep.Update:
                    if (CanDoBehavior())
                    {
                        // Restarting the walk animation when it ends rolls the blink chance again
                        // each cycle.
                        if (Animator.Finished)
                            PlayAnimation(GetWalkAnimName());

                        // if the collision layer is different, flip!
                        var platformCollision = Math.Sign(BodyComponent.PlayfieldCollision.X);
                        // A non-zero playfield collision whose sign disagrees with the current max
                        // speed means the crawler hit something. HorizontalFlipped is set when
                        // that sign is negative, max speed is rebuilt for the new facing, and
                        // horizontal speed is zeroed while Y is kept.
                        if (platformCollision != 0 && platformCollision != Math.Sign(BodyComponent.Displacement.MaxSpeed.X))
                        {
                            HorizontalFlipped = platformCollision < 0;
                            BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0), IsFacingRight);
                            BodyComponent.Displacement.Speed *= Vector3.UnitY;
                        }

                        // The timer is reloaded by adding ShootDelay, so overshoot carries over:
                        // with ShootDelay 2 and the timer at -0.016 it becomes 1.984. Off screen
                        // the reload still happens, so that shot is skipped rather than delayed.
                        _attackTimer -= deltaTime;
                        if (_attackTimer <= 0)
                        {
                            if(IsVisibleOnScreen)
                                PlayAnimation("Attack");
                            _attackTimer += ShootDelay;
                        }
                    }
                    break;
            }
        }


        public void StateFlipped(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayAnimation("Flip");

                    // Multiplying by Vector3.Up keeps only the Y of max speed, which stops the
                    // horizontal crawl.
                    if(BodyComponent != null)
                        BodyComponent.Displacement.MaxSpeed *= Vector3.Up;

                    break;

                case FSM.StateStep.Update:
                    // Vulnerable follows only when the Flip animation itself has finished. The
                    // check is by id, so no other finished animation triggers it.
                    if (Animator.Finished && Animator.CurrentAnimationID == _flipAnim.GetAnimID())
                        PlayAnimation("Vulnerable");
                    break;
            }
        }
        #endregion // FSM States

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);
            if (messageName == "Shoot")
            {
                AudioManager.Singleton.PlaySound(ShootSound);

                // The projectile spawns 8 units along negative Y from the position and is thrown
                // with velocity (0, -ProjectileSpeed, 0), which is (0, -200, 0) at the default
                // speed.
                var projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, Position + ProjectileSpawnOffset, true, true);
                projectile.Throw(Vector3.Zero, Vector3.Zero, Vector3.Up * -ProjectileSpeed);
            }
        }

        public override void AnimationFinished()
        {
            // Only the end of Attack returns to the walk animation.
            if (Animator.CurrentAnimationName == "Attack")
                PlayAnimation(GetWalkAnimName());
        }
    }
}
