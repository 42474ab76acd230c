// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>The menu action a ButtonControl stands for.</summary>
    public enum MenuAction
    {
        None = 0,
        Accept,
        Cancel,
        ActionX,
        ActionY,
        Start,
    }
}
