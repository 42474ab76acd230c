// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.System.Helper;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Moves the cast to Target over Duration seconds, easing in and out.</summary>
    public class EasingTranslationAction : CutsceneAction
    {
        private Vector2 _start;

        public float Duration;
        public EasingType EaseType;
        public Vector2 Target;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember == null)
            {
                Finished = true;
                return;
            }
            _start = CastMember.Position;
            Move();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Move();
        }

        private void Move()
        {
            float t = Progress(Duration);
            CastMember.Position = new Vector2(Easing.EaseInOut(_start.X, Target.X, t, EaseType, EaseType), Easing.EaseInOut(_start.Y, Target.Y, t, EaseType, EaseType));
        }
    }
}
