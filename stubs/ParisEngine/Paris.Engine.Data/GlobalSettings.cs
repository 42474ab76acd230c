// Stand-in for the game's engine, which is not part of this code.
// Base of the settings objects read from content.
using System;

namespace Paris.Engine.Data
{
    public class GlobalSettings
    {
    }
}
