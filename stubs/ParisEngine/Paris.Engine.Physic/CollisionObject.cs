// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Physic
{
    /// <summary>A box of an object that takes part in collisions: what it is and what it meets.</summary>
    public class CollisionObject
    {
        public GameObject2d Owner { get; protected set; }

        /// <summary>The box, relative to the owner's position.</summary>
        public Rectangle CollisionRect { get; set; }
        public CollisionFlag CollisionType { get; set; } = CollisionFlag.None;
        public CollisionFlag CollisionMask { get; set; } = CollisionFlag.DefaultMask;
        public bool Enabled { get; set; } = true;

        public CollisionObject(GameObject2d owner, Rectangle collisionRect)
        {
            Owner = owner;
            CollisionRect = collisionRect;
        }

        /// <summary>The box where the owner is now.</summary>
        public Rectangle GetCollisionAtWorldPos()
        {
            return GetCollisionAt(Owner != null ? Owner.Position2D : Vector2.Zero);
        }

        public Rectangle GetCollisionAt(Vector2 position)
        {
            Rectangle r = CollisionRect;
            return new Rectangle(r.X + (int)Math.Round(position.X), r.Y + (int)Math.Round(position.Y), r.Width, r.Height);
        }

        public bool IsActive => Enabled && Owner != null && Owner.Active;
    }
}
