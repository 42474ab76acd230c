/*
 * A trigger whose editor-set direction becomes a camera offset: GetCameraOffset scales the game
 * resolution down to a quarter and moves along one axis only, so each offset is either purely
 * horizontal, purely vertical, or zero.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Data;
using Paris.Engine.Gameplay;

namespace Paris.Game.Triggers
{
    /// <summary>
    /// Sets where the camera looks, relative to the player, when he starts a scene inside this
    /// trigger: a quarter of the screen towards CameraOffset.
    /// </summary>
    public class CameraOffsetTrigger : Trigger
    {
        public enum OffsetPosition
        {
            Center,
            Up,
            Down,
            Left,
            Right
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Side of the player the camera looks at")]
        public OffsetPosition CameraOffset { get; set; }

        public Vector2 GetCameraOffset()
        {
            // Example: with a 1920x1080 resolution, quarter is (480, 270), so Up gives (0, -270)
            // and Right gives (480, 0).
            Vector2 quarter = EngineSettings.Singleton.GameResolution / 4f;
            switch (CameraOffset)
            {
                case OffsetPosition.Up:
                    return new Vector2(0f, -quarter.Y);
                case OffsetPosition.Down:
                    return new Vector2(0f, quarter.Y);
                case OffsetPosition.Left:
                    return new Vector2(-quarter.X, 0f);
                case OffsetPosition.Right:
                    return new Vector2(quarter.X, 0f);
                // Center lands here, as does any integer cast to OffsetPosition outside the five
                // named values; both leave the camera unshifted.
                default:
                    return Vector2.Zero;
            }
        }
    }
}
