/*
 * Keeps a small table of active gameplay codes, each a CodeKey with a bool, byte, int and float
 * payload, which gameplay code looks up to change its behaviour. One shared instance is created on
 * first access to Singleton. ActivateCode and DeactivateCode fill and clear the two slots. The
 * HasKey family scans the slots in order and reports the payload of the first entry whose key
 * matches.
 */
using Paris.Engine.Save;
using Paris.Game;
using NLog;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Engine;
using Paris.Engine.Data;

namespace Paris.Game
{
    public class GameGoblin
    {
        #region consts
        /// <summary>
        /// Values run contiguously from 0, and Invalid must stay last because ActivateCode rejects
        /// any integer key above Invalid; a key added after it could never be activated.
        /// </summary>
        public enum CodeKey : int
        {
            Lives = 0,
            Invulnerability = 1,
            WeaponPower = 2,
            Gravity = 3,
            JumpPower = 4,
            Durability = 5,
            Burden = 6,
            AlwaysMaxHeal = 7,
            BackdashImpulse = 8,
            Kunai = 9,
            WhipPower = 10,
            DamageNumbers = 11,
            LifePickupAddValue = 12,
            WalkSpeed = 13,
            ThrowPower = 14,
            RiseImpulse = 15,
            DownStabImpulse = 16,
            PunchPower = 17,
            Ghost = 18,
            Wings = 19,
            DropRate = 20,
            Claymores = 21,
            SpikesHarmless = 22,
            CursedBlessed = 23,
            PaletteShift = 24,
            DefUpDown = 25,
            AttackUpDown = 26,
            DeathOneHit = 27,
            DurabilityUpDown = 28,
            Beam = 29,
            NoBreakWeapon = 30,
            Reflect = 31,
            Invisibility = 32,
            ClearedStages = 33,
            Rotate = 34,
            Scale = 35,
            HideLayers = 36,
            ThrowKeepWeapon = 37,
            InputLinked = 38,
            Blink = 39,
            CharacterAnimSpeed = 40,
            EnemyTime = 41,
            CharacterBlack = 42,
            ScalePaladinWeapons = 43,
            ScaleWhip = 44,
            ScalePaladinPunch = 45,
            Slippery = 46,
            Pushback = 47,
            HitPetrify = 48,
            HitLoseWeapons = 49,
            HitEject = 50,
            BackdashTrailOn = 51,
            BackdashTrailSize = 52,
            WeaponBreakTime = 53,
            Shields = 54,
            EnemyDetect = 55,
            ProjectileBounce = 56,
            AllWeapons = 57,
            EnemyJumpy = 58,
            SuperEnemy = 59,
            Shrink = 60,
            Flip = 61,
            FastWeapons = 62,
            Invalid = 63,
        }
        #endregion
        #region members
        /// <summary>
        /// One activated code. It carries all four payload fields, and each HasKey overload reads
        /// only the field of its own type.
        /// </summary>
        private class Code
        {
            public bool IsValid
            {
                get
                {
                    return Key != CodeKey.Invalid;
                }
            }
            public CodeKey Key = CodeKey.Invalid;
            public bool BoolValue;
            public byte OctValue;
            public int IntValue;
            public float FloatValue;
        }

