// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Shakes the camera for Duration seconds.</summary>
    public class ShakeCutsceneAction : CutsceneAction
    {
        public float Duration;
        public Vector2 MaxShake;
        public Vector2 MinShake;
        public float ShakeTime;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            cutscene.Shake(Duration, MinShake, MaxShake, ShakeTime);
            Progress(Duration);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Progress(Duration);
        }
    }
}
