/*
 * Carries a minimum speed, maximum speed and acceleration with a message, all freely settable.
 */
using System;
using Paris.Engine.Messaging;

namespace Paris.Game
{
    public class CameraSetMovementSettingsMessageInfo : MessageExtraInfo
    {
        public float MinSpeed { get; set; }
        public float MaxSpeed { get; set; }
        public float Accel { get; set; }
    }
}
