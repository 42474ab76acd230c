// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine
{
    /// <summary>Sent when an animation reaches a frame that carries a message.</summary>
    public class AnimMessageEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public AnimMessageEventArgs(string message)
        {
            Message = message;
        }
    }
}
