/*
 * Cycles a beam through Inactive, Antic and Active phases on one timer. Each change goes through
 * SetPhase, which reloads the timer and plays the animation named after the phase. CurrentSize
 * tells the expandable base how many segments to show: none while inactive, otherwise Size or,
 * with DynamicSize, a length found by a ray cast each Tick. Only the Active phase reports attack
 * boxes, so the warning beam shows but does no harm.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Engine.Scene;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// A beam that cycles: off for InactiveDuration (InitialDelay the first time), a harmless
    /// warning for AnticDuration, then on and hurting for ActiveDuration. With DynamicSize the beam
    /// reaches the first solid thing in front of it instead of Size segments.
    /// </summary>
    public class Laser : ExpandableObstacle
    {
        private enum Phase
        {
            Inactive,
            Antic,
            Active
        }

        /// <summary>
        /// Cap on dynamic segments. It sets the ray's length and is also the size used when nothing
        /// is hit.
        /// </summary>
        private const int MAX_DYNAMIC_SIZE = 128;

        private Phase _phase;
        private float _timer;
        private int _dynamicSize;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time the beam hurts")]
        public float ActiveDuration { get; set; } = 1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Warning time before the beam hurts")]
        public float AnticDuration { get; set; } = 0.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("The beam stops at the first solid thing in front of it")]
        public bool DynamicSize { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time the beam is off")]
        public float InactiveDuration { get; set; } = 1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time off before the first warning")]
        public float InitialDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("Played when the beam turns on")]
        public SoundID ActivationSound { get; set; } = new SoundID();

        public bool IsActive
        {
            get { return _phase == Phase.Active; }
        }

        protected override int CurrentSize
        {
            get
            {
                if (_phase == Phase.Inactive)
                {
                    return 0;
                }
                return DynamicSize ? _dynamicSize : Size;
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Seeds the dynamic length with Size, so it holds a value before the first ray cast,
            // which only runs once the beam leaves Inactive.
            _dynamicSize = Size;
            SetPhase(Phase.Inactive, InitialDelay);
        }

        public override void Tick(float deltaTime)
        {
            _timer -= deltaTime;
            // At most one phase change happens per Tick, and any overshoot below zero is dropped
            // when the next duration is loaded.
            if (_timer <= 0f)
            {
                switch (_phase)
                {
                    case Phase.Inactive:
                        SetPhase(Phase.Antic, AnticDuration);
                        break;
                    case Phase.Antic:
                        SetPhase(Phase.Active, ActiveDuration);
                        AudioManager.Singleton.PlaySound(ActivationSound);
                        break;
                    default:
                        // After the first round, the off time is InactiveDuration; InitialDelay is
                        // only loaded by Reset.
                        SetPhase(Phase.Inactive, InactiveDuration);
                        break;
                }
            }

            if (DynamicSize && _phase != Phase.Inactive)
            {
                UpdateDynamicSize();
            }
            base.Tick(deltaTime);
        }

        private void SetPhase(Phase phase, float duration)
        {
            _phase = phase;
            _timer = duration;
            // Animations are looked up by the enum names Inactive, Antic and Active. A matching
            // one is replayed on every phase change.
            string anim = phase.ToString();
            if (Animator.HasAnimationByName(anim))
            {
                PlayAnimation(anim);
            }
        }

        /// <summary>Segments up to the first solid tile or body in front of the beam.</summary>
        private void UpdateDynamicSize()
        {
            Vector3 normal = Orientation2Normal();
            Vector2 from = Position2D;
            Vector2 to = from + new Vector2(normal.X, normal.Y) * MAX_DYNAMIC_SIZE * RenderWidth;
            // The ray skips the player and dynamic playfield layers and stops only at solid
            // collisions, so players in the beam never shorten it.
            RayCastInfo ray = new RayCastInfo(from, to, PlayfieldFlag.Everything & ~PlayfieldFlag.Player & ~PlayfieldFlag.Dynamic, CollisionFlag.Solid);
            Vector2 hit;
            if (Scene2d.Active != null && Scene2d.Active.CollisionManager.RayCast(ray, out hit))
            {
                // Segments are rounded up, with a minimum of one. With a RenderWidth of 16 and a
                // hit 40 units away, the beam has ceil(2.5) = 3 segments. With no active scene or
                // no hit, it takes all 128.
                _dynamicSize = Math.Max(1, (int)Math.Ceiling(Vector2.Distance(from, hit) / RenderWidth));
            }
            else
            {
                _dynamicSize = MAX_DYNAMIC_SIZE;
            }
        }

        public override int GetAttackBoxCount()
        {
            return _phase == Phase.Active ? base.GetAttackBoxCount() : 0;
        }
    }
}
