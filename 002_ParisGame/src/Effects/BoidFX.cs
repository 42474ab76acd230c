/*
 * Moves an effect each tick toward a target while pushing it away from nearby effects of the same
 * type. The push and pull offsets are summed, normalised, scaled by the maximum speed from Setup
 * and handed to a displacement helper as its MaxSpeed. The helper's position is then copied back
 * onto the effect. Setup must follow each Reset, because Reset clears the target and sets the
 * maximum speed to zero. The Position override keeps the helper in step when the effect is placed
 * from outside.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Effects;
using Paris.Engine.Scene;
using Paris.Engine.Types;

namespace Paris.Game.Effects
{
    public class BoidFX : FX
    {
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Repulsion by other BoidFX")]
        public bool DispersionEnabled { get; set; } = true;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("How repulsed by other BoidFX")]
        public float DispersionFactor { get; set; } = 1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Distance from other BoidFX at which repulsion is applied.")]
        public float DispersionDistance { get; set; } = 16;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("Attraction to a target")]
        public bool AttractionEnabled { get; set; } = true;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class), Category("Class"), Description("How attracted to their target")]
        public float AttractionFactor { get; set; } = 0.25f;

        private GameObject2d _target;
        private float _maxSpeed;
        private float _dispersionDistanceSqr;

        private Vector3Displacement _displacement = new Vector3Displacement();

        public override void Init()
        {
            base.Init();

            // Squared once here so Tick can compare squared lengths without a square root;
            // changing DispersionDistance after Init has no effect until Init runs again.
            _dispersionDistanceSqr = DispersionDistance * DispersionDistance;
        }

        public override void Reset()
        {
            base.Reset();

            // Clears per-use state so a pooled effect starts inert until Setup is called again.
            _target = null;
            _maxSpeed = 0;
            _displacement.ResetSpeed();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Starts at the own position so that subtracting Position2D later leaves only the
            // summed push; e.g. one neighbour at offset (4,0) inside the radius gives a push of
            // (-4,0).
            Vector2 dispersionVector = Position2D;

            foreach(BoidFX boidFX in Scene.GetGameObjectsOfType<BoidFX>())
            {
                if(boidFX != this)
                {
                    Vector2 otherVector = boidFX.Position2D - Position2D;

                    // Neighbours exactly at the radius or beyond are ignored.
                    if(otherVector.LengthSquared() < _dispersionDistanceSqr)
                    {
                        dispersionVector -= otherVector;
                    }
                }
            }

            // With no target this equals the own position, so the attraction term below is zero.
            Vector2 targetPositionVector = Position2D;

            if(_target != null)
            {
                if(_target is Actor2d)
                {
                    // For actors, the centre of the collision box at its world position is aimed
                    // at instead of the object position.
                    targetPositionVector = (_target as Actor2d).BodyComponent.GetCollisionAtWorldPos().Center.ToVector2();
                }
                else
                {
                    targetPositionVector = _target.Position2D;
                }
            }

            // The two terms are weighted before normalising, so their relative size decides the
            // direction while only _maxSpeed sets the magnitude.
            Vector2 finalVector = (dispersionVector - Position2D) * DispersionFactor + (targetPositionVector - Position2D) * AttractionFactor;

            // A zero vector cannot be normalised, so in that case the previous MaxSpeed is kept.
            if(finalVector != Vector2.Zero)
            {
                float speedFactor = 1;
                finalVector.Normalize();
                _displacement.MaxSpeed = (finalVector * _maxSpeed * speedFactor).ToVector3();
            }

            _displacement.Tick(deltaTime);
            // Assigns base.Position directly, since the helper already holds this value and the
            // override would write it back again.
            base.Position = _displacement.Position;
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
                // Keeps the helper's position equal to any externally set position, so the next
                // Tick continues from there.
                _displacement.Position = value;
            }
        }

        public void Setup(GameObject2d target, Vector3 initialSpeed, float maxSpeed, float acceleration)
        {
            _target = target;
            _maxSpeed = maxSpeed;

            _displacement.Speed = initialSpeed;
            // The same acceleration is used on X and Y, with none on Z.
            _displacement.Acceleration = new Vector3(acceleration, acceleration, 0);
            _displacement.Enabled = true;
        }
    }
}
