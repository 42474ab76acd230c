// Stand-in for the game's engine, which is not part of this code.
// Renderer: clears the window to the current context's ClearColor; draw calls draw nothing.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Context;
using Paris.Engine.Controller;
using Paris.Engine.Data;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Graphics.Shaders;
using Paris.System.Input;

namespace Paris.Engine.Graphics
{
    public class Renderer
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        public enum Alignment
        {
            Left,
            Center,
            Right,
            TopLeft,
            TopRight,
            BottomCenter,

            // Upper-case spellings used by some files.
            LEFT = Left,
            CENTER = Center,
            RIGHT = Right,
        }

        public enum VerticalAlignment
        {
            TOP,
            MIDDLE,
            BOTTOM,
        }

        /// <summary>Font indexes known by name.</summary>
        public static class FontId
        {
            public const int Debug = 0;
        }

        /// <summary>Draws controller button glyphs; with no art it draws nothing and measures one cell per button.</summary>
        public class ButtonRenderer
        {
            public MenuController CurrentController { get; set; }

            public bool DisableButtonFlashing { get; set; }

            public Vector2 MeasureButtonCombo(GamePadButtonType buttonType, List<int> buttons, int font)
            {
                Vector2 cell = FontList.CellSize;
                return new Vector2(cell.X * 2 * Math.Max(1, buttons.Count), cell.Y);
            }

            public void RenderButtonCombo(GamePadButtonType buttonType, List<int> buttons, int font, Vector2 position, Alignment alignment = Alignment.Left, Color? color = null, float renderPriority = 0f, bool flash = true)
            {
            }
        }

        private struct State
        {
            public Vector2 Pos;
            public Viewport Viewport;
            public float Scale;
            public bool DepthEnabled;
            public RenderTarget2D Target;
            public Matrix Projection;
        }

        private readonly Stack<State> _states = new Stack<State>();
        private bool _fullscreen;

        /// <summary>Window scale forced from the command line (0 = none).</summary>
        public static float ForcedScale;

        public static Renderer Singleton { get; private set; }

