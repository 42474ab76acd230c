/*
 * Draws a HUD strip that slides open beside a point and, once fully open, shows an uppercased
 * localized action label next to it. Show and Hide start a timed slide lasting SLIDE_DURATION
 * seconds. Tick advances the shared timer and derives visibility from it. Render turns the timer
 * into a cubed width ratio for the texture strip. Init must run before Render, because Render
 * reads the loaded texture's size. The immediate variants jump the timer to the end of the slide,
 * so no animation plays.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.System.Localisation;
using Alignment = Paris.Engine.Graphics.Renderer.Alignment;

namespace Paris.Game.Effects
{
    public class ActionIndicator
    {
        private const string TEXTURE_PATH = @"HUD\ActionIndicator";
        private const float SLIDE_DURATION = 0.15f;

        private Texture2D _texture;
        private bool _isVisible;
        private bool _shouldShow;
        /// <summary>
        /// Seconds since the last Show or Hide. It keeps growing after the slide ends, and Progress
        /// clamps it.
        /// </summary>
        private float _slideTimer;

        /// <summary>
        /// Last ID whose text was fetched, so the string lookup and uppercasing run only when
        /// ActionText changes.
        /// </summary>
        private LocID _drawnActionTextID;
        private string _drawnActionTextString;

        public float Progress
        {
            get { return ParisMath.Clamp(_slideTimer / SLIDE_DURATION, 0, 1); }
        }

        /// <summary>
        /// Fraction of the strip that is open: it rises from 0 to 1 while showing and falls from 1
        /// to 0 while hiding. For example, 0.075 seconds into a hide gives a Progress of 0.5 and a
        /// ratio of 0.5.
        /// </summary>
        public float SlideRatio
        {
            get { return _shouldShow ? Progress : 1 - Progress; }
        }

        public bool IsFinished
        {
            get { return Progress >= 1; }
        }

        public bool ShouldShow
        {
            get { return _shouldShow; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
        }

        public LocID ActionText { get; set; }
        public Vector2 Position { get; set; }
        public bool HorizontalFlipped { get; set; }

        public void Init()
        {
            _texture = ContextManager.Singleton.LoadContent<Texture2D>(TEXTURE_PATH);
        }

        public void Reset()
        {
            _drawnActionTextID = null;
            _drawnActionTextString = null;
            
            HideImmediate();
        }

        public void Uninit()
        {
        }

        public void Render(int fontID)
        {
            if (!_isVisible || CheatManager.Singleton.IsActive((int)GameCheats.HideActivationIndicator))
            {
                return;
            }

            // Position marks the bottom of the strip, so the texture is drawn one texture-height
            // above it.
            var pos = Position - new Vector2(0, _texture.Height);
            var progress = SlideRatio;
            // Cubing slows the start of the slide: a ratio of 0.5 draws only 0.125 of the texture
            // width.
            progress = ParisMath.Cube(progress);
            var box = new Rectangle(0, 0, (int) (progress * _texture.Width), _texture.Height);
            // When flipped, the strip is shifted left by its current width, so it grows leftward
            // from Position instead of rightward.
            var origin = pos - (HorizontalFlipped ? box.Width : 0) * Vector2.UnitX;
            SpriteEffects flips = HorizontalFlipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            Renderer.Singleton.DrawTexture(
                _texture, box, origin, Vector2.Zero, 0f, 1f, flips, Color.White, 0f);

            // The label appears only while the cubed ratio is 1, meaning the strip is fully drawn.
            if (progress >= 1 && ActionText != null)
            {
                LocID locID = ActionText;
                if (_drawnActionTextID != locID)
                {
                    _drawnActionTextString = ActionText.GetString().ToUpper();
                    _drawnActionTextID = locID;
                }
                var text = _drawnActionTextString;
                var size = Renderer.Singleton.MeasureString(fontID, text);
                // The text sits one pixel past the full texture width on the open side and is
                // lowered by half its measured height.
                var textOffset = new Vector2(
                    HorizontalFlipped ? -_texture.Width - 1 : _texture.Width + 1, size.Y / 2);
                var alignment = HorizontalFlipped ? Alignment.TopRight : Alignment.TopLeft;
                Renderer.Singleton.DrawTextAligned(
                    fontID, pos + textOffset, text, Color.White, Color.Black, alignment);
            }
        }

        /// <summary>
        /// _isVisible is only set at the next Tick, so nothing renders until Tick runs.
        /// </summary>
        public void ShowImmediate()
        {
            _slideTimer = SLIDE_DURATION;
            _shouldShow = true;
        }

        /// <summary>
        /// Unlike Hide, this clears visibility at once and leaves Progress at 1, so the next Tick
        /// keeps the strip hidden.
        /// </summary>
        public void HideImmediate()
        {
            _isVisible = false;
            _shouldShow = false;
            _slideTimer = SLIDE_DURATION;
        }

        /// <summary>
        /// A repeated call while already showing does not restart the slide.
        /// </summary>
        public void Show()
        {
            if (_shouldShow)
            {
                return;
            }

            _slideTimer = 0;
            _shouldShow = true;
        }

        /// <summary>
        /// Ignored when already hidden or hiding, so a second Hide does not restart the closing
        /// slide.
        /// </summary>
        public void Hide()
        {
            if (!_isVisible || !_shouldShow)
            {
                return;
            }

            _shouldShow = false;
            _slideTimer = 0;
        }

        public void Tick(float deltaTime)
        {
            _slideTimer += deltaTime;

            var progress = Progress;
            // Visible while showing or while any slide is still running, whether opening or
            // closing. Hidden only after a closing slide completes.
            if (ShouldShow || progress < 1)
            {
                _isVisible = true;
            }
            else if (!ShouldShow && progress >= 1)
            {
                _isVisible = false;
            }
        }
    }
}
