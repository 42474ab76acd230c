// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Audio;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Shows a line in a dialog cast for Duration seconds (at least until the whole line is shown).</summary>
    public class DialogAction : CutsceneAction
    {
        public bool DialogSoundEnabled;
        public SoundID DialogSoundID = new SoundID();
        public float Duration;
        public LocID TextID = new LocID("");

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            DialogCutsceneCast dialog = CastMember as DialogCutsceneCast;
            if (dialog == null)
            {
                Finished = true;
                return;
            }
            dialog.SetText(TextID, DialogSoundID, DialogSoundEnabled);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            bool timeOver = Progress(Duration) >= 1f;
            Finished = timeOver && ((DialogCutsceneCast)CastMember).TextComplete;
        }
    }
}
