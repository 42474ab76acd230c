// Stand-in for the game's engine, which is not part of this code.
// The engine host: the MonoGame window, stepping the game at a fixed 60 Hz and drawing the current context.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Messaging;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.System.Input;

namespace Paris.Engine
{
    public class ParisGameHost : Microsoft.Xna.Framework.Game
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>Length of one game step, in seconds.</summary>
        public const float FrameTime = 1f / 60f;

        public GraphicsDeviceManager Graphics { get; private set; }

        /// <summary>
        /// Debug on (the developer's switch +paris_debug): the debug menus (content under Menu\Debug) open with the
        /// buttons of the "Debug" input action set, one each, and the cheat buttons count. While one is shown the
        /// game does not tick.
        /// </summary>
        public static bool DebugEnabled { get; set; }

        private static readonly string[][] DEBUG_MENUS =
        {
            new[] { "DebugCheatMenu", "Menu\\Debug\\CheatManager" },
            new[] { "DebugLevelSelect", "Menu\\Debug\\DebugLevelSelect" },
            new[] { "DebugRecSelect", "Menu\\Debug\\DebugRecSelect" },
        };

        private GameMenu[] _debugMenus;

        /// <summary>
        /// Creates the window's device manager and the Renderer. The ContextManager (or the game's subclass of
        /// it) and EngineSettings are set up by the caller before Run.
        /// </summary>
        public ParisGameHost()
        {
            Graphics = new GraphicsDeviceManager(this);
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            new Renderer(Graphics);
        }

        /// <summary>Sizes the window to EngineSettings.GameResolution times the renderer's scale.</summary>
        protected override void Initialize()
        {
            EngineSettings settings = EngineSettings.Singleton;
            if (settings != null && settings.GameResolution != Vector2.Zero)
            {
                float scale = MathHelper.Max(1f, Renderer.Singleton.WindowedGameScale);
                Graphics.PreferredBackBufferWidth = (int)(settings.GameResolution.X * scale);
                Graphics.PreferredBackBufferHeight = (int)(settings.GameResolution.Y * scale);
                Graphics.ApplyChanges();
            }
            base.Initialize();
            Log.Info("Window {0}x{1}", GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
        }

        /// <summary>One fixed step: input, contexts (Tick, PostTick), delayed messages, sounds, saves.</summary>
        protected override void Update(GameTime gameTime)
        {
            InputManager.Singleton.Update(FrameTime);
            if (!DebugEnabled || !TickDebugMenus())
                ContextManager.Singleton.Tick(FrameTime);
            MessageSystem.Singleton.Tick();
            AudioManager.Singleton.Update(FrameTime);
            SaveSystemBase.Singleton.Update();
            if (ContextManager.Singleton.ExitRequested)
                Exit();
            base.Update(gameTime);
        }

        /// <summary>Clears to the current context's colour and has the context render.</summary>
        protected override void Draw(GameTime gameTime)
        {
            Renderer.Singleton.BeginFrame();
            ContextManager.Singleton.Render();
            if (_debugMenus != null)
            {
                foreach (GameMenu menu in _debugMenus)
                    menu.Render();
            }
            base.Draw(gameTime);
        }

        /// <summary>Opens or closes the debug menus by their buttons and ticks the one shown; true while one is shown.</summary>
        private bool TickDebugMenus()
        {
            if (_debugMenus == null)
            {
                _debugMenus = new GameMenu[DEBUG_MENUS.Length];
                for (int i = 0; i < DEBUG_MENUS.Length; i++)
                {
                    _debugMenus[i] = ContextManager.Singleton.LoadContent<GameMenu>(DEBUG_MENUS[i][1], true, false);
                    _debugMenus[i].Init();
                }
            }
            InputActionSet buttons = InputActionManager.Singleton.GetActionSet("Debug");
            GameMenu shown = Array.Find(_debugMenus, m => IsVisible(m));
            for (int i = 0; i < _debugMenus.Length; i++)
            {
                GameMenu menu = _debugMenus[i];
                InputAction button = buttons != null ? buttons.GetAction(DEBUG_MENUS[i][0]) : null;
                if (button != null && button.IsJustTriggered && (shown == null || shown == menu))
                {
                    // The debug menus are the local host's: when no one has joined yet, the keyboard that pressed the
                    // button joins as the host, as a press at the title screen does.
                    if (shown == null && PlayerManager.Singleton.GetLocalHost() == null)
                        PlayerManager.Singleton.AddPlayer(ParisInputType.KEYBOARD);
                    IsVisible(menu, shown == null);
                    if (menu.Controller == null)
                        menu.Controller = new MenuController();
                    shown = IsVisible(menu) ? menu : null;
                    InputManager.Singleton.Reset();
                    break;
                }
            }
            if (shown != null)
                shown.Tick(FrameTime);
            return shown != null;
        }

        /// <summary>The debug menus are the game's classes: each shows while its Visible is true.</summary>
        private static bool IsVisible(GameMenu menu, bool? show = null)
        {
            global::System.Reflection.PropertyInfo visible = menu.GetType().GetProperty("Visible");
            if (show.HasValue)
                visible.SetValue(menu, show.Value);
            return (bool)visible.GetValue(menu);
        }
    }
}
