// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Menu.Control
{
    /// <summary>A number shown through a format (FormatLocID's string, else FormatString); StringValue, when set, is shown instead.</summary>
    public class FloatTextControl : MenuObject
    {
        public TextCase Case;
        public Color DropShadowColor;
        public Vector2 DropShadowOffset;
        public LocID FormatLocID = new LocID();
        public string FormatString;
        public Color OutlineColor;
        public float Scale = 1f;
        public Renderer.Alignment TextAlignement;
        public Color TextColor = Color.White;
        public FontID TextFont = new FontID();
        public Vector2 TextOffset;

        private float _value;
        private string _stringValue;

        public float Value
        {
            get { return _value; }
            set { _value = value; _stringValue = null; }
        }

        public string StringValue
        {
            get { return _stringValue ?? DisplayedText; }
            set { _stringValue = value; }
        }

        public string DisplayedText
        {
            get
            {
                if (_stringValue != null)
                    return MenuTextControl.ApplyCase(_stringValue, Case);
                string format = FormatLocID != null && !FormatLocID.IsEmpty ? FormatLocID.GetString() : FormatString;
                string text = string.IsNullOrEmpty(format) ? _value.ToString() : string.Format(format, _value);
                return MenuTextControl.ApplyCase(text, Case);
            }
        }

        public override void Render()
        {
            Color color = InheritedTextColor ?? TextColor;
            Renderer.Singleton.DrawTextAligned(TextFont.GetFontIndex(), ScreenPosition + TextOffset, DisplayedText, color, OutlineColor, TextAlignement, Scale, GetRenderPriority());
            base.Render();
        }
    }
}
