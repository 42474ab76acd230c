// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Turns the cast to face left (flipped) or right.</summary>
    public class SetHorizontalFlipCutsceneAction : CutsceneAction
    {
        public bool IsFlipped;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember != null)
            {
                CastMember.HorizontalFlipped = IsFlipped;
            }
            Finished = true;
        }
    }
}
