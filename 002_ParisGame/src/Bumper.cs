/*
 * Gives a placed object a fixed rigid body typed as environment. The body tests against nothing,
 * ignores tiles and is moved neither by ticks nor by displacement. Init calls CreateBody, which
 * sets these flags whether the base made the body or not. Reset reapplies CollisionBox and copies
 * the object's position onto the body. The selection zone is the same box moved to the position.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Physic;

namespace Paris.Game
{
    /// <summary>
    /// An invisible solid box placed in a scene: bodies that collide with the environment are
    /// stopped by it.
    /// </summary>
    public class Bumper : GameObject2d
    {
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Solid box, relative to the position")]
        public Rectangle CollisionBox { get; set; }

        public override void Init()
        {
            base.Init();
            CreateBody();
        }

        public override void CreateBody()
        {
            base.CreateBody();
            if (BodyComponent == null)
            {
                BodyComponent = new RigidBody(this, CollisionBox);
            }
            // Applied to a body made by the base as well as to a new one.
            BodyComponent.CollisionType = CollisionFlag.Environment;
            BodyComponent.CollisionMask = CollisionFlag.None;
            BodyComponent.CollideWithTiles = PlayfieldFlag.None;
            BodyComponent.IsMovedByTick = false;
            BodyComponent.Displacement.Enabled = false;
        }

        public override void Reset()
        {
            base.Reset();
            if (BodyComponent != null)
            {
                // Reapplied on each reset so a changed CollisionBox takes effect. The position is
                // copied by hand because IsMovedByTick is off.
                BodyComponent.CollisionRect = CollisionBox;
                BodyComponent.Position = Position;
            }
        }

        public override Rectangle GetSelectionZone()
        {
            Rectangle zone = CollisionBox;
            zone.Offset((int)Position.X, (int)Position.Y);
            return zone;
        }
    }
}
