/*
 * Implements an enemy that hangs in place, wakes when the target enters its detection zone, drops
 * toward the target's height and then flies sideways while bobbing up and down. Control passes
 * through the inherited Idle state, which checks the zone, then StartFlying, which fixes facing,
 * the aim height _targetY and the fall physics, then Fly, which runs HandleHover each tick and
 * turns around on horizontal playfield collisions. Reset leaves the bat still by zeroing its max
 * speed and turns off tile, terrain and boundary collision. All movement comes from rewriting the
 * body's Acceleration and MaxSpeed, and Fly and HandleHover share the hover timers.
 */
using Paris.Damage;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.System.FSM;
using Microsoft.Xna.Framework;
using System;
using System.ComponentModel;
using Paris;
using Paris.Engine;

namespace Paris.Game.Actor
{
    public class Bat : Enemy
    {
        #region States
        enum BatStates { StartFlying = 10, Fly, Count }
        #endregion

        /// <summary>
        /// Time spent moving in the current hover direction; HandleHover resets it at each
        /// reversal.
        /// </summary>
        float _hoverTimer;
        /// <summary>
        /// Countdown of the stop before a hover reversal; 0 or less means the bat is moving, not
        /// pausing.
        /// </summary>
        float _hoverPauseTimer;
        /// <summary>
        /// True gives a hover max Y speed of -FlyHoverSpeed and false gives +FlyHoverSpeed.
        /// </summary>
        bool _hoverDirection;
        /// <summary>
        /// World Y of the collision-box center that the fall in StartFlying aims for.
        /// </summary>
        float _targetY;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Sounds")]
        [Description("")]
        public SoundID StartFlyingSound { get; set; } = new SoundID("FoeBatActivate");

