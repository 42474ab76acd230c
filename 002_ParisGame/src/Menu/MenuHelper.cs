/*
 * Turns a best speedrun time or tournament score into a medal tier by checking thresholds from
 * Gold down to Bronze. Count means no medal, either because nothing was recorded or because the
 * result missed every threshold. MedalNames and MedalColors follow MedalType order, so a tier can
 * index them; Count has no entry.
 */
using Paris.Game.Levels;
using Paris.Engine;
using Microsoft.Xna.Framework;
using Paris.Game.Data;
using Paris.Engine.Save;

namespace Paris.Game.Menu
{
    public class MenuHelper
    {
        /// <summary>
        /// Types of best results.
        /// </summary>
        public enum BestResultType
        {
            NoData,
            ResultOnly,         // No results about beating the level with enough speed for a medal.
            ResultWithMedal,
            Count
        }

        /// <summary>
        /// Types of medals.
        /// </summary>
        public enum MedalType
        {
            Gold,
            Silver,
            Bronze,
            Count
        }

        public static readonly string[] MedalNames = new string[] { "Gold", "Silver", "Bronze" };
#pragma warning disable IDE0030
        public static readonly Color[] MedalColors = new Color[]
        {
            new Color(254, 206, 150, 255),
            new Color(134, 230, 246, 255),
            new Color(255, 111, 79, 255)
        };
#pragma warning restore IDE0030

        /// <summary>
        /// Lower times are better, and matching a threshold exactly counts as meeting it. The first
        /// tier that fits wins: with gold at 45 and silver at 60, a time of 50 fails the gold check
        /// and returns Silver.
        /// </summary>
        public static MenuHelper.MedalType EvaluateStageSpeedrunTime(StageInfo stage, float bestSpeedrunTime)
        {
            if (bestSpeedrunTime == SaveGame.INVALID_SPEEDRUN_TIME)
            {
                return MenuHelper.MedalType.Count;
            }

            if (bestSpeedrunTime <= stage.SpeedrunTimeGold)
            {
                return MenuHelper.MedalType.Gold;
            }

            if (bestSpeedrunTime <= stage.SpeedrunTimeSilver)
            {
                return MenuHelper.MedalType.Silver;
            }

            if (bestSpeedrunTime <= stage.SpeedrunTimeBronze)
            {
                return MenuHelper.MedalType.Bronze;
            }

            return MenuHelper.MedalType.Count;
        }

        /// <summary>
        /// Higher scores are better, and int.MinValue marks a missing score. With bronze at 800 and
        /// silver at 1000, a score of 900 returns Bronze.
        /// </summary>
        public static MenuHelper.MedalType EvaluateTournamentScore(float bestTournamentScore)
        {
            if (bestTournamentScore == int.MinValue)
            {
                return MenuHelper.MedalType.Count;
            }

            if (bestTournamentScore >= GameSettings.Singleton.TournamentScoreGold)
            {
                return MenuHelper.MedalType.Gold;
            }

            if (bestTournamentScore >= GameSettings.Singleton.TournamentScoreSilver)
            {
                return MenuHelper.MedalType.Silver;
            }

            if (bestTournamentScore >= GameSettings.Singleton.TournamentScoreBronze)
            {
                return MenuHelper.MedalType.Bronze;
            }

            return MenuHelper.MedalType.Count;
        }
    }
}
