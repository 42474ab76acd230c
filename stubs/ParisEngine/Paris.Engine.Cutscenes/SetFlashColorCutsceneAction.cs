// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Sets the colour an animation cast flashes with.</summary>
    public class SetFlashColorCutsceneAction : CutsceneAction
    {
        public Color TargetColor;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            AnimationCutsceneCast cast = CastMember as AnimationCutsceneCast;
            if (cast != null)
            {
                cast.FlashColor = TargetColor;
            }
            Finished = true;
        }
    }
}
