// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine
{
    /// <summary>The name and kind of one kept statistic.</summary>
    public class StatInfo
    {
        public string Name { get; }
        public StatType Type { get; }

        public StatInfo(string name, StatType type)
        {
            Name = name;
            Type = type;
        }
    }
}
