/*
 * Spawns pooled boulders on a repeating timer, first after InitialDelay and then every FireDelay
 * seconds, but only while the spawner is visible on screen. Each boulder appears at SpawnOffset,
 * mirrored for left. It is handed SpawnDirection and SpawnFallDelay through Boulder.StartRolling,
 * so it drops before rolling. Reset picks the idle animation and flip that match SpawnDirection.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// Lets a boulder (ProjectilePath) out every FireDelay seconds, after InitialDelay, while it
    /// is on screen: the boulder appears at SpawnOffset, drops for SpawnFallDelay and then rolls
    /// towards SpawnDirection.
    /// </summary>
    public class BoulderSpawner : Obstacle
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Seconds until the next boulder. It starts at InitialDelay and goes up by FireDelay after
        /// each firing time.
        /// </summary>
        private float _timer;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Boulders made ready in advance")]
        public int BoulderPoolSize { get; set; } = 3;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time between two boulders")]
        public float FireDelay { get; set; } = 3f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time before the first boulder")]
        public float InitialDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Way the boulders roll")]
        public Boulder.Direction SpawnDirection { get; set; } = Boulder.Direction.Right;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Box of the spawner, relative to the position")]
        public Rectangle CollisionBox { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("")]
        public AnimationID IdleLeftAnimation { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("")]
        public AnimationID IdleRightAnimation { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("The left animation is drawn facing left already (else it is flipped)")]
        public bool IsLeftAnimationIsPreflipped { get; set; }

        [ActorPath("Obstacles", typeof(Boulder))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Boulder to let out")]
        public string ProjectilePath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Time a new boulder drops before it rolls")]
        public float SpawnFallDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Where boulders appear, for a spawner facing right")]
        public Vector2 SpawnOffset { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID SpawnSound { get; set; } = new SoundID();

        public override void Init()
        {
            base.Init();
            IdleLeftAnimation.Source = Animator;
            IdleRightAnimation.Source = Animator;
            if (!string.IsNullOrEmpty(ProjectilePath))
            {
                // The pool holds at least one boulder, even when BoulderPoolSize is set to 0 or
                // less.
                GameObjectPoolManager.Singleton.AddPool(ProjectilePath, Math.Max(1, BoulderPoolSize));
            }
        }

        public override void Reset()
        {
            base.Reset();
            _timer = InitialDelay;

            bool left = SpawnDirection == Boulder.Direction.Left;
            AnimationID idle = left ? IdleLeftAnimation : IdleRightAnimation;
            if (!idle.IsEmpty)
            {
                Animator.CurrentAnimationID = idle.GetAnimID();
            }
            // Only mirrored when facing left and the left animation is not already drawn that way.
            HorizontalFlipped = left && !IsLeftAnimationIsPreflipped;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            _timer -= deltaTime;
            if (_timer > 0f)
            {
                return;
            }
            // Adding rather than setting carries the overshoot into the next wait, so timing does
            // not drift. For example, InitialDelay 1 and FireDelay 3 fire at 1, 4, 7… s.
            _timer += FireDelay;

            // The timer restarts even when the spawner is off screen. A missed firing time is
            // skipped, not held until the spawner is seen again.
            if (IsVisibleOnScreen && !string.IsNullOrEmpty(ProjectilePath))
            {
                // An offset of (20, -10) becomes (-20, -10) for left-rolling boulders.
                Vector2 offset = SpawnDirection == Boulder.Direction.Left ? new Vector2(-SpawnOffset.X, SpawnOffset.Y) : SpawnOffset;
                // The pooled object is cast to Boulder, so ProjectilePath must name one.
                Boulder boulder = (Boulder)GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, Position + new Vector3(offset, 0f), true, true);
                boulder.StartRolling(SpawnDirection, SpawnFallDelay);
                AudioManager.Singleton.PlaySound(SpawnSound);
                _log.Debug("{0} let out a boulder", Name);
            }
        }

        /// <summary>The spawner itself hurts nothing.</summary>
        public override int GetAttackBoxCount()
        {
            return 0;
        }

        public override Rectangle GetSelectionZone()
        {
            // Selection uses CollisionBox moved to the spawner's world position.
            Rectangle box = CollisionBox;
            box.Offset((int)Position.X, (int)Position.Y);
            return box;
        }
    }
}
