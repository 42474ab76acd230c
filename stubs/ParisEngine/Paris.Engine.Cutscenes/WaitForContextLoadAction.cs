// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.Context;

namespace Paris.Engine.Cutscenes
{
    /// <summary>Waits until no context is loading.</summary>
    public class WaitForContextLoadAction : CutsceneAction
    {
        public override void Start(Cutscene cutscene)
        {
            base.Start(cutscene);
            Finished = ContextManager.Singleton == null || !ContextManager.Singleton.Loading;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Finished = !ContextManager.Singleton.Loading;
        }
    }
}
