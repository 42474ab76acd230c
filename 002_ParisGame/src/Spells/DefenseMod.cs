/*
 * Abstract base that ties defense-up and defense-down spells to PlayerStat.DefenseDamageFactor.
 */
using Paris.Game.Actor;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    /// <summary>
    /// For DefenseDown and DefenseUp
    /// </summary>
    public abstract class DefenseMod : PlayerMod
    {
        public override PlayerStat GetPlayerStat()
        {
            return PlayerStat.DefenseDamageFactor;
        }
    }
}
