// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Menu.Control
{
    /// <summary>The buttons a menu shows and answers (flags).</summary>
    [Flags]
    public enum MenuButtons
    {
        // no button
        None = 0,
        NONE = None,
        Undefined = None,

        // accept (bottom face button, Enter)
        A = 1,
        Ok = A,
        Confirm = A,
        MenuSelect = A,

        // cancel / back (right face button, Escape)
        B = 2,
        Cancel = B,
        BACK = B,
        MenuGoBack = B,

        X = 4,
        Y = 8,

        // shoulder buttons (switch page)
        LB_RB = 16,

        // start / pause button
        PAUSE = 32,
        STARTMENU_OF_GENERICMENU = PAUSE,
    }
}
