// Stand-in for the game's engine, which is not part of this code.
// Pushes an object's body back when it is hit. When the body cannot move that way (a wall), the
// pushback can be mirrored onto the attacker.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine.Physic;

namespace Paris.Engine
{
    public class Pushback
    {
        protected IObjectWithBodyComponent _owner;
        protected float _impulse;
        protected Vector3 _direction;

        public bool CanBePushedBack { get; set; } = true;
        public bool CanPushbackBeMirrored { get; set; } = true;
        public bool WasPushbackMirrored { get; private set; }
        public float Impulse => _impulse;
        public Vector3 Direction => _direction;

        public Pushback()
        {
        }

        public Pushback(IObjectWithBodyComponent owner)
        {
            _owner = owner;
        }

        public IObjectWithBodyComponent Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Works out the push of one hit: its strength from the damage info, its direction from the
        /// normal or, when the normal is zero, from the attacker towards the owner. Sub-classes may
        /// scale _impulse after this; Apply then sets the speeds.
        /// </summary>
        public virtual void InitializePushback(DamageInfo attackInfo, Vector3 normal)
        {
            _impulse = attackInfo != null ? attackInfo.PushbackImpulse : 0f;
            _direction = normal;
            GameObject2d self = _owner as GameObject2d;
            if (_direction == Vector3.Zero && attackInfo != null && attackInfo.Owner != null && self != null)
                _direction = new Vector3(Math.Sign(self.Position.X - attackInfo.Owner.Position.X), 0f, 0f);
            if (_direction == Vector3.Zero && self != null)
                _direction = new Vector3(self.HorizontalFlipped ? 1f : -1f, 0f, 0f);
            if (_direction != Vector3.Zero)
                _direction.Normalize();
        }

        /// <summary>Gives the owner's body (or, mirrored, the attacker's) the pushback speed.</summary>
        public virtual void Apply(DamageInfo attackInfo)
        {
            WasPushbackMirrored = false;
            if (!CanBePushedBack || _impulse <= 0f || _owner == null || _owner.BodyComponent == null)
                return;
            RigidBody body = _owner.BodyComponent;
            Vector3 push = _direction * _impulse;
            bool blocked = push.X != 0f && body.IsBlocked(Math.Sign(push.X), 0);
            if (blocked && CanPushbackBeMirrored && attackInfo != null && attackInfo.Owner != null && attackInfo.Owner.BodyComponent != null)
            {
                Vector3 speed = attackInfo.Owner.BodyComponent.Displacement.Speed;
                attackInfo.Owner.BodyComponent.Displacement.Speed = new Vector3(-push.X, speed.Y, speed.Z);
                WasPushbackMirrored = true;
                return;
            }
            body.Displacement.Speed = new Vector3(push.X, push.Y != 0f ? push.Y : body.Displacement.Speed.Y, body.Displacement.Speed.Z);
        }

        public void ResetMirroredPushback()
        {
            WasPushbackMirrored = false;
        }
    }
}
