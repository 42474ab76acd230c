// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine
{
    /// <summary>Properties of one attack's damage.</summary>
    [Flags]
    public enum DamageFlag
    {
        None = 0,
        DamagesPlayer = 1 << 0,
        HurtReactive = 1 << 1,
        Magic = 1 << 2,
        NoHurtState = 1 << 3,
        Paladin = 1 << 4,
        Parried = 1 << 5,
        ParrySpark = 1 << 6,
        Squire = 1 << 7,
        Wound = 1 << 8,
    }
}
