// Stand-in for the game's engine, which is not part of this code.
using System;
using Paris.Engine.System;

namespace Paris.Engine.Graphics.Font
{
    public class FontID : CollectionID
    {
        public FontID()
        {
        }

        public FontID(string id)
            : base(id)
        {
        }

        /// <summary>Index of this font in the font list (0 when the list does not hold it).</summary>
        public int GetFontIndex()
        {
            return FontList.GetFontIndex(ID);
        }

        public GameFont GetFontInfo()
        {
            return FontList.GetFont(GetFontIndex());
        }
    }
}
