/*
 * One-shot area attack driven by a particle system loaded from ParticleSystemProjectPath. Apply
 * places the system in front of the player, mirrored for facing, and starts its emitters and
 * sound. The system's tracked attack boxes serve as this object's attack boxes, all sharing one
 * unblockable spell DamageInfoEx. Animation messages from the particles trigger a brief white
 * foreground flash. The spell removes itself once the particle system reports Finished.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Game.Effects;
using Paris.Game.System;
using Paris.Game.Actor;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Progression;

namespace Paris.Game.Spells
{
	public class Burst : Spell
    {
        /// <summary>
        /// Length, in seconds, of the playfield flash and of the window that blocks a new one.
        /// </summary>
        const float FLASH_DURATION = 0.05f;
        /// <summary>
        /// Positive while a flash is running; StartFlashing checks it to avoid stacking flashes.
        /// </summary>
        float _flashTimer = 0;

        ParticleSystem _particleSystem = new ParticleSystem();
        string _projectPath = "";
        /// <summary>
        /// Built once in Init from Damage, so Damage changes made after Init do not reach it.
        /// </summary>
        DamageInfoEx _damageInfo;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("Damage")]
        public int Damage { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("Position of the effect, starting from the player's position")]
        public Vector2 ExplosionOffset { get; set; }

        [ParticlePath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Class"), Description("Path for the particle system project")]
        public string ParticleSystemProjectPath
        {
            get { return _projectPath; }
            // Each non-empty assignment tears down the current system, loads the new project and
            // re-initializes it. Attack-box tracking is enabled so the overrides below have boxes
            // to report.
            set
            {
                _projectPath = value;

                if (!string.IsNullOrEmpty(_projectPath))
                {
                    _particleSystem.Uninit();

                    _particleSystem.Project = ContextManager.Singleton.LoadContent<Engine.Graphics.ParticleSystemProject>(_projectPath);
                    _particleSystem.TrackAttackBoxes = true;

                    _particleSystem.Init();
                    _particleSystem.Reset();
                    
                    _particleSystem.AnimMessageTriggered += ParticleSystemAnimMessageTriggered;
                }
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Sounds"), Description("")]
        public SoundID ExplosionSound { get; set; } = new SoundID();

        /// <summary>
        /// Attack boxes move with the particles, so they are reported as dynamic.
        /// </summary>
        public override bool HasDynamicBoxes => true;

        public Burst()
        {
            Damage = 100;

            ExplosionOffset = new Vector2(24, -16);
        }

        public override void Init()
        {
            base.Init();
            
            // Owner is null and the weapon type is Spell. Blocking is disabled, and special blocks
            // are ignored.
            _damageInfo = new DamageInfoEx(null, Damage, WeaponType.Spell);
            _damageInfo.CanBeBlocked = false;
            _damageInfo.IgnoresSpecialBlock = true;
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

            _particleSystem.Reset();
            _damageInfo.Reset();
        }

        public override void Apply(Player player)
        {
            base.Apply(player);

            _flashTimer = 0.0f;

            // Reset position and play fx
            var position = player.Position + ParisMath.InvertFacing(ExplosionOffset, player.IsFacingRight).ToVector3();
            
            _particleSystem.InitialPosition = position.ToVector2();
            _particleSystem.Position = position.ToVector2();
            _particleSystem.Reset();
            _particleSystem.HorizontalFlipped = player.HorizontalFlipped;
            _particleSystem.StartEmitters();

            // Apply and Remove both invalidate this object in the collision manager, because its
            // boxes appear and vanish with the cast.
            Scene2d.Active.CollisionManager.InvalidateGameObject(this);

            AudioManager.Singleton.PlaySound(ExplosionSound);

            // Refreshes the shared damage info for this cast.
            _damageInfo.RefreshAttack(true);
        }

        public override void Remove()
        {
            base.Remove();

            Scene2d.Active.CollisionManager.InvalidateGameObject(this);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Track flashing from fx
            if (_flashTimer > 0)
            {
                _flashTimer -= deltaTime;

                if (_flashTimer <= 0)
                    StopFlashing();
            }

            _particleSystem.Tick(deltaTime);

            // Finishing the particle system is the only way shown here that the spell ends itself.
            if (_particleSystem.Finished)
                Remove();
        }

        private void ParticleSystemAnimMessageTriggered(object sender, AnimMessageEventArgs e)
        {
            StartFlashing();
        }

        internal void StartFlashing()
        {
            // A flash is only applied when none is running, but the timer is always refilled. For
            // example, messages at 0 s and 0.03 s give one flash, and the window closes at 0.08 s.
            if (_flashTimer <= 0)
                Scene2d.Active.ApplyPlayfieldFlash(Engine.Graphics.Playfield.Playfield.FlashLayers.Foreground, Color.White, Color.White, 0, 1, FLASH_DURATION);

            _flashTimer = FLASH_DURATION;
        }

        internal void StopFlashing()
        {
            _flashTimer = 0;
        }

        #region Rendering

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
        }

        #endregion

        #region Attack boxes specializations

        /// <summary>
        /// The particle system field is set at construction, so these delegate to its tracked
        /// boxes. Every box shares the single _damageInfo and the PhysicRessource and Attack flags.
        /// </summary>
        public override int GetAttackBoxCount() { return _particleSystem != null ? _particleSystem.AttackBoxes.Count : base.GetAttackBoxCount(); }
        public override Rectangle GetAttackBox(int index) { return _particleSystem != null ? _particleSystem.AttackBoxes[index] : base.GetAttackBox(index); }
        public override DamageInfo GetAttackBoxDamageInfo(int index) { return _damageInfo; }
        public override CollisionFlag GetAttackBoxDefaultType() { return CollisionFlag.PhysicRessource | CollisionFlag.Attack; }

        #endregion
    }
}
