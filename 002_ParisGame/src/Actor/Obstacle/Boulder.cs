/*
 * Moves a boulder through its rigid body: gravity pulls it down, and once rolling it is driven
 * sideways at Speed. It breaks when the body reports a horizontal collision with solid tiles.
 * StartRolling can hold it to a plain drop for a delay first, which BoulderSpawner uses. Tick runs
 * three phases in turn: waiting out that delay, rolling until a wall, then playing DeathAnimation
 * before deactivating. While not breaking, the whole collision box is its attack box.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// A boulder that rolls at Speed along the ground (falling where the ground ends), hurting
    /// what it rolls over, and breaks up (DeathAnimation) when it hits a wall.
    /// </summary>
    public class Boulder : Obstacle
    {
        public enum Direction
        {
            Left,
            Right
        }

        /// <summary>
        /// Downward acceleration in px/s². With FALL_MAX_SPEED 400, a falling boulder reaches its
        /// top fall speed after about 0.44 s.
        /// </summary>
        private const float GRAVITY = 900f;
        private const float FALL_MAX_SPEED = 400f;

        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        private Direction _direction;
        /// <summary>
        /// Seconds of plain falling left before the boulder starts rolling.
        /// </summary>
        private float _startDelay;
        private bool _rolling;
        /// <summary>
        /// Set once the boulder hits a wall. It stops Tick from rolling and removes the attack box.
        /// </summary>
        private bool _breaking;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Way the boulder rolls")]
        public Direction InitialDirection { get; set; } = Direction.Right;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Body, relative to the position")]
        public Rectangle CollisionBox { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("Played when the boulder breaks on a wall")]
        public AnimationID DeathAnimation { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID HitWallSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Rolling speed")]
        public float Speed { get; set; } = 120f;

        public override bool HasDynamicBoxes
        {
            get { return true; }
        }

        public override void Init()
        {
            base.Init();
            DeathAnimation.Source = Animator;
            if (BodyComponent == null)
            {
                // Made only once, sized by CollisionBox. Reset then reconfigures this same body
                // each time.
                BodyComponent = new RigidBody(this, CollisionBox);
            }
        }

        public override void Reset()
        {
            base.Reset();
            _breaking = false;
            _startDelay = 0f;
            if (BodyComponent != null)
            {
                BodyComponent.Reset();
                BodyComponent.CollisionRect = CollisionBox;
                // With no collision type or mask, the body touches no other objects, only solid
                // playfield tiles.
                BodyComponent.CollisionType = CollisionFlag.None;
                BodyComponent.CollisionMask = CollisionFlag.None;
                BodyComponent.CollideWithTiles = PlayfieldFlag.LayerSolidAll;
            }
            // A placed boulder rolls toward InitialDirection at once. StartRolling can later
            // change the direction and add a drop delay.
            StartRolling(InitialDirection, 0f);
        }

        /// <summary>Starts rolling that way, after delay seconds of plain falling (out of a spawner).</summary>
        public void StartRolling(Direction direction, float delay)
        {
            _direction = direction;
            _startDelay = delay;
            // A delay of 0 or less means rolling starts right away. Otherwise Tick counts the
            // delay down.
            _rolling = delay <= 0f;
            HorizontalFlipped = direction == Direction.Left;
            ApplySpeed();
        }

        private void ApplySpeed()
        {
            if (BodyComponent == null)
            {
                return;
            }
            // The sideways speed limit is -Speed, +Speed, or 0 while waiting, so a waiting boulder
            // only drops.
            float x = _rolling ? (_direction == Direction.Left ? -Speed : Speed) : 0f;
            BodyComponent.Displacement.Enabled = true;
            // Sideways acceleration of Speed × 8 reaches the rolling speed in 1/8 s. For example,
            // Speed 120 gives 960 px/s².
            BodyComponent.Displacement.Acceleration = new Vector3(Speed * 8f, GRAVITY, 0f);
            BodyComponent.Displacement.MaxSpeed = new Vector3(x, FALL_MAX_SPEED, 0f);
        }

        public override void Tick(float deltaTime)
        {
            if (_breaking)
            {
                // With no DeathAnimation, the boulder vanishes on the tick after it breaks.
                // Otherwise it vanishes once the animation finishes.
                if (DeathAnimation.IsEmpty || Animator.Finished)
                {
                    Active = false;
                }
            }
            else
            {
                if (!_rolling)
                {
                    _startDelay -= deltaTime;
                    if (_startDelay <= 0f)
                    {
                        _rolling = true;
                        ApplySpeed();
                    }
                }
                else if (BodyComponent != null && BodyComponent.HasCollidedWithPlayfieldOnX)
                {
                    Break();
                }
            }
            base.Tick(deltaTime);
        }

        private void Break()
        {
            _breaking = true;
            AudioManager.Singleton.PlaySound(HitWallSound);
            if (BodyComponent != null)
            {
                // Stops the boulder where it hit and keeps the body from moving it during the
                // death animation.
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.Displacement.Enabled = false;
            }
            if (!DeathAnimation.IsEmpty)
            {
                Animator.CurrentAnimationID = DeathAnimation.GetAnimID();
            }
            _log.Debug("{0} broke", Name);
        }

        public override void OnMovedOutsideScene()
        {
            base.OnMovedOutsideScene();
            Active = false;
        }

        /// <summary>The whole rolling boulder hurts.</summary>
        public override int GetAttackBoxCount()
        {
            // Harmful from spawn until it breaks, but only when DamageInfo is set.
            return !_breaking && DamageInfo != null ? 1 : 0;
        }

        public override Rectangle GetAttackBox(int index)
        {
            // index is ignored, since there is never more than one box. The box is CollisionBox
            // moved to the boulder's current world position.
            Rectangle box = CollisionBox;
            box.Offset((int)Position.X, (int)Position.Y);
            return box;
        }
    }
}
