// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Physic
{
    /// <summary>The sides of a tile a ray cast may hit (a ray going down hits tops, and so on).</summary>
    [Flags]
    public enum DirectionTests
    {
        None = 0,
        Up = 1 << 0,
        Down = 1 << 1,
        Left = 1 << 2,
        Right = 1 << 3,
        All = Up | Down | Left | Right,
    }
}
