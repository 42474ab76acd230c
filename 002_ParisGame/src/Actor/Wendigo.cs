/*
 * Runs a two-phase boss on the inherited state machine: an intro sequence, then a repeating cycle
 * of stomp, psychosis-or-ram, blizzard and idle, with block and slash reactions that can cut in
 * ahead of the cycle. NextAttack is the hub: Ram, Stomp and Blizzard call it when they finish,
 * while Psychosis hands to Idle, and Idle calls it once its timer runs out or a reaction is
 * pending. Block and Slash either return to Idle to use up leftover idle time or call it directly.
 * Tick and Hurt keep the slash-proximity and block timers running every frame so NextAttack can
 * read them. The attack states share _localTimer, _attackStateCounter and the body and weapon
 * damage info, and each state that changes damage values puts them back in its Clear step. When
 * IsEndOfStageBoss is false the instance instead plays a cutscene in which a horseman projectile
 * strikes it and it dies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using NLog;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Effects;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Messaging;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Engine.System.Helper;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.Effects;
using Paris.Game.Spells;
using Paris.System.FSM;
using Paris.Game.HUD;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Boss actor whose behavior is tuned through Global-scope properties; the single
    /// Instance-scope flag IsEndOfStageBoss chooses between the real fight and the cutscene variant
    /// that is killed by the horseman projectile.
    /// </summary>
    public class Wendigo : EnemyBoss, IBoss
    {        
        /// <summary>
        /// State ids for the boss-specific handlers. They are cast to byte and passed to the same
        /// state machine that also receives CharacterStates and EnemyBossStates ids, so their
        /// values must stay distinct from those.
        /// </summary>
        public enum WendigoStates : int
        {
            IntroLand = 11,
            IntroIdle,
            IntroRoar,
            Ram,
            Stomp,
            Blizzard,
            Psychosis,
            Block,
            Slash
        };

        /// <summary>
        /// Entries of the attack cycle. Count never appears in the cycle and serves as the "nothing
        /// chosen yet" value that Reset puts into _attackType.
        /// </summary>
        private enum AttackTypes : int
        {
            Idle,
            Stomp,
            PsychosisOrRam,
            Blizzard,
            
            Count,
        };

        /// <summary>
        /// Kinds of Blizzard projectile. Count is the loop bound when the spawn-order bag is filled
        /// and the "no previous projectile" marker, which matches no real type, so the first draw
        /// of a Blizzard is never rejected.
        /// </summary>
        private enum BlizzardProjectileTypes : int
        {
            Sword,
            Block,
            Deflectable,
            
            Count,
        };

        /// <summary>
        /// Phases in increasing order; NextAttack advances with ++_phase, so Desperate must follow
        /// Healthy and there is no phase after it.
        /// </summary>
        private enum PhaseTypes : int
        {
            Healthy,
            Desperate,

            Count,
        };

        /// <summary>
        /// TickProjectile places the horseman projectile at boss position + this offset + (1 -
        /// eased progress) * the off-screen offset; at eased 0 it sits 200 units to the right of
        /// its resting point, and at eased 1 it sits right on it.
        /// </summary>
        private static readonly Vector2 PROJECTILE_DRAW_OFFSET = new Vector2(-32, -32);
        private static readonly Vector2 PROJECTILE_OFFSCREEN_OFFSET = new Vector2(200, 0);

        /// <summary>
        /// Full displacement of the falling upper torso, mirrored by facing, reached when the cubic
        /// fall progress in StateDying hits 1.
        /// </summary>
        private static readonly Vector2 DEATH_UPPER_TORSO_FALL_OFFSET = new Vector2(5, 5);

        /// <summary>
        /// Cycle that NextAttack walks through one entry per call, wrapping to the start after the
        /// fourth entry; block and slash reactions do not use up an entry.
        /// </summary>
        private static readonly AttackTypes[] ATTACK_SEQUENCE = new AttackTypes[]
        {
            AttackTypes.Stomp,
            AttackTypes.PsychosisOrRam,
            AttackTypes.Blizzard,
            AttackTypes.Idle,
        };

        /// <summary>
        /// Animation set loaded into _horsemanProjectileAnim by Init.
        /// </summary>
        private const string HORSEMAN_PROJECTILE_ANIM = @"2d\Animations\Bosses\Horseman\Projectile\Projectile";
        /// <summary>
        /// Equals 16. Stomp targets are clamped to [16, playfield width - 16], and Blizzard needs
        /// the boss within 32 units of one of those two edge points before it is cast without a
        /// jump first.
        /// </summary>
        private const float ARENA_PADDING = 64f / 4f;

        /// <summary>
        /// INTRO_APPEAR_DELAY is how long StateIntro waits before moving the boss, and
        /// INTRO_APPEAR_DURATION is the length of the drop tween.
        /// </summary>
        private const float INTRO_APPEAR_START_OFFSET = 0f;
        private const float INTRO_APPEAR_DELAY = 4f;
        private const float INTRO_APPEAR_DURATION = 0.7f;
        private const float INTRO_IDLE_DURATION = 1f;

        /// <summary>
        /// Horseman projectile timing in seconds: a pause before it starts moving, the approach
        /// time scale, the eased progress at which the hit registers, the pause before it returns,
        /// and the return time scale.
        /// </summary>
        private const float PROJECTILE_MOVE_APPEAR_DELAY = 0.8f;
        private const float PROJECTILE_MOVE_APPEAR_DURATION = 0.75f;
        private const float PROJECTILE_MOVE_APPEAR_HIT_RATIO = 0.78f;
        private const float PROJECTILE_MOVE_RETURN_DELAY = 0.15f;
        private const float PROJECTILE_MOVE_RETURN_DURATION = 2f;

        /// <summary>
        /// Read only by TickProjectile, where it becomes the countdown from the horseman hit to the
        /// cutscene Kill.
        /// </summary>
        private const float DEATH_DELAY = 2.8f;
        /// <summary>
        /// The torso falls for 0.5 s; a cutscene instance then blinks for a further 1 s before it
        /// is hidden.
        /// </summary>
        private const float DEATH_UPPER_TORSO_FALL_DURATION = 0.5f;
        private const float DEATH_BLINK_DURATION = 1f;

        private const string CATEGORY_0_BOSS_CLASS = "0 - Boss (Class)";
        private const string CATEGORY_1_RAM_CLASS = "1 - Ram (Class)";
        private const string CATEGORY_2_STOMP_CLASS = "2 - Stomp (Class)";
        private const string CATEGORY_3_BLIZZARD_CLASS = "3 - Blizzard (Class)";
        private const string CATEGORY_4_PSYCHOSIS_CLASS = "4 - Psychosis (Class)";
        private const string CATEGORY_5_BLOCK_CLASS = "5 - Block (Class)";
        private const string CATEGORY_6_SLASH_CLASS = "6 - Slash (Class)";

        /// <summary>
        /// Read by the *Current properties to choose between the healthy and desperate values; only
        /// NextAttack changes it, and only Reset sets it back.
        /// </summary>
        private PhaseTypes _phase = PhaseTypes.Healthy;
        
        /// <summary>
        /// Position in ATTACK_SEQUENCE of the next attack to take; NextAttack wraps it to 0 once it
        /// reaches the length of the sequence.
        /// </summary>
        private int _attackSequenceIndex = 0;

        /// <summary>
        /// Chooses Psychosis when true and Ram when false, then flips after each use, so the
        /// PsychosisOrRam slot alternates between the two; the starting side is rolled from
        /// BehaviorRandomizer.
        /// </summary>
        private bool _attackPatternAB = false;
        /// <summary>
        /// Shared counter: Ram and Stomp count finished repetitions in it, and Blizzard counts the
        /// projectiles still to be spawned in it. Any state that uses it must set it in Attemp.
        /// </summary>
        private int _attackStateCounter = 0;

        /// <summary>
        /// Last attack taken from the sequence; reactions do not change it.
        /// </summary>
        private AttackTypes _attackType = AttackTypes.Count;

        /// <summary>
        /// Set only by OnIntroEnd and counted down only by StateStomp, which holds the Jumpantic
        /// animation until it reaches zero.
        /// </summary>
        private float _postIntroWaitTimer = 0f;

        /// <summary>
        /// True when the scene had an AvalonShip at Reset; the end-of-stage death then hands the
        /// weapon to the ship through a message instead of dropping it.
        /// </summary>
        private bool _waitForAvalon = false;
        /// <summary>
        /// Marks a Stomp that only repositions the boss to an arena edge before Blizzard: the
        /// landing does no stun or shake and leads into Blizzard instead of a repeat.
        /// </summary>
        private bool _jumpToBlizzard = false;
        /// <summary>
        /// Start and end of the current stomp jump; the jump reads only the X of the target, and
        /// the Y offset comes from StompCurveY.
        /// </summary>
        private Vector3 _jumpStartPosition;
        private Vector3 _jumpTargetPosition;

        /// <summary>
        /// Holds the first Stomp's Jumpantic back for this many seconds after the intro, through
        /// _postIntroWaitTimer.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("0 - Boss (Class)"), Description("Minor delay after intro")]
        public float IntroFirstAttackDelay { get; set; } = 0.5f;

        /// <summary>
        /// The phase changes when HP &lt;= MaxHP * ratio, checked only when NextAttack runs; with
        /// MaxHP 1000 and 0.5, an attack chosen at HP 500 or lower is already in the desperate
        /// phase.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("0 - Boss (Class)"), Description("HP Ratio required for the boss to change to Phase 2")]
        public float Phase2RequiredHPRatio { get; set; } = 0.5f;

        /// <summary>
        /// Read through IdleDurationCurrent when the Idle entry of the sequence starts.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("0 - Boss (Class)"), Description("Duration to idle (healthy)")]
        public float IdleDurationHealthy { get; set; } = 1f;

        /// <summary>
        /// Desperate-phase counterpart of IdleDurationHealthy, also read through
        /// IdleDurationCurrent.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("0 - Boss (Class)"), Description("Duration to idle (desperate)")]
        public float IdleDurationDespearate { get; set; } = 0.5f;

        /// <summary>
        /// Applied as positive X acceleration when RamLoop starts; the charge direction comes only
        /// from the sign of MaxSpeed.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("1 - Ram (Class)"), Description("Acceleration of the Ram Attack")]
        public float RamAccel { get; set; } = 500;
        
        /// <summary>
        /// Set as MaxSpeed on X and mirrored by facing, so the charge heads the way the boss faces;
        /// it drops to zero when the boss hits the wall.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("1 - Ram (Class)"), Description("Speed of the Ram Attack")]
        public float RamMaxSpeed { get; set; } = 170;

        /// <summary>
        /// Becomes the body damage while RamLoop runs; the wall hit and the Clear step put
        /// BodyDamage back.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("1 - Ram (Class)"), Description("Damage from the Ram Attack")]
        public int RamDamage { get; set; } = 100;

        /// <summary>
        /// Stun given to each active, living, grounded player when the ram hits a wall; zero or
        /// less turns the stun off.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Duration to stun the player upon hitting the wall.")]
        public float RamHitWallPlayerStunDuration { get; set; } = 1f;

        /// <summary>
        /// Number of charges per Ram attack in the healthy phase, read through
        /// RamRepeatCountCurrent: at 1 the first RamEnd leads to NextAttack, and at 2 (desperate)
        /// the state starts itself once more first.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Stomp attack repetitions (healthy)")]
        public int RamRepeatCountHealthy { get; set; } = 1;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Stomp attack repetitions (desperate)")]
        public int RamRepeatCountDesperate { get; set; } = 2;



        /// <summary>
        /// Evaluated at clamped progress 0..1; the result is the fraction of the horizontal
        /// distance covered, so a curve from 0 to 1 takes the boss from the start X to the target
        /// X.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Curve for the X axis movement when jumping")]
        public ParisCurve StompCurveX { get; set; } = new ParisCurve();

        /// <summary>
        /// Evaluated at the same progress and multiplied by -StompHeight; a value of 1 lifts the
        /// boss the full StompHeight above its start Y.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Curve for the Y axis movement when jumping")]
        public ParisCurve StompCurveY { get; set; } = new ParisCurve();

        /// <summary>
        /// Airborne time in seconds; progress is _localTimer / StompDuration.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Duration of the stomp attack")]
        public float StompDuration { get; set; } = 1.5f;

        /// <summary>
        /// Stun given to each active, living, grounded player on landing; zero or less turns it
        /// off, and a repositioning jump before Blizzard never stuns.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Duration to stun the player upon landing.")]
        public float StompPlayerStunDuration { get; set; } = 1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Height of the stomp attack")]
        public float StompHeight { get; set; } = 96f;

        /// <summary>
        /// Counted from the point where the idle animation replaces Land, not from the touchdown
        /// itself.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Duration to wait after the stomp.")]
        public float StompPostLandingDuration { get; set; } = 1.5f;

        /// <summary>
        /// Body damage while the Jump animation plays; landing and the Clear step put BodyDamage
        /// back.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Damage from the stomp attack")]
        public int StompDamage { get; set; } = 100;

        /// <summary>
        /// Pushback impulse of the body hitbox during the jump; set back to the game default on
        /// landing and in Clear.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Pushback from the stomp attack")]
        public int StompPushback { get; set; } = 250;

        /// <summary>
        /// Number of stomps per Stomp attack in the healthy phase, read through
        /// StompRepeatCountCurrent.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Stomp attack repetitions (healthy)")]
        public int StompRepeatCountHealthy { get; set; } = 1;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("2 - Stomp (Class)"), Description("Stomp attack repetitions (desperate)")]
        public int StompRepeatCountDesperate { get; set; } = 2;

        /// <summary>
        /// Also used as the pool key, so Init creates a pool for each of the three paths.
        /// </summary>
        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Wing flap projectile A to shoot")]
        public string BlizzardProjectilePathSword { get; set; } = @"Boss\Canada\WendigoProjectileSword";

        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Wing flap projectile B to shoot")]
        public string BlizzardProjectilePathBlock { get; set; } = @"Boss\Canada\WendigoProjectileBlock";

        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Wing flap projectile C to shoot")]
        public string BlizzardProjectilePathDeflectable { get; set; } = @"Boss\Canada\WendigoProjectileDeflectable";

        /// <summary>
        /// Gives the number of projectiles per Blizzard, rolled once in Attemp, and its Max also
        /// sets the pool size created for each projectile kind in Init.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Number of Wing Flap projectiles to spawn.")]
        public Range BlizzardProjectileCount { get; set; } = new Range(8, 14);

        /// <summary>
        /// Loaded into _localTimer in Attemp, but the countdown only starts once Blizzardloop
        /// plays, so this is measured from the end of the antic.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Delay before the first Wing Flap projectile.")]
        public float BlizzardProjectileInitialDelay { get; set; } = 0.5f;

        /// <summary>
        /// Rolled after each spawn except the last, which waits BlizzardEndExtraWindDuration
        /// instead.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Delay before each subsequent Wing Flap projectile.")]
        public Range BlizzardProjectileRepeatDelay { get; set; } = new Range(0.6f, 0.8f);

        /// <summary>
        /// The wind emitter sits this far from the left edge when the boss does not face right, and
        /// this far from the right edge when it does.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Offset from the left/right edge to spawn the wind particle effect.")]
        public float BlizzardParticleSpawnOffset { get; set; } = 32f;

        /// <summary>
        /// Offset added to the boss Y; with grid alignment 16 the rolled values reduce to the rows
        /// -80, -64, -48, -32 and -16.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Y offset where projectiles are allowed to spawn, relative to the boss.")]
        public Range BlizzardProjectileRangeY { get; set; } = new Range(-80, -16);

        /// <summary>
        /// A rolled Y is kept only if its distance from the previous projectile's Y lies in this
        /// range; on 16-unit rows from 24 to 48 that allows only gaps of 32 or 48.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Required scatter between randomly chosen projectile Y (to combat randomness picking the same value a lot).")]
        public Range BlizzardProjectileRangeScatter { get; set; } = new Range(24, 48);

        /// <summary>
        /// Rolled Y values are divided by this, cast to int (truncating toward zero) and multiplied
        /// back: -75 gives -4.69, then -4, then -64.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Required grid alignment for the projectiles")]
        public int BlizzardProjectileGridAlignment { get; set; } = 16;

        /// <summary>
        /// Acceleration = scale * chosen max speed on +X; a speed of 120 with scale 0.5 gives 60.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Acceleration of the spawn projectile, expressed as scale of the speed.")]
        public float BlizzardProjectileAccelerationXScale { get; set; } = 0.5f;

        /// <summary>
        /// Rolled per projectile; the boss's facing sets the sign of the max speed.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Speed to apply to the projectile spawned.")]
        public Range BlizzardProjectileMaxSpeedX { get; set; } = new Range(120, 150);

        /// <summary>
        /// Wind hold time after the last projectile is spawned, before Blizzardend may start.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Duration to hold the wing flap after the last wing flap projectile.")]
        public float BlizzardEndExtraWindDuration { get; set; } = 1.5f;

        /// <summary>
        /// Wind intensity goes linearly from 0 to 1 over this time during Blizzardloop: at 0.15 s
        /// with 0.3 it is 0.5.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Duration to ramp up the wind speed.")]
        public float BlizzardRampUpDuration { get; set; } = 0.3f;

        /// <summary>
        /// After Blizzardend starts, intensity goes linearly from 1 to 0 over this time, and
        /// NextAttack waits until it reaches 0.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Duration to ramp down the wind speed after the wing flap is finished.")]
        public float BlizzardRampDownDuration { get; set; } = 0.5f;

        /// <summary>
        /// Player passive speed at full intensity, scaled by intensity and pointed the opposite way
        /// to the boss's facing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Passive speed to apply to the player while the wing flap is active.")]
        public float BlizzardWindPassiveSpeed { get; set; } = 50f;

        /// <summary>
        /// Weather wind at full intensity, mirrored by facing and scaled by intensity.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Wind force to apply to the weather FX.")]
        public Vector2 BlizzardWeatherWindForce { get; set; } = new Vector2(200, 120);

        /// <summary>
        /// Body pushback impulse from the start of Blizzardloop; Clear puts the default back.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Knockback to apply to send you away from the boss once he hits you.")]
        public float BlizzardBossPushback { get; set; } = 250f;

        /// <summary>
        /// Measured by _localTimer from the moment the state is entered, so Flip and Psychosisantic
        /// time counts toward it; the effect only fires once Psychosisloop is playing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("4 - Psychosis (Class)"), Description("Delay to apply the Psychosis effect (from start of the roar).")]
        public float PsychosisEffectDelay { get; set; } = 0.3f;

        /// <summary>
        /// Loaded into _idleTimer after the effect fires; Idle then keeps Psychosisloop playing and
        /// holds the boss still for this long.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("4 - Psychosis (Class)"), Description("Duration to apply the Psychosis effect.")]
        public float PsychosisPostDuration { get; set; } = 4f;

        /// <summary>
        /// Rolled on every successful hit; on success the hit is remembered for
        /// BlockRememberHurtDuration and NextAttack may pick Block.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("5 - Block (Class)"), Description("Chance to block when hurt.")]
        public float BlockAfterHurtChance { get; set; } = 0.5f;

        /// <summary>
        /// Block ends after this many seconds, measured from Attemp, so any Flip and Blockbegin
        /// time counts.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("5 - Block (Class)"), Description("Duration to hold the block state.")]
        public float BlockActiveDuration { get; set; } = 2;

        /// <summary>
        /// How long a hit keeps Block pending; Tick counts it down without stopping at zero.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("5 - Block (Class)"), Description("Duration to remember to block state.")]
        public float BlockRememberHurtDuration { get; set; } = 2f;

        /// <summary>
        /// Set in Block's Clear; NextAttack will not pick Block again until it runs out.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("5 - Block (Class)"), Description("Duration before the block state can be activated again.")]
        public float BlockCooldownDuration { get; set; } = 1;

        /// <summary>
        /// Rolled only when the block roll failed and the target is inside the slash zone; with
        /// both chances at 0.5 a hit in range makes the slash ready 25% of the time.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("5 - Block (Class)"), Description("Chance to block when hurt.")]
        public float SlashAfterHurtChance { get; set; } = 0.5f;

        /// <summary>
        /// Relative to the boss position; the default covers X-64 to X+64 and Y-96 to Y+96 around
        /// the boss. The editor draws it in cyan when the boss is selected.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("6 - Slash (Class)"), Description("Zone to activate the slash attack.")]
        public Rectangle SlashActivationZone { get; set; } = new Rectangle(-64, -96, 128, 192);

        /// <summary>
        /// The target has to stay in the zone longer than this before the slash becomes ready; a
        /// qualifying hit fills the timer at once.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("6 - Slash (Class)"), Description("Delay to be 'in proximity' of boss before it tail attacks.")]
        public float SlashProximityActivateDuration { get; set; } = 2;

        /// <summary>
        /// Time outside the zone before the proximity timer and the readiness flag are cleared;
        /// short exits keep both.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("6 - Slash (Class)"), Description("Delay before resetting proximity timer if you leave range.")]
        public float SlashProximityClearDuration { get; set; } = 3;

        /// <summary>
        /// Set when Slash clears; NextAttack will not pick Slash again until it runs out.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("6 - Slash (Class)"), Description("Duration after slash before detection can happen again.")]
        public float SlashCooldownDuration { get; set; } = 3;

        /// <summary>
        /// Written to the weapon damage info in Slash Attemp; Clear puts WeaponDamage back.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("6 - Slash (Class)"), Description("Damage from the slash attack.")]
        public float SlashDamage { get; set; } = 100;


        /// <summary>
        /// Played when the intro landing starts.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Sounds"), Description("")]
        public SoundID NormalLandSound { get; set; } = new SoundID();

        /// <summary>
        /// StompJumpSound plays when the Jump animation starts; StompLandSound plays on touchdown.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Sounds"), Description("")]
        public SoundID StompJumpSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Sounds"), Description("")]
        public SoundID StompLandSound { get; set; } = new SoundID();

        /// <summary>
        /// RamAnticSound plays with each RamAntic, including the one after a Flip; RamLoopSound is
        /// requested on every tick while RamLoop plays.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Sounds"), Description("")]
        public SoundID RamAnticSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Sounds"), Description("")]
        public SoundID RamLoopSound { get; set; } = new SoundID("FoeWendigoStampede");

        /// <summary>
        /// RamHitWallSound plays when the charge hits the wall; IntroRoarSound plays at the start
        /// of the intro roar.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Sounds"), Description("")]
        public SoundID RamHitWallSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Sounds"), Description("")]
        public SoundID IntroRoarSound { get; set; } = new SoundID();

        /// <summary>
        /// Plays as Psychosisantic gives way to Psychosisloop.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Sounds"), Description("")]
        public SoundID PsychosisRoarSound { get; set; } = new SoundID();

        /// <summary>
        /// Requested on each tick that the horseman projectile moves or returns while its progress
        /// is below 1.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Sounds"), Description("Sound to be played when hitting an object.")]
        public SoundID HorsemanSpearSound { get; set; } = new SoundID();

        /// <summary>
        /// Requested on every tick while Blizzardantic or Blizzardloop plays.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Sounds")]
        public SoundID BlizzardSoundLoop { get; set; } = new SoundID();



        /// <summary>
        /// False selects the cutscene flow: horseman projectile, death without a weapon drop, and a
        /// call to Horseman.OnWendigoKilled. In tournament mode such an instance is made inactive
        /// at Reset.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("If this instance is an end-of-stage boss (isn't just a cutscene element that dies)")]
        public bool IsEndOfStageBoss { get; set; }
        


        /// <summary>
        /// Phase-dependent values; they are read when the value is used, so a phase change in
        /// NextAttack affects the next attack chosen.
        /// </summary>
        public float IdleDurationCurrent => (_phase == PhaseTypes.Healthy) ? IdleDurationHealthy : IdleDurationDespearate;
        public int RamRepeatCountCurrent => (_phase == PhaseTypes.Healthy) ? RamRepeatCountHealthy : RamRepeatCountDesperate;
        public int StompRepeatCountCurrent => (_phase == PhaseTypes.Healthy) ? StompRepeatCountHealthy : StompRepeatCountDesperate;

        /// <summary>
        /// Used only in StateIntro, to drop the boss from Y 0 to InitialPosition.
        /// </summary>
        private SplinePositionTween _motionTween = new SplinePositionTween();

        /// <summary>
        /// Second animator on the same animation set; it is shown only while dying and plays "Body"
        /// while the main animator plays "Legs".
        /// </summary>
        private AnimatedObject2d _upperTorsoAnim = new AnimatedObject2d();
        /// <summary>
        /// Horseman projectile of the cutscene; it is visible only for instances that are not
        /// end-of-stage bosses.
        /// </summary>
        private AnimatedObject2d _horsemanProjectileAnim = new AnimatedObject2d();
        
        /// <summary>
        /// Time driving the projectile's eased progress; it is not reset when the return starts, so
        /// the return continues from the approach's value.
        /// </summary>
        private float _horsemanProjectileMoveTimer = 0f;
        /// <summary>
        /// While above zero, the move timer is frozen; it is set to 0.8 s before the approach and
        /// 0.15 s before the return.
        /// </summary>
        private float _horsemanProjectilePauseTimer = 0f;
        private bool _horsemanProjectileReturn = false;
        
        /// <summary>
        /// Set to DEATH_DELAY when the projectile hits and counted down in IntroRoar only after the
        /// return has started; Kill runs when it reaches zero.
        /// </summary>
        private float _horsemanHitTargetTimer = 0f;

        /// <summary>
        /// Bag of the three projectile kinds in shuffled order; drawing walks through it and
        /// reshuffles after the last entry, so each kind comes up once per pass.
        /// </summary>
        private List<BlizzardProjectileTypes> _blizzardProjectileSpawnOrderList = new List<BlizzardProjectileTypes>();
        

        /// <summary>
        /// Wind effect; its project comes from WindParticlePath, and its emitters run only during
        /// Blizzardloop.
        /// </summary>
        private ParticleSystem _windParticleSystem = new ParticleSystem();
        
        /// <summary>
        /// Elapsed time for the wind ramp; Attemp sets it to zero, and so does the start of
        /// Blizzardend.
        /// </summary>
        private float _windIntensityTimer = 0f;
        
        /// <summary>
        /// Previous projectile kind and Y, so the next spawn can differ from both. They keep their
        /// values between Blizzard attacks, and only Reset clears them; the Y starts at -1.
        /// </summary>
        private BlizzardProjectileTypes _blizzardPreviousProjectileType = BlizzardProjectileTypes.Count;
        private float _blizzardPreviousY = -1f;
        private int _blizzardProjectileSpawnOrderIndex = 0;

        /// <summary>
        /// Both are only decremented in Tick and may go negative; the checks compare against zero.
        /// </summary>
        private float _blockCooldown = 0f;
        private float _blockRememberHurtTimer = 0f;

        /// <summary>
        /// Remaining idle time. Block and Slash also count it down, so a reaction that cut into
        /// Idle goes back to Idle for whatever time is left.
        /// </summary>
        private float _idleTimer = 0f;
        /// <summary>
        /// Slash reaction state: the cooldown after a slash, the readiness flag read by Idle and
        /// NextAttack, and the inside/outside-zone timers that Tick advances.
        /// </summary>
        private float _slashAttackCooldown = 0f;
        private bool _slashProximityReactionReady = false;
        private float _slashProximityActivateTimer = 0f;
        private float _slashProximityClearTimer = 0f;

        /// <summary>
        /// Setting a non-empty path reloads the project and re-initialises and resets the system;
        /// an empty path only stores the value and leaves the loaded project in place.
        /// </summary>
        [ParticlePath, GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("3 - Blizzard (Class)"), Description("Path for the particle system project")]
        public string WindParticlePath
        {
            get => _windParticlePath;
            set
            {
                _windParticlePath = value;
                if(!string.IsNullOrEmpty(_windParticlePath))
                {
                    _windParticleSystem.Uninit();
                    _windParticleSystem.Project = ContextManager.Singleton.LoadContent<ParticleSystemProject>(_windParticlePath);
                    _windParticleSystem.Init();
                    _windParticleSystem.Reset();
                }
            }
        }
        private string _windParticlePath = "";

        private string _psychosisSpellPath = "";
        /// <summary>
        /// A non-null, non-empty path loads and initialises the spell; an empty value only stores
        /// the string, leaving any spell already loaded in _psychosisSpell.
        /// </summary>
        [SpellPath, GameObjectAttributes(GameObjectAttributes.PropertyScope.Global)]
        [Category("Class"), Description("Spell applied if psychosis hits a player.")]
        public string PsychosisSpell
        {
            get => _psychosisSpellPath;
            set
            {
                _psychosisSpellPath = value;
                if (_psychosisSpellPath != null && _psychosisSpellPath.Length > 0)
                {
                    _psychosisSpell = ContextManager.Singleton.LoadContent<Spell>(_psychosisSpellPath);
                    _psychosisSpell.Init();
                }
            }
        }
        private Spell _psychosisSpell;


        /// <summary>
        /// Only an end-of-stage boss processes the intro end, and then only while in one of its
        /// intro states or when the base class reports it should.
        /// </summary>
        protected override bool ShouldProcessBossIntroEnd => (IsEndOfStageBoss && (_fsm.IsInState((byte)WendigoStates.IntroIdle) 
            || _fsm.IsInState((byte)WendigoStates.IntroLand) || _fsm.IsInState((byte)WendigoStates.IntroRoar) 
            || base.ShouldProcessBossIntroEnd)) ;
        


        public LocID BossName { get; } = new LocID("bossWendigo");
        public BossIntroTypes BossIntroType => BossIntroTypes.WarningManualEnd;
        /// <summary>
        /// The HUD shows once the intro warning has started, or whenever the boss is outside the
        /// base Intro state and all three boss-specific intro states.
        /// </summary>
        public bool IsHUDVisible => _introPlayWarning || (!_fsm.IsInState((byte)(EnemyBossStates.Intro)) 
            && !_fsm.IsInState((byte)(WendigoStates.IntroLand)) && !_fsm.IsInState((byte)(WendigoStates.IntroRoar)) 
            && !_fsm.IsInState((byte)(WendigoStates.IntroIdle)) );

        

        /// <summary>
        /// Instances start active and do not wait to be activated.
        /// </summary>
        public Wendigo() : base(){ StartActive = true; }
        /// <summary>
        /// Sets up the extra animators and the wind system, and creates pools for the Blizzard
        /// projectiles. Each pool holds the maximum projectile count, 14 by default, enough for a
        /// whole Blizzard.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // The torso animator shares the boss's own animation set, which is where its "Body"
            // animation comes from.
            _upperTorsoAnim.AnimationSetPath = AnimationSet;
            _upperTorsoAnim.Init();

            _horsemanProjectileAnim.AnimationSetPath = Wendigo.HORSEMAN_PROJECTILE_ANIM;
            _horsemanProjectileAnim.Init();
            
            _windParticleSystem.Init();

            GameObjectPoolManager.Singleton.AddPool(BlizzardProjectilePathSword, (int)BlizzardProjectileCount.Max);
            GameObjectPoolManager.Singleton.AddPool(BlizzardProjectilePathBlock, (int)BlizzardProjectileCount.Max);
            GameObjectPoolManager.Singleton.AddPool(BlizzardProjectilePathDeflectable, (int)BlizzardProjectileCount.Max);
        }

        /// <summary>
        /// Releases the wind particle project; WindParticlePath's setter has to run again before
        /// the system has a project.
        /// </summary>
        public override void Uninit()
        {
            base.Uninit();

            _windParticleSystem.Uninit();
            _windParticleSystem.Project = null;
        }

        /// <summary>
        /// Registers the boss state handlers after the base ones, in the same order as
        /// WendigoStates from IntroLand to Slash.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(this.StateIntroLand));
            _fsm.AddState(new FSM.State(this.StateIntroIdle));
            _fsm.AddState(new FSM.State(this.StateIntroRoar));
            _fsm.AddState(new FSM.State(this.StateRam));
            _fsm.AddState(new FSM.State(this.StateStomp));
            _fsm.AddState(new FSM.State(this.StateBlizzard));
            _fsm.AddState(new FSM.State(this.StatePsychosis));
            _fsm.AddState(new FSM.State(this.StateBlock));
            _fsm.AddState(new FSM.State(this.StateSlash));
        }

        /// <summary>
        /// Puts every phase, sequence, reaction, cutscene and Blizzard value back to its start,
        /// then chooses the entry state: Idle in the editor, inactive for a tournament
        /// non-end-of-stage instance, and Intro otherwise.
        /// </summary>
        public override void Reset()
        {
            // Cleared before base.Reset runs.
            _canThink = false;
            base.Reset();

            _phase = PhaseTypes.Healthy;
            _attackSequenceIndex = 0;
            // The first PsychosisOrRam slot gives Psychosis or Ram with equal odds, drawn from
            // BehaviorRandomizer so it follows that randomizer's seed.
            _attackPatternAB = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f;
            _attackStateCounter = 0;
            _attackType = AttackTypes.Count;

            _slashAttackCooldown = 0;
            _slashProximityActivateTimer = 0f;
            _slashProximityClearTimer = 0f;
            _slashProximityReactionReady = false;

            _blockCooldown = 0;
            _blockRememberHurtTimer = 0f;

            _introPlayWarning = false;

            _upperTorsoAnim.Reset();
            _upperTorsoAnim.Visible = false;
            _upperTorsoAnim.SetPosition(Position);
            
            _horsemanProjectileReturn = false;
            _horsemanProjectileMoveTimer = 0f;
            _horsemanProjectilePauseTimer = 0f;
            _horsemanProjectileAnim.Reset();
            _horsemanProjectileAnim.Visible = false;
            
            _blizzardPreviousProjectileType = BlizzardProjectileTypes.Count;
            _blizzardPreviousY = -1;
            _blizzardProjectileSpawnOrderList.Clear();
            
            // Refills the bag in enum order before shuffling, so the result depends only on the
            // randomizer and not on the previous order.
            for (int i = 0; i < (int)BlizzardProjectileTypes.Count; ++i)
            {
                _blizzardProjectileSpawnOrderList.Add((BlizzardProjectileTypes)i);
            }
            _blizzardProjectileSpawnOrderList.Shuffle(BehaviorRandomizer);
            _blizzardProjectileSpawnOrderIndex = 0;
            
            
            // Puts the wind system back at the boss and leaves it silent until Blizzard starts its
            // emitters.
            _windParticleSystem.InitialPosition = Position.ToVector2();
            _windParticleSystem.Position = Position.ToVector2();
            _windParticleSystem.Reset();
            _windParticleSystem.StopEmitters();

            
            Animator.BlinkType = AnimatedObject2d.BlinkTypes.Normal;

            // In the editor the boss idles in place instead of playing the intro.
            if (GameContextManager.Singleton.EditorMode)
            {
                _fsm.SetState((byte)CharacterStates.Idle);
            }
            else if (!IsEndOfStageBoss && GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
            {
                // Also turned off: activation by coming on screen, so the instance stays inactive.
                Active = false;
                ActivateByScreenVisibility = false;
            }
            else
            {
                _fsm.SetState((byte)EnemyBossStates.Intro);
            }

            // Tournament mode never waits for the ship; otherwise the check looks for any
            // AvalonShip in the active scene at the moment of Reset.
            if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
            {
                _waitForAvalon = false;
            }
            else
            {
                //check for avalon
                _waitForAvalon = Scene2d.Active.GetGameObjectsOfType<AvalonShip>().Any();
            }
        }

        /// <summary>
        /// After reseeding, the Psychosis/Ram start side and the bag order are drawn again from the
        /// new seed; the bag index is left as it was.
        /// </summary>
        public override void SetNewRandomizersSeed(int seed)
        {
            base.SetNewRandomizersSeed(seed);
            _attackPatternAB = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f;

            _blizzardProjectileSpawnOrderList.Clear();

            for (int i = 0; i < (int)BlizzardProjectileTypes.Count; ++i)
            {
                _blizzardProjectileSpawnOrderList.Add((BlizzardProjectileTypes)i);
            }
            _blizzardProjectileSpawnOrderList.Shuffle(BehaviorRandomizer);
        }
        
        /// <summary>
        /// Draws the torso, the horseman projectile and the wind particles after the base
        /// rendering; the torso is drawn only when the main animator would be drawn.
        /// </summary>
        public override void Render()
        {
            base.Render();

            if(ShouldRenderAnimator)
            {
                if (Animator.Visible)
                {
                    // During the dying blink the torso is drawn only while the animator reports it
                    // is blinking, so both halves blink together.
                    if (Animator.BlinkType != AnimatedObject2d.BlinkTypes.Dying || Animator.IsBlinking)
                    {
                        if(_upperTorsoAnim.Visible)
                        {
                            _upperTorsoAnim.Render(GetRenderPriority());
                        }
                    }
                }
            }

            if (_horsemanProjectileAnim.Visible)
            {
                _horsemanProjectileAnim.Render(GetRenderPriority());
            }
            
            _windParticleSystem.Render();
        }

        /// <summary>
        /// Selecting the boss in the editor draws the slash activation zone in world space.
        /// </summary>
        public override void RenderEditor()
        {
            base.RenderEditor();

            if(Selected)
            {
                Renderer.Singleton.DrawRectangle(SlashActivationZone.OffsetExt(Position), Color.Cyan, 0, false);
            }
        }

        /// <summary>
        /// Left empty: the base implementation is not called when the boss moves outside the scene.
        /// </summary>
        public override void OnMovedOutsideScene()
        {
        }

        /// <summary>
        /// After a hit that the base accepts, rolls the block chance first; only if that roll fails
        /// and the target is in the slash zone does it roll the slash chance, so a single hit never
        /// sets up both reactions.
        /// </summary>
        public override bool Hurt(DamageInfo damageInfo)
        {
            bool res = base.Hurt(damageInfo);

            if (res)
            {
                if (ParisMath.GetRandom(BehaviorRandomizer) < BlockAfterHurtChance)
                {
                    _blockRememberHurtTimer = BlockRememberHurtDuration;
                }
                else if(IsInSlashRange() && ParisMath.GetRandom(BehaviorRandomizer) < SlashAfterHurtChance)
                {
                    // Filling the activate timer to the full duration means that staying in the
                    // zone for one more tick also sets readiness in Tick.
                    _slashProximityReactionReady = true;
                    _slashProximityActivateTimer = SlashProximityActivateDuration;
                }
            }

            return res;
        }

        /// <summary>
        /// False when there is no target; otherwise tests the target's world collision box against
        /// the zone moved to the boss position.
        /// </summary>
        private bool IsInSlashRange()
        {
            return _target != null && _target.BodyComponent.GetCollisionAtWorldPos().Intersects(SlashActivationZone.OffsetExt(Position));
        }

        /// <summary>
        /// Runs every frame in every state, so reactions build up while the boss is in the middle
        /// of another attack; NextAttack only reads them when an attack ends.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            
            // Inside the zone the activate timer climbs; with the 2 s default, readiness is set on
            // the first tick after 2 s in range.
            if (IsInSlashRange())
            {
                _slashProximityActivateTimer += deltaTime;
                _slashProximityClearTimer = 0f;//reset timer

                if (_slashProximityActivateTimer > SlashProximityActivateDuration)
                {
                    _slashProximityReactionReady = true;
                }
            }
            else
            {
                // Outside the zone, readiness stays in place until the player has been away for
                // SlashProximityClearDuration; a return before then cancels the clearing.
                _slashProximityClearTimer += deltaTime;
                if (_slashProximityClearTimer >= SlashProximityClearDuration)
                {
                    _slashProximityActivateTimer = 0f;//reset timer
                    _slashProximityReactionReady = false;
                }
            }

            // Plain decrements; these timers go below zero, and every reader checks <= 0 or > 0.
            _blockRememberHurtTimer -= deltaTime;
            _blockCooldown -= deltaTime;
            _slashAttackCooldown -= deltaTime;

            // The torso copies the main animator's flip every tick so it mirrors with the legs
            // during the death.
            if(_upperTorsoAnim.Visible)
            {
                _upperTorsoAnim.HorizontalFlipped = Animator.HorizontalFlipped;
                _upperTorsoAnim.Tick(deltaTime);
            }

            if(_horsemanProjectileAnim.Visible)
            {
                _horsemanProjectileAnim.Tick(deltaTime);
            }
            
            _windParticleSystem.Tick(deltaTime);
        }
        
        /// <summary>
        /// Moves the horseman projectile along a cosine ease; the approach uses progress 0 to 0.5
        /// and the return uses 0.5 to 1 of the same curve. Called by IntroRoar and by StateDying
        /// for the cutscene instance.
        /// </summary>
        private void TickProjectile(float deltaTime)
        {
            // Progress is computed from the move timer before this tick's increment. The approach
            // maps timer/0.75 into [0,0.5] and reaches 0.5 at 0.375 s. The return maps timer/2
            // into [0.5,1]; since the timer continues from about 0.375, the projectile stays put
            // until the timer passes 1.0 and reaches progress 1 at 2.0.
            float progress = _horsemanProjectileReturn ? ParisMath.Clamp(_horsemanProjectileMoveTimer / PROJECTILE_MOVE_RETURN_DURATION, 0.5f, 1.0f) : ParisMath.Clamp(_horsemanProjectileMoveTimer / PROJECTILE_MOVE_APPEAR_DURATION, 0f, 0.5f);
            // Eased value 1 - (cos(2πp)+1)/2: p=0 gives 0, p=0.25 gives 0.5, p=0.5 gives 1, p=0.75
            // gives 0.5 and p=1 gives 0, so the approach eases in and the return eases back out.
            float easedProgress = 1f - ((float)Math.Cos(progress * Math.PI * 2) + 1f) / 2f;
            
            // The pause timer freezes movement: 0.8 s before the approach and 0.15 s before the
            // return.
            if (_horsemanProjectilePauseTimer <= 0)
            {
                _horsemanProjectileMoveTimer += deltaTime;
            }
            else
            {
                _horsemanProjectilePauseTimer -= deltaTime;
            }

            // Sound is requested while moving, or during the return, until progress reaches 1.
            if(_horsemanProjectilePauseTimer <= 0 || _horsemanProjectileReturn)
            {
                if (progress < 1f)
                {
                    AudioManager.Singleton.PlaySound(HorsemanSpearSound);
                }
            }
            
            // Position follows the boss every tick: with eased 0.5 the projectile is 100 units
            // right of its resting point.
            _horsemanProjectileAnim.SetPosition(Position2D + Wendigo.PROJECTILE_DRAW_OFFSET + (1f - easedProgress) * Wendigo.PROJECTILE_OFFSCREEN_OFFSET);
            
            if (!_horsemanProjectileReturn)
            {
                // The hit triggers once, when the eased value passes 0.78 (about 0.26 s into the
                // approach). It plays the boss's hurt sound and flash and starts the countdown
                // that IntroRoar uses to kill the boss.
                if (_horsemanHitTargetTimer <= 0 && easedProgress >= PROJECTILE_MOVE_APPEAR_HIT_RATIO)
                {
                    AudioManager.Singleton.PlaySound(HurtSound);
                    _paletteFlashFX.Start(Effects.PaletteFlashAnimation.HURT);
                    _horsemanHitTargetTimer = DEATH_DELAY;
                }

                // On arrival the return starts after a short pause; from then on the hit branch is
                // skipped.
                if (easedProgress >= 1f)
                {
                    _horsemanProjectileReturn = true;
                    _horsemanProjectilePauseTimer = PROJECTILE_MOVE_RETURN_DELAY;
                }
            }
        }

        /// <summary>
        /// Healthy advances once HP is at or below the ratio of MaxHP; Desperate is final.
        /// </summary>
        private bool ShouldAdvancePhase()
        {
            switch (_phase)
            {
                case PhaseTypes.Healthy:
                    if (HP <= MaxHP * Phase2RequiredHPRatio)
                    {
                        return true;
                    }
                    break;
                case PhaseTypes.Desperate:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Picks the next state in priority order: phase check, then a ready slash, then a
        /// remembered hit leading to Block, then the next entry of ATTACK_SEQUENCE. Reactions
        /// return early without using up a sequence entry.
        /// </summary>
        private void NextAttack()
        {
            // Advances at most one phase per call; the check runs only here, so a boss brought
            // below the threshold mid-attack changes phase when that attack ends.
            if (ShouldAdvancePhase())
            {
                ++_phase;
            }

            AttackTypes[] seq = ATTACK_SEQUENCE;

            // Wraps the index before reading it: after Idle at index 3, the index is 4 and goes
            // back to 0 for Stomp.
            if (_attackSequenceIndex >= seq.Length)
            {
                _attackSequenceIndex = 0;
            }

            // Slash needs all four: target in the zone, cooldown over, readiness set, and not
            // already slashing.
            if(IsInSlashRange() && _slashAttackCooldown <= 0f && _slashProximityReactionReady && !_fsm.IsInState((byte)WendigoStates.Slash))
            {
                _fsm.ChangeState((byte)WendigoStates.Slash);
                return;
            }

            // Block needs an expired cooldown and a hit still remembered.
            if(_blockCooldown <= 0f && _blockRememberHurtTimer > 0f && !_fsm.IsInState((byte)WendigoStates.Block))
            {
                _fsm.ChangeState((byte)WendigoStates.Block);
                return;
            }

            // Cleared here so only the Blizzard branch below can turn a Stomp into a repositioning
            // jump.
            _jumpToBlizzard = false;
            _attackType = seq[_attackSequenceIndex];
            _attackSequenceIndex++;

            // Forcing falls back to the first Player in the scene, so a target is usually
            // available for the attack just chosen.
            UpdateTarget(true);

            switch (_attackType)
            {
                case AttackTypes.Idle:
                    _idleTimer = IdleDurationCurrent;
                    _fsm.ChangeState((byte)CharacterStates.Idle);
                    break;
                case AttackTypes.Stomp:
                    // Without a target the stomp is skipped by recursing, which moves on to
                    // PsychosisOrRam; that entry needs no target, so the recursion ends.
                    if (_target != null)
                    {
                        _fsm.ChangeState((byte)WendigoStates.Stomp);
                    }
                    else
                    {
                        NextAttack();
                    }
                    break;
                case AttackTypes.Blizzard:
                    // Casts in place only when within 32 units of an edge point: on a 400-wide
                    // playfield those points are 16 and 384, so X=40 casts directly, while X=200
                    // first jumps to an edge through Stomp.
                    if (Math.Abs(Position.X - ARENA_PADDING) > 32f && Math.Abs(Position.X - (Scene2d.Active.PlayfieldSize.X - ARENA_PADDING)) > 32f)
                    {
                        _jumpToBlizzard = true;
                        _fsm.ChangeState((byte)WendigoStates.Stomp);
                    }
                    else
                    {
                        _fsm.ChangeState((byte)WendigoStates.Blizzard);
                    }
                    break;
                case AttackTypes.PsychosisOrRam:
                    // Uses the current flag, then flips it, so the next PsychosisOrRam slot picks
                    // the other attack.
                    _fsm.ChangeState(_attackPatternAB ? (byte)WendigoStates.Psychosis : (byte)WendigoStates.Ram);
                    _attackPatternAB = !_attackPatternAB;
                    break;
            }
        }
        /// <summary>
        /// Starts the fight by choosing the first attack, normally the Stomp at index 0, and arms
        /// the delay that holds that stomp's Jumpantic.
        /// </summary>
        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();
            _postIntroWaitTimer = IntroFirstAttackDelay;
            NextAttack();
        }

        /// <summary>
        /// Takes GetTarget's result when there is one. With force, it falls back to the first
        /// Player in the scene. If neither finds a player, the previous _target is kept rather than
        /// cleared.
        /// </summary>
        public void UpdateTarget(bool force = false)
        {
            Player target = GetTarget();

            if(target == null && force)
            {
                target = base.Scene.GetGameObjectsOfType<Player>().FirstOrDefault();
            }

            if (target != null)
            {
                _target = target;
            }
        }

        /// <summary>
        /// Pushes every Player and scales every WeatherFX in the active scene by the same
        /// intensity; intensity 0 sets player passive speed to zero and weather back to its
        /// unscaled spawn interval with no wind.
        /// </summary>
        private void ApplyWind(float intensity)
        {
            var list = Scene2d.Active.GameObject2dList;
            for (int i = 0; i < list.Count; ++i)
            {
                var obj = list[i].GameObject;

                Player player = obj as Player;
                WeatherFX weatherFX = obj as WeatherFX;

                if (player != null)
                {
                    // Facing left at intensity 0.5 with speed 50 gives (25,0,0): players are
                    // pushed away from the side the boss faces.
                    player.BodyComponent.PlayfieldPassiveSpeed = BlizzardWindPassiveSpeed * ((!IsFacingRight) ? 1 : -1) * Vector3.UnitX * intensity;
                }
                else if (weatherFX != null)
                {
                    // Spawn interval scale goes from 1 at intensity 0 to 0.5 at full intensity.
                    weatherFX.SpawnIntervalScale = 1f - intensity * 0.5f;
                    weatherFX.WindForce = BlizzardWeatherWindForce.InvertFacing(!IsFacingRight) * intensity;
                }
            }
        }
        /// <summary>
        /// Holds the boss at its initial X but at Y 0 with displacement off, raises the warning
        /// after 0.3 s, and after 4 s tweens down to InitialPosition over 0.7 s before IntroLand.
        /// </summary>
        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    Animator.CurrentAnimationName = "Jump";
                    BodyComponent.Displacement.Enabled = false;
                    // Displacement is disabled here so the tween alone controls position; Clear
                    // turns it back on.
                    Position = new Vector3(InitialPosition.X, 0f, 0f);
                    _localTimer = 0f;
                    // Start and both remaining tween points are the initial position, so the tween
                    // takes the boss straight from Y 0 to there.
                    _motionTween.Start(Position2D, InitialPosition.ToVector2(), InitialPosition.ToVector2(), INTRO_APPEAR_DURATION);
                    break;

                case FSM.StateStep.Tick:
                    // Music is faded out on every tick where it is still playing.
                    if (AudioManager.Singleton.IsMusicPlaying)
                    {
                        AudioManager.Singleton.StopMusic(.5f);
                    }

                    _localTimer += deltaTime;

                    // From 0.3 s on, the warning flag also makes IsHUDVisible true.
                    if(_localTimer >= 0.3f)
                    {
                        _introPlayWarning = true;
                    }
                    
                    // Once the tween is done, the boss is at InitialPosition.
                    if(_localTimer >= INTRO_APPEAR_DELAY)
                    {
                        _motionTween.Tick(deltaTime);
                        Position = _motionTween.Position.ToVector3();

                        if (_motionTween.Progress >= 1)
                        {
                            _fsm.ChangeState((byte)WendigoStates.IntroLand);
                        }
                    }
                    break;
                case FSM.StateStep.Clear:
                    // Needed because Attemp disabled displacement; without this the boss could not
                    // move in later states.
                    BodyComponent.Displacement.Enabled = true;
                    break;
                case FSM.StateStep.Finalize:
                    break;
            }
        }
        /// <summary>
        /// Plays the landing sound and animation, then moves to IntroIdle once the animation
        /// finishes.
        /// </summary>
        private void StateIntroLand(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    AudioManager.Singleton.PlaySound(NormalLandSound);
                    Animator.CurrentAnimationName = "Land";
                    break;

                case FSM.StateStep.Tick:
                    if (Animator.Finished)
                    {
                        _fsm.ChangeState((byte)WendigoStates.IntroIdle);
                    }
                    break;
            }
        }
        /// <summary>
        /// Waits 1 s on the idle animation before the roar.
        /// </summary>
        private void StateIntroIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    Animator.CurrentAnimationName = "Idle";
                    _localTimer = 0f;
                    break;

                case FSM.StateStep.Tick:
                    _localTimer += deltaTime;
                    if(_localTimer >= 1f)
                    {
                        _fsm.ChangeState((byte)WendigoStates.IntroRoar);
                    }
                    break;
            }
        }
        /// <summary>
        /// End-of-stage bosses roar and then announce the intro end. The cutscene instance roars
        /// while the horseman projectile flies in, hits and returns, then kills itself.
        /// </summary>
        private void StateIntroRoar(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    // Cutscene setup: the projectile starts its 0.8 s appear pause with the hit
                    // not yet registered.
                    if (!IsEndOfStageBoss)
                    {
                        Animator.CurrentAnimationName = "Roarhorsemancutscene";

                        _horsemanProjectileReturn = false;
                        _horsemanHitTargetTimer = 0f;
                        _horsemanProjectileAnim.Visible = true;
                        // Absolute position, overwritten relative to the boss on the first
                        // TickProjectile.
                        _horsemanProjectileAnim.SetPosition(PROJECTILE_OFFSCREEN_OFFSET);
                        _horsemanProjectilePauseTimer = PROJECTILE_MOVE_APPEAR_DELAY;
                    }
                    else
                    {
                        Animator.CurrentAnimationName = "Roar";
                    }
                    AudioManager.Singleton.PlaySound(IntroRoarSound);
                    break;

                case FSM.StateStep.Tick:
                    // Without force, this only picks up a target that GetTarget provides.
                    UpdateTarget();

                    if (!IsEndOfStageBoss)
                    {
                        TickProjectile(deltaTime);
                        
                        // The 2.8 s hit countdown runs only after the return starts, so Kill
                        // follows the arrival by that time plus the return pause.
                        if (_horsemanProjectileReturn)
                        {
                            _horsemanHitTargetTimer -= deltaTime;

                            if(_horsemanHitTargetTimer <= 0)
                            {
                                this.Kill();
                            }
                        }
                    }
                    else
                    {
                        // After the roar the idle animation starts and BossIntroEnd is sent;
                        // ShouldProcessBossIntroEnd accepts it while the boss is still in this
                        // state.
                        if (Animator.Finished)
                        {
                            PlayAnimation(GetIdleAnimName(), false);
                            this.SendMessageAll((int)GameMessageType.BossIntroEnd);
                        }
                    }
                    break;
                case FSM.StateStep.Clear:
                    break;
                case FSM.StateStep.Finalize:
                    break;
            }
        }
        /// <summary>
        /// Splits the boss into legs on the main animator and a body on the torso animator, drops
        /// the torso with a cubic ease, then either runs the end-of-stage death (effect, blink,
        /// disappear, weapon) or, for the cutscene instance, blinks, hides and tells the Horseman.
        /// </summary>
        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    // The torso animator was hidden since Reset; from here it draws on top of the
                    // legs.
                    _upperTorsoAnim.Visible = true;
                    _upperTorsoAnim.CurrentAnimationName = "Body";
                    Animator.CurrentAnimationName = "Legs";
                    _localTimer = 0f;
                    StopHurt();
                    Die();

                    _hasShield = false;
                    _bossDeathFXStarted = false;
                    _bossDeathFXTimer = 0f;
                    PlayDeathSound();

                    // Acceleration and max speed are set on Y only, letting the body fall under
                    // the fall settings.
                    BodyComponent.Displacement.Acceleration = FallAcceleration * Vector3.UnitY;
                    BodyComponent.Displacement.MaxSpeed = FallMaxSpeed * Vector3.UnitY;

                    // Only an end-of-stage death stops the music, checks achievements and sends
                    // BossDeath.
                    if (this.IsEndOfStageBoss)
                    {
                        AudioManager.Singleton.StopMusic(.5f);
                        
                        this.CheckEndOfStageBossDeathAchievements();
                        this.SendMessageAll((int)GameMessageType.BossDeath);
                    }
                    break;

                case FSM.StateStep.Tick:
                    if (!IsEndOfStageBoss)
                    {
                        TickProjectile(deltaTime);
                    }

                    // Cubic ease on time before this tick's increment: at 0.25 s, 0.5 cubed gives
                    // 0.125, so the torso has moved 0.625 of the 5 units on each axis.
                    float torsoFallProgress = ParisMath.Clamp(_localTimer / DEATH_UPPER_TORSO_FALL_DURATION, 0f, 1f);
                    torsoFallProgress = torsoFallProgress * torsoFallProgress * torsoFallProgress;
                    _localTimer += deltaTime;

                    Vector2 fallOffset = Wendigo.DEATH_UPPER_TORSO_FALL_OFFSET;

                    // The offset is mirrored by facing, so the torso slides toward the side set by
                    // IsFacingRight.
                    _upperTorsoAnim.SetPosition(Animator.Position2D + fallOffset.InvertFacing(IsFacingRight) * torsoFallProgress);

                    if (torsoFallProgress >= 1f)
                    {
                        // The end-of-stage boss gets no blink window and goes straight to its
                        // death effect once the torso lands; the cutscene instance blinks until
                        // 1.5 s.
                        float extraBlinkingTime = (IsEndOfStageBoss) ? 0f : DEATH_BLINK_DURATION;

                        if (_localTimer < DEATH_UPPER_TORSO_FALL_DURATION + extraBlinkingTime)
                        {
                            // Switches the animator to the dying blink once; Render then shows the
                            // torso only on the blink's visible frames.
                            if(!IsEndOfStageBoss && Animator.BlinkType != AnimatedObject2d.BlinkTypes.Dying)
                            {
                                Animator.BlinkType = AnimatedObject2d.BlinkTypes.Dying;
                                Animator.BlinkTime = BOSS_DEATH_BLINK_INTERVAL;
                            }
                        }
                        else
                        {
                            // At the end of the blink window the cutscene animator is hidden and
                            // its blink set back to normal.
                            if (!IsEndOfStageBoss && Animator.BlinkType != AnimatedObject2d.BlinkTypes.Normal)
                            {
                                Animator.BlinkType = AnimatedObject2d.BlinkTypes.Normal;
                                Animator.Visible = false;
                            }

                            if (this.IsEndOfStageBoss)
                            {
                                // The death effect and flash start once; the timer then drives
                                // blinking and finally disappearance.
                                if (!_bossDeathFXStarted)
                                {
                                    GameObjectPoolManager.Singleton.SpawnObject(BOSS_DEATH_FX, BossDeathPosition, true);
                                    StartHurtPaletteFlash();

                                    _bossDeathFXStarted = true;
                                }

                                _bossDeathFXTimer += deltaTime;

                                // After the disappear delay the boss stays invisible, and the
                                // weapon goes to the Avalon ship when one was present at Reset,
                                // otherwise it is dropped.
                                if (_bossDeathFXTimer >= BOSS_DEATH_DISAPPEAR_DELAY)
                                {
                                    MasterVisibility = false;
                                    if (_waitForAvalon)
                                    {
                                        this.SendMessageAll((int)GameMessageType.AvalonShipEvent, new AvalonShipEventMessageInfo(new Weapon(WeaponDrop.GetWeaponInfo())));
                                    }
                                    else
                                    {
                                        this.DropWeapon();
                                    }
                                }
                                else if (_bossDeathFXTimer >= BOSS_DEATH_BLINK_DELAY)
                                {
                                    MasterVisibility = (_bossDeathFXTimer - BOSS_DEATH_BLINK_DELAY) % (BOSS_DEATH_BLINK_INTERVAL * 2f) < BOSS_DEATH_BLINK_INTERVAL;
                                }
                            }
                            else
                            {
                                // The cutscene instance looks up and notifies the Horseman on
                                // every tick once the blink window is over.
                                Horseman horseman = Scene2d.Active.GetGameObjectsOfType<Horseman>().FirstOrDefault();
                                if (horseman != null)
                                {
                                    horseman.OnWendigoKilled();
                                }
                            }
                            
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Counts down _idleTimer while turning to face the target, playing Flip when the facing
        /// changes. It leaves through NextAttack once the timer runs out or a reaction is pending.
        /// </summary>
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    // Psychosis hands over to Idle with Psychosisloop still playing; it is kept,
                    // and FaceTarget is skipped, so the roar pose holds for PsychosisPostDuration.
                    if(Animator.CurrentAnimationName != "Psychosisloop")
                    {
                        PlayAnimation(GetIdleAnimName(), false);
                    }
                    break;

                case FSM.StateStep.Tick:
                    _idleTimer -= deltaTime;

                    // Facing is sampled before FaceTarget so a turn can be detected and shown with
                    // Flip.
                    bool isFacingRight = IsFacingRight;

                    if(Animator.CurrentAnimationName != "Psychosisloop")
                    {
                        FaceTarget();
                    }

                    // Flip replaces the idle animation only when FaceTarget actually turned the
                    // boss.
                    if(isFacingRight != IsFacingRight)
                    {
                        PlayAnimation("Flip", false);
                    }

                    if(Animator.Finished && Animator.CurrentAnimationName == "Flip")
                    {
                        PlayAnimation(GetIdleAnimName(), false);
                    }

                    // A ready slash or a remembered hit ends idle at once even while its cooldown
                    // runs; NextAttack then falls through to the sequence entry.
                    if (_idleTimer <= 0 || _slashProximityReactionReady || _blockRememberHurtTimer > 0)
                    {
                        NextAttack();
                    }
                    break;
            }
        }
        /// <summary>
        /// Turns toward the target, plays the antic, then charges until the body hits the playfield
        /// on X. The wall stuns grounded players, and RamEnd leads to a repeat or to NextAttack.
        /// </summary>
        private void StateRam(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    UpdateTarget(false);
                    bool isFacingRight = IsFacingRight;
                    FaceTarget();
                    
                    // Repeats enter this state from itself, which keeps the count; coming from any
                    // other state starts it at zero.
                    if(_fsm.PreviousState != (byte)WendigoStates.Ram)
                    {
                        _attackStateCounter = 0;
                    }

                    // A turn shows Flip first, and the antic follows when Flip finishes.
                    if (isFacingRight != IsFacingRight)
                    {
                        PlayAnimation("Flip", false);
                    }
                    else
                    {
                        AudioManager.Singleton.PlaySound(RamAnticSound);
                        PlayAnimation("RamAntic", false);
                    }
                    break;

                case FSM.StateStep.Tick:
                    if (Animator.Finished)
                    {
                        if (Animator.CurrentAnimationName == "Flip")
                        {
                            AudioManager.Singleton.PlaySound(RamAnticSound);
                            PlayAnimation("RamAntic", false);
                        }
                        else if (Animator.CurrentAnimationName == "RamAntic")
                        {
                            // The charge starts when the antic finishes: body damage goes up and
                            // acceleration and max speed are set for the facing direction.
                            PlayAnimation("RamLoop", false);
                            _bodyDamageInfo.Damage = RamDamage;
                            BodyComponent.Displacement.Acceleration = RamAccel * Vector3.UnitX;
                            // InvertFacing sets the sign: the same 170 becomes a leftward or
                            // rightward limit depending on IsFacingRight.
                            BodyComponent.Displacement.MaxSpeed = (RamMaxSpeed * Vector3.UnitX).InvertFacing(IsFacingRight);
                        }
                        else if (Animator.CurrentAnimationName == "RamEnd")
                        {
                            // With count 2 (desperate) the first RamEnd makes it 1 and restarts
                            // Ram; the second makes it 2 and moves on.
                            _attackStateCounter++;
                            if (_attackStateCounter < RamRepeatCountCurrent)
                            {
                                _fsm.ChangeState((byte)WendigoStates.Ram);
                            }
                            else
                            {
                                NextAttack();
                            }
                        }
                    }

                    // Requested on every tick of the charge.
                    if (Animator.CurrentAnimationName == "RamLoop")
                    {
                        AudioManager.Singleton.PlaySound(RamLoopSound);
                    }
                    
                    // Skipped once RamEnd plays, so the shake, stun and sound happen once per wall
                    // hit.
                    if(BodyComponent.HasCollidedWithPlayfieldOnX && Animator.CurrentAnimationName != "RamEnd")
                    {
                        Scene2d.Active.ApplyGeneralCameraShake(new Vector2(2, 2), 0.3f);

                        foreach (var p in Scene2d.Active.GetGameObjectsOfType<Player>())
                        {
                            // Only active, living, grounded players are stunned, and a stun
                            // duration of zero or less turns it off.
                            if (p.IsActivePlayerObject && p.Active && !p.IsDead && p.IsOnGround && RamHitWallPlayerStunDuration > 0)
                            {
                                p.HurtWithoutDamage(RamHitWallPlayerStunDuration);
                            }
                        }

                        AudioManager.Singleton.PlaySound(RamHitWallSound);
                        PlayAnimation("RamEnd", false);

                        // Damage goes back to normal and max speed to zero as soon as the wall is
                        // hit, so RamEnd does not carry charge damage.
                        _bodyDamageInfo.Damage = BodyDamage;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    }
                    break;
                case FSM.StateStep.Clear:
                    // Also restored when the state is left early, so RamDamage never outlives the
                    // charge.
                    _bodyDamageInfo.Damage = BodyDamage;
                    break;
                case FSM.StateStep.Finalize:
                    break;
            }
        }
        /// <summary>
        /// Jumps along the two stomp curves to the target's X, or to an arena edge before Blizzard.
        /// On landing it stuns grounded players, waits, then repeats, moves on, or starts Blizzard.
        /// </summary>
        private void StateStomp(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    UpdateTarget(false);
                    bool isFacingRight = IsFacingRight;
                    FaceTarget();

                    // Stops any leftover motion so the jump alone sets the position.
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    _jumpStartPosition = Position;

                    // Repositioning jump: heads for the nearer edge point, 16 or width-16, and
                    // flips the sprite when the boss is in the left half.
                    if(_jumpToBlizzard)
                    {
                        HorizontalFlipped = (Position.X < (Scene2d.Active.PlayfieldSize.X/2f));
                        _jumpTargetPosition = new Vector3((Position.X < (Scene2d.Active.PlayfieldSize.X/2f)) ? ARENA_PADDING : Scene2d.Active.PlayfieldSize.X - ARENA_PADDING, InitialPosition.Y, 0f);
                    }
                    else if (_target != null)
                    {
                        // Normal jump: the target's X clamped into the arena, so a player at X 5
                        // becomes a jump to 16.
                        _jumpTargetPosition = new Vector3(ParisMath.Clamp(_target.Position.X, ARENA_PADDING, Scene2d.Active.PlayfieldSize.X - ARENA_PADDING), InitialPosition.Y, 0f);
                    }
                    else
                    {
                        _jumpTargetPosition = new Vector3(ParisMath.Clamp(Position.X, ARENA_PADDING, Scene2d.Active.PlayfieldSize.X - ARENA_PADDING), InitialPosition.Y, 0f);
                    }

                    // Repeats enter this state from itself and keep the count, while any other
                    // entry starts at zero.
                    if (_fsm.PreviousState != (byte)WendigoStates.Stomp)
                    {
                        _attackStateCounter = 0;
                    }

                    // While the post-intro delay runs, no animation starts here; the Tick branch
                    // starts Jumpantic once the delay ends.
                    if (isFacingRight != IsFacingRight)
                    {
                        PlayAnimation("Flip", false);
                    }
                    else if(_postIntroWaitTimer <= 0)
                    {
                        PlayAnimation("Jumpantic", false);
                    }
                    break;

                case FSM.StateStep.Tick:

                    // After a turn, Jumpantic waits until both Flip has finished and the
                    // post-intro delay is over.
                    if(Animator.CurrentAnimationName == "Flip")
                    {
                        if(Animator.Finished && _postIntroWaitTimer <= 0)
                        {
                            PlayAnimation("Jumpantic", false);
                        }
                    }
                    else if (_postIntroWaitTimer > 0)
                    {
                        // First stomp after the intro: the current animation holds until
                        // IntroFirstAttackDelay has elapsed.
                        _postIntroWaitTimer -= deltaTime;
                        if (_postIntroWaitTimer <= 0)
                        {
                            PlayAnimation("Jumpantic", false);
                        }
                    }
                    else if (Animator.CurrentAnimationName == "Jumpantic")
                    {
                        if (Animator.Finished)
                        {
                            // Stomp damage and pushback are on only while the Jump animation runs.
                            _bodyDamageInfo.Damage = StompDamage;
                            _bodyDamageInfo.PushbackImpulse = StompPushback;
                            _localTimer = 0f;
                            AudioManager.Singleton.PlaySound(StompJumpSound);
                            PlayAnimation("Jump", false);
                        }
                    }
                    else if (Animator.CurrentAnimationName == "Jump")
                    {
                        _localTimer += deltaTime;

                        // _localTimer was zeroed when Jump started, so progress goes from 0 to 1
                        // over StompDuration.
                        float progress = _localTimer / StompDuration;

                        // Start 100, target 300 and a curve value of 0.5 give X 200; a Y curve
                        // value of 1 lifts the boss 96 above its start Y.
                        Position = _jumpStartPosition + new Vector3(StompCurveX.Evaluate(ParisMath.Clamp(progress, 0f, 1f)) * (_jumpTargetPosition.X - _jumpStartPosition.X), StompCurveY.Evaluate(ParisMath.Clamp(progress, 0f, 1f)) * -StompHeight, 0f);

                        // On landing the damage settings go back to normal and _localTimer goes to
                        // 0, which keeps the post-landing wait from starting until Land finishes.
                        if (_localTimer >= StompDuration)
                        {
                            _bodyDamageInfo.PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;
                            _bodyDamageInfo.Damage = BodyDamage;
                            _localTimer = 0f;

                            // A repositioning jump lands silently apart from the sound: no shake,
                            // no stun.
                            if(!_jumpToBlizzard)
                            {
                                Scene2d.Active.ApplyGeneralCameraShake(new Vector2(2, 2), 1f);
                                foreach (var p in Scene2d.Active.GetGameObjectsOfType<Player>())
                                {
                                    if (p.IsActivePlayerObject && p.Active && !p.IsDead && p.IsOnGround && StompPlayerStunDuration > 0)
                                    {
                                        p.HurtWithoutDamage(StompPlayerStunDuration);
                                    }
                                }
                            }

                            AudioManager.Singleton.PlaySound(StompLandSound);
                            PlayAnimation("Land", false);
                        }
                    }
                    else if (Animator.CurrentAnimationName == "Land" || (Animator.CurrentAnimationName == GetIdleAnimName() && _postIntroWaitTimer <= 0))
                    {
                        // The wait starts when Land finishes and the idle animation begins, taking
                        // the first deltaTime; after that the timer just keeps adding up.
                        if (_localTimer > 0)
                        {
                            _localTimer += deltaTime;
                        }
                        else if (Animator.Finished)
                        {
                            if (Animator.CurrentAnimationName != GetIdleAnimName())
                            {
                                PlayAnimation(GetIdleAnimName(), false);
                                _localTimer += deltaTime;
                            }
                        }

                        // After the wait, a repositioning jump hands straight to Blizzard and does
                        // not count as a stomp.
                        if (_localTimer > StompPostLandingDuration)
                        {
                            if (_jumpToBlizzard)
                            {
                                _fsm.ChangeState((byte)WendigoStates.Blizzard);
                                break;
                            }

                            // Same repeat rule as Ram: healthy count 1 goes straight to NextAttack
                            // after one stomp.
                            _attackStateCounter++;
                            if (_attackStateCounter < StompRepeatCountCurrent)
                            {
                                _fsm.ChangeState((byte)WendigoStates.Stomp);
                            }
                            else
                            {
                                NextAttack();
                            }
                        }
                    }
                    break;
                case FSM.StateStep.Clear:
                    // Restores the normal damage settings when the state is left mid-jump as well.
                    _bodyDamageInfo.PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;
                    _bodyDamageInfo.Damage = BodyDamage;
                    break;
                case FSM.StateStep.Finalize:
                    break;
            }
        }
        /// <summary>
        /// Turns, plays the antic, roars into Psychosisloop, and after PsychosisEffectDelay stuns
        /// every active, living player for 1 s and applies the psychosis spell. It then hands to
        /// Idle.
        /// </summary>
        private void StatePsychosis(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    bool isFacingRight = IsFacingRight;
                    FaceTarget();
                    // The effect delay counts from here, not from the roar.
                    _localTimer = 0f;

                    if (isFacingRight != IsFacingRight)
                    {
                        PlayAnimation("Flip", false);
                    }
                    else
                    {
                        PlayAnimation("Psychosisantic", false);
                    }
                    break;

                case FSM.StateStep.Tick:
                    _localTimer += deltaTime;

                    if (Animator.CurrentAnimationName == "Flip")
                    {
                        if (Animator.Finished)
                        {
                            PlayAnimation("Psychosisantic", false);
                        }
                    }
                    else if (Animator.CurrentAnimationName == "Psychosisantic")
                    {
                        if (Animator.Finished)
                        {
                            AudioManager.Singleton.PlaySound(PsychosisRoarSound);
                            PlayAnimation("Psychosisloop", false);
                        }
                    }

                    // Fires on the first tick where both the delay has passed and the loop is
                    // playing; the state change right after makes it fire only once per Psychosis.
                    if(_localTimer >= PsychosisEffectDelay && Animator.CurrentAnimationName == "Psychosisloop")
                    {
                        Scene2d.Active.ApplyGeneralCameraShake(new Vector2(2, 2), 1f);
                        Scene2d.Active.ApplyPlayfieldFlash(Playfield.FlashLayers.Overlay, PanzerPaladinColors.LightBlue, new Color(158, 246, 206), .5f, 1f, 1f);
                        foreach (var p in Scene2d.Active.GetGameObjectsOfType<Player>())
                        {
                            // Applies to every active, living player, grounded or not; the spell
                            // is skipped while none is loaded.
                            if (p.IsActivePlayerObject && p.Active && !p.IsDead)
                            {
                                p.HurtWithoutDamage(1f);
                                _psychosisSpell?.Apply(p);
                            }
                        }

                        // The idle timer set here keeps Idle in the roar pose for the post
                        // duration before the next attack.
                        _idleTimer = PsychosisPostDuration;
                        _fsm.ChangeState((byte)CharacterStates.Idle);
                    }
                    break;
            }
        }

        

        /// <summary>
        /// Faces away from the nearer side, ramps the wind up, spawns a randomly sized series of
        /// projectiles from the screen edge behind the boss, holds the wind, then ramps down
        /// through Blizzardend. NextAttack follows once the wind is fully off.
        /// </summary>
        private void StateBlizzard(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    bool isFacingRight = IsFacingRight;
                    // The sprite is flipped when the boss is in the right half; this sets
                    // IsFacingRight, which decides the wind and spawn side.
                    HorizontalFlipped = (Position.X > (Scene2d.Active.PlayfieldSize.X / 2f));
                    _localTimer = BlizzardProjectileInitialDelay;
                    // The projectile count is rolled once per Blizzard and counted down in
                    // _attackStateCounter.
                    _attackStateCounter = (int)BlizzardProjectileCount.GetRandomInt(BehaviorRandomizer);
                    _windIntensityTimer = 0f;

                    if (isFacingRight != IsFacingRight)
                    {
                        PlayAnimation("Flip", false);
                    }
                    else
                    {
                        PlayAnimation("Blizzardantic", false);
                    }
                    break;

                case FSM.StateStep.Tick:
                    
                    Vector2 playfieldSize = Scene2d.Active.PlayfieldSize;
                    
                    if(Animator.CurrentAnimationName == "Flip")
                    {
                        if (Animator.Finished)
                        {
                            PlayAnimation("Blizzardantic", false);
                        }
                    }
                    else if (Animator.CurrentAnimationName == "Blizzardantic")
                    {
                        AudioManager.Singleton.PlaySound(BlizzardSoundLoop);

                        if (Animator.Finished)
                        {
                            // The emitter goes to the screen side the boss faces away from, at the
                            // boss's initial Y.
                            _windParticleSystem.Position = new Vector2(!IsFacingRight ? BlizzardParticleSpawnOffset : playfieldSize.X - BlizzardParticleSpawnOffset, InitialPosition.Y);
                            _windParticleSystem.HorizontalFlipped = IsFacingRight;
                            _windParticleSystem.StartEmitters();

                            // From the wind start on, touching the boss pushes harder; Clear
                            // restores the default.
                            _bodyDamageInfo.PushbackImpulse = BlizzardBossPushback;

                            PlayAnimation("Blizzardloop", false);
                        }
                    }
                    else if (Animator.CurrentAnimationName == "Blizzardloop")
                    {
                        AudioManager.Singleton.PlaySound(BlizzardSoundLoop);

                        // Ramps linearly over BlizzardRampUpDuration and stays at 1 afterwards.
                        float windIntensity = ParisMath.Clamp(_windIntensityTimer / BlizzardRampUpDuration, 0f, 1f);
                        ApplyWind(windIntensity);

                        _windIntensityTimer += deltaTime;

                        // Counts down to the next spawn; the first spawn comes
                        // BlizzardProjectileInitialDelay after the loop starts.
                        _localTimer -= deltaTime;
                         
                        if(_localTimer <= 0)
                        {
                            // When no projectiles are left, the loop waits for its animation to
                            // finish before ending.
                            if (_attackStateCounter > 0)
                            {
                                _attackStateCounter--;
                                // The last projectile is followed by the longer extra-wind hold
                                // instead of a short repeat delay.
                                _localTimer = (_attackStateCounter > 0) ? BlizzardProjectileRepeatDelay.GetRandomFloat(BehaviorRandomizer) : BlizzardEndExtraWindDuration;

                                BlizzardProjectileTypes spawnType = BlizzardProjectileTypes.Count;

                                // Draws from the bag, skipping an entry equal to the previous
                                // kind; with three kinds and at most one skip per pass, the loop
                                // always ends. Example: previous Sword, a new pass starting Sword
                                // then Block gives Block.
                                do
                                {
                                    spawnType = _blizzardProjectileSpawnOrderList[_blizzardProjectileSpawnOrderIndex++];
                                    if(_blizzardProjectileSpawnOrderIndex >= _blizzardProjectileSpawnOrderList.Count)
                                    {
                                        _blizzardProjectileSpawnOrderIndex = 0;
                                        _blizzardProjectileSpawnOrderList.Shuffle(BehaviorRandomizer);
                                    }
                                    
                                } while (spawnType == _blizzardPreviousProjectileType);

                                string path = "";
                                switch (spawnType)
                                {
                                    case BlizzardProjectileTypes.Sword:
                                        path = BlizzardProjectilePathSword;
                                        break;
                                    case BlizzardProjectileTypes.Block:
                                        path = BlizzardProjectilePathBlock;
                                        break;
                                    case BlizzardProjectileTypes.Deflectable:
                                        path = BlizzardProjectilePathDeflectable;
                                        break;
                                }

                                // Spawn X comes from the first camera's screen zone, so
                                // projectiles appear just off the visible edge.
                                Rectangle screenZone = Scene2d.Active.GameCameras[0].GetScreenZone();
                                
                                // Up to 50 rolls are tried to find a Y whose gap from the previous
                                // one lies within the scatter range; if none fits, the last roll
                                // is used anyway.
                                int retries = 50;
                                float spawnY = 0f;
                                float difference = 0f;

                                do
                                {
                                    // The rolled value is snapped to the grid in the next step.
                                    spawnY = BlizzardProjectileRangeY.GetRandomInt(BehaviorRandomizer);
                                    spawnY = ((int)(spawnY / BlizzardProjectileGridAlignment)) * BlizzardProjectileGridAlignment;
                                    retries--;
                                    difference = Math.Abs(spawnY - _blizzardPreviousY);

                                    // From a previous Y of -48 on 16-unit rows, only -80 and -16
                                    // fit a 24 to 48 gap; the first spawn compares against -1, so
                                    // -32 (gap 31) fits.
                                    if(difference >= BlizzardProjectileRangeScatter.Min && difference <= BlizzardProjectileRangeScatter.Max)
                                    {
                                        break;
                                    }
                                }
                                while (retries > 0);

                                // X is 32 units outside the screen edge behind the boss, clamped
                                // to [-32, width+32]; Y is the boss's Y plus the chosen offset.
                                EnemyProjectile proj = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(path, new Vector3(ParisMath.Clamp(!IsFacingRight ? (screenZone.Left - 32f) : (screenZone.Right + 32f), -32f, playfieldSize.X+32f), Position.Y + spawnY, 0), true);
                                float maxSpeedX = BlizzardProjectileMaxSpeedX.GetRandomFloat(BehaviorRandomizer);
                                // Acceleration is half the max speed on +X by default, and the max
                                // speed's sign follows the boss's facing.
                                proj.Throw(Vector3.UnitX * BlizzardProjectileAccelerationXScale * maxSpeedX, Vector3.Zero, (Vector3.UnitX * maxSpeedX) * ((!IsFacingRight) ? 1 : -1));

                                // Remembered so the next spawn differs in both kind and row.
                                _blizzardPreviousProjectileType = spawnType;
                                _blizzardPreviousY = spawnY;
                            }
                            else
                            {
                                // Ending resets the wind timer so the ramp-down starts from full
                                // strength.
                                if (Animator.Finished)
                                {
                                    _windParticleSystem.StopEmitters();
                                    _windIntensityTimer = 0f;
                                    PlayAnimation("Blizzardend", false);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Ramp-down: half-way through BlizzardRampDownDuration the intensity is
                        // 0.5, and at the end it is 0.
                        float windIntensity = 1f - ParisMath.Clamp(_windIntensityTimer / BlizzardRampDownDuration, 0f, 1f);
                        ApplyWind(windIntensity);

                        _windIntensityTimer += deltaTime;

                        if (Animator.CurrentAnimationName != GetIdleAnimName() && Animator.Finished)
                        {
                            PlayAnimation(GetIdleAnimName(), false);
                        }

                        // The next attack needs both the wind fully off and the idle animation
                        // playing.
                        if (windIntensity <= 0f && Animator.CurrentAnimationName == GetIdleAnimName())
                        {
                            NextAttack();
                        }
                    }
                    break;
                case FSM.StateStep.Clear:
                    // Restores pushback and stops the emitters when Blizzard is left early too.
                    _bodyDamageInfo.PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;
                    _windParticleSystem.StopEmitters();
                    break;
                case FSM.StateStep.Finalize:
                    break;
            }
        }

        /// <summary>
        /// Holds the block pose for BlockActiveDuration while turning to follow the target. It then
        /// returns to Idle if idle time is left, or calls NextAttack.
        /// </summary>
        private void StateBlock(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    _localTimer = 0;
                    UpdateTarget(false);
                    bool isFacingRight = IsFacingRight;
                    FaceTarget();

                    if (isFacingRight != IsFacingRight)
                    {
                        PlayAnimation("Flip", false);
                    }
                    else
                    {
                        PlayAnimation("Blockbegin", false);
                    }
                    break;

                case FSM.StateStep.Tick:
                    _localTimer += deltaTime;
                    // Idle time keeps running during the block, so a block that cut into Idle
                    // shortens it.
                    _idleTimer -= deltaTime;
                    if (Animator.CurrentAnimationName == "Flip")
                    {
                        if (Animator.Finished)
                        {
                            PlayAnimation("Blockbegin", false);
                        }
                    }
                    else if (Animator.CurrentAnimationName == "Blockbegin")
                    {
                        if (Animator.Finished)
                        {
                            PlayAnimation("Blockloop", false);
                        }
                    }

                    // The facing is updated every tick here, without playing Flip for later turns.
                    UpdateTarget(false);
                    FaceTarget();

                    // The block duration is counted from Attemp.
                    if (_localTimer >= BlockActiveDuration)
                    {
                        if(_idleTimer > 0)
                        {
                            _fsm.ChangeState((byte)CharacterStates.Idle);
                        }
                        else
                        {
                            NextAttack();
                        }
                    }
                    break;
                case FSM.StateStep.Clear:
                    // Set on every exit, so NextAttack cannot go straight back into Block.
                    _blockCooldown = BlockCooldownDuration;
                    break;
                case FSM.StateStep.Finalize:
                    break;
            }
        }
        
        /// <summary>
        /// Swings an unblockable weapon attack at the target. It then returns to Idle if idle time
        /// is left, or calls NextAttack.
        /// </summary>
        private void StateSlash(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Attemp:
                    UpdateTarget(false);
                    //assign weapon attack info
                    _weaponDamageInfo.CanBeBlocked = false;
                    // The attack is refreshed with the slash damage before any animation plays, so
                    // the slash hit uses these values.
                    _weaponDamageInfo.Damage = SlashDamage;
                    _weaponDamageInfo.RefreshAttack(false);

                    bool isFacingRight = IsFacingRight;
                    FaceTarget();

                    if (isFacingRight != IsFacingRight)
                    {
                        PlayAnimation("Flip", false);
                    }
                    else
                    {
                        PlayAnimation("Slash", false);
                    }
                    break;

                case FSM.StateStep.Tick:
                    // Counts down idle time during the slash, as Block does.
                    _idleTimer -= deltaTime;
                    if (Animator.Finished)
                    {
                        if (Animator.CurrentAnimationName == "Flip")
                        {
                            PlayAnimation("Slash", false);
                        }
                        else if (Animator.CurrentAnimationName == "Slash")
                        {
                            // A slash that cut into Idle goes back to Idle for whatever time is
                            // left.
                            if(_idleTimer > 0)
                            {
                                _fsm.ChangeState((byte)CharacterStates.Idle);
                            }
                            else
                            {
                                NextAttack();
                            }
                        }
                    }
                    break;
                case FSM.StateStep.Clear:
                    // Restores the normal weapon attack and starts the slash cooldown on every
                    // exit.
                    _weaponDamageInfo.CanBeBlocked = true;
                    _weaponDamageInfo.NullifyAttack();
                    _weaponDamageInfo.Damage = WeaponDamage;
                    _slashAttackCooldown = SlashCooldownDuration;

                    // Block is held off for at least 0.3 s after a slash, while a longer cooldown
                    // already running is kept.
                    _blockCooldown = Math.Max(_blockCooldown, 0.3f);
                    break;
                case FSM.StateStep.Finalize:
                    break;
            }
        }

        
    }
}
