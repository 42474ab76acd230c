/*
 * Shows a menu entry made of a label, drawn by the base item, and a current option drawn
 * `_optionOffset` pixels to its right, which the player cycles with left and right. `Value` is an
 * index into either plain strings or localised IDs. Left and right presses step it, then wrap or
 * clamp, flash the matching arrow and fire `OptionChangedCallback`. Each frame, `HandleMouseHover`
 * finds which arrow texture the mouse is over or clicking. `Tick` then turns a held click into
 * repeated presses, and `Render` draws the option, its shadow and the arrows at the positions the
 * hover test assumes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Paris.Engine;
using Paris.Engine.Graphics;
using static Paris.Engine.Graphics.Renderer;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Context;
using Paris.Engine.Audio;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;

using Paris.Engine.System.Localisation;

using Paris.Game.System;
using Paris.Game.Combat;
using Paris.Game.Menu.Control;


namespace Paris.Game.Menu.Control
{
    public class OptionSelectionItem : TextSelectionItem
    {
        private const float MOUSE_ARROW_HOLD_REPEAT_DELAY = 0.08f;
        private const float MOUSE_ARROW_HOLD_INIT_DELAY = 0.33f;
        private const float ARROW_FLASH_DURATION = 0.12f;

        /// <summary>
        /// Builds an item from a plain string name with the default font, using white for the
        /// selected, unselected and disabled states alike.
        /// </summary>
        public OptionSelectionItem(string name, int optionOffset)
            : base(name, new FontID(), TEXT_COLOR, TEXT_COLOR, TEXT_COLOR)
        {
            this._optionOffset = optionOffset;
        }

        public OptionSelectionItem(LocID name, FontID font, int optionOffset, Color selected, Color unselected, Color disabled)
            : base(name, font, selected, unselected, disabled)
        {
            this._optionOffset = optionOffset;
        }

        /// <summary>
        /// Invoked with this item after a press actually changes `Value`; a press clamped at either
        /// end does not trigger it.
        /// </summary>
        public SelectionItem.SelectionCallback OptionChangedCallback { get; set; }

        /// <summary>
        /// Index of the current option. The setter does no bounds checking; `Render` simply draws
        /// no option while the index is outside 0 to `Count - 1`.
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Counts the localised list when it has any entries, and the string list otherwise.
        /// </summary>
        public int Count
        {
            get
            {
                if (this._optionsLocID.Count > 0)
                {
                    return this._optionsLocID.Count;
                }
                else
                {
                    return this._options.Count;
                }
            }
        }

        /// <summary>
        /// Sets how the option text is anchored at its position. `Render` and `HandleMouseHover`
        /// also use it to find the text's left edge when placing the arrows.
        /// </summary>
        public Alignment AlignOptions { get; set; } = Alignment.CENTER;

        public Texture2D ArrowLeftTexture { get; set; }
        public Texture2D ArrowRightTexture { get; set; }

        public bool FlipArrowRightTexture { get; set; }

        public Color ArrowLeftColor { get; set; } = Color.White;
        public Color ArrowRightColor { get; set; } = Color.White;

        /// <summary>
        /// When false, presses stop at the first and last option instead of cycling round.
        /// </summary>
        public bool ValuesWrapAround { get; set; } = true;

        public void AddOption(string option)
        {
            this._options.Add(option);
        }

        public void AddOption(LocID option)
        {
            this._optionsLocID.Add(option);
        }

        /// <summary>
        /// `base.PressedLeft` runs even when the value ends up clamped.
        /// </summary>
        public override void PressedLeft()
        {
            base.PressedLeft();
            this.Value--;
            // Stepping below zero either clamps or wraps. With three options and wrapping on,
            // Value 0 becomes -1 and then 2. With wrapping off, the method returns at 0 with no
            // flash, no `Changed` flag and no callback.
            if (this.Value < 0)
            {
                if (!this.ValuesWrapAround)
                {
                    this.Value = 0;
                    return;
                }
                else
                {
                    this.Value = this.Count - 1;
                }
            }
            // Starts the 0.12 s white flash that `Render` applies to the left arrow.
            _arrowLeftFlash = ARROW_FLASH_DURATION;
            this.Changed = true;
            if (this.OptionChangedCallback != null)
            {
                OptionChangedCallback(this);
            }
        }

        public override void PressedRight()
        {
            base.PressedRight();
            this.Value++;
            // Wrapping example: with three options, Value 2 becomes 3 and then 0. Without
            // wrapping, it is clamped back to 2 and the method returns before the flash, the
            // `Changed` flag and the callback.
            if (this.Value >= this.Count)
            {
                if (!this.ValuesWrapAround)
                {
                    this.Value = this.Count - 1;
                    return;
                }
                else
                {
                    this.Value = 0;
                }
            }
            _arrowRightFlash = ARROW_FLASH_DURATION;
            this.Changed = true;
            if (this.OptionChangedCallback != null)
            {
                OptionChangedCallback(this);
            }
        }

        /// <summary>
        /// Looks in the string list first and then in the localised list, so the index is used
        /// against whichever list is long enough. Past both, the result is an empty string.
        /// </summary>
        private string OptionValue(int value)
        {
            if (value < this._options.Count)
            {
                return this._options[value];
            }
            if (value < this._optionsLocID.Count)
            {
                return this._optionsLocID[value].GetString();
            }
            return "";
        }

        public override Rectangle GetSelectionZone(Vector2 pos, bool centered)
        {
            // The width is the larger of the measured text and the option offset, plus 12 pixels
            // of room when arrows are shown. For example, text 40 wide at offset 100 with arrows
            // gives a zone 112 wide.
            Vector2 size = Renderer.Singleton.MeasureString(this.TextFont.GetFontIndex(), this.ToString());
            size.X = Math.Max(size.X, this._optionOffset + (this.ShowArrows ? 12 : 0));
            // The rectangle extends upward from the item's Y, so the item's position acts as the
            // bottom of the text.
            Rectangle ret = new Rectangle((int)(pos.X + this.Position2D.X), (int)(pos.Y + this.Position2D.Y - size.Y), (int)size.X, (int)size.Y);
            if (centered)
            {
                ret.X -= (int)(size.X / 2);
            }
            return ret;
        }

        public override void Tick(bool selected, bool hovered, float deltaTime)
        {
            base.Tick(selected, hovered, deltaTime);
            // The flash timers run down every frame and may go negative; `Render` only tests
            // whether they are still above zero.
            _arrowLeftFlash -= deltaTime;
            _arrowRightFlash -= deltaTime;
            if (selected && hovered)
            {
                // Holding an arrow repeats presses. Because the timer starts at 0, the first press
                // fires on the first clicked frame; the next comes after 0.33 s and then one every
                // 0.08 s. Holding for half a second therefore presses at about 0, 0.33, 0.41 and
                // 0.49 s.
                if (this.MouseClickingLeftArrow)
                {
                    this._mouseArrowHoldTimer -= deltaTime;
                    if (this._mouseArrowHoldTimer <= 0)
                    {
                        this.PressedLeft();
                        if (!_mouseArrowHolding)
                        {
                            this._mouseArrowHoldTimer = MOUSE_ARROW_HOLD_INIT_DELAY;
                        }
                        else
                        {
                            this._mouseArrowHoldTimer = MOUSE_ARROW_HOLD_REPEAT_DELAY;
                        }
                        this._mouseArrowHolding = true;
                        return;
                    }
                }
                else if (this.MouseClickingRightArrow)
                {
                    this._mouseArrowHoldTimer -= deltaTime;
                    if (this._mouseArrowHoldTimer <= 0)
                    {
                        this.PressedRight();
                        if (!_mouseArrowHolding)
                        {
                            this._mouseArrowHoldTimer = MOUSE_ARROW_HOLD_INIT_DELAY;
                        }
                        else
                        {
                            this._mouseArrowHoldTimer = MOUSE_ARROW_HOLD_REPEAT_DELAY;
                        }
                        this._mouseArrowHolding = true;
                        return;
                    }
                }
                else
                {
                    // Letting go of both arrows resets the hold, so the next click presses
                    // immediately and uses the long initial delay again.
                    _mouseArrowHoldTimer = 0;
                    _mouseArrowHolding = false;
                    return;
                }
            }
            else
            {
                // Once the item loses selection or hover, every arrow flag is cleared, so a held
                // click cannot keep stepping the value.
                this.MouseHoveringLeftArrow = false;
                this.MouseHoveringRightArrow = false;
                this.MouseClickingLeftArrow = false;
                this.MouseClickingRightArrow = false;
                this._mouseArrowHoldTimer = 0;
                _mouseArrowHolding = false;
            }
        }

        /// <summary>
        /// Written by `HandleMouseHover`. The hovering flags brighten the arrows in `Render`; the
        /// clicking flags drive the repeat logic in `Tick`.
        /// </summary>
        private bool MouseHoveringLeftArrow { get; set; }
        private bool MouseHoveringRightArrow { get; set; }
        private bool MouseClickingLeftArrow { get; set; }
        private bool MouseClickingRightArrow { get; set; }

        public override void HandleMouseHover(Vector2 mousePos, bool mouseClick, Vector2 pos, bool centered)
        {
            base.HandleMouseHover(mousePos, mouseClick, pos, centered);
            // The hit test needs both textures. Without them the arrows are drawn as text around
            // the option and cannot be clicked on their own.
            if (!this.ShowArrows)
            {
                return;
            }
            if ((this.ArrowLeftTexture == null) || (this.ArrowRightTexture == null))
            {
                return;
            }
            Vector2 optPos = pos + this.Position2D + this._optionOffset * Vector2.UnitX;
            // Measures the option without the "< >" decoration. That matches `Render`, because the
            // decoration is only added when textures are missing, and this method has already
            // returned in that case.
            Vector2 sizeOption = Renderer.Singleton.MeasureString(this.TextFont.GetFontIndex(), OptionValue(Value));
            // The text is anchored by its alignment, so the position is shifted to the text's left
            // edge: half the width when centred, the full width when right-aligned. The same
            // arithmetic appears in `Render`.
            if (AlignOptions == Alignment.CENTER)
            {
                optPos.X -= sizeOption.X / 2;
            }
            else if (AlignOptions == Alignment.RIGHT)
            {
                optPos.X -= sizeOption.X;
            }
            // The left arrow sits 4 pixels left of the text and the right arrow 4 pixels past its
            // end. Both have their bottom on the text's Y.
            Vector2 posLeft = optPos + new Vector2(-4 - ArrowLeftTexture.Width, -ArrowLeftTexture.Height);
            Vector2 posRight = optPos + new Vector2(4 + sizeOption.X, -ArrowRightTexture.Height);

            // Each hit zone is the arrow's size widened by 8 pixels on the side facing the text,
            // so clicks in the gap between arrow and text still count.
            Rectangle zoneLeft = ParisMath.OffsetExt(new Rectangle(0, 0, ArrowLeftTexture.Width + 8, ArrowLeftTexture.Height), posLeft);
            Rectangle zoneRight = ParisMath.OffsetExt(new Rectangle(-8, 0, ArrowRightTexture.Width + 8, ArrowRightTexture.Height), posRight);

            // The flags are cleared before testing, so they only reflect the mouse state passed in
            // this call.
            this.MouseHoveringLeftArrow = false;
            this.MouseClickingLeftArrow = false;
            if (ParisMath.Contains(zoneLeft, mousePos))
            {
                this.MouseHoveringLeftArrow = true;
                
                this.MouseClickingLeftArrow = mouseClick;
            }

            this.MouseHoveringRightArrow = false;
            this.MouseClickingRightArrow = false;
            if (ParisMath.Contains(zoneRight, mousePos))
            {
                this.MouseHoveringRightArrow = true;
                
                this.MouseClickingRightArrow = mouseClick;
            }
        }

        public override void Render(Vector2 pos, bool selected, bool centered, float renderPriority)
        {
            base.Render(pos, selected, centered, renderPriority);

            // Nothing beyond the label is drawn while `Value` is out of range, which includes any
            // value when there are no options.
            if (Value < this.Count && Value >= 0)
            {
                Vector2 optPos = pos + this.Position2D + this._optionOffset * Vector2.UnitX;
                Renderer r = Renderer.Singleton;
                // Disabled colouring takes precedence over the selected or unselected colour.
                Color textColor = selected ? this.SelectedColor : this.UnselectedColor;
                if (this.Disabled)
                {
                    textColor = this.DisabledColor;
                }
                // A zero `ShadowOffset` turns off both the text shadow and the arrow shadows.
                bool shadow = (this.ShadowOffset.Length() > 0);
                string option = OptionValue(Value);
                if (this.ShowArrows)
                {
                    // Without both arrow textures, the arrows are shown as characters in the
                    // string instead. Drawn as text, they are measured and aligned together with
                    // the option.
                    if ((this.ArrowLeftTexture == null) || (this.ArrowRightTexture == null))
                    {
                        option = string.Format("< {0} >", option);
                    }
                }
                Vector2 sizeOption = r.MeasureString(this.TextFont.GetFontIndex(), option);
                if (shadow)
                {
                    r.DrawTextAligned(
                        this.TextFont.GetFontIndex(),
                        optPos + this.ShadowOffset,
                        option,
                        Color.Black,
                        Color.Transparent,
                        AlignOptions, 1.0f, renderPriority
                    );
                }
                r.DrawTextAligned(
                    this.TextFont.GetFontIndex(),
                    optPos,
                    option,
                    textColor,
                    Color.Transparent,
                    AlignOptions, 1.0f, renderPriority
                );

                // Texture arrows appear only on the selected item, and only when both textures are
                // set.
                if (selected && (this.ArrowLeftTexture != null) && (this.ArrowRightTexture != null))
                {
                    Vector2 optArrowPos = optPos;
                    if (AlignOptions == Alignment.CENTER)
                    {
                        optArrowPos.X -= sizeOption.X / 2;
                    }
                    else if (AlignOptions == Alignment.RIGHT)
                    {
                        optArrowPos.X -= sizeOption.X;
                    }

                    Color colorArrowLeft = this.ArrowLeftColor;
                    // Hover brightens each channel by 0.15 × 255 = 38.25, capped at 255. For
                    // example, a red channel of 200 becomes 238.25 and is truncated to 238.
                    if (selected && MouseHoveringLeftArrow)
                    {
                        float factor = 0.15f;
                        colorArrowLeft = new Color((int)Math.Min(colorArrowLeft.R + 255*factor, 255), (int)Math.Min(colorArrowLeft.G + 255*factor, 255), (int)Math.Min(colorArrowLeft.B + 255*factor, 255), (int)colorArrowLeft.A);
                    }
                    // The press flash overrides the hover tint with pure white until the 0.12 s
                    // timer runs out.
                    if (_arrowLeftFlash > 0)
                    {
                        colorArrowLeft = Color.White;
                    }
                    // The black shadow is drawn at the arrow's base position and the coloured
                    // arrow 1 pixel higher, so the shadow shows as a 1-pixel edge underneath.
                    if (shadow)
                    {
                        r.DrawTexture(
                            ArrowLeftTexture, Vector2.Zero, Vector2.Zero,
                            optArrowPos + new Vector2(-4 - ArrowLeftTexture.Width, -ArrowLeftTexture.Height),
                            Vector2.Zero,
                            Color.Black, renderPriority
                        );
                    }
                    r.DrawTexture(
                        ArrowLeftTexture, Vector2.Zero, Vector2.Zero,
                        optArrowPos + new Vector2(-4 - ArrowLeftTexture.Width, -ArrowLeftTexture.Height - 1),
                        Vector2.Zero,
                        colorArrowLeft, renderPriority
                    );

                    Color colorArrowRight = this.ArrowRightColor;
                    if (selected && MouseHoveringRightArrow)
                    {
                        float factor = 0.15f;
                        colorArrowRight = new Color((int)Math.Min(colorArrowRight.R + 255 * factor, 255), (int)Math.Min(colorArrowRight.G + 255 * factor, 255), (int)Math.Min(colorArrowRight.B + 255 * factor, 255), (int)colorArrowRight.A);
                    }
                    if (_arrowRightFlash > 0)
                    {
                        colorArrowRight = Color.White;
                    }
                    if (shadow)
                    { 
                        r.DrawTexture(
                            ArrowRightTexture, Vector2.Zero, Vector2.Zero,
                            optArrowPos + new Vector2(4 + sizeOption.X, -ArrowRightTexture.Height),
                            Vector2.Zero, 0.0f, Vector2.Zero,
                            FlipArrowRightTexture ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                            Color.Black, renderPriority
                        );
                    }
                    // The right arrow can reuse a left-pointing texture by flipping it
                    // horizontally.
                    r.DrawTexture(
                        ArrowRightTexture, Vector2.Zero, Vector2.Zero,
                        optArrowPos + new Vector2(4 + sizeOption.X, -ArrowRightTexture.Height - 1),
                        Vector2.Zero, 0.0f, Vector2.Zero,
                        FlipArrowRightTexture ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                        colorArrowRight, renderPriority
                    );
                }
            }
        }

        /// <summary>
        /// Horizontal distance in pixels from the item's position to the option text's anchor
        /// point.
        /// </summary>
        private int _optionOffset;
        /// <summary>
        /// True once a hold has produced its first press, which switches later repeats to the short
        /// delay.
        /// </summary>
        private bool _mouseArrowHolding = false;
        /// <summary>
        /// Seconds left before the next repeated press while an arrow is held.
        /// </summary>
        private float _mouseArrowHoldTimer = 0.0f;

        /// <summary>
        /// Seconds of white flash remaining for each arrow after a press.
        /// </summary>
        private float _arrowLeftFlash = 0.0f;
        private float _arrowRightFlash = 0.0f;

        private static readonly Color TEXT_COLOR = new Color(255, 255, 255);

        /// <summary>
        /// Options can be added as plain strings or as localised IDs; `Count` and `OptionValue`
        /// each read from one list or the other.
        /// </summary>
        private List<string> _options = new List<string>();
        private List<LocID> _optionsLocID = new List<LocID>();
    }
}
