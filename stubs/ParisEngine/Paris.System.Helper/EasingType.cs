// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Helper
{
    /// <summary>The shape of one half of an Easing.EaseInOut. Some shapes have several spellings: aliases below.</summary>
    public enum EasingType
    {
        Linear,
        Quadratic,
        Exponential,
        Sinusoidal,

        // Quadratic
        Quad = Quadratic,
        QUADRATIC = Quadratic,
    }
}
