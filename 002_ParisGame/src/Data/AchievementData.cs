/*
 * Defines every achievement as a table entry looked up by AchievementID, and unlocks achievements
 * through the engine's AchievementManager. Unlock rejects the Count sentinel. While GameGoblin is
 * active it also rejects every achievement other than Mischief and ParamountPaladin. After
 * unlocking, it scans UserSave lock states and grants ParamountPaladin once every other
 * achievement is unlocked. UnlockOnRequirement puts a HasRequirement check in front of Unlock,
 * comparing a progress value with the entry's Requirement using its CompareMethod.
 * UnlockRankAchievements turns speedrun medals plus the best tournament medal into counts for the
 * three CPU achievements.
 */
using Paris.Engine;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Engine.System.Achievements;
using Paris.Engine.System.Input;
using Paris.Engine.System.Leaderboards;

using Paris.Game.Menu;
using Paris.Game.System;

namespace Paris.Game.Data
{
    public static class AchievementData
    {
        /// <summary>
        /// One achievement definition: the threshold and comparison that HasRequirement applies,
        /// the leaderboard display type for its progress, and whether it is hidden.
        /// </summary>
        public class AchievementInfo
        {
            public string ID;
            public int Requirement;
            public AchievementCompareMethod CompareMethod;
            public LeaderboardBase.DisplayType DisplayType;
            public bool IsHidden;

            /// <summary>
            /// Entries without numeric progress use this overload, which sets DisplayType to
            /// Default.
            /// </summary>
            public AchievementInfo(string id, int requirement, AchievementCompareMethod compareMethod, bool isHidden = false)
            {
                ID = id;
                Requirement = requirement;
                CompareMethod = compareMethod;
                DisplayType = LeaderboardBase.DisplayType.Default;
                IsHidden = isHidden;
            }

            public AchievementInfo(string id, int requirement, AchievementCompareMethod compareMethod, LeaderboardBase.DisplayType displayType, bool isHidden = false)
            {
                ID = id;
                Requirement = requirement;
                CompareMethod = compareMethod;
                DisplayType = displayType;
                IsHidden = isHidden;
            }
        }

        /// <summary>
        /// Selects how HasRequirement tests a progress value against Requirement; None accepts any
        /// value.
        /// </summary>
        public enum AchievementCompareMethod
        {
            None,
            Equals,
            Greater,
            Less,
            GreaterOrEquals,
            LessOrEquals,
        }

