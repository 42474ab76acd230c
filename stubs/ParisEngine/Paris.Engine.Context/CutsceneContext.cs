// Stand-in for the game's engine, which is not part of this code.
// The context that plays the cutscenes of CutscenesToLoad one after the other, then switches to NextContext.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Cutscenes;
using Paris.System.Input;

namespace Paris.Engine.Context
{
    public class CutsceneContext : Context
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private Cutscene[] _cutscenes = new Cutscene[0];
        private int _current;
        private bool _leaving;

        /// <summary>Any button skips a cutscene (otherwise only the accept button does).</summary>
        public static bool AllowAnyButtonToSkip;
        public static string[] CutscenesToLoad = new string[0];
        /// <summary>The context shown after the last cutscene (a context class's name or a content path).</summary>
        public static string NextContext;

        public static void SwitchTo(float fadeDuration)
        {
            SwitchTo(fadeDuration, Color.Black, false, true);
        }

        public static void SwitchTo(float fadeDuration, bool fadeAudio, bool fadeIn)
        {
            SwitchTo(fadeDuration, Color.Black, fadeAudio, fadeIn);
        }

        /// <summary>Fades out (the music too when fadeAudio), then plays the cutscenes.</summary>
        public static void SwitchTo(float fadeDuration, Color fadeColor, bool fadeAudio, bool fadeIn)
        {
            if (fadeAudio && AudioManager.Singleton != null)
            {
                AudioManager.Singleton.StopMusic(fadeDuration);
            }
            ContextManager.Singleton.SwitchToContext(typeof(CutsceneContext).AssemblyQualifiedName, fadeDuration, fadeColor, false, fadeIn);
        }

        public override Color ClearColor
        {
            get { return _current < _cutscenes.Length ? _cutscenes[_current].BackgroundColor : Color.Black; }
        }

        public override void Init()
        {
            base.Init();
            string[] paths = CutscenesToLoad ?? new string[0];
            _cutscenes = new Cutscene[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                _cutscenes[i] = ContextManager.Singleton.LoadContent<Cutscene>(paths[i]);
                Log.Info("Cutscene loaded: {0}", paths[i]);
            }
            _current = 0;
            _leaving = false;
            if (_cutscenes.Length > 0)
            {
                _cutscenes[0].Start();
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (_leaving)
            {
                return;
            }
            if (_current < _cutscenes.Length)
            {
                Cutscene cutscene = _cutscenes[_current];
                InputManager input = InputManager.Singleton;
                if (input != null && (AllowAnyButtonToSkip ? input.SomeonePressedSomething(true, false) : input.SomeonePressedA(true, false)) != ParisInputType.None)
                {
                    cutscene.Skip();
                }
                cutscene.Tick(deltaTime);
                if (!cutscene.Finished)
                {
                    return;
                }
                _current++;
                if (_current < _cutscenes.Length)
                {
                    _cutscenes[_current].Start();
                    return;
                }
            }
            _leaving = true;
            Log.Info("Cutscenes over, next: {0}", NextContext);
            ContextManager.Singleton.SwitchToContext(NextContext, 1f, Color.Black, false, true);
        }

        public override void Render()
        {
            base.Render();
            if (_current < _cutscenes.Length)
            {
                _cutscenes[_current].Render();
            }
        }
    }
}
