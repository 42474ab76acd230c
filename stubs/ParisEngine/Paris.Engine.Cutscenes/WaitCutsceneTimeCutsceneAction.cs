// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Waits until the cutscene has played CutsceneTime seconds.</summary>
    public class WaitCutsceneTimeCutsceneAction : CutsceneAction
    {
        public float CutsceneTime;

        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            Finished = cutscene.Time >= CutsceneTime;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Finished = Cutscene.Time >= CutsceneTime;
        }
    }
}
