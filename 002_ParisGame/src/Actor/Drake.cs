/*
 * Drives an enemy that cycles through idle, a three-fireball volley, a settle pause and a timed
 * walk. Idle waits InitialDelay the first time after Reset and PauseDuration after that, then goes
 * to Shoot. Shoot waits for an animation message, then spawns pooled projectiles one
 * FireballsThrowDelay apart using the angle and speed pairs copied into PROJECTILE_BALLS_DATA at
 * Reset. After the third it moves to PostShoot. PostShoot settles, then picks WalkForward or
 * WalkBackwards, alternating through _wasMovingForward, and each walk ends back in Idle.
 * _stateTimer is shared by every state and reloaded on each entry.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Scene;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Data;
using Paris.System.FSM;
using static Paris.System.FSM.FSM;

namespace Paris.Game.Actor
{
    public class Drake : Enemy
    {
        /// <summary>
        /// State ids passed to the FSM as bytes, starting at 10 and registered in AddStates in this
        /// order; Idle comes from CharacterStates.
        /// </summary>
        protected enum DrakeStates
        {
            WalkForward = 10,
            WalkBackwards,
            Shoot,
            PostShoot,
            Count
        }

        /// <summary>
        /// One fireball's launch angle in degrees and speed, filled from the FireballAngle and
        /// FireballSpeed properties.
        /// </summary>
        private struct ProjectileThrowData
        {
            public float Angle;
            public float Speed;
        }

        /// <summary>
        /// Pool key; Init creates three pooled objects under it, the same count as throws per
        /// volley.
        /// </summary>
        private const string PROJECTILE_PATH = "Projectiles\\DrakeProjectile";
        /// <summary>
        /// Used only for the first Idle after a Reset; the SuperEnemy key does not change it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Initial Attack Delay")]
        public float InitialDelay { get; set; }
        /// <summary>
        /// Total PostShoot time before walking, counted from the same entry as SettleDuration, so a
        /// SettleDuration longer than this never swaps the animation.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("")]
        public float PostAttackDuration { get; set; } = 1.0f;
        /// <summary>
        /// Time from entering PostShoot until Settle is replaced by the idle animation; a value of
        /// 0 or less leaves Settle playing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("")]
        public float SettleDuration { get; set; } = 0.2f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("")]
        public float MoveDuration { get; set; } = 2.0f;
        /// <summary>
        /// Idle time before each volley after the first; the SuperEnemy key sets it to 0, which
        /// still keeps Idle for one update.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("")]
        public float PauseDuration { get; set; } = 2.0f;
        /// <summary>
        /// Chooses only the first walk after a Reset, while _wasMovingForward is null; later walks
        /// alternate.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("")]
        public bool MoveForwardFirst { get; set; } = true;
        /// <summary>
        /// When true, each walk update refetches the target, turns to it and re-signs the X speed
        /// cap for the new facing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Should it always face its current target?")]
        public bool AlwaysFaceTarget { get; set; } = true;

        /// <summary>
        /// Added to the countdown after each throw rather than assigned, so overshoot from a long
        /// update shortens the next gap.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Delay between each fireball thrown")]
        public float FireballsThrowDelay { get; set; } = 0.5f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Gravity value for fireballs")]
        public float FireballsGravity { get; set; } = 1000.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float FireballAngle1 { get; set; } = 55.0f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float FireballSpeed1 { get; set; } = 300.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float FireballAngle2 { get; set; } = 60.0f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float FireballSpeed2 { get; set; } = 250.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float FireballAngle3 { get; set; } = 65.0f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float FireballSpeed3 { get; set; } = 200.0f;

        [ParticlePath]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Path for the particle system project")]
        public string ParticleSystemProjectPath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("FoeDrakeBreatheFire");

        /// <summary>
        /// _stateTimer is the per-state countdown, where -1 in Shoot means no throw until an
        /// animation message arms it; _settleTimer only times the Settle animation.
        /// </summary>
        protected float _stateTimer, _settleTimer;
        protected int _projectileCount;
        /// <summary>
        /// Direction of the last walk; null after Reset so MoveForwardFirst chooses the first one.
        /// </summary>
        protected bool? _wasMovingForward;
        protected bool _isInInitialDelay = true;
        /// <summary>
        /// Three throw slots whose length also sets the volley size; rewritten from the properties
        /// on each Reset, so property edits show only after one.
        /// </summary>
        private readonly ProjectileThrowData[] PROJECTILE_BALLS_DATA = new ProjectileThrowData[3];
        
        public Drake()
        {
        }

        public override void Init()
        {
            _canThink = false;
            base.Init();
            GameObjectPoolManager.Singleton.AddPool(PROJECTILE_PATH, 3);
            _pushback.CanPushbackBeMirrored = false;
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new State(StateWalkForward));
            _fsm.AddState(new State(StateWalkBackwards));
            _fsm.AddState(new State(StateShoot));
            _fsm.AddState(new State(StatePostShoot));
        }

        public override void Reset()
        {
            base.Reset();
            _isInInitialDelay = true;
            _wasMovingForward = null;
            PROJECTILE_BALLS_DATA[0].Angle = FireballAngle1;
            PROJECTILE_BALLS_DATA[0].Speed = FireballSpeed1;
            PROJECTILE_BALLS_DATA[1].Angle = FireballAngle2;
            PROJECTILE_BALLS_DATA[1].Speed = FireballSpeed2;
            PROJECTILE_BALLS_DATA[2].Angle = FireballAngle3;
            PROJECTILE_BALLS_DATA[2].Speed = FireballSpeed3;
            // The zero is written into the property, so it persists over later resets.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                PauseDuration = 0.0f;
            }
        }
        
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
        }

        public override string GetDeathAnimName()
        {
            return "";
        }

        /// <summary>
        /// Either message arms the throw countdown at zero, so the next Shoot update throws at
        /// once; a repeated message mid-volley also cuts the current gap to nothing.
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);
            if (messageName == "ShootStart" || messageName == "Shoot")
            {
                _stateTimer = 0.0f;
            }
        }

        /// <summary>
        /// The base handler runs first; _isInInitialDelay is cleared only when the countdown
        /// expires, so an Idle left any other way uses InitialDelay again next time.
        /// </summary>
        protected override void StateIdle(StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);
            switch (stateStep)
            {
                case StateStep.Enter:
                {
                    if (_isInInitialDelay)
                    {
                        _stateTimer = InitialDelay;
                    }
                    else
                    {
                        _stateTimer = PauseDuration;
                    }
                    break;
                }
                case StateStep.Update:
                {
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0.0f)
                    {
                        _isInInitialDelay = false;
                        _fsm.ChangeState((byte)DrakeStates.Shoot);
                    }
                    break;
                }
            }
        }

        protected virtual void StateWalkForward(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Enter:
                {
                    // The acceleration X is unsigned and only the speed cap takes its sign from
                    // facing; Y values are carried over unchanged.
                    BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, BodyComponent.Displacement.Acceleration.Y, 0.0f);
                    BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0.0f), IsFacingRight);
                    PlayAnimation("WalkForward", false, 1.0f);
                    _wasMovingForward = true;
                    _stateTimer = MoveDuration;
                    break;
                }
                case StateStep.Update:
                {
                    if (AlwaysFaceTarget)
                    {
                        _target = GetTarget();
                        FaceTarget();
                        BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0.0f), IsFacingRight);
                    }
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0.0f)
                    {
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                    }
                    break;
                }
                case StateStep.Exit:
                {
                    // Drops the X speed cap to zero on leaving, keeping Y.
                    BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(0.0f, BodyComponent.Displacement.MaxSpeed.Y, 0.0f), IsFacingRight);
                    break;
                }
            }
        }

        protected virtual void StateWalkBackwards(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Enter:
                {
                    BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, BodyComponent.Displacement.Acceleration.Y, 0.0f);
                    // Like WalkForward, but the inverted facing makes the cap point opposite to
                    // where it faces.
                    BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0.0f), !IsFacingRight);
                    PlayAnimation("WalkBackwards", false, 1.0f);
                    _wasMovingForward = false;
                    _stateTimer = MoveDuration;
                    break;
                }
                case StateStep.Update:
                {
                    if (AlwaysFaceTarget)
                    {
                        _target = GetTarget();
                        FaceTarget();
                        BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(new Vector3(WalkSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0.0f), !IsFacingRight);
                    }
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0.0f)
                    {
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                    }
                    break;
                }
                case StateStep.Exit:
                {
                    BodyComponent.Displacement.MaxSpeed = new Vector3(0.0f, BodyComponent.Displacement.MaxSpeed.Y, 0.0f);
                    break;
                }
            }
        }

        protected virtual void StateShoot(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Enter:
                {
                    PlayAnimation("Shoot", false, 1.0f);
                    if (IsVisibleOnScreen)
                    {
                        AudioManager.Singleton.PlaySound(ShootSound);
                    }
                    // -1 keeps the countdown disarmed until AnimationMessageReceived sets it to 0.
                    _stateTimer = -1.0f;
                    _projectileCount = 0;
                    break;
                }
                case StateStep.Update:
                {
                    // Example with FireballsThrowDelay 0.5 at 60 updates per second: the message
                    // sets 0, the next update gives about -0.017, throws ball 0 and adds 0.5 to
                    // reach about 0.483, so ball 1 leaves about 30 updates later and ball 2 about
                    // 30 after that.
                    if (_stateTimer >= 0.0f)
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0.0f)
                        {
                            // Spawned at the animator's first anchor point.
                            EnemyProjectile ball = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, ParisMath.ToVector3(Animator.GetAnchorPoint(0)));
                            float angle = PROJECTILE_BALLS_DATA[_projectileCount].Angle;
                            // Unflipped, the angle is mirrored to its supplement, so 55 becomes
                            // 125.
                            if (!HorizontalFlipped)
                            {
                                angle = 180.0f - angle;
                            }
                            // The negated direction times the slot speed is the launch velocity;
                            // the projectile's speed cap is the global gravity cap with X replaced
                            // by the launch X.
                            Vector3 throwSpeed = -ParisMath.Vector3FromAngle(ParisMath.DegreeToRadian(angle)) * PROJECTILE_BALLS_DATA[_projectileCount].Speed;
                            ball.Throw(new Vector3(0.0f, FireballsGravity, 0.0f),
                                throwSpeed,
                                ParisMath.WithX(PlayerSettings.GRAVITY_MAX, throwSpeed.X)
                            );
                            _projectileCount++;
                            _stateTimer += FireballsThrowDelay;
                        }
                    }
                    // Checked on the same update as a throw, so the state leaves as soon as the
                    // third fireball is out.
                    if (_projectileCount >= PROJECTILE_BALLS_DATA.Length)
                    {
                        _fsm.ChangeState((byte)DrakeStates.PostShoot);
                    }
                    break;
                }
            }
        }

        protected virtual void StatePostShoot(StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStep.Enter:
                {
                    // Both timers start together here.
                    PlayAnimation("Settle", false, 1.0f);
                    _settleTimer = SettleDuration;
                    _stateTimer = PostAttackDuration;
                    break;
                }
                case StateStep.Update:
                {
                    if (_settleTimer > 0.0f)
                    {
                        _settleTimer -= deltaTime;
                        if (_settleTimer <= 0.0f)
                        {
                            PlayAnimation(GetIdleAnimName(), false, 1.0f);
                        }
                    }

                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0.0f)
                    {
                        // Null means no walk yet, so MoveForwardFirst decides; otherwise the
                        // opposite of the last walk. With MoveForwardFirst true the order is
                        // forward, backwards, forward; with false it is backwards, forward,
                        // backwards.
                        if ((!_wasMovingForward.HasValue && MoveForwardFirst) || 
                            (_wasMovingForward.HasValue && _wasMovingForward == false))
                        {
                            _fsm.ChangeState((byte)DrakeStates.WalkForward);
                        }
                        else
                        {
                            _fsm.ChangeState((byte)DrakeStates.WalkBackwards);
                        }
                    }
                    break;
                }
            }
        }

        protected override void StateDying(StateStep stateStep, float deltaTime)
        {
            base.StateDying(stateStep, deltaTime);
            switch (stateStep)
            {
                case StateStep.Enter:
                {
                    // Stops the breath sound as dying starts; Shoot plays it and no other state
                    // here stops it.
                    AudioManager.Singleton.StopSound(ShootSound, true);
                    break;
                }
            }
        }
    }
}
