/*
 * Weapon damage categories numbered 0 to 6, with None last at 6.
 */
namespace Paris.Game.System
{
    public enum WeaponType
    {
        Cut = 0,
        Impact = 1,
        Pierce = 2,
        Whip = 3,
        Punch = 4,
        Spell = 5,
        None = 6,
    }
}
