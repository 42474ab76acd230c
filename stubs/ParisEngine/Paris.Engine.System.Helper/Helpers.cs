// Stand-in for the game's engine, which is not part of this code.
// Small helpers: vectors in binary streams, list shuffling.
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace Paris.Engine.System.Helper
{
    public static class Helpers
    {
        public static void Write(BinaryWriter writer, Vector2 value)
        {
            writer.Write(value.X);
            writer.Write(value.Y);
        }

        public static Vector2 ReadVector2(BinaryReader reader)
        {
            float x = reader.ReadSingle();
            return new Vector2(x, reader.ReadSingle());
        }

        /// <summary>Fisher-Yates shuffle drawing from the given generator, so a recorded seed replays the same order.</summary>
        public static void Shuffle<T>(this IList<T> list, MersenneTwister random)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = (int)(random.GetRandomInt() % (uint)(i + 1));
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }
    }
}
