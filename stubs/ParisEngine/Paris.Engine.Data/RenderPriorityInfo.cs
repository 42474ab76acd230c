// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Data
{
    /// <summary>One named drawing layer of a RenderPriorityList.</summary>
    public class RenderPriorityInfo
    {
        public string Name;
        public string Description;
    }
}
