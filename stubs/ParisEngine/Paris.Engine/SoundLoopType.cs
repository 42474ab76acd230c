// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine
{
    public enum SoundLoopType
    {
        None = 0,
        Loop = 1,
    }
}
