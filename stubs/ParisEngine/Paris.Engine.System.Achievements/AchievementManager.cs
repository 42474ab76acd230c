// Stand-in for the game's engine, which is not part of this code.
// The platform's achievements, kept on this machine: the unlocked ones are listed in achievements.txt in the user folder.
using System.Collections.Generic;
using System.IO;
using Paris.Engine.Save;

namespace Paris.Engine.System.Achievements
{
    public class AchievementManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static AchievementManager _singleton;

        private HashSet<int> _unlocked;
        private string _loadedFrom;

        public enum LockState
        {
            Locked = 0,
            Unlocked = 1,
        }

        public static AchievementManager Singleton
        {
            get { return _singleton ?? (_singleton = new AchievementManager()); }
        }

        private static string FilePath
        {
            get { return Path.Combine(SaveSystemBase.UserFolder, "achievements.txt"); }
        }

        /// <summary>The unlocked achievements, read again when the user folder moved.</summary>
        private HashSet<int> Unlocked
        {
            get
            {
                if (_unlocked == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _unlocked = new HashSet<int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            if (int.TryParse(line, out int id))
                                _unlocked.Add(id);
                        }
                    }
                }
                return _unlocked;
            }
        }

        public bool AlreadyUnlocked(int achievement)
        {
            return Unlocked.Contains(achievement);
        }

        /// <summary>Unlocks the achievement for every local player: kept in the file and in the user save.</summary>
        public void UnlockAchievementAll(int achievement)
        {
            UserSave userSave = UserSave.Singleton;
            if (userSave != null && userSave.AchievementLockState[achievement] != LockState.Unlocked)
            {
                userSave.AchievementLockState[achievement] = LockState.Unlocked;
                userSave.RequestSave = true;
            }
            if (!Unlocked.Add(achievement))
                return;
            Directory.CreateDirectory(SaveSystemBase.UserFolder);
            File.AppendAllLines(FilePath, new[] { achievement.ToString() });
            Log.Info("Achievement unlocked: {0}", achievement);
        }
    }
}
