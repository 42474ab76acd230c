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
    /// <summary>A labelled button standing for a menu action.</summary>
    public class ButtonControl : MenuObject
    {
        public Paris.System.Input.MenuAction Action;
        public Renderer.Alignment Alignement;
        public TextCase Case;
        public Vector2 DropShadowOffset;
        public LocID Text = new LocID();
        public Color TextColor = Color.White;
        public FontID TextFont = new FontID();
    }
}
