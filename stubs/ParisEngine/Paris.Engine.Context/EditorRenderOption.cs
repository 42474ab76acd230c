// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Context
{
    /// <summary>What the maker's editor draws over a scene; the game runs with none.</summary>
    [Flags]
    public enum EditorRenderOption
    {
        None = 0,
        DebugInfo = 1,
        ShowSpawnedWeapon = 2,
    }
}
