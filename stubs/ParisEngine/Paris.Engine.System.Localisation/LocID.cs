// Stand-in for the game's engine, which is not part of this code.
// The key of one localised string.

namespace Paris.Engine.System.Localisation
{
    public class LocID : CollectionID
    {
        /// <summary>The empty key (not null: a LocID is always written as its key).</summary>
        public LocID()
            : base("")
        {
        }

        public LocID(string id)
            : base(id)
        {
        }

        /// <summary>The string for the current language.</summary>
        public string GetString()
        {
            return LocManager.Singleton.GetString(ID);
        }
    }
}
