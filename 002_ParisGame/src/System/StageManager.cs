/*
 * Finds every stage asset under the content "Stages" folder and keeps them in one shared list. It
 * switches the game into a stage and records stage results in the per-slot save, and best speedrun
 * times in the user save as well. It also answers progress questions for the Inverted Tower,
 * stories, world stages and medals. The stage to play next can be set by path from scripting
 * through a static field. The NextStage getter matches that path against the scanned list and
 * clears it once read. SwitchToStage also sets the next stage directly.
 */
using Microsoft.Xna.Framework;
using NLog;
using Paris.Engine.Context;
using Paris.Engine.Cutscenes;
using Paris.Engine.Game.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Menu;
using Paris.Game.Data;
using Paris.Game.Levels;
using Paris.Game.Menu;
using Paris.Game.Progression;
using Paris.System;
using Paris.System.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paris.Game.HUD;

namespace Paris.Game.System
{
    public class StageManager
    {
        //Given to allow Into Darkness addon to flawlessly segway back to the main story after beating the mission
        public static readonly string INVERTED_TOWER_STAGE_NAME = "InvertedTower";

        /// <summary>
        /// Shared by every instance; used only by FinishSpeedrun to trace how each speedrun result
        /// is decided.
        /// </summary>
        static NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Scans and loads every stage asset at once, so the first Singleton access pays the full
        /// loading cost.
        /// </summary>
        public StageManager()
        {
            FindStages();
        }

        /// <summary>
        /// Created on first access; every caller shares this one scanned stage list.
        /// </summary>
        public static StageManager Singleton
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new StageManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Consumes a pending scripted path: it matches it against each stage's Path ignoring case,
        /// then empties the path so later reads return the cached stage. If nothing matches, the
        /// cached stage becomes null.
        /// </summary>
        public StageInfo NextStage 
        { 
            get 
            { 
                if(_nextStagePath.Length > 0)
                {
                    _nextStage = null;
                    foreach(StageInfo stage in _stages)
                    {
                        if(_nextStagePath.ToLower() == stage.Path.ToLower())
                        {
                            _nextStage = stage;
                            break;
                        }
                    }
                    _nextStagePath = "";
                }
                return _nextStage; 
            } 
        }
        public List<StageInfo> Stages { get { return _stages; } }
        public List<string> StageIDs { get { return _stageIds; } }

        /// <summary>
        /// Compares IDs exactly and case-sensitively, returning the first match or null.
        /// </summary>
        public StageInfo GetStageByName(string name)
        {
            foreach(var stage in _stages)
            {
                if(stage.ID == name )
                {
                    return stage;
                }
            }
            return null;
        }
        /// <summary>
        /// Tower stages carry a non-negative InvertedTowerIndex, and the rest of this class treats
        /// a negative index as "not in the tower", so negative input short-circuits to null.
        /// </summary>
        public StageInfo GetInvertedTowerStage(int index, bool isRemixed)
        {
            if (index < 0)
            {
                return null;
            }
            foreach (var stage in _stages)
            {
                if (stage.InvertedTowerIndex == index && stage.IsRemix == isRemixed)
                {
                    return stage;
                }
            }
            return null;
        }
        /// <summary>
        /// Walks the folder depth-first: it loads the files in a folder before recursing into its
        /// subfolders. The resulting list order is what IsStageCleared uses as a bit position.
        /// </summary>
        private void AddStagesInFolder(string path)
        {
            DirectoryInfo directory = new DirectoryInfo(path);

            var files = directory.GetFiles();

            foreach (var fileInfo in files)
            {
                // The extension is stripped because content is loaded by asset name, relative to
                // the content root.
                var filePath = fileInfo.FullName.RemoveFileExtension();
                filePath = filePath.GetContentManagerRelativePath();

                StageInfo stage = GameContextManager.Singleton.LoadContent<StageInfo>(filePath);
                // Files that don't load as a StageInfo come back null and are skipped.
                if (stage != null)
                {
                    stage.Path = filePath.GetContentManagerRelativePath();
                    // Removes the "Stages" folder prefix, e.g. Path "Stages\Forest\Level1" gives
                    // ID "Forest\Level1" on Windows separators; IDs are the keys used in save
                    // entries.
                    stage.ID = stage.Path.Replace("Stages" + Path.DirectorySeparatorChar, "");

                    _stageIds.Add(stage.ID);
                    _stages.Add(stage);

                }
            }

            var subDirs = directory.GetDirectories();

            foreach (var subDir in subDirs)
            {
                AddStagesInFolder(subDir.FullName);
            }

        }

