/*
 * Extra data for a message that carries only a PlayerInventory, set once in the constructor and
 * read-only from outside.
 */
using System;
using Paris.Engine.Messaging;
using Paris.Game.Progression;

namespace Paris.Game
{
    public class WeaponUpdatedMessageInfo : MessageExtraInfo
    {
        public PlayerInventory Inventory { get; private set; }

        public WeaponUpdatedMessageInfo(PlayerInventory inventory)
        {
            Inventory = inventory;
        }
    }
}
