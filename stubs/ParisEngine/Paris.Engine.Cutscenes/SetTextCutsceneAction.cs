// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Shows a text on a text cast for Duration seconds.</summary>
    public class SetTextCutsceneAction : CutsceneAction
    {
        public float Duration;
        public LocID TextID = new LocID("");

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            TextCutsceneCast text = CastMember as TextCutsceneCast;
            if (text != null)
            {
                text.SetText(TextID);
            }
            Progress(Duration);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Progress(Duration);
        }
    }
}