        private void FindStages()
        {
            string stagesFolder = ContextManager.Singleton.GlobalContentManager.GetFilePath("Stages");
            AddStagesInFolder(stagesFolder);
        }

        //called from scripting to specify the next stage
        public static void SetNextStageWithPath(string path)
        {
            _nextStagePath = path;
        }
        /// <summary>
        /// Starts the stage in the save before the context switch, then stores the stage so
        /// NextStage returns it to the loading stage context.
        /// </summary>
        public void SwitchToStage(StageInfo nextStage, SaveGame save, bool showLevelIntro, bool showShipIntro = false)
        {
            save.StartStage(GameInfo.Singleton.CurrentGameMode, GameInfo.Singleton.DifficultySetting);
            save.Inventory.OnSwitchToStage();

            _nextStage = nextStage;

            if (showLevelIntro)
            { 
                // A start-of-stage cutscene takes priority over the ship intro. The cutscene
                // context plays it first and then opens the Stage context itself, so the method
                // returns here.
                if(!string.IsNullOrEmpty(_nextStage.StartOfStageCutscenePath))
                {
                    GameInfo.Singleton.StageIntroType = StageIntroTypes.NoIntro;
                    GameContextManager.Singleton.SetLoadingCutscene(GameLoadingCutscene.LevelIntroNoCutscene);
                    CutsceneContext.CutscenesToLoad = new string[] { _nextStage.StartOfStageCutscenePath };
                    CutsceneContext.NextContext = typeof(Levels.Stage).AssemblyQualifiedName;
                    CutsceneContext.SwitchTo(1.0f);

                    return;
                }
                else if (showShipIntro)
                {
                    GameContextManager.Singleton.SetLoadingCutscene(GameLoadingCutscene.LevelIntro);
                }
                else
                {
                    GameContextManager.Singleton.SetLoadingCutscene(GameLoadingCutscene.LevelIntroNoCutscene);
                    GameInfo.Singleton.StageIntroType = StageIntroTypes.NoIntro;
                }
                ContextManager.Singleton.SwitchToContext(typeof(Levels.Stage).AssemblyQualifiedName,1.0f, Color.Black);
            }
            else
            {
                // Without a level intro, the loading screen shows no tip.
                GameContextManager.Singleton.SetLoadingCutscene(GameLoadingCutscene.NoTip);
                ContextManager.Singleton.SwitchToContext(typeof(Levels.Stage).AssemblyQualifiedName, 1.0f, Color.Black);
            }
        }

