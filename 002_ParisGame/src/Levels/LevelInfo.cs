using System;

namespace Paris.Game.Levels
{
    /// <summary>One scene of a stage, by its content path.</summary>
    public class LevelInfo
    {
        public string Path = "";
    }
}
