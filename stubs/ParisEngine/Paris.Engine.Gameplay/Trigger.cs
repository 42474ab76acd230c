// Stand-in for the game's engine, which is not part of this code.
// A zone of the scene that actors touch; touching it tells the actor, which activates the trigger (its targets).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Physic;

namespace Paris.Engine.Gameplay
{
    public class Trigger : GameObject2d
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>The zone of this placed trigger, relative to its position (empty: ClassZone).</summary>
        public Rectangle InstanceZone { get; set; }
        /// <summary>The zone every trigger of this class has, relative to its position.</summary>
        public Rectangle ClassZone { get; set; }
        public List<GameObjectHandle> Targets { get; set; } = new List<GameObjectHandle>();

        public Rectangle Zone => InstanceZone.IsEmpty ? ClassZone : InstanceZone;

        public Rectangle ZoneAtWorldPos
        {
            get
            {
                Rectangle zone = Zone;
                zone.Offset((int)Position.X, (int)Position.Y);
                return zone;
            }
        }

        public virtual bool CanActivate => Active;

        public override void Init()
        {
            base.Init();
            CreateBody();
        }

        public override void CreateBody()
        {
            base.CreateBody();
            if (BodyComponent == null)
                BodyComponent = new RigidBody(this, Zone);
            BodyComponent.CollisionType = CollisionFlag.Trigger;
            BodyComponent.CollisionMask = CollisionFlag.Actor;
            BodyComponent.CollideWithTiles = PlayfieldFlag.None;
            BodyComponent.IsMovedByTick = false;
        }

        public override void Reset()
        {
            base.Reset();
            if (BodyComponent != null)
                BodyComponent.CollisionRect = Zone;
        }

        public override Rectangle GetSelectionZone()
        {
            return ZoneAtWorldPos;
        }

        /// <summary>An actor touches the zone: it is told (PGMessageType.Trigger), and sets the trigger off (Activate) itself.</summary>
        public override bool OnCollision(RigidBody childBody, RigidBody otherBody)
        {
            if (otherBody.Owner is Actor2d && CanActivate)
                SendMessage(otherBody.Owner, (int)PGMessageType.Trigger);
            return false;
        }

        /// <summary>An activator (a player) sets the trigger off itself.</summary>
        public void Activate(GameObject2d activator)
        {
            if (CanActivate)
                ProcessActivation(activator);
        }

        /// <summary>Turns the trigger's targets on.</summary>
        protected virtual void ProcessActivation(GameObject2d activator)
        {
            foreach (GameObjectHandle target in Targets)
            {
                GameObject2d obj = target.GameObject;
                if (obj != null && !obj.Active)
                {
                    obj.Active = true;
                    Log.Debug("{0} activated {1}", Name, obj.Name);
                }
            }
        }

        public virtual string GetEditorTexture()
        {
            return "";
        }
    }
}
