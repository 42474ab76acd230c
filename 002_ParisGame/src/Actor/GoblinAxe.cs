/*
 * Throws arcing projectiles at a target on a repeating timer. Tick counts _attackTimer down only
 * while idle, unhurt, not already playing an attack animation, and with a target. When the timer
 * runs out, DoAttack picks a high or low throw from AttackPattern, pushes the timer forward by
 * AttackDelay and plays the matching animation. That animation's "Shoot" message spawns a pooled
 * projectile at anchor point 0, using the speed for the height being played, and AnimationFinished
 * returns to idle. BehaviorReset sets the timer and pattern counters that DoAttack relies on.
 */
using Microsoft.Xna.Framework;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.System.FSM;
using System.ComponentModel;
using Paris.Game.Actor.Projectiles;
using Paris.Engine;
using Paris.Engine.Audio;

namespace Paris.Game.Actor
{
    public class GoblinAxe : Enemy
    {
        public GoblinAxe() { }

        /// <summary>
        /// Reserves a pool of one object for ProjectilePath, the same path AnimationMessageReceived
        /// spawns from, so the path must already hold its final value here.
        /// </summary>
        public override void Init()
        {
            _canThink = false;
            base.Init();
            _pushback.CanPushbackBeMirrored = false;

            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 1);
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InstanceOnly)]
        [Category("Instance")]
        [Description("Additional delay to apply before first attack")]
        public float InitialAttackDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InstanceOnly)]
        [Category("Instance")]
        [Description("Attack pattern to use.")]
        public AttackPatternType AttackPattern { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InstanceOnly)]
        [Category("Instance")]
        [Description("Attack Delay")]
        public float AttackDelay { get; set; } = 2f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ClassOnly)]
        [Category("Class")]
        [Description("Projectile Speed (low throw)")]
        public Vector2 ProjectileSpeedLow { get; set; } = new Vector2(200f, -300f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ClassOnly)]
        [Category("Class")]
        [Description("Projectile Speed (high throw)")]
        public Vector2 ProjectileSpeedHigh { get; set; } = new Vector2(200f, -300f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ClassOnly)]
        [Category("Class")]
        [Description("Projectile Speed (high throw)")]
        public float ProjectileFallAccel { get; set; } = 700f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ClassOnly)]
        [Category("Class")]
        [Description("Projectile Speed (high throw)")]
        public float ProjectileFallMaxSpeed { get; set; } = 150f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ClassOnly)]
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [Category("Class")]
        [Description("Projectile to spawn")]
        public string ProjectilePath { get; set; } = DEFAULT_PROJECTILE_PROJECT_TEMPLATE;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ClassOnly)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("FoeGoblinArrowThrow");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.InstanceOnly)]
        [Category("Instance")]
        [Description("Should it always face its current target?")]
        public bool AlwaysFaceTarget { get; set; } = true;

        public static string DEFAULT_PROJECTILE_PROJECT_TEMPLATE = "Projectiles\\GoblinAxeProjectile";

        public override void BehaviorReset()
        {
            base.BehaviorReset();

            // The first attack comes InitialAttackDelay after reset, counting only frames in which
            // Tick sees a target.
            _attackTimer = InitialAttackDelay;

            _attackRepeats = 0;
            _attackCounter = 0;
            _previousIsHighAttack = false;

            // With AttackDelay at 0, the timer stays at or below zero after the first throw, so a
            // new attack starts on each idle frame with a target.
            if( GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy) )
            {
                AttackDelay = 0;
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // Has pending attack
            if( !Animator.CurrentAnimationName.Equals("Attacklow") &&
                !Animator.CurrentAnimationName.Equals("Attackhigh") &&
                (_fsm.IsInState(CharacterStates.Idle) && !_isHurt) )
            {
                // The target is re-read every frame. The countdown pauses while there is none, so
                // time spent without a target does not count toward the next throw.
                _target = GetTarget();
                if( _target != null )
                {
                    _attackTimer -= deltaTime;
                    // DoAttack adds to the timer rather than setting it, so overshoot carries
                    // over: a timer at -0.1 with a delay of 2 becomes 1.9.
                    if( _attackTimer <= 0 )
                    {
                        DoAttack();
                    }
                }
            }

            // This runs outside the idle check, so the goblin keeps turning toward the target even
            // during attack and hurt states.
            if( AlwaysFaceTarget )
            {
                _target = GetTarget();
                FaceTarget();
            }
        }

        /// <summary>
        /// Chooses the throw height, updates the streak bookkeeping and starts the animation. The
        /// projectile itself only appears later, when the animation sends "Shoot".
        /// </summary>
        protected virtual void DoAttack()
        {
            bool isHighAttack = false;
            switch( AttackPattern )
            {
                case AttackPatternType.Randomize:
                    isHighAttack = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f;
                    // The streak check caps runs of one height at three. Trace for highs after a
                    // reset: high (repeats 0), high (1), high (2), then forced low. A low straight
                    // after a reset already counts as a repeat, because _previousIsHighAttack
                    // starts false, so only two lows come before a high is forced.
                    if( _attackRepeats >= 2 && _previousIsHighAttack == isHighAttack ) isHighAttack = !isHighAttack;
                    break;
                case AttackPatternType.HighThenLowAlternating:
                    // _attackCounter is 0 after reset, so this pattern goes high, low, high, and
                    // the LowThenHigh case below is its exact inverse.
                    isHighAttack = (_attackCounter % 2) == 0;
                    break;
                case AttackPatternType.LowThenHighAlternating:
                    isHighAttack = !((_attackCounter % 2) == 0);
                    break;
            }

            // _attackRepeats counts consecutive repeats of one height beyond the first; only the
            // Randomize case reads it.
            if (_previousIsHighAttack != isHighAttack)
                _attackRepeats = 0;
            else
                _attackRepeats++;

            _previousIsHighAttack = isHighAttack;

            _attackTimer += AttackDelay;
            _attackCounter++;

            // While this animation plays, Tick's name check keeps the countdown frozen until
            // AnimationFinished switches back to idle.
            PlayAnimation(isHighAttack ? "Attackhigh" : "Attacklow", false);
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if( messageName == "Shoot" )
            {
                // Off-screen shots make no sound and no projectile, but DoAttack has already
                // advanced the timer and counters, so that attack is simply lost.
                if( IsVisibleOnScreen )
                {
                    AudioManager.Singleton.PlaySound(ShootSound);
                    // The height is recovered from the playing animation's name, so the speed
                    // matches whichever height DoAttack chose.
                    Vector2 speed = Animator.CurrentAnimationName == "Attackhigh" ? ProjectileSpeedHigh : ProjectileSpeedLow;
                    var projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, this.GetAnchorPoint(0).ToVector3(), true, true);
                    // Gravity pulls down at ProjectileFallAccel; the horizontal start speed and
                    // the max horizontal speed both take the facing sign, and
                    // falling is capped at ProjectileFallMaxSpeed.
                    projectile.Throw(
                        new Vector3(0, ProjectileFallAccel, 0),
                        new Vector3((HorizontalFlipped ? -1 : 1) * speed.X, speed.Y, 0),
                        new Vector3((HorizontalFlipped ? -1 : 1) * speed.X, ProjectileFallMaxSpeed, 0)
                        );
                }
            }
        }

        /// <summary>
        /// Only the two attack animations hand back to idle here; any other finished animation is
        /// left as is.
        /// </summary>
        public override void AnimationFinished()
        {
            if (Animator.CurrentAnimationName == "Attacklow" || Animator.CurrentAnimationName == "Attackhigh")
            {
                PlayAnimation(GetIdleAnimName());
            }
        }

        /// <summary>
        /// Count is hidden from the property browser through Browsable(false), so it cannot be
        /// picked as a pattern; it does not match any case in DoAttack.
        /// </summary>
        public enum AttackPatternType
        {
            Randomize,
            LowThenHighAlternating,
            HighThenLowAlternating,

            [Browsable(false)]
            Count,
        }

        /// <summary>
        /// Number of attacks since reset; the alternating patterns read only its parity.
        /// </summary>
        protected int _attackCounter;
        protected int _attackRepeats;
        protected bool _previousIsHighAttack;
        /// <summary>
        /// Seconds remaining until the next attack; a value at or below zero means the attack is
        /// due.
        /// </summary>
        protected float _attackTimer;
    }
}
