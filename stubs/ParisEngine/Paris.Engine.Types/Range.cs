// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Types
{
    /// <summary>A range of values that random picks are drawn from.</summary>
    public class Range
    {
        public float Min;
        public float Max;

        public Range()
        {
        }

        public Range(float min, float max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>Max - Min.</summary>
        public float Spread
        {
            get { return Max - Min; }
        }

        /// <summary>Whether the two ranges overlap (touching ends count).</summary>
        public bool Intersects(Range other)
        {
            return Min <= other.Max && other.Min <= Max;
        }

        /// <summary>A number from Min to Max, from the given random source or the default one.</summary>
        public float GetRandomFloat(MersenneTwister random = null)
        {
            return (random ?? global::Paris.ParisMath.DefaultRandomizer).GetRandom(Min, Max);
        }

        /// <summary>An integer from Min to Max, both included.</summary>
        public int GetRandomInt(MersenneTwister random = null)
        {
            return (random ?? global::Paris.ParisMath.DefaultRandomizer).GetRandom((int)Min, (int)Max);
        }
    }
}
