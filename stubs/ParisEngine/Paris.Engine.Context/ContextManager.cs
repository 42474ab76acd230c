// Stand-in for the game's engine, which is not part of this code.
// Owns the current context: switches contexts behind a fade, ticks and renders the current one, loads content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.System.Popup;

namespace Paris.Engine.Context
{
    public class ContextManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        public enum PreloadingState
        {
            PostLevel,
        }

        /// <summary>Content loaded under one set of paths, kept until it is cleared.</summary>
        public class ContentStore
        {
            private readonly Dictionary<string, object> _loaded = new Dictionary<string, object>();

            /// <summary>Full path of a file or folder under the content folder.</summary>
            public string GetFilePath(string path)
            {
                return Path.Combine(ContentFolder, path.Replace('\\', '/'));
            }

            public T Load<T>(string path, bool reload)
            {
                object content;
                if (!reload && _loaded.TryGetValue(path, out content) && content is T)
                    return (T)content;
                content = ReadContent<T>(GetFilePath(path));
                _loaded[path] = content;
                return (T)content;
            }

            public void Clear()
            {
                _loaded.Clear();
            }
        }

        /// <summary>Folder that holds the content (.pbn files, under the paths the game names).</summary>
        public static string ContentFolder = Path.Combine(AppContext.BaseDirectory, "Content");

        /// <summary>Asked for by the command line; this stand-in loads and saves on the main thread.</summary>
        public static bool ThreadedLoad = true;
        public static bool ThreadedSaveSystem = true;

        public static ContextManager Singleton { get; protected set; }

        private readonly ContentStore _contextContent = new ContentStore();
        private string _pendingPath;
        private float _pendingFadeDuration;
        private bool _pendingFadeIn;
        private string _returnContextPath;
        private bool _exitPending;
        private float _fadeDuration;
        private float _fadeTimer;
        private int _fadeCount;

        public ContextManager()
        {
            Singleton = this;
            GlobalContentManager = new ContentStore();
            Popup = new PopupDialog();
            Fadestate = FadeState.FadedIn;
        }

        public Context CurrentContext { get; protected set; }
        public string CurrentContextPath { get; protected set; }
        public FadeState Fadestate { get; protected set; }
        /// <summary>The message box the menus show over the current context.</summary>
        public PopupDialog Popup { get; protected set; }

        /// <summary>Content kept across context switches.</summary>
        public ContentStore GlobalContentManager { get; private set; }
        /// <summary>While true, LoadContent keeps what it loads in the global store.</summary>
        public bool UseGlobalContentManager { get; set; }

        /// <summary>True while a context switch loads and inits the next context.</summary>
        public bool Loading { get; protected set; }
        public bool Serializing { get; set; }
        /// <summary>True only inside the maker's editor, which is not part of this code.</summary>
        public bool EditorMode { get; set; }
        public EditorRenderOption EditorOption { get; set; }
        /// <summary>Set once Exit's fade is over; the host then closes the game.</summary>
        public bool ExitRequested { get; private set; }

        /// <summary>Loads content/path.pbn once per context (or globally) and returns the shared object.</summary>
        public T LoadContent<T>(string path)
        {
            return LoadContent<T>(path, UseGlobalContentManager, false);
        }

        public T LoadContent<T>(string path, bool global, bool reload)
        {
            return (global ? GlobalContentManager : _contextContent).Load<T>(path, reload);
        }

        /// <summary>
        /// Reads the file file.pbn through BinaryContentManager. Art is not shipped: a missing texture is a
        /// blank one the size of the screen and a missing sound a silent one.
        /// </summary>
        public static T ReadContent<T>(string file)
        {
            string pbn = file + ".pbn";
            if (File.Exists(pbn))
                return (T)BinaryContentManager.Singleton.Read(pbn);
            if (typeof(T) == typeof(Texture2D))
            {
                // As large as the screen, so that a picture drawn into a background fits.
                Vector2 size = EngineSettings.Singleton != null ? EngineSettings.Singleton.GameResolution : Vector2.Zero;
                return (T)(object)new Texture2D(Renderer.Singleton.GraphicsDevice, Math.Max(16, (int)size.X), Math.Max(16, (int)size.Y));
            }
            if (typeof(T) == typeof(SoundEffect))
                return (T)(object)new SoundEffect(new byte[2 * 2205], 22050, AudioChannels.Mono);
            throw new FileNotFoundException("Content not found: " + pbn, pbn);
        }

        public void SwitchToContext(string contextPath)
        {
            SwitchToContext(contextPath, 1f, Color.Black, false, true);
        }

