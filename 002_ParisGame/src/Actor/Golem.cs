/*
 * Drives a walking enemy that moves sideways at WalkSpeed in the sign of a private direction
 * value, and can stop briefly after each step. The walk animation sends a StepEnd message. That
 * message pauses the animator, zeroes horizontal and depth speed and starts a countdown. The Walk
 * state's per-frame action counts the pause down and restores both. The Direction setter flips the
 * sprite and, unless a pause is running, rewrites the horizontal max speed, so a turn made
 * mid-pause takes effect when the pause ends. Reset seeds acceleration, speed and direction from
 * facing and the animator, then puts the FSM in Walk.
 */
using System;
using Paris;
using Paris.Engine;
using Microsoft.Xna.Framework;
using Paris.System;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
    //--------------------------------------------------------------------------------------
    // Class     Golem
    //
    // @description Enemy walking around with a motor controller
    //--------------------------------------------------------------------------------------
    public class Golem : Enemy
    {
        #region Properties

        /// <summary>
        /// Pause length in deltaTime units. Zero or less disables pausing, because
        /// AnimationMessageReceived only acts when it is above zero. Reset forces it to zero when
        /// the SuperEnemy code key is set.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("Duration of the pause taken each step (if > 0 and if messages are set properly in animations)")]
        public float StepPauseDuration { get; set; }

        /// <summary>
        /// While _stepPauseTimer is above zero, setting this leaves MaxSpeed untouched so the pause
        /// is not cut short. StateWalk re-applies WalkSpeed * Direction when the pause ends.
        /// </summary>
        private float Direction
        {
            get { return _direction; }
            set 
            {
                _direction = value;

                if (BodyComponent != null && _stepPauseTimer <= 0f)
                    BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * _direction, BodyComponent.Displacement.MaxSpeed.Y, 0);

                HorizontalFlipped = Direction < 0f;
            }
        }
        private float _direction = -1f;
        private float _stepPauseTimer = 0.0f;

        /// <summary>
        /// Walk is numbered from EnemyStates.Count so its id follows the base enemy states without
        /// overlapping them.
        /// </summary>
        protected enum GolemStates : int
        {
            Walk = EnemyStates.Count,
            Count
        }

        #endregion //Properties

        #region Public Initializers

        public Golem()
        {
            StepPauseDuration = 0.4f;
        }
        #endregion //Public Initializers

        #region Public Base Methods
        //--------------------------------------------------------------------------------------
        // Function      Initialize
        // @description  Initializes Golem
        //--------------------------------------------------------------------------------------
        public override void Init()
        {
            // manage state through animation messages
            _canThink = false;

            base.Init();

            // Pushback is off, so hits do not push the golem back at all.
            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;
        }
        //--------------------------------------------------------------------------------------
        // Function      AddStates
        // @description  This function is in charge of creating the behaviors for the fsm that will define the
        //               brain logic
        //--------------------------------------------------------------------------------------
        protected override void AddStates()
        {
            base.AddStates();
            
            _fsm.AddState(StateWalk);
        }

        public override void Reset()
        {
            base.Reset();

            if (BodyComponent != null)
            {
                BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, BodyComponent.Displacement.Acceleration.Y, 0);
                // Starts at full walk speed pointed by facing. The Direction assignment below then
                // rewrites X from the animator's horizontal value, unless a pause is still
                // counting at that moment.
                BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0), IsFacingRight);
            }

            Direction = base.Animator.HorizontalValue;
            _stepPauseTimer = 0f;

            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
                StepPauseDuration = 0f;

            _fsm.SetState((byte)GolemStates.Walk);
        }

        /// <summary>
        /// Idle and death both reuse the walk animation.
        /// </summary>
        public override string GetIdleAnimName()
        {
            return GetWalkAnimName(true);
        }

        public override string GetDeathAnimName()
        {
            return GetWalkAnimName(true);
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);
            // manage state through animation messages
            if (messageName == "StepEnd" && StepPauseDuration > 0)
            {
                _stepPauseTimer = StepPauseDuration;
                Animator.Paused = true;

                // Multiplying by UnitY keeps only the vertical max speed: (60, 200, 0) becomes (0,
                // 200, 0), so the golem halts horizontally during the pause.
                BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;
            }
        }
        #endregion //Public Base Methods

        #region Private Methods

        public void StateWalk(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    PlayAnimation(GetWalkAnimName(), false, 1.0f);
                    break;
                case FSM.StateStep.EXIT:
                    break;
                case FSM.StateStep.ACTION:
                    // Counts the step pause down. When it expires, the animation resumes and
                    // horizontal speed is restored in the current direction.
                    if (_stepPauseTimer > 0)
                    {
                        _stepPauseTimer -= deltaTime;
                        if (_stepPauseTimer <= 0)
                        {
                            Animator.Paused = false;
                            BodyComponent.Displacement.MaxSpeed = new Vector3(WalkSpeed * Direction, BodyComponent.Displacement.MaxSpeed.Y, 0);
                        }
                    }

                    if (CanDoBehavior())
                    {
                        // Sign of the horizontal playfield collision. Zero means no side contact,
                        // so the direction is kept; a nonzero sign different from Direction turns
                        // the golem.
                        float direction = Math.Sign(BodyComponent.PlayfieldCollision.X);

                        if (direction != 0 && direction != Direction)
                            Direction = direction;
                    }
                    break;
            }
        }
        #endregion //Private Methods
    }
}
