/*
 * Holds one stage's best results in a save slot and reads and writes them in one fixed order:
 * name, highest difficulty, the two burden flags, best speedrun time.
 */
using System;
using System.IO;
using Paris.Engine.Game.Data;

namespace Paris.Game
{
    /// <summary>One stage's record in a save slot; a stage never speedrun holds SaveGame.INVALID_SPEEDRUN_TIME.</summary>
    public class SaveGameStageInfo
    {
        public string StageName { get; set; } = "";
        public Difficulty HighestDifficulty { get; set; }
        public bool WasCompletedWithMaxBurden { get; set; }
        public bool BeatOnHardAtMaxBurden { get; set; }
        /// <summary>
        /// Starts at the sentinel so an unplayed speedrun reads as never finished.
        /// </summary>
        public float BestSpeedrunTime { get; set; } = SaveGame.INVALID_SPEEDRUN_TIME;

        /// <summary>Field order must match Read.</summary>
        public void Write(BinaryWriter writer)
        {
            // A null name is written as empty and reads back as "".
            writer.Write(StageName ?? "");
            writer.Write((int)HighestDifficulty);
            writer.Write(WasCompletedWithMaxBurden);
            writer.Write(BeatOnHardAtMaxBurden);
            writer.Write(BestSpeedrunTime);
        }

        public void Read(BinaryReader reader, int version)
        {
            StageName = reader.ReadString();
            HighestDifficulty = (Difficulty)reader.ReadInt32();
            WasCompletedWithMaxBurden = reader.ReadBoolean();
            BeatOnHardAtMaxBurden = reader.ReadBoolean();
            // The sentinel -1 comes back unchanged, so an unfinished speedrun stays marked after a
            // load.
            BestSpeedrunTime = reader.ReadSingle();
        }
    }
}
