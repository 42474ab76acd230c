/*
 * Carries a player type and an immediate flag with a message, both fixed at construction. The
 * player type is also exposed through IPlayerTypeMessageInfo.
 */
using System;
using Paris.Engine.Messaging;
using Paris.Game.Actor;

namespace Paris.Game
{
    public class ControllingPlayerChangedMessageInfo : MessageExtraInfo, IPlayerTypeMessageInfo
    {
        public PlayerType PlayerType { get; private set; }
        public bool Immediate { get; private set; }

        public ControllingPlayerChangedMessageInfo(PlayerType playerType, bool immediate)
        {
            PlayerType = playerType;
            Immediate = immediate;
        }
    }
}
