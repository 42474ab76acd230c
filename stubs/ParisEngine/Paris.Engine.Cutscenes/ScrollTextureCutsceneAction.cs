// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Scrolls a texture cast at ScrollSpeed pixels a second for Duration seconds.</summary>
    public class ScrollTextureCutsceneAction : CutsceneAction
    {
        public float Duration;
        public Vector2 ScrollSpeed;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (!(CastMember is TextureCutsceneCast))
            {
                Finished = true;
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            ((TextureCutsceneCast)CastMember).ScrollOffset += ScrollSpeed * deltaTime;
            Progress(Duration);
        }
    }
}
