/*
 * Reads and writes GameSettings, the global tuning values: damage and pushback factors, lives, HP,
 * tournament scoring and loadout, cutscene paths, menu context names and workshop upgrade costs.
 * Both directions call GlobalSettingsReadWriter first and then handle the fields in one fixed
 * sequence, alphabetical by name if case is ignored. Unlike the Character fields, none of these
 * depend on SerializingScope. Three difficulty values are split into Easy, Normal and Hard parts.
 * A weapon slot goes through BinaryContentManager. A list goes as a count followed by its items.
 * Read and Write must stay in step, field for field and type for type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Paris;
using Paris.Game;
using Paris.Game.Cutscenes;
using Paris.Game.Actor;
using Paris.Game.Effects;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Game;
using Paris.Engine.Game.Data;
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Game.Data;
using Paris.Game.System;
using Paris.Game.HUD;
using Paris.Game.Levels;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class GameSettingsReadWriter : GlobalSettingsReadWriter
    {
        /// <summary>
        /// This is a plain string and not typeof, so renaming GameSettings does not update it.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Data.GameSettings";
        }

        public override int VERSION
        {
            get
            {
                return 590378354;
            }
        }

        /// <summary>
        /// If obj is null, a new GameSettings is created before base.Read so the base fills that
        /// same instance. Every field below is then assigned, whatever SerializingScope is.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new GameSettings();
            }
            base.Read(reader, ref obj);

            GameSettings entry = (GameSettings)obj;
            // ReadSingle and ReadInt32 each consume four bytes and ReadBoolean one. If one field
            // is read with a different type than Write used, every field after it is misread
            // without any error.
            entry.AttackBlockedPushbackMultiplier = reader.ReadSingle();
            // ReadString reads a length-prefixed string. Write replaces null with "", so a path
            // that was null before saving comes back as "" and never as null.
            entry.CreditsCutscenePath = reader.ReadString();
            entry.DefaultPushbackImpulse = reader.ReadSingle();
            entry.DisplayPetrifiedTooltip = reader.ReadBoolean();
            entry.EndOfGameChaoticCutscenePath = reader.ReadString();
            entry.EndOfGameLawfulCutscenePath = reader.ReadString();
            // The three parts arrive in the order Easy, Normal, Hard, twelve bytes in all. For
            // example, 0.5, 1.0 and 1.5 become DifficultyFloat(0.5, 1.0, 1.5), which relies on the
            // constructor taking its arguments in that same order.
            float EnemyDamageFactor_Easy = reader.ReadSingle();
            float EnemyDamageFactor_Normal = reader.ReadSingle();
            float EnemyDamageFactor_Hard = reader.ReadSingle();
            entry.EnemyDamageFactor = new DifficultyFloat(EnemyDamageFactor_Easy, EnemyDamageFactor_Normal, EnemyDamageFactor_Hard);
            entry.EnemyStaggeredAddDuration = reader.ReadSingle();
            entry.EnemyStaggeredDamageBonus = reader.ReadSingle();
            entry.EnemyWeakHPThreshold = reader.ReadSingle();
            entry.EnemyWeaknessDamageBonus = reader.ReadSingle();
            entry.GameContextAchievementsMenu = reader.ReadString();
            entry.GameContextBlacksmithMenu = reader.ReadString();
            entry.GameContextEndDemo = reader.ReadString();
            entry.GameContextEntryPoint = reader.ReadString();
            entry.GameContextGameGoblinMenu = reader.ReadString();
            entry.GameContextLevelSelect = reader.ReadString();
            entry.GameContextLogo = reader.ReadString();
            entry.GameContextMainMenu = reader.ReadString();
            entry.GameContextSaveWarning = reader.ReadString();
            entry.GameContextSpeedrunLeaderboard = reader.ReadString();
            entry.GameContextSpeedrunMenu = reader.ReadString();
            entry.GameContextTournamentLeaderboard = reader.ReadString();
            entry.GameContextTournamentMenu = reader.ReadString();
            entry.GameContextWorkshopMenu = reader.ReadString();
            entry.HiddenTreasuresCount = reader.ReadInt32();
            entry.InvertedTowerCutscenePath = reader.ReadString();
            entry.LavaToleranceDepth = reader.ReadSingle();
            entry.MaximumLives = reader.ReadInt32();
            entry.OpeningCutscenePath = reader.ReadString();
            entry.PaladinHP = reader.ReadInt32();
            entry.ParryWindowDuration = reader.ReadSingle();
            // The enum travels as a raw Int32, and a C# cast does not check the value, so a number
            // with no GameReleaseType member is stored unchanged.
            entry.ReleaseType = (GameReleaseType)reader.ReadInt32();
            entry.SlipperySurfaceAcceleration = reader.ReadSingle();
            entry.SlipperySurfaceDeceleration = reader.ReadSingle();
            entry.SpeedrunRecordingMaxFrames = reader.ReadInt32();
            float SpikeDamage_Easy = reader.ReadSingle();
            float SpikeDamage_Normal = reader.ReadSingle();
            float SpikeDamage_Hard = reader.ReadSingle();
            // Uses the same Easy, Normal, Hard layout as EnemyDamageFactor.
            entry.SpikeDamage = new DifficultyFloat(SpikeDamage_Easy, SpikeDamage_Normal, SpikeDamage_Hard);
            entry.SpiritBurdenBossDefenseBonus = reader.ReadSingle();
            entry.SpiritBurdenEnemyAttackBonus = reader.ReadSingle();
            entry.SpiritBurdenScoreHigh = reader.ReadInt32();
            entry.SpiritBurdenScoreNeutral = reader.ReadInt32();
            entry.SpiritsReleasedForUltimateSword = reader.ReadInt32();
            entry.SquireHP = reader.ReadInt32();
            entry.StageStageFullGame = reader.ReadString();
            entry.StageStartDemo = reader.ReadString();
            entry.StaggeredUntilAttackedTimeLimit = reader.ReadSingle();
            // The ints use the same three-part layout as the float pairs. For example, 5, 3 and 1
            // build DifficultyInt(5, 3, 1).
            int StartingLives_Easy = reader.ReadInt32();
            int StartingLives_Normal = reader.ReadInt32();
            int StartingLives_Hard = reader.ReadInt32();
            entry.StartingLives = new DifficultyInt(StartingLives_Easy, StartingLives_Normal, StartingLives_Hard);
            entry.TournamentContinueValue = reader.ReadInt32();
            entry.TournamentFightBossHPLossValue = reader.ReadInt32();
            entry.TournamentFightDeltaTimeMultiplier = reader.ReadSingle();
            entry.TournamentFightPerfectMatchValue = reader.ReadInt32();
            entry.TournamentFightPlayerHPLeftValue = reader.ReadInt32();
            entry.TournamentFightStartingTime = reader.ReadSingle();
            entry.TournamentFightTimeSecondValue = reader.ReadInt32();
            // The eight loadout slots are read through BinaryContentManager rather than with a
            // fixed-size call, so each slot takes up as many bytes as that manager wrote with
            // Save. The result is cast to WeaponID.
            entry.TournamentLoadoutSlot1 = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);
            entry.TournamentLoadoutSlot2 = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);
            entry.TournamentLoadoutSlot3 = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);
            entry.TournamentLoadoutSlot4 = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);
            entry.TournamentLoadoutSlot5 = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);
            entry.TournamentLoadoutSlot6 = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);
            entry.TournamentLoadoutSlot7 = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);
            entry.TournamentLoadoutSlot8 = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);
            entry.TournamentRecordingMaxFrames = reader.ReadInt32();
            entry.TournamentScoreBronze = reader.ReadInt32();
            entry.TournamentScoreGold = reader.ReadInt32();
            entry.TournamentScoreSilver = reader.ReadInt32();
            entry.TournamentSeed = reader.ReadInt32();
            entry.TutorialBreakWeaponsCutscenePath = reader.ReadString();
            entry.TutorialBreakWeaponStageClearRequirement = reader.ReadInt32();
            entry.TutorialParryCutscenePath = reader.ReadString();
            entry.TutorialParryCutsceneStageClearRequirement = reader.ReadInt32();
            entry.TutorialUltimateWeaponCutscenePath = reader.ReadString();
            entry.TutorialUltimateWeaponStageClearRequirement = reader.ReadInt32();
            entry.WorkshopUpgradeMaxRankClassic = reader.ReadInt32();
            entry.WorkshopUpgradeMaxRankOverall = reader.ReadInt32();
            entry.WorkshopUpgradePaladinMaxHPBonusPerRank = reader.ReadInt32();
            // Write puts this count first. When it is zero the loop is skipped and the list is
            // left as it was. Otherwise the values are appended to whatever the list already
            // holds.
            int WorkshopUpgradeSpiritPointsRequirements_Length = reader.ReadInt32();

            for (int i = 0; i < WorkshopUpgradeSpiritPointsRequirements_Length; i++)
            {
                int WorkshopUpgradeSpiritPointsRequirements_o = new int();
                WorkshopUpgradeSpiritPointsRequirements_o = reader.ReadInt32();
                entry.WorkshopUpgradeSpiritPointsRequirements.Add(WorkshopUpgradeSpiritPointsRequirements_o);
            }
        }

        /// <summary>
        /// Calls the base first and then writes every field in exactly the order Read consumes
        /// them. Adding a field means putting it at the same position in both methods.
        /// </summary>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            GameSettings entry = (GameSettings)obj;
            writer.Write(entry.AttackBlockedPushbackMultiplier);
            // A null string is written as "", because BinaryWriter.Write(string) throws
            // ArgumentNullException when given null. Every string field in this method uses the
            // same guard.
            writer.Write(entry.CreditsCutscenePath == null ? "" : entry.CreditsCutscenePath);
            writer.Write(entry.DefaultPushbackImpulse);
            writer.Write(entry.DisplayPetrifiedTooltip);
            writer.Write(entry.EndOfGameChaoticCutscenePath == null ? "" : entry.EndOfGameChaoticCutscenePath);
            writer.Write(entry.EndOfGameLawfulCutscenePath == null ? "" : entry.EndOfGameLawfulCutscenePath);
            // Writes the three parts of the difficulty value one after another as separate floats.
            writer.Write(entry.EnemyDamageFactor.Easy);
            writer.Write(entry.EnemyDamageFactor.Normal);
            writer.Write(entry.EnemyDamageFactor.Hard);
            writer.Write(entry.EnemyStaggeredAddDuration);
            writer.Write(entry.EnemyStaggeredDamageBonus);
            writer.Write(entry.EnemyWeakHPThreshold);
            writer.Write(entry.EnemyWeaknessDamageBonus);
            writer.Write(entry.GameContextAchievementsMenu == null ? "" : entry.GameContextAchievementsMenu);
            writer.Write(entry.GameContextBlacksmithMenu == null ? "" : entry.GameContextBlacksmithMenu);
            writer.Write(entry.GameContextEndDemo == null ? "" : entry.GameContextEndDemo);
            writer.Write(entry.GameContextEntryPoint == null ? "" : entry.GameContextEntryPoint);
            writer.Write(entry.GameContextGameGoblinMenu == null ? "" : entry.GameContextGameGoblinMenu);
            writer.Write(entry.GameContextLevelSelect == null ? "" : entry.GameContextLevelSelect);
            writer.Write(entry.GameContextLogo == null ? "" : entry.GameContextLogo);
            writer.Write(entry.GameContextMainMenu == null ? "" : entry.GameContextMainMenu);
            writer.Write(entry.GameContextSaveWarning == null ? "" : entry.GameContextSaveWarning);
            writer.Write(entry.GameContextSpeedrunLeaderboard == null ? "" : entry.GameContextSpeedrunLeaderboard);
            writer.Write(entry.GameContextSpeedrunMenu == null ? "" : entry.GameContextSpeedrunMenu);
            writer.Write(entry.GameContextTournamentLeaderboard == null ? "" : entry.GameContextTournamentLeaderboard);
            writer.Write(entry.GameContextTournamentMenu == null ? "" : entry.GameContextTournamentMenu);
            writer.Write(entry.GameContextWorkshopMenu == null ? "" : entry.GameContextWorkshopMenu);
            writer.Write(entry.HiddenTreasuresCount);
            writer.Write(entry.InvertedTowerCutscenePath == null ? "" : entry.InvertedTowerCutscenePath);
            writer.Write(entry.LavaToleranceDepth);
            writer.Write(entry.MaximumLives);
            writer.Write(entry.OpeningCutscenePath == null ? "" : entry.OpeningCutscenePath);
            writer.Write(entry.PaladinHP);
            writer.Write(entry.ParryWindowDuration);
            // Writes the enum as its underlying Int32 so that Read can cast it back.
            writer.Write((int)entry.ReleaseType);
            writer.Write(entry.SlipperySurfaceAcceleration);
            writer.Write(entry.SlipperySurfaceDeceleration);
            writer.Write(entry.SpeedrunRecordingMaxFrames);
            writer.Write(entry.SpikeDamage.Easy);
            writer.Write(entry.SpikeDamage.Normal);
            writer.Write(entry.SpikeDamage.Hard);
            writer.Write(entry.SpiritBurdenBossDefenseBonus);
            writer.Write(entry.SpiritBurdenEnemyAttackBonus);
            writer.Write(entry.SpiritBurdenScoreHigh);
            writer.Write(entry.SpiritBurdenScoreNeutral);
            writer.Write(entry.SpiritsReleasedForUltimateSword);
            writer.Write(entry.SquireHP);
            writer.Write(entry.StageStageFullGame == null ? "" : entry.StageStageFullGame);
            writer.Write(entry.StageStartDemo == null ? "" : entry.StageStartDemo);
            writer.Write(entry.StaggeredUntilAttackedTimeLimit);
            writer.Write(entry.StartingLives.Easy);
            writer.Write(entry.StartingLives.Normal);
            writer.Write(entry.StartingLives.Hard);
            writer.Write(entry.TournamentContinueValue);
            writer.Write(entry.TournamentFightBossHPLossValue);
            writer.Write(entry.TournamentFightDeltaTimeMultiplier);
            writer.Write(entry.TournamentFightPerfectMatchValue);
            writer.Write(entry.TournamentFightPlayerHPLeftValue);
            writer.Write(entry.TournamentFightStartingTime);
            writer.Write(entry.TournamentFightTimeSecondValue);
            // The weapon slots use BinaryContentManager.Singleton.Save, matching the Read calls,
            // and pass null as the last argument the same way the other Save calls here do.
            BinaryContentManager.Singleton.Save(writer, entry.TournamentLoadoutSlot1, null);
            BinaryContentManager.Singleton.Save(writer, entry.TournamentLoadoutSlot2, null);
            BinaryContentManager.Singleton.Save(writer, entry.TournamentLoadoutSlot3, null);
            BinaryContentManager.Singleton.Save(writer, entry.TournamentLoadoutSlot4, null);
            BinaryContentManager.Singleton.Save(writer, entry.TournamentLoadoutSlot5, null);
            BinaryContentManager.Singleton.Save(writer, entry.TournamentLoadoutSlot6, null);
            BinaryContentManager.Singleton.Save(writer, entry.TournamentLoadoutSlot7, null);
            BinaryContentManager.Singleton.Save(writer, entry.TournamentLoadoutSlot8, null);
            writer.Write(entry.TournamentRecordingMaxFrames);
            writer.Write(entry.TournamentScoreBronze);
            writer.Write(entry.TournamentScoreGold);
            writer.Write(entry.TournamentScoreSilver);
            writer.Write(entry.TournamentSeed);
            writer.Write(entry.TutorialBreakWeaponsCutscenePath == null ? "" : entry.TutorialBreakWeaponsCutscenePath);
            writer.Write(entry.TutorialBreakWeaponStageClearRequirement);
            writer.Write(entry.TutorialParryCutscenePath == null ? "" : entry.TutorialParryCutscenePath);
            writer.Write(entry.TutorialParryCutsceneStageClearRequirement);
            writer.Write(entry.TutorialUltimateWeaponCutscenePath == null ? "" : entry.TutorialUltimateWeaponCutscenePath);
            writer.Write(entry.TutorialUltimateWeaponStageClearRequirement);
            writer.Write(entry.WorkshopUpgradeMaxRankClassic);
            writer.Write(entry.WorkshopUpgradeMaxRankOverall);
            writer.Write(entry.WorkshopUpgradePaladinMaxHPBonusPerRank);
            // The count comes first so Read knows how many Int32 values follow. For example, a
            // list of 100, 250 and 400 is written as 3, 100, 250, 400, which is sixteen bytes.
            writer.Write(entry.WorkshopUpgradeSpiritPointsRequirements.Count);

            for (int i = 0; i < entry.WorkshopUpgradeSpiritPointsRequirements.Count; i++)
            {
                writer.Write(entry.WorkshopUpgradeSpiritPointsRequirements[i]);
            }
        }

        /// <summary>
        /// Besides this read-writer's own name, this adds GameReleaseType, the one enum in this
        /// file that is written as a raw Int32 cast.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> result = base.GetDependencies(obj);
            result.Add(typeof(GameSettingsReadWriter).AssemblyQualifiedName);
            result.Add(typeof(Paris.Game.Data.GameReleaseType).AssemblyQualifiedName);
            return result;
        }
    }
}
