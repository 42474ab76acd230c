using System;
using Paris.Engine.Cutscenes;
using Paris.Game.HUD;

namespace Paris.Game.Cutscenes
{
    /// <summary>
    /// Starts the game's theme (the title screen music) and finishes at once.
    /// </summary>
    public class PlayThemeMusicCutsceneAction : CutsceneAction
    {
        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            GameInfo.Singleton.PlayTitleScreenMusic();
            Finished = true;
        }
    }
}
