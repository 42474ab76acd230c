using System;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Messaging;

namespace Paris.Game
{
    /// <summary>Makes the camera follow <see cref="Target"/> for <see cref="OverrideDuration"/> seconds (-1: until restored).</summary>
    public class CameraOverrideMessageInfo : MessageExtraInfo
    {
        public GameObject2d Target { get; set; }
        public Rectangle? DeadZone { get; set; }
        public Vector2 CameraOffset { get; set; }
        public float OverrideDuration { get; set; }
    }
}