        public Bat()
        {
            // Bat-relative zone, 128 wide and centered horizontally, 64 tall from the bat's
            // origin; OffsetExt(this) places it in the world for the Idle test and the debug
            // drawing.
            DetectionZone = new Rectangle(-64, 0, 128, 64);
            FallMinY = 24f;
            FallAcceleration = 400f;
            FallMaxSpeed = 200f;
            FlyHorizontalSpeed = 100f;
            FlyHorizontalAccel = 150f;
            FlyHoverSpeed = 65f;
            FlyHoverAccel = 180f;
            FlyHoverPauseDuration = .3f;
            FlyHoverReverseDuration = .35f;
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Class")]
        [Description("Detection zone for bat to activate")]
        public Rectangle DetectionZone { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Class")]
        [Description("Minimum Y amount for the bat to fall")]
        public float FallMinY { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Class")]
        [Description("Horizontal movement acceleration when flying.")]
        public float FlyHorizontalAccel { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Class")]
        [Description("Horizontal movement speed when flying.")]
        public float FlyHorizontalSpeed { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Class")]
        [Description("The max speed to hover up and down")]
        public float FlyHoverSpeed { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Class")]
        [Description("The rate of change of the hover speed")]
        public float FlyHoverAccel { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Class")]
        [Description("Time to pause movement before reversing starts.")]
        public float FlyHoverPauseDuration { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.BROADCAST)]
        [Category("Class")]
        [Description("Time to move up before pausing and the hover direction reverses.")]
        public float FlyHoverReverseDuration { get; set; }

        public override void Init()
        {
            _canThink = false;

            base.Init();

            _pushback.CanPushbackBeMirrored = false;
        }

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateStartFlying));
            _fsm.AddState(new FSM.State(StateFly));
        }

        public override void Reset()
        {
            base.Reset();

            _weaponDamageInfo.NullifyAttack();
            PlayAnimation("Idle", false);

            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                // It hangs where it is placed (no fall) until it starts flying.
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                // The fall values are set in advance, but with MaxSpeed at zero they cause no
                // motion until StartFlying raises the limits.
                BodyComponent.Displacement.Acceleration = new Vector3(FlyHorizontalAccel, FallAcceleration, 0f);
                BodyComponent.CollideWithTiles = PlayfieldFlag.NONE;
                BodyComponent.CollisionMask &= ~CollisionFlag.TERRAIN;
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }

            // Overwrites the hover properties on each Reset, so with this key set both durations
            // stay 0 from then on.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                FlyHoverPauseDuration = 0f;
                FlyHoverReverseDuration = 0f;
            }
        }

        protected override bool ShouldIgnoreAttack(DamageInfo dmg)
        {
            // Damage owned by an obstacle never hurts the bat; all other damage goes through the
            // Enemy rules.
            if (dmg.Owner is Obstacle.Obstacle)
                return true;

            return base.ShouldIgnoreAttack(dmg);
        }

        public override void OnMovedOutsideScene()
        {
            var bodyPosition = BodyComponent.GetCollisionAtWorldPos();
            var cameraPosition = Scene2d.Active.Playfield.GOLayer.CollisionLayerBounds;
            // Deactivates only when the collision box lies fully left or right of the collision
            // layer bounds; leaving above or below does nothing here.
            if (bodyPosition.Right < cameraPosition.Left || bodyPosition.Left > cameraPosition.Right)
                Active = false;
        }

        /// <summary>
        /// Alternates a pause and a move phase. With the defaults the bat brakes for .3 s, then the
        /// direction flips, Y speed is cleared and the Y limit becomes ±65, then it moves for .35 s
        /// until the next pause. Fly starts with direction false and a full pause, so the first
        /// move uses -FlyHoverSpeed.
        /// </summary>
        void HandleHover(float deltaTime)
        {
            if (_hoverPauseTimer > 0f)
            {
                _hoverPauseTimer -= deltaTime;
                // A Y limit of 0 during the pause makes FlyHoverAccel only brake the vertical
                // speed already present.
                BodyComponent.Displacement.Acceleration = new Vector3(BodyComponent.Displacement.Acceleration.X, FlyHoverAccel, 0f);

                if (_hoverPauseTimer <= 0f)
                {
                    _hoverTimer = 0f;
                    _hoverPauseTimer = 0f;
                    _hoverDirection = !_hoverDirection;
                    BodyComponent.Displacement.MaxSpeed = new Vector3(BodyComponent.Displacement.MaxSpeed.X, (_hoverDirection ? -1 : 1) * FlyHoverSpeed, 0f);
                    // The reversal starts from zero vertical speed, so the new direction builds up
                    // at FlyHoverAccel.
                    BodyComponent.Displacement.Speed = new Vector3(BodyComponent.Displacement.Speed.X, 0f, 0f);
                }
                else
                    BodyComponent.Displacement.MaxSpeed = new Vector3(BodyComponent.Displacement.MaxSpeed.X, 0f, 0f);
            }
            else
            {
                _hoverTimer += deltaTime;
                // Arms the pause once the move phase has lasted FlyHoverReverseDuration; the
                // countdown begins on the next call.
                if (_hoverTimer >= FlyHoverReverseDuration)
                    _hoverPauseTimer = FlyHoverPauseDuration;
            }
        }

        public override void RenderDebug()
        {
            base.RenderDebug();
            RenderDetectionZone();
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            if (Selected)
                RenderDetectionZone();
        }

        void RenderDetectionZone()
        {
            Renderer.Singleton.DrawBox(DetectionZone.OffsetExt(this), Color.FromNonPremultiplied(0, 255, 0, 64), 0f);
        }

        #region States Update
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    PlayAnimation("Idle", false);
                    break;
                case FSM.StateStep.TICK:
                    // The target is refreshed every idle tick and kept in _target, which
                    // StartFlying reads on entry.
                    _target = GetTarget();
                    if (_target != null)
                    {
                        if (DetectionZone.OffsetExt(this).Intersects(_target.BodyComponent.GetCollisionAtWorldPos()))
                            _fsm.ChangeState((byte)BatStates.StartFlying);
                    }
                    break;
                case FSM.StateStep.SET:
                case FSM.StateStep.RESET:
                default:
                    break;
            }
        }

