// Stand-in for the game's engine, which is not part of this code.
// Lists, adds and deletes the items of user-made content kept in the user folder (see UGCItem).
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine.Save;

namespace Paris.Engine.System.UGC
{
    public class UGCManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static UGCManager _singleton;

        private readonly List<UGCItem> _items = new List<UGCItem>();

        public enum FetchType
        {
            ALL = 0,
        }

        public static UGCManager Singleton
        {
            get { return _singleton ?? (_singleton = new UGCManager()); }
        }

        /// <summary>Raised for each item found that was not listed before and for each item submitted.</summary>
        public event EventHandler<UGCItemAddEventArgs> ItemAdded;

        /// <summary>True once the items have been listed.</summary>
        public bool Ready { get; private set; }

        /// <summary>A fetch reads the folders at once, so none is ever running.</summary>
        public bool Fetching
        {
            get { return false; }
        }

        /// <summary>Lists the items of the UGC folder again; the ones not listed before are added.</summary>
        public void FetchUGC(List<string> requiredTags, FetchType type, string search)
        {
            string root = Path.Combine(SaveSystemBase.UserFolder, "UGC");
            if (Directory.Exists(root))
            {
                foreach (string dir in Directory.GetDirectories(root))
                {
                    string id = Path.GetFileName(dir);
                    if (_items.Exists(i => i.ID == id) || !File.Exists(Path.Combine(dir, UGCItem.INFO_FILE)))
                        continue;
                    UGCItem item = new UGCItem("UGC", id, UGCItem.Visibility.PUBLIC, true);
                    item.ReadInfo();
                    if (item.HasRequiredTags(requiredTags))
                        Add(item);
                }
            }
            Ready = true;
            Log.Debug("UGC items listed: {0}", _items.Count);
        }

        public void CancelQuery()
        {
        }

        /// <summary>
        /// The listed items holding every tag. personal: the user's own (every item here is); approved: only the ones
        /// the publisher approved (none is, on this machine); installed: only the ones whose folder is there.
        /// </summary>
        public List<UGCItem> GetUGCItems(bool personal, List<string> requiredTags, bool approved, bool installed)
        {
            if (!Ready)
                FetchUGC(requiredTags, FetchType.ALL, "");
            List<UGCItem> items = new List<UGCItem>();
            if (approved)
                return items;
            foreach (UGCItem item in _items)
            {
                if ((!personal || item.Owner) && item.HasRequiredTags(requiredTags) && (!installed || Directory.Exists(item.InstallPath)))
                    items.Add(item);
            }
            return items;
        }

        public void DeleteItem(UGCItem item)
        {
            _items.RemoveAll(i => i.ID == item.ID);
            if (item.InstallPath != null && Directory.Exists(item.InstallPath))
                Directory.Delete(item.InstallPath, true);
            Log.Info("UGC item {0} deleted", item.ID);
        }

        internal string NextID(string folder)
        {
            string root = Path.Combine(SaveSystemBase.UserFolder, folder);
            long next = 1;
            if (Directory.Exists(root))
            {
                foreach (string dir in Directory.GetDirectories(root))
                {
                    if (long.TryParse(Path.GetFileName(dir), out long id) && id >= next)
                        next = id + 1;
                }
            }
            return next.ToString();
        }

        /// <summary>Lists a submitted item, in place of the one of the same ID if any, and raises ItemAdded.</summary>
        internal void Submitted(UGCItem item)
        {
            _items.RemoveAll(i => i.ID == item.ID);
            Add(item);
        }

        private void Add(UGCItem item)
        {
            _items.Add(item);
            ItemAdded?.Invoke(this, new UGCItemAddEventArgs(item));
        }
    }
}
