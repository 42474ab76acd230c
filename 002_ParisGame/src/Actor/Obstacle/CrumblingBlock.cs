/*
 * Runs a solid block's life as a small state machine driven from Tick. An idle block crumbles when
 * a player stands on it: it shakes for CrumblingDuration, then loses its solid body and falls with
 * its own acceleration. Once below the playfield it either deactivates or, after RespawnDelay,
 * comes back idle at its initial position. A passive block stays solid and ignores players.
 * Crumble and Fall are public, so outside code can start either step directly, and both take the
 * block's current position as the rest position.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Scene;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// A solid block that crumbles once a player stands on it (within DetectionLength above its
    /// top): it shakes for CrumblingDuration, then falls, hurting what it falls on, and comes back
    /// after RespawnDelay (never, when that is 0). A boss may hold it passive or drop it itself.
    /// </summary>
    public class CrumblingBlock : Obstacle
    {
        private enum BlockState
        {
            Idle,
            Passive,
            Crumbling,
            Falling,
            Gone
        }

        /// <summary>
        /// Px/s², capped at FALL_MAX_SPEED 400, which is reached after about 0.44 s of falling.
        /// </summary>
        private const float FALL_ACCELERATION = 900f;
        private const float FALL_MAX_SPEED = 400f;
        private const float SHAKE_AMPLITUDE = 1f;

        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Idle → Crumbling → Falling → Gone → Idle. Passive has no Tick case, so it only leaves
        /// through Crumble or Fall.
        /// </summary>
        private BlockState _state;
        /// <summary>
        /// Countdown for Crumbling, then for Gone.
        /// </summary>
        private float _timer;
        private float _fallSpeed;
        /// <summary>
        /// The point the shake moves around. Fall also records it.
        /// </summary>
        private Vector3 _restPosition;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("How far above the top a player still counts as standing on the block")]
        public float DetectionLength { get; set; } = 2f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Solid box, relative to the position")]
        public Rectangle CollisionBox { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Time the block shakes before falling")]
        public float CrumblingDuration { get; set; } = 0.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("Played when the block falls")]
        public SoundID FallSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Time before a fallen block comes back (0: never)")]
        public float RespawnDelay { get; set; } = 3f;

        /// <summary>Still in place and whole (idle or passive).</summary>
        public bool CanFall
        {
            get { return _state == BlockState.Idle || _state == BlockState.Passive; }
        }

        public bool IsCrumbling
        {
            get { return _state == BlockState.Crumbling || _state == BlockState.Falling; }
        }

        public override void Init()
        {
            base.Init();
            CreateSolidBody(CollisionBox);
        }

        public override void Reset()
        {
            base.Reset();
            // Starts from the placed position, undoing any fall or shake.
            _restPosition = InitialPosition;
            Position = _restPosition;
            SetIdle(BlockState.Idle);
        }

        /// <summary>Stays solid but no longer crumbles under players (until told to fall).</summary>
        public void SetPassive()
        {
            SetIdle(BlockState.Passive);
        }

        /// <summary>Starts shaking now; it falls after CrumblingDuration.</summary>
        public void Crumble()
        {
            // Recording the current position means a shake started from anywhere moves around that
            // spot.
            _restPosition = Position;
            _state = BlockState.Crumbling;
            _timer = CrumblingDuration;
        }

        /// <summary>Falls now, without shaking first.</summary>
        public void Fall()
        {
            _restPosition = Position;
            _state = BlockState.Falling;
            _fallSpeed = 0f;
            if (BodyComponent != null)
            {
                // Turning the solid body off means players no longer stand on the falling block.
                BodyComponent.Enabled = false;
            }
            AudioManager.Singleton.PlaySound(FallSound);
            _log.Debug("{0} falls", Name);
        }

        private void SetIdle(BlockState state)
        {
            _state = state;
            _timer = 0f;
            _fallSpeed = 0f;
            // Restores what Gone hid, so the block shows again and is solid again.
            Animator.Visible = true;
            if (BodyComponent != null)
            {
                BodyComponent.Enabled = true;
            }
        }

        public override void Tick(float deltaTime)
        {
            switch (_state)
            {
                case BlockState.Idle:
                    if (IsPlayerStandingOn())
                    {
                        Crumble();
                    }
                    break;

                case BlockState.Crumbling:
                    _timer -= deltaTime;
                    // Shakes one pixel side to side while crumbling.
                    Position = _restPosition + Vector3.UnitX * (((int)(_timer * 30f) % 2 == 0) ? SHAKE_AMPLITUDE : -SHAKE_AMPLITUDE);
                    if (_timer <= 0f)
                    {
                        // Puts the block back on its rest spot, so it falls from there and not
                        // from a shake offset.
                        Position = _restPosition;
                        Fall();
                    }
                    break;

                case BlockState.Falling:
                    _fallSpeed = Math.Min(FALL_MAX_SPEED, _fallSpeed + FALL_ACCELERATION * deltaTime);
                    Position += Vector3.UnitY * _fallSpeed * deltaTime;
                    // Gone once its top has passed below the playfield bottom by the block's
                    // height. For example, a height of 540 and a box 32 tall give Y > 572.
                    if (Scene2d.Active != null && Position.Y > Scene2d.Active.PlayfieldSize.Y + CollisionBox.Height)
                    {
                        _state = BlockState.Gone;
                        _timer = RespawnDelay;
                        Animator.Visible = false;
                        if (RespawnDelay <= 0f)
                        {
                            // With a RespawnDelay of 0 or less, the fallen block is switched off
                            // for good.
                            Active = false;
                        }
                    }
                    break;

                case BlockState.Gone:
                    _timer -= deltaTime;
                    if (_timer <= 0f)
                    {
                        // Comes back at the placed position, not where it crumbled.
                        Position = InitialPosition;
                        SetIdle(BlockState.Idle);
                    }
                    break;
            }

            base.Tick(deltaTime);
        }

        /// <summary>A player whose feet are on (or just above) the block's top, over its width.</summary>
        private bool IsPlayerStandingOn()
        {
            Rectangle box = CollisionBox;
            box.Offset((int)Position.X, (int)Position.Y);
            // The zone reaches at least one pixel above the top. For example, DetectionLength 2
            // makes the zone start 2 px above the top and end 1 px inside it, 3 px tall.
            int reach = Math.Max(1, (int)Math.Ceiling(DetectionLength));
            return IsPlayerInZone(new Rectangle(box.X, box.Y - reach, box.Width, reach + 1));
        }

        /// <summary>Only a falling block hurts (what it lands on).</summary>
        public override int GetAttackBoxCount()
        {
            // Harmful only while falling, and only when DamageInfo is set.
            return _state == BlockState.Falling && DamageInfo != null ? 1 : 0;
        }

        public override Rectangle GetAttackBox(int index)
        {
            Rectangle box = CollisionBox;
            box.Offset((int)Position.X, (int)Position.Y);
            return box;
        }

        public override Rectangle GetSelectionZone()
        {
            // Selection uses the same world-space CollisionBox as the attack box, whatever the
            // state.
            return GetAttackBox(0);
        }
    }
}
