/*
 * Spear projectile that flies out and then flies back to the character in ReturnTarget,
 * disappearing when it gets close or overlaps that character. A time limit or a wall hit switches
 * the FSM to the added Return state, but only while ReturnTarget is set and active. In that state,
 * MaxSpeed is re-aimed at the target's main anchor point every half second. Hitting a target does
 * not stop or redirect the spear.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine.Physic;
using Paris.Damage;
using Paris.Game.System;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Scene;
using Paris.Game.Combat;
using Paris.System.FSM;

namespace Paris.Game.Actor.Projectiles
{
    public class HorsemanProjectile : EnemyProjectile
    {
        public static string PROJECT_TEMPLATE = @"Projectiles\HorsemanProjectile";

        public HorsemanProjectile()
        {
            // Set in the constructor so it holds for every instance, before any editor values are
            // applied.
            Deflectable = false;
        }

        public enum HorsemanProjectileStates
        {
            /// <summary>
            /// ChangeState is called with this value, so it has to equal the FSM index that
            /// AddStates gives StateReturn.
            /// </summary>
            Return = 3,

            Count,
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Max return speed to the horseman")]
        public float ReturnMaxSpeed { get; set; } = 350;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Acceleration to return to the horseman")]
        public float ReturnAccel { get; set; } = 500;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("Distance from the return target to disappear")]
        public float ReturnDisappearDistance { get; set; } = 8f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Sounds"), Description("Sound to be played when hitting an object.")]
        public SoundID MovingSound { get; set; } = new SoundID("FoeHorsemanSpearSwing");

        public Character ReturnTarget { get; set; }

        public override void Init()
        {
            base.Init();
        }

        protected override void AddStates()
        {
            base.AddStates();
            // Appended after the base states, which places it at the Return index.
            _fsm.AddState(new FSM.State(StateReturn));
        }

        public override void Reset()
        {
            base.Reset();

            // Every reset puts the attack ID back to int.MinValue.
            _damageInfo.AttackID = int.MinValue;

            if (BodyComponent != null)
            {
                // Clears only the Jump bit from the tile-collision flags; the other bits stay as
                // base.Reset left them.
                BodyComponent.CollideWithTiles &= ~PlayfieldFlag.Jump;
            }

            ReturnTarget = null;
        }

        public override void Throw(Vector3 acceleration, Vector3 speed, Vector3 maxSpeed)
        {
            base.Throw(acceleration, speed, maxSpeed);
            // Flips by direction even when CanFlip is off, which the base Throw would otherwise
            // respect.
            HorizontalFlipped = BodyComponent.Displacement.MaxSpeed.X < 0;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // It ignores platforms
            BodyComponent.FallThru = true;
        }

        /// <summary>
        /// Does not call the base, so without an active ReturnTarget reaching the time limit
        /// changes nothing here.
        /// </summary>
        protected override void OnTimeLimit()
        {
            if (ReturnTarget != null && ReturnTarget.Active)
            {
                _fsm.ChangeState((byte)HorsemanProjectileStates.Return);
            }
        }
        
        protected override void OnHitWall()
        {
            // Same rule as OnTimeLimit; the base wall handling and the hit-effect rotation are
            // skipped.
            if (ReturnTarget != null && ReturnTarget.Active)
            {
                _fsm.ChangeState((byte)HorsemanProjectileStates.Return);
            }
        }

        /// <summary>
        /// Left empty so no base hit handling runs; the spear keeps flying through targets.
        /// </summary>
        protected override void OnHitTarget(AttackResult attackResult)
        {
        }

        public Vector3 GetReturnPosition()
        {
            if (ReturnTarget == null)
            {
                // Without a target the projectile's own position is returned; in StateReturn that
                // gives a distance of 0, which is within ReturnDisappearDistance, so the spear
                // deactivates on the next Execute.
                return Position;
            }

            return ParisMath.ToVector3(ReturnTarget.GetAnchorPoint(Paris.Engine.Anchors.Anchor.AnchorGame_Main));
        }
        
        private void CalculateReturnMovement(Vector3 returnPosition)
        {
            // Calculate direction to target
            Vector3 direction = returnPosition - Position;
            // Zero difference gives a zero direction instead of normalizing a zero vector. For
            // example, a difference of (30, 40, 0) normalizes to (0.6, 0.8, 0), and with
            // ReturnMaxSpeed 350 MaxSpeed becomes (210, 280, 0).
            Vector3 normDir = direction != Vector3.Zero ? Vector3.Normalize(direction) : Vector3.Zero;

            BodyComponent.Displacement.MaxSpeed = normDir * ReturnMaxSpeed;

            // Aiming again after 0.5 s lets the spear follow a moving ReturnTarget.
            _returnDirectionChangeTimer = 0.5f;
        }
        
        float _returnDirectionChangeTimer;

        public override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Initialize:
                    AudioManager.Singleton.PlaySound(MovingSound);
                    break;
                default:
                    break;
            }
        }

        public void StateReturn(FSM.StateStep stateStep, float deltaTime)
        {
            // Calc the return position
            Vector3 returnPosition = GetReturnPosition();

            switch (stateStep)
            {
                case FSM.StateStep.Initialize:
                    {
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        // The spear stops dead and then accelerates at ReturnAccel on every axis.
                        // MaxSpeed stays zero until the first re-aim about 0.3 s later, so the
                        // spear hangs briefly before flying back.
                        BodyComponent.Displacement.Acceleration = ReturnAccel * Vector3.One;
                        _returnDirectionChangeTimer = 0.3f;
                        // Play Sound
                        AudioManager.Singleton.PlaySound(MovingSound);
                    }
                    break;
                case FSM.StateStep.Execute:
                    {
                        // Recalculate max speed every now and then so it can adapt to the Return Target not being in the same position
                        if (_returnDirectionChangeTimer <= 0f)
                        {
                            // Once the timer runs out, the re-aim happens here and resets the
                            // timer to 0.5.
                            CalculateReturnMovement(returnPosition);
                        }
                        else
                        {
                            _returnDirectionChangeTimer -= deltaTime;
                        }

                        float returnDistance = Vector3.Distance(returnPosition, Position);

                        // Deactivates either inside ReturnDisappearDistance or when the two
                        // collision boxes overlap, which covers a fast spear stepping past the
                        // small distance between ticks.
                        if (returnDistance <= ReturnDisappearDistance
                            || (ReturnTarget != null && ReturnTarget.BodyComponent != null && ReturnTarget.BodyComponent.GetCollisionAtWorldPos().Intersects(BodyComponent.GetCollisionAtWorldPos())))
                        {
                            // Despawn/Destroy
                            Active = false;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
