// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics.Shaders
{
    public class InnerGlowFontShaderData : IFontShaderData
    {
        public Color TextColor { get; set; } = Color.White;
        public Color TextColor2 { get; set; } = Color.White;
    }
}
