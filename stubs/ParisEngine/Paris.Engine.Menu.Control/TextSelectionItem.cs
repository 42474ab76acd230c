// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Font;
using Paris.Engine.System.Localisation;

namespace Paris.Engine.Menu.Control
{
    /// <summary>A list entry showing a text: its LocID's string, or Text when no LocID is set.</summary>
    public class TextSelectionItem : SelectionItem
    {
        public TextSelectionItem(string text, FontID font, Color selected, Color unselected, Color disabled)
        {
            Text = text;
            TextLocId = new LocID();
            Init(font, selected, unselected, disabled);
        }

        public TextSelectionItem(LocID text, FontID font, Color selected, Color unselected, Color disabled)
        {
            TextLocId = text ?? new LocID();
            Init(font, selected, unselected, disabled);
        }

        private void Init(FontID font, Color selected, Color unselected, Color disabled)
        {
            TextFont = font;
            SelectedColor = selected;
            UnselectedColor = unselected;
            DisabledColor = disabled;
        }

        public string Text { get; set; }
        public LocID TextLocId { get; set; }
        public FontID TextFont { get; set; }
        public TextCase Case { get; set; }
        public Color SelectedColor { get; set; }
        public Color UnselectedColor { get; set; }
        public Color DisabledColor { get; set; }
        public Vector2 TextOffset { get; set; }
        public Vector2 ShadowOffset { get; set; }
        public bool ShowArrows { get; set; }
        public bool IsMultilineCentered { get; set; }
        public Renderer.Alignment Alignement { get; set; }

        public virtual Color GetCurrentColor(bool selected)
        {
            if (Disabled)
                return DisabledColor;
            return selected ? SelectedColor : UnselectedColor;
        }

        public override void Render(Vector2 pos, bool selected, bool centered, float renderPriority)
        {
            Renderer.Singleton.DrawTextAligned(TextFont.GetFontIndex(), pos + Position2D + TextOffset, ToString(), GetCurrentColor(selected), Color.Transparent,
                centered ? Renderer.Alignment.Center : Alignement, 1f, renderPriority);
        }

        public override Rectangle GetSelectionZone(Vector2 pos, bool centered)
        {
            Vector2 size = Renderer.Singleton.MeasureString(TextFont.GetFontIndex(), ToString());
            Rectangle zone = new Rectangle((int)(pos.X + Position2D.X), (int)(pos.Y + Position2D.Y - size.Y), (int)size.X, (int)size.Y);
            if (centered)
                zone.X -= (int)(size.X / 2);
            return zone;
        }

        public override string FocusKey
        {
            get { return TextLocId != null && !TextLocId.IsEmpty ? TextLocId.ID : Text ?? ""; }
        }

        /// <summary>The text shown: the LocID's string (or Text), in Case.</summary>
        public override string ToString()
        {
            string text = TextLocId != null && !TextLocId.IsEmpty ? TextLocId.GetString() : Text ?? "";
            return MenuTextControl.ApplyCase(text, Case);
        }
    }
}
