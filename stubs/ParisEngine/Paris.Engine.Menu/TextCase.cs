// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Menu
{
    /// <summary>How a text control changes the case of its string.</summary>
    public enum TextCase
    {
        Default = 0,

        // upper case
        UpperCase = 1,
        UPPER = UpperCase,
        UPPER_CASE = UpperCase,

        // lower case
        LowerCase = 2,
        Lower = LowerCase,
    }
}
