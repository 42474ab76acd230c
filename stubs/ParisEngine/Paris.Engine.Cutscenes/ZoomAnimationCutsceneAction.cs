// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Scales the cast to Zoom over Duration seconds.</summary>
    public class ZoomAnimationCutsceneAction : CutsceneAction
    {
        private float _start;

        public float Duration;
        public float Zoom;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember == null)
            {
                Finished = true;
                return;
            }
            _start = CastMember.Scale;
            CastMember.Scale = MathHelper.Lerp(_start, Zoom, Progress(Duration));
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            CastMember.Scale = MathHelper.Lerp(_start, Zoom, Progress(Duration));
        }
    }
}
