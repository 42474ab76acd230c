// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Helper
{
    public static class Easing
    {
        /// <summary>From from to to as t goes from 0 to 1: the first half eases in, the second eases out.</summary>
        public static float EaseInOut(float from, float to, float t, EasingType easeIn = EasingType.Sinusoidal, EasingType easeOut = EasingType.Sinusoidal)
        {
            float progress = t < 0.5f ? 0.5f * EaseIn(2f * t, easeIn) : 0.5f + 0.5f * (1f - EaseIn(2f - 2f * t, easeOut));
            return from + (to - from) * progress;
        }

        /// <summary>0 to 1, starting slowly.</summary>
        private static float EaseIn(float x, EasingType type)
        {
            switch (type)
            {
                case EasingType.Quadratic:
                    return x * x;
                case EasingType.Exponential:
                    return x <= 0f ? 0f : (float)global::System.Math.Pow(2.0, 10.0 * (x - 1.0));
                case EasingType.Sinusoidal:
                    return 1f - (float)global::System.Math.Cos(x * global::System.Math.PI / 2.0);
                default:
                    return x;
            }
        }
    }
}
