// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine
{
    /// <summary>Indices of the anchor points that animation frames carry.</summary>
    public static class Anchors
    {
        public static class Anchor
        {
            /// <summary>The main anchor, the first of a frame.</summary>
            public const int AnchorGame_Main = 0;
        }
    }
}
