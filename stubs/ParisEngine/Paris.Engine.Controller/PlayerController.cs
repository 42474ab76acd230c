// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Controller
{
    /// <summary>The controller of a player in the game; the game's own controller adds its actions.</summary>
    public class PlayerController : MainController
    {
    }
}
