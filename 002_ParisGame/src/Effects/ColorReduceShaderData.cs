/*
 * Carries the per-draw settings for ColorReduceShader: which palette set to use and how far the
 * fade has progressed.
 */
using Paris.Engine.Graphics.Shaders;

namespace Paris.Game.Effects
{
    public class ColorReduceShaderData : ShaderData<ColorReduceShaderData>
    {
        public enum FadeTypes
        {
            FadeToWhite,
            FadeToBlack,
            None
        }

        public FadeTypes FadeType { get; set; } = FadeTypes.None;
        /// <summary>
        /// Treated as a fraction of the fade; ColorReduceShader maps it to a palette index and
        /// clamps it.
        /// </summary>
        public float FadeIntensity { get; set; }
    }
}
