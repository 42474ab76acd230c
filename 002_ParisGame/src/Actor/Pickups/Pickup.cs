/*
 * Base behaviour for collectible items, built on a two-state machine. Idle applies optional
 * gravity and flashes on a cycle; when a controlled player touches a pickup it cannot take, it
 * plays a denied sound and shakes, and when the player can take it, Idle moves to Collected.
 * Collected spawns a pooled pickup effect, freezes the body and plays the pickup sound, then calls
 * CompletePickup after a short flash. CompletePickup is the hook subclasses extend, and the base
 * version deactivates the object. On reset, non-pooled pickups that start overlapping a breakable
 * hide inside it, skip ticking and rendering, and wait for ReleaseFromBreakable to drop them back
 * out.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor.Breakables;
using Paris.System.FSM;
using System;
using System.ComponentModel;

namespace Paris.Game.Actor.Pickups
{
    public class Pickup : Actor2d
    {
        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        protected enum States
        {
            Idle,
            Collected,
        }

        public const string ITEM_PICKUP_FX_PROJECT = @"FX\ItemPickupFX";

        /// <summary>
        /// Idle flash cycle: every 4 s the pickup flashes for a 0.016 s window at the start of the
        /// cycle and again at 0.1 s.
        /// </summary>
        private const float FLASH_IDLE_DELAY = 4f;
        private const float FLASH_IDLE_DURATION = 0.016f;
        private const float FLASH_IDLE_REPEAT_DELAY = 0.1f;
        private const float FLASH_COLLECT_DURATION = 0.1f;
        /// <summary>
        /// During the 0.5 s shake, the X offset is sin(timer * 30) times an amplitude that falls
        /// linearly from 3 to 0 as the timer runs down.
        /// </summary>
        private const float SHAKE_DURATION = 0.5f;
        private const float SHAKE_SPEED = 30f;
        private const float SHAKE_INTENSITY = 3f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Zone where this pickup can be collected. Leave empty to use collision zone as pickup zone.")]
        public Rectangle ClassPickupZone { get; set; } = Rectangle.Empty;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("Sound played on pickup.")]
        public SoundID PickupSound { get; set; } = new SoundID();
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("Sound played on failure to pickup.")]
        public SoundID PickupDeniedSound { get; set; } = new SoundID("SquireTouchWeapon");
            
        [GameObjectAttributes()]
        [Category("Instance")]
        [Description("Whether this pickup will try to detect breakables and possibly be put inside (hidden + linked to it) or not.")]
        public bool CanBePutInsideBreakable { get; set; } = true;
                
        [GameObjectAttributes()]
        [Category("Instance")]
        [Description("Whether this pickup is affected by gravity (falls down onto the nearest collision) or not.")]
        public bool UseGravity { get; set; } = true;

        public virtual bool CanFlashDuringIdle => true;

        /// <summary>
        /// Set when the denied shake starts and cleared only after no player overlaps and the shake
        /// has ended, so one continuous contact gives one shake and one sound.
        /// </summary>
        private bool _shook = false;
        private float _shakeTimer = 0f;
        private float _flashIdleTimer = 0f;
        /// <summary>
        /// Chosen by Idle; subclasses read it in CompletePickup, and OnSuspendScene uses it to
        /// finish a collection still in its flash.
        /// </summary>
        protected Player _targetPlayer = null;
        protected Vector3 _animationOffset = Vector3.Zero;
        protected bool _hiddenInBreakable = false;

        public override Vector3 AnimationOffset => _animationOffset;
        public bool StageClearedOnPickup { get; set; } = false;// si true, envoie un message de stage cleared a tous quand ramasse

        /// <summary>
        /// Only the width is tested, so a zone with zero width but nonzero height still falls back
        /// to CollisionBox.
        /// </summary>
        protected Rectangle PickupZone => ClassPickupZone.Width == 0 ? CollisionBox : ClassPickupZone;
        public override bool ShouldTick => base.ShouldTick && !_hiddenInBreakable;
        /// <summary>
        /// Each axis longer than 4 is inflated by -2, and shorter axes by 0; this box is used only
        /// for the start-of-stage breakable overlap test.
        /// </summary>
        public virtual Rectangle BreakableDetectionBox => CollisionBox.InflateExt(CollisionBox.Width > 4 ? -2 : 0, CollisionBox.Height > 4 ? -2 : 0);
        public bool IsHiddenInBreakable => _hiddenInBreakable;
        public bool PickupDisabled { get; set; } = false; // si true = non ramassable

        protected virtual Vector3 PickupVFXPosition => Animator.GetCurrentFrameRect().Center.ToVector3();

        public override void Init()
        {
            base.Init();
            // Registers the pool of 8 pickup-effect objects that StateCollected spawns from.
            GameObjectPoolManager.Singleton.AddPool(ITEM_PICKUP_FX_PROJECT, 8);
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        public override void Reset()
        {
            base.Reset();

            PickupDisabled = false;
            // Cleared before detection below, so a reused pickup hides again only if it still
            // starts inside a breakable.
            _hiddenInBreakable = false;

            // Pooled instances skip breakable detection, so only non-pooled pickups can start
            // hidden.
            if (!PoolObject)
                DetectStartInsideBreakable();

            _shook = false;
            _shakeTimer = 0f;
            _animationOffset = Vector3.Zero;
            _flashIdleTimer = 0f;
            _targetPlayer = null;
            StageClearedOnPickup = false;

            if (BodyComponent != null)
            {
                // With gravity, Y acceleration is 900 and Y speed is capped at 480; without it,
                // both are zero and the body does not move.
                BodyComponent.Displacement.Acceleration = new Vector3(0, UseGravity ? 900f : 0, 0);
                BodyComponent.Displacement.MaxSpeed = new Vector3(0, UseGravity ? 480f : 0, 0);
                BodyComponent.CollideWithTiles = PlayfieldFlag.SolidPlayer | PlayfieldFlag.AlwaysCollideFromAbove | PlayfieldFlag.AlwaysCollideFromBelow;
            }

            _fsm.SetState((byte)States.Idle);
        }

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateIdle));
            _fsm.AddState(new FSM.State(StateCollected));
        }

        public override void OnSuspendScene()
        {
            base.OnSuspendScene();

            // Do not reset to initial position if inactive.
            if (!Active)
                return;

            // A player already chosen but still in the collect flash gets the pickup completed
            // now, so its effect is not lost when the scene suspends.
            if (_targetPlayer != null)
                CompletePickup();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
        }
        
        public override float GetRenderPriority()
        {
            // While shaking or collected, priority 0 is returned instead of the base value.
            return _shakeTimer <= 0f && !_fsm.IsInState((byte)States.Collected) ? base.GetRenderPriority() : 0f;
        }

        protected bool ShouldRenderFlash()
        {
            if (_fsm.IsInState((byte)States.Collected))
                return true;

            if (CanFlashDuringIdle)
            {
                // Example: at timer 8.05 the cycle time is 0.05, outside both [0, 0.016) and [0.1,
                // 0.116), so there is no flash; at 8.105 it flashes.
                float oneCycleFlashTime = _flashIdleTimer % FLASH_IDLE_DELAY;
                return (0f <= oneCycleFlashTime && oneCycleFlashTime < FLASH_IDLE_DURATION) || (FLASH_IDLE_REPEAT_DELAY <= oneCycleFlashTime && oneCycleFlashTime < FLASH_IDLE_REPEAT_DELAY + FLASH_IDLE_DURATION);
            }

            return false;
        }

        public override void Render()
        {
            // Hidden pickups draw nothing, not even the flash.
            if (_hiddenInBreakable)
                return;

            base.Render();

            // The editor shows the plain sprite without the flash overlay.
            if (ContextManager.Singleton.EditorMode)
                return;

            if (ShouldRenderFlash())
                RenderFlash(0f);
        }

        protected virtual void RenderFlash(float priority)
        {
            // Redraws the current animation frame with Color.White over the normal render.
            Animator.Render(priority, Animator.CurrentAnimationID, Animator.CurrentFrameID, 1, Color.White);
        }

        public virtual bool IsPickupDetectable(Player player)
        {
            return !_hiddenInBreakable;
        }

        /// <summary>
        /// Both base checks only reject hidden pickups. Subclasses add conditions here, and when a
        /// player is detected but this returns false, Idle plays the denied shake instead of
        /// collecting.
        /// </summary>
        public virtual bool CanPickup(Player player)
        {
            return !_hiddenInBreakable;
        }

        public virtual void CompletePickup()
        {
            _log.Info("Picked up: {0}", string.IsNullOrEmpty(Name) ? GetType().Name : Name);
            if (StageClearedOnPickup)
                SendMessageAll(GameMessageType.WeaponOutroTransition, null);
            // Once Active is false, OnSuspendScene returns early for this pickup.
            Active = false;
        }

        // Rules :
        // Only detect inside breakable at the beginning of stage
        // If in the pickup zone, detected as starting inside a breakable, then we "HideInBreakable"
        private void DetectStartInsideBreakable()
        {
            if (!CanBePutInsideBreakable || ContextManager.Singleton.EditorMode)
                return;

            bool detectBreakable = false;
            // First pass: only the pickup's Position point, tested against each breakable's box at
            // its initial position grown by 1, decides whether any hiding happens.
            foreach(var breakable in Scene2d.Active.GetGameObjectsOfType<Breakable>())
            {
                Rectangle breakableBox = breakable.CollisionBox.OffsetExt(breakable.InitialPosition).InflateExt(1, 1);

                if (breakableBox.Contains(Position))
                {
                    detectBreakable = true;
                    break;
                }
            }

            if (!detectBreakable)
                return;

            // Second pass: the shrunk detection box at the pickup's initial position is tested
            // against unpadded breakable boxes, and the pickup is added to every breakable it
            // overlaps, not only the first.
            Rectangle collisionOffsetedBox = BreakableDetectionBox.OffsetExt(InitialPosition);
            foreach (var breakable in Scene2d.Active.GetGameObjectsOfType<Breakable>())
            {
                Rectangle breakableOffsetedBox = breakable.CollisionBox.OffsetExt(breakable.InitialPosition);

                if (breakableOffsetedBox.Intersects(collisionOffsetedBox))
                {
                    HideInBreakable(breakable);
                }
            }
        }

        public virtual void HideInBreakable(Breakable breakable)
        {
            _hiddenInBreakable = true;
            breakable.AddPickup(this);
            // The body stays disabled until ReleaseFromBreakable re-enables it.
            BodyComponent.Enabled = false;
            Scene2d.Active.CollisionManager.InvalidateGameObject(this);
            Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
        }

        public virtual void ReleaseFromBreakable(Breakable breakable)
        {
            _hiddenInBreakable = false;
            // Actor collision is removed on release; Idle restores it once the pickup's box no
            // longer touches solid ground.
            BodyComponent.CollisionMask &= ~CollisionFlag.Actor; // Removes actor collision mask
            BodyComponent.Enabled = true;
            Rectangle rect = breakable.BodyComponent.GetCollisionAtWorldPos();
            // Placed at the bottom centre of the breakable's world collision box.
            Position = new Vector3(rect.Center.X, rect.Bottom, 0);
            Scene2d.Active.CollisionManager.InvalidateGameObject(this);
            Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
        }

        protected virtual void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Tick:
                    // Runs for the whole Idle stay; ShouldRenderFlash takes it modulo the 4 s
                    // cycle.
                    _flashIdleTimer += deltaTime;

                    if (_shakeTimer > 0f)
                    {
                        _shakeTimer -= deltaTime;
                        // Example: with 0.25 s left, the amplitude is 1.5 and the X offset is
                        // sin(7.5) * 1.5.
                        float sinIntensity = (float)ParisMath.Lerp(0, SHAKE_INTENSITY, _shakeTimer / SHAKE_DURATION);
                        _animationOffset = new Vector3((float)Math.Sin(_shakeTimer * SHAKE_SPEED) * sinIntensity, _animationOffset.Y, 0);

                        // Snaps the X offset to zero so no shake offset is left after the last
                        // step.
                        if (_shakeTimer <= 0f)
                        {
                            _shakeTimer = 0f;
                            _animationOffset.X = 0f;
                        }
                    }

                    // Pairs with ReleaseFromBreakable, which clears the Actor flag.
                    if (!_hiddenInBreakable && (BodyComponent.CollisionMask & CollisionFlag.Actor) == 0)
                    {
                        Vector2 collisionNormal;
                        if (!Scene2d.Active.CollisionManager.IsRectCollidingWithPlayfield(CollisionBox.OffsetExt(this), PlayfieldFlag.SolidGround, true, true, out collisionNormal))
                            BodyComponent.CollisionMask |= CollisionFlag.Actor;
                    }

                    bool detected = false;
                    if (!PickupDisabled)
                    {
                        // The loop has no break, so if several players qualify in one tick, the
                        // last one checked becomes _targetPlayer.
                        foreach (var player in Scene2d.Active.GetGameObjectsOfType<Player>())
                        {
                            if (player.HasControl && player.BodyComponent != null && IsPickupDetectable(player))
                            {
                                Rectangle collisionBox = player.BodyComponent.GetCollisionAtWorldPos();
                                if (collisionBox.Intersects(PickupZone.OffsetExt(this)))
                                {
                                    detected = true;

                                    if (CanPickup(player))
                                    {
                                        _targetPlayer = player;
                                        _fsm.ChangeState((byte)States.Collected);
                                    }
                                    else if (!_shook)
                                    {
                                        // Guarded by _shook, so the sound and shake start once per
                                        // contact.
                                        AudioManager.Singleton.PlaySound(PickupDeniedSound);
                                        _shakeTimer = SHAKE_DURATION;
                                        _shook = true;
                                    }
                                }
                            }
                        }
                            

                        // If we stopped colliding, the pickup may shake again next time
                        if (!detected && _shakeTimer <= 0f)
                            _shook = false;
                    }
                    break;

                case FSM.StateStep.Leave:
                    // Leaving Idle clears the flash cycle and any shake, so the collected flash
                    // starts with no leftover offset.
                    _flashIdleTimer = 0f;
                    _shakeTimer = 0f;
                    _animationOffset = Vector3.Zero;
                    break;
            }
        }
        
        protected virtual void StateCollected(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // _localTimer times the collect flash shown by ShouldRenderFlash.
                    _localTimer = 0f;
                    GameObjectPoolManager.Singleton.SpawnObject(ITEM_PICKUP_FX_PROJECT, PickupVFXPosition, true, true);
                    // Zeroing motion and tile collision keeps the pickup where it was taken during
                    // the flash.
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                    AudioManager.Singleton.PlaySound(PickupSound);
                    break;

                case FSM.StateStep.Tick:
                    _localTimer += deltaTime;
                    // Once 0.1 s has passed, CompletePickup runs; the base version deactivates the
                    // object.
                    if (_localTimer >= FLASH_COLLECT_DURATION)
                        CompletePickup();

                    break;
            }
        }
    }
}
