/*
 * A fade that drives a colour-reduce shader toward white or black and, once the fade is complete,
 * draws a solid box at Priority over the area passed to Render.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Shaders;

namespace Paris.Game.Effects
{
    public class PaletteFadeFX : FadeFX
    {
        public float Priority { get; set; }

        public override void UpdateShaderData(IShaderData shaderData)
        {
            if(shaderData is ColorReduceShaderData)
            {
                ColorReduceShaderData sd = shaderData as ColorReduceShaderData;

                // Only exact white fades to white; every other colour fades to black.
                sd.FadeType = _color == Color.White ? ColorReduceShaderData.FadeTypes.FadeToWhite : ColorReduceShaderData.FadeTypes.FadeToBlack;

                // The shader gets 1.2 times the fade intensity; e.g. 0.5 becomes 0.6.
                sd.FadeIntensity = CurrentFadeIntensity * 1.2f;
            }
        }

        public override void Render(Vector2 start, Vector2 end)
        {
            if (CurrentFadeIntensity == 1)
            {
                // A full white fade draws the near-white colour rather than pure white.
                Color colorToRender = _color == Color.White ? PanzerPaladinColors.NearWhite : Color.Black;

                Renderer.Singleton.DrawBox(new Microsoft.Xna.Framework.Rectangle((int)start.X, (int)start.Y, (int)end.X, (int)end.Y), colorToRender, Priority);
            }
        }
    }
}
