/*
 * Carries a weapon instance with a message; the weapon is set only through the constructor.
 */
using System;
using Paris.Engine.Messaging;
using Paris.Game.Combat;

namespace Paris.Game
{
    public class AvalonShipEventMessageInfo : MessageExtraInfo
    {
        public Weapon StageEndWeaponInstance { get; private set; }

        public AvalonShipEventMessageInfo(Weapon stageEndWeapon)
        {
            StageEndWeaponInstance = stageEndWeapon;
        }
    }
}