        /// <summary>
        /// Indexed by (int)AchievementID, so entry order must follow the AchievementID enum;
        /// reordering or inserting here without the enum makes lookups return another achievement.
        /// TreasureHunter's threshold is read from GameSettings.Singleton when this static field is
        /// initialised. BlinkOfAnEye passes only below its threshold: 9 passes, 10 fails.
        /// </summary>
        public static AchievementInfo[] ACHIEVEMENTINFO = {
            new AchievementInfo("ParamountPaladin", 0, AchievementCompareMethod.None),
            new AchievementInfo("IntoShatters", 100, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("StickAround", 100, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("SwordMaster", 10, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("BulletSlicer", 50, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("Wizard", 14, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("DemonSlayer", 1000, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("Demolisher", 100, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("WorthyOpponent", 10, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("Kinship", 0, AchievementCompareMethod.None, true),
            new AchievementInfo("Pugilist", 0, AchievementCompareMethod.None),
            new AchievementInfo("BlinkOfAnEye", 10, AchievementCompareMethod.Less, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("WorldChampion", 0, AchievementCompareMethod.None),
            new AchievementInfo("RescueAndroid", 0, AchievementCompareMethod.None),
            new AchievementInfo("AcePilot", 0, AchievementCompareMethod.None),
            new AchievementInfo("RescueRedux", 0, AchievementCompareMethod.None),
            new AchievementInfo("Gauntlet", 0, AchievementCompareMethod.None),
            new AchievementInfo("MoralCode", 0, AchievementCompareMethod.None, true),
            new AchievementInfo("MeanMachine", 0, AchievementCompareMethod.None, true),
            new AchievementInfo("InTheZone", 0, AchievementCompareMethod.None),
            new AchievementInfo("PathToKnighthood", 0, AchievementCompareMethod.None),
            new AchievementInfo("TreasureHunter", GameSettings.Singleton.HiddenTreasuresCount, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("PowerArmor", 0, AchievementCompareMethod.None),
            new AchievementInfo("ForgedInFire", 0, AchievementCompareMethod.None),
            new AchievementInfo("TurboPanzer", 0, AchievementCompareMethod.None),
            new AchievementInfo("Titleholder", 0, AchievementCompareMethod.None, true),
            new AchievementInfo("EntryLevelCPU", 5, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("MidRangeCPU", 5, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("CuttingEdgeCPU", 5, AchievementCompareMethod.GreaterOrEquals, LeaderboardBase.DisplayType.Numeric),
            new AchievementInfo("Mischief", 0, AchievementCompareMethod.None, true),
        };
        /// <summary>
        /// Returns true only if the achievement was still locked before this call; a repeat unlock
        /// is still sent to AchievementManager but returns false.
        /// </summary>
        public static bool Unlock(AchievementID achievement)
        {
            // Count marks the end of the enum and has no table entry. While GameGoblin is active,
            // only Mischief and ParamountPaladin can be unlocked.
            if(achievement == AchievementID.Count || (GameGoblin.Singleton.IsActive && achievement != AchievementID.Mischief && achievement != AchievementID.ParamountPaladin))
            {
                return false;
            }

            var info = ACHIEVEMENTINFO[(int)achievement];
            var save = PlayerManager.Singleton.HostPlayer.Save as SaveGame;
            // Read before UnlockAchievementAll so the result reflects the state prior to this
            // unlock.
            bool isNewlyAchieved = !AchievementManager.Singleton.AlreadyUnlocked((int)achievement);

            AchievementManager.Singleton.UnlockAchievementAll((int)achievement);

            // Excluding ParamountPaladin ends the recursion, because the nested
            // Unlock(ParamountPaladin) skips this check. The completion check also needs the host
            // save to be a SaveGame.
            if(save != null && achievement != AchievementID.ParamountPaladin)
            {
                bool completionAchieved = true;
                // Any Locked entry among the other achievements stops the scan with completion
                // false; ParamountPaladin's own state is ignored.
                for (int i = 0; i < (int)AchievementID.Count; ++i)
                {
                    if((AchievementID)i == AchievementID.ParamountPaladin)
                        continue;

                    if(UserSave.Singleton.AchievementLockState[i] == AchievementManager.LockState.Locked)
                    {
                        completionAchieved = false;
                        break;
                    }
                }

                if(completionAchieved)
                {
                    Unlock(AchievementID.ParamountPaladin);
                }
            }

            return isNewlyAchieved;
        }

        /// <summary>
        /// Short-circuits, so Unlock runs only when the requirement holds. SwordMaster with 9
        /// returns false without unlocking; with 10 it unlocks and returns whether that was new.
        /// </summary>
        public static bool UnlockOnRequirement(AchievementID achievement, int value)
        {
            return achievement.HasRequirement(value) && Unlock(achievement);
        }

        /// <summary>
        /// Any value not listed in the switch falls to default and passes like None.
        /// </summary>
        public static bool HasRequirement(this AchievementID achievement, int value)
        {
            var info = ACHIEVEMENTINFO[(int)achievement];
            int requirement = info.Requirement;
            switch (info.CompareMethod)
            {
                case AchievementCompareMethod.None:
                    return true;
                case AchievementCompareMethod.Equals:
                    return value == requirement;
                case AchievementCompareMethod.Greater:
                    return value > requirement;
                case AchievementCompareMethod.Less:
                    return value < requirement;
                case AchievementCompareMethod.GreaterOrEquals:
                    return value >= requirement;
                case AchievementCompareMethod.LessOrEquals:
                    return value <= requirement;

                default:
                    return true;
            }

        }

        /// <summary>
        /// The host save must be a SaveGame, since BestTournamentScore is read from it without a
        /// null check.
        /// </summary>
        public static void UnlockRankAchievements()
        {
            var save = PlayerManager.Singleton.HostPlayer.Save as SaveGame;

            int gold = StageManager.Singleton.GetNumberOfSpeedrunMedals(save, MenuHelper.MedalType.Gold);
            int silver = StageManager.Singleton.GetNumberOfSpeedrunMedals(save, MenuHelper.MedalType.Silver);
            int bronse = StageManager.Singleton.GetNumberOfSpeedrunMedals(save, MenuHelper.MedalType.Bronze);

            // The best tournament score adds one medal to its tier; other results add none.
            switch (MenuHelper.EvaluateTournamentScore(save.BestTournamentScore))
            {
                case MenuHelper.MedalType.Gold:
                    gold++;
                    break;
                case MenuHelper.MedalType.Silver:
                    silver++;
                    break;
                case MenuHelper.MedalType.Bronze:
                    bronse++;
                    break;
            }

            // Tiers are cumulative, so gold also counts toward MidRange and EntryLevel. With 3
            // gold, 1 silver and 1 bronze, EntryLevel gets 5 and unlocks, while MidRange gets 4
            // and CuttingEdge gets 3, both short of 5.
            UnlockOnRequirement(AchievementID.EntryLevelCPU, gold + silver + bronse);
            UnlockOnRequirement(AchievementID.MidRangeCPU, gold + silver);
            UnlockOnRequirement(AchievementID.CuttingEdgeCPU, gold);
        }
    }
}
