/*
 * Tints motion trail copies with FillColor and fades their alpha linearly along the trail, without
 * a custom shader.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Shaders;

namespace Paris.Game.Effects
{
    public class AlphaMotionTrailFilter : IMotionTrailFilter
    {
        public Color FillColor { get; set; } = Color.Blue;

        public IShader Shader
        {
            get
            {
                return null;
            }
        }

        public IShaderData ShaderData
        {
            get
            {
                return null;
            }
        }

        public Color GetColor(MotionTrail trail, int index, int count)
        {
            // Guards the division below, so an empty trail comes out transparent.
            if (count == 0)
            {
                return Color.Transparent;
            }
            // Alpha is (index + 1) / count of FillColor.A: with count 4 and alpha 255, index 0
            // gets 63 and index 3 gets 255.
            return Color.FromNonPremultiplied(FillColor.R, FillColor.G, FillColor.B, (int)((index + 1) / (float)count * FillColor.A));
        }

        public void UpdateShader(Renderer renderer, MotionTrail trail, int index, int count)
        {
        }
    }
}
