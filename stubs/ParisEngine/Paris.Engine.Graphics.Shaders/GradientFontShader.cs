// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Graphics.Shaders
{
    public class GradientFontShader : IFontShader
    {
        public void Load()
        {
        }

        public GradientFontShaderData CreateData()
        {
            return new GradientFontShaderData();
        }

        IFontShaderData IFontShader.CreateData()
        {
            return CreateData();
        }
    }
}
