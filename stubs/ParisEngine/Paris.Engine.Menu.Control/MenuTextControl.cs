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
    /// <summary>A line of text: OverrideString when set, else the string of the LocID Text, in Case.</summary>
    public class MenuTextControl : MenuObject
    {
        public TextCase Case;
        public Color DropShadowColor;
        public Vector2 DropShadowOffset;
        public Color OutlineColor;
        public string OverrideString;
        public float Scale = 1f;
        public LocID Text = new LocID();
        public Renderer.Alignment TextAlignement;
        public Color TextColor = Color.White;
        public FontID TextFont = new FontID();

        public static string ApplyCase(string text, TextCase textCase)
        {
            switch (textCase)
            {
                case TextCase.UpperCase:
                    return text.ToUpperInvariant();
                case TextCase.LowerCase:
                    return text.ToLowerInvariant();
            }
            return text;
        }

        public virtual string DisplayedText
        {
            get
            {
                string text = !string.IsNullOrEmpty(OverrideString) ? OverrideString : (Text != null ? Text.GetString() : "");
                return ApplyCase(text ?? "", Case);
            }
        }

        /// <summary>The size of the displayed text in its font.</summary>
        public Vector2 GetSize()
        {
            return Renderer.Singleton.MeasureString(TextFont.GetFontIndex(), DisplayedText) * Scale;
        }

        public override void Render()
        {
            Color color = InheritedTextColor ?? TextColor;
            Renderer.Singleton.DrawTextAligned(TextFont.GetFontIndex(), ScreenPosition, DisplayedText, color, OutlineColor, TextAlignement, Scale, GetRenderPriority());
            base.Render();
        }
    }
}