        /// <summary>
        /// Bounds the array and every loop below, so a usable slot index is 0 or 1.
        /// </summary>
        public static readonly int CODE_ENTRIES_SIZE = 2;
        private Code[] ActiveCodes = new Code[CODE_ENTRIES_SIZE];
        #endregion
        #region Helpers
        GameGoblin()
        {}
        public void Init()
        {}
        public void Uninit()
        {}
        private static GameGoblin _singleton = null;
        /// <summary>
        /// Created on first read and reused afterwards, so activated codes stay in place until they
        /// are deactivated.
        /// </summary>
        public static GameGoblin Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new GameGoblin();
                }
                return _singleton;
            }
        }
        /// <summary>
        /// True while any slot holds an entry, whatever its key, and false again once every slot
        /// has been deactivated.
        /// </summary>
        public bool IsActive
        {
            get
            {
                for (int i = 0; i < CODE_ENTRIES_SIZE; ++i)
                {
                    if (ActiveCodes[i] != null) return true;
                }
                return false;
            }
        }
        public void ActivateCode(int index, int key, bool boolValue, byte octValue, int intValue, float floatValue)
        {
            // A key outside 0 through Invalid is dropped silently, and the slot keeps its previous
            // entry. Invalid itself passes, so such an entry is stored and counts toward IsActive
            // even though IsValid is false. The index is not checked, so any index other than 0 or
            // 1 throws IndexOutOfRangeException.
            if (key < 0 || key > (int)CodeKey.Invalid) return;

            // A new Code replaces any entry already in the slot, so activating slot 0 twice keeps
            // only the second code.
            ActiveCodes[index] = new Code();
            ActiveCodes[index].Key = (CodeKey)key;
            ActiveCodes[index].BoolValue = boolValue;
            ActiveCodes[index].OctValue = octValue;
            ActiveCodes[index].IntValue = intValue;
            ActiveCodes[index].FloatValue = floatValue;
        }
        public void DeactivateCode(int index)
        {
            ActiveCodes[index] = null;
        }
        /// <summary>
        /// The slots are scanned from 0 upwards and the first match wins; with Gravity in both
        /// slots, slot 0's value is returned. When no slot matches, value is left untouched, so the
        /// caller's initial value acts as the default, as PushbackEx does with a multiplier of 1.
        /// </summary>
        public bool HasKey(CodeKey key, ref bool value)
        {
            for (int i = 0; i < CODE_ENTRIES_SIZE; ++i)
            {
                if(ActiveCodes[i] != null && ActiveCodes[i].Key == key)
                {
                    value = ActiveCodes[i].BoolValue;
                    return true;
                }
            }
            return false;
        }
        public bool HasKeyTrue(CodeKey key)
        {
            for (int i = 0; i < CODE_ENTRIES_SIZE; ++i)
            {
                if (ActiveCodes[i] != null && ActiveCodes[i].Key == key)
                {
                    return ActiveCodes[i].BoolValue;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns false both when the key is absent and when its bool is true, so it is not the
        /// negation of HasKeyTrue; only a present key whose BoolValue is false gives true.
        /// </summary>
        public bool HasKeyFalse(CodeKey key)
        {
            for (int i = 0; i < CODE_ENTRIES_SIZE; ++i)
            {
                if (ActiveCodes[i] != null && ActiveCodes[i].Key == key)
                {
                    return !ActiveCodes[i].BoolValue;
                }
            }
            return false;
        }
        public bool HasKey(CodeKey key, ref byte value)
        {
            for (int i = 0; i < CODE_ENTRIES_SIZE; ++i)
            {
                if (ActiveCodes[i] != null && ActiveCodes[i].Key == key)
                {
                    value = ActiveCodes[i].OctValue;
                    return true;
                }
            }
            return false;
        }
        public bool HasKey(CodeKey key, ref int value)
        {
            for (int i = 0; i < CODE_ENTRIES_SIZE; ++i)
            {
                if (ActiveCodes[i] != null && ActiveCodes[i].Key == key)
                {
                    value = ActiveCodes[i].IntValue;
                    return true;
                }
            }
            return false;
        }
        public bool HasKey(CodeKey key, ref float value)
        {
            for (int i = 0; i < CODE_ENTRIES_SIZE; ++i)
            {
                if (ActiveCodes[i] != null && ActiveCodes[i].Key == key)
                {
                    value = ActiveCodes[i].FloatValue;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Game state members
        /// <summary>
        /// Plain flags that are kept apart from ActiveCodes, so DeactivateCode does not change
        /// them.
        /// </summary>
        public bool ShouldGiveAllWeapons { get; set; }
        public bool IsShrinkActive { get; set; }
        #endregion
    }
}
