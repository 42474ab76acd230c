using System;
using System.Collections.Generic;
using Paris.Engine.System.Localisation;
using Paris.Game.System;

namespace Paris.Game.Levels
{
    /// <summary>
    /// A stage as read from content: its scenes, music, boss, cutscenes and speedrun settings.
    /// </summary>
    public class StageInfo
    {
        /// <summary>Path relative to the stages folder, e.g. "World1/Forest"; set when the stage is found.</summary>
        public string ID = "";

        /// <summary>Content path of the stage file; set when the stage is found.</summary>
        public string Path = "";

        public LocID BossName = new LocID("");
        public LocID BossTitle = new LocID("");
        public string EndOfStageCutscenePath = "";
        public int InvertedTowerIndex = -1;
        public bool IsRemix;
        public int LeaderboardID;
        public List<LevelInfo> LevelsToLoad = new List<LevelInfo>();
        public bool Locked;
        public string Music = "";
        public WeaponID SpeedHorsemanDrop = new WeaponID();
        public WeaponID SpeedLoadoutSlot1 = new WeaponID();
        public WeaponID SpeedLoadoutSlot2 = new WeaponID();
        public WeaponID SpeedLoadoutSlot3 = new WeaponID();
        public WeaponID SpeedLoadoutSlot4 = new WeaponID();
        public bool SpeedrunIsChallenge;
        public bool SpeedRunnable;
        public int SpeedrunSeed;
        public float SpeedrunTimeBronze;
        public float SpeedrunTimeGold;
        public float SpeedrunTimeSilver;
        public string StartOfStageCutscenePath = "";
        public LocID TargetStageName = new LocID("");

        /// <summary>The stage's own name: the last part of its ID ("World1/Greece" gives "Greece").</summary>
        public string Name
        {
            get { return global::System.IO.Path.GetFileName(ID.Replace('\\', '/')); }
        }

        /// <summary>Text key of the stage's country, "lvl" + name.</summary>
        public LocID CountryName
        {
            get { return new LocID("lvl" + Name); }
        }

        /// <summary>Text key of the rich presence status while the stage is played, "rp" + name.</summary>
        public LocID RichPresence
        {
            get { return new LocID("rp" + Name); }
        }

        public override string ToString()
        {
            return ID;
        }
    }
}
