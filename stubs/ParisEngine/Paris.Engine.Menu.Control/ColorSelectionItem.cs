// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;

namespace Paris.Engine.Menu.Control
{
    /// <summary>A colour swatch of a palette list, framed in the selected or unselected colour.</summary>
    public class ColorSelectionItem : SelectionItem
    {
        public ColorSelectionItem(int size, Color color, Color selectedColor, Color unselectedColor)
        {
            Size = size;
            Color = color;
            SelectedColor = selectedColor;
            UnselectedColor = unselectedColor;
        }

        public int Size { get; set; }
        public Color Color { get; set; }
        public Color SelectedColor { get; set; }
        public Color UnselectedColor { get; set; }

        public override void Render(Vector2 pos, bool selected, bool centered, float renderPriority)
        {
            Rectangle box = new Rectangle((int)(pos.X + Position2D.X), (int)(pos.Y + Position2D.Y), Size, Size);
            Rectangle frame = box;
            frame.Inflate(1, 1);
            Renderer.Singleton.DrawBox(frame, selected ? SelectedColor : UnselectedColor, renderPriority);
            Renderer.Singleton.DrawBox(box, Color, renderPriority);
        }

        public override string FocusKey
        {
            get { return "Color " + Color; }
        }
    }
}
