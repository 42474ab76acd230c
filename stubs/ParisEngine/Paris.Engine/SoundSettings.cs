// Stand-in for the game's engine, which is not part of this code.
// The sound collection: channels, music and sounds with their volumes and loop types.
using System.Collections.Generic;

namespace Paris.Engine
{
    public class SoundSettings
    {
        public class SoundChannel
        {
            public int MaxSounds;
            public string Name;
            public float Volume = 1f;
        }

        public class SoundInfo
        {
            public SoundCutOffType CutOffType;
            public SoundLoopType LoopType;
            public List<string> PlaybackChannels = new List<string>();
            public int PoolSize = 1;
            public string SoundID;
            public float Volume = 1f;
        }

        public class VolumeSettings
        {
            public float MasterMusicVolume = 1f;
            public float MasterSoundVolume = 1f;
            public float MasterVolume = 1f;
        }

        public List<SoundChannel> Channels = new List<SoundChannel>();
        public List<SoundInfo> Music = new List<SoundInfo>();
        public List<SoundInfo> Sounds = new List<SoundInfo>();
        public VolumeSettings Settings = new VolumeSettings();
    }
}
