// Stand-in for the game's engine, which is not part of this code.
// The MT19937 pseudo-random generator: the same seed gives the same numbers.
using System;

namespace Paris.Engine
{
    public class MersenneTwister
    {
        private const int N = 624;
        private const int M = 397;
        private readonly uint[] _state = new uint[N];
        private int _index;

        public MersenneTwister()
            : this((uint)Environment.TickCount)
        {
        }

        public MersenneTwister(int seed)
            : this((uint)seed)
        {
        }

        public MersenneTwister(uint seed)
        {
            _state[0] = seed;
            for (int i = 1; i < N; i++)
                _state[i] = 1812433253u * (_state[i - 1] ^ (_state[i - 1] >> 30)) + (uint)i;
            _index = N;
        }

        public uint GetRandomInt()
        {
            if (_index >= N)
            {
                for (int i = 0; i < N; i++)
                {
                    uint y = (_state[i] & 0x80000000u) | (_state[(i + 1) % N] & 0x7fffffffu);
                    _state[i] = _state[(i + M) % N] ^ (y >> 1) ^ ((y & 1u) != 0 ? 0x9908b0dfu : 0u);
                }
                _index = 0;
            }
            uint x = _state[_index++];
            x ^= x >> 11;
            x ^= (x << 7) & 0x9d2c5680u;
            x ^= (x << 15) & 0xefc60000u;
            x ^= x >> 18;
            return x;
        }

        /// <summary>A number from 0 (included) to 1 (excluded).</summary>
        public float GetRandom()
        {
            return (float)(GetRandomInt() * (1.0 / 4294967296.0));
        }

        /// <summary>An integer from min to max, both included.</summary>
        public int GetRandom(int min, int max)
        {
            return max <= min ? min : min + (int)(GetRandomInt() % (uint)(max - min + 1));
        }

        /// <summary>A number from min (included) to max (excluded).</summary>
        public float GetRandom(float min, float max)
        {
            return min + (max - min) * GetRandom();
        }
    }
}
