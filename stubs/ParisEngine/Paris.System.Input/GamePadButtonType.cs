// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>Which set of button pictures shows a binding.</summary>
    public enum GamePadButtonType
    {
        Keyboard = 0,
        Xbox = 1,
    }
}
