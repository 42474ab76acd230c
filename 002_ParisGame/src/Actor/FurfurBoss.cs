/*
 * Runs a flying boss as a byte-keyed state machine. After its intro it spins a roulette of seal
 * icons, lands on the next seal from a shuffled order, and runs that seal's state: shielded melee,
 * a rotating twin laser, goblin summons, a field of clones, or a vulnerable fall. Every seal state
 * ends through FinishAttack, which flies the boss back to its start position and returns to the
 * roulette, or starts the goblin-cannon phase once HP reaches the phase-2 ratio. In that phase the
 * boss patrols a rectangle and fires a projectile on each "Shoot" animation message. Tick and the
 * hit-box overrides read fields that the state steps set, such as _turnVulnerabilityIntoShield,
 * _overlayAnimator and _sealCurrent, so each state's Start and Exit steps must leave them
 * consistent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Engine.System.Helper;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using Paris.Game;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Effects;
using Paris.Game.HUD;
using Paris.Game.Recorder;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Furfur
    /// </summary>
    public class FurfurBoss : EnemyBoss, IBoss
    {
        /// <summary>
        /// State IDs are cast to byte and registered in the same FSM as the base-class states, so
        /// each value must stay distinct from those IDs. Count is not a registered state.
        /// </summary>
        public enum FurfurBossStates
        {
            CircleLaserBeam = 11,
            DiamondGoblinAttack = 12,
            StarCloneAttack = 13,
            TriangleVulnerability = 14,
            /// <summary>
            /// Handled by StateReturnTransition. It flies the boss to a destination and then enters
            /// whatever state is stored in _stateAfterMoveTransition.
            /// </summary>
            MoveTransition = 15,
            /// <summary>
            /// The roulette state. It picks _sealNext, animates the spinning icons and calls
            /// ChangeSeal once the highlight settles and blinks.
            /// </summary>
            ChooseRandomSeal = 16,
            /// <summary>
            /// Entered when the phase-2 HP threshold is reached. The boss falls below the playfield
            /// and then moves into GoblinCannonIdle.
            /// </summary>
            GoblinCannonIntro = 17,
            GoblinCannonIdle = 18,
            Count,
        }

        /// <summary>
        /// Healthy lasts until ShouldAdvancePhase fires. Desperate is set only inside
        /// StateGoblinCannonIntro, and it changes the idle animation and the return destination.
        /// </summary>
        public enum PhaseTypes
        {
            Healthy,
            Desperate,
            Count,
        }

        /// <summary>
        /// The order of the first five values matters. Roulette icon i shows seal (i % 5), and
        /// _spinCycleTarget is the seal cast to int. Count marks "no seal" in _sealCurrent,
        /// _sealPrevious and _sealNext.
        /// </summary>
        public enum SealTypes
        {
            Square,
            Circle,
            Diamond,
            Triangle,
            Star,
            Count,
        }

        /// <summary>
        /// Pairs two animation names for one roulette icon. Normal is drawn for icons that are not
        /// highlighted, and Selected for the icon at _spinCycleIndex.
        /// </summary>
        private struct SealAnimInfo
        {
            public string Normal;
            public string Selected;

            public SealAnimInfo(string normal, string selected)
            {
                Normal = normal;
                Selected = selected;
            }
        }

        #region Class Properties
        /// <summary>
        /// Seconds that StateReturnTransition waits after resetting speed before it starts steering
        /// toward its destination.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Short delay before returning to the middle")]
        public float ReturnTransitionInitialDelay { get; set; } = 0.5f;

        /// <summary>
        /// Multiplied by the normalized direction to the destination on each tick of the return
        /// transition, so the acceleration always points at the target.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Acceleration to return to the middle")]
        public float ReturnTransitionAccel { get; set; } = 300.0f;

        /// <summary>
        /// Also multiplied by the normalized direction, so the return speed is capped at this value
        /// along the current heading.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Max speed to return to the middle")]
        public float ReturnTransitionMaxSpeed { get; set; } = 150.0f;

        /// <summary>
        /// Reset sets MinHP to (int)(MaxHP * ratio), and ShouldAdvancePhase fires once HP is at or
        /// below the same product. Example: MaxHP 1000 with 0.2 gives MinHP 200, and the cannon
        /// phase starts when HP reaches 200.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("HP Ratio required for the boss to change to Phase 2")]
        public float Phase2RequiredHPRatio { get; set; } = 0.2f;

        /// <summary>
        /// Final orbit radius of the roulette icons. While they appear, the orbit eases from
        /// -SpinRadius/4 up to this value.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Radius for the spinning seals")]
        public float SpinRadius { get; set; } = 40.0f;

        /// <summary>
        /// _spinStateTimer starts at minus this value. The icons expand outward while it is
        /// negative, and rotation and highlight cycling only begin when it reaches zero.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Time for the spin to appear")]
        public float SpinAppearDuration { get; set; } = 1.2f;

        /// <summary>
        /// The highlight may only stop after _spinStateTimer reaches this value and the cycling
        /// index lands on the target seal, so the actual stop can come a few steps later.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Time for the spin to start settling (it may take slightly longer to land on the target choice)")]
        public float SpinSettleDuration { get; set; } = 3.5f;

        /// <summary>
        /// Seconds after spinning starts before the highlight step delay begins to grow from
        /// SPIN_CYCLE_DELAY_START toward SPIN_CYCLE_DELAY_END.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Delay before the cycling will decelerate")]
        public float SpinCycleDecelDelay { get; set; } = 1.5f;

        /// <summary>
        /// Length of the cubic ease from the fastest to the slowest highlight step. It is clamped
        /// to at least 0.01 so the division cannot be by zero.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Time for the cycling to decelerate once it starts decelerating.")]
        public float SpinCycleDecelDuration { get; set; } = 2f;

        /// <summary>
        /// A local rectangle offset to each roulette icon's position. During the roulette it serves
        /// as both an attack box and a vulnerability box for every icon.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Size of the shield boxes on the spinning seals")]
        public Rectangle SpinSealShieldBoxSize { get; set; } = new Rectangle(-8, -8, 16, 16);

        /// <summary>
        /// Added to the boss position to place the seal overlay. It is also the center of the laser
        /// beams and of the roulette orbit.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_CLASS)]
        [Description("Offset for the seal overlays")]
        public Vector2 OverlayOffset { get; set; } = new Vector2(0, -32);

        /// <summary>
        /// Radians per second added to _flyMovementAngle, with the sign set by the current sweep
        /// direction.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Movement speed for the idle/flying pattern.")]
        public float FlyMovementAngularSpeed { get; set; } = 1.5f;

        /// <summary>
        /// Rate at which the fly speed grows each second until it is clamped at
        /// FlyMovementMaxSpeed. With the defaults, full speed is reached after 0.5 s.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Movement speed for the idle/flying pattern.")]
        public float FlyMovementAccel { get; set; } = 60.0f;

        /// <summary>
        /// Cap on the length of the fly velocity vector, which always points along
        /// _flyMovementAngle.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("Movement speed for the idle/flying pattern.")]
        public float FlyMovementMaxSpeed { get; set; } = 30.0f;

        /// <summary>
        /// Compared with _sealActiveTimer in StateIdle. Tick advances that timer whenever a seal is
        /// current.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_1_SQUARE_SEAL_CLASS)]
        [Description("Time limit for Square Seal mode")]
        public float SquareTimeLimit { get; set; } = 15.0f;

        /// <summary>
        /// StateAttack increments _sealAttackCount on every Exit step, and StateIdle ends the
        /// Square seal once this count is reached.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_1_SQUARE_SEAL_CLASS)]
        [Description("Maximum attack count for attacks in the Square Seal mode")]
        public int SquareMaxAttackCount { get; set; } = 3;

        /// <summary>
        /// Multiplied component-wise with the normalized direction in ApplyMoveToPositionMovement.
        /// The zero Z component means no depth motion.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_1_SQUARE_SEAL_CLASS)]
        [Description("Acceleration when moving to position")]
        public Vector3 SquareFlyToPositionAccel { get; set; } = new Vector3(150.0f, 150.0f, 0.0f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_1_SQUARE_SEAL_CLASS)]
        [Description("Max speed when moving to position")]
        public Vector3 SquareFlyToPositionMaxSpeed { get; set; } = new Vector3(60.0f, 60.0f, 0.0f);

        /// <summary>
        /// Compared with _localTimer in the laser state. Once it is reached, the beams play their
        /// disappear animation and stop looping sound.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_CIRCLE_SEAL_CLASS)]
        [Description("Time limit for Circle Seal mode")]
        public float CircleTimeLimit { get; set; } = 10.0f;

        /// <summary>
        /// Extra seconds after CircleTimeLimit before the circle overlay plays its end animation,
        /// which must finish before the attack ends.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_CIRCLE_SEAL_CLASS)]
        [Description("Short delay after the circle laser disappears before doing the seal rotation.")]
        public float CirclePostTimeLimitWait { get; set; } = 0.5f;

        /// <summary>
        /// Radians per second. The sign is picked at random per attack through _laserClockwise.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_CIRCLE_SEAL_CLASS)]
        [Description("Speed to rotate the circle laser.")]
        public float CircleLaserRotationSpeed { get; set; } = 1.0f;

        /// <summary>
        /// The beam length ramps linearly from 0 to LASER_MAX_LENGTH over this many seconds.
        /// Example: with 3 s, the length at 1.5 s is 160.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_CIRCLE_SEAL_CLASS)]
        [Description("Initial duration for the circle laser to transition to its full length.")]
        public float CircleInitialAppearDuration { get; set; } = 3.0f;

        /// <summary>
        /// Copied into _laserDamageInfo on the state's Start step and applied directly to each
        /// player a beam crosses.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_CIRCLE_SEAL_CLASS)]
        [Description("Damage dealt by the circle laser.")]
        public float CircleLaserDamage { get; set; } = 100.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_CIRCLE_SEAL_CLASS)]
        [Description("Rendering priority of the circle laser.")]
        public RenderPriorityID CircleLaserPriority { get; set; } = new RenderPriorityID("AboveForegroundVFX");

        /// <summary>
        /// Distance from the beam center to where each beam begins, measured along that beam's
        /// direction.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_CIRCLE_SEAL_CLASS)]
        [Description("Start offset of the circle laser.")]
        public float CircleLaserStartOffset { get; set; } = 58.0f;


        /// <summary>
        /// The timer only advances after every queued summon has spawned, so spawn-effect time does
        /// not count toward this limit.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_DIAMOND_SEAL_CLASS)]
        [Description("Time limit for Diamond Seal mode")]
        public float DiamondTimeLimit { get; set; } = 10.0f;

        /// <summary>
        /// One summon slot per entry. The list index becomes the spawn data handed back to
        /// OnSummonFinished, and it also indexes _diamondSummons.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category(CATEGORY_3_DIAMOND_SEAL_INSTANCE)]
        [Description("Spawn positions for goblins in Diamond Seal mode")]
        public List<PropertyVector2> DiamondSummonPositions { get; set; } = new List<PropertyVector2>();

        /// <summary>
        /// Chosen for random roll 0, the lowest weight among the five normal summon paths. Javelin
        /// instances also get a random initial attack delay.
        /// </summary>
        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_DIAMOND_SEAL_CLASS)]
        [Description("Enemy path to summon for the diamond seal pattern")]
        public string DiamondSummonPath { get; set; } = "Enemies\\GoblinJavelin";

        /// <summary>
        /// Chosen for rolls 1–2. GoblinAxe instances receive a random initial attack delay in
        /// OnSummonFinished.
        /// </summary>
        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_DIAMOND_SEAL_CLASS)]
        [Description("Enemy path to summon for the diamond seal pattern")]
        public string DiamondSummonPath2 { get; set; } = "Enemies\\GoblinAxe";

        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_DIAMOND_SEAL_CLASS)]
        [Description("Enemy path to summon for the diamond seal pattern")]
        public string DiamondSummonPath3 { get; set; } = "Enemies\\GoblinKnife";

        /// <summary>
        /// Chosen for rolls 5–7, the largest share of the eleven roll values.
        /// </summary>
        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_DIAMOND_SEAL_CLASS)]
        [Description("Enemy path to summon for the diamond seal pattern")]
        public string DiamondSummonPath4 { get; set; } = "Enemies\\GoblinChariot";

        /// <summary>
        /// Chosen for rolls 8–10. Its path contains "Magic", so spawns using it are raised 20
        /// units.
        /// </summary>
        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_DIAMOND_SEAL_CLASS)]
        [Description("Enemy path to summon for the diamond seal pattern")]
        public string DiamondSummonPath5 { get; set; } = "Enemies\\GoblinFactory\\GoblinMagicGoblinFactory";

        /// <summary>
        /// Each wave has a 30% chance to use this path for a single slot, picked by a random
        /// countdown over the empty slots.
        /// </summary>
        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_DIAMOND_SEAL_CLASS)]
        [Description("Joke enemy path to summon for the diamond seal pattern")]
        public string DiamondSummonJokePath { get; set; } = "Enemies\\GoblinEating";

        /// <summary>
        /// Sampled independently for each GoblinJavelin and GoblinAxe in OnSummonFinished, so they
        /// do not all attack at once.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_DIAMOND_SEAL_CLASS)]
        [Description("Initial delay to apply to each summon (randomly selected in range)")]
        public Range DiamondSummonInitialDelay { get; set; } = new Range(0.1f, 2f);


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_TRIANGLE_SEAL_CLASS)]
        [Description("Time limit for Triangle Seal mode")]
        public float TriangleTimeLimit { get; set; } = 10.0f;

        /// <summary>
        /// Compared with _triangleDamageCounter, which Hurt accumulates only while the triangle
        /// state is active.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_TRIANGLE_SEAL_CLASS)]
        [Description("Damage limit for Triangle Seal mode")]
        public int TriangleDamageLimit { get; set; } = 50;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_STAR_SEAL_CLASS)]
        [Description("Time limit for Star Seal mode")]
        public float StarTimeLimit { get; set; } = 12.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_STAR_SEAL_CLASS)]
        [Description("Damage from the scepter in Star Seal mode")]
        public float StarScepterDamage { get; set; } = 100.0f;

        /// <summary>
        /// Applied through HurtDirect when every clone has been killed before StarTimeLimit.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_STAR_SEAL_CLASS)]
        [Description("Damage dealt to the boss when clearing the clones")]
        public int StarDamageDealtToBossOnClear { get; set; } = 100;

        /// <summary>
        /// One clone spawns per entry. Init sizes the clone and clone-projectile pools to this
        /// count.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category(CATEGORY_5_STAR_SEAL_INSTANCE)]
        [Description("Spawn positions for clones in Star Seal mode")]
        public List<PropertyVector2> StarClonePositions { get; set; } = new List<PropertyVector2>();

        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_STAR_SEAL_CLASS)]
        [Description("Enemy path to summon for the star clones")]
        public string StarClonePath { get; set; } = "Boss\\GoblinFactory\\FurfurClone";

        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_STAR_SEAL_CLASS)]
        [Description("Enemy path to summon for the star clones")]
        public string StarCloneProjectilePath { get; set; } = "Boss\\GoblinFactory\\FurfurCloneProjectile";

        /// <summary>
        /// Clone k fires first after this delay plus its shuffled rank times
        /// StarCloneProjectileNextCloneDelay. Example with 4 clones: 1.0, 1.6, 2.2 and 2.8 s in
        /// random order.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_STAR_SEAL_CLASS)]
        [Description("Initial delay before projectiles are fired for the first clone")]
        public float StarCloneProjectileFirstCloneDelay { get; set; } = 1.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_STAR_SEAL_CLASS)]
        [Description("Delay before projectiles are fired for every other clone")]
        public float StarCloneProjectileNextCloneDelay { get; set; } = 0.6f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_STAR_SEAL_CLASS)]
        [Description("Delay after a clone's shot is completed before firing again.")]
        public float StarCloneProjectileReloadDelay { get; set; } = 4.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_STAR_SEAL_CLASS)]
        [Description("Acceleration of the clone projectiles")]
        public float StarCloneProjectileAccel { get; set; } = 500.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_STAR_SEAL_CLASS)]
        [Description("Maximum speed of the clone projectiles")]
        public float StarCloneProjectileMaxSpeed { get; set; } = 180.0f;


        /// <summary>
        /// Seconds the boss must stay stationary in the cannon phase before it starts its next
        /// vertical or horizontal move.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Delay between flying up or down")]
        public float GoblinCannonFlyUpDownDelay { get; set; } = 1.5f;

        /// <summary>
        /// After this many vertical moves, the next move crosses the patrol zone horizontally and
        /// the counter resets to 0.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Number of times to fly up or down before moving to the other side of the screen.")]
        public int GoblinCannonFlyUpDownRepetitions { get; set; } = 5;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Acceleration for flying up or down")]
        public float GoblinCannonFlyUpDownAccel { get; set; } = 200.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Max speed for flying up or down")]
        public float GoblinCannonFlyUpDownMaxSpeed { get; set; } = 80.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Acceleration for flying across the screen")]
        public float GoblinCannonFlyAcrossAccel { get; set; } = 500.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Max speed for flying across the screen")]
        public float GoblinCannonFlyAcrossMaxSpeed { get; set; } = 180.0f;

        /// <summary>
        /// Bounds the cannon phase. Vertical moves stop at Top and Bottom, horizontal moves stop at
        /// Left and Right, and (Right, Bottom) is the Desperate-phase return destination.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category(CATEGORY_6_GOBLIN_CANNON_INSTANCE)]
        [Description("Delay before the first shot during the Goblin Cannon attack")]
        public Rectangle GoblinCannonPatrolZone { get; set; } = Rectangle.Empty;

        /// <summary>
        /// Time the boss must be stationary horizontally before the first shot of a burst. It
        /// applies while _goblinCannonShotCounter is 0.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Delay before the first shot during the Goblin Cannon attack")]
        public float GoblinCannonProjectileInitialDelay { get; set; } = 1.5f;

        /// <summary>
        /// Time between later shots of the same burst. It applies while _goblinCannonShotCounter is
        /// above 0.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Delay between repeated shots during the Goblin Cannon attack")]
        public float GoblinCannonProjectileRepeatDelay { get; set; } = 0.3f;

        /// <summary>
        /// A burst size is drawn from this range on the first shot of each burst. Its Max also
        /// sizes the cannon projectile pool.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Number of shots to fire per Goblin Cannon attack")]
        public Range GoblinCannonProjectileCount { get; set; } = new Range(3, 5);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Damage per Goblin Cannon shot")]
        public float GoblinCannonProjectileDamage { get; set; } = 50;

        /// <summary>
        /// Used as the X acceleration passed to Throw for each cannon shot.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Accel of projectiles spawned by the Goblin Cannon")]
        public float GoblinCannonProjectileAccel { get; set; } = 600.0f;

        /// <summary>
        /// X speed cap for cannon shots. It is mirrored through InvertFacing using IsFacingRight.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Speed of projectiles spawned by the Goblin Cannon")]
        public float GoblinCannonProjectileMaxSpeed { get; set; } = 200.0f;

        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_GOBLIN_CANNON_CLASS)]
        [Description("Goblin cannon projectile to shoot")]
        public string GoblinCannonProjectilePath { get; set; } = "Boss\\GoblinFactory\\FurfurGoblinProjectile";

        /// <summary>
        /// Played every tick while the boss is in a winged state. The roulette, laser and summon
        /// states play their own sounds beside it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID WingFlapSound { get; set; } = new SoundID("FoeFurfurFlapWings");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID JetpackSound { get; set; } = new SoundID("FoeFurfurJetpack");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID RouletteStartSound { get; set; } = new SoundID("FoeFurfurChargeRouletteRing");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID RouletteMoveSound { get; set; } = new SoundID("FoeFurfurRouletteMove");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID RouletteStopSound { get; set; } = new SoundID("FoeFurfurRouletteStop");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID LaserBeamStartSound { get; set; } = new SoundID("FoeFurfurLaserBeamIntro");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID LaserBeamLoopSound { get; set; } = new SoundID("FoeFurfurLaserBeamLoop");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID LaserBeamStopSound { get; set; } = new SoundID("FoeFurfurLaserBeamTail");
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID StarSpellSound { get; set; } = new SoundID("FoeFurfurStarSpell");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID TriangleSpellSound { get; set; } = new SoundID("FoeFurfurWeakened");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID WeakenedLoopSound { get; set; } = new SoundID("FoeFurfurWeakenedBreathing");
        #endregion

        #region Constants
        private const string SEAL_ANIMATION_SET = "2d\\Animations\\Bosses\\Furfur\\Projectile\\Projectile";
        private const string LASER_ANIMATION_SET = "2d\\Animations\\Bosses\\Furfur\\Projectile\\Projectile";

        private const string CATEGORY_0_BOSS_CLASS = "0. Boss (Class)";

        private const string CATEGORY_1_SQUARE_SEAL_CLASS = "1. Square Seal - Swordplay (Class)";

        private const string CATEGORY_2_CIRCLE_SEAL_CLASS = "2. Circle Seal - Laser (Class)";

        private const string CATEGORY_3_DIAMOND_SEAL_CLASS = "3. Diamond Seal - Goblin (Class)";
        private const string CATEGORY_3_DIAMOND_SEAL_INSTANCE = "3. Diamond Seal - Goblin (Instance)";

        private const string CATEGORY_4_TRIANGLE_SEAL_CLASS = "4. Triangle Seal - Vulnerability (Class)";

        private const string CATEGORY_5_STAR_SEAL_CLASS = "5. Star Seal - Clones (Class)";
        private const string CATEGORY_5_STAR_SEAL_INSTANCE = "5. Star Seal - Clones (Instance)";

        private const string CATEGORY_6_GOBLIN_CANNON_CLASS = "6. Goblin Cannon (Class)";
        private const string CATEGORY_6_GOBLIN_CANNON_INSTANCE = "6. Goblin Cannon (Instance)";

        /// <summary>
        /// Highlight step delay when cycling starts. It grows to SPIN_CYCLE_DELAY_END (0.3 s) along
        /// a cubic ease.
        /// </summary>
        private const float SPIN_CYCLE_DELAY_START = 0.03f;
        private const float SPIN_CYCLE_DELAY_END = 0.3f;
        /// <summary>
        /// _spinBlinkTimer starts at minus this value, so the blink begins 0.2 s after the
        /// highlight settles.
        /// </summary>
        private const float SPIN_BLINK_DELAY = 0.2f;
        /// <summary>
        /// Blink length. When it has elapsed after settling, ChangeSeal applies the chosen seal.
        /// </summary>
        private const float SPIN_BLINK_DURATION = 0.35f;
        /// <summary>
        /// Half-period of the flicker: unselected icons show for 0.05 s and hide for 0.05 s during
        /// the blink.
        /// </summary>
        private const float SPIN_BLINK_INTERVAL = 0.05f;
        /// <summary>
        /// The selected icon rises by up to this many units, in proportion to blink progress.
        /// </summary>
        private const float SPIN_BLINK_RISE_Y_AMOUNT = 12.0f;
        private const int SPIN_ITEM_DUPLICATES = 2;
        /// <summary>
        /// Spin acceleration in radians per second squared, capped at SPIN_ROTATION_MAX_SPEED
        /// radians per second.
        /// </summary>
        private const float SPIN_ROTATION_ACCEL = 3.0f;
        private const float SPIN_ROTATION_MAX_SPEED = 1.0f;
        /// <summary>
        /// Full beam length reached at the end of CircleInitialAppearDuration.
        /// </summary>
        private const float LASER_MAX_LENGTH = 320;
        /// <summary>
        /// The cannon intro waits until the boss is off screen and at least this far below the
        /// playfield's bottom edge.
        /// </summary>
        private const int GOBLIN_CANNON_INTRO_OFFSCREEN_BORDER = 80;
        #endregion

        #region Static Objects
        /// <summary>
        /// Started from ApplyAttack when a hit lands while the boss counts as shielded. It is only
        /// started if no palette flash is already running.
        /// </summary>
        private static readonly PaletteFlashAnimation SHIELD_REACTION_FLASH = new PaletteFlashAnimation(
            0.1f,
            new[]
            {
                new Color[]
                {
                    new Color(15, 0, 190),
                    new Color(39, 158, 254),
                    new Color(174, 206, 254),
                    new Color(238, 238, 238),
                },
                new Color[]
                {
                    new Color(39, 158, 254),
                    new Color(39, 158, 254),
                    new Color(174, 206, 254),
                    new Color(238, 238, 238),
                },
                new Color[]
                {
                    new Color(15, 0, 190),
                    new Color(0, 87, 246),
                    new Color(39, 158, 254),
                    new Color(174, 206, 254),
                },
            });

        /// <summary>
        /// Restarted on each laser tick whenever no flash is active, so it keeps cycling while the
        /// beams are out.
        /// </summary>
        private static readonly PaletteFlashAnimation LASER_FLASH = new PaletteFlashAnimation(
            0.03f,
            new[]
            {
                new Color[]
                {
                    new Color(15, 0, 190),
                    new Color(39, 158, 254),
                    new Color(174, 206, 254),
                    new Color(238, 238, 238),
                },
                new Color[]
                {
                    new Color(39, 158, 254),
                    new Color(39, 158, 254),
                    new Color(174, 206, 254),
                    new Color(238, 238, 238),
                },
                new Color[]
                {
                    new Color(15, 0, 190),
                    new Color(0, 87, 246),
                    new Color(39, 158, 254),
                    new Color(174, 206, 254),
                },
                new Color[]
                {
                },
            });
        /// <summary>
        /// Positive Y is downward, because the intro checks for Y beyond the playfield height. The
        /// fall therefore starts with a 100-unit upward speed.
        /// </summary>
        private static readonly Vector3 GOBLIN_CANNON_INTRO_FALL_START_SPEED = new Vector3(0, -100, 0);
        /// <summary>
        /// The X component is mirrored through InvertFacing with the opposite of IsFacingRight, so
        /// the boss drifts sideways as it falls.
        /// </summary>
        private static readonly Vector3 GOBLIN_CANNON_INTRO_FALL_MAX_SPEED = new Vector3(30, 300, 0);
        /// <summary>
        /// The downward acceleration of 600 cancels the initial upward speed in about 0.17 s, after
        /// which the boss falls toward the 300 cap.
        /// </summary>
        private static readonly Vector3 GOBLIN_CANNON_INTRO_FALL_ACCEL = new Vector3(150, 600, 0);
        #endregion

        private PhaseTypes _phase;

        /// <summary>
        /// Count means no seal is active. StateIdle's Square checks and GetIdleAnimName read this
        /// field.
        /// </summary>
        private SealTypes _sealCurrent = SealTypes.Count;
        /// <summary>
        /// The roulette skips this seal when drawing from the order list, so the same seal never
        /// runs twice in a row unless a Triangle is forced.
        /// </summary>
        private SealTypes _sealPrevious = SealTypes.Count;
        private SealTypes _sealNext = SealTypes.Count;
        /// <summary>
        /// Read position in _sealOrderList. The list is reshuffled whenever the index wraps back to
        /// 0.
        /// </summary>
        private int _sealOrderIndex = 0;
        /// <summary>
        /// Holds two entries per seal, with four for Diamond and Star: 14 in all.
        /// </summary>
        private List<SealTypes> _sealOrderList = new List<SealTypes>();
        /// <summary>
        /// Counts seals chosen since the last Triangle. At 3 or more, the roulette forces Triangle
        /// as the next seal.
        /// </summary>
        private int _triangleSealLast = 0;

        /// <summary>
        /// Keyed by seal type. Reset and the roulette renderer look up icon i with (SealTypes)(i %
        /// 5).
        /// </summary>
        private Dictionary<SealTypes, SealAnimInfo> SEAL_ANIM_INFO = new Dictionary<SealTypes, SealAnimInfo>
        {
            { SealTypes.Square, new SealAnimInfo("SealSquare", "SealSquareSelected") },
            { SealTypes.Circle, new SealAnimInfo("SealCircle", "SealCircleSelected") },
            { SealTypes.Diamond, new SealAnimInfo("SealDiamond", "SealDiamondSelected") },
            { SealTypes.Triangle, new SealAnimInfo("SealTriangle", "SealTriangleSelected") },
            { SealTypes.Star, new SealAnimInfo("SealStar", "SealStarSelected") },
        };

        /// <summary>
        /// Vertical hover bob, exposed through AnimationOffset and added to the roulette center.
        /// </summary>
        private Vector3 _animationOffset = Vector3.Zero;
        /// <summary>
        /// Seconds since the current seal began. Tick holds it at 0 while _sealCurrent is Count.
        /// </summary>
        private float _sealActiveTimer = 0.0f;
        private int _sealAttackCount = 0;
        private float _triangleDamageCounter = 0.0f;
        private bool _hoverActive = false;
        private float _hoverTimer = 0.0f;
        /// <summary>
        /// While true, GetVulnerabilityBoxName reports every box as a body shield, and ApplyAttack
        /// shows the shield flash.
        /// </summary>
        private bool _turnVulnerabilityIntoShield = true;

        /// <summary>
        /// Ten icons, two per seal. Icon i shows seal i % 5, so the highlight can settle on either
        /// copy of the target.
        /// </summary>
        private List<AnimatedObject2d> _sealAnimators = new List<AnimatedObject2d>();
        private AnimatedObject2d _overlayAnimator = new AnimatedObject2d();
        private float _spinRotation = 0;
        private float _spinRotationSpeed = 0;
        /// <summary>
        /// Negative during the appear phase, then counts spin time. It is compared with
        /// SpinCycleDecelDelay and SpinSettleDuration.
        /// </summary>
        private float _spinStateTimer = 0.0f;
        private float _spinCycleTimer = 0.0f;
        private float _spinBlinkTimer = 0.0f;
        /// <summary>
        /// Index into _sealAnimators of the highlighted icon. It steps backward by one each cycle.
        /// </summary>
        private int _spinCycleIndex = 0;
        private int _spinCycleTarget = 0;
        /// <summary>
        /// Set once the highlight lands on the target after the settle time. From then on only the
        /// blink timer advances.
        /// </summary>
        private bool _spinSettled = false;

        /// <summary>
        /// Current beam length. It is recomputed from _localTimer after the beam points are placed,
        /// so each beam is drawn one tick behind.
        /// </summary>
        private float _laserLength = 0;
        private float _laserRotation = 0;
        private bool _laserClockwise = false;
        private AnimatedObject2d _laserRepeatAnimator = new AnimatedObject2d();
        private AnimatedObject2d _laserEndAnimator = new AnimatedObject2d();
        /// <summary>
        /// Beam A points along _laserRotation and beam B points opposite it (rotation + π). Both
        /// are written on Tick and read when drawing.
        /// </summary>
        private Vector2 _laserStartA = Vector2.Zero;
        private Vector2 _laserStartB = Vector2.Zero;
        private Vector2 _laserEndA = Vector2.Zero;
        private Vector2 _laserEndB = Vector2.Zero;
        /// <summary>
        /// Set on the first laser tick and cleared on Exit. It gates drawing in the Cleanup step.
        /// </summary>
        private bool _laserActive = false;
        private DamageInfoEx _laserDamageInfo = new DamageInfoEx();
        private RayCastInfo _laserRaycast = new RayCastInfo(Vector2.Zero, Vector2.Zero, PlayfieldFlag.None, CollisionFlag.Solid);
        /// <summary>
        /// Reused buffer that RayCastHitBoxes fills with the objects the ray crossed.
        /// </summary>
        private List<KeyValuePair<GameObject2d, int>> _laserIntersections = new List<KeyValuePair<GameObject2d, int>>();

        private List<FurfurClone> _starClones = new List<FurfurClone>();
        /// <summary>
        /// A shuffled list of 0..n-1. Entry i is the firing rank of the clone at position i.
        /// </summary>
        private List<int> _starCloneShotOrder = new List<int>();

        /// <summary>
        /// One slot per summon position. null means empty or pending, and a filled slot is reused
        /// only after its enemy becomes inactive.
        /// </summary>
        private List<Enemy> _diamondSummons = new List<Enemy>();
        /// <summary>
        /// Incremented when a spawn effect is queued and decremented in OnSummonFinished. It must
        /// reach 0 before the diamond timer runs.
        /// </summary>
        private int _diamondSummonsRemaining = 0;
        /// <summary>
        /// Shared by the diamond and star states to mark that their one-time spawn has already
        /// happened this visit.
        /// </summary>
        private bool _summonCompleted = false;

        #region Goblin Cannon Attack
        /// <summary>
        /// Position within the current cannon burst. It wraps to 0 once _goblinCannonShotTotal
        /// shots have fired.
        /// </summary>
        private int _goblinCannonShotCounter = 0;
        /// <summary>
        /// Burst size drawn on the first shot of each burst.
        /// </summary>
        private int _goblinCannonShotTotal = 0;
        /// <summary>
        /// Reset on every shot. It advances only while the boss is not moving horizontally.
        /// </summary>
        private float _goblinCannonShotTimer = 0.0f;
        private int _goblinCannonFlyUpDownCounter = 0;
        private float _goblinCannonFlyUpDownTimer = 0.0f;
        #endregion

        #region Fly Around State
        /// <summary>
        /// false sweeps the angle upward and true sweeps it downward. It flips each time the target
        /// angle is reached.
        /// </summary>
        private bool _flyMovementDirection = false;
        private float _flyMovementTargetAngle = 0f;
        private float _flyMovementAngle = 0f;
        private float _flyMovementSpeed = 0f;
        /// <summary>
        /// Selects the next target angle. Turn counts 0–1 mod 4 give full circles, and 2–3 give the
        /// alternate range from -π/2 to 270°.
        /// </summary>
        private int _flyMovementTurnCount = 0;

        /// <summary>
        /// The state StateReturnTransition enters on arrival. MoveTransitionToState sets it.
        /// </summary>
        private byte _stateAfterMoveTransition = 0;
        private Vector3 _returnTransitionDestination = Vector3.Zero;
        #endregion

        /// <summary>
        /// Counts down in Tick. While it is positive, ApplyAttack ignores hits and marks them as
        /// processed.
        /// </summary>
        private float _ignoreDamageDuration = 0;

        public override bool RepulseDownStab
        {
            get
            {
                // Returns false during the laser and diamond states, whatever the base value is;
                // otherwise the base property decides.
                if (_fsm.IsInState((byte)FurfurBossStates.CircleLaserBeam) ||
                    _fsm.IsInState((byte)FurfurBossStates.DiamondGoblinAttack))
                {
                    return false;
                }

                return base.RepulseDownStab;
            }
            set
            {
                base.RepulseDownStab = value;
            }
        }

        public override bool CanBeStaggered => true;

        /// <summary>
        /// Feeds the hover bob into the base rendering offset.
        /// </summary>
        public override Vector3 AnimationOffset => _animationOffset;

        public LocID BossName { get; } = new LocID("bossGoblinFactory");

        public BossIntroTypes BossIntroType => BossIntroTypes.Warning;
        public override bool SpawnDefaultVFXOnDeath => false;
        public override bool DisapearOnDeath => false;

        /// <summary>
        /// The HUD shows once the intro warning has played or the boss has left the intro state.
        /// </summary>
        public bool IsHUDVisible => _introPlayWarning || !_fsm.IsInState((byte)EnemyBossStates.Intro);

        public bool IsEndOfStageBoss => true;

        /// <summary>
        /// The AI re-thinks every 0.1 s, never waits after a move, and has a 30% chance of changing
        /// guard when reacting.
        /// </summary>
        public FurfurBoss()
        {
            AIThinkDelay = new Range(0.1f, 0.1f);
            AIPostMoveWaitDuration = new Range(0f, 0f);
            AIReactionChangeGuardChance = 0.3f;
        }

        /// <summary>
        /// Registers each custom state's handler after the base states, under its byte ID.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState((byte)FurfurBossStates.CircleLaserBeam, StateCircleLaserBeam);
            _fsm.AddState((byte)FurfurBossStates.DiamondGoblinAttack, StateDiamondGoblinAttack);
            _fsm.AddState((byte)FurfurBossStates.StarCloneAttack, StateStarCloneAttack);
            _fsm.AddState((byte)FurfurBossStates.TriangleVulnerability, StateTriangleVulnerable);
            _fsm.AddState((byte)FurfurBossStates.MoveTransition, StateReturnTransition);
            _fsm.AddState((byte)FurfurBossStates.ChooseRandomSeal, StateChooseRandomSeal);
            _fsm.AddState((byte)FurfurBossStates.GoblinCannonIntro, StateGoblinCannonIntro);
            _fsm.AddState((byte)FurfurBossStates.GoblinCannonIdle, StateGoblinCannonIdle);
        }

        public override void Init()
        {
            // Pools are created before base.Init. Each diamond path pool gets one object per
            // summon position, because any slot can roll any path.
            GameObjectPoolManager.Singleton.AddPool("FX\\EnemySpawnFX", 6);
            GameObjectPoolManager.Singleton.AddPool(StarClonePath, StarClonePositions.Count);
            GameObjectPoolManager.Singleton.AddPool(StarCloneProjectilePath, StarClonePositions.Count);
            GameObjectPoolManager.Singleton.AddPool(DiamondSummonPath, DiamondSummonPositions.Count);
            GameObjectPoolManager.Singleton.AddPool(DiamondSummonPath2, DiamondSummonPositions.Count);
            GameObjectPoolManager.Singleton.AddPool(DiamondSummonPath3, DiamondSummonPositions.Count);
            GameObjectPoolManager.Singleton.AddPool(DiamondSummonPath4, DiamondSummonPositions.Count);
            GameObjectPoolManager.Singleton.AddPool(DiamondSummonPath5, DiamondSummonPositions.Count);
            GameObjectPoolManager.Singleton.AddPool(DiamondSummonJokePath, DiamondSummonPositions.Count);
            GameObjectPoolManager.Singleton.AddPool(GoblinCannonProjectilePath, (int)GoblinCannonProjectileCount.Max);

            base.Init();

            _sealAnimators.Clear();
            // Creates two icons per seal, ten in all. They share the projectile animation set that
            // also holds the seal overlays.
            for (int i = 0; i < (int)SealTypes.Count * 2; i++)
            {
                var anim = new AnimatedObject2d();
                anim.AnimationSetPath = SEAL_ANIMATION_SET;
                anim.Init();
                _sealAnimators.Add(anim);
            }
            _overlayAnimator.AnimationSetPath = SEAL_ANIMATION_SET;
            _overlayAnimator.Init();
            _laserRepeatAnimator.AnimationSetPath = LASER_ANIMATION_SET;
            _laserRepeatAnimator.Init();
            _laserEndAnimator.AnimationSetPath = LASER_ANIMATION_SET;
            _laserEndAnimator.Init();

            // Both ends of the guard-change delay are 999 s, so the AI does not change guard on
            // that timer during a normal fight.
            _aiStats.ChangeGuardDelay.Min = 999.0f;
            _aiStats.ChangeGuardDelay.Max = 999.0f;
            _aiStats.MoveToPositionDistanceThreshold = 20.0f;
            _aiStats.MoveToPositionTargetUpdateInterval = 0.5f;
            _aiStats.AttackHeightDeltaMin = 24.0f;
            _aiStats.SquireTargetAttackStyle = SquireAttackStyle.TryBothHeights;

            _pushback.CanBePushedBack = false;

            // Subscribes to the recorded second-form message that ProcessMessage turns into the
            // cannon intro.
            LinkMessage((int)GameMessageType.RecordedFurfurSecondForm);
        }

        public override void Reset()
        {
            _ignoreDamageDuration = 0;
            _triangleSealLast = 0;
            // Deactivates clones and summons from a previous run before base.Reset, then empties
            // both tracking lists.
            foreach (var clone in _starClones)
            {
                if (clone != null)
                    clone.Active = false;
            }
            _starClones.Clear();
            _starCloneShotOrder.Clear();

            foreach (var summon in _diamondSummons)
            {
                if (summon != null)
                    summon.Active = false;
            }
            _diamondSummons.Clear();
            // Rebuilds one null slot per summon position, so slot indices match
            // DiamondSummonPositions again.
            for (int i = 0; i < DiamondSummonPositions.Count; i++)
            {
                _diamondSummons.Add(null);
            }

            base.Reset();

            _turnVulnerabilityIntoShield = true;
            // Floors HP at the phase-2 threshold until StateGoblinCannonIntro sets MinHP to 0.
            // Example: MaxHP 1000 and ratio 0.2 give MinHP 200.
            MinHP = (int)(MaxHP * Phase2RequiredHPRatio);
            _phase = PhaseTypes.Healthy;
            BodyComponent.Displacement.ResetSpeed();
            CanDoDamage = true;
            // The boss starts unhurtable. Seal states and the roulette Exit step decide when it
            // can be hurt.
            _damageTaker.CanBeHurt = false;

            for (int i = 0; i < _sealAnimators.Count; i++)
            {
                var anim = _sealAnimators[i];
                anim.Reset();
                // Puts every icon back on its seal's normal animation, using the same i % 5
                // mapping as the renderer.
                anim.CurrentAnimationName = SEAL_ANIM_INFO[(SealTypes)(i % 5)].Normal;
            }
            _overlayAnimator.Reset();
            _overlayAnimator.Visible = false;
            _sealCurrent = SealTypes.Count;
            _sealPrevious = SealTypes.Count;
            _sealNext = SealTypes.Count;
            // Reshuffles the seal order and restarts at index 0, so a reset fight does not
            // continue the previous sequence.
            ShuffleSeals();
            _sealOrderIndex = 0;
            _sealActiveTimer = 0.0f;

            ResetFlyingMovement();

            _animationOffset = Vector3.Zero;
            _hoverTimer = 0.0f;

            // In editor mode the boss stays in whatever state base.Reset left, and the intro is
            // not started.
            if (!GameContextManager.Singleton.EditorMode)
            {
                _fsm.SetState((byte)EnemyBossStates.Intro);
            }
        }

        public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
        {
            base.ProcessMessage(sender, messageType, param);
            // Only an instance with recorder authority reacts to the broadcast. FinishAttack,
            // MoveTransitionToState and the cannon intro take the other branch when authority is
            // absent.
            if (messageType == (int)GameMessageType.RecordedFurfurSecondForm && RecorderManager.Singleton.HasAuthority)
            {
                _fsm.ChangeState((byte)FurfurBossStates.GoblinCannonIntro);
            }
        }

        /// <summary>
        /// Reshuffles the seal order after reseeding, so the sequence follows the new seed.
        /// </summary>
        public override void SetNewRandomizersSeed(int seed)
        {
            base.SetNewRandomizersSeed(seed);
            ShuffleSeals();
        }

        /// <summary>
        /// Produces 14 entries: Square, Circle and Triangle twice each, Diamond and Star four times
        /// each. They are then shuffled with BehaviorRandomizer.
        /// </summary>
        private void ShuffleSeals()
        {
            _sealOrderList.Clear();
            for (SealTypes seal = SealTypes.Square; seal < SealTypes.Count; seal++)
            {
                int duplicates = 2;
                if (seal == SealTypes.Diamond || seal == SealTypes.Star)
                {
                    duplicates = 4;
                }
                for (int i = 0; i < duplicates; i++)
                {
                    _sealOrderList.Add(seal);
                }
            }
            Helpers.Shuffle(_sealOrderList, BehaviorRandomizer);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _ignoreDamageDuration -= deltaTime;

            // Advances the overlay and swaps finished animations. The Circle and Diamond start
            // animations turn into loops, and the one-shot Square, Triangle and Star overlays hide
            // when done.
            if (_overlayAnimator.Visible)
            {
                _overlayAnimator.Tick(deltaTime);
                if (_overlayAnimator.Finished)
                {
                    if (_overlayAnimator.CurrentAnimationName == "FurfurSealCircleStart")
                    {
                        _overlayAnimator.CurrentAnimationName = "FurfurSealCircleLoop";
                    }
                    if (_overlayAnimator.CurrentAnimationName == "FurfurSealDiamondStart")
                    {
                        _overlayAnimator.CurrentAnimationName = "FurfurSealDiamondLoop";
                    }
                    else if (_overlayAnimator.CurrentAnimationName == "FurfurOverlaySquare" ||
                             _overlayAnimator.CurrentAnimationName == "FurfurOverlayTriangle" ||
                             _overlayAnimator.CurrentAnimationName == "FurfurOverlayStar")
                    {
                        _overlayAnimator.Visible = false;
                    }
                }
            }
            // The seal timer counts only while a seal is current. The roulette and return
            // transition set _sealCurrent to Count, which zeroes the timer.
            if (_sealCurrent != SealTypes.Count)
            {
                _sealActiveTimer += deltaTime;
            }
            else
            {
                _sealActiveTimer = 0.0f;
            }

            if (_hoverActive)
            {
                _hoverTimer += deltaTime;

                // Bob of 5 units at 3 rad/s, a period of about 2.1 s. Example: at t = 0.5236 s,
                // sin(1.571) = 1, so the offset is +5 on Y.
                _animationOffset = (float)Math.Sin(_hoverTimer * 3.0f) * 5.0f * Vector3.UnitY;
            }
            else
            {
                _hoverTimer = 0;
                _animationOffset = Vector3.Zero;
            }
        }

        public override void Render()
        {
            // The overlay is drawn at the current render priority before the boss sprite.
            if (_overlayAnimator.Visible)
            {
                _overlayAnimator.SetPosition(Position + OverlayOffset.ToVector3());
                _overlayAnimator.Render(this.GetRenderPriority());
            }

            base.Render();
        }

        public override void RenderEditor()
        {
            base.RenderEditor();
            // Shows the patrol zone in cyan, summon positions in green and clone positions in
            // magenta for the selected boss.
            if (Selected)
            {
                Renderer.Singleton.DrawRectangle(GoblinCannonPatrolZone, Color.Cyan, 0, false);
                foreach (var pos in DiamondSummonPositions)
                {
                    Renderer.Singleton.DrawDot(pos.Vector, Color.LimeGreen, 0);
                }
                foreach (var pos in StarClonePositions)
                {
                    Renderer.Singleton.DrawDot(pos.Vector, Color.Magenta, 0);
                }
            }
        }

        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();
            // The first seal is picked through the roulette, so no attack starts straight from the
            // intro.
            _fsm.ChangeState((byte)FurfurBossStates.ChooseRandomSeal);
        }

        /// <summary>
        /// Sets the new seal and clears its attack count and timer. AI thinking and the shield are
        /// turned off unless the seal is Square, and the shield-vulnerability flag is turned back
        /// on.
        /// </summary>
        private void ChangeSeal(SealTypes seal)
        {
            _sealCurrent = seal;
            _sealAttackCount = 0;
            _sealActiveTimer = 0;
            _canThink = false;
            _hasShield = false;

            if (seal == SealTypes.Triangle)
            {
                _triangleSealLast = 0;
            }
            else
            {
                // Example: picking Square, then Circle, then Star raises this to 3, so the next
                // roulette forces Triangle.
                _triangleSealLast++;
            }

            _pushback.CanBePushedBack = false;
            _turnVulnerabilityIntoShield = true;
            switch (seal)
            {
            // Square is the only seal that uses AI melee. It enables thinking and a shield of
            // random height, and applies falling displacement so the boss sinks to the ground.
            case SealTypes.Square:
                _turnVulnerabilityIntoShield = false;
                _canThink = true;
                _hasShield = true;
                _shieldHeight = BehaviorRandomizer.GetRandom() < 0.5 ? ShieldHeight.High : ShieldHeight.Low;
                BodyComponent.Displacement.Acceleration = FallAcceleration * Vector3.UnitY;
                BodyComponent.Displacement.Speed = Vector3.Zero;
                BodyComponent.Displacement.MaxSpeed = FallMaxSpeed * Vector3.UnitY;

                _overlayAnimator.CurrentAnimationName = "FurfurOverlaySquare";
                _fsm.ChangeState((byte)CharacterStates.Idle);
                break;
            case SealTypes.Circle:
                _overlayAnimator.CurrentAnimationName = "FurfurSealCircleStart";
                // Circle first flies back to the start position through the move transition, then
                // enters the laser state.
                MoveTransitionToState((byte)FurfurBossStates.CircleLaserBeam);
                break;
            case SealTypes.Diamond:
                _overlayAnimator.CurrentAnimationName = "FurfurSealDiamondStart";
                _fsm.ChangeState((byte)FurfurBossStates.DiamondGoblinAttack);
                break;
            case SealTypes.Star:
                _overlayAnimator.CurrentAnimationName = "FurfurOverlayStar";
                _fsm.ChangeState((byte)FurfurBossStates.StarCloneAttack);
                break;
            case SealTypes.Triangle:
                _overlayAnimator.CurrentAnimationName = "FurfurOverlayTriangle";
                _fsm.ChangeState((byte)FurfurBossStates.TriangleVulnerability);
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Melee animation name follows the requested attack height.
        /// </summary>
        public override string GetAttackAnim(ShieldHeight attackHeight)
        {
            if (attackHeight == ShieldHeight.High)
            {
                return "SquareHighattack";
            }
            else
            {
                return "SquareLowattack";
            }
        }

        /// <summary>
        /// Desperate overrides every seal. Square shows its shield stance at the current shield
        /// height, and everything else uses Idle.
        /// </summary>
        public override string GetIdleAnimName()
        {
            if (_phase == PhaseTypes.Desperate)
            {
                return "Heavyarmor";
            }
            else if (_sealCurrent == SealTypes.Square)
            {
                if (_shieldHeight == ShieldHeight.High)
                {
                    return "SquareHighshield";
                }
                else
                {
                    return "SquareLowshield";
                }
            }
            return "Idle";
        }

        public override string GetWalkAnimName(bool isForward = true)
        {
            // The boss flies, so walking reuses the idle or shield animation.
            return GetIdleAnimName();
        }

        protected override int GetPreferenceScore(AIOperator oper)
        {
            // A large negative score makes the AI pick other operators over backstepping.
            if (oper == AIOperator.Backstep)
            {
                return -9;
            }
            return base.GetPreferenceScore(oper);
        }

        /// <summary>
        /// Measures from the body box bottom, or from Position.Y when that box is empty. Each axis
        /// within 4 units of the target is zeroed. Example: target (100, 50), body bottom at (98,
        /// 80): dx = 2 becomes 0 and dy = -30, so the boss moves straight up.
        /// </summary>
        protected override void ApplyMoveToPositionMovement()
        {
            var body = GetAttackBox(ATTACK_BOX_NAME_BODY);
            var bodyY = !body.IsEmpty ? body.Bottom : Position.Y;
            Vector3 targetDir = _moveToPositionTarget - new Vector3(Position.X, bodyY, 0.0f);
            if (Math.Abs(targetDir.X) < 4.0f)
            {
                targetDir.X = 0;
            }
            if (Math.Abs(targetDir.Y) < 4.0f)
            {
                targetDir.Y = 0;
            }
            Vector3 targetDirN = (targetDir != Vector3.Zero) ? Vector3.Normalize(targetDir) : Vector3.Zero;

            BodyComponent.Displacement.Acceleration = targetDirN * SquareFlyToPositionAccel;
            // Keeps the current speed magnitude but turns it toward the new direction, so steering
            // does not lose momentum.
            BodyComponent.Displacement.Speed = targetDirN * BodyComponent.Displacement.Speed.Length();
            BodyComponent.Displacement.MaxSpeed = targetDirN * SquareFlyToPositionMaxSpeed;
        }

        protected override bool IsMoveToPositionTargetReached()
        {
            // Arrival also requires that the primary attack can reach the target and that the
            // height difference fits, so the boss keeps moving until an attack can land.
            return base.IsMoveToPositionTargetReached() &&
                   CanAttackReachTarget(_primaryAttack) &&
                   IsAttackInHeightRange();
        }

        public override AttackResult ApplyAttack(GameObject2d attacker, int attackBoxIndex, DamageInfo dmg, int vulnerabilityBoxIndex)
        {
            // During the post-clone window the hit is recorded as processed, so the same attack ID
            // does not land again when the window ends.
            if (_ignoreDamageDuration > 0)
            {
                if (dmg != null)
                {
                    AddHitToProcessed(dmg.AttackID);
                }
                return AttackResult.Unaffected;
            }
            var result = base.ApplyAttack(attacker, attackBoxIndex, dmg, vulnerabilityBoxIndex);
            // When the base result code is 2 and the boss counts as shielded (roulette, overlay
            // visible, or shield flag set), the shield flash plays unless a flash is already
            // running.
            if (result != null && (int)result.Result == 2)
            {
                if (_fsm.IsInState((byte)FurfurBossStates.ChooseRandomSeal) ||
                    _overlayAnimator.Visible ||
                    _turnVulnerabilityIntoShield)
                {
                    if (!PaletteFlashEffect.Active)
                    {
                        PaletteFlashEffect.Start(SHIELD_REACTION_FLASH);
                    }
                }
            }
            return result;
        }

        public override bool Hurt(DamageInfo damageInfo)
        {
            bool result = base.Hurt(damageInfo);
            // Only successful hurts during the triangle state count toward TriangleDamageLimit.
            if (result && _fsm.IsInState((byte)FurfurBossStates.TriangleVulnerability))
            {
                _triangleDamageCounter += damageInfo.Damage;
            }
            return result;
        }

        /// <summary>
        /// Tiles the middle beam sprite from start toward end and places the end cap at end. Tiles
        /// advance by width − 1, so neighbours overlap by one pixel. Example: length 100 and width
        /// 32 give 3 full tiles centered at 15.5, 46.5 and 77.5 along the beam, plus a 4-wide
        /// partial tile at 108.5.
        /// </summary>
        private void DrawLaser(Vector2 start, Vector2 end)
        {
            // A zero-length beam has no direction, so nothing is drawn, not even the end cap.
            var dir = (end != start) ? Vector2.Normalize(end - start) : Vector2.Zero;
            if (dir == Vector2.Zero)
            {
                return;
            }

            var renderPriority = CircleLaserPriority.GetRenderPriority();

            var endFrameRect = _laserEndAnimator.GetCurrentFrameRect(true);
            var endRot = 0.0f;
            if (_laserRepeatAnimator.Visible && _laserRepeatAnimator.AnimationData.GetDrawArguments(_laserRepeatAnimator.CurrentAnimationID, _laserRepeatAnimator.CurrentFrameID, 0, false, false, ref endRot, out var tex, out var sourceRect, out var origin, out var options))
            {
                endRot = ParisMath.Angle(dir);
                int len = (int)Math.Max(_laserLength, 0);
                // A zero-width source frame yields no tiles, and the whole length then goes to the
                // remainder piece.
                int tileCount = sourceRect.Width != 0 ? len / sourceRect.Width : 0;
                int tileRemainder = Math.Max(len - tileCount * sourceRect.Width, 0);
                int tileStep = sourceRect.Width - 1;
                for (int i = 0; i < tileCount; i++)
                {
                    Renderer.Singleton.DrawTexture(tex, ParisMath.Origin2D(sourceRect), ParisMath.Size(sourceRect),
                        start + tileStep * (i+0.5f) * dir, ParisMath.Size(sourceRect),
                        endRot, origin, options, Color.White, renderPriority);
                }
                if (tileRemainder > 0)
                {
                    var destRect = new Vector2(tileRemainder, sourceRect.Height);
                    Renderer.Singleton.DrawTexture(tex, ParisMath.Origin2D(sourceRect), destRect,
                        start + tileStep * (tileCount+0.5f) * dir, destRect,
                        endRot, origin, options, Color.White, renderPriority);
                }
            }
            // The end cap is drawn whether or not the middle part is visible, which is why Exit
            // hides it separately.
            _laserEndAnimator.SetPosition(end);
            _laserEndAnimator.Rotation = ParisMath.Angle(dir);
            _laserEndAnimator.Render(CircleLaserPriority.GetRenderPriority());
        }

        /// <summary>
        /// Spawn-effect callback. spawnData is the slot index queued in the diamond state, so the
        /// enemy lands in the slot it was spawned for.
        /// </summary>
        private void OnSummonFinished(Actor2d spawn, object spawnData)
        {
            GetTarget();
            var index = (int)spawnData;
            _diamondSummons[index] = (Enemy)spawn;

            GoblinJavelin gj = spawn as GoblinJavelin;
            if (gj != null)
            {
                gj.InitialAttackDelay = DiamondSummonInitialDelay.GetRandomFloat(BehaviorRandomizer);
                gj.BehaviorReset();
            }

            GoblinAxe ga = spawn as GoblinAxe;
            if (ga != null)
            {
                ga.InitialAttackDelay = DiamondSummonInitialDelay.GetRandomFloat(BehaviorRandomizer);
                ga.BehaviorReset();
            }

            GoblinChariot gch = spawn as GoblinChariot;
            if (gch != null)
            {
                // Chariots get a random start delay from 0.3 to 0.5 s, drawn through the same
                // randomizer.
                gch.InitialDelay = BehaviorRandomizer.GetRandom(SPIN_CYCLE_DELAY_END, 0.5f);
                gch.BehaviorReset();
            }

            GoblinMagic gm = spawn as GoblinMagic;
            if (gm != null)
            {
                // Magic goblins skip straight to their pre-projectile step.
                gm.SkipToPreProjectile();
            }

            // Turns the spawn to face the boss's position, then marks one pending summon as done.
            spawn.HorizontalFlipped = ParisMath.GetFlipToTarget(spawn.Position, Position);
            _diamondSummonsRemaining--;
        }

        private bool ShouldAdvancePhase()
        {
            // Only Healthy can advance. Once Desperate is set, this always returns false.
            switch (_phase)
            {
                case PhaseTypes.Healthy:
                    if (HP <= MaxHP * Phase2RequiredHPRatio)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }

        #region Goblin Cannon
        public override int GetAttackBoxCount()
        {
            var baseCount = base.GetAttackBoxCount();
            // During the roulette, one box per icon is appended after the base attack boxes.
            if (_fsm.IsInState((byte)FurfurBossStates.ChooseRandomSeal))
            {
                return baseCount + _sealAnimators.Count;
            }
            return baseCount;
        }

        public override Rectangle GetAttackBox(int index)
        {
            var baseCount = base.GetAttackBoxCount();
            if (_fsm.IsInState((byte)FurfurBossStates.ChooseRandomSeal) &&
                index >= baseCount && index < baseCount + _sealAnimators.Count)
            {
                // Icon boxes use indices baseCount through baseCount + 9, each mapped to one
                // icon's position.
                return SpinSealShieldBoxSize.OffsetExt(_sealAnimators[index - baseCount].Position2D);
            }
            else
            {
                return base.GetAttackBox(index);
            }
        }

        public override string GetAttackBoxName(int index)
        {
            var baseCount = base.GetAttackBoxCount();
            if (_fsm.IsInState((byte)FurfurBossStates.ChooseRandomSeal) &&
                index >= baseCount && index < baseCount + _sealAnimators.Count)
            {
                // Icon attack boxes are reported under the body box name.
                return ATTACK_BOX_NAME_BODY;
            }
            else
            {
                return base.GetAttackBoxName(index);
            }
        }

        public override int GetVulnerabilityBoxCount()
        {
            var baseCount = base.GetVulnerabilityBoxCount();
            // Outside the roulette, the overlay's own vulnerability boxes are appended instead of
            // the icon boxes.
            if (_fsm.IsInState((byte)FurfurBossStates.ChooseRandomSeal))
            {
                return baseCount + _sealAnimators.Count;
            }
            return baseCount + _overlayAnimator.GetVulnerabilityBoxCount();
        }

        public override Rectangle GetVulnerabilityBox(int index)
        {
            var baseCount = base.GetVulnerabilityBoxCount();
            if (_fsm.IsInState((byte)FurfurBossStates.ChooseRandomSeal) &&
                index >= baseCount && index < baseCount + _sealAnimators.Count)
            {
                return SpinSealShieldBoxSize.OffsetExt(_sealAnimators[index - baseCount].Position2D);
            }
            else if (index >= baseCount)
            {
                if (!_overlayAnimator.Visible)
                {
                    // A hidden overlay still counts toward the box total but reports empty boxes.
                    return Rectangle.Empty;
                }
                return _overlayAnimator.GetVulnerabilityBox(index - baseCount);
            }
            else
            {
                return base.GetVulnerabilityBox(index);
            }
        }

        public override string GetVulnerabilityBoxName(int index)
        {
            // Every vulnerability box, base or appended, reports the body-shield name while the
            // flag is set.
            if (_turnVulnerabilityIntoShield)
            {
                return VULNERABILITY_BOX_NAME_BODYSHIELD;
            }

            return base.GetVulnerabilityBoxName(index);
        }

        /// <summary>
        /// Phase change wins over everything else. Diamond returns straight to the roulette,
        /// keeping its fly pattern running. Every other seal first flies back to the start
        /// position.
        /// </summary>
        private void FinishAttack()
        {
            if (ShouldAdvancePhase())
            {
                // Without recorder authority the phase change happens here. With authority,
                // ProcessMessage starts it when the recorded message arrives.
                if (!RecorderManager.Singleton.HasAuthority)
                {
                    _fsm.ChangeState((byte)FurfurBossStates.GoblinCannonIntro);
                }
            }
            else if (_fsm.CurrentState == (byte)FurfurBossStates.DiamondGoblinAttack)
            {
                _fsm.ChangeState((byte)FurfurBossStates.ChooseRandomSeal);
            }
            else
            {
                MoveTransitionToState((byte)FurfurBossStates.ChooseRandomSeal);
            }
        }

        /// <summary>
        /// Stores the target state first, so that the return transition enters it on arrival. A
        /// pending phase change replaces the move with the cannon intro.
        /// </summary>
        private void MoveTransitionToState(byte stateAfterReturnTransition)
        {
            _stateAfterMoveTransition = stateAfterReturnTransition;
            if (ShouldAdvancePhase())
            {
                if (!RecorderManager.Singleton.HasAuthority)
                {
                    _fsm.ChangeState((byte)FurfurBossStates.GoblinCannonIntro);
                }
            }
            else
            {
                _fsm.ChangeState((byte)FurfurBossStates.MoveTransition);
            }
        }

        /// <summary>
        /// Empty, so none of the base behaviour for leaving the scene runs. The cannon intro moves
        /// the boss below the playfield and waits for that.
        /// </summary>
        public override void OnMovedOutsideScene()
        {
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);
            // Fires one cannon shot per "Shoot" animation message, and only in the cannon idle
            // state.
            if (messageName == "Shoot" && _fsm.IsInState((byte)FurfurBossStates.GoblinCannonIdle))
            {
                // The burst size is drawn on its first shot. Example: a total of 4 makes the
                // counter go 1, 2, 3, then 4 ≥ 4 resets it to 0, so the next burst waits the
                // initial delay.
                if (_goblinCannonShotCounter == 0)
                {
                    _goblinCannonShotTotal = GoblinCannonProjectileCount.GetRandomInt(BehaviorRandomizer);
                }
                // The projectile spawns at anchor point 0. Its max speed is mirrored toward the
                // facing side.
                var proj = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(GoblinCannonProjectilePath, GetAnchorPoint(0).ToVector3(), true, true);
                proj.Throw(GoblinCannonProjectileAccel * Vector3.UnitX, Vector3.Zero, ParisMath.InvertFacing(GoblinCannonProjectileMaxSpeed * Vector3.UnitX, IsFacingRight));
                _goblinCannonShotTimer = 0;
                _goblinCannonShotCounter += 1;
                if (_goblinCannonShotCounter >= _goblinCannonShotTotal)
                {
                    _goblinCannonShotCounter = 0;
                }
            }
        }
        #endregion

        #region Flying Movement
        private void ResetFlyingMovement()
        {
            // Starts a full counter-clockwise sweep from 0 to 2π.
            _flyMovementAngle = 0;
            _flyMovementTargetAngle = MathHelper.TwoPi;
            _flyMovementSpeed = 0;
            _flyMovementDirection = false;
            _flyMovementTurnCount = 0;
        }

        /// <summary>
        /// Moves the heading angle toward its target and reverses at each target. Speed is set
        /// along the heading every tick, so the boss traces looping arcs. Trace: 0→2π, 2π→0,
        /// 0→270°, 270°→-90°, then the sequence repeats.
        /// </summary>
        private void UpdateFlyingMovement(float deltaTime)
        {
            _flyMovementAngle += FlyMovementAngularSpeed * (_flyMovementDirection ? -1 : 1) * deltaTime;
            if ((!_flyMovementDirection && _flyMovementAngle >= _flyMovementTargetAngle) ||
                ( _flyMovementDirection && _flyMovementAngle <= _flyMovementTargetAngle))
            {
                _flyMovementDirection = !_flyMovementDirection;
                // Snaps to the target so overshoot from a large deltaTime does not carry into the
                // next sweep.
                _flyMovementAngle = _flyMovementTargetAngle;
                _flyMovementTurnCount++;

                var turnType = _flyMovementTurnCount % 4;
                if (turnType % 4 < 2)
                {
                    _flyMovementTargetAngle = _flyMovementDirection ? 0 : MathHelper.TwoPi;
                }
                else
                {
                    _flyMovementTargetAngle = _flyMovementDirection ? -MathHelper.PiOver2 : MathHelper.ToRadians(270.0f);
                }
            }

            // Speed ramps up but is never reset here. Only ResetFlyingMovement returns it to 0.
            _flyMovementSpeed = ParisMath.Clamp(_flyMovementSpeed + FlyMovementAccel * deltaTime, 0.0f, FlyMovementMaxSpeed);
            BodyComponent.Displacement.Acceleration = Vector3.Zero;
            BodyComponent.Displacement.Speed = _flyMovementAngle.Vector3FromAngle() * _flyMovementSpeed;
            // Zero acceleration and a cap equal to the set speed. FallThru keeps platforms from
            // stopping the flight.
            BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.Speed;
            BodyComponent.FallThru = true;
        }
        #endregion

        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIntro(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Tick:
                    {
                        var hud = Scene.HUD as MainHUD;
                        // Wing flaps start once the HUD has left its warning display.
                        if (hud.BossHUDState != MainHUD.BossHUDStates.IntroWarning)
                        {
                            AudioManager.Singleton.PlaySound(WingFlapSound, -1);
                        }
                        break;
                    }
                case FSM.StateStep.Start:
                case FSM.StateStep.Exit:
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                // Used by the Square seal. The boss hovers and stops moving when idle.
                case FSM.StateStep.Start:
                    _hoverActive = true;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    break;
                case FSM.StateStep.Tick:
                    // The Square seal ends on its time limit, its attack count, or a pending phase
                    // change.
                    if (_sealActiveTimer >= SquareTimeLimit ||
                        _sealAttackCount >= SquareMaxAttackCount ||
                        ShouldAdvancePhase())
                    {
                        FinishAttack();
                    }
                    break;
                case FSM.StateStep.Exit:
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }

        protected override void StateAttack(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateAttack(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    // The shield stance follows the height of the attack being made.
                    _shieldHeight = _selectedAttack.Height;
                    break;
                case FSM.StateStep.Exit:
                    // Counting on Exit means an interrupted attack also counts toward
                    // SquareMaxAttackCount.
                    _sealAttackCount++;
                    break;
                case FSM.StateStep.Tick:
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }

        protected override void StateWaitBeforeAttack(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateWaitBeforeAttack(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    break;
                case FSM.StateStep.Tick:
                case FSM.StateStep.Exit:
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }

        protected override void StateMoveToPosition(FSM.StateStep stateStep, float deltaTime)
        {
            // The side relative to the target is set before base Start runs, so the base state
            // sees the current value.
            if (stateStep == FSM.StateStep.Start)
            {
                _moveIsToLeftOfEntity = _moveToEntity.Position.X > Position.X;
            }
            base.StateMoveToPosition(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    // Faces the target, and flies through platforms while moving.
                    HorizontalFlipped = _moveToEntity.Position.X < Position.X;
                    BodyComponent.FallThru = true;
                    break;
                case FSM.StateStep.Tick:
                    AudioManager.Singleton.PlaySound(WingFlapSound, -1);
                    _moveIsToLeftOfEntity = _moveToEntity.Position.X > Position.X;
                    HorizontalFlipped = _moveToEntity.Position.X < Position.X;
                    BodyComponent.FallThru = true;
                    break;
                case FSM.StateStep.Exit:
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }

        /// <summary>
        /// Fires two opposite beams from the boss center that grow, rotate, damage any player along
        /// their rays, then disappear. The state ends after the circle overlay's end animation.
        /// </summary>
        protected void StateCircleLaserBeam(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
            case FSM.StateStep.Start:
                _hoverActive = true;
                _localTimer = 0;
                _laserLength = 0;
                _laserRotation = 0;
                _laserClockwise = BehaviorRandomizer.GetRandom() < 0.5;
                _laserStartA = Vector2.Zero;
                _laserStartB = Vector2.Zero;
                _laserEndA = Vector2.Zero;
                _laserEndB = Vector2.Zero;
                // Stays false until the first Tick, so Cleanup draws nothing before the beam
                // points are computed.
                _laserActive = false;
                if (Animator.CurrentAnimationName != GetIdleAnimName())
                {
                    PlayAnimation(GetIdleAnimName());
                }
                // The boss cannot be hurt while lasing.
                _damageTaker.CanBeHurt = false;
                _laserEndAnimator.CurrentAnimationName = "Laserbeamend";
                _laserRepeatAnimator.CurrentAnimationName = "Laserbeammiddle";
                _laserRepeatAnimator.Reset();
                _laserEndAnimator.Reset();

                // Prepares one unblockable attack with the configured damage, reused for every
                // player hit on each tick.
                _laserDamageInfo.AttackID = int.MinValue;
                _laserDamageInfo.CanBeBlocked = false;
                _laserDamageInfo.Damage = CircleLaserDamage;
                _laserDamageInfo.RefreshAttack();
                AudioManager.Singleton.PlaySound(LaserBeamStartSound, -1);
                break;
            case FSM.StateStep.Tick:
            {
                // Hides the overlay when its end animation finishes. Once it is hidden, the
                // end-of-state check below calls FinishAttack.
                if (_overlayAnimator.Finished &&
                    _overlayAnimator.CurrentAnimationName == "FurfurSealCircleEnd")
                {
                    _overlayAnimator.Visible = false;
                }
                _localTimer += deltaTime;
                _laserActive = true;
                _laserRepeatAnimator.Tick(deltaTime);
                _laserEndAnimator.Tick(deltaTime);

                // Each beam starts CircleLaserStartOffset out from the overlay center. Example:
                // rotation 0, offset 58, length 160: beam A runs from +58 to +218 on X, and beam B
                // from −58 to −218.
                _laserStartA = Position2D + OverlayOffset + CircleLaserStartOffset * ParisMath.Vector2FromAngle(_laserRotation);
                _laserStartB = Position2D + OverlayOffset + CircleLaserStartOffset * ParisMath.Vector2FromAngle(_laserRotation + MathHelper.Pi);
                _laserEndA = _laserStartA + _laserLength * ParisMath.Vector2FromAngle(_laserRotation);
                _laserEndB = _laserStartB + _laserLength * ParisMath.Vector2FromAngle(_laserRotation + MathHelper.Pi);

                _laserRaycast.TestMask = DirectionTests.All;
                _laserRaycast.CollisionMask = CollisionFlag.Solid;
                _laserRaycast.IgnoreFallThru = true;
                _laserRaycast.Start = _laserStartA;
                _laserRaycast.End = _laserEndA;
                if (!PaletteFlashEffect.Active)
                {
                    PaletteFlashEffect.Start(LASER_FLASH);
                }

                // Each player box the beam crosses takes the direct laser attack. Non-player hits
                // are ignored.
                if (Scene2d.Active.CollisionManager.RayCastHitBoxes(_laserRaycast, false, _laserIntersections))
                {
                    foreach (var kvp in _laserIntersections)
                    {
                        var obj = kvp.Key as Player;
                        if (obj != null)
                        {
                            obj.ApplyAttackDirect(obj.Position, _laserDamageInfo);
                        }
                    }
                }

                _laserRaycast.Start = _laserStartB;
                _laserRaycast.End = _laserEndB;
                if (Scene2d.Active.CollisionManager.RayCastHitBoxes(_laserRaycast, false, _laserIntersections))
                {
                    foreach (var kvp in _laserIntersections)
                    {
                        var obj = kvp.Key as Player;
                        if (obj != null)
                        {
                            obj.ApplyAttackDirect(obj.Position, _laserDamageInfo);
                        }
                    }
                }

                // Computed after the beams are placed, so the ray used this tick has last tick's
                // length.
                _laserLength = ParisMath.Clamp(_localTimer / CircleInitialAppearDuration, 0.0f, 1.0f) * LASER_MAX_LENGTH;

                _laserRotation += ((_laserClockwise ? 1 : -1) * CircleLaserRotationSpeed * deltaTime);
                // The loop sound takes over once the intro sound stops, for as long as the time
                // limit has not passed.
                if (_localTimer < CircleTimeLimit)
                {
                    if (!AudioManager.Singleton.IsSoundPlaying(LaserBeamStartSound))
                    {
                        AudioManager.Singleton.PlaySound(LaserBeamLoopSound, -1);
                    }
                }
                // At the time limit the middle part switches to its disappear animation once and
                // the end cap hides. The middle part hides when that animation finishes.
                if (_localTimer >= CircleTimeLimit)
                {
                    if (_laserRepeatAnimator.Visible)
                    {
                        if (_laserRepeatAnimator.CurrentAnimationName == "Laserbeammiddledisappear")
                        {
                            if (_laserRepeatAnimator.Finished)
                            {
                                _laserRepeatAnimator.Visible = false;
                            }
                        }
                        else
                        {
                            _laserRepeatAnimator.CurrentAnimationName = "Laserbeammiddledisappear";
                            _laserEndAnimator.Visible = false;
                            AudioManager.Singleton.PlaySound(LaserBeamStopSound, -1);
                        }
                    }
                }
    
                // After the post-limit wait, the overlay plays its end animation. The attack only
                // finishes after the overlay has hidden.
                if (_localTimer >= CircleTimeLimit + CirclePostTimeLimitWait)
                {
                    if (_overlayAnimator.Visible)
                    {
                        if (_overlayAnimator.CurrentAnimationName != "FurfurSealCircleEnd")
                        {
                            _overlayAnimator.CurrentAnimationName = "FurfurSealCircleEnd";
                        }
                    }
                    else
                    {
                        FinishAttack();
                    }
                }
                break;
            }
            // Hides both beam parts and nullifies the attack, so nothing is drawn or applied after
            // leaving the state.
            case FSM.StateStep.Exit:
                _laserRepeatAnimator.Visible = false;
                _laserEndAnimator.Visible = false;
                _laserActive = false;
                _laserDamageInfo.NullifyAttack();
                break;
            case FSM.StateStep.Setup:
                break;
            // Beams are drawn from the Cleanup step, and only while the state has marked them
            // active.
            case FSM.StateStep.Cleanup:
            {
                if (_laserActive)
                {
                    DrawLaser(_laserStartA, _laserEndA);
                    DrawLaser(_laserStartB, _laserEndB);
                }
                break;
            }
            }
        }

        /// <summary>
        /// Plays a summon animation, fills empty slots through spawn effects, then waits for the
        /// summons to die or for the time limit.
        /// </summary>
        protected void StateDiamondGoblinAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    _hoverActive = true;
                    _localTimer = 0;
                    PlayAnimation("DiamondGoblin");
                    _damageTaker.CanBeHurt = false;
                    BodyComponent.Displacement.ResetSpeed();
                    _summonCompleted = false;

                    // Coming from the roulette, the current fly pattern carries on instead of
                    // restarting.
                    if (_fsm.PreviousState != (byte)FurfurBossStates.ChooseRandomSeal)
                    {
                        ResetFlyingMovement();
                    }
                    break;
                case FSM.StateStep.Tick:
                {
                    UpdateFlyingMovement(deltaTime);
                    if (Animator.CurrentAnimationName == GetIdleAnimName())
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound, -1);
                    }
                    if (_overlayAnimator.Finished &&
                        _overlayAnimator.CurrentAnimationName == "FurfurSealDiamondEnd")
                    {
                        _overlayAnimator.Visible = false;
                    }
                    // The one-time summon runs when the summon animation finishes. The idle
                    // animation is played afterwards, so this branch runs once per state visit.
                    if (Animator.Finished &&
                        Animator.CurrentAnimationName != GetIdleAnimName())
                    {
                        if (!_summonCompleted)
                        {
                            // Frees slots whose enemies have become inactive and counts them.
                            // Slots that are still null from Reset are refilled without being
                            // counted.
                            int removeCount = 0;
                            for (int i = 0; i < _diamondSummons.Count; i++)
                            {
                                var spawn = _diamondSummons[i];
                                if (spawn != null && !spawn.Active)
                                {
                                    _diamondSummons[i] = null;
                                    removeCount++;
                                }
                            }
                            bool isJoke = BehaviorRandomizer.GetRandom() < 0.30f;
                            // Counts down once per queued spawn. With the joke roll, the spawn
                            // queued when it reaches 0 uses the joke path.
                            int summonCountRem = BehaviorRandomizer.GetRandom(0, removeCount-1);
                            for (int i = 0; i < _diamondSummons.Count; i++)
                            {
                                var spawn = _diamondSummons[i];
                                if (spawn == null)
                                {
                                    var pos = DiamondSummonPositions[i].Vector.ToVector3();
                                    string summonPath = DiamondSummonPath;
                                    if (isJoke && summonCountRem == 0)
                                    {
                                        summonPath = DiamondSummonJokePath;
                                    }
                                    else
                                    {
                                        // Weighted roll over 0–10: path 1 gets one value, paths 2
                                        // and 3 two each, and paths 4 and 5 three each.
                                        switch (BehaviorRandomizer.GetRandom(0, 10))
                                        {
                                        case 0:
                                            summonPath = DiamondSummonPath;
                                            break;
                                        case 1:
                                        case 2:
                                            summonPath = DiamondSummonPath2;
                                            break;
                                        case 3:
                                        case 4:
                                            summonPath = DiamondSummonPath3;
                                            break;
                                        case 5:
                                        case 6:
                                        case 7:
                                            summonPath = DiamondSummonPath4;
                                            break;
                                        case 8:
                                        case 9:
                                        case 10:
                                            summonPath = DiamondSummonPath5;
                                            break;
                                        }
                                    }
                                    // Magic goblins have their pivot at the bottom
                                    if (summonPath.Contains("Magic"))
                                    {
                                        pos.Y -= 20.0f;
                                    }
                                    // The enemy itself appears later, through OnSummonFinished.
                                    // Until then the slot stays null and counts as pending.
                                    var spawnFX = (Effects.EnemySpawnFX)GameObjectPoolManager.Singleton.SpawnObject("FX\\EnemySpawnFX", pos, true, true);
                                    spawnFX.SpawnPath = summonPath;
                                    spawnFX.SpawnData = i;
                                    spawnFX.SpawnFinished = OnSummonFinished;
                                    _diamondSummons[i] = null;
                                    summonCountRem--;
                                    _diamondSummonsRemaining++;
                                }
                            }
                            _summonCompleted = true;
                        }
                        PlayAnimation(GetIdleAnimName());
                    }
                    if (_summonCompleted)
                    {
                        // The time limit only counts once nothing is pending.
                        if (_diamondSummonsRemaining <= 0)
                        {
                            _localTimer += deltaTime;
                        }
                        int count = 0;
                        for (int i = 0; i < _diamondSummons.Count; i++)
                        {
                            var spawn = _diamondSummons[i];
                            if (spawn != null && spawn.Active && spawn.HP > 0)
                            {
                                count++;
                            }
                        }
                        // Keeps waiting while any summon lives or is pending and time remains.
                        // Otherwise the overlay's end animation plays, then the attack finishes.
                        if ((count > 0 || _diamondSummonsRemaining > 0) && _localTimer < DiamondTimeLimit)
                        {
                            break;
                        }
                        if (_overlayAnimator.Visible)
                        {
                            if (_overlayAnimator.CurrentAnimationName != "FurfurSealDiamondEnd")
                            {
                                _overlayAnimator.CurrentAnimationName = "FurfurSealDiamondEnd";
                            }
                        }
                        else
                        {
                            FinishAttack();
                        }
                    }
                    break;
                }
                case FSM.StateStep.Exit:
                    // Stops any drift from the fly pattern when leaving the state.
                    BodyComponent.Displacement.ResetSpeed();
                    break;
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }

        /// <summary>
        /// Hides the boss among clones. Its body is disabled and removed from collision, and it
        /// neither deals nor takes damage until Exit restores this.
        /// </summary>
        protected void StateStarCloneAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    _hoverActive = true;
                    _localTimer = 0;
                    BodyComponent.Enabled = false;
                    Scene2d.Active.CollisionManager.InvalidateGameObject(this);
                    Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
                    _damageTaker.CanBeHurt = false;
                    CanDoDamage = false;
                    PlayAnimation("StarClonesummon");
                    _summonCompleted = false;

                    AudioManager.Singleton.PlaySound(StarSpellSound, -1);
                    break;
                case FSM.StateStep.Tick:
                    // When the summon animation finishes, the clones spawn once with staggered
                    // fire delays and the boss sprite is hidden.
                    if (Animator.Finished && Animator.Visible)
                    {
                        if (!_summonCompleted)
                        {
                            _starClones.Clear();
                            _starCloneShotOrder.Clear();
                            for (int i = 0; i < StarClonePositions.Count; i++)
                            {
                                _starCloneShotOrder.Add(i);
                            }
                            Helpers.Shuffle(_starCloneShotOrder, BehaviorRandomizer);
                            for (int i = 0; i < StarClonePositions.Count; i++)
                            {
                                var clone = (FurfurClone)GameObjectPoolManager.Singleton.SpawnObject(StarClonePath, StarClonePositions[i].Vector.ToVector3(), true, true);
                                // Each clone gets this boss as owner and a first-fire delay taken
                                // from its shuffled rank.
                                clone.SetupOwner(this, StarCloneProjectileFirstCloneDelay + _starCloneShotOrder[i] * StarCloneProjectileNextCloneDelay);
                                _starClones.Add(clone);
                            }
                            _summonCompleted = true;
                            _overlayAnimator.Visible = false;
                            AudioManager.Singleton.StopSound(StarSpellSound);
                            AudioManager.Singleton.PlaySound(StarSpellSound, -1);
                        }
                        Animator.Visible = false;
                    }
                    if (_summonCompleted)
                    {
                        _localTimer += deltaTime;
                        int aliveCount = 0;
                        int oldestIndex = -1;
                        // Counts living clones and finds the one alive longest. A tie in TimeAlive
                        // goes to the later index.
                        for (int i = 0; i < _starClones.Count; i++)
                        {
                            var clone = _starClones[i];
                            if (clone.Active && clone.HP > 0)
                            {
                                aliveCount++;
                            }
                            if (oldestIndex < 0 || clone.TimeAlive >= _starClones[oldestIndex].TimeAlive)
                            {
                                oldestIndex = i;
                            }
                        }

                        // All clones are cleared: the boss reappears at the oldest clone, flashes,
                        // takes StarDamageDealtToBossOnClear, and ignores hits for 0.3 s.
                        if (aliveCount == 0)
                        {
                            TeleportTo(_starClones[oldestIndex].Position);
                            _paletteFlashFX.Start(PaletteFlashAnimation.HURT);
                            AudioManager.Singleton.PlaySound(HurtSound, -1);
                            HurtDirect(StarDamageDealtToBossOnClear);
                            _ignoreDamageDuration = 0.3f;
                            FinishAttack();
                        }
                        else if (_localTimer >= StarTimeLimit)
                        {
                            int randIndex = 0;
                            int randIndexCounter = 100;
                            do
                            {
                                randIndex = BehaviorRandomizer.GetRandom(0, _starClones.Count-1);
                                randIndexCounter -= 1;
                                if (_starClones[randIndex].Active && _starClones[randIndex].HP != 0)
                                {
                                    break;
                                }
                            } while (randIndexCounter > 0);
                            for (int i = 0; i < _starClones.Count; i++)
                            {
                                var clone = _starClones[i];
                                if (clone.Active && clone.HP > 0)
                                {
                                    if (i == randIndex)
                                    {
                                        clone.Active = false;
                                    }
                                    else
                                    {
                                        clone.Kill();
                                    }
                                }
                            }
                            TeleportTo(_starClones[randIndex].Position);
                            FinishAttack();
                        }
                        AudioManager.Singleton.PlaySound(WingFlapSound, -1);
                    }
                    break;
                case FSM.StateStep.Exit:
                    // Restores the body and collision, the sprite and damage dealing. It also
                    // clears the clone list; the clones themselves stay as they are.
                    BodyComponent.Enabled = true;
                    Scene2d.Active.CollisionManager.InvalidateGameObject(this);
                    Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
                    Animator.Visible = true;
                    _starClones.Clear();
                    CanDoDamage = true;
                    break;
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the HP floor, disables collision and damage, and launches the boss into a fall
        /// off the bottom of the screen.
        /// </summary>
        protected void StateGoblinCannonIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    PlayAnimation(GetIdleAnimName());
                    _overlayAnimator.Visible = false;
                    _turnVulnerabilityIntoShield = false;
                    MinHP = 0;
                    CanDoDamage = false;
                    CanBeHurt = false;
                    BodyComponent.CollisionMask = CollisionFlag.None;
                    BodyComponent.Displacement.Acceleration = GOBLIN_CANNON_INTRO_FALL_ACCEL;
                    BodyComponent.Displacement.Speed = GOBLIN_CANNON_INTRO_FALL_START_SPEED;
                    BodyComponent.Displacement.MaxSpeed = ParisMath.InvertFacing(GOBLIN_CANNON_INTRO_FALL_MAX_SPEED, !IsFacingRight);
                    // Without recorder authority, this instance broadcasts the second-form
                    // message.
                    if (!RecorderManager.Singleton.HasAuthority)
                    {
                        SendMessageAll(GameMessageType.RecordedFurfurSecondForm);
                    }
                    break;
                case FSM.StateStep.Tick:
                    // Once the boss is off screen and 80 units below the playfield, it turns
                    // Desperate, faces left and flies to the patrol zone's bottom-right corner.
                    if (!IsVisibleOnScreen &&
                        Position.Y >= Scene2d.Active.PlayfieldSize.Y + GOBLIN_CANNON_INTRO_OFFSCREEN_BORDER)
                    {
                        // Setting Desperate before MoveTransitionToState makes ShouldAdvancePhase
                        // false, so the move transition runs instead of re-entering this intro.
                        _phase = PhaseTypes.Desperate;
                        HorizontalFlipped = true;
                        PlayAnimation("Heavyarmor");
                        MoveTransitionToState((byte)FurfurBossStates.GoblinCannonIdle);
                    }
                    AudioManager.Singleton.PlaySound(WingFlapSound, -1);
                    break;
                case FSM.StateStep.Exit:
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }

        /// <summary>
        /// The patrol alternates between waiting, vertical moves and horizontal crossings. The
        /// current move is encoded in MaxSpeed: zero when stationary, a Y value when moving
        /// vertically, an X value when crossing.
        /// </summary>
        protected void StateGoblinCannonIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    _hoverActive = true;
                    PlayAnimation("Heavyarmor");
                    CanDoDamage = true;
                    CanBeHurt = true;
                    _goblinCannonShotTimer = 0.0f;
                    _goblinCannonFlyUpDownCounter = 0;
                    _goblinCannonFlyUpDownTimer = 0.0f;
                    BodyComponent.Displacement.ResetSpeed();
                    _turnVulnerabilityIntoShield = false;
                    break;
                case FSM.StateStep.Tick:
                    BodyComponent.FallThru = true;
                    var moveDir = BodyComponent.Displacement.MaxSpeed;
                    // Shots are only fired while the boss is not crossing horizontally. The shot
                    // itself comes from the "Shoot" animation message.
                    if (moveDir.X == 0)
                    {
                        _goblinCannonShotTimer += deltaTime;
                        if (_goblinCannonShotCounter == 0 && _goblinCannonShotTimer >= GoblinCannonProjectileInitialDelay ||
                            _goblinCannonShotCounter > 0 && _goblinCannonShotTimer >= GoblinCannonProjectileRepeatDelay)
                        {
                            if (Animator.CurrentAnimationName != "HeavyShoot")
                            {
                                PlayAnimation("HeavyShoot");
                            }
                        }

                    }

                    if (Animator.CurrentAnimationName == "HeavyShoot" && Animator.Finished)
                    {
                        PlayAnimation(GetIdleAnimName());
                    }

                    if (moveDir == Vector3.Zero)
                    {
                        // After GoblinCannonFlyUpDownDelay of rest, the boss makes its next move.
                        _goblinCannonFlyUpDownTimer += deltaTime;
                        if (_goblinCannonFlyUpDownTimer >= GoblinCannonFlyUpDownDelay)
                        {
                            _goblinCannonFlyUpDownTimer = 0;
                            if (_goblinCannonFlyUpDownCounter < GoblinCannonFlyUpDownRepetitions)
                            {
                                // Moves up if below Top, otherwise down. A boss snapped exactly to
                                // Top therefore moves down next.
                                BodyComponent.Displacement.MaxSpeed = GoblinCannonFlyUpDownMaxSpeed * Vector3.UnitY * (Position.Y > GoblinCannonPatrolZone.Top ? -1 : 1);
                                _goblinCannonFlyUpDownCounter += 1;
                            }
                            else
                            {
                                // The crossing direction uses the same height test: right when at
                                // or above Top, left when below it.
                                BodyComponent.Displacement.MaxSpeed = GoblinCannonFlyAcrossMaxSpeed * Vector3.UnitX * (Position.Y > GoblinCannonPatrolZone.Top ? -1 : 1);
                                _goblinCannonFlyUpDownCounter = 0;
                            }
                        }
                    }
                    else if (moveDir.Y != 0)
                    {
                        if (moveDir.Y < 0)
                        {
                            // Each move ends by snapping to the edge it reached and zeroing
                            // MaxSpeed, which starts the next rest.
                            if (Position.Y <= GoblinCannonPatrolZone.Top)
                            {
                                Position = Position.WithY(GoblinCannonPatrolZone.Top);
                                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                            }

                        }
                        else if (moveDir.Y > 0)
                        {
                            if (Position.Y >= GoblinCannonPatrolZone.Bottom)
                            {
                                Position = Position.WithY(GoblinCannonPatrolZone.Bottom);
                                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                            }
                        }
                    }
                    else if (moveDir.X != 0)
                    {
                        if (moveDir.X < 0)
                        {
                            if (Position.X <= GoblinCannonPatrolZone.Left)
                            {
                                Position = Position.WithX(GoblinCannonPatrolZone.Left);
                                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                                // After a crossing, the boss faces back toward the zone.
                                HorizontalFlipped = false;
                            }
                        }
                        else if (moveDir.X > 0)
                        {
                            if (Position.X >= GoblinCannonPatrolZone.Right)
                            {
                                Position = Position.WithX(GoblinCannonPatrolZone.Right);
                                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                                HorizontalFlipped = true;
                            }
                        }
                    }
                    AudioManager.Singleton.PlaySound(JetpackSound, -1);
                    break;
                case FSM.StateStep.Exit:
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }

        /// <summary>
        /// Flies to the start position, or to the patrol zone's bottom-right corner when Desperate.
        /// It arrives within 4 units and then enters _stateAfterMoveTransition.
        /// </summary>
        protected void StateReturnTransition(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    // Moves the current seal into _sealPrevious, so the roulette avoids repeating
                    // it.
                    if (_sealCurrent != SealTypes.Count)
                    {
                        _sealPrevious = _sealCurrent;
                        _sealCurrent = SealTypes.Count;
                    }
                    if (Animator.CurrentAnimationName != GetIdleAnimName())
                    {
                        PlayAnimation(GetIdleAnimName());
                    }
                    BodyComponent.Displacement.ResetSpeed();
                    _hoverActive = true;
                    // The boss neither deals nor takes damage in transit. Exit restores damage
                    // dealing only.
                    CanDoDamage = false;
                    _damageTaker.CanBeHurt = false;
                    BodyComponent.FallThru = true;
                    _localTimer = 0;
                    _returnTransitionDestination = _phase == PhaseTypes.Desperate ? new Vector3(GoblinCannonPatrolZone.Right, GoblinCannonPatrolZone.Bottom, 0) : InitialPosition;
                    break;
                case FSM.StateStep.Tick:
                {
                    BodyComponent.FallThru = true;
                    _localTimer += deltaTime;
                    if (_localTimer >= ReturnTransitionInitialDelay)
                    {
                        // Steering is recomputed every tick toward the destination. Playing the
                        // flap or jetpack sound depends on the phase.
                        var dir = (_returnTransitionDestination != Position) ? Vector3.Normalize(_returnTransitionDestination - Position) : Vector3.Zero;
                        if ((_returnTransitionDestination - Position).Length() < 4f)
                        {
                            _fsm.ChangeState(_stateAfterMoveTransition);
                        }
                        else
                        {
                            BodyComponent.Displacement.Acceleration = ReturnTransitionAccel * dir;
                            BodyComponent.Displacement.MaxSpeed = ReturnTransitionMaxSpeed * dir;
                            if (_phase == PhaseTypes.Desperate)
                            {
                                AudioManager.Singleton.PlaySound(JetpackSound, -1);
                            }
                            else
                            {
                                AudioManager.Singleton.PlaySound(WingFlapSound, -1);
                            }
                        }
                    }
                    break;
                }
                case FSM.StateStep.Exit:
                    BodyComponent.Displacement.ResetSpeed();
                    CanDoDamage = true;
                    break;
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }

        protected void StateChooseRandomSeal(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                // Draws the next seal, resets the spin, and places all icons at the boss so the
                // Cleanup step can expand them into an orbit.
                case FSM.StateStep.Start:
                    _hoverActive = true;
                    _overlayAnimator.Visible = false;
                    if (_sealCurrent != SealTypes.Count)
                    {
                        _sealPrevious = _sealCurrent;
                        _sealCurrent = SealTypes.Count;
                    }
                    _canThink = false;
                    if (Animator.CurrentAnimationName != GetIdleAnimName())
                    {
                        PlayAnimation(GetIdleAnimName());
                    }

                    // Advances through the shuffled order, skipping the previous seal. Example:
                    // with previous Circle and order [Circle, Star, ...], Circle is skipped and
                    // Star is chosen.
                    do
                    {
                        _sealNext = _sealOrderList[_sealOrderIndex];
                        _sealOrderIndex = (_sealOrderIndex + 1) % _sealOrderList.Count;
                    } while (_sealNext == _sealPrevious);

                    // The forced Triangle replaces the drawn seal, but the order index has still
                    // advanced.
                    if (_triangleSealLast >= 3)
                    {
                        _sealNext = SealTypes.Triangle;
                    }

                    // When the index wraps to 0, the list is reshuffled for the next pass.
                    if (_sealOrderIndex == 0)
                    {
                        Helpers.Shuffle(_sealOrderList, BehaviorRandomizer);
                    }

                    _spinRotation = 0.0f;
                    _spinRotationSpeed = 0.0f;
                    _spinStateTimer = -SpinAppearDuration;
                    _spinCycleTimer = 0.0f;
                    _spinBlinkTimer = -SPIN_BLINK_DELAY;
                    // Random starting highlight. The highlight then steps backward until it
                    // matches the target.
                    _spinCycleIndex = BehaviorRandomizer.GetRandom(0, _sealAnimators.Count);
                    _spinCycleTarget = (int)_sealNext;
                    _spinSettled = false;
                    _turnVulnerabilityIntoShield = true;
                    _damageTaker.CanBeHurt = false;

                    BodyComponent.Displacement.ResetSpeed();

                    for (int i = 0; i < _sealAnimators.Count; i++)
                    {
                        _sealAnimators[i].SetPosition(Position);
                    }

                    // Coming from Diamond, the running fly pattern continues.
                    if (_fsm.PreviousState != (byte)FurfurBossStates.DiamondGoblinAttack)
                    {
                        ResetFlyingMovement();
                    }
                    AudioManager.Singleton.PlaySound(RouletteStartSound, -1);
                    break;
                case FSM.StateStep.Tick:
                {
                    UpdateFlyingMovement(deltaTime);
                    AudioManager.Singleton.PlaySound(WingFlapSound, -1);
                    _spinStateTimer += deltaTime;
                    for (int i = 0; i < _sealAnimators.Count; i++)
                    {
                        _sealAnimators[i].Tick(deltaTime);
                    }

                    // After settling, only the blink timer advances. On the first such tick it
                    // still equals exactly −SPIN_BLINK_DELAY, which triggers the stop sound once.
                    if (_spinStateTimer >= SpinSettleDuration && _spinSettled)
                    {
                        var blinkTimer = _spinBlinkTimer;
                        if (blinkTimer == -SPIN_BLINK_DELAY)
                        {
                            AudioManager.Singleton.StopSound(RouletteMoveSound);
                            AudioManager.Singleton.PlaySound(RouletteStopSound, -1);
                        }
                        _spinBlinkTimer += deltaTime;
                    }
                    else
                    {
                        if (_spinStateTimer >= 0)
                        {
                            _spinRotationSpeed = Math.Min(_spinRotationSpeed + SPIN_ROTATION_ACCEL * deltaTime, SPIN_ROTATION_MAX_SPEED);
                            _spinRotation += _spinRotationSpeed * deltaTime;

                            // Cubic ease of the step delay. Example: decel delay 1.5 s, duration 2
                            // s, timer 2.5 s gives t = 0.5, cubed to 0.125, so the delay is 0.03 +
                            // 0.125 × 0.27 ≈ 0.064 s.
                            var cycleSpeedT = ParisMath.Clamp((_spinStateTimer - SpinCycleDecelDelay) / Math.Max(SpinCycleDecelDuration, 0.01f), 0.0f, 1.0f);
                            cycleSpeedT = cycleSpeedT * cycleSpeedT * cycleSpeedT;
                            var cycleDelay = cycleSpeedT * (SPIN_CYCLE_DELAY_END - SPIN_CYCLE_DELAY_START) + SPIN_CYCLE_DELAY_START;
                            _spinCycleTimer += deltaTime;
                            if (_spinCycleTimer >= cycleDelay)
                            {
                                _spinCycleTimer = 0;
                                // Settling is allowed only past SpinSettleDuration, when the
                                // highlighted icon's seal (index % 5) equals the target.
                                if (_spinStateTimer >= SpinSettleDuration &&
                                    _spinCycleIndex % 5 == _spinCycleTarget % 5)
                                {
                                    _spinSettled = true;
                                }
                                else
                                {
                                    _spinCycleIndex = ( _spinCycleIndex + _sealAnimators.Count - 1) % _sealAnimators.Count;
                                    AudioManager.Singleton.StopSound(RouletteMoveSound);
                                    AudioManager.Singleton.PlaySound(RouletteMoveSound, -1);
                                }
                            }
                        }
                    }
                    // The seal is applied once the blink has run its full duration, which is 0.55
                    // s after settling given the −0.2 start.
                    if (_spinStateTimer >= SpinSettleDuration && _spinSettled &&
                        _spinBlinkTimer >= SPIN_BLINK_DURATION)
                    {
                        ChangeSeal(_sealNext);
                    }
                    break;
                }
                case FSM.StateStep.Exit:
                    BodyComponent.Displacement.ResetSpeed();
                    _damageTaker.CanBeHurt = true;
                    break;
                case FSM.StateStep.Setup:
                    break;
                case FSM.StateStep.Cleanup:
                {
                    // Renders the orbit from the Cleanup step, using the timers that Tick
                    // advanced.
                    var blinkTimer = _spinBlinkTimer;
                    // Eases with sin from 0 to 1 as _spinStateTimer rises from −SpinAppearDuration
                    // to 0. Example: halfway through, sin(π/4) ≈ 0.71.
                    float appearT = 1.0f - ParisMath.Clamp(-_spinStateTimer / SpinAppearDuration, 0.0f, 1.0f);
                    appearT = (float)Math.Sin(appearT * MathHelper.Pi / 2);
                    // The orbit goes from −R/4 to R. With R = 40 it starts at −10, with icons on
                    // the opposite side, and ends at 40.
                    var baseOrbit = (1 - appearT) * -SpinRadius / 4 + appearT * SpinRadius;
                    var spinPos = Position2D + _animationOffset.ToVector2() + OverlayOffset;

                    var renderPriority = this.GetRenderPriority();
                    for (int i = 0; i < _sealAnimators.Count; i++)
                    {
                        // Icons show steadily until the blink, flicker in 0.05 s windows during
                        // it, and are hidden once it ends.
                        bool flickerVisible = blinkTimer <= 0.0f ||
                                              (blinkTimer < SPIN_BLINK_DURATION &&
                                              (blinkTimer % (SPIN_BLINK_INTERVAL * 2)) < SPIN_BLINK_INTERVAL);

                        // The highlighted icon is always drawn once spinning starts, uses its
                        // Selected animation, and rises during the blink.
                        bool seal2Visible = _spinStateTimer >= 0.0f && i == _spinCycleIndex;

                        var anim = _sealAnimators[i];
                        var animInfo = SEAL_ANIM_INFO[(SealTypes)(i % 5)];
                        if (flickerVisible || seal2Visible)
                        {
                            // Spaces the ten icons evenly, 36° apart, starting one step past the
                            // spin angle.
                            float offsetAngle = ((i+1) / (float)_sealAnimators.Count) * MathHelper.TwoPi + _spinRotation;
                            anim.SetPosition(spinPos
                                + new Vector2((float)Math.Cos(offsetAngle) * baseOrbit, (float)Math.Sin(offsetAngle) * baseOrbit)
                                + ((seal2Visible
                                       ? ParisMath.Clamp(blinkTimer / SPIN_BLINK_DURATION, 0.0f, 1.0f)
                                        * -SPIN_BLINK_RISE_Y_AMOUNT
                                       : 0.0f)
                                   * Vector2.UnitY));
                            anim.Render(renderPriority, anim.GetAnimationByName(seal2Visible ? animInfo.Selected : animInfo.Normal), anim.CurrentFrameID);
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the boss to damage while it drops. The state ends on its time limit, on enough
        /// damage taken, or on a pending phase change.
        /// </summary>
        protected void StateTriangleVulnerable(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    _localTimer = 0.0f;
                    _triangleDamageCounter = 0.0f;
                    PlayAnimation("TriangleOpen");
                    _hoverActive = false;
                    _damageTaker.CanBeHurt = true;
                    _turnVulnerabilityIntoShield = false;
                    // Starts with a small upward speed and then falls under gravity through
                    // platforms.
                    BodyComponent.Displacement.Speed = -100 * Vector3.UnitY;
                    BodyComponent.Displacement.Acceleration = FallAcceleration * Vector3.UnitY;
                    BodyComponent.Displacement.MaxSpeed = FallMaxSpeed * Vector3.UnitY;
                    BodyComponent.FallThru = true;
                    AudioManager.Singleton.PlaySound(TriangleSpellSound, -1);
                    break;
                case FSM.StateStep.Tick:
                    BodyComponent.FallThru = true;
                    // The open animation is followed by a loop, and the breathing sound plays
                    // during the loop.
                    if (Animator.Finished && Animator.CurrentAnimationName != "TriangleLoop")
                    {
                        PlayAnimation("TriangleLoop");
                    }
                    else if (Animator.CurrentAnimationName == "TriangleLoop")
                    {
                        AudioManager.Singleton.PlaySound(WeakenedLoopSound, -1);
                    }
                    _localTimer += deltaTime;
                    if (_localTimer >= TriangleTimeLimit ||
                        _triangleDamageCounter >= TriangleDamageLimit ||
                        ShouldAdvancePhase())
                    {
                        FinishAttack();
                    }
                    break;
                case FSM.StateStep.Exit:
                    // Restores the shield-vulnerability mode and stops the fall when leaving.
                    _turnVulnerabilityIntoShield = true;
                    BodyComponent.Displacement.ResetSpeed();
                    break;
                case FSM.StateStep.Setup:
                case FSM.StateStep.Cleanup:
                default:
                    break;
            }
        }
    }
}
