// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine
{
    /// <summary>Something that loads its data ahead of use.</summary>
    public interface IPreloadable
    {
        bool Preloaded { get; }

        void Preload();
    }
}
