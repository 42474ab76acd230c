// Stand-in for the game's engine, which is not part of this code.
// A message placed on a frame of an animation, sent when the frame is reached.
using System;

namespace Paris.Engine
{
    public class AnimationMessage
    {
    }
}
