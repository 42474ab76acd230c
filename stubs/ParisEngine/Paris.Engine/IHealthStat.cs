// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine
{
    /// <summary>Where a damage taker reads and writes hit points.</summary>
    public interface IHealthStat
    {
        int HP { get; set; }
        int MinHP { get; set; }
        int MaxHP { get; set; }
    }
}
