using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Messaging;

namespace Paris.Game
{
    /// <summary>A weapon went into equipment slot <see cref="SlotIndex"/>; the HUD flies its icon from <see cref="StartPosition"/>.</summary>
    public class WeaponAddedEquippedMessageInfo : MessageExtraInfo
    {
        public Vector2 StartPosition { get; private set; }
        public int SlotIndex { get; private set; }

        public WeaponAddedEquippedMessageInfo(Vector2 startPosition, int slotIndex)
        {
            StartPosition = startPosition;
            SlotIndex = slotIndex;
        }
    }
}
