/*
 * An enemy that acts as a short-lived copy of a FurfurBoss. Once given an owner, it plays an
 * appear animation during which it can neither be hurt nor deal damage, then idles and keeps the
 * target's last known position. When its idle timer reaches the shot delay, it plays a throw
 * animation whose "Shoot" message fires a projectile. The projectile's path, acceleration, speed
 * and reload delay all come from the owner, so SetupOwner must run before the first shot.
 */
using Paris.Engine;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using System;
using Paris.Game.Actor.Projectiles;
using Paris.System.FSM;
using Microsoft.Xna.Framework;
using NLog;

namespace Paris.Game.Actor
{
    public class FurfurClone : Enemy
    {
        private float _timeAlive;
        private FurfurBoss _owner;

        public float TimeAlive { get { return _timeAlive; } }
        public override bool IsDemon { get { return false; } }

        private float _shotDelay;
        Vector3 _lastTargetPosition;
        private enum FurfurCloneStates { Appear = 10, Count };
        public override void Init()
        {
            _canThink = false;
            base.Init();
            // Pushback applied to the clone is never mirrored.
            _pushback.CanPushbackBeMirrored = false;
        }
        public override void Uninit()
        {
            base.Uninit();
            _owner = null;
        }

        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateAppear));
        }
        public override void Reset()
        {
            base.Reset();
            _owner = null;
            _timeAlive = 0.0f;

            // Clearing both the tile flags and the TILE bit in the collision mask stops level
            // tiles from blocking the clone's movement.
            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.CollisionMask &= ~CollisionFlag.TILE;
            }

            // Each reset starts in Appear, and SetupOwner enters it again after setting the owner.
            _fsm.ChangeState((byte)FurfurCloneStates.Appear);
        }


        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Time only accumulates while alive. At 60 frames of 0.0167 s, one second alive gives
            // about 1.0.
            if (!IsInStateDyingOrDead && !IsDead)
                _timeAlive += deltaTime;
        }

        public void SetupOwner(FurfurBoss owner, float shotDelay)
        {
            _owner = owner;
            _shotDelay = shotDelay;
            // This is the aim point until a target is seen during idle or at shot time.
            _lastTargetPosition = _owner.InitialPosition;
            _fsm.ChangeState((byte)FurfurCloneStates.Appear);
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if (messageName == "Shoot")
            {
                _target = GetTarget();
                // If there is no target, the shot goes toward the last position recorded during
                // idle.
                Vector3 targetPos = _target != null ? _target.Position : _lastTargetPosition;

                EnemyProjectile projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(_owner.StarCloneProjectilePath, ParisMath.ToVector3(GetAnchorPoint(0)), true, true);

                // Normalizing a zero vector would give NaN, so a target sitting exactly on the
                // clone falls back to +X.
                Vector3 projectileDirection = targetPos != Position
                ? Vector3.Normalize(targetPos - Position)
                : Vector3.UnitX;

                // Acceleration and speed cap share one direction, so the projectile speeds up in a
                // straight line toward the aim point.
                projectile.Throw(projectileDirection * _owner.StarCloneProjectileAccel, Vector3.Zero, projectileDirection * _owner.StarCloneProjectileMaxSpeed);

                // Later shots wait the owner's reload delay, not the delay passed to SetupOwner.
                _shotDelay = _owner.StarCloneProjectileReloadDelay;
            }
        }

        protected void StateAppear(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    {
                        PlayAnimation("StarCloneappear", false, 1.0f);
                        CanBeHurt = false;
                        CanDoDamage = false;
                    }
                    break;
                case FSM.StateStep.EXIT:
                    {
                        CanBeHurt = true;
                        CanDoDamage = true;
                    }
                    break;
                case FSM.StateStep.UPDATE:
                    {
                        // Appear lasts exactly one play of its animation, then the clone switches
                        // to state 0.
                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)0);
                        }
                    }
                    break;
            }
        }

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    PlayAnimation(GetIdleAnimName(), false, 1.0f);
                    _localTimer = 0.0f;
                    break;
                case FSM.StateStep.UPDATE:
                    _localTimer += deltaTime;
                    // While the throw animation runs, the timer keeps counting. When the throw
                    // finishes, idle restarts and the timer resets. With a 2 s delay, each cycle
                    // is 2 s plus the throw length.
                    if (Animator.CurrentAnimationName != GetIdleAnimName())
                    {
                        if (Animator.Finished)
                        {
                            PlayAnimation(GetIdleAnimName(), false, 1.0f);
                            _localTimer = 0.0f;
                        }
                    }

                    Player target = GetTarget();
                    if (target != null)
                        _lastTargetPosition = target.Position;

                    if (_localTimer >= _shotDelay)
                    {
                        // This check stops the throw from restarting every frame while the timer
                        // stays past the delay.
                        if (Animator.CurrentAnimationName != "StarClonesThrowspear")
                            PlayAnimation("StarClonesThrowspear", false, 1.0f);
                    }
                    break;
            }
        }
    }
}
