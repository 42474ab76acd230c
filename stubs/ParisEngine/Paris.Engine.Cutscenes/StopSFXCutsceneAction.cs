// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Audio;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Stops a sound.</summary>
    public class StopSFXCutsceneAction : CutsceneAction
    {
        public bool Immediate;
        public SoundID SndID = new SoundID();

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (AudioManager.Singleton != null)
            {
                AudioManager.Singleton.StopSound(SndID, Immediate);
            }
            Finished = true;
        }
    }
}
