// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Shows or hides the cast.</summary>
    public class SetVisibilityCutsceneAction : CutsceneAction
    {
        public bool IsVisible;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember != null)
            {
                CastMember.Visible = IsVisible;
            }
            Finished = true;
        }
    }
}
