/*
 * Flies a thrown player weapon and decides what becomes of it. Throw builds damage from the
 * weapon's stats and orients the sprite, while a separate WeaponRenderer draws the weapon and
 * supplies attack boxes, its position re-synced after each tick and before rendering. Hitting a
 * target calls Break, which starts a blink countdown that StateDead runs down before marking the
 * projectile dead. Hitting a wall with nothing ahead, reaching the time limit, or staying off
 * screen too long instead drops the weapon as a pooled WeaponPickup and deactivates the
 * projectile.
 */
using System;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor.Pickups;
using Paris.Game.Combat;
using Paris.Game.Recorder;
using Paris.System.FSM;

namespace Paris.Game.Actor.Projectiles
{
    public sealed class WeaponProjectile : Projectile
    {
        /// <summary>
        /// new hides the inherited template path so this class spawns from its own template.
        /// </summary>
        public new const string PROJECT_TEMPLATE = "Projectiles\\WeaponProjectile";
        /// <summary>
        /// Seconds the broken weapon blinks before it is marked dead; StateIdle also reuses it as
        /// the off-screen grace period.
        /// </summary>
        const float HIT_BLINK_DURATION = 0.15f;
        /// <summary>
        /// Visibility flips every 0.02 s, so one on/off cycle lasts 0.04 s and the 0.15 s blink
        /// shows about four cycles.
        /// </summary>
        const float HIT_BLINK_INTERVAL = 0.02f;

        private Weapon _weapon;
        private float _hitBlinkTimer;
        private float _timeOffScreen;
        WeaponRenderer _weaponRenderer = new WeaponRenderer();

        /// <summary>
        /// The setter keeps the renderer's weapon in step, so assign through the property rather
        /// than the field.
        /// </summary>
        public Weapon Weapon { get { return _weapon; } set { _weapon = value; _weaponRenderer.Weapon = value; } }
        public override bool HorizontalFlipped { get { return base.HorizontalFlipped; } set { base.HorizontalFlipped = value; _weaponRenderer.HorizontalFlipped = value; } }
        public Paladin Owner { get; set; }

        /// <summary>
        /// Off-screen cleanup is done by the timer in StateIdle instead of by scene bounds.
        /// </summary>
        protected override bool ShouldDestroyOutsideScene => false;

        public bool IsInHitFreeze { get { return false; } }

        public override void Init()
        {
            base.Init();

            // ensure pickup pool is filled
            GameObjectPoolManager.Singleton.AddPool("Objects\\WeaponPickup", 1);
            Owner = null;
        }

        public override void Reset()
        {
            base.Reset();

            if (BodyComponent != null)
                BodyComponent.CollideWithTiles = PlayfieldFlag.Ground | PlayfieldFlag.OneWayFlipped | PlayfieldFlag.FallThruOnBackground | PlayfieldFlag.HalfTile;
            SetupPlayerProjectile();
            _hitBlinkTimer = 0;
            _timeOffScreen = 0;

            // Damage stays null until Throw, so a reset projectile hurts nothing; Owner must be
            // set again before Break, which calls into it.
            _damageInfo = null;
            Owner = null;
        }

        public override void Throw(Vector3 acceleration, Vector3 speed, Vector3 maxSpeed)
        {
            base.Throw(acceleration, speed, maxSpeed);
            AudioManager.Singleton.PlaySound(Weapon.Info.ThrowSound);
            Animator.Rotation = MathHelper.PiOver2;
            // Flip follows the sign of the max X speed, and the overridden property passes it on
            // to the renderer.
            HorizontalFlipped = maxSpeed.X < 0;
            _weaponRenderer.Rotation = (float)Animator.Rotation;
            _weaponRenderer.Position2D = ParisMath.ToVector2(Position + AnimationOffset);

            float boostedPower = 1f;
            GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.ThrowPower, ref boostedPower);
            // Thrown damage is base damage times ThrownDamageModifier times the ThrowPower key
            // value, which stays 1 if HasKey leaves it untouched: 10 × 1.5 × 1 = 15.
            _damageInfo = new DamageInfoEx(this, Weapon.Info.Damage * Weapon.Info.ThrownDamageModifier * boostedPower, Weapon.Info.DamageType);
        }

