/*
 * Three spirit burden levels from Low to High, with Count 3 one past the last.
 */
namespace Paris.Game.Progression
{
    public enum SpiritBurdenLevel
    {
        Low = 0,
        Neutral = 1,
        High = 2,
        Count = 3,
    }
}
