// Stand-in for the game's engine, which is not part of this code.
// A cutscene placed in a scene: plays it from its start, telling every object when it starts and stops.
using System;
using Paris.Engine.Context;

namespace Paris.Engine.Cutscenes
{
    public class CutscenePlayer : GameObject2d
    {
        // The game's message numbers for "a cutscene starts" and "a cutscene stops".
        private const int CutsceneStartMessage = 22;
        private const int CutsceneStopMessage = 23;

        private bool _stopSent;

        public string CutscenePath;

        public Cutscene Cutscene { get; private set; }

        public override void Init()
        {
            base.Init();
            if (!string.IsNullOrEmpty(CutscenePath) && ContextManager.Singleton != null)
            {
                Cutscene = ContextManager.Singleton.LoadContent<Cutscene>(CutscenePath);
            }
        }

        public override void Reset()
        {
            base.Reset();
            _stopSent = false;
            if (Cutscene != null)
            {
                Cutscene.Start();
                SendMessageAll(CutsceneStartMessage, null);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (Cutscene == null || _stopSent)
            {
                return;
            }
            Cutscene.Tick(deltaTime);
            if (Cutscene.Finished)
            {
                _stopSent = true;
                SendMessageAll(CutsceneStopMessage, null);
            }
        }

        public override void Render()
        {
            base.Render();
            if (Cutscene != null && !Cutscene.Finished)
            {
                Cutscene.Render();
            }
        }
    }
}
