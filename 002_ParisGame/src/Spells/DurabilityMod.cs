/*
 * Base for spells whose player modifier targets the durability loss factor stat.
 */
using Paris.Game.Progression;
using Paris.Game.Actor;

using Paris.Engine;
using Paris.Engine.Data;

namespace Paris.Game.Spells
{
    public abstract class DurabilityMod : PlayerMod
    {
        public override PlayerStat GetPlayerStat()
        {
            return PlayerStat.DurabilityLossFactor;
        }
    }
}
