// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;

namespace Paris.Engine
{
    /// <summary>A list of items kept as one content file.</summary>
    public abstract class EditorList<T>
    {
        protected EditorList()
        {
            Items = new List<T>();
        }

        public abstract List<T> Items { get; set; }
    }
}