        /// <summary>
        /// Fades out, then unloads the current context and inits the one at contextPath: a context class's
        /// (assembly qualified) name or a content path. An empty path goes back to the menu kept by the
        /// last switch made from a menu with keepReturnContext.
        /// </summary>
        public void SwitchToContext(string contextPath, float fadeDuration, Color fadeColor, bool keepReturnContext = false, bool fadeIn = true)
        {
            if (string.IsNullOrEmpty(contextPath))
                contextPath = _returnContextPath;
            if (string.IsNullOrEmpty(contextPath))
            {
                Log.Warn("SwitchToContext: no context to go back to");
                return;
            }
            // The context to come back to is a menu: a switch kept from anything else (a scene, a screen between
            // two fights) leaves the menu there is as the one to go back to.
            if (keepReturnContext && CurrentContext is Paris.Engine.Menu.Control.MenuBase)
                _returnContextPath = CurrentContextPath;
            _pendingPath = contextPath;
            _pendingFadeDuration = fadeDuration;
            _pendingFadeIn = fadeIn;
            if (CurrentContext != null && Fadestate != FadeState.FadedOut && Fadestate != FadeState.FadingOut)
                RequestFadeOut(fadeDuration, fadeColor, true);
        }

        public void RequestFadeOut(float duration)
        {
            RequestFadeOut(duration, Color.Black, true);
        }

        /// <summary>Covers the picture with the colour over duration seconds (the colour is not drawn here); with fadeAudio the music fades out with it.</summary>
        public void RequestFadeOut(float duration, Color color, bool fadeAudio = true)
        {
            if (fadeAudio)
                AudioManager.Singleton.MusicFaded = true;
            StartFade(duration, FadeState.FadingOut, FadeState.FadedOut);
        }

        public void RequestFadeIn(float duration = 1f)
        {
            AudioManager.Singleton.MusicFaded = false;
            StartFade(duration, FadeState.FadingIn, FadeState.FadedIn);
        }

        public void StartImmediatelyFadedOut(Color color)
        {
            StartFade(0f, FadeState.FadingOut, FadeState.FadedOut);
        }

        /// <summary>Fades out, then asks the host to close the game.</summary>
        public void Exit(float duration, Color color)
        {
            _exitPending = true;
            RequestFadeOut(duration, color, true);
        }

        /// <summary>The pool manager preloads on the main thread here, so it is always ready.</summary>
        public void WaitUntilPoolManagerIsInitialized(PreloadingState state)
        {
        }

        /// <summary>Pauses the current context when it can be paused.</summary>
        public static void PauseCurrentContext()
        {
            Context context = Singleton != null ? Singleton.CurrentContext : null;
            if (context != null && context.IsPausable)
                context.Pause();
        }

        /// <summary>Advances the fade, carries out a waiting switch, then ticks the current context.</summary>
        public virtual void Tick(float deltaTime)
        {
            if (Fadestate == FadeState.FadingOut || Fadestate == FadeState.FadingIn)
            {
                _fadeTimer += deltaTime;
                if (_fadeTimer >= _fadeDuration)
                    Fadestate = Fadestate == FadeState.FadingOut ? FadeState.FadedOut : FadeState.FadedIn;
            }
            if (_exitPending && Fadestate == FadeState.FadedOut)
            {
                _exitPending = false;
                ExitRequested = true;
                Log.Info("Exit requested");
            }
            if (_pendingPath != null && (CurrentContext == null || Fadestate == FadeState.FadedOut))
                DoSwitch();
            // A context that is being faded out to a switch has done its part: it does not tick.
            if (CurrentContext != null && _pendingPath == null)
            {
                CurrentContext.Tick(deltaTime);
                CurrentContext.PostTick(deltaTime);
            }
        }

        public virtual void Render()
        {
            if (CurrentContext != null)
                CurrentContext.Render();
        }

        private void StartFade(float duration, FadeState fading, FadeState done)
        {
            _fadeCount++;
            _fadeDuration = duration;
            _fadeTimer = 0f;
            Fadestate = duration > 0f ? fading : done;
        }

        private void DoSwitch()
        {
            string path = _pendingPath;
            _pendingPath = null;
            Loading = true;
            if (CurrentContext != null)
                CurrentContext.Uninit();
            _contextContent.Clear();
            if (AudioManager.Singleton.MusicFaded)
                AudioManager.Singleton.StopMusic();
            Context next = CreateContext(path);
            CurrentContext = next;
            CurrentContextPath = path;
            Log.Info("Context switched to {0}", path);
            int fadeCount = _fadeCount;
            next.Init();
            Loading = false;
            // The switch fades in, unless the new context asked for a fade of its own while it started.
            if (_pendingFadeIn && fadeCount == _fadeCount)
                RequestFadeIn(_pendingFadeDuration);
        }

        private Context CreateContext(string path)
        {
            if (path.IndexOf('\\') < 0 && path.IndexOf('/') < 0)
            {
                Type type = Type.GetType(path, false);
                if (type == null)
                {
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = assembly.GetType(path, false);
                        if (type != null)
                            break;
                    }
                }
                if (type != null)
                    return (Context)Activator.CreateInstance(type);
            }
            return ReadContent<Context>(_contextContent.GetFilePath(path));
        }
    }
}
