/*
 * A boss beam projectile that, once its idle animation finishes, enters a cycle state for
 * BeamCycleDuration seconds and then plays an end animation before deactivating itself. During the
 * cycle the source animation plays at the beam's position. On every Execute tick, copies of the
 * body animation are tiled horizontally from beside the source out to the screen edge. Init binds
 * all three animations to the Animator and measures the body piece width, which is the step
 * between tiles. IsFiring is true in every state except End.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Data;
using Paris.System.FSM;
using System.ComponentModel;

namespace Paris.Game.Actor.Bosses.PopoBawa
{
    public class PopoBawaBeam : EnemyProjectile
    {
        #region constants

        /// <summary>
        /// Cycle is 3 and End is 4; cast to byte, these values select the states in ChangeState and
        /// IsInState.
        /// </summary>
        protected enum PopoBawaBeamStates { Cycle = 3, End }

        #endregion

        #region variables

        /// <summary>
        /// Width of the first frame of the cycle body animation, set in Init; while it is 0 no body
        /// pieces are drawn.
        /// </summary>
        private float _bodySize;

        #endregion

        #region ctors

        public PopoBawaBeam() : base()
        {
        }

        #endregion

        #region properties

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Cycle body animation")]
        public AnimationID CycleBodyAnimation { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Cycle source animation")]
        public AnimationID CycleSourceAnimation { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("End animation")]
        public AnimationID EndAnimation { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Beam cycle duration")]
        public float BeamCycleDuration { get; set; } = 1.3f;

        public bool IsFiring => !_fsm.IsInState((byte)PopoBawaBeamStates.End);

        #endregion

        #region methods

        public override void Init()
        {
            base.Init();

            CycleBodyAnimation.Source = Animator;
            CycleSourceAnimation.Source = Animator;
            EndAnimation.Source = Animator;

            // A negative id means no animation is set, and _bodySize is then not assigned here.
            var cycleBodyAnimId = CycleBodyAnimation.GetAnimID();
            if (cycleBodyAnimId >= 0)
                _bodySize = Animator.AnimationData.Animations[cycleBodyAnimId].Frames[0].Rect.Width;
        }

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateCycle));
            _fsm.AddState(new FSM.State(StateEnd));
        }

        public override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            // Idle hands over to Cycle only after the idle animation has played out.
            if (stateStep == FSM.StateStep.Execute && Animator.Finished)
                _fsm.ChangeState((byte)PopoBawaBeamStates.Cycle);
        }

        public void StateCycle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    Animator.CurrentAnimationID = CycleSourceAnimation.GetAnimID();
                    // With the default 1.3, the beam stays in Cycle for about 1.3 seconds of
                    // Execute ticks before switching to End.
                    _localTimer = BeamCycleDuration;
                    break;
                case FSM.StateStep.Execute:
                    _localTimer -= deltaTime;
                    if (_localTimer < 0)
                    {
                        _fsm.ChangeState((byte)PopoBawaBeamStates.End);
                        // Breaking here skips rendering on the tick that switches to End.
                        break;
                    }

                    //render the body animation on the screen
                    var pos = Position2D;
                    var animWidth = Animator.CurrentFrame.Rect.Width;
                    var dir = HorizontalFlipped ? -1 : 1;
                    // Example: with a source frame 40 wide, no flip and a beam at X = 100, the
                    // first body piece goes at 140; with _bodySize 32, the next ones go at 172,
                    // 204 and so on until X passes the screen width. When flipped, the pieces run
                    // leftward until X drops below 0.
                    pos.X += dir * animWidth;
                    var renderer = Renderer.Singleton;
                    // Pieces are drawn until the position leaves the screen; none are drawn
                    // when _bodySize is zero.
                    while (_bodySize > 0 && pos.X >= 0 && pos.X <= renderer.ScreenSize.X)
                    {
                        // Each piece uses the source animation's current frame index, untinted, at
                        // the beam's render priority.
                        Animator.Render(pos, GetRenderPriority(), CycleBodyAnimation.GetAnimID(), Animator.CurrentFrameID, 0, Animator.HorizontalFlipped, Animator.VerticalFlipped, Color.White);

                        pos.X += dir * _bodySize;
                    }

                    break;
            }
        }

        public void StateEnd(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // From here on IsFiring reports false.
                    Animator.CurrentAnimationID = EndAnimation.GetAnimID();
                    break;
                case FSM.StateStep.Execute:
                    // deactivate once the end animation is done
                    if (Animator.Finished)
                        Active = false;
                    break;
            }
        }

        #endregion
    }
}
