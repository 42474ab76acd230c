// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Graphics.Shaders
{
    public class InnerGlowFontShader : IFontShader
    {
        public void Load()
        {
        }

        public InnerGlowFontShaderData CreateData()
        {
            return new InnerGlowFontShaderData();
        }

        IFontShaderData IFontShader.CreateData()
        {
            return CreateData();
        }
    }
}
