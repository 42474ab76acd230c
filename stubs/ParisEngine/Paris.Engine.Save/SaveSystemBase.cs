// Stand-in for the game's engine, which is not part of this code.
// Reads, writes and deletes the saves whose request flags are set, as files in the user folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace Paris.Engine.Save
{
    public class SaveSystemBase
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static SaveSystemBase _singleton;
        private static string _userFolder;

        private readonly List<PlayerSave> _saves = new List<PlayerSave>();

        public static SaveSystemBase Singleton
        {
            get { return _singleton ?? (_singleton = new SaveSystemBase()); }
        }

        /// <summary>
        /// Where saves, achievements, leaderboards and UGC items are kept: the environment variable PARIS_USER_DIR,
        /// else a folder under the user's local application data.
        /// </summary>
        public static string UserFolder
        {
            get
            {
                if (_userFolder == null)
                {
                    string dir = Environment.GetEnvironmentVariable("PARIS_USER_DIR");
                    _userFolder = !string.IsNullOrEmpty(dir) ? dir
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ParisGame");
                }
                return _userFolder;
            }
            set { _userFolder = value; }
        }

        /// <summary>The saves of the players, in the order they were added.</summary>
        public List<PlayerSave> PlayerSaves { get; } = new List<PlayerSave>();

        /// <summary>No save is read or written.</summary>
        public bool Disabled { get; set; }

        /// <summary>No save is written (loads still happen).</summary>
        public bool MasterSaveDisabled { get; set; }

        /// <summary>True once the requests made so far have been handled once.</summary>
        public bool Ready { get; private set; }

        public bool Loading
        {
            get { return !Disabled && _saves.Exists(s => s.RequestLoad); }
        }

        /// <summary>Registers a save and asks for it to be loaded. Saves with a PlayerID also go to PlayerSaves.</summary>
        public void Add(PlayerSave save)
        {
            if (save.FileName == null)
                save.FileName = save.PlayerID >= 0 ? "save" + save.PlayerID + "_" + save.Slot + ".sav" : save.GetType().Name + ".sav";
            _saves.Add(save);
            if (save.PlayerID >= 0)
                PlayerSaves.Add(save);
            save.RequestLoad = true;
        }

        /// <summary>The player's save of type T in that slot, added when there is none yet.</summary>
        public T GetSaveOfType<T>(int playerID, SaveSlot slot = SaveSlot.Story) where T : PlayerSave, new()
        {
            foreach (PlayerSave save in PlayerSaves)
            {
                if (save.PlayerID == playerID && save.Slot == (int)slot && save is T found)
                    return found;
            }
            T created = new T { PlayerID = playerID, Slot = (int)slot };
            Add(created);
            return created;
        }

        /// <summary>Asks for every save of this type to be written.</summary>
        public void RequestSave(Type type)
        {
            foreach (PlayerSave save in _saves)
            {
                if (type.IsInstanceOfType(save))
                    save.RequestSave = true;
            }
        }

        public void BlockUntilPendingLoadComplete()
        {
            Update();
        }

        /// <summary>One step: handles the deletes, loads and saves requested.</summary>
        public void Update()
        {
            if (Disabled)
            {
                Ready = true;
                return;
            }
            foreach (PlayerSave save in _saves)
            {
                string path = Path.Combine(UserFolder, save.FileName);
                if (save.RequestDelete)
                {
                    save.RequestDelete = false;
                    save.RequestSave = false;
                    File.Delete(path);
                    save.Reset();
                    save.Loaded = false;
                    Log.Info("Save deleted: {0}", path);
                }
                if (save.RequestLoad)
                {
                    save.RequestLoad = false;
                    Load(save, path);
                }
                if (save.RequestSave)
                {
                    save.RequestSave = false;
                    if (!MasterSaveDisabled && !save.SaveDisabled)
                        Write(save, path);
                }
            }
            Ready = true;
        }

        private static void Load(PlayerSave save, string path)
        {
            save.Reset();
            save.Loaded = false;
            if (!File.Exists(path))
                return;
            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                    save.Loaded = save.Read(reader);
            }
            catch (IOException e)
            {
                Log.Warn("Save {0} unreadable: {1}", path, e.Message);
            }
            if (save.Loaded)
            {
                Log.Info("Save loaded: {0}", path);
            }
            else
            {
                Log.Warn("Save {0} not used: its data does not fit", path);
                save.Reset();
            }
        }

        private static void Write(PlayerSave save, string path)
        {
            Directory.CreateDirectory(UserFolder);
            string temp = path + ".tmp";
            using (BinaryWriter writer = new BinaryWriter(File.Create(temp)))
                save.Write(writer);
            File.Move(temp, path, true);
            save.Loaded = true;
            Log.Info("Save written: {0}", path);
        }
    }
}