        public GraphicsDeviceManager GraphicsMgr { get; private set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return GraphicsMgr != null ? GraphicsMgr.GraphicsDevice : null; }
        }

        public ButtonRenderer ButtonRender { get; } = new ButtonRenderer();

        public RenderPriorityList PriorityManager { get; set; } = new RenderPriorityList();

        public IFontShader CurrentFontShader { get; set; }
        public IFontShaderData CurrentFontShaderData { get; set; }
        public GradientFontShader GradientFontShader { get; } = new GradientFontShader();
        public InnerOutlineFontShader InnerOutlineFontShader { get; } = new InnerOutlineFontShader();
        public InnerGlowFontShader InnerGlowFontShader { get; } = new InnerGlowFontShader();

        public int DebugFontID { get; set; } = FontId.Debug;

        /// <summary>The picture is drawn mirrored left to right.</summary>
        public bool Flip { get; set; }

        public float GameScale { get; set; } = 1f;
        public float WindowedGameScale { get; set; } = 1f;

        public Vector2 CurrentPos { get; private set; }
        public Viewport CurrentViewport { get; private set; }
        public float CurrentScale { get; private set; } = 1f;
        public bool CurrentDepthEnabled { get; private set; }
        public RenderTarget2D CurrentRenderTarget { get; private set; }
        public Matrix CurrentProjection { get; private set; } = Matrix.Identity;

        public Renderer(GraphicsDeviceManager graphics)
        {
            GraphicsMgr = graphics;
            Singleton = this;
            if (ForcedScale > 0f)
            {
                GameScale = WindowedGameScale = ForcedScale;
            }
        }

        public bool Fullscreen
        {
            get { return _fullscreen; }
            set
            {
                if (_fullscreen == value)
                {
                    return;
                }
                _fullscreen = value;
                if (GraphicsMgr != null)
                {
                    GraphicsMgr.IsFullScreen = value;
                    GraphicsMgr.ApplyChanges();
                }
                Log.Info("Fullscreen {0}", value);
            }
        }

        /// <summary>Size of the game picture in pixels.</summary>
        public Vector2 ScreenSize
        {
            get
            {
                EngineSettings settings = EngineSettings.Singleton;
                if (settings != null && settings.GameResolution != Vector2.Zero)
                {
                    return settings.GameResolution;
                }
                GraphicsDevice device = GraphicsDevice;
                return device != null ? new Vector2(device.Viewport.Width, device.Viewport.Height) : Vector2.Zero;
            }
        }

        /// <summary>Makes the device's viewport cover the whole back buffer (after a window size change).</summary>
        public void SetViewport()
        {
            GraphicsDevice device = GraphicsDevice;
            if (device != null)
            {
                device.Viewport = new Viewport(0, 0, device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight);
                CurrentViewport = device.Viewport;
            }
        }

        /// <summary>Starts a frame: clears the window to the current context's ClearColor.</summary>
        public void BeginFrame()
        {
            GraphicsDevice device = GraphicsDevice;
            if (device == null)
            {
                return;
            }
            _states.Clear();
            device.SetRenderTarget(null);
            CurrentRenderTarget = null;
            CurrentViewport = device.Viewport;
            Context.Context context = ContextManager.Singleton != null ? ContextManager.Singleton.CurrentContext : null;
            device.Clear(context != null ? context.ClearColor : Color.Black);
        }

        public void Begin(bool sortImmediate, Vector2 pos, Viewport viewport, float scale, bool depthEnabled, IShader shader = null, IShaderData shaderData = null)
        {
            CurrentPos = pos;
            CurrentViewport = viewport;
            CurrentScale = scale;
            CurrentDepthEnabled = depthEnabled;
        }

        public void End()
        {
        }

        public void PushCurrentState()
        {
            _states.Push(new State
            {
                Pos = CurrentPos,
                Viewport = CurrentViewport,
                Scale = CurrentScale,
                DepthEnabled = CurrentDepthEnabled,
                Target = CurrentRenderTarget,
                Projection = CurrentProjection,
            });
        }

        /// <summary>Saves the current state and starts drawing with new settings, into a render target when one is given.</summary>
        public void Push(bool sortImmediate, Vector2 pos, Viewport viewport, float scale, bool depthEnabled, RenderTarget2D target, Matrix projection, IShader shader = null, IShaderData shaderData = null)
        {
            PushCurrentState();
            Begin(sortImmediate, pos, viewport, scale, depthEnabled, shader, shaderData);
            CurrentProjection = projection;
            SetTarget(target);
        }

        public void Pop()
        {
            if (_states.Count == 0)
            {
                return;
            }
            State state = _states.Pop();
            CurrentPos = state.Pos;
            CurrentViewport = state.Viewport;
            CurrentScale = state.Scale;
            CurrentDepthEnabled = state.DepthEnabled;
            CurrentProjection = state.Projection;
            SetTarget(state.Target);
        }

        private void SetTarget(RenderTarget2D target)
        {
            if (target == CurrentRenderTarget)
            {
                return;
            }
            CurrentRenderTarget = target;
            GraphicsDevice device = GraphicsDevice;
            if (device != null)
            {
                device.SetRenderTarget(target);
                if (target != null)
                {
                    device.Clear(Color.Transparent);
                }
            }
        }

        /// <summary>
        /// A blank (transparent) texture made in code, standing in for missing art. Needs the window's
        /// device; null when there is none.
        /// </summary>
        public static Texture2D CreatePlaceholderTexture(int width, int height)
        {
            GraphicsDevice device = Singleton != null ? Singleton.GraphicsDevice : null;
            if (device == null)
            {
                return null;
            }
            Texture2D texture = new Texture2D(device, Math.Max(1, width), Math.Max(1, height));
            texture.SetData(new Color[texture.Width * texture.Height]);
            return texture;
        }

        /// <summary>Size of a text in the font: a fixed cell per character, lines stacked.</summary>
        public Vector2 MeasureString(int font, string text)
        {
            return FontList.Measure(font, text);
        }

        public Vector2 MeasureString(int font, MenuController controller, string text)
        {
            return FontList.Measure(font, text);
        }

        public Vector2 MeasureString(int font, MenuController controller, char character)
        {
            return FontList.Measure(font, character.ToString());
        }

        // Draw calls: nothing is drawn.

        public void DrawText(int font, Vector2 position, string text, Color color, Color outlineColor, float renderPriority = 0f)
        {
        }

        public void DrawTextAligned(int font, Vector2 position, string text, Color color, Color outlineColor, Alignment alignment = Alignment.Left, float scale = 1f, float renderPriority = 0f)
        {
        }

        public void DrawTexture(Texture2D texture, Vector2 sourcePosition, Vector2 sourceSize, Vector2 position, Vector2 size, Color color, float renderPriority)
        {
        }

        public void DrawTexture(Texture2D texture, Vector2 sourcePosition, Vector2 sourceSize, Vector2 position, Vector2 size, float rotation, Vector2 origin, SpriteEffects effects, Color color, float renderPriority = 0f)
        {
        }

        public void DrawTexture(Texture2D texture, Rectangle sourceRectangle, Vector2 position, Vector2 origin, float rotation, float scale, SpriteEffects effects, Color color, float renderPriority)
        {
        }

        public void DrawTexture(Texture2D texture, Rectangle sourceRectangle, Vector2 position, Vector2 origin, float rotation, Vector2 scale, SpriteEffects effects, Color color, float renderPriority)
        {
        }

        public void DrawRectangle(Rectangle rectangle, Color color, float renderPriority = 0f, bool filled = false)
        {
        }

        public void DrawBox(Rectangle rectangle, Color color, float renderPriority = 0f)
        {
        }

        public void DrawDot(Vector2 position, Color color, float renderPriority = 0f)
        {
        }

        public void DrawCircle(Vector2 center, float radius, Color color, float renderPriority = 0f)
        {
        }

        public void DrawLine(Vector2 start, Vector2 end, Color color, float renderPriority = 0f)
        {
        }

        public void DrawBresenhamLine(Vector2 start, Vector2 end, int width, Color color)
        {
        }
    }
}
