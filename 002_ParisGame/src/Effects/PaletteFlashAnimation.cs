/*
 * Defines palette flash presets, each pairing a per-step Delay with a list of palettes.
 * PaletteFlashFX shows Palettes[timer / Delay] until Delay × Palettes.Length seconds have passed.
 * Each palette gives up to four colors to the palette flash shader, and a shorter palette repeats
 * its last color in the unused slots. An empty palette makes PaletteFlashFX.Render skip drawing
 * for that step. PaletteTrailFilter takes the same kind of palette arrays but spreads them across
 * trail copies instead of across time.
 */
using Microsoft.Xna.Framework;

namespace Paris.Game.Effects
{
    public class PaletteFlashAnimation
    {
        /// <summary>
        /// Seven steps of 0.0167 s, about 0.117 s in all. The first two palettes have three colors,
        /// so Color3 repeats the third, and the empty fourth step leaves the sprite undrawn by
        /// PaletteFlashFX.Render.
        /// </summary>
        public static readonly PaletteFlashAnimation HURT = new PaletteFlashAnimation(
            0.0167f,
            new Color[][]
            {
                new Color[] { new Color(255, 135, 0), new Color(255, 207, 151), new Color(239, 239, 239) },
                new Color[] { new Color(255, 135, 0), new Color(255, 207, 151), new Color(239, 239, 239) },
                new Color[] { new Color(143, 7, 0), new Color(223, 23, 0), new Color(255, 111, 79), new Color(255, 199, 207) },
                new Color[] { },
                new Color[] { new Color(223, 23, 0), new Color(255, 111, 79), new Color(255, 207, 151), new Color(239, 239, 239) },
                new Color[] { new Color(223, 23, 0), new Color(255, 111, 79), new Color(255, 207, 151), new Color(239, 239, 239) },
                new Color[] { new Color(191, 71, 0), new Color(255, 135, 0), new Color(247, 231, 151), new Color(239, 239, 239) }
            }
        );

        /// <summary>
        /// A single palette held for 0.04 s, the whole length of the flash.
        /// </summary>
        public static readonly PaletteFlashAnimation REJECT_ACTIVATION = new PaletteFlashAnimation(
            0.04f,
            new Color[][]
            {
                new Color[] { new Color(0, 0, 0), new Color(223, 23, 0), new Color(255, 111, 79), new Color(255, 199, 207) }
            }
        );

        /// <summary>
        /// The same one-step, 0.04 s layout as REJECT_ACTIVATION, with a different palette.
        /// </summary>
        public static readonly PaletteFlashAnimation ACTIVATION = new PaletteFlashAnimation(
            0.04f,
            new Color[][]
            {
                new Color[] { new Color(0, 0, 0), new Color(39, 158, 254), new Color(174, 206, 254), new Color(238, 238, 238) }
            }
        );

        /// <summary>
        /// All four colors are equal, so every shader color slot gets the same value for the 0.04
        /// s.
        /// </summary>
        public static readonly PaletteFlashAnimation PARRY_CONFIRMED = new PaletteFlashAnimation(
            0.04f,
            new Color[][]
            {
                new Color[] { new Color(238, 238, 238), new Color(238, 238, 238), new Color(238, 238, 238), new Color(238, 238, 238) }
            }
        );

        /// <summary>
        /// Seven steps of 0.03 s, 0.21 s in all: three palettes, an empty step that skips drawing,
        /// then the same three palettes again.
        /// </summary>
        public static readonly PaletteFlashAnimation BACKDASH_START = new PaletteFlashAnimation(
            0.03f,
            new Color[][]
            {
                new Color[] { new Color(15, 0, 190), new Color(39, 158, 254), new Color(174, 206, 254), new Color(238, 238, 238) },
                new Color[] { new Color(39, 158, 254), new Color(39, 158, 254), new Color(174, 206, 254), new Color(238, 238, 238) },
                new Color[] { new Color(15, 0, 190), new Color(0, 87, 246), new Color(39, 158, 254), new Color(174, 206, 254) },
                new Color[] { },
                new Color[] { new Color(15, 0, 190), new Color(39, 158, 254), new Color(174, 206, 254), new Color(238, 238, 238) },
                new Color[] { new Color(39, 158, 254), new Color(39, 158, 254), new Color(174, 206, 254), new Color(238, 238, 238) },
                new Color[] { new Color(15, 0, 190), new Color(0, 87, 246), new Color(39, 158, 254), new Color(174, 206, 254) }
            }
        );

