// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Fades the cutscene camera's picture to or from a colour over Duration seconds.</summary>
    public class CameraFadeCutsceneAction : CutsceneAction
    {
        public float Duration;
        public Color FadeColor;
        public FadeType FadeType;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (FadeType == FadeType.FadeOut)
            {
                cutscene.Fader.StartFade(Duration, FadeColor);
            }
            else
            {
                cutscene.Fader.StopFade(Duration, FadeColor);
            }
            Progress(Duration);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Progress(Duration);
        }
    }
}
