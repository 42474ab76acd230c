/*
 * A boss-linked enemy that stays frozen through an intro, is woken by outside calls, then circles
 * the boss's collision center and, on timers, lunges at or shoots at the player. Reset finds the
 * first MicBoss in the active scene and enters Intro; Awaken moves Intro to Awakening, and
 * EndAwaken later asks Awakening to hand over to Orbit after a short delay. Orbit runs
 * HandleAttackDetection, which can switch to Swipe or Shoot; both return to Orbit and reload both
 * cooldowns in their End step. A successful Hurt(DamageInfo) stops motion and opens a pause window
 * in Orbit, which HandleBossHurtReaction may shorten using the boss's randomizer.
 */
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.System.FSM;
using Paris.Game.Actor.Projectiles;
using Microsoft.Xna.Framework.Graphics;
using Paris.Damage;
using Paris.System;
using System;
using System.ComponentModel;
using System.Linq;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Health damage is passed to the base as 0 through the int overloads, so hits only push, pause
    /// and stun the weapon; CanBeHurt stays false from Reset until the Awakening state ends.
    /// </summary>
    public class MicWeapon : Enemy
    {
        #region Constants

        /// <summary>
        /// Seconds after Awakening starts at which its drift is stopped by zeroing MaxSpeed.
        /// </summary>
        private const float AWAKENING_DURATION = 1.00f;
        /// <summary>
        /// Seconds from EndAwaken to the switch into Orbit; HandleBossHurtReaction also uses it as
        /// the cap it puts on the pause and cooldown timers.
        /// </summary>
        private const float AWAKENING_END_DURATION = 0.30f;

        /// <summary>
        /// Units per second by which _orbitDistance grows or shrinks toward OrbitRadius.
        /// </summary>
        private const float ORBIT_GROWTH_RATE = 60.0f;
        /// <summary>
        /// Dead band around OrbitRadius; with a radius of 40 the distance stops changing anywhere
        /// between 35 and 45.
        /// </summary>
        private const float ORBIT_DISTANCE_THRESHOLD = 5.0f;
        /// <summary>
        /// Units per second at which the orbit center chases _orbitTarget in Orbit; Awakening uses
        /// it for its acceleration and half of it for its MaxSpeed.
        /// </summary>
        private const float ORBIT_TARGET_INTERPOLATE_SPEED = 80.0f;

        /// <summary>
        /// Factor applied to the pushback impulse in InitializePushback.
        /// </summary>
        private const float PUSHBACK_MULTIPLIER = 2.0f;
        
        /// <summary>
        /// Seconds of the post-hit pause in Orbit, counted down only while Orbit updates.
        /// </summary>
        private const float HURT_POST_PAUSE_DURATION = 1.5f;
        
        #endregion

        #region States

        /// <summary>
        /// Intro through Count take the values 10 to 15; each is cast to byte when passed to the
        /// FSM.
        /// </summary>
        public enum MicWeaponStates
        {
            Intro = 10,
            Awakening,
            Orbit,
            Swipe,
            Shoot,
            Count,
        }

        #endregion

        /// <summary>
        /// Upper bound for _orbitAngleSpeed. With the default accel of 2 it is reached after 2
        /// seconds of unpaused orbiting.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Rotational max speed for weapon to orbit around the boss")]
        public float OrbitMaxRotationSpeed { get; set; } = 4.0f;
        /// <summary>
        /// Added to _orbitAngleSpeed every orbit frame and never subtracted, so the rotation only
        /// speeds up in one direction until it hits the clamp.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Rotational acceleration for weapon to orbit around the boss")]
        public float OrbitRotationAccel { get; set; } = 2.0f;
        /// <summary>
        /// Target for _orbitDistance, which moves toward it at ORBIT_GROWTH_RATE and stops within
        /// ORBIT_DISTANCE_THRESHOLD.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Radius around the boss to orbit")]
        public float OrbitRadius { get; set; } = 40.0f;

        /// <summary>
        /// Compared with GetDistanceToTarget in HandleAttackDetection and drawn as a red circle by
        /// the debug overlay.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Range for a swipe attack to occur")]
        public float SwipeRange { get; set; } = 48.0f;
        /// <summary>
        /// Loaded into _swipeCooldownTimer when Swipe or Shoot ends.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Cooldown before a swipe attack can happen again")]
        public float SwipeCooldown { get; set; } = 1.0f;
        /// <summary>
        /// Seconds of steering toward the target before Attack01 plays; at the default of 0 the
        /// animation starts on the first update.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Delay before attack start")]
        public float SwipePreAttackDelay { get; set; }

        /// <summary>
        /// Loaded into _shootCooldownTimer on Reset and whenever Swipe or Shoot ends, so it is the
        /// orbit time before the next volley.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Delay to wait before the shooting attack is started")]
        public float ShootStartDelay { get; set; } = 5.0f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Delay before attack start")]
        public float ShootPreAttackDelay { get; set; } = 0.6f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Warning delay before the first projectile")]
        public float ShootFirstShotDelay { get; set; } = 0.2f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Warning delay between every projectile after the first")]
        public float ShootNextShotDelay { get; set; } = 0.3f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Cooldown after the last shot before returning to idle")]
        public float ShootEndDelay { get; set; } = 0.5f;
        /// <summary>
        /// Init reserves 3 pooled projectiles, matching this default.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Number of projectiles to shoot in a row during the shooting attack")]
        public int ShootProjectileCount { get; set; } = 3;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Movement speed of the spawned projectiles")]
        public float ShootProjectileSpeed { get; set; } = 120.0f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Offset of the spawned projectiles")]
        public Vector3 ShootProjectileSpawnOffset { get; set; } = new Vector3(0.0f, -4.0f, 0.0f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Deceleration when stopping movement")]
        public float MovementDecel { get; set; } = 400.0f;

        /// <summary>
        /// Each chance is compared with a value from the boss's BehaviorRandomizer; a roll below it
        /// triggers the reaction.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Chance to shoot if the boss is hit.")]
        public float ShootReactionChance { get; set; } = 0.1f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Chance to swipe if the boss is hit.")]
        public float SwipeReactionChance { get; set; } = 0.05f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Chance to interrupt the weapon's stun if the boss is hit.")]
        public float InterruptStunReactionChance { get; set; } = 0.7f;

        /// <summary>
        /// Used for render priority only while in Intro.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class"), Description("Priority before weapon is made active by the boss intro")]
        public RenderPriorityID InactivePriority { get; set; } = new RenderPriorityID();

        /// <summary>
        /// False lets pushback move the weapon vertically as well as horizontally.
        /// </summary>
        protected override bool IsPushbackHorizontalLocked => false;
        public override bool IsDemon => false;

        /// <summary>
        /// First MicBoss in the active scene at Reset; Orbit falls back to the weapon's own
        /// positions when it is null.
        /// </summary>
        private MicBoss _boss = null;

        /// <summary>
        /// True from Reset until Awaken or the Orbit Start step clears it; decides which center
        /// Orbit Start uses.
        /// </summary>
        private bool _justReset = false;
        private bool _awakeningEndRequested = false;

        /// <summary>
        /// Moving center of the circle the weapon traces; it steps toward _orbitTarget.
        /// </summary>
        private Vector3 _orbitPosition = Vector3.Zero;
        private Vector3 _orbitTarget = Vector3.Zero;
        private float _orbitAngle = 0.0f;
        /// <summary>
        /// Current radius of the circle, regrown from 0 after a freeze or a hurt pause.
        /// </summary>
        private float _orbitDistance = 0.0f;
        private float _orbitAngleSpeed = 0.0f;

        private float _swipeCooldownTimer = 0.0f;

        private float _shootCooldownTimer = 0.0f;
        private int _shootProjectilesLeft = 0;

        /// <summary>
        /// Counts down only in Orbit; while positive the weapon decelerates instead of orbiting.
        /// </summary>
        private float _hurtPostPauseTimer = 0.0f;

        public MicWeapon()
            : base()
        {

        }

        /// <summary>
        /// _canThink is set before base.Init runs.
        /// </summary>
        public override void Init()
        {
            _canThink = false;

            base.Init();

            // Pool entries are created in Init so the Shoot state can take them from the pool.
            GameObjectPoolManager.Singleton.AddPool(MicProjectile.PROJECT_TEMPLATE, 3); // Shooting wave shoots up to 3 projectiles

            _pushback.CanPushbackBeMirrored = false;
        }

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateIntro));
            _fsm.AddState(new FSM.State(StateAwakening));
            _fsm.AddState(new FSM.State(StateOrbit));
            _fsm.AddState(new FSM.State(StateSwipe));
            _fsm.AddState(new FSM.State(StateShoot));
        }

        /// <summary>
        /// Restores the weapon to its pre-intro setup and the Intro state; the boss lookup repeats
        /// on every Reset.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // Tile, entity and boundary collisions are all turned off so the weapon can follow its
            // orbit through the scene freely.
            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.CollisionMask &= ~CollisionFlag.Entities;
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }

            _boss = Scene2d.Active.GetGameObjectsOfType<MicBoss>().FirstOrDefault();

            // The weapon's attacks cannot be blocked, and the weapon itself cannot be hurt until
            // Awakening ends.
            _weaponDamageInfo.CanBeBlocked = false;
            CanBeHurt = false;

            _swipeCooldownTimer = 0.0f;

            // Shooting is first possible ShootStartDelay seconds of attack detection after Orbit
            // begins.
            _shootCooldownTimer = ShootStartDelay;
            _shootProjectilesLeft = 0;

            _hurtPostPauseTimer = 0.0f;

            // Read by Orbit Start if Orbit is entered without a call to Awaken.
            _justReset = true;

            _fsm.SetState((byte)MicWeaponStates.Intro);
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            if (Selected)
            {
                RenderDebugOverlays();
            }
        }

        public override void RenderDebug()
        {
            base.RenderDebug();

            RenderDebugOverlays();
        }

        /// <summary>
        /// Red dot at the projectile spawn point and a red circle of SwipeRange around the weapon.
        /// </summary>
        private void RenderDebugOverlays()
        {
            Renderer.Singleton.DrawDot((Vector2)ParisMath.ToVector2(Position + ShootProjectileSpawnOffset), Color.Red);
            Renderer.Singleton.DrawCircle(Position2D, SwipeRange, Color.Red);
        }

        /// <summary>
        /// During Intro the editor-set InactivePriority is used; in other states the priority is
        /// offset by half a PriorityManager step from the base value.
        /// </summary>
        public override float GetRenderPriority()
        {
            if (_fsm.IsInState((byte)MicWeaponStates.Intro))
            {
                return InactivePriority.GetRenderPriority();
            }

            return base.GetRenderPriority() + Renderer.Singleton.PriorityManager.PriorityStep / 2.0f; // This is + because priorities are inverted
        }

        /// <summary>
        /// Ticks both attack cooldowns and requests a state change when one is ready; it does
        /// nothing without a target, which also stops both timers. The swipe timer keeps going
        /// negative while out of range, so a swipe is requested on the first frame the target comes
        /// within SwipeRange. Both checks run in one call, so a Swipe request can be followed by a
        /// Shoot request on the same frame.
        /// </summary>
        public void HandleAttackDetection(float deltaTime)
        {
            if (_target == null)
            {
                return;
            }

            _swipeCooldownTimer -= deltaTime;
            
            if (_swipeCooldownTimer <= 0.0f && GetDistanceToTarget() < SwipeRange)
            {
                _fsm.ChangeState((byte)MicWeaponStates.Swipe);
            }

            _shootCooldownTimer -= deltaTime;

            if (_shootCooldownTimer <= 0.0f)
            {
                _fsm.ChangeState((byte)MicWeaponStates.Shoot);
            }
        }

        /// <summary>
        /// Only when the base reports a hit is motion stopped and the Orbit pause started; the
        /// return value is passed through unchanged.
        /// </summary>
        public override bool Hurt(DamageInfo damageInfo)
        {
            bool result = base.Hurt(damageInfo);

            if (result)
            {
                // Reset speed
                BodyComponent.Displacement.Speed = Vector3.Zero;
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                _hurtPostPauseTimer = HURT_POST_PAUSE_DURATION;
            }

            return result;
        }

        /// <summary>
        /// Any damage amount is replaced by 0 before reaching the base.
        /// </summary>
        public override bool Hurt(int damage)
        {
            return base.Hurt(0);
        }

        /// <summary>
        /// Same as the int Hurt overload: the direct damage is replaced by 0.
        /// </summary>
        public override void HurtDirect(int damage)
        {
            base.HurtDirect(0);
        }

        /// <summary>
        /// Speed and deceleration are set before the base runs. Example: an impulse of 50 along a
        /// normal of (1,0,0) starts the weapon at (100,0,0), then slows at MovementDecel on every
        /// axis.
        /// </summary>
        public override void InitializePushback(DamageInfo attackInfo, Vector3 normal)
        {
            BodyComponent.Displacement.Acceleration = Vector3.One * MovementDecel;

            // Double the intensity of pushback
            BodyComponent.Displacement.Speed = attackInfo.PushbackImpulse * normal * PUSHBACK_MULTIPLIER;

            base.InitializePushback(attackInfo, normal);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
        }

        /// <summary>
        /// Has effect only in Intro; it restarts the animation frozen in Intro and clears
        /// _justReset, so the later Orbit Start takes the boss's current world center.
        /// </summary>
        public void Awaken()
        {
            if (_fsm.IsInState((byte)MicWeaponStates.Intro))
            {
                Animator.PlaySpeed = 1.0f;

                _justReset = false;

                _fsm.ChangeState((byte)MicWeaponStates.Awakening);
            }
        }

        /// <summary>
        /// Restarts _localTimer so AWAKENING_END_DURATION counts from this call. The Awakening
        /// Start step clears the flag, so the call only takes effect once that step has run.
        /// </summary>
        public void EndAwaken()
        {
            _localTimer = 0.0f;
            _awakeningEndRequested = true;
        }
        
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);
        }

        /// <summary>
        /// Reacts to the boss being hit with up to three rolls. Math.Min means each timer can only
        /// be shortened, to at most 0.3 seconds, never lengthened. The swipe roll is made only if
        /// the shoot roll fails, so with defaults a swipe is hastened with a chance of 0.9 × 0.05 =
        /// 0.045 per call.
        /// </summary>
        public void HandleBossHurtReaction()
        {
            if (_boss.BehaviorRandomizer.GetRandom() < InterruptStunReactionChance)
            {
                _hurtPostPauseTimer = Math.Min(AWAKENING_END_DURATION, _hurtPostPauseTimer);
            }

            if (_boss.BehaviorRandomizer.GetRandom() < ShootReactionChance)
            {
                _shootCooldownTimer = Math.Min(AWAKENING_END_DURATION, _shootCooldownTimer);
            }
            else if (_boss.BehaviorRandomizer.GetRandom() < SwipeReactionChance)
            {
                _swipeCooldownTimer = Math.Min(AWAKENING_END_DURATION, _swipeCooldownTimer);
            }
        }

        #region FSM States

        /// <summary>
        /// Holds the weapon still on the first Idle frame; Awaken later restores the animation
        /// speed.
        /// </summary>
        public void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                {
                    // Freeze all movement
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    PlayAnimation("Idle");
                    Animator.PlaySpeed = 0.0f;
                }
                break;
            }
        }

        #region Awakening
        /// <summary>
        /// Drifts the weapon until AWAKENING_DURATION, then waits for EndAwaken and moves to Orbit
        /// AWAKENING_END_DURATION seconds later. Comparing the old and new timer fires each
        /// threshold only on the frame it is crossed. If EndAwaken comes before the drift timer
        /// runs out, the drift stop is skipped, but Orbit Start zeroes all motion anyway.
        /// </summary>
        public void StateAwakening(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                {
                    // Move in towards the target's position
                    BodyComponent.Displacement.Acceleration = new Vector3(0.0f, ORBIT_TARGET_INTERPOLATE_SPEED, 0.0f);
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = new Vector3(0.0f, -ORBIT_TARGET_INTERPOLATE_SPEED / 2.0f, 0.0f);

                    PlayAnimation("Idle");

                    _awakeningEndRequested = false;
                    _localTimer = 0.0f;
                }
                break;
                case FSM.StateStep.Update:
                {
                    float oldLocalTimer = _localTimer;
                    _localTimer += deltaTime;

                    if (!_awakeningEndRequested)
                    {
                        if (_localTimer >= AWAKENING_DURATION && oldLocalTimer < AWAKENING_DURATION)
                        {
                            // Stop movement
                            BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        }
                    }
                    else
                    {
                        if (_localTimer >= AWAKENING_END_DURATION && oldLocalTimer < AWAKENING_END_DURATION)
                        {
                            _fsm.ChangeState((byte)MicWeaponStates.Orbit);
                        }
                    }
                }
                break;
                case FSM.StateStep.End:
                {
                    // The weapon becomes hurtable only when Awakening is left.
                    CanBeHurt = true;
                }
                break;
            }
        }
        #endregion

        #region Orbit
        /// <summary>
        /// Traces a growing circle around a center that chases the boss's collision center, and
        /// checks attack timers every frame.
        /// </summary>
        public void StateOrbit(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                {
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    // After a fresh Reset the center is the boss rectangle offset by
                    // InitialPosition; otherwise it is the boss's current world center and the
                    // circle starts at the weapon's own position, with a distance of 0 and an
                    // angle of 0.
                    if (_justReset)
                    {
                        _orbitTarget = (_boss != null) ? ParisMath.ToVector3(ParisMath.OffsetExt(_boss.BodyComponent.CollisionRect, InitialPosition).Center) : InitialPosition;
                        _orbitPosition = _orbitTarget;
                    }
                    else
                    {
                        _orbitTarget = (_boss != null) ? ParisMath.ToVector3(_boss.BodyComponent.GetCollisionAtWorldPos().Center) : Position;
                        _orbitPosition = Position;
                    }

                    // A zero vector gets angle 0 to avoid taking the angle of a zero-length
                    // vector.
                    Vector3 distanceVector = _orbitPosition - Position;
                    _orbitDistance = distanceVector.Length();
                    _orbitAngle = distanceVector != Vector3.Zero ? ParisMath.Angle(distanceVector) : 0.0f;

                    PlayAnimation("Idle");

                    _justReset = false;
                }
                break;
                case FSM.StateStep.Update:
                {
                    _target = GetTarget();

                    // Frozen and paused both collapse the circle onto the current position with
                    // radius 0, so orbiting resumes from where the weapon stopped and the radius
                    // regrows from 0.
                    if (IsFrozen) // Freeze movement
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.One * MovementDecel;
                        _orbitPosition = Position;
                        _orbitDistance = 0.0f;
                    }
                    else if (_hurtPostPauseTimer > 0.0f) // Give the player a chance to hit the weapon
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.One * MovementDecel;
                        _orbitPosition = Position;
                        _orbitDistance = 0.0f;
                        _hurtPostPauseTimer -= deltaTime;
                    }
                    else
                    {
                        // Follow target if possible
                        if (_boss != null)
                        {
                            _orbitTarget = ParisMath.ToVector3(_boss.BodyComponent.GetCollisionAtWorldPos().Center);
                        }

                        // Move in towards target
                        Vector3 orbitTargetOffset = _orbitTarget - _orbitPosition;
                        // Within 3 units the center snaps to the target, so it does not overshoot
                        // with the 80 units per second step.
                        if (orbitTargetOffset.Length() <= 3.0f)
                        {
                            _orbitPosition = _orbitTarget;
                        }
                        else
                        {
                            _orbitPosition += Vector3.Normalize(orbitTargetOffset) * ORBIT_TARGET_INTERPOLATE_SPEED * deltaTime;
                        }

                        // Update orbit properties
                        _orbitAngle += _orbitAngleSpeed * deltaTime;
                        _orbitAngleSpeed = ParisMath.Clamp(_orbitAngleSpeed + deltaTime * OrbitRotationAccel, -OrbitMaxRotationSpeed, OrbitMaxRotationSpeed);

                        // Move towards desired orbit position
                        Vector3 displacement = _orbitPosition + ParisMath.Vector3FromAngle(_orbitAngle) * _orbitDistance - Position;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        BodyComponent.Displacement.Speed = deltaTime > 0.0f ? displacement / deltaTime : Vector3.Zero;
                        BodyComponent.Displacement.Acceleration = deltaTime > 0.0f ? displacement / deltaTime : Vector3.Zero;

                        // Update orbit distance
                        if (_orbitDistance - OrbitRadius < -ORBIT_DISTANCE_THRESHOLD)
                        {
                            _orbitDistance += deltaTime * ORBIT_GROWTH_RATE;
                        }
                        else if (_orbitDistance - OrbitRadius > ORBIT_DISTANCE_THRESHOLD)
                        {
                            _orbitDistance -= deltaTime * ORBIT_GROWTH_RATE;
                        }

                        // Facing changes only when the target is more than 4 units away
                        // horizontally, so it holds steady when the target is nearly straight
                        // above or below.
                        if (_target != null && Math.Abs(_target.Position.X - Position.X) > 4.0f)
                        {
                            Animator.HorizontalFlipped = _target.Position.X > Position.X;
                        }
                    }

                    // Runs even while frozen or paused, as long as the weapon is not hurt.
                    if (!_isHurt)
                    {
                        HandleAttackDetection(deltaTime);
                    }
                }
                break;
            }
        }
        #endregion

        #region Swipe
        /// <summary>
        /// Steers toward the target during the pre-attack delay, plays Attack01, and returns to
        /// Orbit when the animation finishes.
        /// </summary>
        public void StateSwipe(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                {
                    // RefreshAttack is called on entry, before any steering or animation.
                    _weaponDamageInfo.RefreshAttack();
                    _localTimer = SwipePreAttackDelay;
                }
                break;
                case FSM.StateStep.Update:
                {
                    _localTimer -= deltaTime;

                    _target = GetTarget();

                    // Lunge towards target
                    if (_target != null)
                    {
                        // Keeps the current speed magnitude but points it at the target's
                        // collision center each frame, accelerating along that line.
                        Vector3 diffVector = ParisMath.ToVector3(_target.BodyComponent.GetCollisionAtWorldPos().Center) - Position;
                        diffVector.Normalize();

                        BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.Length() * diffVector;
                        BodyComponent.Displacement.Acceleration = MovementDecel * diffVector;
                    }

                    // The animation check makes the Attack01 setup run only on its first frame.
                    // The steering above still runs on every later frame while a target exists, so
                    // the acceleration along the speed lasts only that one frame.
                    if (_localTimer <= 0.0f)
                    {
                        if (Animator.CurrentAnimationName != "Attack01")
                        {
                            PlayAnimation("Attack01");
                            BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                            BodyComponent.Displacement.Acceleration = BodyComponent.Displacement.Speed != Vector3.Zero ? Vector3.Normalize(BodyComponent.Displacement.Speed) * MovementDecel : Vector3.Zero;
                        }

                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)MicWeaponStates.Orbit);
                        }
                    }
                }
                break;
                case FSM.StateStep.End:
                {
                    // Both cooldowns are reloaded on leaving, so the next shot is again
                    // ShootStartDelay seconds away.
                    _swipeCooldownTimer = SwipeCooldown;

                    _shootCooldownTimer = ShootStartDelay;
                }
                break;
            }
        }
        #endregion

        #region Shoot
        /// <summary>
        /// Stops in place and fires ShootProjectileCount projectiles at the target, spaced by
        /// timers. With defaults: 0.6 seconds, then Attack02, then 0.2 to the first shot, 0.3 to
        /// each next shot, and 0.5 after the last before returning to Orbit, for 1.9 seconds in
        /// all.
        /// </summary>
        public void StateShoot(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                {
                    // Freeze all movement
                    BodyComponent.Displacement.Acceleration = Vector3.One * MovementDecel;
                    BodyComponent.Displacement.Speed = Vector3.Zero; 
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    _shootProjectilesLeft = ShootProjectileCount;
                    _localTimer = ShootPreAttackDelay;
                }
                break;
                case FSM.StateStep.Update:
                {
                    _localTimer -= deltaTime;

                    Player newTarget = GetTarget();
                    // A missing target does not replace the last known one, so a volley can
                    // continue to aim at it.
                    _target = newTarget ?? _target;

                    if (_localTimer <= 0.0f)
                    {
                        if (Animator.CurrentAnimationName != "Attack02")
                        {
                            PlayAnimation("Attack02");
                            _localTimer = ShootFirstShotDelay;
                        }
                        else
                        {
                            // With no target, or when all shots are spent and the end delay has
                            // run out, the weapon returns to Orbit.
                            if (_shootProjectilesLeft > 0 && _target != null)
                            {
                                MicProjectile projectile = GameObjectPoolManager.Singleton.SpawnObject(MicProjectile.PROJECT_TEMPLATE, Position + ShootProjectileSpawnOffset) as MicProjectile;
                                // Aims from the spawn point, not from the weapon's position, and
                                // falls back to UnitY when the two coincide.
                                Vector3 directionVector = _target.Position - projectile.Position;
                                Vector3 directionUnitVector = directionVector != Vector3.Zero ? Vector3.Normalize(directionVector) : Vector3.UnitY;
                                projectile.Throw(Vector3.Zero, Vector3.Zero, directionUnitVector * ShootProjectileSpeed);
                                AudioManager.Singleton.PlaySound(((MicBoss)_boss).ShootSound);

                                _shootProjectilesLeft--;

                                // After the last projectile the timer becomes ShootEndDelay, and
                                // the next expiry reaches the Orbit branch.
                                _localTimer = (_shootProjectilesLeft > 0) ? ShootNextShotDelay : ShootEndDelay;
                            }
                            else
                            {
                                _fsm.ChangeState((byte)MicWeaponStates.Orbit);
                            }
                        }
                    }
                }
                break;
                case FSM.StateStep.End:
                {
                    // Same reload as Swipe's End, so a volley also postpones the next swipe by
                    // SwipeCooldown.
                    _swipeCooldownTimer = SwipeCooldown;

                    _shootCooldownTimer = ShootStartDelay;
                }
                break;
            }
        }
        #endregion

        #endregion
    }
}
