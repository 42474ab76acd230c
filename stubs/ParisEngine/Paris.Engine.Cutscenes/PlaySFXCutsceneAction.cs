// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Audio;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Plays a sound.</summary>
    public class PlaySFXCutsceneAction : CutsceneAction
    {
        public SoundID SndID = new SoundID();

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (AudioManager.Singleton != null)
            {
                AudioManager.Singleton.PlaySound(SndID);
            }
            Finished = true;
        }
    }
}
