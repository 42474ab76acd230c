// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.System.Helper;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Moves the cast to Target over Duration seconds, easing in and out.</summary>
    public class EasingTranslationAction : TranslateCutsceneAction
    {
        public EasingType EaseType;

        protected override void Move()
        {
            float t = Progress(Duration);
            CastMember.Position = new Vector2(Easing.EaseInOut(_start.X, Target.X, t, EaseType, EaseType), Easing.EaseInOut(_start.Y, Target.Y, t, EaseType, EaseType));
        }
    }
}
