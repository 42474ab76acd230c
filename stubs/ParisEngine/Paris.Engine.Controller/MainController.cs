// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Controller
{
    /// <summary>The controller a player owns (PlayerInfo.Controller).</summary>
    public class MainController : MenuController
    {
    }
}
