using System;
using Paris.Engine;

namespace Paris.Game.Triggers
{
    /// <summary>
    /// A named spot of a scene where the players appear when they come from another scene: a
    /// LevelSwitchTrigger gives this object's Name as its TargetEntrance.
    /// </summary>
    public class LevelEntrance : GameObject2d
    {
    }
}
