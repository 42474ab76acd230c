// Stand-in for the game's engine, which is not part of this code.
// A font's data; with no font art, text is measured with a fixed cell per character.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Controller;

namespace Paris.Engine.Graphics.Font
{
    public class GameFont
    {
        public int CharacterSpacing;
        public int FontSize;
        public Dictionary<int, FontGlyphInfo> Glyphs = new Dictionary<int, FontGlyphInfo>();
        public string OutlineTextureFilename;
        public string ShaderTextureFilename;
        public int SpaceSize;
        public string TextureFilename;

        public Vector2 MeasureString(int font, MenuController controller, char character)
        {
            return FontList.Measure(font, character.ToString());
        }

        public Vector2 MeasureString(int font, MenuController controller, string text)
        {
            return FontList.Measure(font, text);
        }
    }
}
