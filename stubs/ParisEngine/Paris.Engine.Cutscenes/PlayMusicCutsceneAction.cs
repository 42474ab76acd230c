// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Audio;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Starts a music.</summary>
    public class PlayMusicCutsceneAction : CutsceneAction
    {
        public bool Loop;
        public string Music;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            if (AudioManager.Singleton != null)
            {
                AudioManager.Singleton.PlayMusic(new SoundID(Music), Loop);
            }
            Finished = true;
        }
    }
}
