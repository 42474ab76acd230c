// Stand-in for the game's engine, which is not part of this code.
// One item of user-made content. Items are folders under UGC/ in the user folder: item.dat (title, description,
// visibility, tags) and the item's files.
using System.Collections.Generic;
using System.IO;
using Paris.Engine.Save;

namespace Paris.Engine.System.UGC
{
    public class UGCItem
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        internal const string INFO_FILE = "item.dat";

        public enum Visibility
        {
            PUBLIC = 0,
        }

        public class UGCFileInfo
        {
            public UGCFileInfo(string name, byte[] content)
            {
                Name = name;
                Content = content;
            }

            public string Name { get; private set; }
            public byte[] Content { get; private set; }
        }

        /// <param name="folder">Folder of the user folder the item's kind is kept in.</param>
        /// <param name="id">Empty for an item not submitted yet.</param>
        /// <param name="installed">True when the item's folder holds it already.</param>
        public UGCItem(string folder, string id = "", Visibility visibility = Visibility.PUBLIC, bool installed = false)
        {
            Folder = folder;
            ID = id;
            ItemVisibility = visibility;
            if (installed)
                InstallPath = Path.Combine(SaveSystemBase.UserFolder, folder, id);
        }

        public string Folder { get; private set; }
        public string ID { get; private set; }
        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public Visibility ItemVisibility { get; set; }
        public List<string> Tags { get; } = new List<string>();

        /// <summary>The files the next Submit writes.</summary>
        public List<UGCFileInfo> Files { get; } = new List<UGCFileInfo>();

        /// <summary>The item's folder, null before it is submitted.</summary>
        public string InstallPath { get; private set; }

        /// <summary>Every item kept on this machine was made by its user.</summary>
        public bool Owner
        {
            get { return true; }
        }

        /// <summary>Submit writes at once, so no submit is ever pending.</summary>
        public bool Submitting
        {
            get { return false; }
        }

        public void Tick(float deltaTime)
        {
        }

        public bool HasRequiredTags(List<string> tags)
        {
            return tags.TrueForAll(Tags.Contains);
        }

        /// <summary>Writes the item's folder (a new item gets the next free ID) and lists the item.</summary>
        public void Submit(string changeNote)
        {
            if (string.IsNullOrEmpty(ID))
                ID = UGCManager.Singleton.NextID(Folder);
            InstallPath = Path.Combine(SaveSystemBase.UserFolder, Folder, ID);
            Directory.CreateDirectory(InstallPath);
            foreach (UGCFileInfo file in Files)
                File.WriteAllBytes(Path.Combine(InstallPath, file.Name), file.Content);
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(InstallPath, INFO_FILE))))
            {
                writer.Write(Title ?? "");
                writer.Write(Description ?? "");
                writer.Write((int)ItemVisibility);
                writer.Write(Tags.Count);
                foreach (string tag in Tags)
                    writer.Write(tag);
            }
            Log.Info("UGC item {0} submitted: \"{1}\" ({2} files)", ID, Title, Files.Count);
            UGCManager.Singleton.Submitted(this);
        }

        /// <summary>Reads the title, description, visibility and tags from the item's folder.</summary>
        internal void ReadInfo()
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(InstallPath, INFO_FILE))))
            {
                Title = reader.ReadString();
                Description = reader.ReadString();
                ItemVisibility = (Visibility)reader.ReadInt32();
                Tags.Clear();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                    Tags.Add(reader.ReadString());
            }
        }

        /// <summary>Reads one of the item's files through BinaryContentManager.</summary>
        public T LoadContent<T>(string fileName)
        {
            return (T)BinaryContentManager.Singleton.Read(Path.Combine(InstallPath, fileName));
        }
    }
}
