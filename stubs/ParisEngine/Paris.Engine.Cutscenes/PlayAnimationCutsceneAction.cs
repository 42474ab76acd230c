// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Plays an animation of the cast, Loop times for a looping one; done when it has played.</summary>
    public class PlayAnimationCutsceneAction : CutsceneAction
    {
        private int _loops;

        public AnimationID Animation = new AnimationID();
        public int Loop;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            AnimatedObject2d animator = CastMember != null ? CastMember.Animator : null;
            if (animator == null || Animation == null || animator.GetAnimationByName(Animation.ID) < 0)
            {
                Finished = true;
                return;
            }
            animator.CurrentAnimationName = Animation.ID;
            animator.Replay();
            animator.Paused = false;
            _loops = 0;
            bool cycles = animator.CurrentAnimation.CycleOnLastFrame;
            Finished = cycles && Loop <= 0;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            AnimatedObject2d animator = CastMember.Animator;
            if (animator.CurrentAnimationName != Animation.ID)
            {
                Finished = true;
                return;
            }
            // A looping animation is finished once at the end of each cycle.
            if (animator.Finished && (!animator.CurrentAnimation.CycleOnLastFrame || ++_loops >= Loop))
            {
                Finished = true;
            }
        }
    }
}
