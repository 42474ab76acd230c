/*
 * Builds a non-damaging block whose only gameplay effect is a rigid body that other objects
 * collide with. Init creates the body before the base initialisation, and Reset reconfigures it as
 * a ground Obstacle whose collision rectangle is the selection zone placed relative to the object.
 * The Active and Position overrides forward their values to the body so it stays enabled and
 * placed in step with the object, and the attack box is always empty with type None.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Paris;
using Paris.Engine;
using Paris.Engine.Scene;
using Paris.Engine.Graphics;

using Paris.Engine.Physic;
using Paris.Game.Combat;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// Indestructible block that can also be used to make a 4-way door able to pass through and
    /// lock (to create a gate).
    /// </summary>
    public class IndestructibleBlock : FlatAnimatedExpandableObstacle, IObjectWithBodyComponent
    {
        public IndestructibleBlock()
        {
            Damage = 0; // No need.
        }

        #region Components

        /// <summary>
        /// Body rigide (physique + collisions)
        /// </summary>
        public RigidBody BodyComponent { get; set; }

        public override void Init()
        {       
            // CreateBody builds a body only when none exists, so calling Init again keeps the
            // existing body instead of replacing it.
            CreateBody();

            base.Init();

            // Cleared after base.Init, so any damage info the base set up there is discarded.
            DamageInfo = null;
        }

        public override void Reset()
        {
            base.Reset();

            if (BodyComponent != null)
            {
                BodyComponent.Reset();
                BodyComponent.Enabled = true;
                BodyComponent.CollisionType = CollisionFlag.Obstacle;
                BodyComponent.CollisionMask = CollisionFlag.None;
                BodyComponent.CollideWithTiles = (PlayfieldFlag)(PlayfieldFlag.All - PlayfieldFlag.Air);
                BodyComponent.PlayfieldType = PlayfieldFlag.Ground;
                // The selection zone is in world space; offsetting it by -Position makes it
                // relative to the body, which the next line places back at Position.
                BodyComponent.CollisionRect = GetSelectionZone().OffsetExt(-Position);
                BodyComponent.Position = Position;
                // With displacement off, no physics speed can move the block.
                BodyComponent.Displacement.Enabled = false;
            }
        }
        #endregion

        public override bool Active
        {
            get
            {
                return base.Active;
            }
            set
            {
                base.Active = value;

                // The body exists only once Init has run, so an earlier change only updates the
                // base flag; the null check covers that window.
                if (BodyComponent != null)
                {
                    BodyComponent.Enabled = value;
                }
            }
        }

        public override Vector3 Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                base.Position = value;

                if (BodyComponent != null)
                {
                    BodyComponent.Position = Position;
                }
            }
        }

        private void CreateBody()
        {
            if (BodyComponent == null)
            {
                BodyComponent = new RigidBody(this, GetSelectionZone())
                {
                    Position = Position
                };
                BodyComponent.Reset();
            }
        }

        /// <summary>
        /// Returns the attack zone in world space.
        /// </summary>
        public override Rectangle GetAttackBox(int index)
        {
            // No attack box.
            return Rectangle.Empty;
        }

        public override Paris.Engine.Physic.CollisionFlag GetAttackBoxDefaultType()
        {
            return Paris.Engine.Physic.CollisionFlag.None;
        }

        public override void RenderEditor()
        {
            if (Selected)
            {
                // The body outline is drawn only for a selected block, before the base editor
                // rendering.
                if (BodyComponent != null)
                {
                    BodyComponent.RenderDebug();
                }
            }

            base.RenderEditor();
        }
    }
}
