// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Context
{
    /// <summary>Where a screen fade stands. The game's files spell some states in several ways: aliases below.</summary>
    public enum FadeState
    {
        /// <summary>A fader that has never been started.</summary>
        None,
        /// <summary>Nothing covers the picture: no fade, or a fade in that has ended.</summary>
        FadedIn,
        FadingOut,
        /// <summary>The picture is fully covered by the fade colour.</summary>
        FadedOut,
        FadingIn,

        // FadedIn
        FADED_IN = FadedIn,
        Neutral = FadedIn,
        Unfaded = FadedIn,

        // FadedOut
        FADED_OUT = FadedOut,
        OUT = FadedOut,
    }
}
