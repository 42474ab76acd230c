// Stand-in for the game's engine, which is not part of this code.
namespace Paris.Engine
{
    /// <summary>The kind of value a stat holds.</summary>
    public enum StatType
    {
        Int = 0,
    }
}
