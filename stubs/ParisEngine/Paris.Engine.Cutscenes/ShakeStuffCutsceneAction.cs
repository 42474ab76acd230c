// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Shakes the cast and a second cast member for Duration seconds.</summary>
    public class ShakeStuffCutsceneAction : CutsceneAction
    {
        public float Duration;
        public Vector2 MaxShake;
        public Vector2 MinShake;
        public Guid SecondCast;
        public float ShakeTime;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            cutscene.Shake(Duration, MinShake, MaxShake, ShakeTime, CastMember, cutscene.GetCast(SecondCast));
            Progress(Duration);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Progress(Duration);
        }
    }
}
