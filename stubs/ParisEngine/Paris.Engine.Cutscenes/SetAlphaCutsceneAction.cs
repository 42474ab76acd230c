// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Sets the cast's alpha.</summary>
    public class SetAlphaCutsceneAction : CutsceneAction
    {
        public float Alpha;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember != null)
            {
                CastMember.Alpha = Alpha;
            }
            Finished = true;
        }
    }
}
