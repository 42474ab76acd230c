// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Puts the cast at a position.</summary>
    public class TeleportCutsceneAction : CutsceneAction
    {
        public Vector2 Position;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (CastMember != null)
            {
                CastMember.Position = Position;
            }
            Finished = true;
        }
    }
}
