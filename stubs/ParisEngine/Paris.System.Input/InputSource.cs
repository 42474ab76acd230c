// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>Where a binding (InputData) is read from.</summary>
    public enum InputSource
    {
        Keyboard = 0,
        GamePad = 1,
        MFi = 2,
    }
}
