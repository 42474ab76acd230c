// Stand-in for the game's engine, which is not part of this code.
// One save file. The save system reads and writes it through Read/Write when a request flag is set.
using System.IO;

namespace Paris.Engine
{
    public class PlayerSave
    {
        /// <summary>The player the save belongs to; -1 for saves all players share.</summary>
        public int PlayerID { get; set; } = -1;

        /// <summary>Index of the slot among the player's saves.</summary>
        public int Slot { get; set; }

        /// <summary>File name inside the user folder.</summary>
        public string FileName { get; set; }

        public bool RequestSave { get; set; }
        public bool RequestLoad { get; set; }
        public bool RequestDelete { get; set; }

        /// <summary>True when the save was read from its file or written to it.</summary>
        public bool Loaded { get; set; }

        /// <summary>True while a player plays on this save.</summary>
        public bool Used { get; set; }

        /// <summary>True when no load is pending, so the data is the save's.</summary>
        public bool Ready
        {
            get { return !RequestLoad; }
        }

        /// <summary>While true, save requests write nothing.</summary>
        public bool SaveDisabled { get; set; }

        /// <summary>The layout version of the data read last.</summary>
        public int Version { get; protected set; }

        protected virtual int CurrentVersion
        {
            get { return 1; }
        }

        /// <summary>Back to the values of a new save.</summary>
        public virtual void Reset()
        {
        }

        /// <summary>Reads the version, then each class its own fields; false when the data can't be used.</summary>
        public virtual bool Read(BinaryReader reader)
        {
            Version = reader.ReadInt32();
            return Version >= 1 && Version <= CurrentVersion;
        }

        public virtual void Write(BinaryWriter writer)
        {
            writer.Write(CurrentVersion);
        }
    }
}
