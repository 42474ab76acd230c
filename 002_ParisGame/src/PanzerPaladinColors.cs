/*
 * Defines the game's named text colours: a few base colours, then role colours for selection
 * states, arrows and title effects, most of them aliases of the base ones. Because Color is a
 * struct, each alias holds a copy made at static initialisation. Because static initialisers run
 * in textual order, the base colours must stay above the aliases that read them.
 */
using System;
using Microsoft.Xna.Framework;

namespace Paris.Game
{
    /// <summary>The game's colour palette for menu and HUD text.</summary>
    public static class PanzerPaladinColors
    {
        public static readonly Color NearWhite = new Color(240, 240, 232);
        public static readonly Color Yellow = new Color(255, 214, 64);
        public static readonly Color Orange = new Color(255, 140, 32);
        public static readonly Color LightBlue = new Color(120, 200, 255);
        public static readonly Color Blue = new Color(48, 120, 232);
        public static readonly Color DarkBlue = new Color(24, 40, 96);

        public static readonly Color TextSelected = Yellow;
        public static readonly Color TextDeselected = NearWhite;
        public static readonly Color TextDisabled = new Color(110, 110, 120);
        public static readonly Color TextActivating = Orange;

        public static readonly Color ArrowLeftColor = LightBlue;
        public static readonly Color ArrowRightColor = LightBlue;

        public static readonly Color LIT_STEP_TITLE = new Color(255, 190, 80);
        public static readonly Color UNLIT_TITLE = new Color(60, 60, 80);
        public static readonly Color TITLE_GLOW_INNER = new Color(255, 240, 200);
        public static readonly Color TITLE_GLOW_LEFT = Orange;
        public static readonly Color TITLE_GLOW_RIGHT = Yellow;
        public static readonly Color TITLE_GLOW_BORDER = new Color(120, 40, 0);

        /// <summary>Inline text code that switches the following characters to <paramref name="color"/>.</summary>
        public static string ToTributeTextCode(Color color)
        {
            // Writes red, green, blue and alpha as two hex digits each, so Yellow (255, 214, 64,
            // alpha 255) gives [c=FFD640FF].
            return string.Format("[c={0:X2}{1:X2}{2:X2}{3:X2}]", color.R, color.G, color.B, color.A);
        }
    }
}
