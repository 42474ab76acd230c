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
    /// <summary>A picture (Path); the stand-in has no art, so nothing is drawn.</summary>
    public class MenuTextureControl : MenuObject
    {
        public Color Color = Color.White;
        public Vector2 Offset;
        public string Path;
        public float Scale = 1f;
        public bool VerticalFlip;
    }
}
