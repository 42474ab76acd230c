// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Graphics.Shaders
{
    public interface IShader
    {
        void Load();
    }
}
