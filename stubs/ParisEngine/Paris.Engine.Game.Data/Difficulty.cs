// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Game.Data
{
    /// <summary>Game difficulty, in order from zero (menus list the names and cast indices back).</summary>
    public enum Difficulty
    {
        Easy,
        Normal,
        Hard,
    }
}
