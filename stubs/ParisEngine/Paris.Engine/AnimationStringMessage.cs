// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine
{
    /// <summary>An animation message that carries a name.</summary>
    public class AnimationStringMessage : AnimationMessage
    {
        public string Data;
    }
}
