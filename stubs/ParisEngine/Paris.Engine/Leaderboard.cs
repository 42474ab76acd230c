// Stand-in for the game's engine, which is not part of this code.
// A leaderboard kept on this machine: a file in Leaderboards/ in the user folder, a header line (display type, lower is
// better, board name) then one "value<TAB>player" line per score.
using System.Collections.Generic;
using System.IO;
using Paris.Engine.System.Leaderboards;

namespace Paris.Engine
{
    public class Leaderboard : LeaderboardBase
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        private readonly List<Entry> _entries = new List<Entry>();

        public Leaderboard(string name, DisplayType displayType, bool lowerIsBetter)
            : base(name)
        {
            Display = displayType;
            LowerIsBetter = lowerIsBetter;
        }

        public DisplayType Display { get; private set; }

        /// <summary>True for times, where the lowest value ranks first.</summary>
        public bool LowerIsBetter { get; private set; }

        private string FilePath
        {
            get { return Path.Combine(LeaderboardManagerBase.Folder, string.Join("_", Name.Split(Path.GetInvalidFileNameChars())) + ".txt"); }
        }

        /// <summary>Posts the user's score; it is kept with every other score posted on this machine.</summary>
        public void PostScore(int value)
        {
            Entry entry = new Entry { name = LeaderboardManagerBase.Singleton.Username, value = value };
            _entries.Add(entry);
            Directory.CreateDirectory(LeaderboardManagerBase.Folder);
            if (!File.Exists(FilePath))
                File.WriteAllText(FilePath, (int)Display + "\t" + (LowerIsBetter ? 1 : 0) + "\t" + Name + "\n");
            File.AppendAllText(FilePath, value + "\t" + entry.name + "\n");
            Log.Info("Score posted to {0}: {1} by {2}", Name, value, entry.name);
        }

        /// <summary>Best first. GLOBAL and MYSCORE list every score; FRIENDS only the user's, as there is no friends list here.</summary>
        protected override List<Entry> GetEntries(LeaderboardManagerBase.FilterType filter)
        {
            string user = LeaderboardManagerBase.Singleton.Username;
            List<Entry> entries = _entries.FindAll(e => filter != LeaderboardManagerBase.FilterType.FRIENDS || e.name == user);
            entries.Sort((a, b) => LowerIsBetter ? a.value.CompareTo(b.value) : b.value.CompareTo(a.value));
            return entries;
        }

        internal static Leaderboard Load(string file)
        {
            string[] lines = File.ReadAllLines(file);
            string[] header = lines[0].Split('\t', 3);
            Leaderboard board = new Leaderboard(header[2], (DisplayType)int.Parse(header[0]), header[1] == "1");
            for (int i = 1; i < lines.Length; i++)
            {
                string[] parts = lines[i].Split('\t', 2);
                if (parts.Length == 2)
                    board._entries.Add(new Entry { value = int.Parse(parts[0]), name = parts[1] });
            }
            return board;
        }
    }
}
