// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine
{
    /// <summary>The engine's own message types; they take the numbers below 12, the game's own start at 12.</summary>
    public enum PGMessageType
    {
        /// <summary>Sent by a Trigger to each object it touches.</summary>
        Trigger = 0,
        RELEASING_SPIRITS = 1,
        RELEASING_SPIRITS_DONE = 2,
    }
}
