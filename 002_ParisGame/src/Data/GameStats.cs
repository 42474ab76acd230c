/*
 * Lists the statistics the engine tracks: one integer stat, STAT_NB_DEATH.
 */
using Paris.Engine;

namespace Paris.Game.Data
{
    public static class GameStats
    {
        public static readonly StatInfo[] GAMESTAT_INFO = new StatInfo[]{
            new StatInfo("STAT_NB_DEATH", StatType.Int),
        };
    }
}