        /// <summary>
        /// The same seven-step, 0.21 s pattern as BACKDASH_START, empty fourth step included, with
        /// a different set of colors.
        /// </summary>
        public static readonly PaletteFlashAnimation FORCEFUL_EJECT_START = new PaletteFlashAnimation(
            0.03f,
            new Color[][]
            {
                new Color[] { new Color(190, 15, 0), new Color(254, 39, 0), new Color(254, 174, 0), new Color(238, 238, 0) },
                new Color[] { new Color(254, 39, 0), new Color(254, 39, 0), new Color(254, 174, 0), new Color(238, 238, 0) },
                new Color[] { new Color(190, 15, 0), new Color(246, 0, 0), new Color(254, 39, 0), new Color(254, 174, 0) },
                new Color[] { },
                new Color[] { new Color(190, 15, 0), new Color(254, 39, 0), new Color(254, 174, 0), new Color(238, 238, 0) },
                new Color[] { new Color(254, 39, 0), new Color(254, 39, 0), new Color(254, 174, 0), new Color(238, 238, 0) },
                new Color[] { new Color(190, 15, 0), new Color(246, 0, 0), new Color(254, 39, 0), new Color(254, 174, 0) }
            }
        );

        /// <summary>
        /// Three palettes of 0.07 s each, 0.21 s in all.
        /// </summary>
        public static readonly PaletteFlashAnimation HEAL_ABSORB = new PaletteFlashAnimation(
            0.07f,
            new Color[][]
            {
                new Color[] { new Color(174, 254, 150), new Color(255, 255, 255), new Color(255, 255, 255), new Color(255, 255, 255) },
                new Color[] { new Color(0, 150, 23), new Color(255, 207, 151), new Color(255, 207, 151), new Color(255, 255, 255) },
                new Color[] { new Color(0, 79, 15), new Color(0, 191, 231), new Color(255, 111, 79), new Color(255, 207, 151) }
            }
        );

        /// <summary>
        /// Two palettes of 0.03 s each, 0.06 s in all.
        /// </summary>
        public static readonly PaletteFlashAnimation HEAL_CHARGING_STATION = new PaletteFlashAnimation(
            0.03f,
            new Color[][]
            {
                new Color[] { new Color(0, 0, 0), new Color(0, 134, 87), new Color(23, 206, 150), new Color(158, 246, 206) },
                new Color[] { new Color(0, 134, 87), new Color(23, 206, 150), new Color(255, 255, 255), new Color(255, 255, 255) }
            }
        );

        /// <summary>
        /// Nine steps of 0.04 s, 0.36 s in all. The rows follow the pattern A, B, C, B, A, B, C, B,
        /// A, so the flash goes out and back twice.
        /// </summary>
        public static readonly PaletteFlashAnimation REPAIR_WEAPON = new PaletteFlashAnimation(
            0.04f,
            new Color[][]
            {
                new Color[] { new Color(255, 111, 79), new Color(255, 207, 151), new Color(239, 239, 239), new Color(239, 239, 239) },
                new Color[] { new Color(255, 207, 151), new Color(239, 239, 239), new Color(239, 239, 239), new Color(239, 239, 239) },
                new Color[] { new Color(239, 239, 239), new Color(239, 239, 239), new Color(239, 239, 239), new Color(239, 239, 239) },
                new Color[] { new Color(255, 207, 151), new Color(239, 239, 239), new Color(239, 239, 239), new Color(239, 239, 239) },
                new Color[] { new Color(255, 111, 79), new Color(255, 207, 151), new Color(239, 239, 239), new Color(239, 239, 239) },
                new Color[] { new Color(255, 207, 151), new Color(239, 239, 239), new Color(239, 239, 239), new Color(239, 239, 239) },
                new Color[] { new Color(239, 239, 239), new Color(239, 239, 239), new Color(239, 239, 239), new Color(239, 239, 239) },
                new Color[] { new Color(255, 207, 151), new Color(239, 239, 239), new Color(239, 239, 239), new Color(239, 239, 239) },
                new Color[] { new Color(255, 111, 79), new Color(255, 207, 151), new Color(239, 239, 239), new Color(239, 239, 239) }
            }
        );

        /// <summary>
        /// The array is stored as given, not copied, so a change to it shows in every flash that
        /// uses this preset. Delay divides the timer in PaletteFlashFX.BeginRender, so it must be
        /// above zero.
        /// </summary>
        public PaletteFlashAnimation(float delay, params Color[][] palettes)
        {
            Delay = delay;
            Palettes = palettes;
        }

        /// <summary>
        /// Seconds each palette stays on screen; the whole flash lasts Delay times Palettes.Length.
        /// </summary>
        public float Delay { get; }
        public Color[][] Palettes { get; }
    }
}
