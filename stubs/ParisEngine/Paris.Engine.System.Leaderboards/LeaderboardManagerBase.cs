// Stand-in for the game's engine, which is not part of this code.
// The leaderboards, kept on this machine: one file per board in Leaderboards/ in the user folder.
using System.Collections.Generic;
using System.IO;
using Paris.Engine.Save;

namespace Paris.Engine.System.Leaderboards
{
    public class LeaderboardManagerBase
    {
        private static LeaderboardManagerBase _singleton;

        private FilterType _currentFilter = FilterType.GLOBAL;

        /// <summary>Which entries a page lists: around the user's own, the user's friends', everyone's.</summary>
        public enum FilterType
        {
            MYSCORE = 0,
            FRIENDS = 1,
            GLOBAL = 2,
        }

        public static LeaderboardManagerBase Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new LeaderboardManagerBase();
                    _singleton.LoadBoards();
                }
                return _singleton;
            }
        }

        public static string Folder
        {
            get { return Path.Combine(SaveSystemBase.UserFolder, "Leaderboards"); }
        }

        public List<LeaderboardBase> Leaderboards { get; } = new List<LeaderboardBase>();

        /// <summary>Setting past the last filter wraps to the first.</summary>
        public FilterType CurrentFilter
        {
            get { return _currentFilter; }
            set { _currentFilter = (FilterType)(((int)value % 3 + 3) % 3); }
        }

        /// <summary>The name the user's scores are posted under.</summary>
        public string Username
        {
            get { return global::System.Environment.UserName; }
        }

        /// <summary>Fetches the first page of the board for the current filter.</summary>
        public void Refresh(int index)
        {
            Leaderboards[index].Refresh(CurrentFilter);
        }

        /// <summary>The board of that name, made (empty) when there is none.</summary>
        public Leaderboard GetLeaderboard(string name, LeaderboardBase.DisplayType displayType, bool lowerIsBetter)
        {
            foreach (LeaderboardBase board in Leaderboards)
            {
                if (board.Name == name && board is Leaderboard found)
                    return found;
            }
            Leaderboard created = new Leaderboard(name, displayType, lowerIsBetter);
            Leaderboards.Add(created);
            return created;
        }

        private void LoadBoards()
        {
            if (!Directory.Exists(Folder))
                return;
            foreach (string file in Directory.GetFiles(Folder, "*.txt"))
                Leaderboards.Add(Leaderboard.Load(file));
        }
    }
}
