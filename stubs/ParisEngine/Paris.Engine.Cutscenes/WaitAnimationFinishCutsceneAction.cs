// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Waits until the cast's animation has finished.</summary>
    public class WaitAnimationFinishCutsceneAction : CutsceneAction
    {
        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            Finished = CastMember == null || CastMember.Animator == null || CastMember.Animator.Finished;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Finished = CastMember.Animator.Finished;
        }
    }
}
