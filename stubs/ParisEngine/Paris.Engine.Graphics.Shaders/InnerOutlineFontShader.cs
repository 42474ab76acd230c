// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Graphics.Shaders
{
    public class InnerOutlineFontShader : IFontShader
    {
        public void Load()
        {
        }

        public InnerOutlineFontShaderData CreateData()
        {
            return new InnerOutlineFontShaderData();
        }

        IFontShaderData IFontShader.CreateData()
        {
            return CreateData();
        }
    }
}
