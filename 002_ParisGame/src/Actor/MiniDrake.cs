/*
 * Drives an enemy that, after an initial delay, repeatedly plays an Attack animation on a timer
 * and emits a particle effect during it. Tick first counts down InitialDelay. Outside Attack it
 * keeps the emitters off, optionally turns to its target, and counts down to the next attack,
 * which starts only while the FSM is Idle and the enemy is not hurt. The ShootStart and ShootEnd
 * animation messages switch the emitters, and ShootStart also refreshes the weapon attack. The end
 * of Attack returns to the idle animation. The particle effect is set up in Init, reset, ticked
 * and rendered with the enemy, and released in Uninit.
 */
using System;
using Paris;
using Paris.Engine;
using Microsoft.Xna.Framework;
using Paris.System;
using Paris.System.FSM;
using System.IO;
using Paris.Engine.Graphics;

namespace Paris.Game.Actor
{
    public class MiniDrake : Enemy
    {
        #region Properties

        /// <summary>
        /// The delay before the core begin its attack cycle
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [global::System.ComponentModel.Category("Instance")]
        [global::System.ComponentModel.Description("Initial Attack Delay")]
        public float InitialDelay { get; set; }
        /// <summary>
        /// The amount of time between attacks
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [global::System.ComponentModel.Category("Instance")]
        [global::System.ComponentModel.Description("Attack Delay")]
        public float AttackDelay { get; set; }
        /// <summary>
        /// Set to true if the core should always look at its target
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [global::System.ComponentModel.Category("Instance")]
        [global::System.ComponentModel.Description("Should it always face its current target?")]
        public bool AlwaysFaceTarget { get; set; }

        /// <summary>
        /// _attackTimer first holds the initial delay, then the time to the next attack; both
        /// phases share it, with _isInInitialDelay telling them apart.
        /// </summary>
        protected bool _isInInitialDelay = true;
        protected float _attackTimer = 0.0f;
        protected ParticleFX _particleFX = new ParticleFX();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("Path for the particle system project")]
        [ParticlePathAttribute]
        public string ParticleSystemProjectPath { get; set; } = "";

        #endregion //Properties

        #region Public Initializers

        public MiniDrake()
        {
            InitialDelay = 0f;
            AttackDelay = 2.0f;
            AlwaysFaceTarget = true;
        }

        #endregion //Public Initializers

        #region Public Base Methods

        //--------------------------------------------------------------------------------------
        // Function      Initialize
        // @description  Initializes simple enemy
        //--------------------------------------------------------------------------------------
        public override void Init()
        {
            _canThink = false;

            base.Init();

            _pushback.CanPushbackBeMirrored = false;
            // Attacks from this enemy cannot be blocked.
            _weaponDamageInfo.CanBeBlocked = false;
            _weaponDamageInfo.AttackID = Int32.MinValue;
            _particleFX.ParticleSystemProjectPath = ParticleSystemProjectPath;
            _particleFX.Init();
            // Emitters start off and run only between ShootStart and ShootEnd.
            _particleFX.StopEmitters();
        }

        public override void Uninit()
        {
            base.Uninit();
            _particleFX.Uninit();
        }

        public override void Reset()
        {
            base.Reset();
            _isInInitialDelay = true;
            _attackTimer = InitialDelay;
            _particleFX.Reset();

            // With no delay, the timer stays at or below zero, so it attacks again whenever it is
            // idle and unhurt.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
                AttackDelay = 0f;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (_isInInitialDelay)
            {
                // With InitialDelay 0.5 and 0.1 ticks, the flag clears once the timer reaches zero
                // or below. That leftover carries into the attack countdown, so the first attack
                // comes on the next eligible tick.
                _attackTimer -= deltaTime;
                if (_attackTimer <= 0.0f)
                    _isInInitialDelay = false;
            }
            else
            {
                if (Animator.CurrentAnimationName == "Attack")
                {
                    if (_particleFX != null)
                    {
                        // During Attack, the emitter follows the animator's first anchor point and
                        // the sprite's flip.
                        _particleFX.Position2D = base.Animator.GetAnchorPoint(0);
                        _particleFX.HorizontalFlipped = HorizontalFlipped;
                    }
                }
                else
                {
                    if (_particleFX != null)
                        _particleFX.StopEmitters();

                    if (AlwaysFaceTarget)
                    {
                        _target = GetTarget();
                        FaceTarget();
                    }

                    _attackTimer -= deltaTime;
                    if (_attackTimer <= 0.0f && _fsm.IsInState((byte)Enemy.CharacterStates.Idle) && !_isHurt)
                    {
                        PlayAnimation("Attack");
                        // Adding rather than resetting keeps overshoot: -0.1 with delay 2 becomes
                        // 1.9. A timer that fell far while the enemy was not Idle can stay at or
                        // below zero, so another attack follows soon after.
                        _attackTimer += AttackDelay;
                    }
                }
            }
            // Ticked on every frame, including during the initial delay.
            _particleFX.Tick(deltaTime);
        }

        public override void Render()
        {
            base.Render();
            // Particles are drawn after the enemy body.
            _particleFX.Render();
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);
            // manage state through animation messages
            if (messageName == "ShootStart")
            {
                _particleFX.StartEmitters();
                // The weapon attack is refreshed at the moment emission begins.
                _weaponDamageInfo.RefreshAttack(false);
            }
            else if (messageName == "ShootEnd")
            {
                _particleFX.StopEmitters();
            }
        }

        public override void AnimationFinished()
        {
            // Only the end of Attack hands back to the idle animation; other finished animations
            // are ignored here.
            if (Animator.CurrentAnimationName == "Attack")
            {
                PlayAnimation(GetIdleAnimName());
            }
        }

        #endregion //Public Base Methods
    }
}
