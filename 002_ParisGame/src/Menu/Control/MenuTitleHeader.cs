/*
 * Draws a menu heading over two grid animations and runs a short intro for it. Once the overlay
 * grid finishes, or straight away when the grid is hidden, the title appears dim and over one
 * second steps to half lit and then to fully lit. Tick drives this sequence through
 * _titleAnimationTimer and ApplyGlowBrightness, which sets the four glow colours that Render
 * reads. Render builds the title from several passes of two fonts in an offscreen render target,
 * then copies that target to the screen one pixel row at a time with a drifting one-pixel
 * horizontal jitter. Play restarts the sequence, SkipIntro jumps over part or all of it, and Reset
 * calls them according to StartWithIntro.
 */
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Graphics.Shaders;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Game.Menu.Control;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.ComponentModel;

namespace Paris.Game.Menu.Control
{
	/// <summary>
	/// UI element that draws a menu heading over an animated grid, with a glowing title
	/// that lights up in steps once the grid has appeared.
	/// </summary>
	public class MenuTitleHeader : MenuObject
	{
        /// <summary>
        /// Scrolling grid behind the title; it is rendered whenever ShowGrid is set, including in
        /// editor mode.
        /// </summary>
        AnimatedObject2d _gridBG = new AnimatedObject2d();
        /// <summary>
        /// Appearing overlay grid. When ShowGrid is set, the title appears only after this
        /// animation reports Finished. It is only rendered outside editor mode.
        /// </summary>
        AnimatedObject2d _gridOverlay = new AnimatedObject2d();

        /// <summary>
        /// Title to display
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Title of the header to draw.")]
        public LocID Title { get; set; } = new LocID();

        /// <summary>
        /// When non-empty, this text is drawn instead of the localised Title. Reset clears it, and
        /// nothing is drawn while Title is empty even if this is set.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Title of the header to draw.")]
        public string TitleOverride { get; set; } = "";

        /// <summary>
        /// Title offset from origin
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Title offset from origin (dependent on alignment)")]
        public Vector2 TitleOffset { get; set; } = Vector2.Zero;

        /// <summary>
        /// Alignment of title text
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Title text alignment")]
        public Renderer.Alignment Alignment { get; set; } = Renderer.Alignment.CENTER;

        /// <summary>
        /// When false, neither grid is rendered and Tick shows the title on the first visible tick
        /// without waiting for the overlay.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Show the grid?")]
        public bool ShowGrid { get; set; } = true;

        /// <summary>
        /// When false, Reset jumps straight to the dim-to-lit glow step through SkipIntro(false).
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Start with the intro animation? or skip?")]
        public bool StartWithIntro { get; set; } = true;

        /// <summary>
        /// Filled face font, drawn through the inner glow shader.
        /// </summary>
        FontID _titleFont = new FontID("PanzerPunk");
        /// <summary>
        /// Outline-only font used for the shadow and border passes.
        /// </summary>
        FontID _titleOutlineFont = new FontID("PanzerPunkOutlineOnly");

        public FontID TextFont
        {
            get
            {
                return _titleFont;
            }
        }

        public FontID OutlineFont
        {
            get
            {
                return _titleOutlineFont;
            }
        }

        /// <summary>
        /// Holds the composed title at full game resolution. It is created in Init and disposed in
        /// Uninit, and its contents are kept between uses.
        /// </summary>
        RenderTarget2D _headingRenderTarget;

        // Animation

        const float TITLE_ANIM_DURATION = 1.0f;
        /// <summary>
        /// Vertical distance of the title anchor from the top edge, before TitleOffset is applied.
        /// </summary>
        const float TITLE_OFFSET_Y = 74.0f;

        /// <summary>
        /// Set when the glow reaches fully lit in Tick, or set at once by SkipIntro.
        /// </summary>
        public bool IsDonePlaying { get; private set; }

        public bool IsTitleVisible { get; private set; }

        /// <summary>
        /// True only for the single Tick in which the glow timer crosses 0.5 seconds remaining; it
        /// is cleared again at the start of every Tick.
        /// </summary>
        public bool HalfwayLit { get; private set; }

        /// <summary>
        /// Counts down from TITLE_ANIM_DURATION while the title is visible; zero or below means no
        /// glow step is pending.
        /// </summary>
        float _titleAnimationTimer;

        /// <summary>
        /// Drives the scanline jitter. It grows only while Visible and Play does not reset it.
        /// </summary>
        float _scanlineTimer = 0.0f;

        // Glow

        private InnerGlowFontShaderData _innerGlowFontShaderData;
        /// <summary>
        /// These starting values match the DimOutline step, so the title starts unlit.
        /// </summary>
        private Color _glowOuterLeftColor = Color.Transparent;
        private Color _glowOuterRightColor = Color.Transparent;
        private Color _glowBorderColor = PanzerPaladinColors.UNLIT_TITLE;
        private Color _glowInnerColor = Color.Transparent;

