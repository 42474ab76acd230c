/*
 * Wraps a stage name as an ID that resolves to its stage on demand. StageID asks StageManager for
 * the matching StageInfo the first time GetStage is called, then keeps it until ID is assigned
 * again. StageIDProvider builds StageIDs from plain strings and lists the choices from
 * StageManager's stage IDs.
 */
using Paris.Engine.System;
using System;
using System.Collections.Generic;
using Paris.Game.Levels;

namespace Paris.Game.System
{
    public class StageID : CollectionID
    {
        /// <summary>
        /// Cached lookup result; it stays null until GetStage runs on a non-empty ID.
        /// </summary>
        private StageInfo _stage = null;

        public StageID() : base() {}

        public StageID(string id)
        {
            ID = id;
        }

        public override string ID
        {
            get { return base.ID; }
            set
            {
                // Clearing the cache first keeps GetStage from returning the stage for the
                // previous name.
                _stage = null;
                base.ID = value;
            }
        }
        
        public StageInfo GetStage()
        {
            // An empty ID gives null without querying StageManager.
            if (!IsEmpty)
            {
                if (_stage == null)
                    _stage = StageManager.Singleton.GetStageByName(ID);
                return _stage;
            }
            return null;
        }
    }

    public class StageIDProvider : ICollectionIDProvider
    {
        public CollectionID CreateID(CollectionID source, string id)
        {
            return new StageID(id);
        }

        public IEnumerable<string> GetValues(CollectionID source)
        {
            return StageManager.Singleton.StageIDs;
        }

        public bool CacheList
        {
            get { return true; }
        }

        public Type IDType
        {
            get { return typeof (StageID); }
        }
    }
}
