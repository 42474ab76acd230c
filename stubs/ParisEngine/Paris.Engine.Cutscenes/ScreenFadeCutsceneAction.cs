// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Context;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Fades the whole screen (the context manager's fade) to or from a colour over Duration seconds.</summary>
    public class ScreenFadeCutsceneAction : CutsceneAction
    {
        public float Duration;
        public Color FadeColor;
        public FadeType FadeType;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (ContextManager.Singleton != null)
            {
                if (FadeType == FadeType.FadeOut)
                {
                    ContextManager.Singleton.RequestFadeOut(Duration, FadeColor, false);
                }
                else
                {
                    ContextManager.Singleton.RequestFadeIn(Duration);
                }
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
