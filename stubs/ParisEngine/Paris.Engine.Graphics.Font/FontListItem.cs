// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Graphics.Font
{
    public class FontListItem
    {
        public string Path;
    }
}
