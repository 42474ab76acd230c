// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Pauses the cast's animation.</summary>
    public class PauseAnimationCutsceneAction : CutsceneAction
    {
        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember != null && CastMember.Animator != null)
            {
                CastMember.Animator.Paused = true;
            }
            Finished = true;
        }
    }
}
