/*
 * Implements a timed projectile actor driven by a three-state machine (Idle, Disappear, Dead) that
 * moves through its body component, hits walls and targets, and can be deflected back at its
 * thrower. Throw sets the direction and motion; each Idle step advances the lifetime, checks the
 * time limit and tests playfield collisions. Wall hits either bounce (when the ProjectileBounce
 * key is true) or switch to PostHitState, and attack outcomes either deflect it or call
 * OnHitTarget. Deflection flips _wasDeflected, which swaps the collision type its attack boxes
 * report. Two static lists are scratch buffers shared by every instance during RaycastAttack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Engine.Physic;
using Paris.Game.Combat;
using Paris.System.FSM;
using Paris.Engine.System.Helper;

using FSM = Paris.System.FSM.FSM;

namespace Paris.Game.Actor
{
    public class Projectile : Actor2d
    {
        /// <summary>
        /// Custom equals Count, so values from Custom onward come right after the three base
        /// states.
        /// </summary>
        protected enum States : int
        {
            Idle,
            Disappear,
            Dead,
            Count,
            Custom = Count
        }
        /// <summary>
        /// Over 0.2 s the sprite toggles every 0.016 s, about 13 frames at 60 fps before _dead is
        /// set.
        /// </summary>
        private const float DEATH_BLINK_DURATION = 0.2f;
        private const float DEATH_BLINK_INTERVAL = 0.016f;
        /// <summary>
        /// A projectile leaving the scene is only deactivated once it has lived at least this long,
        /// so one spawned just off screen is not lost at once.
        /// </summary>
        private const float MINIMUM_TIME_BEFORE_DESTROYING_OUTSIDE = 1.0f;

        // Caches
        protected static List<KeyValuePair<GameObject2d, int>> _raycastResults = new List<KeyValuePair<GameObject2d, int>>();
        /// <summary>
        /// These static buffers are shared by every Projectile and only hold meaningful data inside
        /// one RaycastAttack call.
        /// </summary>
        protected static List<int> _victimVulnerabilityBoxCollisionsDetected = new List<int>();

        // Data        
        protected float _timeAlive;            // Time since it's been alive        
        /// <summary>
        /// Set only by the death blink once it runs past DEATH_BLINK_DURATION; StateDead
        /// deactivates the object when it is true.
        /// </summary>
        protected bool  _dead;
        protected float _deathBlinkTimer;

        /// <summary>
        /// Returned for every attack box index; RaycastAttack does nothing while this is null.
        /// </summary>
        protected DamageInfoEx _damageInfo;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]        
        [Category("Class"), Description("If the projectile should die if it gets deflected")]
        public bool ShouldDestroyOnDeflect { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Whether to ignore collision with fallthrough tiles")]
        public bool IgnoreFallthrough { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Does this projectile blink when dying?")]
        public bool BlinkOnDeath { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Will downstabbing this projectile cause the player to bounce? (only applies if deflecting is possible)")]
        public bool CanBounceOnDownStab { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Can this projectile be deflected?")]
        public bool Deflectable { get; set; } = true;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("Sound to be played when hitting a playfield collision.")]
        public SoundID HitWallSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("Sound to be played when hitting an object.")]
        public SoundID HitTargetSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Time limit to apply to this projectile")]
        public float TimeLimit { get; set; } = 3.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Is damage no longer applied after death?")]
        public bool NullifyDamageOnDeath { get; set; } = true;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]        
        [Category("Class"), Description("Allows going up through fall through tiles")]
        public bool CanGoUpThroughFallThrough { get; set; } = true;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]        
        [Category("Class"), Description("Can this projectile collide with playfield collisions?")]
        public bool CanCollideWithTiles { get; set; } = true;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Can this projectile hit walls if it collides on the X axis?")]
        public bool CanHitWallOnX { get; set; } = true;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Can this projectile hit walls if it collides on the Y axis?")]
        public bool CanHitWallOnY { get; set; } = true;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Will this projtile die when hitting an object, or can it only die hitting playfield collisions?")]
        public bool DieOnHitTarget { get; set; } = true;

        [ActorPath("FX", typeof(ParticleFX))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]        
        [Category("Class"), Description("The particle effect to spawn when this projectile dies.")]
        public string DeathParticleFXPath { get; set; } = "";
        
        public Vector3 ThrowDir { get; protected set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]        
        [Category("Class"), Description("")]
        public bool CanFlip { get; set; } = true;

        public virtual bool   HasTimeLimit  => true;
        public override bool  HasDynamicBoxes => true;
        /// <summary>
        /// Deflection is only allowed while Idle and not yet deflected, so the OnAttackOutcome path
        /// cannot deflect it a second time.
        /// </summary>
        public virtual bool   CanBeDeflected    => Deflectable && !_wasDeflected && _fsm.IsInState((byte)States.Idle);
        public virtual bool   IsDead        => _fsm.IsInState((byte)States.Dead);

        protected virtual bool ShouldDestroyOutsideScene => true;
        /// <summary>
        /// When the low bit of the Invisibility code is set in Reset, the animator is not rendered
        /// even though collisions still run.
        /// </summary>
        public override bool ShouldRenderAnimator => base.ShouldRenderAnimator && !_isInvisible;
        /// <summary>
        /// Hit, OnHitWall and OnHitTarget all switch to this state, so an override changes what
        /// every kind of impact does.
        /// </summary>
        protected virtual byte PostHitState => (byte)States.Dead;
        /// <summary>
        /// Toggled by each deflection and read by GetAttackBoxDefaultType to pick which side the
        /// projectile hurts.
        /// </summary>
        protected bool _wasDeflected;
        protected bool _isInvisible;

        public override void Init()
        {
            base.Init();
            if (!string.IsNullOrEmpty(DeathParticleFXPath))
            {
                // A pool of five death effects is prepared up front so StateDead can spawn one
                // from the pool.
                GameObjectPoolManager.Singleton.AddPool(DeathParticleFXPath, 5);
            }
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        public override void Reset()
        {
            base.Reset();            

            // Zero direction clears both flip flags when CanFlip is set, so a reused projectile
            // does not keep its last facing.
            ChangeDir(Vector3.Zero);

            _timeAlive = 0.0f;
            _dead = false;
            _wasDeflected = false;
            // SetState rather than ChangeState is used here to restart cleanly in Idle.
            _fsm.SetState((byte)States.Idle);

            if (BodyComponent != null)
            {
                // Tile collision is rebuilt from the property on every reset, so edits to
                // CanCollideWithTiles take effect when the projectile is reused.
                if (CanCollideWithTiles)
                {
                    BodyComponent.CollideWithTiles = PlayfieldFlag.AllTiles;
                }
                else
                {
                    BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                }
                BodyComponent.LinkIgnore = true;                
            }

            _isInvisible = false;
            byte invisCode = 0;
            if (GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.Invisibility, ref invisCode))
            {
                _isInvisible = (invisCode & 1) != 0;
            }
        }

        protected override void AddStates()
        {
            base.AddStates();

            // Added in the same order as the States values, which are cast to byte for SetState,
            // ChangeState and IsInState.
            _fsm.AddState(new FSM.State(StateIdle));
            _fsm.AddState(new FSM.State(StateDisappear));
            _fsm.AddState(new FSM.State(StateDead));
        }

        /// <summary>
        /// CollisionType set here decides what GetAttackBoxDefaultType returns, so call one of
        /// these two setup methods before the projectile can hit anything.
        /// </summary>
        public void SetupEnemyProjectile()
        {
            if (BodyComponent != null)
            {
                BodyComponent.CollisionType = CollisionFlag.Enemy;
            }
        }

        public void SetupPlayerProjectile()
        {
            if (BodyComponent != null)
            {
                BodyComponent.CollisionType = CollisionFlag.Player;
            }
        }

        /// <summary>
        /// Each victim is processed once with all its hit box indices. Example: results
        /// (A,0),(B,2),(A,3): pop (A,3), the backward scan finds and removes (A,0), giving [3,0]
        /// for A; then B is handled with [2]. Indices of -1 are skipped and do not count as
        /// success.
        /// </summary>
        public bool RaycastAttack(RayCastInfo ray)
        {
            if (_damageInfo == null)
                return false;

            _raycastResults.Clear();
            bool isRayAttackSuccessful = false;
            if (Scene2d.Active.CollisionManager.RayCastHitBoxes(ray, false, _raycastResults))
            {
                while (_raycastResults.Count > 0)
                {
                    var raycastResult = _raycastResults.PopBack();
                    var victim = raycastResult.Key;

                    _victimVulnerabilityBoxCollisionsDetected.Clear();
                    _victimVulnerabilityBoxCollisionsDetected.Add(raycastResult.Value);

                    // Scanning backwards keeps RemoveAt from shifting entries not yet visited.
                    for (int i = _raycastResults.Count - 1; i >= 0; i--)
                    {
                        if (_raycastResults[i].Key == raycastResult.Key)
                        {
                            _victimVulnerabilityBoxCollisionsDetected.Add(_raycastResults[i].Value);
                            _raycastResults.RemoveAt(i);
                        }
                    }

                    if (_victimVulnerabilityBoxCollisionsDetected.Count > 0)
                    {
                        ProcessAttackBoxCollisionsDetected(victim, _victimVulnerabilityBoxCollisionsDetected);
                        victim.ProcessVulnerabilityBoxCollisionsDetected(_damageInfo, _victimVulnerabilityBoxCollisionsDetected);

                        foreach (int victimVulnerabilityBoxIndex in _victimVulnerabilityBoxCollisionsDetected)
                        {
                            if (victimVulnerabilityBoxIndex != -1)
                            {
                                isRayAttackSuccessful = true;
                                var attackResult = victim.ApplyAttack(this, 0, _damageInfo, victimVulnerabilityBoxIndex);
                                // Attack box index 0 is passed because a raycast has no animator
                                // attack box of its own.
                                OnAttackOutcome(attackResult, 0, victim, victimVulnerabilityBoxIndex);
                            }
                        }
                    }
                }
            }

            return isRayAttackSuccessful;
        }

        /// <summary>
        /// The facing comes from maxSpeed if non-zero, else from speed. Example: maxSpeed zero and
        /// speed (3,4,0) give ThrowDir (0.6,0.8,0), so neither flip is set.
        /// </summary>
        public virtual void Throw(Vector3 acceleration, Vector3 speed, Vector3 maxSpeed)
        {
            var dir = Vector3.Zero;

            if (maxSpeed != Vector3.Zero)
                dir = Vector3.Normalize(maxSpeed);
            else if (speed != Vector3.Zero)
                dir = Vector3.Normalize(speed);

            ChangeDir(dir);

            BodyComponent.Displacement.Acceleration = acceleration;
            BodyComponent.Displacement.Speed = speed;
            BodyComponent.Displacement.MaxSpeed = maxSpeed;
        }

        /// <summary>
        /// Time-outs go to Disappear instead of Dead, so no death effect spawns and no blink plays.
        /// </summary>
        protected virtual void OnTimeLimit()
        {
            _fsm.ChangeState((byte)States.Disappear);
        }

        public void Hit()
        {
            _fsm.ChangeState(PostHitState);
        }

        /// <summary>
        /// Unlike Hit, this ignores PostHitState and always goes to Dead.
        /// </summary>
        public void Kill()
        {
            _fsm.ChangeState((byte)States.Dead);
        }

        public override void CreateBody()
        {
            base.CreateBody();

            if (BodyComponent != null)
            {
                // Copied only when the body is created, so later changes to the property do not
                // reach an existing body.
                BodyComponent.CanGoUpThroughFallThrough = CanGoUpThroughFallThrough;
            }
        }

        protected virtual void OnHitWall()
        {
            if (IsVisibleOnScreen)
            {
                AudioManager.Singleton.PlaySound(HitWallSound);
            }

            // Let's see if this projectile can bounce
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.ProjectileBounce))
            {
                // The playfield collision vector is used as the wall normal; when it is zero there
                // is nothing to reflect off and the projectile falls through to PostHitState.
                var norm = new Vector3(BodyComponent.PlayfieldCollision.X, BodyComponent.PlayfieldCollision.Y, 0.0f);
                if (norm != Vector3.Zero)
                {
                    norm.Normalize();

                    ChangeDir(Vector3.Reflect(ThrowDir, norm));
                    BodyComponent.Displacement.Acceleration = Vector3.Reflect(BodyComponent.Displacement.Acceleration, norm);
                    BodyComponent.Displacement.Speed = Vector3.Reflect(BodyComponent.Displacement.Speed, norm);
                    BodyComponent.Displacement.MaxSpeed = Vector3.Reflect(BodyComponent.Displacement.MaxSpeed, norm);
                    // Restarting the lifetime gives the bounced projectile a full TimeLimit and
                    // delays the outside-scene cleanup again.
                    _timeAlive = 0.0f;
                    return;
                }
            }

            _fsm.ChangeState(PostHitState);
        }

        protected virtual void OnHitTarget(AttackResult attackResult)
        {
            // Evaded or already deflected hits stay silent, so a deflection does not also play the
            // impact sound.
            if (IsVisibleOnScreen &&
                attackResult.Result != AttackResult.Outcome.Evaded &&
                !_wasDeflected)
            {
                AudioManager.Singleton.PlaySound(HitTargetSound);
            }

            // When DieOnHitTarget is false the projectile keeps flying after a hit and only walls,
            // the time limit or leaving the scene end it.
            if (DieOnHitTarget)
            {
                _fsm.ChangeState(PostHitState);
            }
        }

        public override DamageInfo GetAttackBoxDamageInfo(int index)
        {
            return _damageInfo;
        }

        /// <summary>
        /// Player projectiles report Enemy plus Deflectable until deflected, then Player; enemy
        /// projectiles report Player until deflected, then Enemy. Any other body type reports None.
        /// </summary>
        public override CollisionFlag GetAttackBoxDefaultType()
        {
            if (BodyComponent.CollisionType == CollisionFlag.Player)
            {
                return _wasDeflected ? CollisionFlag.Player : (CollisionFlag.Enemy | CollisionFlag.Deflectable);
            }
            else if (BodyComponent.CollisionType == CollisionFlag.Enemy)
            {
                return _wasDeflected ? CollisionFlag.Enemy : CollisionFlag.Player;
            }
            return CollisionFlag.None;
        }

        /// <summary>
        /// Falls back from animator vulnerability boxes to animator attack boxes to one box from
        /// the body, and GetVulnerabilityBox must follow the same order so indices match.
        /// </summary>
        public override int GetVulnerabilityBoxCount()
        {
            if (Animator.GetVulnerabilityBoxCount() > 0)
            {
                return Animator.GetVulnerabilityBoxCount();
            }

            if (Animator.GetAttackBoxCount() > 0)
            {
                return Animator.GetAttackBoxCount();
            }

            if (BodyComponent != null)
            {
                return 1;
            }

            return 0;
        }

        public override Rectangle GetVulnerabilityBox(int index)
        {
            if (Animator.GetVulnerabilityBoxCount() > 0)
            {
                return Animator.GetVulnerabilityBox(index);
            }

            if (Animator.GetAttackBoxCount() > 0)
            {
                return Animator.GetAttackBox(index);
            }

            if (BodyComponent != null)
            {
                // With no animator boxes, index is ignored and the body's world collision
                // rectangle is the single box.
                return BodyComponent.GetCollisionAtWorldPos();
            }

            return Rectangle.Empty;
        }

        public void Deflect(GameObject2d instigator, bool isHorizontal)
        {
            // A projectile that breaks on deflection plays the wall sound instead of the target
            // sound and goes straight to Dead.
            if (ShouldDestroyOnDeflect)
            {
                AudioManager.Singleton.PlaySound(HitWallSound);
                Kill();
            }
            else
            {
                // We want to deflect, but in a true deflect direction, not reflect, let's just use the sign between the two positions
                if (isHorizontal)
                {
                    // Inverting X
                    Deflect(new Vector3(global::System.Math.Sign(base.Position.X - instigator.Position.X), 0, 0));
                }
                else
                {
                    // Inverting Y
                    Deflect(new Vector3(0, global::System.Math.Sign(base.Position.Y - instigator.Position.Y), 0));
                }
            }
        }

        /// <summary>
        /// A deflect-capable character that evades a deflectable projectile sends it back
        /// horizontally; any other hit or evade counts as a target hit. Blocked or other outcomes
        /// fall through to only the hit effect.
        /// </summary>
        public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
            base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);

            var victimChar = victim as Character;
            if (attackResult.Result == AttackResult.Outcome.Evaded && 
                victimChar != null && 
                victimChar.CanDeflectProjectiles && 
                CanBeDeflected)
            {
                Deflect(victim, true);
            }
            else if (attackResult.Result == AttackResult.Outcome.Hit || 
                     attackResult.Result == AttackResult.Outcome.Evaded)
            {
                OnHitTarget(attackResult);
            }

            if (attackResult is AttackResultEx)
            {
                ((AttackResultEx)attackResult).SpawnHitFX();
            }
        }

        private void Deflect(Vector3 normal)
        {
            // Reflecting direction, acceleration, speed and max speed together keeps the motion
            // consistent after the turn.
            ChangeDir(Vector3.Reflect(ThrowDir, normal));
            BodyComponent.Displacement.Acceleration = Vector3.Reflect(BodyComponent.Displacement.Acceleration, normal);
            BodyComponent.Displacement.Speed = Vector3.Reflect(BodyComponent.Displacement.Speed, normal);
            BodyComponent.Displacement.MaxSpeed = Vector3.Reflect(BodyComponent.Displacement.MaxSpeed, normal);

            // Invalidating this makes it regather all attack boxes from the animator            
            Scene2d.Active.CollisionManager.InvalidateGameObject(this);

            // A second deflection sets the flag back, so the projectile again targets its original
            // side.
            _wasDeflected = !_wasDeflected;
        }

        private void ChangeDir(Vector3 dir)
        {
            ThrowDir = dir;
            if (CanFlip)
            {
                // Negative components flip the sprite; a zero component leaves that axis
                // unflipped.
                HorizontalFlipped = ThrowDir.X < 0;
                VerticalFlipped = ThrowDir.Y < 0;
            }
        }

        public override void OnMovedOutsideScene()
        {
            // Projectiles that override ShouldDestroyOutsideScene to false, or are younger than
            // one second, stay active off screen.
            if (ShouldDestroyOutsideScene && _timeAlive >= MINIMUM_TIME_BEFORE_DESTROYING_OUTSIDE)
            {
                Active = false;
            }
        }

        public virtual void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnCreate:
                    // Fall-through is set at creation and again on every Act step so it holds even
                    // if the body clears it.
                    if (IgnoreFallthrough && BodyComponent != null)
                    {
                        BodyComponent.FallThru = true;
                    }
                    break;

                case FSM.StateStep.Act:
                    if (IgnoreFallthrough && BodyComponent != null)
                    {
                        BodyComponent.FallThru = true;
                    }

                    _timeAlive += deltaTime;
                    // The time limit is checked before wall collisions in the same step.
                    if (HasTimeLimit && 
                        _timeAlive >= TimeLimit)
                    {
                        OnTimeLimit();
                    }

                    // Each axis can be disabled on its own, so a projectile with CanHitWallOnY
                    // false can slide along a floor without dying.
                    if ((CanHitWallOnX && BodyComponent.HasCollidedWithPlayfieldOnX) ||
                            (CanHitWallOnY && BodyComponent.HasCollidedWithPlayfieldOnY))
                    {
                        // Filter non-deflectable against deflectable
                        if (BodyComponent.PushedAgainst == null || 
                            ((GetAttackBoxDefaultType() & CollisionFlag.Deflectable) == 0) || 
                            ((BodyComponent.PushedAgainst.CollisionType & CollisionFlag.Deflectable) == 0))
                        {
                            OnHitWall();
                        }
                    }

                    break;
            }
        }

        public virtual void StateDisappear(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnCreate:
                    // Damage is nullified as soon as the projectile leaves Idle, so it cannot
                    // still hurt during its last frame.
                    if (NullifyDamageOnDeath)
                    {
                        _damageInfo?.NullifyAttack();
                    }
                    break;
                case FSM.StateStep.Act:
                    // Deactivation happens on the first Act step, with no fade or effect.
                    Active = false;
                    break;
            }
        }

        public virtual void StateDead(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnCreate:
                    if (NullifyDamageOnDeath)
                    {
                        _damageInfo?.NullifyAttack();
                    }
                    // Zeroing MaxSpeed stops further travel while the blink plays.
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    _deathBlinkTimer = 0.0f;

                    if (!string.IsNullOrEmpty(DeathParticleFXPath))
                    {
                        GameObjectPoolManager.Singleton.SpawnObject(DeathParticleFXPath, Position);
                    }
                    break;

                case FSM.StateStep.Act:
                    if (BlinkOnDeath)
                    {
                        // Visible for the first half of each 0.032 s period. Example: timer 0.0
                        // shows, 0.02 hides, 0.035 shows again.
                        Animator.Visible = (_deathBlinkTimer % (DEATH_BLINK_INTERVAL * 2)) < DEATH_BLINK_INTERVAL;
                        _deathBlinkTimer += deltaTime;

                        if (_deathBlinkTimer > DEATH_BLINK_DURATION)
                        {
                            _dead = true;
                        }
                    }

                    // When BlinkOnDeath is false, _dead is never set here, so the projectile stays
                    // active in Dead unless something else deactivates it.
                    if (_dead)
                    {
                        Active = false;
                    }
                    break;
            }
        }
    }
}
