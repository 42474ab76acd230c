// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>What an input action reports: a button (on/off) or an analog value (0..1).</summary>
    public enum ActionType
    {
        Digital = 0,
        Analog = 1,
    }
}
