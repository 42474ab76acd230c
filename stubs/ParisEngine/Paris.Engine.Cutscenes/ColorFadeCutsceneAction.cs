// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Changes the cast's colour to TargetColor over Duration seconds.</summary>
    public class ColorFadeCutsceneAction : CutsceneAction
    {
        private Color _start;

        public float Duration;
        public Color TargetColor;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember == null)
            {
                Finished = true;
                return;
            }
            _start = CastMember.Color;
            CastMember.Color = Color.Lerp(_start, TargetColor, Progress(Duration));
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            CastMember.Color = Color.Lerp(_start, TargetColor, Progress(Duration));
        }
    }
}
