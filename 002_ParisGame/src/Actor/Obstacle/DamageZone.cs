using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine;
using Paris.Engine.Physic;
using Paris.Engine.Graphics;
using Paris.Game.Data;

namespace Paris.Game.Actor.Obstacle {
    /// <summary>
    /// Flat zone that damages anything touching it.
    /// Has variable width.
    /// </summary>
    public class DamageZone : FlatExpandableObstacle {
        #region Constants
        private const int ZONE_SIZE = 8;
        private const int ZONE_SIZE_HALF = 4;
        #endregion

        #region Constructors
        public DamageZone() {

        }
        #endregion

        #region Render
        public override void RenderEditor() {
            base.RenderEditor();
            Renderer.Singleton.DrawBox(_resizedAttackBox, ColorHelper.WithAlpha(Color.OrangeRed, 128), 0);
            Renderer.Singleton.DrawRectangle(_resizedAttackBox, Color.DarkOrange, 0, false);
        }
        #endregion

        #region GameObject2d
        public override int GetAttackBoxCount() => 1;
        public override Rectangle GetAttackBox(int index) {
            return _resizedAttackBox;
        }
        public override Rectangle GetVisibilityZone() {
            return _resizedAttackBox;
        }
        #endregion
        #region FlatExpandableObstacle Methods
        /// <summary>
        /// The original attackbox is a zone 8x7 that is stretched horizontally as much as needed to pass over its width. 
        /// Its ratio (or vertical scale) is always 100% as needed by the size.
        /// </summary>
        protected override void ComputeAttackBox() {
            // The base box is 8 wide and 7 tall, sitting just above the origin. Y runs from -7 to
            // 0.
            _resizedAttackBox = new Rectangle(0, -ZONE_SIZE + 1, ZONE_SIZE, ZONE_SIZE - 1);
            // Each extra unit of Size adds another 8 pixels. Size 4 gives 8 + 24 = 32 pixels of
            // width.
            int horizontalStretch = (int)(_resizedAttackBox.Width * (this.Size-1));
            _resizedAttackBox.Width += horizontalStretch;
            RotateAndTranslateAttackBox();
        }
        #endregion

    }
}
