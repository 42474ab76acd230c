// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Graphics.Animations;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Plays an animation of the cast, Loop times for a looping one; done when it has played.</summary>
    public class PlayAnimationCutsceneAction : CutsceneAction
    {
        private int _loops;
        private int _lastFrame;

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
            _lastFrame = 0;
            bool cycles = animator.CurrentAnimation.CycleOnLastFrame;
            Finished = cycles && Loop <= 0;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            AnimatedObject2d animator = CastMember.Animator;
            if (animator.CurrentAnimationName != Animation.ID || animator.Finished)
            {
                Finished = true;
                return;
            }
            // A looping animation has played once more each time it comes back to its first frame.
            if (animator.CurrentFrameID < _lastFrame && ++_loops >= Loop)
            {
                Finished = true;
            }
            _lastFrame = animator.CurrentFrameID;
        }
    }
}