        /// <summary>
        /// Steps of the title glow, applied by Tick in this order.
        /// </summary>
        public enum GlowBrightness
        {
            DimOutline,
            HalfwayLit,
            FullyLit,
        }

        /// <summary>
        /// Initialises the header
        /// </summary>
        public override void Init()
        {
            // Sized to the whole game resolution so the title can be drawn at screen coordinates
            // and copied back row by row.
            _headingRenderTarget = new RenderTarget2D( Renderer.Singleton.GraphicsDevice, (int)EngineSettings.Singleton.GameResolution.X, (int)EngineSettings.Singleton.GameResolution.Y, false,
                SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents );

            _gridBG.AnimationSetPath = "2d\\Animations\\Menu\\GridStripe\\GridStripe";
            _gridBG.Init();

            _gridOverlay.AnimationSetPath = "2d\\Animations\\Menu\\GridStripe\\GridStripe";
            _gridOverlay.Init();

            base.Init();

            _gridBG.CurrentAnimationName = "Scrollinggrid";
            _gridOverlay.CurrentAnimationName = "Overlayappear";

            // The shader data is used only by the glowing render path, which also runs only
            // outside editor mode.
            if ( !ContextManager.Singleton.EditorMode )
            {
                _innerGlowFontShaderData = Renderer.Singleton.InnerGlowFontShader.CreateData();
                _innerGlowFontShaderData.TextColor = Color.Transparent;
                _innerGlowFontShaderData.TextColor2 = PanzerPaladinColors.TITLE_GLOW_INNER;
            }
        }

        public override void Uninit()
        {
            base.Uninit();

            // The null check and reset mean a repeated Uninit does not dispose the target twice.
            if ( _headingRenderTarget != null )
            {
                _headingRenderTarget.Dispose();
                _headingRenderTarget = null;
            }
        }

        /// <summary>
        /// Resets the header
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            TitleOverride = "";

            // Restarts the grids and the title sequence; with StartWithIntro off, SkipIntro then
            // jumps ahead.
            Play();

            if ( !StartWithIntro )
            {
                SkipIntro( false );
            }
        }

        public void Play()
        {
            // Both grids go back to their first animations, and the title stays hidden until Tick
            // sees the overlay finish.
            _gridBG.CurrentAnimationName = "Scrollinggrid";
            _gridBG.Reset();

            _gridOverlay.CurrentAnimationName = "Overlayappear";
            _gridOverlay.Reset();

            _titleAnimationTimer = 0;
            IsTitleVisible = false;
            IsDonePlaying = false;
            HalfwayLit = false;
        }

        /// <summary>
        /// If you want to skip some animations; use this
        /// </summary>
        /// <param name="fullSkip">true: the whole animation is skipped. false: the grid will be drawn, but skip until glow animation</param>
        public void SkipIntro( bool fullSkip )
        {
            Play();

            // Putting both grids on their last frame shows them fully appeared without playing
            // them.
            _gridBG.CurrentFrameID = _gridBG.CurrentAnimationFrameCount - 1;
            _gridOverlay.CurrentFrameID = _gridOverlay.CurrentAnimationFrameCount - 1;
            IsTitleVisible = true;
            IsDonePlaying = true;
            HalfwayLit = false;

            // A full skip leaves the timer at zero, so Tick runs no glow steps and the title stays
            // fully lit. Otherwise the timer restarts at one second from the dim outline and Tick
            // lights the title as in a normal intro, even though IsDonePlaying is already true.
            if ( fullSkip )
            {
                _titleAnimationTimer = 0;
                ApplyGlowBrightness( GlowBrightness.FullyLit );
            }
            else
            {
                _titleAnimationTimer = TITLE_ANIM_DURATION;
                ApplyGlowBrightness( GlowBrightness.DimOutline );
            }
        }

        /// <summary>
        /// Sets the four colours Render uses. DimOutline shows only an unlit border, HalfwayLit
        /// adds the two side shadows, and FullyLit sets all four to their glow colours.
        /// </summary>
        private void ApplyGlowBrightness( GlowBrightness brightness )
        {
            switch ( brightness )
            {
                case GlowBrightness.DimOutline:
                    {
                        _glowOuterLeftColor = Color.Transparent;
                        _glowOuterRightColor = Color.Transparent;
                        _glowBorderColor = PanzerPaladinColors.UNLIT_TITLE;
                        _glowInnerColor = Color.Transparent;
                        break;
                    }
                case GlowBrightness.HalfwayLit:
                    {
                        _glowOuterLeftColor = PanzerPaladinColors.LIT_STEP_TITLE;
                        _glowOuterRightColor = PanzerPaladinColors.LIT_STEP_TITLE;
                        _glowBorderColor = PanzerPaladinColors.UNLIT_TITLE;
                        _glowInnerColor = Color.Transparent;
                        break;
                    }
                case GlowBrightness.FullyLit:
                    {
                        _glowOuterLeftColor = PanzerPaladinColors.TITLE_GLOW_LEFT;
                        _glowOuterRightColor = PanzerPaladinColors.TITLE_GLOW_RIGHT;
                        _glowBorderColor = PanzerPaladinColors.TITLE_GLOW_BORDER;
                        _glowInnerColor = PanzerPaladinColors.TITLE_GLOW_INNER;
                        break;
                    }
            }
        }

