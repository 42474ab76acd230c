/*
 * Editor-placed trigger that holds where a level exit leads: a target scene, an entrance in that
 * scene, and an exit direction. GetExitDirectionVector turns the direction into a unit vector.
 * RenderEditor writes the direction as an arrow together with the shortened scene path and the
 * entrance name, so exits can be read at a glance in the editor.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Gameplay;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Game.Data;
using Paris.Game.System;

namespace Paris.Game.Triggers
{
    public class LevelSwitchTrigger : Trigger
    {
        private string _targetScenePath = "";
        private string _editorSceneShortPath = "";

        [ScenePathAttribute]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Default)]
        [Category("Instance")]
        [Description("The target scene to send the player to")]
        public string TargetScenePath
        {
            get { return _targetScenePath; }
            set 
            {
                // The full path is always stored. Only the short display copy depends on editor
                // mode, so outside the editor _editorSceneShortPath stays empty.
                _targetScenePath = value;

                if (ContextManager.Singleton.EditorMode)
                {
                    string STAGE_PATH = "2d\\Level\\Scene2d\\";
                    // Removes the common scene folder prefix for display:
                    // "2d\\Level\\Scene2d\\Stage\\X" is shown as "Stage\\X". Paths without the
                    // prefix are shown unchanged.
                    _editorSceneShortPath = value.StartsWith(STAGE_PATH) ? value.Substring(STAGE_PATH.Length) : value;
                }
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Default)]
        [Category("Instance")]
        [Description("The entrance to appear at in the target scene")]
        public string TargetEntrance { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Default)]
        [Category("Instance")]
        [Description("Direction to exit the level")]
        public ExitDirection DirectionToExit { get; set; }
        
        public enum ExitDirection
        {
            None,
            Left,
            Right,
            Up,
            Down,
        }

        public Vector2 GetExitDirectionVector()
        {
            // None, and any other value, gives Vector2.Zero, so callers get no movement rather
            // than an error.
            switch (DirectionToExit)
            {
                case ExitDirection.Left: return -Vector2.UnitX;
                case ExitDirection.Right: return Vector2.UnitX;
                // Up maps to negative Y and Down to positive Y.
                case ExitDirection.Up: return -Vector2.UnitY;
                case ExitDirection.Down: return Vector2.UnitY;
                default: return Vector2.Zero;
            }
        }

        public override void RenderEditor()
        {
            base.RenderEditor();
            // Magenta marks a trigger whose zone is empty, so it stands out from configured ones
            // drawn in cyan.
            Color clr = InstanceZone.IsEmpty ? Color.Magenta : Color.Cyan;
            string directionText = "";
            switch (DirectionToExit)
            {
                case ExitDirection.Left: directionText = "<" ; break;
                case ExitDirection.Right: directionText = ">"; break;
                case ExitDirection.Up: directionText = "^"; break;
                case ExitDirection.Down: directionText = "v"; break;
                // "???" is drawn for None as well, so an exit with no direction is visible in the
                // editor.
                default: directionText = "???"; break;
            }
            Renderer.Singleton.DrawTextAligned(Renderer.Singleton.DebugFontID, ZoneAtWorldPos.Center.ToVector2(), directionText, clr, Color.Black, Renderer.Alignment.Center);
            // The three labels are stacked 12 pixels apart below the zone centre; null values are
            // drawn as empty text.
            Renderer.Singleton.DrawTextAligned(Renderer.Singleton.DebugFontID, ZoneAtWorldPos.Center.ToVector2() + new Vector2(0, 12), _editorSceneShortPath ?? "", clr, Color.Black, Renderer.Alignment.Center);
            Renderer.Singleton.DrawTextAligned(Renderer.Singleton.DebugFontID, ZoneAtWorldPos.Center.ToVector2() + new Vector2(0, 24), TargetEntrance ?? "", clr, Color.Black, Renderer.Alignment.Center);
        }
    }
}
