// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine
{
    /// <summary>The smallest unit a time string shows.</summary>
    public enum TimeFormat
    {
        Seconds = 0,
        MilliSeconds = 1,
    }
}
