/*
 * Enemy projectile that falls under its own vertical acceleration and speed cap while carrying a
 * particle system that follows its position. In the idle state it starts the emitters and, outside
 * the editor, hides its sprite so only the particles show. On disappearing or dying it releases
 * the emitters and stays active until the particles finish, then deactivates. In the editor the
 * particles are ticked from RenderEditor using running time and restarted when the object is
 * moved.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.System.FSM;
using System;
using System.ComponentModel;
using System.IO;

namespace Paris.Game.Actor
{
    public class FlameGeyser : EnemyProjectile
    {
        /// <summary>
        /// Added to the position only when the particle system follows a move, not to its initial
        /// position.
        /// </summary>
        static readonly Vector3 PARTICLE_OFFSET = new Vector3(0, 3, 0);

        /// <summary>
        /// Used in Throw as the Y acceleration, while FallSpeed below becomes the Y cap on speed.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Class")]
        [Description("Speed for the Flame Geyser to fall down")]
        public float FallAccel { get; set; } = 400;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Class")]
        [Description("Speed for the Flame Geyser to fall down")]
        public float FallSpeed { get; set; } = 80;

        ParticleSystem _particleSystem = new ParticleSystem();
        string _projectPath = "";

        public FlameGeyser()
        {
            CanHitWallOnY = false;
        }

        [ParticlePath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Class")]
        [Description("Path for the particle system project")]
        public string ParticleSystemProjectPath
        {
            get { return _projectPath; }
            // A non-empty path reloads the project with Uninit, load, Init and Reset in that
            // order; null or empty leaves the current project in place.
            set
            {
                _projectPath = value;
                if (!string.IsNullOrEmpty(_projectPath))
                {
                    _particleSystem.Uninit();
                    _particleSystem.Project = ContextManager.Singleton.LoadContent<ParticleSystemProject>(_projectPath);
                    _particleSystem.Init();
                    _particleSystem.Reset();
                }
            }
        }

        public override Vector3 Position
        {
            get { return base.Position; }
            set
            {
                if (base.Position != value)
                {
                    base.Position = value;
                    _particleSystem.Position = (value + PARTICLE_OFFSET).ToVector2();
                }

                // Before Init, each assignment also stores the spawn point as the particle start.
                if (!Initialized)
                {
                    _particleSystem.InitialPosition = value.ToVector2();
                }

                // In the editor a finished effect restarts on each position set, so moving the
                // object replays it.
                if (ContextManager.Singleton.EditorMode && _particleSystem.Finished)
                {
                    _particleSystem.Reset();
                    _particleSystem.StartEmitters();
                }
            }
        }

        /// <summary>
        /// Kept alive outside the scene; deactivation comes from the state handlers below.
        /// </summary>
        protected override bool ShouldDestroyOutsideScene => false;

        float _lastEditorTick;

        public override void Init()
        {
            base.Init();
            _particleSystem.Init();
        }

        public override void Uninit()
        {
            base.Uninit();
            _particleSystem.Uninit();
            _particleSystem.Project = null;
        }

        public override void Reset()
        {
            base.Reset();
            if (_damageInfo != null)
            {
                _damageInfo.AttackID = int.MinValue;
            }
            // Resets the particles to the current position without PARTICLE_OFFSET.
            _particleSystem.InitialPosition = Position.ToVector2();
            _particleSystem.Position = _particleSystem.InitialPosition;
            _particleSystem.Reset();
        }

        public override void Throw(Vector3 acceleration, Vector3 speed, Vector3 maxSpeed)
        {
            base.Throw(acceleration, speed, maxSpeed);

            // Only the Y components are overridden after base.Throw; with the defaults, Y
            // acceleration becomes 400 and Y max speed 80, while X and Z keep the thrown values.
            BodyComponent.Displacement.Acceleration =
                BodyComponent.Displacement.Acceleration.WithY(FallAccel);
            BodyComponent.Displacement.MaxSpeed =
                BodyComponent.Displacement.MaxSpeed.WithY(FallSpeed);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _particleSystem.Tick(deltaTime);
        }

        public override void Render()
        {
            base.Render();
            _particleSystem.Render();
        }

        public override void RenderDebug()
        {
            base.RenderDebug();

            _particleSystem.RenderDebug();
        }

        public override void RenderEditor()
        {
            base.RenderEditor();
            _particleSystem.RenderEditor();

            float currentTime = DateHelper.GetRunningTime();
            // Step clamped to 0.05 s: after a 2 s pause, or on the first call when _lastEditorTick
            // is still 0, the particles advance only 0.05 s.
            float tickTime = Math.Min(currentTime - _lastEditorTick, 0.05f);
            _particleSystem.Tick(tickTime);

            _lastEditorTick = currentTime;
        }

        /// <summary>
        /// Empty, so a hit triggers nothing from this class.
        /// </summary>
        protected override void OnHitTarget(AttackResult attackResult)
        {

        }

        public override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _particleSystem.StartEmitters();
                    if (!GameContextManager.Singleton.EditorMode)
                    {
                        Animator.Visible = false;
                    }
                    break;
            }
        }
        public override void StateDisappear(FSM.StateStep stateStep, float deltaTime)
        {
            // base.StateDisappear runs only on Enter, so every Tick is handled here alone.
            if (stateStep == FSM.StateStep.Enter)
            {
                base.StateDisappear(stateStep, deltaTime);
            }

            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // After release, Tick waits for the particle system to report Finished before
                    // setting Active to false.
                    _particleSystem.ReleaseEmitters();
                    Animator.Visible = false;
                    break;
                case FSM.StateStep.Tick:
                    if (_particleSystem.Finished)
                    {
                        Active = false;
                    }
                    break;
            }
        }

        public override void StateDead(FSM.StateStep stateStep, float deltaTime)
        {
            // Unlike StateDisappear, the base handler runs for every step here.
            base.StateDead(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _particleSystem.ReleaseEmitters();
                    Animator.Visible = false;
                    break;
                case FSM.StateStep.Tick:
                    if (_particleSystem.Finished)
                    {
                        Active = false;
                    }
                    break;
            }
        }
    }
}
