// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Physic
{
    /// <summary>
    /// A zone of an object that finds the actors in it: its body meets actors' bodies and the
    /// owner's OnCollision is told, with this body as the child body.
    /// </summary>
    public class DetectionComponent
    {
        private readonly GameObject2d _owner;
        private Rectangle _detectionZone;
        private bool _active = true;

        public RigidBody BodyComponent { get; private set; }

        public DetectionComponent(GameObject2d owner)
        {
            _owner = owner;
        }

        public Rectangle DetectionZone
        {
            get { return _detectionZone; }
            set
            {
                _detectionZone = value;
                if (BodyComponent != null)
                    BodyComponent.CollisionRect = value;
            }
        }

        /// <summary>The zone follows the owner; the position is the owner's.</summary>
        public Vector3 Position { get; set; }

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                if (BodyComponent != null)
                    BodyComponent.Enabled = value;
            }
        }

        public void Init()
        {
            if (BodyComponent != null)
                return;
            BodyComponent = new RigidBody(_owner, _detectionZone);
            BodyComponent.CollisionType = CollisionFlag.None;
            BodyComponent.CollisionMask = CollisionFlag.Actor;
            BodyComponent.CollideWithTiles = PlayfieldFlag.None;
            BodyComponent.IsMovedByTick = false;
            BodyComponent.Enabled = _active;
        }

        public void Reset()
        {
            if (BodyComponent != null)
            {
                BodyComponent.CollisionRect = _detectionZone;
                BodyComponent.Enabled = _active;
            }
        }

        public void Uninit()
        {
            if (BodyComponent != null)
                BodyComponent.Enabled = false;
        }
    }
}
