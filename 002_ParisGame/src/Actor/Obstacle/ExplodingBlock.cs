/*
 * Runs a block through idle, warning, exploding and gone phases. Init ties every animation to the
 * block's Animator and builds the solid body from CollisionBox; Reset and respawn both go through
 * SetIdle. An idle block probes a thin strip along its detection side for a player each Tick, and
 * the warning phase counts down to Explode. Explode drops the solid body and opens a single attack
 * box for exactly one phase. The gone phase hides the sprite once the explosion has played, then
 * either respawns the block or deactivates it.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// A solid block that a player sets off by touching its DetectionDir side: it warns for
    /// WarningDuration, then explodes, hurting everything within ExplosionRadius, and is gone
    /// until RespawnDelay has passed (for good when that is 0).
    /// </summary>
    public class ExplodingBlock : Obstacle
    {
        public enum DetectionDirection
        {
            Top,
            Bottom,
            Left,
            Right
        }

        /// <summary>
        /// Exploding lasts for a single Tick, because the next Tick always moves on to Gone.
        /// </summary>
        private enum Phase
        {
            Idle,
            Warning,
            Exploding,
            Gone
        }

        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        private Phase _phase;
        /// <summary>
        /// Countdown for Warning and Gone. Idle ignores it, though every Tick still lowers it.
        /// </summary>
        private float _timer;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Side of the block that sets it off")]
        public DetectionDirection DetectionDir { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("Played when the block is set off")]
        public SoundID ActivateSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("Idle, set off from below")]
        public AnimationID AnimationBottom { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("")]
        public AnimationID AnimationExplosion { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("Idle, set off from the left")]
        public AnimationID AnimationLeft { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("Idle, set off from the right")]
        public AnimationID AnimationRight { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("Idle, set off from above")]
        public AnimationID AnimationTop { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Animations"), Description("")]
        public AnimationID AnimationWarning { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Solid box, relative to the position")]
        public Rectangle CollisionBox { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("")]
        public SoundID ExplodeSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Reach of the explosion from the block's centre")]
        public float ExplosionRadius { get; set; } = 32f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Time before an exploded block comes back (0: never)")]
        public float RespawnDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Time between being set off and exploding")]
        public float WarningDuration { get; set; } = 1f;

        public override void Init()
        {
            base.Init();
            AnimationBottom.Source = Animator;
            AnimationExplosion.Source = Animator;
            AnimationLeft.Source = Animator;
            AnimationRight.Source = Animator;
            AnimationTop.Source = Animator;
            AnimationWarning.Source = Animator;
            CreateSolidBody(CollisionBox);
        }

        public override void Reset()
        {
            base.Reset();
            SetIdle();
        }

        private void SetIdle()
        {
            _phase = Phase.Idle;
            // Undoes the hiding and the disabled body left by the gone phase, so a respawned block
            // is visible and solid again.
            Animator.Visible = true;
            if (BodyComponent != null)
            {
                BodyComponent.Enabled = true;
            }
            Play(GetIdleAnimation());
        }

        private AnimationID GetIdleAnimation()
        {
            switch (DetectionDir)
            {
                case DetectionDirection.Bottom: return AnimationBottom;
                case DetectionDirection.Left: return AnimationLeft;
                case DetectionDirection.Right: return AnimationRight;
                // Top is the only direction left for the default branch.
                default: return AnimationTop;
            }
        }

        private void Play(AnimationID animation)
        {
            // An unset animation ID is skipped, so the animator keeps whatever it was playing.
            if (!animation.IsEmpty)
            {
                Animator.CurrentAnimationID = animation.GetAnimID();
            }
        }

        public override void Tick(float deltaTime)
        {
            _timer -= deltaTime;
            switch (_phase)
            {
                case Phase.Idle:
                    if (IsPlayerOnDetectionSide())
                    {
                        _phase = Phase.Warning;
                        _timer = WarningDuration;
                        AudioManager.Singleton.PlaySound(ActivateSound);
                        Play(AnimationWarning);
                    }
                    break;

                case Phase.Warning:
                    if (_timer <= 0f)
                    {
                        Explode();
                    }
                    break;

                case Phase.Exploding:
                    // The blast hurts for one tick, then only the explosion animation is left.
                    _phase = Phase.Gone;
                    // The respawn countdown starts one Tick after the blast, not at the moment
                    // Explode runs.
                    _timer = RespawnDelay;
                    break;

                case Phase.Gone:
                    // Without an explosion animation the block vanishes at once. Otherwise it
                    // stays visible until the animator reports the animation finished.
                    if (AnimationExplosion.IsEmpty || Animator.Finished)
                    {
                        Animator.Visible = false;
                    }
                    // A respawn needs a positive RespawnDelay. It can come before the explosion
                    // animation ends, since SetIdle makes the block visible again anyway.
                    if (RespawnDelay > 0f && _timer <= 0f)
                    {
                        SetIdle();
                    }
                    else if (RespawnDelay <= 0f && !Animator.Visible)
                    {
                        // With no respawn, the block deactivates itself only once it has been
                        // hidden, so the explosion animation plays out first.
                        Active = false;
                    }
                    break;
            }
            base.Tick(deltaTime);
        }

        private void Explode()
        {
            _phase = Phase.Exploding;
            if (BodyComponent != null)
            {
                BodyComponent.Enabled = false;
            }
            AudioManager.Singleton.PlaySound(ExplodeSound);
            Play(AnimationExplosion);
            // DamageInfo is optional. Without it, GetAttackBoxCount stays 0 and the blast hurts
            // nothing.
            DamageInfo?.RefreshAttack(false);
            _log.Debug("{0} exploded", Name);
        }

        private Rectangle GetWorldBox()
        {
            Rectangle box = CollisionBox;
            // Position is cut to whole units before the offset. For example, a box of
            // (-8,-8,16,16) with the block at (100.7,40.2) becomes (92,32,16,16).
            box.Offset((int)Position.X, (int)Position.Y);
            return box;
        }

        /// <summary>A player touching the side the block is set off from.</summary>
        private bool IsPlayerOnDetectionSide()
        {
            Rectangle box = GetWorldBox();
            Rectangle side;
            switch (DetectionDir)
            {
                // Each strip is 3 units thick and straddles its edge. For Top with the box at Y
                // 32, it covers rows 30 to 32: two outside and one inside. Left works the same
                // way. Bottom and Right start on the last inside row and reach two beyond it.
                case DetectionDirection.Bottom: side = new Rectangle(box.X, box.Bottom - 1, box.Width, 3); break;
                case DetectionDirection.Left: side = new Rectangle(box.X - 2, box.Y, 3, box.Height); break;
                case DetectionDirection.Right: side = new Rectangle(box.Right - 1, box.Y, 3, box.Height); break;
                default: side = new Rectangle(box.X, box.Y - 2, box.Width, 3); break;
            }
            return IsPlayerInZone(side);
        }

        /// <summary>The blast: a square of ExplosionRadius around the block's centre, on the tick it explodes.</summary>
        public override int GetAttackBoxCount()
        {
            return _phase == Phase.Exploding && DamageInfo != null ? 1 : 0;
        }

        public override Rectangle GetAttackBox(int index)
        {
            // The index is ignored, as at most one box is reported. A radius of 32 around centre
            // (100,40) gives (68,8,64,64). A fractional radius is cut, so 32.9 also gives 32.
            Point center = GetWorldBox().Center;
            int radius = (int)ExplosionRadius;
            return new Rectangle(center.X - radius, center.Y - radius, radius * 2, radius * 2);
        }

        public override Rectangle GetSelectionZone()
        {
            // The selection zone is the same world box that the detection strips are built from.
            return GetWorldBox();
        }
    }
}
