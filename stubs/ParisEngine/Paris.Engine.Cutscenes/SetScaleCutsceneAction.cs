// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Sets the cast's scale.</summary>
    public class SetScaleCutsceneAction : CutsceneAction
    {
        public float Scale;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember != null)
            {
                CastMember.Scale = Scale;
            }
            Finished = true;
        }
    }
}
