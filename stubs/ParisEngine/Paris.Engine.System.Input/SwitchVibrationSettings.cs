// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;

namespace Paris.Engine.System.Input
{
    /// <summary>Names of vibration files of one console; kept as read, nothing here plays them.</summary>
    public class SwitchVibrationSettings
    {
        public List<string> Vibrations = new List<string>();
    }
}
