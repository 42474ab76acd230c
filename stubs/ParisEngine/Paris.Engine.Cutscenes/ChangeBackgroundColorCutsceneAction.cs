// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Sets the colour behind everything.</summary>
    public class ChangeBackgroundColorCutsceneAction : CutsceneAction
    {
        public Color BackgroundColor;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            cutscene.BackgroundColor = BackgroundColor;
            Finished = true;
        }
    }
}
