// Stand-in for the game's engine, which is not part of this code.
using Microsoft.Xna.Framework;

namespace Paris.Engine
{
    public static class ColorHelper
    {
        /// <summary>The same colour with another alpha (0 to 255).</summary>
        public static Color WithAlpha(this Color color, int alpha)
        {
            return new Color(color.R, color.G, color.B, (byte)MathHelper.Clamp(alpha, 0, 255));
        }
    }
}
