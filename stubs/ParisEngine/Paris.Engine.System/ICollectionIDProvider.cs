// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;

namespace Paris.Engine.System
{
    /// <summary>Lists the values a kind of CollectionID may take and makes IDs of that kind.</summary>
    public interface ICollectionIDProvider
    {
        Type IDType { get; }
        bool CacheList { get; }

        CollectionID CreateID(CollectionID source, string id);

        IEnumerable<string> GetValues(CollectionID source);
    }
}
