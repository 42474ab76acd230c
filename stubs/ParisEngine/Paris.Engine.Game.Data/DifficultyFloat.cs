// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Game.Data
{
    /// <summary>A setting with one value per difficulty.</summary>
    public class DifficultyFloat
    {
        public float Easy;
        public float Normal;
        public float Hard;

        public DifficultyFloat()
        {
        }

        public DifficultyFloat(float easy, float normal, float hard)
        {
            Easy = easy;
            Normal = normal;
            Hard = hard;
        }

        public float Get(Difficulty difficulty)
        {
            return difficulty == Difficulty.Easy ? Easy : (difficulty == Difficulty.Hard ? Hard : Normal);
        }
    }
}
