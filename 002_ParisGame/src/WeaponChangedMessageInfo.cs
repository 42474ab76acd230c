/*
 * Extra data for a message that holds a PlayerInventory and an Immediate flag; the constructor
 * sets both, and their setters are private.
 */
using System;
using Paris.Engine.Messaging;
using Paris.Game.Progression;

namespace Paris.Game
{
    public class WeaponChangedMessageInfo : MessageExtraInfo
    {
        public PlayerInventory Inventory { get; private set; }
        public bool Immediate { get; private set; }

        public WeaponChangedMessageInfo(PlayerInventory inventory, bool immediate)
        {
            Inventory = inventory;
            Immediate = immediate;
        }
    }
}
