/*
 * Holds fixed tuning tables for the custom weapon: a point budget and a per-stat cap, the sprite
 * size, a blade cost, four stat lookup tables, a colour palette and the spells a weapon can carry.
 * The constants and static readonly arrays give every caller the same data. Each spell is
 * identified by its position in AVAILABLE_SPELLS, and GetSpellIDFromName turns a localisation ID
 * back into that position.
 */
using Paris.Engine;
using Paris.Engine.System.Localisation;
using Microsoft.Xna.Framework;

namespace Paris.Game.Data
{
    public static class CustomWeaponData
    {
        #region Main-Data
        /// <summary>
        /// With MAX_POINTS at 15, the 50 points can't all be spent on fewer than four stats, since
        /// three stats hold at most 45.
        /// </summary>
        public const int POINTS_TO_DISTRIBUTE = 50;
        public const int MAX_POINTS = 15;

        public const int WEAPON_WIDTH = 16;
        public const int WEAPON_HEIGHT = 48;

        // Cost per pixel blade height
        public const float BLADE_COST_PER_PIXEL = 1.0f / 3.0f;

        /// <summary>
        /// All four stat tables have 17 entries with an even step: damage rises by 1 from 24 to 40,
        /// speed by 0.1 from 0.4 to 2.0, thrown damage by 0.25 from 2.0 to 6.0 and durability by 10
        /// from 20 to 180.
        /// </summary>
        public static readonly int[] DAMAGE_VALUES = new int[] { 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40 };
        public static readonly float[] SPEED_VALUES = new float[] { 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2.0f };
        public static readonly float[] THROWN_DAMAGE_VALUES = new float[] { 2.0f, 2.25f, 2.5f, 2.75f, 3.0f, 3.25f, 3.5f, 3.75f, 4.0f, 4.25f, 4.5f, 4.75f, 5.0f, 5.25f, 5.5f, 5.75f, 6.0f };
        public static readonly int[] DURABILITY_VALUES = new int[] { 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180 };

        /// <summary>
        /// Entry 0 has alpha 0 and draws fully transparent; the other four entries are opaque.
        /// </summary>
        public static readonly Color[] PALETTE = new Color[]
        {
            new Color(0, 0, 0, 0),
            new Color(239, 239, 230, 255),
            new Color(255, 207, 151, 255),
            new Color(255, 111, 79, 255),
            new Color(0, 0, 0, 255),
        };
        #endregion

        #region Spells-Data
        /// <summary>
        /// To add a new element:
        /// i)   You must ensure the local ID points to an actual entry in the localization data
        /// ii)  You must place a valid object path in the GameData.txt with the ID = GameObjectTemplate from here
        /// iii) You must add a dependency to the animation data
        /// </summary>
        public static readonly CustomSpellInfo[] AVAILABLE_SPELLS = new CustomSpellInfo[]
        {
            new CustomSpellInfo("splDurabilityUp",  "2d\\Actor2d\\Spells\\DurabilityUp",    0),
            new CustomSpellInfo("splBlessing",      "2d\\Actor2d\\Spells\\Blessing",        1),
            new CustomSpellInfo("splHealSmall",     "2d\\Actor2d\\Spells\\HealSmall",       2),
            new CustomSpellInfo("splDeflect",       "2d\\Actor2d\\Spells\\Deflect",         2),
            new CustomSpellInfo("splDefenseUp",     "2d\\Actor2d\\Spells\\DefenseUp",       4),
            new CustomSpellInfo("splAttackUp",      "2d\\Actor2d\\Spells\\AttackUp",        5),
            new CustomSpellInfo("splHealMedium",    "2d\\Actor2d\\Spells\\HealMedium",      6),
            new CustomSpellInfo("splAbsorb",        "2d\\Actor2d\\Spells\\Absorb",          6),
            new CustomSpellInfo("splHealLarge",     "2d\\Actor2d\\Spells\\HealLarge",       8),
            new CustomSpellInfo("splBeam",          "2d\\Actor2d\\Spells\\Beam",            8),
            new CustomSpellInfo("splBurst",         "2d\\Actor2d\\Spells\\Burst",           8),
            new CustomSpellInfo("splWings",         "2d\\Actor2d\\Spells\\Wings",           10),
            new CustomSpellInfo("splHealFull",      "2d\\Actor2d\\Spells\\HealFull",        12),
            new CustomSpellInfo("splThunder",       "2d\\Actor2d\\Spells\\Thunder",         12),
        };

        /// <summary>
        /// Linear search comparing each entry's localisation ID with name, where the first match
        /// wins, so a duplicated ID hides later entries. The returned index is the spell's ID, so
        /// reordering AVAILABLE_SPELLS changes the ID of every moved spell. A name with no match
        /// returns 0, which is also the index of splDurabilityUp, so a miss looks the same as that
        /// spell.
        /// </summary>
        public static int GetSpellIDFromName(string name)
        {
            for(int i = 0; i < AVAILABLE_SPELLS.Length; i++)
            {
                if(AVAILABLE_SPELLS[i].Name.ID == name)
                {
                    return i;
                }
            }
            // Return first as fallback value
            return 0;
        }

        /// <summary>
        /// Record for one spell: its localised name, the game object template path and its
        /// CustomWeaponValue. The setters are private, so only the constructor fills them. In
        /// AVAILABLE_SPELLS these values never decrease from the first entry to the last, running
        /// from 0 up to 12.
        /// </summary>
        public struct CustomSpellInfo
        {
            public CustomSpellInfo(string locId, string spellTemplate, int customWeaponValue)
            {
                Name = new LocID(locId);
                GameObjectTemplate = spellTemplate;
                CustomWeaponValue = customWeaponValue;
            }

            public LocID Name { get; private set; }
            public string GameObjectTemplate { get; private set; }
            public int CustomWeaponValue { get; private set; }
        }
        #endregion
    }
}
