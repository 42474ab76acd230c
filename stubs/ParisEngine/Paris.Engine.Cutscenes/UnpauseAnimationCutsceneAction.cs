// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Lets the cast's animation play again.</summary>
    public class UnpauseAnimationCutsceneAction : CutsceneAction
    {
        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember != null && CastMember.Animator != null)
            {
                CastMember.Animator.Paused = false;
            }
            Finished = true;
        }
    }
}
