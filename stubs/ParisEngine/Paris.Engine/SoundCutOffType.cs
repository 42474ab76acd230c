// Stand-in for the game's engine, which is not part of this code.
// What happens when a sound is started while its pool is full.
namespace Paris.Engine
{
    public enum SoundCutOffType
    {
        StopOldest = 0,
        DontPlay = 1,
    }
}