        /// <summary>
        /// Updates the header
        /// </summary>
        /// <param name="deltaTime">Amount of time that has passed since the last call (in seconds)</param>
        public override void Tick( float deltaTime )
        {
            base.Tick( deltaTime );

            HalfwayLit = false;

            if ( Visible )
            {
                if ( IsTitleVisible )
                {
                    if ( _titleAnimationTimer > 0 )
                    {
                        _titleAnimationTimer -= deltaTime;

                        float fade = 0.5f;
                        // Example: a timer of 0.52 with deltaTime 0.05 becomes 0.47. Since 0.47 <
                        // 0.5 and 0.52 >= 0.5, this tick lights halfway. A delta that crosses both
                        // 0.5 and zero at once applies both steps, with FullyLit applied last.
                        HalfwayLit = _titleAnimationTimer < fade && _titleAnimationTimer + deltaTime >= fade;

                        if ( HalfwayLit )
                        {
                            ApplyGlowBrightness( GlowBrightness.HalfwayLit );
                        }
                        if ( _titleAnimationTimer <= 0 )
                        {
                            ApplyGlowBrightness( GlowBrightness.FullyLit );

                            IsDonePlaying = true;
                        }
                    }
                }
                else if ( _gridOverlay.Finished || !ShowGrid )
                {
                    IsTitleVisible = true;
                    _titleAnimationTimer = TITLE_ANIM_DURATION;
                    ApplyGlowBrightness( GlowBrightness.DimOutline );
                }

                // Grids advance only while Visible and after the title logic, so the overlay's
                // finished state is seen on the following tick.
                _gridBG.Tick( deltaTime );
                _gridOverlay.Tick( deltaTime );

                _scanlineTimer += deltaTime;
            }
        }

        private void DrawText( FontID font, Vector2 offset, string text, Color color )
        {
            Renderer renderer = Renderer.Singleton;

            // The anchor starts TITLE_OFFSET_Y down from the top; its x origin depends on
            // Alignment.
            Vector2 offsetFromBorder = TITLE_OFFSET_Y * Vector2.UnitY;

            switch ( Alignment )
            {
                case Renderer.Alignment.LEFT:
                    offsetFromBorder += TitleOffset;
                    break;
                case Renderer.Alignment.CENTER:
                    // Example: at 640 pixels wide with TitleOffset (0,10), the anchor is (320,
                    // 84).
                    offsetFromBorder += EngineSettings.Singleton.GameResolution.X * 0.5f * Vector2.UnitX + TitleOffset;
                    break;
                case Renderer.Alignment.RIGHT:
                    // For right alignment TitleOffset is subtracted, so both its components are
                    // measured inward from the right side; with the same values the anchor is
                    // (640, 64).
                    offsetFromBorder += EngineSettings.Singleton.GameResolution.X * Vector2.UnitX - TitleOffset;
                    break;
            }

            // The anchor is floored before the pass offset is added, so the shadow passes stay
            // exactly one whole pixel from the main passes.
            offsetFromBorder = ParisMath.Floor( offsetFromBorder );

            offsetFromBorder += offset;

            renderer.DrawTextAligned( font.GetFontIndex(), offsetFromBorder, text, color, Color.Transparent, Alignment );
        }