        /// <summary>
        /// Returns true only the first time this save records the stage. Repeat clears upgrade the
        /// entry only when the difficulty is higher, or when it is the same and max burden had not
        /// yet been reached. Clearing at a lower difficulty changes nothing except, possibly, the
        /// hard-and-max-burden flag.
        /// </summary>
        public bool CompleteStage(Levels.Stage stage, SaveGame save)
        {
            bool wasNewlyCompleted = false;

            if (stage != null)
            {
                string stageID = stage.Info.ID;

                var info = save.GetStageInfo(stageID);

                var isBurdenMax = (save.Inventory.CurrentSpiritBurdenLevel == SpiritBurdenLevel.High);

                if (info == null)
                {
                    wasNewlyCompleted = true;

                    info = new SaveGameStageInfo();
                    info.StageName = stageID;
                    info.HighestDifficulty = GameInfo.Singleton.DifficultySetting;
                    info.WasCompletedWithMaxBurden = isBurdenMax;

                    save.StagesInfo.Add(info);
                }
                else if (GameInfo.Singleton.DifficultySetting == info.HighestDifficulty
                    && !info.WasCompletedWithMaxBurden)
                {
                    //Completed the stage again but at a higher spirit burden
                    info.WasCompletedWithMaxBurden = isBurdenMax;
                }
                else if (GameInfo.Singleton.DifficultySetting > info.HighestDifficulty)
                {
                    //Complete stage again on higher difficulty
                    info.WasCompletedWithMaxBurden = isBurdenMax;
                    info.HighestDifficulty = GameInfo.Singleton.DifficultySetting;
                }

                // This flag is never cleared once set, whatever later runs do.
                if (GameInfo.Singleton.DifficultySetting == Difficulty.Hard && isBurdenMax)
                {
                    info.BeatOnHardAtMaxBurden = true;
                }
                

                // Progress stores the next tower index to play, e.g. clearing index 2 sets
                // progress to 3.
                if (stage.Info.InvertedTowerIndex >= 0)                    
                {
                    if (stage.Info.IsRemix)
                    {
                        save.InvertedTowerProgressRemixed = stage.Info.InvertedTowerIndex + 1;
                    }
                    else
                    {
                        save.InvertedTowerProgress = stage.Info.InvertedTowerIndex + 1;
                    }

                    // Runs with the current story mode flag from GameInfo rather than the stage's
                    // own IsRemix; it only writes anything once every tower stage of that mode has
                    // a save entry.
                    CompleteInvertedTower(save, GameInfo.Singleton.IsStoryModeRemixed);
                }

                // This check runs on every stage completion once the tower is finished, so
                // achievements are unlocked again on later clears.
                if (HasCompletedInvertedTower(save, stage.Info.IsRemix))
                {
                    //story completed
                    var difficulty = GetLowestDifficultyUsedStory(save, stage.Info.IsRemix);

                    if (stage.Info.IsRemix)
                    {
                        AchievementData.Unlock(AchievementID.RescueRedux);
                        if(GetBeatStoryOnHardAtMaxBurden(save,stage.Info.IsRemix))
                        {
                            AchievementData.Unlock(AchievementID.Gauntlet);
                        }
                    }
                    else
                    {
                        AchievementData.Unlock(AchievementID.RescueAndroid);
                        if (difficulty == Difficulty.Hard)
                        {
                            AchievementData.Unlock(AchievementID.AcePilot);
                        }
                    }
                }
            }

            // Re-enables saving and asks for a save even when stage is null.
            save.SaveDisabled = false;
            save.RequestSave = true;

            return wasNewlyCompleted;

        }
        /// <summary>
        /// Gives the combined tower entry the lowest HighestDifficulty across the mode's tower
        /// stages, starting from Hard. An existing combined entry only ever rises: Max keeps the
        /// better of old and new.
        /// </summary>
        public void CompleteInvertedTower(SaveGame save, bool isInRemixedMode)
        {
            // This guard ensures each tower stage has a save entry, so the lookup below never
            // returns null.
            if (HasCompletedInvertedTower(save, isInRemixedMode))
            {
                Difficulty missionDifficulty;
                missionDifficulty = Difficulty.Hard;
                foreach (var stage in _stages)
                {
                    if (stage.IsRemix == isInRemixedMode)
                    {
                        if (stage.InvertedTowerIndex >= 0)
                        {
                            var info = save.GetStageInfo(stage.ID);
                            missionDifficulty = (Difficulty)Math.Min((int)missionDifficulty, (int)info.HighestDifficulty);
                        }
                    }
                }
                // The combined tower result is stored under this name, with a "Remix" suffix in
                // remixed mode, as if it were one stage.
                string id = INVERTED_TOWER_STAGE_NAME;
                if (isInRemixedMode)
                {
                    id += "Remix";
                }
                var towerInfo = save.GetStageInfo(id);
                if (towerInfo == null)
                {
                    save.StagesInfo.Add(new SaveGameStageInfo()
                    {
                        StageName = id,
                        HighestDifficulty = missionDifficulty
                    });
                }
                else
                {
                    towerInfo.HighestDifficulty = (Difficulty)Math.Max((int)missionDifficulty, (int)towerInfo.HighestDifficulty);
                }



            }
        }

