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
    /// <summary>A filled box (Dimensions, relative to the control).</summary>
    public class ColoredBoxControl : MenuObject
    {
        public Color Color = Color.White;
        public Rectangle Dimensions;

        public override void Render()
        {
            Vector2 position = ScreenPosition;
            Rectangle box = Dimensions;
            box.Offset((int)position.X, (int)position.Y);
            Renderer.Singleton.DrawBox(box, Color, GetRenderPriority());
            base.Render();
        }
    }
}
