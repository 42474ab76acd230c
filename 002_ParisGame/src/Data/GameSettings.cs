/*
 * Holds the game's tuning values, cutscene paths and menu context names as public fields, reached
 * through a static Singleton that other code assigns. The difficulty and weapon id fields start as
 * empty instances, not null. Two members derive values. StageStart picks the demo or full-game
 * start stage from ReleaseType. GetNextWorkshopUpgradeSpiritPointsRequirement reads
 * WorkshopUpgradeSpiritPointsRequirements with a clamped index.
 */
using System;
using System.Collections.Generic;
using Paris.Engine.Data;
using Paris.Engine.Game.Data;
using Paris.Game.System;

namespace Paris.Game.Data
{
    /// <summary>
    /// The game's tuning values and the names of the contexts its menus switch to, read from content.
    /// </summary>
    public class GameSettings : GlobalSettings
    {
        /// <summary>
        /// Has a public setter and no initializer, so it is null until some code assigns it.
        /// </summary>
        public static GameSettings Singleton { get; set; }

        public float AttackBlockedPushbackMultiplier;
        public string CreditsCutscenePath;
        public float DefaultPushbackImpulse;
        public bool DisplayPetrifiedTooltip;
        public string EndOfGameChaoticCutscenePath;
        public string EndOfGameLawfulCutscenePath;
        /// <summary>
        /// Created empty, like the other DifficultyFloat, DifficultyInt and WeaponID fields, so
        /// none of them is null before values are filled in.
        /// </summary>
        public DifficultyFloat EnemyDamageFactor = new DifficultyFloat();
        public float EnemyStaggeredAddDuration;
        public float EnemyStaggeredDamageBonus;
        public float EnemyWeakHPThreshold;
        public float EnemyWeaknessDamageBonus;
        public string GameContextAchievementsMenu;
        public string GameContextBlacksmithMenu;
        public string GameContextEndDemo;
        public string GameContextEntryPoint;
        public string GameContextGameGoblinMenu;
        public string GameContextLevelSelect;
        public string GameContextLogo;
        public string GameContextMainMenu;
        public string GameContextSaveWarning;
        public string GameContextSpeedrunLeaderboard;
        public string GameContextSpeedrunMenu;
        public string GameContextTournamentLeaderboard;
        public string GameContextTournamentMenu;
        public string GameContextWorkshopMenu;
        public int HiddenTreasuresCount;
        public string InvertedTowerCutscenePath;
        public float LavaToleranceDepth;
        public int MaximumLives;
        public string OpeningCutscenePath;
        public int PaladinHP;
        public float ParryWindowDuration;
        /// <summary>
        /// Read by StageStart to choose the starting stage.
        /// </summary>
        public GameReleaseType ReleaseType;
        public float SlipperySurfaceAcceleration;
        public float SlipperySurfaceDeceleration;
        public int SpeedrunRecordingMaxFrames;
        public DifficultyFloat SpikeDamage = new DifficultyFloat();
        public float SpiritBurdenBossDefenseBonus;
        public float SpiritBurdenEnemyAttackBonus;
        public int SpiritBurdenScoreHigh;
        public int SpiritBurdenScoreNeutral;
        public int SpiritsReleasedForUltimateSword;
        public int SquireHP;
        public string StageStageFullGame;
        public string StageStartDemo;
        public float StaggeredUntilAttackedTimeLimit;
        public DifficultyInt StartingLives = new DifficultyInt();
        public int TournamentContinueValue;
        public int TournamentFightBossHPLossValue;
        public float TournamentFightDeltaTimeMultiplier;
        public int TournamentFightPerfectMatchValue;
        public int TournamentFightPlayerHPLeftValue;
        public float TournamentFightStartingTime;
        public int TournamentFightTimeSecondValue;
        /// <summary>
        /// Eight fixed loadout slots, each an empty WeaponID until set.
        /// </summary>
        public WeaponID TournamentLoadoutSlot1 = new WeaponID();
        public WeaponID TournamentLoadoutSlot2 = new WeaponID();
        public WeaponID TournamentLoadoutSlot3 = new WeaponID();
        public WeaponID TournamentLoadoutSlot4 = new WeaponID();
        public WeaponID TournamentLoadoutSlot5 = new WeaponID();
        public WeaponID TournamentLoadoutSlot6 = new WeaponID();
        public WeaponID TournamentLoadoutSlot7 = new WeaponID();
        public WeaponID TournamentLoadoutSlot8 = new WeaponID();
        public int TournamentRecordingMaxFrames;
        public int TournamentScoreBronze;
        public int TournamentScoreGold;
        public int TournamentScoreSilver;
        public int TournamentSeed;
        public string TutorialBreakWeaponsCutscenePath;
        public int TutorialBreakWeaponStageClearRequirement;
        public string TutorialParryCutscenePath;
        public int TutorialParryCutsceneStageClearRequirement;
        public string TutorialUltimateWeaponCutscenePath;
        public int TutorialUltimateWeaponStageClearRequirement;
        public int WorkshopUpgradeMaxRankClassic;
        public int WorkshopUpgradeMaxRankOverall;
        public int WorkshopUpgradePaladinMaxHPBonusPerRank;
        /// <summary>
        /// Starts empty. While it stays empty, every requirement read through
        /// GetNextWorkshopUpgradeSpiritPointsRequirement is 0.
        /// </summary>
        public List<int> WorkshopUpgradeSpiritPointsRequirements = new List<int>();

        /// <summary>Template of the invisible object the camera follows when a script overrides it.</summary>
        public string CameraHintTemplate = "Actors\\CameraHint";

        /// <summary>The stage a new game starts on, which depends on the release.</summary>
        public string StageStart
        {
            // Any release type other than Demo gets StageStageFullGame.
            get { return ReleaseType == GameReleaseType.Demo ? StageStartDemo : StageStageFullGame; }
        }

        /// <summary>Spirit points the next health upgrade needs after <paramref name="upgradeCount"/> upgrades; the last entry repeats.</summary>
        public int GetNextWorkshopUpgradeSpiritPointsRequirement(int upgradeCount)
        {
            if (WorkshopUpgradeSpiritPointsRequirements.Count == 0)
            {
                return 0;
            }
            // Counts outside the list clamp to its ends. Example: with [10, 20, 40], a count of 1
            // gives 20, 5 gives 40 and -1 gives 10.
            int index = Math.Clamp(upgradeCount, 0, WorkshopUpgradeSpiritPointsRequirements.Count - 1);
            return WorkshopUpgradeSpiritPointsRequirements[index];
        }
    }
}
