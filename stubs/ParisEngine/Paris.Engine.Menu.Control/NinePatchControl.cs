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
    /// <summary>A frame stretched to Size from a texture cut by its margins.</summary>
    public class NinePatchControl : MenuObject
    {
        public uint MarginBottom;
        public uint MarginLeft;
        public uint MarginRight;
        public uint MarginTop;
        public Rectangle Size;
        public bool StretchMiddle;
        public string TexturePath;

        /// <summary>The middle part of the texture. The art is missing here: its placeholder is the margins around one pixel.</summary>
        public Vector2 TextureCenterSize
        {
            get { return Vector2.One; }
        }
    }
}
