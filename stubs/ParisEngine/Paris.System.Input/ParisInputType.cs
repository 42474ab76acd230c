// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>The input device a player uses. Paris1..Paris4 are the gamepads (and index the rumble table).</summary>
    public enum ParisInputType
    {
        None = -1,
        Paris1 = 0,
        Paris2 = 1,
        Paris3 = 2,
        Paris4 = 3,
        KEYBOARD = 4,
        MFi = 5,
    }
}
