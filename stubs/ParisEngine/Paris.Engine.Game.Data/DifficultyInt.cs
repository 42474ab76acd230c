// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Game.Data
{
    /// <summary>A setting with one value per difficulty.</summary>
    public class DifficultyInt
    {
        public int Easy;
        public int Normal;
        public int Hard;

        public DifficultyInt()
        {
        }

        public DifficultyInt(int easy, int normal, int hard)
        {
            Easy = easy;
            Normal = normal;
            Hard = hard;
        }

        public int Get(Difficulty difficulty)
        {
            return difficulty == Difficulty.Easy ? Easy : (difficulty == Difficulty.Hard ? Hard : Normal);
        }
    }
}
