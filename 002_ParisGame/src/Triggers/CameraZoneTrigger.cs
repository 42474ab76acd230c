/*
 * Keeps a camera zone set per instance relative to the trigger and moves it to world space by the
 * trigger's position when read.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Gameplay;

namespace Paris.Game.Triggers
{
    /// <summary>
    /// A player who touches this trigger has his camera locked inside CameraZone.
    /// </summary>
    public class CameraZoneTrigger : Trigger
    {
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Zone the camera is kept in, relative to the trigger")]
        public Rectangle CameraZone { get; set; }

        public Rectangle CameraZoneAtWorldPos
        {
            get
            {
                Rectangle zone = CameraZone;
                // Example: zone (10, 20, 100, 50) at position (300.7, 40.2) gives (310, 60, 100,
                // 50); the casts truncate the fractions.
                zone.Offset((int)Position.X, (int)Position.Y);
                return zone;
            }
        }
    }
}
