/*
 * A message payload that tells which player type was healed and by which heal type; both values
 * are set in the constructor and read-only.
 */
using System;
using Paris.Engine.Messaging;
using Paris.Game.Actor;

namespace Paris.Game
{
    public class PlayerHealedMessageInfo : MessageExtraInfo, IPlayerTypeMessageInfo
    {
        public PlayerType PlayerType { get; private set; }
        public HealType HealType { get; private set; }

        public PlayerHealedMessageInfo(PlayerType playerType, HealType healType)
        {
            PlayerType = playerType;
            HealType = healType;
        }
    }
}
