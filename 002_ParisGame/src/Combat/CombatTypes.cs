/*
 * Small combat enums: an extra attack result value, shield heights where None precedes Count 4,
 * and weapon draw modes.
 */
namespace Paris.Game.Combat
{
    public enum AttackResultTypeEx
    {
        Blocked = 2,
    }

    public enum ShieldHeight
    {
        Low = 0,
        Middle = 1,
        High = 2,
        None = 3,
        Count = 4,
    }

    public enum WeaponRenderMode
    {
        Normal = 0,
        Flash = 1,
        Contrast = 2,
    }
}
