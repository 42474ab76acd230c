// Stand-in for the game's engine, which is not part of this code.
// The name of one sound or music of the sound collection.
using Paris.Engine.System;

namespace Paris.Engine.Audio
{
    public class SoundID : CollectionID
    {
        public SoundID()
        {
        }

        public SoundID(string id)
            : base(id)
        {
        }
    }
}
