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
    /// <summary>A bar over a background; the stand-in has no art, so nothing is drawn.</summary>
    public class GaugeBar : MenuObject
    {
        public string BackgroundPath;
        public Color BarColor = Color.White;
        public string BarPath;
        public Rectangle BarRegion;
    }
}