        public void Break()
        {
            // StateDead counts this timer down; clearing damage keeps the weapon from hitting
            // again while it blinks.
            _hitBlinkTimer = HIT_BLINK_DURATION;
            BodyComponent.Displacement.ResetSpeed();
            _damageInfo = null;

            _weapon.Break(Owner, Position2D, Weapon.WeaponBreakType.Thrown, true);
            Owner.OnWeaponBreak(_weapon);
        }

        private void SpawnWeaponDrop(bool bounced)
        {
            Vector3 weaponDropPos = Position;
            // A bounced drop is nudged 4 units against the facing direction, back from the wall it
            // struck.
            if (bounced) weaponDropPos.X += (IsFacingRight ? -1 : 1) * 4;
            WeaponPickup pickup = (WeaponPickup)(GameObjectPoolManager.Singleton.SpawnObject("Objects\\WeaponPickup", weaponDropPos, true, true));
            Vector2 spawnCollisionCorrection = Vector2.Zero;
            if (pickup.BodyComponent.CheckCollidingWithPlayfield(out spawnCollisionCorrection))
            {
                // Pushes the pickup out of the playfield by the reported correction plus one unit
                // on each nonzero axis: a correction of (-3, 0) moves it by (-4, 0).
                pickup.Position += new Vector3(spawnCollisionCorrection.X + Math.Sign(spawnCollisionCorrection.X), spawnCollisionCorrection.Y + Math.Sign(spawnCollisionCorrection.Y), 0);
            }
            pickup.Weapon = Weapon;
            if (bounced)
            {
                pickup.StartBounceImpulse(-ThrowDir);
            }
            else
            {
                float scl = 1.0f;
                // The random speed scale is drawn only outside recorder modes; while recording or
                // playing back the pickup keeps its spawn speed.
                if (RecorderManager.Singleton.RecorderMode == RecorderManager.RecorderModeType.None)
                {
                    scl = ParisMath.GetRandom(0.4f, 1.2f);

                }
               
                Vector3 speed = pickup.BodyComponent.Displacement.Speed * scl;
                pickup.BodyComponent.Displacement.Speed = speed;
                pickup.StartSpinning(speed.X > 0);
            }
            // Deactivating hands the weapon over to the pickup; the projectile stops here.
            Active = false;
        }

        protected override void OnTimeLimit()
        {
            base.OnTimeLimit();

            SpawnWeaponDrop(false);
        }

        protected override void OnHitWall()
        {
            bool hitValidWall = false;
            // do another raycast from the center of the weapon in the direction that it's going to detect walls
            // if we don't do this, hitting the end of a wall curve can result in the weapon overshooting the curve and and hitting the floor behind it, making it fall off
            Rectangle collision = BodyComponent.GetCollisionAtWorldPos();
            // Casts from the top, center and bottom of the collision box; default shares the
            // center case so every index gets a start point.
            for (int i = 0; i < 3; ++i)
            {
                Vector2 rayCastStart;
                switch (i)
                {
                    case 0:
                        // top
                        rayCastStart = new Vector2(collision.Center.X, collision.Top);
                        break;
                    default:
                    case 1:
                        rayCastStart = ParisMath.ToVector2(collision.Center);
                        break;
                    case 2:
                        rayCastStart = new Vector2(collision.Center.X, collision.Bottom);
                        break;
                }
                // Each ray reaches 0.05 times the current speed ahead: at a speed of (300, 0) that
                // is 15 units.
                Vector2 rayCastEnd = rayCastStart + ParisMath.ToVector2(BodyComponent.Displacement.Speed) * 0.05f;
                GetAttackBoxDefaultType();
                // The cast looks only for player and enemy bodies, not tiles; the first hit ends
                // the loop and skips both the drop and base.OnHitWall.
                if (RaycastAttack(new RayCastInfo(rayCastStart, rayCastEnd, DirectionTests.All, PlayfieldFlag.None, CollisionFlag.PlayerBody | CollisionFlag.EnemyBody)) == true)
                {
                    hitValidWall = true;
                    break;
                }
            }
            if (!hitValidWall)
            {
                // nothing in front of the weapon stopped it, so drop it as a pickup
                SpawnWeaponDrop(true);
                base.OnHitWall();
            }
        }

