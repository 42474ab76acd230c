/*
 * Sends up to four palette colors, plus a count of colors in use, from PaletteFlashShaderData to
 * the matching effect parameters. Load looks the parameters up once after the base load. ApplyData
 * then writes the values each time the shader is applied.
 */
using Paris.Engine.Graphics.Shaders;

namespace Paris.Game.Effects
{
    public class PaletteFlashShader : Shader<PaletteFlashShader, PaletteFlashShaderData>
    {
        public PaletteFlashShader(string path) : base(path)
        {
        }

        public override void Load()
        {
            base.Load();

            _color0Param = _effect.FindParameter("Color0");
            _color1Param = _effect.FindParameter("Color1");
            _color2Param = _effect.FindParameter("Color2");
            _color3Param = _effect.FindParameter("Color3");
            _colorsUsedParam = _effect.FindParameter("ColorsUsed");
        }

        public override void ApplyData(Engine.Graphics.Renderer renderer, PaletteFlashShaderData data)
        {
            base.ApplyData(renderer, data);

            // Null-conditional calls skip any parameter the effect does not declare.
            _color0Param?.SetValue(data.Color0.ToVector4());
            _color1Param?.SetValue(data.Color1.ToVector4());
            _color2Param?.SetValue(data.Color2.ToVector4());
            _color3Param?.SetValue(data.Color3.ToVector4());
            // The count is sent to the effect as a float.
            _colorsUsedParam?.SetValue((float)data.ColorsUsed);
        }

        #region Private

        Microsoft.Xna.Framework.Graphics.EffectParameter _color0Param;
        Microsoft.Xna.Framework.Graphics.EffectParameter _color1Param;
        Microsoft.Xna.Framework.Graphics.EffectParameter _color2Param;
        Microsoft.Xna.Framework.Graphics.EffectParameter _color3Param;
        Microsoft.Xna.Framework.Graphics.EffectParameter _colorsUsedParam;

        #endregion
    }
}
