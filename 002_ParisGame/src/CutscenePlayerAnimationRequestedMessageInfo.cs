using System;
using Paris.Engine.Messaging;
using Paris.Game.Actor;

namespace Paris.Game
{
    /// <summary>Asks the player of <see cref="PlayerType"/> to play an animation during a cutscene.</summary>
    public class CutscenePlayerAnimationRequestedMessageInfo : MessageExtraInfo, IPlayerTypeMessageInfo
    {
        public PlayerType PlayerType { get; set; }
        public bool OnlyIfActive { get; set; }
        public string AnimationName { get; set; }
        public bool ShouldLoop { get; set; }
        public float LoopDuration { get; set; }
        public bool? HorizontalFlipped { get; set; }
    }
}
