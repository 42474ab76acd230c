// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine
{
    /// <summary>An animation message that plays a sound.</summary>
    public class AnimationAudioMessage : AnimationMessage
    {
        public string SoundFilename;
    }
}
