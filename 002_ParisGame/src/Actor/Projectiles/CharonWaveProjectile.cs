/*
 * Two projectiles that wobble their sprites with a sine offset. The wave bobs vertically and
 * sweeps along players it overlaps. It tracks them in a list using a tight box to add them and an
 * enlarged box to drop them, sets their passive playfield speed to its own horizontal speed, and
 * damages them when they are pressed against the playfield on X. It also starts the scene's boat
 * bobbing once per life. The soul-rain projectile only sways sideways.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Game.Actor.Platforms;
using Paris.Game.Combat;
using Paris.Game.System;
using Paris.System.FSM;
using Microsoft.Xna.Framework;

namespace Paris.Game.Actor.Projectiles {
    public class CharonWaveProjectile : EnemyProjectile {
        #region Settings

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("Intensity of the oscillating wave motion (the distance in pixels for the wave to sweep)")]
        public float WaveIntensity { get; set; } = 3f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("The rate for the wave to oscillate back and forth.")]
        public float WaveSpeed { get; set; } = 3f;

        /// <summary>
        /// The wave is not destroyed for leaving the scene.
        /// </summary>
        protected override bool ShouldDestroyOutsideScene => false;
        
        #endregion


        public override void Init() {
            base.Init();
            // The target list is cleared on init, uninit and reset, so a pooled wave never carries
            // players over from a previous life.
            _waveTargets.Clear();
        }

        public override void Uninit() {
            base.Uninit();
            _waveTargets.Clear();
            _boat = null;
        }

        #region Behaviors

        public override void Reset() {
            base.Reset();
            _waveTargets.Clear();
            // Zeroes the damage carried in _damageInfo. Player damage comes from the ApplyAttack
            // call in the idle update, which builds its own DamageInfoEx from Damage.
            _damageInfo.Damage = 0f;
            // Takes the first CharonBoat in the active scene, or null if there is none. This is
            // looked up again on every reset.
            _boat = Scene2d.Active.GetGameObjectsOfType<CharonBoat>().FirstOrDefault();
            _hitBoat = false;
        }
        #endregion
        
        #region States

        private float _waveTimer;
        private List<Player> _waveTargets = new List<Player>();
        private CharonBoat _boat;
        /// <summary>
        /// Ensures StartBob is called at most once between resets.
        /// </summary>
        private bool _hitBoat;

        public override void StateIdle(FSM.StateStep stateStep, float deltaTime) {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep) {
                case FSM.StateStep.Start:
                    _waveTimer = 0;
                    break;
                case FSM.StateStep.Update:
                    {
                        // The offset uses the timer value from before this frame's increment, so
                        // the first update has offset 0. With the defaults the wave peaks at 3 px
                        // when 3t = π/2 (t ≈ 0.52 s) and repeats about every 2.09 s.
                        _animationOffset = Vector3.UnitY * ((float) Math.Sin(WaveSpeed * _waveTimer) * WaveIntensity);
                        _waveTimer +=deltaTime;
                        var attackBox = Animator.GetAttackBox(0);
                        // The enlarged box forms a margin around the attack box. It is used only
                        // to decide when a tracked player leaves.
                        var inflatedAttackBox = ParisMath.InflateExt(attackBox, 12, 2);
                        var players = Scene2d.Active.GetGameObjectsOfType<Player>();
                        foreach (var player in players) {
                            var playerBox = player.GetVulnerabilityBox();
                            // A player joins the list on touching the attack box and leaves only
                            // once clear of the enlarged box. Inside the margin, membership stays
                            // as it was, so players near the edge do not flicker in and out.
                            if (playerBox.Intersects(attackBox)) {
                                if (!_waveTargets.Contains(player))
                                    _waveTargets.Add(player);
                            } else if (!playerBox.Intersects(inflatedAttackBox)) {
                                _waveTargets.Remove(player);
                            }
                        }

                        // The boat is started the first time the attack box overlaps its world
                        // collision box. _hitBoat blocks any later calls.
                        if (_boat != null && !_hitBoat && attackBox.Intersects(_boat.BodyComponent.GetCollisionAtWorldPos())) {
                            _boat.StartBob();
                            _hitBoat = true;
                        }

                        foreach (var target in _waveTargets) {
                            // Each tracked player is given the wave's horizontal speed as passive
                            // playfield speed, so they drift with the wave.
                            target.BodyComponent.PlayfieldPassiveSpeed = BodyComponent.Displacement.Speed.X * Vector3.UnitX;
                            // Damage is applied only to an active player object that has collided
                            // with the playfield on X, meaning the wave is pushing it against an
                            // edge.
                            if (target.IsActivePlayerObject && target.BodyComponent.HasCollidedWithPlayfieldOnX) {
                                // Hit effects are spawned only when the attack result is an
                                // AttackResultEx with a Normal outcome.
                                if (target.ApplyAttack(this, 0, new DamageInfoEx(this, Damage, WeaponType.Impact)) is AttackResultEx attackResult && attackResult.Result == AttackResult.Outcome.Normal)
                                    attackResult.SpawnHitFX();
                            }
                        }
                        break;
                    }
            }
        }
        #endregion
    }

    /// <summary>
    /// A projectile that only sways left and right with a sine offset. Its movement and damage are
    /// left to EnemyProjectile.
    /// </summary>
    public class CharonSoulRainProjectile : EnemyProjectile {
        #region Settings

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("Intensity of the oscillating wave motion (the distance in pixels for the wave to sweep)")]
        public float WaveIntensity { get; set; } = 16f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("The rate for the wave to oscillate back and forth.")]
        public float WaveSpeed { get; set; } = 3f;
        #endregion

        #region Behaviors
        public override void Reset() {
            base.Reset();
            // The sway timer is zeroed on reset and again when idle starts.
            _waveTimer = 0;
        }
        #endregion

        #region States

        private float _waveTimer;

        public override void StateIdle(FSM.StateStep stateStep, float deltaTime) {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep) {
                case FSM.StateStep.Start:
                    _waveTimer = 0;
                    break;
                case FSM.StateStep.Update:
                    _waveTimer += deltaTime;
                    // Unlike the wave, the timer advances before the offset is computed, so the
                    // first frame already sways. The defaults give a 16 px amplitude at the same 3
                    // rad/s rate.
                    _animationOffset = Vector3.UnitX * ((float) Math.Sin(WaveSpeed * _waveTimer) * WaveIntensity);
                    break;
            }
        }
        #endregion
    }
}
