// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Waits a number of seconds.</summary>
    public class WaitCutsceneAction : CutsceneAction
    {
        public float Duration;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            Progress(Duration);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Progress(Duration);
        }
    }
}
