/*
 * Drives an enemy through a four-state cycle: Floor counts down JumpDelay and goes to JumpUp.
 * JumpUp launches after its anticipation animation and switches to Ceiling on a positive vertical
 * playfield collision. Ceiling counts down JumpDelay again and goes to JumpDown, and JumpDown
 * falls until IsOnGround and returns to Floor. On Floor and Ceiling it walks sideways and turns
 * around on side collisions. Every transition also needs CanDoBehavior to be true. The states
 * share _stateTimer and move the actor only by rewriting the body's MaxSpeed and Acceleration.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.System.FSM;
using static Paris.System.FSM.FSM;

namespace Paris.Game.Actor
{
    public class CrawlerJumper : Enemy
    {
        /// <summary>
        /// State ids passed to the FSM as bytes, starting at 10; AddStates registers the four
        /// handlers in this same order, and Count is not used here.
        /// </summary>
        protected enum CrawlerJumperStates
        {
            Floor = 10,
            JumpUp,
            Ceiling,
            JumpDown,
            Count
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float JumpUpSpeed { get; set; }
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float JumpUpAcceleration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float JumpDownSpeed { get; set; }
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float JumpDownAcceleration { get; set; }

        /// <summary>
        /// Seconds spent in Floor and in Ceiling before jumping, counted from state entry, so the
        /// landing animation is part of it; Reset forces it to zero under the SuperEnemy code key.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("")]
        public float JumpDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID JumpSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID LandSound { get; set; } = new SoundID();
        
        /// <summary>
        /// Countdown shared by Floor and Ceiling, each reloading it with JumpDelay on entry; it can
        /// go below zero while CanDoBehavior holds the transition back.
        /// </summary>
        protected float _stateTimer;
        
        public CrawlerJumper()
        {
            JumpUpSpeed = 300.0f;
            JumpUpAcceleration = 500.0f;
            JumpDownSpeed = 300.0f;
            JumpDownAcceleration = 500.0f;
            JumpDelay = 3.0f;
        }
        
        /// <summary>
        /// Clears _canThink before the base setup runs and changes pushback only after it.
        /// </summary>
        public override void Init()
        {
            _canThink = false;
            base.Init();
            _pushback.CanPushbackBeMirrored = false;
        }

        public override void Reset()
        {
            base.Reset();
            _stateTimer = 0.0f;
            // The zero is written into the property itself and nothing here restores it, so it
            // persists across later resets.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                JumpDelay = 0.0f;
            }
            // Outside the editor every reset restarts the cycle in Floor; in editor mode the state
            // left by base.Reset is kept.
            if (!GameContextManager.Singleton.EditorMode)
            {
                _fsm.SetState((byte) CrawlerJumperStates.Floor);
            }
        }
        
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new State(StateFloor));
            _fsm.AddState(new State(StateJumpUp));
            _fsm.AddState(new State(StateCeiling));
            _fsm.AddState(new State(StateJumpDown));
        }

        public override string GetIdleAnimName()
        {
            return GetWalkAnimName(true);
        }

        public override string GetDeathAnimName()
        {
            return "";
        }

        public void StateFloor(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Enter:
                {
                    // Clears the ceiling flip, reloads the jump countdown and stops all motion
                    // while the landing animation plays; walking starts only once it ends.
                    VerticalFlipped = false;
                    _stateTimer = JumpDelay;
                    if (BodyComponent != null)
                    {
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    }
                    PlayAnimation("Jumpdownland", false, 1.0f);
                    if (IsVisibleOnScreen)
                    {
                        AudioManager.Singleton.PlaySound(LandSound);
                    }

                    break;
                }
                case StateStep.Update:
                {
                    // Runs once, because after this PlayAnimation call the current name is no
                    // longer the landing animation; the X values are signed by facing and the Y
                    // values use the fall settings.
                    if (Animator.Finished && Animator.CurrentAnimationName == "Jumpdownland")
                    {
                        BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * (IsFacingRight ? 1 : -1), FallMaxSpeed, 0.0f);
                        BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration * (IsFacingRight ? 1 : -1), FallAcceleration, 0.0f);
                        PlayAnimation("Walk", false, 1.0f);
                    }

                    // Side-collision turn: it fires when the horizontal collision sign differs
                    // from the sign of the X speed cap. Example: during the landing animation
                    // MaxSpeed.X is 0, so Math.Sign gives 0 and any side collision turns it.
                    // Facing is set from the collision side, the X cap is rebuilt from WalkSpeed
                    // for that facing, and Speed *= UnitY drops horizontal speed but keeps
                    // vertical.
                    float collisionSign = Math.Sign(BodyComponent.PlayfieldCollision.X);
                    if (collisionSign != 0.0f && collisionSign != Math.Sign(BodyComponent.Displacement.MaxSpeed.X))
                    {
                        HorizontalFlipped = (collisionSign < 0.0f);
                        BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(ParisMath.WithX(BodyComponent.Displacement.MaxSpeed, WalkSpeed), IsFacingRight);
                        BodyComponent.Displacement.Speed *= Vector3.UnitY;
                    }
                    
                    // Example: JumpDelay 3 at 60 updates per second reaches zero after 180
                    // updates; if CanDoBehavior is false then, the timer keeps falling and the
                    // jump happens on the first update where it turns true.
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0.0f && CanDoBehavior())
                    {
                        _fsm.SetState((byte) CrawlerJumperStates.JumpUp);
                    }
                    
                    break;
                }
            }
        }

        public void StateJumpUp(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Enter:
                {
                    // Freezes motion while the anticipation animation plays; the launch happens in
                    // Update once it finishes.
                    VerticalFlipped = false;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    PlayAnimation("Jumpupantic", false, 1.0f);
                    break;
                }
                case StateStep.Update:
                {
                    if (Animator.Finished && Animator.CurrentAnimationName == "Jumpupantic")
                    {
                        // Negative Y cap, the reverse of JumpDown's positive one; the name check
                        // lets this run once, since Jumpup replaces the anticipation animation.
                        BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * -JumpUpSpeed;
                        BodyComponent.Displacement.Acceleration = Vector3.UnitY * JumpUpAcceleration;
                        PlayAnimation("Jumpup", false, 1.0f);
                        if (IsVisibleOnScreen)
                        {
                            AudioManager.Singleton.PlaySound(JumpSound);
                        }
                    }

                    // Checked every update, including before launch.
                    if (BodyComponent.PlayfieldCollision.Y > 0.0f && CanDoBehavior())
                    {
                        _fsm.SetState((byte) CrawlerJumperStates.Ceiling);
                    }
                    break;
                }
            }
        }

        public void StateCeiling(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Enter:
                {
                    // Reloads the same countdown as Floor and freezes motion during the landing
                    // animation.
                    _stateTimer = JumpDelay;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    PlayAnimation("Jumpupland", false, 1.0f);
                    if (IsVisibleOnScreen)
                    {
                        AudioManager.Singleton.PlaySound(LandSound);
                    }
                    break;
                }
                case StateStep.Update:
                {
                    // After the landing animation, walks with facing-signed X values and no
                    // vertical terms, and sets VerticalFlipped, which JumpDown and Floor clear
                    // again.
                    if (Animator.Finished && Animator.CurrentAnimationName == "Jumpupland")
                    {
                        BodyComponent.Displacement.MaxSpeed = Vector3.UnitX * WalkSpeed * (IsFacingRight ? 1 : -1);
                        BodyComponent.Displacement.Acceleration = Vector3.UnitX * WalkAcceleration * (IsFacingRight ? 1 : -1);
                        VerticalFlipped = true;
                        PlayAnimation("Walk", false, 1.0f);
                    }
                    
                    float collisionSign = Math.Sign(BodyComponent.PlayfieldCollision.X);
                    if (collisionSign != 0.0f && collisionSign != Math.Sign(BodyComponent.Displacement.MaxSpeed.X))
                    {
                        HorizontalFlipped = (collisionSign < 0.0f);
                        BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(ParisMath.WithX(BodyComponent.Displacement.MaxSpeed, WalkSpeed), IsFacingRight);
                        // Unlike Floor, the whole speed is zeroed, since this walk has no vertical
                        // component to keep.
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                    }
                    
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0.0f && CanDoBehavior())
                    {
                        _fsm.SetState((byte) CrawlerJumperStates.JumpDown);
                    }
                    break;
                }
            }
        }

        public void StateJumpDown(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Enter:
                {
                    VerticalFlipped = false;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    PlayAnimation("Jumpdownantic", false, 1.0f);
                    break;
                }
                case StateStep.Update:
                {
                    if (Animator.Finished && Animator.CurrentAnimationName == "Jumpdownantic")
                    {
                        // Positive Y cap; IsOnGround then ends the fall and returns to Floor,
                        // closing the cycle.
                        BodyComponent.Displacement.MaxSpeed = Vector3.UnitY * JumpDownSpeed;
                        BodyComponent.Displacement.Acceleration = Vector3.UnitY * JumpDownAcceleration;
                        PlayAnimation("Jumpdown", false, 1.0f);
                        if (IsVisibleOnScreen)
                        {
                            AudioManager.Singleton.PlaySound(JumpSound);
                        }
                    }

                    if (IsOnGround && CanDoBehavior())
                    {
                        _fsm.SetState((byte) CrawlerJumperStates.Floor);
                    }
                    break;
                }
            }
        }
    }
}