        /// <summary>
        /// Renders the header
        /// </summary>
        public override void Render()
        {
            Renderer renderer = Renderer.Singleton;

            if ( ShowGrid )
            {
                _gridBG.SetPosition( this.Position2D );
                _gridBG.Render();
            }

            if ( !GameContextManager.Singleton.EditorMode )
            {
                if ( ShowGrid )
                {
                    _gridOverlay.SetPosition( this.Position2D );
                    _gridOverlay.Render();
                }

                if ( !Title.IsEmpty && IsTitleVisible )
                {
                    // TitleOverride is used when set. The text is upper-cased before every pass
                    // and before it is measured.
                    string newlineHack = String.IsNullOrEmpty( TitleOverride ) ? Title.GetString() : TitleOverride;

                    newlineHack = newlineHack.ToUpper();

                    // The current font shader is saved so the inner glow pass can swap it and then
                    // restore it for later drawing.
                    IFontShader oldShader = renderer.CurrentFontShader;
                    IFontShaderData oldShaderData = renderer.CurrentFontShaderData;

                    // Having this in an offscreen render target stops the menu from
                    // including this into the renderable bounds cache.
                    renderer.Push( true, Vector2.Zero, renderer.CurrentViewport, 1.0f, false, _headingRenderTarget, renderer.CurrentProjection );

                    // 'SHADOW'

                    DrawText( _titleOutlineFont, -Vector2.UnitX, newlineHack, _glowOuterLeftColor );
                    // Left and right shadow: the outline font is drawn one pixel to either side,
                    // and stays transparent until HalfwayLit.
                    DrawText( _titleOutlineFont, Vector2.UnitX, newlineHack, _glowOuterRightColor );

                    // 'INNER GLOW'

                    renderer.CurrentFontShader = Renderer.Singleton.InnerGlowFontShader;
                    renderer.CurrentFontShaderData = _innerGlowFontShaderData;

                    // The inner glow colour is passed in through the shader data; the text colour
                    // itself is transparent.
                    _innerGlowFontShaderData.TextColor2 = _glowInnerColor;

                    DrawText( _titleFont, Vector2.Zero, newlineHack, Color.Transparent );

                    renderer.CurrentFontShader = oldShader;
                    renderer.CurrentFontShaderData = oldShaderData;

                    // 'BORDER'

                    DrawText( _titleOutlineFont, Vector2.Zero, newlineHack, _glowBorderColor );

                    // Pop returns drawing to the previous target; _headingRenderTarget now holds
                    // the composed title.
                    renderer.Pop();

                    Vector2 rect = renderer.MeasureString( _titleFont.GetFontIndex(), newlineHack );
                    // Top edge of the title in target space, applying TitleOffset.Y the same way
                    // DrawText does for right alignment.
                    float topSide = TITLE_OFFSET_Y + ( Alignment == Renderer.Alignment.RIGHT ? -TitleOffset.Y : TitleOffset.Y );

                    const float SCANLINE_SPEED = 10.0f;

                    const int TICK_OSCILLATIONS_PER_SECOND = 40;

                    const int PIXELS_BETWEEN_TICKS = 22;
                    const int PIXELS_BETWEEN_WRAPS = 5 * PIXELS_BETWEEN_TICKS;

                    // Copies rect.Y + 8 single-pixel rows, from rect.Y + 2 above topSide to about
                    // five below it; for example, rect.Y 30 and topSide 74 give rows 42 to 79.
                    for ( int scanLine = 0; scanLine < rect.Y + 8; ++scanLine )
                    {
                        Vector2 offsetFromBorder = ( topSide - 2 - rect.Y + scanLine ) * Vector2.UnitY;

                        // Subtracting the timer makes the jitter pattern drift down the title by
                        // SCANLINE_SPEED pixels a second. PositiveModulo keeps negative values in
                        // range.
                        int iChaosWarp = (int)( offsetFromBorder.Y - _scanlineTimer * SCANLINE_SPEED );

                        int iTickPixel = ParisMath.PositiveModulo( iChaosWarp, PIXELS_BETWEEN_TICKS );
                        int iWrapPixel = ParisMath.PositiveModulo( iChaosWarp, PIXELS_BETWEEN_WRAPS );

                        // A row shifts only where the drifting value is a multiple of 22, or sits
                        // at 107 within each 110-pixel wrap. Its direction, -1 or 1, follows the
                        // sign of a fast sine of time and row index. Every other row stays at 0.
                        int offset = ( iTickPixel == 0 || ( iWrapPixel == PIXELS_BETWEEN_WRAPS - 3 ) ) ? Math.Sin( ( _scanlineTimer + scanLine * 1.2 ) * TICK_OSCILLATIONS_PER_SECOND ) < 0.0 ? -1 : 1 : 0;

                        Vector2 wonkyOffset = offsetFromBorder + offset * Vector2.UnitX;

                        // Source and destination use the same row, so the title lands at
                        // Position2D, shifted only by that row's jitter.
                        renderer.DrawTexture( _headingRenderTarget, offsetFromBorder, new Vector2( _headingRenderTarget.Width, 1 ), Position2D + wonkyOffset, new Vector2( _headingRenderTarget.Width, 1 ), Color.White, 0.0f );
                    }
                }
            }
            else
            {
                // Editor mode draws plain white text with no grid overlay, glow or jitter;
                // Position2D is added to the alignment anchor as the pass offset.
                if ( !Title.IsEmpty )
                {
                    DrawText( _titleFont, Position2D, Title.GetString().ToUpper(), Color.White );
                }
            }

            base.Render();
        }

    }
}
