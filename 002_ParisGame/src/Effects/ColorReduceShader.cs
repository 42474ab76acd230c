/*
 * Picks one of several palette textures and binds it to texture slot 1 before each draw, so a
 * color-reduction effect can map colors either to a base palette or to a step of a fade toward
 * white or black. Load must run before ApplyData, because it fills the default texture and both
 * fade arrays from content, and ApplyData indexes those arrays by fade intensity. PaletteShift
 * replaces every loaded palette with a copy whose colors are offset. PaletteUnshift reloads the
 * palettes to undo that shift.
 */
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Shaders;
using Microsoft.Xna.Framework.Graphics;

namespace Paris.Game.Effects
{
    public class ColorReduceShader : Shader<ColorReduceShader, ColorReduceShaderData>
    {
        public const string DEFAULT_TEXTURE = "Global\\ColorReducePalette";

        /// <summary>
        /// Index 0 is the base palette, so an intensity near zero keeps the unfaded look and the
        /// last entry is the strongest step.
        /// </summary>
        public static readonly string[] FADE_TO_WHITE_TEXTURES = new string[] { 
            "Global\\ColorReducePalette",
            "Global\\ColorReducePaletteFadeWhite1",
            "Global\\ColorReducePaletteFadeWhite2",
            "Global\\ColorReducePaletteFadeWhite3",
            "Global\\ColorReducePaletteFadeWhite4"
        };

        public static readonly string[] FADE_TO_BLACK_TEXTURES = new string[] {
            "Global\\ColorReducePalette",
            "Global\\ColorReducePaletteFadeBlack1",
            "Global\\ColorReducePaletteFadeBlack2",
            "Global\\ColorReducePaletteFadeBlack3",
            "Global\\ColorReducePaletteFadeBlack4"
        };

        public ColorReduceShader(string path) : base(path)
        { 
        }

        public override void Load()
        {
            base.Load();

            _defaultTexture = ContextManager.Singleton.LoadContent<Texture2D>(DEFAULT_TEXTURE);

            _fadeToWhiteTextures = new Texture2D[FADE_TO_WHITE_TEXTURES.Length];

            for (int i = 0; i < FADE_TO_WHITE_TEXTURES.Length; i++)
                _fadeToWhiteTextures[i] = ContextManager.Singleton.LoadContent<Texture2D>(FADE_TO_WHITE_TEXTURES[i]);

            _fadeToBlackTextures = new Texture2D[FADE_TO_WHITE_TEXTURES.Length];

            for (int i = 0; i < FADE_TO_WHITE_TEXTURES.Length; i++)
                _fadeToBlackTextures[i] = ContextManager.Singleton.LoadContent<Texture2D>(FADE_TO_BLACK_TEXTURES[i]);

            _colorReduceTextureParam = _effect.FindParameter("ColorReduceTexture");
        }

        public override void ApplyData(Renderer renderer, ColorReduceShaderData data)
        {
            base.ApplyData(renderer, data);

            Texture2D palette = null;

            switch (data.FadeType)
            {
                case ColorReduceShaderData.FadeTypes.FadeToBlack:
                    // Intensity is scaled by the array length, truncated, then clamped into range.
                    // With five textures, 0.5 gives 2.5, which is index 2. A value of 1.0 gives 5,
                    // which is clamped to 4, and negative values fall to 0.
                    palette = _fadeToBlackTextures[ParisMath.Clamp((int)(data.FadeIntensity * _fadeToBlackTextures.Length), 0, _fadeToBlackTextures.Length - 1)];
                    break;

                case ColorReduceShaderData.FadeTypes.FadeToWhite:
                    palette = _fadeToWhiteTextures[ParisMath.Clamp((int)(data.FadeIntensity * _fadeToWhiteTextures.Length), 0, _fadeToWhiteTextures.Length - 1)];
                    break;

                // None and any other value use the base palette.
                case ColorReduceShaderData.FadeTypes.None:
                default:
                    palette = _defaultTexture;
                    break;
            }

            // The palette is set directly on device texture slot 1 and stays bound there until
            // something else sets that slot.
            renderer.GraphicsDevice.Textures[1] = palette;
        }

        /// <summary>
        /// Each call builds new textures from the current ones, so shifts stack: two calls with
        /// shiftR 10 add 20 to red.
        /// </summary>
        public void PaletteShift(byte shiftR, byte shiftG, byte shiftB)
        {
            _defaultTexture = PaletteShiftTexture(_defaultTexture, shiftR, shiftG, shiftB);

            for (int i = 0; i < FADE_TO_WHITE_TEXTURES.Length; i++)
                _fadeToWhiteTextures[i] = PaletteShiftTexture(_fadeToWhiteTextures[i], shiftR, shiftG, shiftB);

            for (int i = 0; i < FADE_TO_WHITE_TEXTURES.Length; i++)
                _fadeToBlackTextures[i] = PaletteShiftTexture(_fadeToBlackTextures[i], shiftR, shiftG, shiftB);
        }

        /// <summary>
        /// Undoes every shift by loading the palettes from content again through Load, which also
        /// reruns base.Load.
        /// </summary>
        public void PaletteUnshift()
        {
            Load();
        }

        /// <summary>
        /// Reads the texture's pixels, adds the offsets to each channel and uploads the result to a
        /// new texture of the same size, leaving the source texture unchanged.
        /// </summary>
        private static Texture2D PaletteShiftTexture(Texture2D sourceTexture, byte shiftR, byte shiftG, byte shiftB)
        {
            int th = sourceTexture.Width;
            int tv = sourceTexture.Height;

            Microsoft.Xna.Framework.Color[] sourceData = new Microsoft.Xna.Framework.Color[th * tv];

            sourceTexture.GetData(sourceData);

            Texture2D resultTexture = new Texture2D(Renderer.Singleton.GraphicsDevice, th, tv);

            for (int x = 0; x < th; x++)
            {
                for (int y = 0; y < tv; y++)
                {
                    // Byte addition wraps past 255 in an unchecked context, so a red of 250
                    // shifted by 10 becomes 4.
                    sourceData[x * tv + y].R += shiftR;
                    sourceData[x * tv + y].G += shiftG;
                    sourceData[x * tv + y].B += shiftB;
                }
            }

            resultTexture.SetData(sourceData);

            return resultTexture;
        }

        #region Private

        Texture2D _defaultTexture;
        Texture2D[] _fadeToWhiteTextures;
        Texture2D[] _fadeToBlackTextures;
        EffectParameter _colorReduceTextureParam;

        #endregion
    }
}
