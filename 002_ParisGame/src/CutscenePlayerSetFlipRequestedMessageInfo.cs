using System;
using Paris.Engine;
using Paris.Engine.Messaging;
using Paris.Game.Actor;

namespace Paris.Game
{
    /// <summary>Turns the player of <see cref="PlayerType"/> one way, or towards <see cref="Target"/>.</summary>
    public class CutscenePlayerSetFlipRequestedMessageInfo : MessageExtraInfo, IPlayerTypeMessageInfo
    {
        public PlayerType PlayerType { get; set; }
        public bool OnlyIfActive { get; set; }
        public bool? HorizontalFlipped { get; set; }
        public GameObject2d Target { get; set; }
    }
}
