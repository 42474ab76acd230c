// Stand-in for the game's engine, which is not part of this code.
// One leaderboard as the menus page through it: ten entries a page, for each filter.
using System.Collections.Generic;

namespace Paris.Engine.System.Leaderboards
{
    public abstract class LeaderboardBase
    {
        public const int PAGE_SIZE = 10;

        /// <summary>How the values are shown.</summary>
        public enum DisplayType
        {
            Default = 0,
            Numeric = 1,
        }

        public struct Entry
        {
            /// <summary>1-based rank within the filter.</summary>
            public int rank;
            public string name;
            public int value;
        }

        private readonly int _filterCount = global::System.Enum.GetValues(typeof(LeaderboardManagerBase.FilterType)).Length;

        protected LeaderboardBase(string name)
        {
            Name = name;
            HighScores = new List<Entry>[_filterCount];
            UserPositions = new int[_filterCount];
            for (int i = 0; i < _filterCount; i++)
            {
                HighScores[i] = new List<Entry>();
                UserPositions[i] = -1;
            }
        }

        public string Name { get; private set; }

        /// <summary>The fetched page of each filter (indexed by FilterType).</summary>
        public List<Entry>[] HighScores { get; private set; }

        /// <summary>0-based position of the user's best entry within each filter, -1 when they have none.</summary>
        public int[] UserPositions { get; private set; }

        /// <summary>0-based position of the first entry of the fetched page.</summary>
        public int FetchedBaseRank { get; private set; }

        public LeaderboardManagerBase.FilterType FetchType { get; private set; }

        public bool HasPreviousPage
        {
            get { return FetchedBaseRank > 0; }
        }

        public bool HasNextPage { get; private set; }

        /// <summary>Fetches read the board at once, so none is ever pending.</summary>
        public bool NeedsRefresh
        {
            get { return false; }
        }

        public bool Refreshing
        {
            get { return false; }
        }

        /// <summary>Every entry of the filter, best first.</summary>
        protected abstract List<Entry> GetEntries(LeaderboardManagerBase.FilterType filter);

        /// <summary>Fetches the first page of the filter; for MYSCORE the page holding the user's best entry.</summary>
        public void Refresh(LeaderboardManagerBase.FilterType filter)
        {
            List<Entry> entries = GetEntries(filter);
            int user = entries.FindIndex(e => e.name == LeaderboardManagerBase.Singleton.Username);
            Fetch(filter, filter == LeaderboardManagerBase.FilterType.MYSCORE && user >= 0 ? user / PAGE_SIZE * PAGE_SIZE : 0);
        }

        public void GetNextPage()
        {
            Fetch(LeaderboardManagerBase.Singleton.CurrentFilter, FetchedBaseRank + PAGE_SIZE);
        }

        public void GetPreviousPage()
        {
            Fetch(LeaderboardManagerBase.Singleton.CurrentFilter, global::System.Math.Max(0, FetchedBaseRank - PAGE_SIZE));
        }

        private void Fetch(LeaderboardManagerBase.FilterType filter, int baseRank)
        {
            List<Entry> entries = GetEntries(filter);
            int f = (int)filter;
            UserPositions[f] = entries.FindIndex(e => e.name == LeaderboardManagerBase.Singleton.Username);
            HighScores[f].Clear();
            for (int i = baseRank; i < entries.Count && i < baseRank + PAGE_SIZE; i++)
            {
                Entry entry = entries[i];
                entry.rank = i + 1;
                HighScores[f].Add(entry);
            }
            FetchedBaseRank = baseRank;
            FetchType = filter;
            HasNextPage = baseRank + PAGE_SIZE < entries.Count;
        }
    }
}
