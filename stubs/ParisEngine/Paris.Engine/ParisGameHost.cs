// Stand-in for the game's engine, which is not part of this code.
// The engine host: the MonoGame window, stepping the game at a fixed 60 Hz and drawing the current context.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Messaging;
using Paris.Engine.Save;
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
            base.Draw(gameTime);
        }
    }
}
