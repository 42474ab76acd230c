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
    /// <summary>A group with a border of BorderColor, the widths given per side.</summary>
    public class BorderedGroupControl : GroupControl
    {
        public int BorderBottom;
        public Color BorderColor;
        public int BorderLeft;
        public int BorderRight;
        public int BorderTop;
    }
}