        protected override void OnHitTarget(AttackResult attackResult)
        {
            // Break runs first, so damage is already cleared and the blink timer set when the base
            // handles the hit.
            Break();
            base.OnHitTarget(attackResult);
        }

        #region IAttackable Implementation

        public override int GetAttackBoxCount()
        {
            // With a weapon the boxes come from the weapon renderer, matching the drawn weapon;
            // without one the base boxes are used.
            if (_weapon == null)
                return base.GetAttackBoxCount();
            return _weaponRenderer.GetAttackBoxCount();
        }

        public override Rectangle GetAttackBox(int index)
        {
            if (_weapon == null)
                return base.GetAttackBox(index);
            return _weaponRenderer.GetAttackBox(index);
        }

        public override int GetVulnerabilityBoxCount()
        {
            return 0;
        }

        public override Rectangle GetVulnerabilityBox(int index)
        {
            return Rectangle.Empty;
        }

        #endregion

        #region GameObject implementation

        public override float GetRenderPriority()
        {
            if (_fsm.IsInState((byte)States.Dead))
                return 0;
            return base.GetRenderPriority();
        }

        public override void Render()
        {
            // Hiding the animator each frame leaves the weapon renderer as the only drawing of the
            // weapon; base.Render still runs after it.
            Animator.Visible = false;
            _weaponRenderer.Position2D = ParisMath.ToVector2(Position + AnimationOffset);
            _weaponRenderer.Render(GetRenderPriority());
            base.Render();
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            // Re-syncs the renderer to where the body ended up after this tick's movement.
            _weaponRenderer.Position2D = ParisMath.ToVector2(Position + AnimationOffset);
        }
        #endregion

        #region FSM

        public override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    break;
                case FSM.StateStep.Tick:
                    if (!IsVisibleOnScreen)
                    {
                        _timeOffScreen += deltaTime;
                        // Needs continuous time off screen: at 60 ticks per second about nine or
                        // ten ticks pass 0.15 s, and any visible tick restarts the count.
                        if (_timeOffScreen > HIT_BLINK_DURATION)
                        {
                            OnTimeLimit();
                            return;
                        }
                    }
                    else
                    {
                        _timeOffScreen = 0;
                    }
                    break;
                case FSM.StateStep.Render:
                case FSM.StateStep.Exit:
                case FSM.StateStep.Cleanup:
                    break;
            }
        }

        public override void StateDisappear(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDisappear(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _damageInfo = null;
                    break;
                case FSM.StateStep.Tick:
                case FSM.StateStep.Render:
                case FSM.StateStep.Exit:
                case FSM.StateStep.Cleanup:
                    break;
            }
        }

        public override void StateDead(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDead(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _damageInfo = null;
                    break;
                case FSM.StateStep.Tick:
                    if (!IsInHitFreeze)
                    {
                        _hitBlinkTimer -= deltaTime;
                        // Visible while the timer's remainder over 0.04 is under 0.02: at 0.13 s
                        // the remainder is 0.01 (shown), at 0.11 s it is 0.03 (hidden).
                        _weaponRenderer.Visible = (_hitBlinkTimer % (HIT_BLINK_INTERVAL * 2)) < HIT_BLINK_INTERVAL;
                        if (_hitBlinkTimer <= 0)
                        {
                            // If Break never set the timer it is 0 from Reset, so the first tick
                            // here ends the state.
                            _dead = true;
                            _weapon = null;
                        }
                    }
                    break;
                case FSM.StateStep.Render:
                case FSM.StateStep.Exit:
                case FSM.StateStep.Cleanup:
                    break;
            }
        }
        #endregion
    }
}
