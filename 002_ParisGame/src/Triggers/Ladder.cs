/*
 * Places a ladder over a rectangular zone. When the game is running, reset marks a row of
 * collision tiles under the zone's top. When an animation set is assigned, rendering stacks copies
 * of the current frame to fill the zone's height. In the editor, a placeholder texture is shown
 * only while no animation set is given.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Gameplay;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using System.ComponentModel;

namespace Paris.Game.Triggers
{
    public class Ladder : Trigger
    {
        /// <summary>
        /// Vertical gap, in pixels, left above the first drawn frame.
        /// </summary>
        private static int RENDER_OFFSET_TOP = 8;

        private AnimatedObject2d _animator = null;

        [AnimationPathAttribute]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Animation Set")]
        public virtual string AnimationSet
        {
            get { return _animator == null ? "" : _animator.AnimationSetPath; }
            set
            {
                // The animator is created lazily, so a ladder with no animation set draws nothing
                // from Render.
                if (_animator == null)
                    _animator = new AnimatedObject2d();
                _animator.AnimationSetPath = value;
            }
        }

        public override string GetEditorTexture()
        {
            if (_animator != null && !string.IsNullOrEmpty(_animator.AnimationSetPath))
                return "";
            return "Editor\\Objects\\Ladder";
        }

        public Ladder() : base()
        {
            InstanceZone = new Rectangle(0, 0, 16, 64);
        }

        public override void Reset()
        {
            base.Reset();
            // Collision tiles are changed only outside the editor, so editing a level never alters
            // its tile map.
            if (!ContextManager.Singleton.EditorMode)
                SetupPlayfield();
        }

        public override void Render()
        {
            base.Render();
            if (_animator != null && !string.IsNullOrEmpty(_animator.AnimationSetPath))
            {
                int height = _animator.GetCurrentFrameRect(true).Height;
                // Integer division drops any partial frame: a height of 64, offset 8 and 16-pixel
                // frames draw (64-8)/16 = 3 frames.
                int numIter = (InstanceZone.Height - RENDER_OFFSET_TOP) / height;
                for (int i = 0; i < numIter; i++)
                    _animator.Render(Position2D + Vector2.UnitY * RENDER_OFFSET_TOP + Vector2.UnitY * i * height, GetRenderPriority(), _animator.CurrentAnimationID, _animator.CurrentFrameID, _animator.CurrentAnimationTextureID, HorizontalFlipped, false, _animator.AnimColor);
            }
        }

        private void SetupPlayfield()
        {
            Paris.Engine.Graphics.Playfield.TileLayer layer = Scene2d.Active.Playfield.CollisionLayer;
            // Takes the centre of the zone's top-left tile in tile units. With Position2D (32,48),
            // zone origin (0,0) and TileScale 16, this gives (2.5,3.5), which becomes row 4,
            // column 2 after the step below and truncation.
            Vector2 tilePosition = (Position2D + new Vector2(InstanceZone.X + layer.TileScale * 0.5f, InstanceZone.Y + layer.TileScale * 0.5f)) / layer.TileScale;
            tilePosition.Y += 1.0f; // It's the upper part not the lower part, add one more tile iteration.
            // One tile is set per full tile of zone width, starting at the computed column; a
            // 16-wide zone with TileScale 16 changes one tile.
            for (int i = InstanceZone.Width / layer.TileScale, j = 0; j < i; ++j)
                layer.TileMap[(int)tilePosition.Y][(int)tilePosition.X + j].TileID = 9;
        }
    }
}
