// Stand-in for the game's engine, which is not part of this code.
// Keeps track of the music and sounds started and stopped and logs them; it plays nothing (there is no sound art).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace Paris.Engine.Audio
{
    public class AudioManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static AudioManager _singleton;

        /// <summary>Set by the -nosound switch, or where there is no audio device.</summary>
        public static bool NoSound;

        private readonly Dictionary<string, SoundInstance> _sounds = new Dictionary<string, SoundInstance>();
        private readonly HashSet<string> _loopedSounds = new HashSet<string>();
        private SoundID _music;
        private float _musicFadeOut;
        private float _masterSoundVolume = 1f;

        /// <summary>One sound as it was last started: no sound art exists, so a sound that does not loop lasts 0 s.</summary>
        public class SoundInstance
        {
            public float Volume = 1f;
            public float Duration;
            public bool Looped;
            public bool Playing;
            public float Time;
        }

        public static AudioManager Singleton
        {
            get { return _singleton ?? (_singleton = new AudioManager()); }
        }

        public float MasterVolume { get; set; } = 1f;
        public float SoundVolume { get; set; } = 1f;
        public float MusicVolume { get; set; } = 1f;
        /// <summary>Factor on the music volume while something dims it.</summary>
        public float MusicDimVolume { get; set; } = 1f;

        public float FinalSoundVolume
        {
            get { return MasterVolume * _masterSoundVolume * SoundVolume; }
        }

        public SoundID CurrentMusic
        {
            get { return _music; }
        }

        public bool IsMusicPlaying
        {
            get { return _music != null; }
        }

        /// <summary>
        /// The music faded out with the picture (ContextManager.RequestFadeOut's fadeAudio); it comes back with the
        /// picture's fade-in, and ends if the context is switched meanwhile.
        /// </summary>
        public bool MusicFaded { get; set; }

        /// <summary>Seconds since the current music started.</summary>
        public float MusicPlayTime { get; private set; }

        /// <summary>
        /// Checks for an audio device before anything asks for NoSound: making a sound effect starts MonoGame's
        /// audio, which throws where there is no device; then sound is off.
        /// </summary>
        static AudioManager()
        {
            try
            {
                new SoundEffect(new byte[4], 44100, AudioChannels.Mono).Dispose();
                Log.Info("Audio device found; there is no sound art, so music and sounds are logged, not played");
            }
            catch (Exception e) when (e is NoAudioHardwareException || e is TypeInitializationException || e is DllNotFoundException)
            {
                NoSound = true;
                Log.Info("No audio device ({0}): sound is off; music and sounds are logged, not played", e.GetType().Name);
            }
        }

        /// <summary>Takes the master volumes and the looping sounds from the sound settings.</summary>
        public void Init(SoundSettings settings)
        {
            MasterVolume = settings.Settings.MasterVolume;
            _masterSoundVolume = settings.Settings.MasterSoundVolume;
            foreach (SoundSettings.SoundInfo info in settings.Sounds)
            {
                if (info.LoopType == SoundLoopType.Loop)
                    _loopedSounds.Add(info.SoundID);
            }
        }

        /// <summary>Music has no art to end it, so it plays until stopped.</summary>
        public void PlayMusic(SoundID music, bool loop = true)
        {
            if (music == null || music.IsEmpty)
                return;
            _music = music;
            _musicFadeOut = 0f;
            MusicFaded = false;
            MusicPlayTime = 0f;
            Log.Info("Music started: {0}{1}", music.ID, loop ? " (looped)" : "");
        }

        /// <summary>Stops the music after fading out for fadeTime seconds.</summary>
        public void StopMusic(float fadeTime = 0f)
        {
            if (_music == null)
                return;
            if (fadeTime <= 0f)
            {
                Log.Info("Music stopped: {0}", _music.ID);
                _music = null;
            }
            else if (_musicFadeOut <= 0f)
            {
                _musicFadeOut = fadeTime;
            }
        }

        public void PlaySound(SoundID sound, int channel = -1)
        {
            if (sound == null || sound.IsEmpty)
                return;
            if (!_sounds.TryGetValue(sound.ID, out SoundInstance instance))
            {
                instance = new SoundInstance { Looped = _loopedSounds.Contains(sound.ID) };
                _sounds[sound.ID] = instance;
            }
            instance.Playing = true;
            instance.Time = 0f;
            Log.Debug("Sound started: {0}", sound.ID);
        }

        public void StopSound(SoundID sound, bool immediate = false)
        {
            if (sound != null && sound.ID != null && _sounds.TryGetValue(sound.ID, out SoundInstance instance) && instance.Playing)
            {
                instance.Playing = false;
                Log.Debug("Sound stopped: {0}", sound.ID);
            }
        }

        public bool IsSoundPlaying(SoundID sound)
        {
            return sound != null && sound.ID != null && _sounds.TryGetValue(sound.ID, out SoundInstance instance) && instance.Playing;
        }

        /// <summary>The sound as last started, or null when it never was.</summary>
        public SoundInstance GetSFX(SoundID sound)
        {
            if (sound == null || sound.ID == null)
                return null;
            _sounds.TryGetValue(sound.ID, out SoundInstance instance);
            return instance;
        }

        /// <summary>One step: ends the sounds that ran their length and the music that faded out.</summary>
        public void Update(float deltaTime)
        {
            foreach (SoundInstance instance in _sounds.Values)
            {
                if (!instance.Playing)
                    continue;
                instance.Time += deltaTime;
                if (!instance.Looped && instance.Time >= instance.Duration)
                    instance.Playing = false;
            }
            if (_music == null)
                return;
            MusicPlayTime += deltaTime;
            if (_musicFadeOut > 0f)
            {
                _musicFadeOut -= deltaTime;
                if (_musicFadeOut <= 0f)
                    StopMusic(0f);
            }
        }
    }
}