        protected void StateStartFlying(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    // Faces the target and aims for its collision center. Without a target the aim
                    // is 0, which the Math.Max below replaces.
                    if (_target != null)
                    {
                        HorizontalFlipped = _target.Position.X < Position.X;
                        _targetY = _target.BodyComponent.GetCollisionAtWorldPos().Center.Y;
                    }
                    else
                        _targetY = 0f;

                    // Falls at least FallMinY. Example: bat center 40 and target center 50 give
                    // max(40 + 24, 50) = 64.
                    _targetY = Math.Max(BodyComponent.GetCollisionAtWorldPos().Center.Y + FallMinY, _targetY);

                    BodyComponent.Displacement.Acceleration = new Vector3(FlyHorizontalAccel, FallAcceleration, 0f);
                    // X is limited by FlyHorizontalSpeed, mirrored to the facing by InvertFacing,
                    // and Y by FallMaxSpeed so the bat drops.
                    BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(FlyHorizontalSpeed, FallMaxSpeed, 0f), IsFacingRight);
                    PlayAnimation("Start", false);
                    AudioManager.Singleton.PlaySound(StartFlyingSound);
                    break;
                case FSM.StateStep.TICK:
                    if (Animator.Finished)
                        PlayAnimation("Fly", false);
                    // Looks ahead FlyHoverPauseDuration seconds at the current fall speed.
                    // Example: center 100, speed 200 and pause .3 give 160, which meets a target
                    // of 150, so Fly starts early and its opening pause brakes the fall. A
                    // negative vertical playfield collision also ends the fall.
                    if (BodyComponent.GetCollisionAtWorldPos().Center.Y + BodyComponent.Displacement.Speed.Y * FlyHoverPauseDuration >= _targetY || BodyComponent.PlayfieldCollision.Y < 0f)
                        _fsm.ChangeState((byte)BatStates.Fly);
                    break;
                case FSM.StateStep.SET:
                case FSM.StateStep.RESET:
                default:
                    break;
            }
        }

        protected void StateFly(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _hoverTimer = 0f;
                    // Fly opens with a full pause, so the fall speed is braked before the first
                    // hover move; HandleHover runs at once so the entering frame counts.
                    _hoverPauseTimer = FlyHoverPauseDuration;
                    _hoverDirection = false;
                    BodyComponent.Displacement.Acceleration = ParisMath.InvertFacing(new Vector3(FlyHorizontalAccel, FlyHoverAccel, 0f), IsFacingRight);
                    BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(FlyHorizontalSpeed, 0f, 0f), IsFacingRight);
                    PlayAnimation("Fly", true);
                    HandleHover(deltaTime);
                    break;
                case FSM.StateStep.TICK:
                    HandleHover(deltaTime);
                    // Turns only when a horizontal playfield collision points against the current
                    // horizontal limit, not when it agrees with it.
                    if ((BodyComponent.PlayfieldCollision.X != 0f) && (Math.Sign(BodyComponent.PlayfieldCollision.X) != Math.Sign(BodyComponent.Displacement.MaxSpeed.X)))
                    {
                        // The component-wise product with (-1,0,0) negates X and also zeroes Y and
                        // Z of both vectors, so the vertical hover motion stops until HandleHover
                        // next sets the Y limit.
                        BodyComponent.Displacement.Speed *= -Vector3.UnitX;
                        BodyComponent.Displacement.MaxSpeed *= -Vector3.UnitX;
                        HorizontalFlipped = !HorizontalFlipped;
                    }
                    break;
                case FSM.StateStep.SET:
                case FSM.StateStep.RESET:
                default:
                    break;
            }
        }
        #endregion
    }
}
