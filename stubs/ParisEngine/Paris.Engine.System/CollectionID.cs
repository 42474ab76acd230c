// Stand-in for the game's engine, which is not part of this code.
// The name of one item of a collection (sounds, fonts, animations...), kept as a string.
using System;

namespace Paris.Engine.System
{
    public class CollectionID
    {
        private string _id;

        public CollectionID()
        {
        }

        public CollectionID(string id)
        {
            _id = id;
        }

        public virtual string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(ID); }
        }

        public override string ToString()
        {
            return ID ?? "";
        }
    }
}
