/*
 * An enemy that never walks, reloads while idle and fires pooled projectiles when its attack
 * animation sends a "Shoot" message. The idle state runs a timer-driven cycle: wait
 * StartReloadDelay, play the reload animation, mark itself reloaded, wait ReloadedShootDelay, then
 * set _canAttack so the base AI may choose an attack. Entering the attack state consumes the
 * reload and restarts the cycle. The chosen attack height is cached per shot and picks the high or
 * low variant of every idle, reload and attack animation. Init registers the projectile pool that
 * the Shoot message spawns from.
 */
using Microsoft.Xna.Framework;
using NLog;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.System.FSM;
using System.ComponentModel;

namespace Paris.Game.Actor
{
    public class Archer : Enemy
    {
        public static string DEFAULT_PROJECTILE_PROJECT_TEMPLATE = "Projectiles\\ArcherProjectile";

        #region Spawned variables

        /// <summary>
        /// One timer serves both phases: before reloading it counts down to the reload start, and
        /// once reloaded it counts down to enabling the attack.
        /// </summary>
        private float _reloadDelayTimer; // Thresholds to reload and enable shooting
        private bool _isReloading;
        private bool _isReloaded;

        #endregion

        #region Suspect for removal

        /// <summary>
        /// Path of the projectile template, used as the pool key and, after the "2d\\Actor2d\\"
        /// prefix, as the content path.
        /// </summary>
        private string _projectilePath       = DEFAULT_PROJECTILE_PROJECT_TEMPLATE;
        /// <summary>
        /// Cached attack height; null means SelectAttackHeight picks a new one. It starts as None,
        /// not null, so the first pick happens only after the first shot clears it.
        /// </summary>
        private ShieldHeight? _selectedAttackHeight = ShieldHeight.None;

        #endregion

