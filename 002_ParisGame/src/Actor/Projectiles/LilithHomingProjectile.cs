/*
 * A homing projectile that carries its own particle effect. On each idle update it re-aims at a
 * target player, and after a given number of seconds it kills itself, which stops the emitters. It
 * never flips its sprite. The particle system follows every position change and is reset, ticked
 * and drawn alongside the projectile. In the editor it is advanced by wall-clock time and
 * restarted whenever it finishes. Setup and SetTarget feed the steering. Without Setup, a fresh
 * instance has zero lifespan and dies on its first idle update.
 */
using System;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.System.FSM;

namespace Paris.Game.Actor.Projectiles {
    public class LilithHomingProjectile : EnemyProjectile {
        private ParticleSystem _particleSystem = new ParticleSystem();
        /// <summary>
        /// An empty path means no particle project is loaded.
        /// </summary>
        private string _projectPath = "";

        [ParticlePath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("Path for the particle system project")]
        public string ParticleSystemProjectPath {
            get {
                return _projectPath;
            }
            set {
                _projectPath = value;
                // Null or empty paths are stored without touching the effect. Any other path
                // triggers a full uninit, load, init and reset, so the new project starts fresh.
                if (!string.IsNullOrEmpty(_projectPath)) {
                    _particleSystem.Uninit();
                    _particleSystem.Project = ContextManager.Singleton.LoadContent<ParticleSystemProject>(_projectPath);
                    _particleSystem.Init();
                    _particleSystem.Reset();
                }
            }
        }

        public LilithHomingProjectile() {
            // Set once at construction, so no instance of this projectile changes facing.
            CanFlip=false;
        }
        
        public override Vector3 Position {
            get { return base.Position; }
            set {
                // Position is forwarded to the effect only on an actual change.
                if (base.Position != value) {
                    base.Position = value;
                    _particleSystem.Position = value.ToVector2();
                }

                // Before initialisation, each placement also becomes the effect's starting point.
                if (!Initialized) {
                    _particleSystem.InitialPosition = value.ToVector2();
                }

                // In editor mode, moving the object relaunches a finished effect so the preview
                // keeps looping.
                if (ContextManager.Singleton.EditorMode && _particleSystem.Finished) {
                    _particleSystem.Reset();
                    _particleSystem.StartEmitters();
                }
            }
        }

        #region Methods

        public override void Init() {
            base.Init();
            _particleSystem.Init();
        }

        public override void Uninit() {
            base.Uninit();
            _particleSystem.Uninit();
            // The project reference is dropped on uninit. A later Init works with whatever project
            // the path setter loads next.
            _particleSystem.Project = null;
        }
        #endregion

        #region Behaviors

        public override void Reset() {
            base.Reset();
            // The null check allows Reset to run while _damageInfo is not yet available.
            if (_damageInfo != null)
                _damageInfo.AttackID = int.MinValue;
            // The effect is placed at the current position before its own Reset, so a reused
            // projectile emits from its new spot.
            _particleSystem.InitialPosition = Position.ToVector2();
            _particleSystem.Position = Position.ToVector2();
            _particleSystem.Reset();

            if (BodyComponent != null) {
                // Every reset sets the body's collision mask back to CollisionFlag.None.
                BodyComponent.CollisionMask = CollisionFlag.None;
            }
        }

        public override void Tick(float deltaTime) {
            base.Tick(deltaTime);
            _particleSystem.Tick(deltaTime);
        }

        public override void Render() {
            base.Render();
            _particleSystem.Render();
        }

        public override void RenderDebug() {
            base.RenderDebug();
            _particleSystem.RenderDebug();
        }

        /// <summary>
        /// The particle step is measured from DateHelper running time and capped at 0.05 s. A large
        /// gap, such as the first call when _lastEditorTick is still 0, advances the effect by only
        /// 0.05 s.
        /// </summary>
        public override void RenderEditor() {
            base.RenderEditor();
            _particleSystem.RenderEditor();

            float currTime = DateHelper.GetRunningTime();
            float deltaTime = Math.Min(currTime - _lastEditorTick, 0.05f);

            _particleSystem.Tick(deltaTime);
            _lastEditorTick = currTime;
        }
        #endregion

        private float _lastEditorTick = 0;

        /// <summary>
        /// Remaining life in seconds. Only the idle update consumes it.
        /// </summary>
        private float _timeLeft;
        /// <summary>
        /// Applied per axis against the unit direction to the target.
        /// </summary>
        private Vector3 _acceleration = Vector3.Zero;
        private float _speed;
        private Player _target;

        public void Setup(float lifespan, Vector3 acceleration, float speed) {
            _timeLeft = lifespan;
            _acceleration = acceleration;
            _speed = speed;
        }

        /// <summary>
        /// Passing null turns off steering, while the countdown continues.
        /// </summary>
        public void SetTarget(Player target) {
            _target = target;
        }

        #region States

        public override void StateIdle(FSM.StateStep stateStep, float deltaTime) {
            base.StateIdle(stateStep, deltaTime);
            switch (stateStep) {
                case FSM.StateStep.Start:
                    _particleSystem.StartEmitters();
                    break;
                case FSM.StateStep.Update:
                    if (_target != null) {
                        // The target point is the centre of the player's world-space collision
                        // box. The direction to it is normalised before use.
                        var direction = _target.BodyComponent.GetCollisionAtWorldPos().Center.ToVector3() - Position;
                        direction.Normalize();

                        // Re-throwing every update keeps the current speed but swaps in a new
                        // acceleration and max speed toward the target, so the path curves. For
                        // example, direction (1, 0, 0) with _acceleration (80, 40, 0) and _speed
                        // 60 gives acceleration (80, 0, 0) and max speed (60, 0, 0).
                        Throw(direction * _acceleration, BodyComponent.Displacement.Speed, direction * _speed);
                    }

                    _timeLeft -= deltaTime;
                    // Once the countdown reaches zero or below, Kill sends the projectile to the
                    // dead state, which stops the emitters.
                    if (_timeLeft <= 0)
                        Kill();
                    break;
                
            }
        }

        public override void StateDead(FSM.StateStep stateStep, float deltaTime) {
            base.StateDead(stateStep, deltaTime);
            switch (stateStep) {
                case FSM.StateStep.Start:
                    // Only emission stops here. Ticking and rendering of the particle system
                    // continue through the overrides above.
                    _particleSystem.StopEmitters();
                    break;
            }
        }
        #endregion
    }
}