        /// <summary>
        /// A progress of -1 means the tower was never started; a null save counts as not started.
        /// </summary>
        public bool HasStartedInvertedTower(SaveGame save, bool inRemixMode)
        {
            if (save == null )
            {
                return false;
            }
            if(inRemixMode)
            {
                //in remixed mode
                return save.InvertedTowerProgressRemixed > -1;
            }
            return save.InvertedTowerProgress > -1;
        }
        /// <summary>
        /// Done when the stored next index has no tower stage, e.g. indices 0–4 with progress 5
        /// gives true. Unlike the neighbouring checks, save must not be null.
        /// </summary>
        public bool InvertedTowerProgressionDone(SaveGame save, bool inRemixMode)
        {
            int towerProgress = inRemixMode ? save.InvertedTowerProgressRemixed : save.InvertedTowerProgress;
            return (towerProgress == -1 ? false : GetInvertedTowerStage(towerProgress, inRemixMode) == null);
        }
        /// <summary>
        /// Any save entry counts as completed. With no tower stages for the mode, this returns
        /// true.
        /// </summary>
        public bool HasCompletedInvertedTower(SaveGame save, bool inRemixMode)
        {
            if(save == null)
            {
                return false;
            }

            foreach (var stage in Singleton.Stages)
            {
                if(stage.IsRemix == inRemixMode && stage.InvertedTowerIndex >=0)
                {
                    string id = stage.ID;

                    var info = save.GetStageInfo(id);

                    if (info == null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The two-part remix test keeps stages whose IsRemix equals checkRemixed. Unlocked stages
        /// without a save entry are skipped. The result is false if any recorded stage lacks the
        /// flag, or if none were recorded at all.
        /// </summary>
        public bool GetBeatStoryOnHardAtMaxBurden(SaveGame save, bool checkRemixed)
        {
            bool foundOne = false;
            foreach (var stage in Stages)
            {
                if (!stage.Locked)
                {                    
                    if ((!checkRemixed || stage.IsRemix) && (checkRemixed || !stage.IsRemix))
                    {
                        var info = save.GetStageInfo(stage.ID);
                        if (info != null)
                        {
                            foundOne = true;
                            if (!info.BeatOnHardAtMaxBurden)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            //enumerated entire list without reach not BeatOnHardAtMaxBurden
            return foundOne;
        }
        /// <summary>
        /// Takes the minimum HighestDifficulty over recorded non-tower stages of the chosen mode,
        /// starting from Hard. Tower stages are represented only by the combined entry that
        /// CompleteInvertedTower writes.
        /// </summary>
        public Difficulty GetLowestDifficultyUsedStory(SaveGame save, bool checkRemixed)
        {
            var lowestDifficulty = Difficulty.Hard;
            foreach (var stage in Stages)
            {
                if (!stage.Locked)
                {
                    if ((!checkRemixed || stage.IsRemix) && (checkRemixed || !stage.IsRemix ) )
                    {
                        if(stage.InvertedTowerIndex < 0 )
                        {
                            var info = save.GetStageInfo(stage.ID);
                            if (info != null)
                            {
                                if (info.HighestDifficulty < lowestDifficulty)
                                {
                                    lowestDifficulty = info.HighestDifficulty;
                                }
                            }
                        }
                    }
                }
            }
            string id = INVERTED_TOWER_STAGE_NAME;
            if (checkRemixed)
            {
                id += "Remix";
            }
            {
                var info = save.GetStageInfo(id);
                if (info != null)
                {
                    if (info.HighestDifficulty < lowestDifficulty)
                    {
                        lowestDifficulty = info.HighestDifficulty;
                    }
                }
            }
            return lowestDifficulty;
        }
    
        /// <summary>
        /// Counts unlocked stages with a save entry whose best time MenuHelper rates as exactly the
        /// requested medal.
        /// </summary>
        public int GetNumberOfSpeedrunMedals(SaveGame save, MenuHelper.MedalType medalType)
        {
            int total = 0;
            foreach (var stage in Stages)
            {
                if (!stage.Locked)
                {
                    var info = save.GetStageInfo(stage.ID);
                    if (info != null && MenuHelper.EvaluateStageSpeedrunTime(stage, info.BestSpeedrunTime) == medalType)
                    {
                        total++;
                    }
                }
            }

            return total;
        }
        /// <summary>
        /// A world stage is a non-tower stage of the current story mode with a non-empty
        /// TargetStageName ID; locked stages are included in this total.
        /// </summary>
        public int GetWorldStagesCount()
        {
            int total = 0;
            bool isRemixed = GameInfo.Singleton.IsStoryModeRemixed;
            foreach (var stage in _stages)
            {                
                if (stage.InvertedTowerIndex < 0)
                {
                    if (stage.IsRemix == isRemixed)
                    {
                        if(stage.TargetStageName != null && !string.IsNullOrEmpty(stage.TargetStageName.ID))
                        {
                            total++;
                        }
                    }
                }
            }
            return total;
        }
        /// <summary>
        /// The GameGoblin mask is read only outside remixed story mode. The stage's list index
        /// divided by two selects the bit, e.g. index 5 tests bit 2 (value 4). Otherwise, any save
        /// entry for the stage counts as cleared; a null stage returns false.
        /// </summary>
        public bool IsStageCleared(SaveGame save, StageInfo stage)
        {
            bool cleared = false;
            byte mask = 0;
            if (!GameInfo.Singleton.IsStoryModeRemixed)
            {
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.ClearedStages, ref mask);
            }
            if (mask > 0)
            {
                int indexOfStage = Stages.IndexOf(stage);
                if (indexOfStage >= 0)
                {
                    
                    int indexInByte = indexOfStage/2;
                    cleared = (mask & (1 << indexInByte)) != 0;
                }
            }
            if (cleared == false && stage!=null)
            {
                string id = stage.ID;

                var info = save.GetStageInfo(id);
                cleared = (info != null);
            }
                    
            return cleared;
        }
        /// <summary>
        /// Uses the same filter as GetWorldStagesCount but also skips locked stages.
        /// </summary>
        public int GetClearedWorldStagesCount(SaveGame save)
        {
            int cleared = 0;
            bool isRemixed = GameInfo.Singleton.IsStoryModeRemixed;
            foreach (var stage in _stages)
            {
                if (stage.InvertedTowerIndex < 0)
                {
                    if (!stage.Locked && stage.IsRemix == isRemixed && stage.TargetStageName != null && !string.IsNullOrEmpty(stage.TargetStageName.ID))
                    {
                        if(IsStageCleared(save,stage))
                        {
                            cleared++;
                        }
                    }
                }
            }
            return cleared;
        }
        /// <summary>
        /// The cheat forces true regardless of progress.
        /// </summary>
        public bool HasClearedAllWorldStages(SaveGame save)
        {
            return (GetClearedWorldStagesCount(save) >= GetWorldStagesCount() || CheatManager.Singleton.IsActive((int)GameCheats.ClearedWorldStages));
        }
        /// <summary>
        /// Records a finish time in the slot save, and in the user save if it beats the slot best.
        /// Returns true only for a new best overall time, which is also posted to the leaderboard.
        /// </summary>
        public bool FinishSpeedrun(StageInfo stage, float time, SaveGame save)
        {
            _log.Info("stage={0} time={1}", stage.ID, time);

            Assert.Throw(time > 0.0f, "FinishSpeedrun: Invalid time");

            // Non-positive times are rejected here with false, whatever Assert.Throw does.
            if(time <= 0.0f)
            {
                _log.Error("Exit early: invalid time");
                return false;
            }

            // While GameGoblin is active no time is recorded, and LastSpeedrunTime stays
            // unchanged.
            if (GameGoblin.Singleton.IsActive)
            {
                _log.Error("Exit early: GameGoblin");
                return false;
            }

            bool isNewBestTime = true;

            // ****** SaveGame (per slot)

            var info = save.GetStageInfo(stage.ID);
            if (info == null)
            {
                save.StagesInfo.Add(new SaveGameStageInfo()
                {
                    StageName = stage.ID,
                    BestSpeedrunTime = time
                });

                _log.Info("First speedrun for stage + slot");
            }
            else
            {
                _log.Info("BestSpeedrunTime={0}", info.BestSpeedrunTime);

                // A stored INVALID_SPEEDRUN_TIME always gets replaced; otherwise only a strictly
                // lower time wins, so a tie of 42.5 against 42.5 is not a new best.
                if (info.BestSpeedrunTime != SaveGame.INVALID_SPEEDRUN_TIME && time >= info.BestSpeedrunTime)
                {
                    isNewBestTime = false;
                }
                else
                {
                    info.BestSpeedrunTime = time;
                }
            }

            // The slot save is requested even when the time didn't improve.
            save.SaveDisabled = false;
            save.RequestSave = true;

            _log.Info("isNewBestTime={0}", isNewBestTime);

            // ****** UserSave

            bool isNewBestOverallTime = false;

            // The overall best can only change when the slot best improved, since an overall best
            // is never worse than any slot best it came from.
            if (isNewBestTime)
            {
                isNewBestOverallTime = true;

                var infoOverall = GameUserSave.Singleton.GetStageInfo(stage.ID);
                if (infoOverall == null)
                {
                    GameUserSave.Singleton.StagesInfo.Add(new UserSaveGameStageInfo()
                    {
                        StageName = stage.ID,
                        BestOverallSpeedrunTime = time
                    });
                    _log.Info("First speedrun for stage + user");
                }
                else
                {
                    _log.Info("BestOverallSpeedrunTime={0}", infoOverall.BestOverallSpeedrunTime);

                    if (infoOverall.BestOverallSpeedrunTime != SaveGame.INVALID_SPEEDRUN_TIME && time >= infoOverall.BestOverallSpeedrunTime)
                    {
                        isNewBestOverallTime = false;
                    }
                    else
                    {
                        infoOverall.BestOverallSpeedrunTime = time;
                    }
                }

                GameUserSave.Singleton.RequestSave = true;
            }

            // Set whenever the guards pass, so results screens can show the run even without a
            // record.
            GameInfo.Singleton.LastSpeedrunTime = time;
            GameInfo.Singleton.HasSuccessfullyFinishedSpeedrun = true;

            _log.Info("isNewBestOverallTime={0}", isNewBestOverallTime);

            if (isNewBestOverallTime) SpeedrunLeaderboardMenu.PostTime(stage, time);
            return isNewBestOverallTime;
        }

        /// <summary>
        /// Static so SetNextStageWithPath can write it; empty means nothing pending.
        /// </summary>
        private static string _nextStagePath = "";
        private StageInfo _nextStage = null;
        /// <summary>
        /// Filled once by the constructor's folder scan; the order matters to IsStageCleared.
        /// </summary>
        private List<StageInfo> _stages = new List<StageInfo>();
        private List<String> _stageIds = new List<string>();
        private static StageManager _instance = null;
    }
}
