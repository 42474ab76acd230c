// Stand-in for the game's engine, which is not part of this code.
// One entry of a list of sounds.
namespace Paris.Engine.Audio
{
    public class SoundItem
    {
        public SoundID Snd;

        public SoundItem()
        {
        }

        public SoundItem(SoundID sound)
        {
            Snd = sound;
        }
    }
}
