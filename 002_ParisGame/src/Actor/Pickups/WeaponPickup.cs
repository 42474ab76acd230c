/*
 * A pickup that carries one weapon and draws it through a WeaponRenderer instead of its own
 * Animator. Reset resolves the weapon from WeaponID, or from a random blacksmith ID.
 * StartBounceImpulse or StartDropImpulse launches it and starts it spinning, which also blocks
 * pickup for SPIN_PICKUP_DELAY. In the idle state the spin flips visibility and turns the sprite a
 * quarter turn in steps, until the ground or a playfield probe stops it. The landing then plays a
 * sound, offsets the sprite vertically from its draw origin and may give one small secondary
 * bounce. CompletePickup hands the weapon to the player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Game.Actor.Objects;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Recorder;
using Paris.Game.System;
using Paris.System.FSM;
using System;
using System.ComponentModel;

namespace Paris.Game.Actor.Pickups
{
    public sealed class WeaponPickup : Pickup, ICheckpointedObject
    {
        public const string DEFAULT_PROJECT_TEMPLATE = @"Objects\WeaponPickup";
        public const string BLACKSMITH_PROJECT_TEMPLATE = @"Objects\BlacksmithPickup";
        public const string APPEAR_PUFF_FX_PROJECT_TEMPLATE = @"FX\WeaponAppearPuffFX";
        public const string SPIN_VFX_PATH = @"2d\Animations\FX\WeaponSpin\WeaponSpin";

        /// <summary>
        /// Length in seconds of one spin step; each step toggles visibility, and every second step
        /// also turns the weapon a quarter turn.
        /// </summary>
        public const float SPIN_RATE = 0.04f;
        /// <summary>
        /// Seconds after a spin starts during which IsPickupDetectable reports false.
        /// </summary>
        public const float SPIN_PICKUP_DELAY = 0.15f;

        private const float BOUNCE_HORIZONTAL_SPEED_MIN = 50f;
        private const float BOUNCE_HORIZONTAL_SPEED_MAX = 160f;
        private const float BOUNCE_VERTICAL_SPEED = -200f;
        private const float BOUNCE_HORIZONTAL_AIR_ACCEL = 100f;
        private const float BOUNCE_REBOUNCE_SPEED_MULTIPLIER = 0.6f;

        private const float DROP_VERTICAL_SPEED = -250f;
        private const float DROP_HORIZONTAL_SPEED_MIN = 30f;
        /// <summary>
        /// Equal to the minimum, so drops always use the same horizontal bound.
        /// </summary>
        private const float DROP_HORIZONTAL_SPEED_MAX = 30f;

        /// <summary>
        /// Upward speed of the single extra hop given on landing while _canBounceOnGround is set.
        /// </summary>
        private const float SECONDARY_BOUNCE_VERTICAL_SPEED = -90f;

        /// <summary>
        /// The three checkpoint callbacks are empty, so checkpoint events leave a weapon pickup as
        /// it is.
        /// </summary>
        public void ResetCheckpoint() { }

        public void ActivatedCheckpoint(Checkpoint checkpoint) { }

        public void DeactivatedCheckpoint(Checkpoint checkpoint) { }

        #region Fields
        private WeaponID _weaponID = new WeaponID();
        private Weapon _weapon;
        private WeaponRenderer _weaponRenderer = new WeaponRenderer();
        private bool _spinning;
        private AnimatedObject2d _spinAnimator;
        private float _spinTimer;
        /// <summary>
        /// Toggled every SPIN_RATE during a spin; the weapon is only rotated on steps that make it
        /// visible.
        /// </summary>
        private bool _spinWeaponVisible;
        private bool _spinClockwise;
        /// <summary>
        /// Set to SPIN_PICKUP_DELAY when a spin starts and lowered on every idle update, so it can
        /// go below zero.
        /// </summary>
        private float _pickupDelay;
        /// <summary>
        /// Allows one secondary bounce on landing. The impulses set it, landing clears it, and more
        /// than 0.25 seconds off the ground sets it again.
        /// </summary>
        private bool _canBounceOnGround;
        #endregion

        #region Properties
        /// <summary>
        /// Assigning a weapon also gives it to the renderer, so drawing, attack boxes and flashing
        /// follow the new value.
        /// </summary>
        public Weapon Weapon
        {
            get { return _weapon; }
            set { _weapon = value; _weaponRenderer.Weapon = value; }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Starting Weapon ID")]
        public WeaponID WeaponID
        {
            get { return _weaponID; }
            // Outside the editor the new ID only takes effect at the next Reset, which builds the
            // Weapon from it.
            set
            {
                _weaponID = value;
                if (ContextManager.Singleton.EditorMode)
                {
                    OnWeaponIDChanged();
                }
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Sound played on hitting ground.")]
        public SoundID HitGroundSound { get; set; } = new SoundID("CollectableSwordHitsGround");

        /// <summary>
        /// When set, Reset replaces the placed WeaponID with a random blacksmith weapon ID each
        /// time.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Spawn a random blacksmith weapon.")]
        public bool SpawnBlacksmithWeapon { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Override the player's equipped weapon. Used for the tutorial")]
        public bool OverrideEquippedWeapon { get; set; }

        /// <summary>
        /// Idle flashing is turned off while the weapon spins.
        /// </summary>
        public override bool CanFlashDuringIdle => !_spinning && base.CanFlashDuringIdle;

        protected override Vector3 PickupVFXPosition => ParisMath.ToVector3(_weaponRenderer.GetCurrentFrameRect(true).Center);

        public override Rectangle BreakableDetectionBox => ParisMath.OffsetExt(ParisMath.InflateExt(CollisionBox, 0, 16), 0, 16);
        #endregion

        public override void Init()
        {
            base.Init();
            _spinAnimator = new AnimatedObject2d();
            _spinAnimator.AnimationSetPath = SPIN_VFX_PATH;
            _spinAnimator.Init();
            _weaponRenderer.Init();
        }

        /// <summary>
        /// A blacksmith pickup uses a fixed 12 by 12 box from 6 left and 10 above Position.
        /// Position (100, 50) gives the rectangle (94, 40, 12, 12).
        /// </summary>
        public override Rectangle GetSelectionZone()
        {
            if (SpawnBlacksmithWeapon)
            {
                return new Rectangle((int)Position.X - 6, (int)Position.Y - 10, 12, 12);
            }
            else
            {
                return base.GetSelectionZone();
            }
        }

        public override void Uninit()
        {
            base.Uninit();
            _weaponRenderer.Uninit();
        }

        /// <summary>
        /// In the editor, builds the weapon from the current ID and tints the placeholder sprite:
        /// white when the ID resolves, translucent red when it does not.
        /// </summary>
        public void OnWeaponIDChanged()
        {
            if (ContextManager.Singleton.EditorMode)
            {
                WeaponInfo info = WeaponID.GetWeaponInfo();
                if (info != null)
                {
                    Weapon = new Weapon(info);
                    Animator.AnimColor = Color.White;
                }
                else
                {
                    Animator.AnimColor = new Color(255, 127, 127, 160);
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            _weaponRenderer.Reset();
            _spinAnimator.Reset();
            _spinAnimator.Visible = false;
            _spinAnimator.Scale = _weaponRenderer.Scale;
            _spinning = false;
            _spinTimer = 0f;
            _spinWeaponVisible = true;
            _pickupDelay = 0f;
            _animationOffset = Vector3.Zero;
            _canBounceOnGround = false;

            if (BodyComponent != null)
            {
                // Only the X acceleration is replaced, so the body keeps its existing Y and Z
                // acceleration.
                BodyComponent.Displacement.Acceleration = new Vector3(BOUNCE_HORIZONTAL_AIR_ACCEL, BodyComponent.Displacement.Acceleration.Y, BodyComponent.Displacement.Acceleration.Z);
            }

            if (SpawnBlacksmithWeapon)
            {
                // Writes the field directly instead of the property, so the editor refresh comes
                // from the branch below rather than the setter.
                _weaponID = WeaponManager.Singleton.GetRandomBlacksmithWeaponID();
            }

            if (ContextManager.Singleton.EditorMode)
            {
                OnWeaponIDChanged();
            }
            else
            {
                // If the ID does not resolve, Weapon keeps whatever it held before, which is null
                // on first use.
                WeaponInfo info = WeaponID.GetWeaponInfo();
                if (info != null)
                {
                    Weapon = new Weapon(info);
                }
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _spinAnimator.Tick(deltaTime);
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            // Keeps the renderer on the body after physics has moved it; Render sets the same
            // position again before drawing.
            _weaponRenderer.Position2D = ParisMath.ToVector2(Position + _animationOffset);
        }

        public override void Render()
        {
            if (!_hiddenInBreakable && Weapon != null)
            {
                _weaponRenderer.Position2D = ParisMath.ToVector2(Position + _animationOffset);
                _weaponRenderer.Render(GetRenderPriority());
            }
            if (_spinning && _spinAnimator.Visible)
            {
                _spinAnimator.SetPosition(Position);
                _spinAnimator.Render();
            }
            // The pickup's own Animator is hidden before base.Render; the weapon renderer and spin
            // animation draw the pickup instead.
            Animator.Visible = false;
            base.Render();
        }

        protected override void RenderFlash(float priority)
        {
            _weaponRenderer.Render(Color.White, WeaponRenderMode.Flash, priority);
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            if (SpawnBlacksmithWeapon)
            {
                Renderer.Singleton.DrawTextAligned(0, Position2D, "?", Color.White, Color.Black, Renderer.Alignment.Center);
            }

            if ((ContextManager.Singleton.EditorOption & Paris.Engine.Context.EditorRenderOption.DebugInfo) != 0)
            {
                WeaponInfo info = WeaponID.GetWeaponInfo();
                if (info != null)
                {
                    Renderer.Singleton.DrawText(Renderer.Singleton.DebugFontID, new Vector2(Position.X, Position.Y), info.Name, Color.White, Color.Black);
                    Renderer.Singleton.DrawText(Renderer.Singleton.DebugFontID, new Vector2(Position.X, Position.Y - 10f), info.DamageType.ToString(), Color.White, Color.Black);
                }
            }
        }

        /// <summary>
        /// Answers only "WeaponType" with the weapon's damage type; every other property, or an ID
        /// that does not resolve, gives null without asking the base.
        /// </summary>
        public override object GetEditorProperty(string prop)
        {
            if (prop == "WeaponType")
            {
                WeaponInfo info = WeaponID.GetWeaponInfo();
                if (info != null) return info.DamageType;
            }

            return null;
        }

        /// <summary>
        /// Once a weapon is set, attack boxes come from the weapon renderer instead of the base
        /// pickup.
        /// </summary>
        public override int GetAttackBoxCount()
        {
            if (_weapon == null)
                return base.GetAttackBoxCount();
            else
                return _weaponRenderer.GetAttackBoxCount();
        }

        public override Rectangle GetAttackBox(int index)
        {
            if (_weapon == null)
                return base.GetAttackBox(index);
            else
                return _weaponRenderer.GetAttackBox(index);
        }

        /// <summary>
        /// No vulnerability boxes, so the pickup itself offers nothing to be hit.
        /// </summary>
        public override int GetVulnerabilityBoxCount()
        {
            return 0;
        }

        public override Rectangle GetVulnerabilityBox(int index)
        {
            return Rectangle.Empty;
        }

        /// <summary>
        /// Not detectable until the post-spin delay has run out, even if the base would allow it.
        /// </summary>
        public override bool IsPickupDetectable(Player player)
        {
            return _pickupDelay <= 0f && base.IsPickupDetectable(player);
        }

        public override bool CanPickup(Player player)
        {
            if (_weapon == null)
            {
                return false;
            }
            return player.CanAddWeapon(_weapon);
        }

        /// <summary>
        /// OverrideEquippedWeapon tells AddWeapon whether the new weapon replaces the one the
        /// player has equipped.
        /// </summary>
        public override void CompletePickup()
        {
            if (_targetPlayer != null)
            {
                _targetPlayer.AddWeapon(Weapon, OverrideEquippedWeapon);
            }

            base.CompletePickup();
        }

        /// <summary>
        /// Throws the pickup away from the hit, spinning clockwise when direction.X is negative.
        /// Outside the recorder, a zero direction picks a random side, and the speed is a random 50
        /// to 160 on that side with -200 vertical. For example, direction (-3, 0, 0) and a draw of
        /// 100 give speed (-100, -200, 0). Under the recorder the horizontal speed is a fixed 105
        /// with no random draw, so a zero direction gives 0.
        /// </summary>
        public void StartBounceImpulse(Vector3 direction)
        {
            StartSpinning(direction.X < 0);
            if (RecorderManager.Singleton.RecorderMode == RecorderManager.RecorderModeType.None)
            {
                if (direction.LengthSquared() <= 0)
                {
                    direction = new Vector3(ParisMath.GetRandom() < 0.5 ? -1 : 1, 0f, 0f);
                }
                BodyComponent.Displacement.Speed = new Vector3(ParisMath.GetRandom(BOUNCE_HORIZONTAL_SPEED_MIN, BOUNCE_HORIZONTAL_SPEED_MAX) * Math.Sign(direction.X), BOUNCE_VERTICAL_SPEED, 0f);
            }
            else
            {
                BodyComponent.Displacement.Speed = new Vector3(105f * Math.Sign(direction.X), BOUNCE_VERTICAL_SPEED, 0f);
            }
            _canBounceOnGround = true;
        }

        /// <summary>
        /// Pops the pickup upward at -250 with a counter-clockwise spin. Outside the recorder the
        /// horizontal direction is random; under it the drop goes straight up.
        /// </summary>
        public void StartDropImpulse()
        {
            StartSpinning(false);
            if (RecorderManager.Singleton.RecorderMode == RecorderManager.RecorderModeType.None)
            {
                float direction = ParisMath.GetRandom() < 0.5 ? -1 : 1;
                BodyComponent.Displacement.Speed = new Vector3(ParisMath.GetRandom(DROP_HORIZONTAL_SPEED_MIN, DROP_HORIZONTAL_SPEED_MAX) * Math.Sign(direction), DROP_VERTICAL_SPEED, 0f);
            }
            else
            {
                BodyComponent.Displacement.Speed = new Vector3(0, DROP_VERTICAL_SPEED, 0f);
            }
            _canBounceOnGround = true;
        }

        public void StartSpinning(bool clockwise)
        {
            // The guard keeps a second impulse from restarting the animation, timer, direction or
            // pickup delay of a spin already running.
            if (_spinning == false)
            {
                _spinning = true;
                _spinAnimator.Visible = true;
                _spinAnimator.Replay();
                _spinTimer = SPIN_RATE;
                _spinClockwise = clockwise;
                _pickupDelay = SPIN_PICKUP_DELAY;
            }
        }

        public void StopSpinning()
        {
            _spinning = false;
            _spinAnimator.Visible = false;
            // Cut and pierce weapons come to rest rotated half a turn, so the blade lies the
            // other way.
            if (_weapon != null && (_weapon.Info.DamageType == WeaponType.Cut || _weapon.Info.DamageType == WeaponType.Pierce))
            {
                _weaponRenderer.Rotation = ParisMath.PI;
            }
            else
            {
                _weaponRenderer.Rotation = 0f;
            }
            // The spin may have left the renderer hidden, so it is shown again whatever rotation
            // it ends with.
            _weaponRenderer.Visible = true;
        }

        /// <summary>
        /// Sets the vertical draw offset from the sprite's origin and height, chosen by which way
        /// the current rotation faces. With height 40 and origin Y 10, a facing with negative X
        /// gives -10 and any other gives -30. It does nothing if the renderer has no draw
        /// arguments.
        /// </summary>
        private void AdjustWeaponOffsetOnGround()
        {
            Vector2 facing = ParisMath.Vector2FromAngle(_weaponRenderer.Rotation);
            float depth;
            Texture2D texture;
            Rectangle sourceRectangle;
            Vector2 origin;
            SpriteEffects effect;
            if (_weaponRenderer.GetDrawArguments(WeaponRenderMode.Normal, out depth, out texture, out sourceRectangle, out origin, out effect))
            {
                _animationOffset.Y = facing.X < 0 ? -origin.Y : (-sourceRectangle.Height + origin.Y);
            }
        }

        #region State Machine
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                // Leaving the idle state in mid-spin stops the spin and, when a target player
                // exists, drops the pickup to the top of that player's collision box.
                case FSM.StateStep.Leave:
                    if (_spinning)
                    {
                        StopSpinning();
                        if(_targetPlayer != null)
                            Position = ParisMath.WithY(Position, _targetPlayer.BodyComponent.GetCollisionAtWorldPos().Top);
                    }
                    _weaponRenderer.Visible = true;
                    break;
                case FSM.StateStep.Update:
                    _pickupDelay -= deltaTime;
                    UpdateGroundDetection(deltaTime);
                    // On landing the speed is zeroed first; the secondary bounce then sets only Y
                    // to -90, so the hop goes straight up.
                    if (IsOnGround)
                    {
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        if (_spinning)
                        {
                            AudioManager.Singleton.PlaySound(HitGroundSound);
                            StopSpinning();
                        }
                        if (_weapon != null)
                        {
                            AdjustWeaponOffsetOnGround();
                            if (_canBounceOnGround)
                            {
                                BodyComponent.Displacement.Speed = ParisMath.WithY(BodyComponent.Displacement.Speed, SECONDARY_BOUNCE_VERTICAL_SPEED);
                                _canBounceOnGround = false;
                            }
                        }
                    }
                    else
                    {
                        if (_timeOffGround > 0.25f)
                        {
                            _canBounceOnGround = true;
                        }
                        if (_spinning)
                        {
                            _animationOffset.Y = 0f;
                            _spinAnimator.Visible = true;
                            _spinTimer -= deltaTime;
                            // The loop catches up on long frames. From 0.04, a 0.1 second frame
                            // gives -0.06, then -0.02, then 0.02, so visibility toggles twice and
                            // the timer keeps the remainder.
                            while (_spinTimer <= 0d)
                            {
                                _spinTimer += SPIN_RATE;
                                _spinWeaponVisible = !_spinWeaponVisible;
                                _weaponRenderer.Visible = _spinWeaponVisible;
                                if(_spinWeaponVisible)
                                {
                                    _weaponRenderer.Rotation += (_spinClockwise ? -1 : 1) * ParisMath.PI / 2;
                                }
                            }
                            // The probe is the body box stretched down by the blade height, so the
                            // spin stops once the blade would touch the playfield, before the body
                            // itself reaches the ground.
                            Rectangle futureCol = BodyComponent.GetCollisionAtWorldPos();
                            futureCol.Height += _weaponRenderer.BladeHeight;
                            Vector2 floorPos;
                            if(Scene2d.Active.CollisionManager.IsRectCollidingWithPlayfield(futureCol, BodyComponent.CollideWithTiles, true, true, out floorPos))
                            {
                                AudioManager.Singleton.PlaySound(HitGroundSound);
                                StopSpinning();
                                AdjustWeaponOffsetOnGround();
                            }
                        }
                    }
                    break;
            }
        }
        #endregion
    }
}
