// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>The content path of one input action set.</summary>
    public class InputActionSetListItem
    {
        public string Path = "";
    }
}
