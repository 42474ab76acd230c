// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Sets the colour the cast is tinted with.</summary>
    public class SetAnimColorCutsceneAction : CutsceneAction
    {
        public Color TargetColor;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember != null)
            {
                CastMember.Color = TargetColor;
            }
            Finished = true;
        }
    }
}
