// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Shakes the cast hard, as an explosion does, for ShakeDuration seconds.</summary>
    public class ShipExplosionShakeCutsceneAction : CutsceneAction
    {
        public float ShakeDuration;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            cutscene.Shake(ShakeDuration, new Vector2(1f, 1f), new Vector2(3f, 3f), 1f / 30f, CastMember);
            Progress(ShakeDuration);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Progress(ShakeDuration);
        }
    }
}
