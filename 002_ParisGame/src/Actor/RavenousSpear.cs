/*
 * Drives one spear of the RavenousBoss through vertical and horizontal thrusts, started from
 * outside by StartVerticalAttack or StartHorizontalAttack. Each attack runs its own state
 * sequence: move to the start point along a curve, wait in an antic state, thrust along a curve to
 * the end point, then curve back to InitialPosition and return to Idle. The curves and speeds come
 * from the first RavenousBoss found in the scene when Reset runs outside editor mode. A horizontal
 * attack makes the spear a platform and flips its sprite for the whole sequence; both are undone
 * when its recovery ends. The spear cannot be hurt. While the boss is active, a dying spear copies
 * the boss's visibility instead of running the base dying behaviour.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Gameplay;
using Paris.Engine.GameObject;
using Paris.Engine.Physic;
using Paris.System;
using System.ComponentModel;
using System.Linq;
using Paris.Engine.Scene;
using static Paris.System.FSM.FSM;

namespace Paris.Game.Actor
{
    public class RavenousSpear : Enemy
    {
        /// <summary>
        /// Camera shake applied when a vertical thrust reaches its end point.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public Vector2 GroundHitShake { get; set; } = new Vector2(0, 3f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float GroundHitShakeDuration { get; set; } = 0.05f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ImpactSound { get; set; } = new SoundID("FoeBabaYagaGroundImpact");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ThrustSound { get; set; } = new SoundID("FoeCharonSpearJab");
        /// <summary>
        /// Backing field for IsPlatformCollision; set it through the property so the body flags
        /// stay in step.
        /// </summary>
        bool _isPlatformCollision;

        RavenousBoss _boss;
        CurveFollower _curveFollowerMoveInPosition;
        CurveFollower _curveFollowerAttackHorizontal;
        CurveFollower _curveFollowerAttackVertical;
        CurveFollower _curveFollowerRecovery;

        /// <summary>
        /// Stored by the Start*Attack methods: the start point is used by the move-to-position
        /// states, the end point by the attack states.
        /// </summary>
        Vector2 _attackStartPosition = Vector2.Zero;
        Vector2 _attackEndPosition = Vector2.Zero;
        public bool IsPlatformCollision
        {
            get => _isPlatformCollision;
            // Switches the body between a platform (default mask) and no collision at all. The
            // rigid body is invalidated so the collision manager picks up the new flags. Without a
            // body, only the field changes.
            set
            {
                _isPlatformCollision = value;
                if (BodyComponent != null)
                {
                    BodyComponent.CollisionType = _isPlatformCollision ? CollisionFlag.Platform : CollisionFlag.None;
                    BodyComponent.CollisionMask = _isPlatformCollision ? CollisionFlag.DefaultMask : CollisionFlag.None;
                    Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
                }    
            }
        }

        /// <summary>
        /// These queries let callers poll progress by checking which state the spear is in.
        /// </summary>
        public bool IsIdle => _fsm.IsInState((byte)CharacterStates.Idle);
        public bool IsRecovering => _fsm.IsInState((byte)RavenousSpearStates.VerticalAttackRecovery) || _fsm.IsInState((byte)RavenousSpearStates.HorizontalAttackRecovery);
        public bool IsAttacking => _fsm.IsInState((byte)RavenousSpearStates.VerticalAttack) || _fsm.IsInState((byte)RavenousSpearStates.HorizontalAttack);
        /// <summary>
        /// True through the whole horizontal sequence, from moving into position until recovery
        /// ends.
        /// </summary>
        public bool IsHorizontal => _fsm.IsInState((byte)RavenousSpearStates.HorizontalAttackMoveToPosition) || _fsm.IsInState((byte)RavenousSpearStates.HorizontalAttackAntic)
            || _fsm.IsInState((byte)RavenousSpearStates.HorizontalAttack) || _fsm.IsInState((byte)RavenousSpearStates.HorizontalAttackRecovery);

        public override bool SpawnDefaultVFXOnDeath => false;

        /// <summary>
        /// The values begin at 10. Vertical states take 10 to 13 and horizontal states 14 to 17, so
        /// the explicit 14 equals the implicit next value.
        /// </summary>
        protected enum RavenousSpearStates
        {
            VerticalAttackMoveToPosition = 10,
            VerticalAttackAntic,
            VerticalAttack,
            VerticalAttackRecovery,
            HorizontalAttackMoveToPosition = 14,
            HorizontalAttackAntic,
            HorizontalAttack,
            HorizontalAttackRecovery,
            Count,
        }

        public override void Init()
        {
            // Thinking is switched off before the base Init runs; the spear acts only when told to
            // start an attack.
            _canThink = false;
            base.Init();

            if (BodyComponent != null)
            {
                // The body starts as a platform with no collision mask and no tile collision.
                // Reset later sets IsPlatformCollision to false, which clears both flags.
                BodyComponent.CollisionType = CollisionFlag.Platform;
                BodyComponent.CollisionMask = CollisionFlag.None;
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.PlayfieldType = PlayfieldFlag.SpikeTop | PlayfieldFlag.OnlyDoorBreaker;
            }
        }

        protected override void AddStates()
        {
            // The states are registered after the base states, in the same order as the
            // RavenousSpearStates values.
            base.AddStates();

            _fsm.AddState(new State((step, dt) => { StateVerticalAttackMoveToPosition(step, dt); }));
            _fsm.AddState(new State((step, dt) => { StateVerticalAttackAntic(step, dt); }));
            _fsm.AddState(new State((step, dt) => { StateVerticalAttack(step, dt); }));
            _fsm.AddState(new State((step, dt) => { StateVerticalAttackRecovery(step, dt); }));

            _fsm.AddState(new State((step, dt) => { StateHorizontalAttackMoveToPosition(step, dt); }));
            _fsm.AddState(new State((step, dt) => { StateHorizontalAttackAntic(step, dt); }));
            _fsm.AddState(new State((step, dt) => { StateHorizontalAttack(step, dt); }));
            _fsm.AddState(new State((step, dt) => { StateHorizontalAttackRecovery(step, dt); }));
        }

        public override void Reset()
        {
            base.Reset();

            // The spear takes no damage and is not activated by screen visibility, so the boss
            // alone controls it.
            CanBeHurt = false;
            ActivateByScreenVisibility = false;

            if (BodyComponent != null)
            {
                BodyComponent.LinkWithCollidedObjects = true;
                // The body is not moved by tick; the curve followers position it instead.
                BodyComponent.IsMovedByTick = false;
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }

            IsPlatformCollision = false;

            // The boss lookup and curve followers are built only outside editor mode, so in the
            // editor these fields stay unset.
            if (!ContextManager.Singleton.EditorMode)
            {
                _boss = Scene.GetGameObjectsOfType<RavenousBoss>().FirstOrDefault();

                // One move-in follower and one recovery follower serve both attack kinds, and both
                // use the horizontal curves. The horizontal attack follower has only an X curve
                // and the vertical one only a Y curve.
                _curveFollowerMoveInPosition = new CurveFollower(this, _boss.FinalFormSpearHorizontalMoveInPositionCurveX, _boss.FinalFormSpearHorizontalMoveInPositionCurveY);
                _curveFollowerAttackHorizontal = new CurveFollower(this, _boss.FinalFormSpearHorizontalAttackCurve, null);
                _curveFollowerAttackVertical = new CurveFollower(this, null, _boss.FinalFormSpearVerticalAttackCurve);
                _curveFollowerRecovery = new CurveFollower(this, _boss.FinalFormSpearHorizontalRecoveryCurveX, _boss.FinalFormSpearHorizontalRecoveryCurveY);
            }

            _fsm.SetState((byte)CharacterStates.Idle);
        }

        public void StartVerticalAttack(Vector2 attackStartPosition, Vector2 attackEndPosition)
        {
            _attackStartPosition = attackStartPosition;
            _attackEndPosition = attackEndPosition;
            // Storing the positions first matters because the Start step of the entered state
            // reads them.
            _fsm.SetState((byte)RavenousSpearStates.VerticalAttackMoveToPosition);
        }

        public void StartHorizontalAttack(Vector2 attackStartPosition, Vector2 attackEndPosition)
        {
            _attackStartPosition = attackStartPosition;
            _attackEndPosition = attackEndPosition;
            _fsm.SetState((byte)RavenousSpearStates.HorizontalAttackMoveToPosition);
        }

        public void Finished()
        {
        }

        public override string GetIdleAnimName()
        {
            return "Spear";
        }

        /// <summary>
        /// The spear rests at the 45-degree pose; the Start step zeroes all motion so it stays
        /// where recovery left it.
        /// </summary>
        protected override void StateIdle(StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                case StateStep.Start:
                    {
                        if (BodyComponent != null)
                        {
                            BodyComponent.Displacement.Acceleration = Vector3.Zero;
                            BodyComponent.Displacement.Speed = Vector3.Zero;
                            BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        }

                        PlayAnimation("Spear45", false, 1);

                        break;
                    }
            }
        }

        /// <summary>
        /// Turns to the 90-degree pose while moving to the start point, then hands over to the
        /// antic state on arrival.
        /// </summary>
        void StateVerticalAttackMoveToPosition(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Start:
                    {
                        _curveFollowerMoveInPosition.StartWithSpeed(_attackStartPosition, _boss.FinalFormSpearVerticalMoveInPositionSpeed);
                        PlayAnimation("Spear90", false, 1);
                        break;
                    }
                case StateStep.Tick:
                    {
                        _curveFollowerMoveInPosition.PostTick(deltaTime);

                        if (_curveFollowerMoveInPosition.HasReachedDestination)
                        {
                            _fsm.ChangeState((byte)RavenousSpearStates.VerticalAttackAntic);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Does nothing on Start or Tick and moves to the thrust on the first Animation step it
        /// receives.
        /// </summary>
        void StateVerticalAttackAntic(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Animation:
                    {
                        _fsm.ChangeState((byte)RavenousSpearStates.VerticalAttack);
                        break;
                    }
            }
        }

        void StateVerticalAttack(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Start:
                    {
                        _curveFollowerAttackVertical.StartWithSpeed(_attackEndPosition, _boss.FinalFormSpearVerticalAttackSpeed);
                        break;
                    }
                case StateStep.Tick:
                    {
                        _curveFollowerAttackVertical.PostTick(deltaTime);

                        // On arrival the impact sound plays and the camera shakes once, because
                        // the state changes on the same step.
                        if (_curveFollowerAttackVertical.HasReachedDestination)
                        {
                            AudioManager.Singleton.PlaySound(ImpactSound, -1);
                            Scene2d.Active.ApplyGeneralCameraShake(GroundHitShake, GroundHitShakeDuration);

                            _fsm.ChangeState((byte)RavenousSpearStates.VerticalAttackRecovery);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Returns to InitialPosition, converted to 2D, at the boss's vertical recovery speed, then
        /// goes back to Idle.
        /// </summary>
        void StateVerticalAttackRecovery(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Start:
                    {
                        _curveFollowerRecovery.StartWithSpeed(ParisMath.ToVector2(InitialPosition), _boss.FinalFormSpearVerticalRecoverySpeed);
                        break;
                    }
                case StateStep.Tick:
                    {
                        _curveFollowerRecovery.PostTick(deltaTime);

                        if (_curveFollowerRecovery.HasReachedDestination)
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// The Start step turns the spear into a platform and flips it;
        /// StateHorizontalAttackRecovery's End step reverses both. Spearchange plays first, and
        /// Spearsolid follows once it finishes.
        /// </summary>
        void StateHorizontalAttackMoveToPosition(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Start:
                    {
                        _curveFollowerMoveInPosition.StartWithSpeed(_attackStartPosition, _boss.FinalFormSpearHorizontalMoveInPositionSpeed);
                        PlayAnimation("Spearchange", false, 1);
                        IsPlatformCollision = true;

                        HorizontalFlipped = !HorizontalFlipped;
                        break;
                    }
                case StateStep.Animation:
                    {
                        if (Animator.Finished && Animator.CurrentAnimationName == "Spearchange")
                        {
                            PlayAnimation("Spearsolid", false, 1);
                        }

                        break;
                    }
                case StateStep.Tick:
                    {
                        _curveFollowerMoveInPosition.PostTick(deltaTime);

                        if (_curveFollowerMoveInPosition.HasReachedDestination)
                        {
                            _fsm.ChangeState((byte)RavenousSpearStates.HorizontalAttackAntic);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Like the vertical antic, it advances to the thrust on the first Animation step.
        /// </summary>
        void StateHorizontalAttackAntic(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Animation:
                    {
                        _fsm.ChangeState((byte)RavenousSpearStates.HorizontalAttack);
                        break;
                    }
            }
        }

        void StateHorizontalAttack(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Start:
                    {
                        // The thrust sound plays once, at the start of the move to the end point.
                        AudioManager.Singleton.PlaySound(ThrustSound, -1);

                        _curveFollowerAttackHorizontal.StartWithSpeed(_attackEndPosition, _boss.FinalFormSpearHorizontalAttackSpeed);
                        break;
                    }
                case StateStep.Tick:
                    {
                        _curveFollowerAttackHorizontal.PostTick(deltaTime);

                        if (_curveFollowerAttackHorizontal.HasReachedDestination)
                        {
                            _fsm.ChangeState((byte)RavenousSpearStates.HorizontalAttackRecovery);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// The Tick step moves the spear home. The Animation step starts Spearreturn only after
        /// arrival, and the name check stops it from restarting on every step. Idle follows once
        /// that animation finishes.
        /// </summary>
        void StateHorizontalAttackRecovery(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Start:
                    {
                        _curveFollowerRecovery.StartWithSpeed(ParisMath.ToVector2(InitialPosition), _boss.FinalFormSpearHorizontalRecoverySpeed);
                        break;
                    }
                case StateStep.Animation:
                    {
                        if (_curveFollowerRecovery.HasReachedDestination && Animator.CurrentAnimationName != "Spearreturn")
                        {
                            PlayAnimation("Spearreturn", false, 1);
                        }

                        if (Animator.Finished && Animator.CurrentAnimationName == "Spearreturn")
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }

                        break;
                    }

                case StateStep.Tick:
                    {
                        _curveFollowerRecovery.PostTick(deltaTime);

                        break;
                    }
                // Undoes the platform flag and the flip set in
                // StateHorizontalAttackMoveToPosition, so the next attack starts from the same
                // orientation.
                case StateStep.End:
                    {
                        IsPlatformCollision = false;
                        HorizontalFlipped = !HorizontalFlipped;
                        break;
                    }
            }
        }

        /// <summary>
        /// While the boss object is active, Animation steps only copy the boss's visibility and
        /// skip the base dying handling. Once the boss is gone or inactive, the base handling
        /// applies. All other steps always go to the base.
        /// </summary>
        protected override void StateDying(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Animation:
                    {
                        if (_boss != null && _boss.GameObject.Active)
                        {
                            MasterVisibility = _boss.MasterVisibility;
                        }
                        else
                        {
                            base.StateDying(stateStep, deltaTime);
                        }

                        break;
                    }

                default:
                    {
                        base.StateDying(stateStep, deltaTime);
                        break;
                    }
            }
        }
    }
}
