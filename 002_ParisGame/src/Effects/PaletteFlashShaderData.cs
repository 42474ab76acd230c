/*
 * Default settings for PaletteFlashShader: four reds of rising brightness, from 0.2 up to full,
 * with all four in use.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Shaders;

namespace Paris.Game.Effects
{
    public class PaletteFlashShaderData : ShaderData<PaletteFlashShaderData>
    {
        public Color Color0 { get; set; } = new Color(0.2f, 0, 0, 1);
        public Color Color1 { get; set; } = new Color(0.4f, 0, 0, 1);
        public Color Color2 { get; set; } = new Color(0.8f, 0, 0, 1);
        public Color Color3 { get; set; } = new Color(1, 0, 0, 1);
        public int ColorsUsed { get; set; } = 4;
    }
}
