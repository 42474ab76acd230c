/*
 * Colors motion trail copies by giving each one a palette for the palette flash shader, chosen by
 * the copy's position along the trail. GetColor returns white, which leaves the colors to the
 * shader's palette.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Shaders;
using System;

namespace Paris.Game.Effects
{
    public class PaletteTrailFilter : IMotionTrailFilter
    {
        public Color[][] _palettes;
        private PaletteFlashShader _shader;
        private PaletteFlashShaderData _shaderData;

        public PaletteTrailFilter(PaletteFlashShader shader, Color[][] palettes)
        {
            _shader = shader;
            _shaderData = shader.CreateData();
            _palettes = palettes;
        }

        public IShader Shader
        {
            get
            {
                return _shader;
            }
        }

        public IShaderData ShaderData
        {
            get
            {
                return _shaderData;
            }
        }

        public Color GetColor(MotionTrail trail, int index, int count)
        {
            return Color.White;
        }

        public void UpdateShader(Renderer renderer, MotionTrail trail, int index, int count)
        {
            float f = index / (float)count;
            // Palettes run backwards along the trail: with 3 palettes and count 6, index 0 gets
            // palette 2, and index 5 (5/6 × 3 = 2.5) gets palette 0.
            int pIndex = _palettes.Length - 1 - (int)ParisMath.Clamp(f * _palettes.Length, 0, _palettes.Length - 1);
            Color[] eachPalette = _palettes[pIndex];
            if (eachPalette.Length > 0)
            {
                // Short palettes repeat their last color. An empty palette keeps the previous
                // copy's colors but sets ColorsUsed to 0.
                _shaderData.Color0 = eachPalette[Math.Min(0, eachPalette.Length - 1)];
                _shaderData.Color1 = eachPalette[Math.Min(1, eachPalette.Length - 1)];
                _shaderData.Color2 = eachPalette[Math.Min(2, eachPalette.Length - 1)];
                _shaderData.Color3 = eachPalette[Math.Min(3, eachPalette.Length - 1)];
            }
            _shaderData.ColorsUsed = eachPalette.Length;
        }
    }
}
