using Paris.Game.Actor;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    /// <summary>
    /// For Curse and Blessing
    /// </summary>
    public abstract class EnergyMod : PlayerMod
    {
        public override PlayerStat GetPlayerStat()
        {
            return PlayerStat.EnergyModPerSec;
        }
    }
}
