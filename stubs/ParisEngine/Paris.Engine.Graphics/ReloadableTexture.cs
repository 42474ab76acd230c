// Stand-in for the game's engine, which is not part of this code.
// A texture that can be loaded again; with no art, a blank placeholder of the size asked.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Paris.Engine.Graphics
{
    public class ReloadableTexture : ParisObject
    {
        private Texture2D _texture;

        public int Width = 1;
        public int Height = 1;

        public Texture2D Texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = Renderer.CreatePlaceholderTexture(Width, Height);
                }
                return _texture;
            }
        }
    }
}
