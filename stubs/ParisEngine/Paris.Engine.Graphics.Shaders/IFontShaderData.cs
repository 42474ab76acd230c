// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Graphics.Shaders
{
    public interface IFontShaderData : IShaderData
    {
        Color TextColor { get; set; }
    }
}
