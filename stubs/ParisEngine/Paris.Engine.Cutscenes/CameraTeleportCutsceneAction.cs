// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Puts the cutscene's camera at a position.</summary>
    public class CameraTeleportCutsceneAction : CutsceneAction
    {
        public Vector2 TargetPosition;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            cutscene.FollowCast = null;
            cutscene.CameraPosition = TargetPosition;
            Finished = true;
        }
    }
}
