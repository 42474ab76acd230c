// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Fades the cast in (alpha to 1) or out (alpha to 0) over Duration seconds.</summary>
    public class AlphaFadeCutsceneAction : CutsceneAction
    {
        public FadeType AlphaFadeType;
        public float Duration;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember == null)
            {
                Finished = true;
                return;
            }
            Fade();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Fade();
        }

        private void Fade()
        {
            float t = Progress(Duration);
            CastMember.Alpha = AlphaFadeType == FadeType.FadeIn ? t : 1f - t;
        }
    }
}
