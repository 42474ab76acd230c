/*
 * Abstract base that ties beam spells to PlayerStat.Beam through GetPlayerStat.
 */
using Paris.Game.Actor;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
    /// <summary>
    /// For Beam
    /// </summary>
    public abstract class BeamMod : PlayerMod
    {
        public override PlayerStat GetPlayerStat()
        {
            return PlayerStat.Beam;
        }
    }
}
