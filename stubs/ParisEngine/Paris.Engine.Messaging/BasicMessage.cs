// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Messaging
{
    /// <summary>
    /// The engine's messages about players and characters, sent to every linked object; they take numbers below 12
    /// (the game's own start at 12) after PGMessageType's.
    /// </summary>
    public enum BasicMessage
    {
        /// <summary>A player took a hit.</summary>
        OnPlayerHurt = 3,
        /// <summary>A character died.</summary>
        Die = 4,
        /// <summary>A player came back after a death.</summary>
        OnPlayerRespawned = 5,
    }
}