        #region Tweak variables

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editable), Category("Class"), Description("Palette used for projectiles")]
        public AnimationTextureID ProjectilePalette { get; set; } = new AnimationTextureID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editable), Category("Sounds"), Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("FoeArcherShootArrow");

        #endregion

        public Archer() : base()
        {
            // Delays are counted down by deltaTime in the idle state, so they share its units;
            // ProjectileSpeed scales the horizontal throw velocity.
            ProjectileSpeed               = 100f;
            StartReloadDelay              = 0.5f;
            ReloadedShootDelay            = 0.5f;
            InterruptedShootDelay         = 0.3f;
            BackdashDistanceRequirement   = 64f;
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editable), Category("Class"), Description("Projectile Speed")]
        public float ProjectileSpeed { get; set; }

        [ActorPath("Projectiles", typeof(EnemyProjectile)), GameObjectAttributes(GameObjectAttributes.PropertyScope.Editable), Category("Class"), Description("Projectile to spawn")]
        public string ProjectilePath
        {
            get { return _projectilePath; }
            set 
            {
                // In editor mode the setter also reloads the template's animation set, so the
                // palette's source data follows the newly chosen projectile.
                _projectilePath = value;

                // Get the animation data.
                if (ContextManager.Singleton.EditorMode)
                {
                    AnimatedProjectile source = ContextManager.Singleton.LoadContent<AnimatedProjectile>("2d\\Actor2d\\" + _projectilePath);

                    ProjectilePalette.SourceData = ContextManager.Singleton.LoadContent<AnimatedObject2dData>(source.AnimationSet);
                }
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editable), Category("Class"), Description("Delay before starting to reload during idle")]
        public float StartReloadDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editable), Category("Class"), Description("Delay before shooting after reloaded")]
        public float ReloadedShootDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editable), Category("Class"), Description("Delay to shoot if reloaded, but just interrupted by backdashing")]
        public float InterruptedShootDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editable), Category("Class"), Description("Distance from player required before backdashing is possible")]
        public float BackdashDistanceRequirement { get; set; }

        public override void Init()
        {
            // Registers a pool of three instances keyed by ProjectilePath; the Shoot handler
            // spawns from this pool.
            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 3);

            base.Init();

            // Get the animation data.
            if (ContextManager.Singleton.EditorMode)
            {
                AnimatedProjectile source = ContextManager.Singleton.LoadContent<AnimatedProjectile>("2d\\Actor2d\\" + ProjectilePath);

                ProjectilePalette.SourceData = ContextManager.Singleton.LoadContent<AnimatedObject2dData>(source.AnimationSet);
            }

            // Feeds the backdash distance into the AI stats and makes a Squire target always get
            // low attacks.
            _aiStats.BackdashDistanceRequirement  = BackdashDistanceRequirement;
            _aiStats.SquireTargetAttackStyle      = SquireAttackStyle.AlwaysAttackLow;
        }

        public override void Reset()
        {
            // These flags are set before base.Reset runs: the archer never walks, may backdash,
            // and may not attack until a reload completes.
            _canWalk      = false;
            _canBackdash  = true;
            _canAttack    = false;

            base.Reset();

            _isReloading        = false;
            _isReloaded         = false;
            _reloadDelayTimer   = 0f;

            // With the SuperEnemy code both shot delays become zero, so a finished reload leads to
            // a shot on the next update. This overwrites the properties for this instance.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                InterruptedShootDelay = 0f;
                ReloadedShootDelay = 0f;
            }
        }

        protected override int GetPreferenceScore(AIOperator oper)
        {
            switch (oper)
            {
                case AIOperator.PrimaryAttack:
                    // Reachable target scores 0; an unreachable Squire scores -5 unless the cached
                    // height is Low; any other unreachable case scores -9.
                    if (CanAttackReachTarget(_primaryAttack))
                        return 0;
                    else if (_target != null && _target is Squire && _selectedAttackHeight != ShieldHeight.Low)
                        return -5;

                    return -9;
                case AIOperator.Backdash:
                    // Backdashing scores 2, dropping to -5 while a reload animation is playing.
                    return _isReloading ? 
                        -5 : 
                        2;
            }

            return base.GetPreferenceScore(oper);
        }

        protected override ShieldHeight SelectAttackHeight()
        {
            // The height is chosen once per shot and copied to _shieldHeight, so idle and reload
            // animations show the same height as the coming attack.
            if (!_selectedAttackHeight.HasValue)
            {
                _selectedAttackHeight = base.SelectAttackHeight();
                _shieldHeight = _selectedAttackHeight.Value;
            }

            return _selectedAttackHeight.Value;
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if (messageName == "Shoot")
            {
                // Spawn point: the animation's ShootOffset anchor, mirrored for facing, lifted to
                // 3D and offset by the archer's position.
                var projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(
                    ProjectilePath,
                    ParisMath.Offset(ParisMath.ToVector3(ParisMath.InvertFacing(
                        Animator.FindAnimationFirstAnchor(Animator.CurrentAnimationID, "ShootOffset"), IsFacingRight)), 
                        Position));

                // Copy and sync the palette.
                if (ProjectilePalette.SourceData != projectile.Animator.AnimationData)
                    ProjectilePalette.SourceData = projectile.Animator.AnimationData;
                // The projectile takes its texture from the archer's palette, so its colours match
                // this archer rather than the template's default.
                projectile.Animator.CurrentAnimationTextureID = ProjectilePalette.GetTextureID();

                // Velocity is purely along x; with HorizontalFlipped and speed 100 it is (-100, 0,
                // 0).
                projectile.Throw(Vector3.Zero, Vector3.Zero, Vector3.Right * (HorizontalFlipped ? -1 : 1) * ProjectileSpeed);

                if (IsVisibleOnScreen)
                    AudioManager.Singleton.PlaySound(ShootSound);

                // Clearing both selections makes the next shot choose a fresh height and attack.
                _selectedAttackHeight = null;
                _selectedAttack = null;
            }
        }

        private ShieldHeight GetCurrentHeight()
        {
            // Prefers the selected attack's height and falls back to the current shield height
            // when no attack is selected.
            return _selectedAttack != null ? _selectedAttack.Height : _shieldHeight;
        }

        #region Implement abstracted methods
        public override string GetIdleAnimName()
        {
            if (_isReloaded)
                return GetCurrentHeight() == ShieldHeight.High ? "Idlereloadedhigh" : "Idlereloadedlow";

            return GetCurrentHeight() == ShieldHeight.High ? "Idlehigh" : "Idlelow";
        }

        private string GetReloadAnimName(ShieldHeight attackHeight)
        {
            return attackHeight == ShieldHeight.High ? "Reloadhigh" : "Reloadlow";
        }

        public override string GetAttackAnim(ShieldHeight attackHeight)
        {
            return attackHeight == ShieldHeight.High ? "Attackhigh" : "Attacklow";
        }

        /// <summary>
        /// The reach is a thin horizontal band from the ShootOffset anchor: e.g. anchor (20, -30)
        /// with a 320-wide resolution gives x 20, y -34, width 640, height 8. It is empty when off
        /// screen or when the animation name is not found.
        /// </summary>
        protected override Rectangle GetAttackReach(string animName)
        {
            if (IsVisibleOnScreen && Animator.TryGetAnimationByName(animName, out int index))
            {
                var point = Animator.FindAnimationFirstAnchor(index, "ShootOffset");
                const int ShootHeadAndTail = 4;
                return new Rectangle((int)point.X, (int)point.Y - ShootHeadAndTail, (int)EngineSettings.Singleton.GameResolution.X * 2, ShootHeadAndTail * 2);
            }

            return Rectangle.Empty;
        }
        #endregion

        #region States

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                // Entering idle keeps an existing reload; the start delay is rearmed only when not
                // yet reloaded.
                case FSM.StateStep.Enter:
                    _isReloading = false;
                    if (!_isReloaded)
                        _reloadDelayTimer = StartReloadDelay;

                    PlayAnimation(GetIdleAnimName(), false);
                    break;

                case FSM.StateStep.Update:
                    // Quickly reload when off screen.
                    if (!IsVisibleOnScreen)
                    {
                        // While off screen the timer is reset every frame before the countdown
                        // below, so with delays longer than one frame's deltaTime the archer
                        // neither starts reloading nor shoots; a reload in progress is cancelled.
                        if (_isReloaded)
                            _reloadDelayTimer = ReloadedShootDelay;
                        else
                        {
                            _isReloading        = false;
                            _reloadDelayTimer   = StartReloadDelay;

                            PlayAnimation(GetIdleAnimName(), false);
                        }
                    }

                    // Being hurt freezes the whole cycle, timers included.
                    if (_isHurt) // Do not reload when being hurt
                        break;

                    if (_isReloaded) // Select state to shoot
                    {
                        _reloadDelayTimer -= deltaTime;
                        if (_reloadDelayTimer < 0f)
                            _canAttack = true;
                    }
                    else if (_isReloading) // Check if reloading finished
                    {
                        // Reloading ends with the animation, not with the timer; the timer already
                        // holds ReloadedShootDelay and starts counting once reloaded.
                        if (Animator.Finished)
                        {
                            _isReloading = false;
                            _isReloaded = true;
                            PlayAnimation(GetIdleAnimName(), false);
                        }
                    }
                    else // Check if need to start reloading
                    {
                        // Example: StartReloadDelay 0.5 at deltaTime 0.016 starts the reload after
                        // about 32 frames.
                        _reloadDelayTimer -= deltaTime;
                        if (_reloadDelayTimer < 0f)
                        {
                            PlayAnimation(GetReloadAnimName(GetCurrentHeight()), false);
                            _reloadDelayTimer   = ReloadedShootDelay;
                            _isReloading        = true;
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    // Leaving idle mid-reload with time left (true whenever ReloadedShootDelay is
                    // positive) counts the reload as done, enables the attack at once and stores
                    // InterruptedShootDelay as the timer.
                    if (_isReloading && _reloadDelayTimer > 0f) // Enable hurt interruption
                    {
                        _canAttack          = true;
                        _isReloading        = false;
                        _isReloaded         = true;
                        _reloadDelayTimer   = InterruptedShootDelay;
                    }
                    break;
            }
        }

        protected override void StateAttack(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateAttack(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // Attacking consumes the reload: the attack is disabled and the next idle
                    // state starts the cycle again from StartReloadDelay.
                    _canAttack = false;
                    _reloadDelayTimer = StartReloadDelay;
                    _isReloaded = false;
                    break;
            }
        }
        #endregion
    }
}
