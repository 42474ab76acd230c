// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.System.UGC
{
    public class UGCItemAddEventArgs : EventArgs
    {
        public UGCItemAddEventArgs(UGCItem item)
        {
            Item = item;
        }

        public UGCItem Item { get; private set; }
    }
}
