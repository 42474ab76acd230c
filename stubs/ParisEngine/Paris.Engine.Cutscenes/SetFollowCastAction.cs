// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Makes the camera follow a cast member.</summary>
    public class SetFollowCastAction : CutsceneAction
    {
        public Guid FollowCast;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            cutscene.FollowCast = cutscene.GetCast(FollowCast);
            Finished = true;
        }
    }
}
