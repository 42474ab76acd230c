// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Context
{
    public static class Assert
    {
        /// <summary>Throws when the condition does not hold.</summary>
        public static void Throw(bool condition, string format, params object[] args)
        {
            if (!condition)
                throw new InvalidOperationException(args != null && args.Length > 0 ? string.Format(format, args) : format);
        }
    }
}
