/*
 * Coordinates a three-phase boss fight. In the first two phases the boss body stays hidden and
 * drives pooled BabaYagaClone objects, giving them an orbit centre, radius and direction and
 * issuing shroom, stomp and dash attacks. In the last phase the clones are removed, and the body
 * drops in and throws scepter projectiles itself. A finite-state machine carries control from
 * StartPhase1 through the idle, AwaitAttackReady and AwaitAttackFinish states and on to
 * StartPhase2, StartPhase3, IdlePhase3 and ShootPhase3, with HP ratios deciding each phase change.
 * The boss and its clones share the _clones list, the retargetting and orbit timers, and read-only
 * properties for orbit radius, direction, phase and attack index. Init must register the object
 * pools before any clone or projectile is spawned, and Reset rebuilds the stomp columns from the
 * active scene's collision layer.
 */
using Microsoft.Xna.Framework;
using Paris.Combat;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Scene;
using Paris.Engine.System.Helper;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor.Projectiles;
using Paris.System.FSM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;

namespace Paris.Game.Actor
{
    /// <summary>
    /// CanBeHurt stays false from Reset until StartPhase3, and the attack and vulnerability box
    /// overrides report nothing until the final form is active, so the body's own boxes take no
    /// part in the first two phases.
    /// </summary>
    public class BabaYagaBoss : EnemyBoss, IBoss
    {
        #region Constants

        /// <summary>
        /// Three pooled clones cover the most that are alive at once: OnIntroEnd spawns one and
        /// StartPhase2 spawns two more.
        /// </summary>
        private const int CLONE_POOL_COUNT = 3; // Pool count for each of the BabaYagaBossClones

        public const string SCEPTER_PROJECTILE_PROJECT_TEMPLATE = "Boss\\Russia\\BabaYagaScepterProjectile";
        /// <summary>
        /// At the default GiantScepterCount of 8, one ShootPhase3 round draws 8 of these 10 pooled
        /// projectiles.
        /// </summary>
        public const int SCEPTER_PROJECTILE_POOL_COUNT = 10; // Maximum number of Giant Scepter that can be spawned

        public const string SHROOM_PROJECTILE_PROJECT_TEMPLATE = "Boss\\Russia\\BabaYagaShroomProjectile";
        public const int SHROOM_PROJECTILE_POOL_COUNT = 3; // Pool count for each of the shroom drop projectiles

        /// <summary>
        /// StartPhase3 adds this to the playfield's vertical middle when it places the body for the
        /// drop; with a 240-high playfield the body starts at Y 120 + 35 = 155.
        /// </summary>
        private static readonly Vector3 SPAWN_TRANSITION_OFFSET = new Vector3(0.0f, 35.0f, 0.0f); // Y Offset when spawning down for the Baba Yaga last form

        /// <summary>
        /// Clones get PHASE_CHANGE_DURATION to regroup, while the phase-start states wait this plus
        /// PHASE_CHANGE_EXTRA_PAUSE, 1.0 + 0.4 = 1.4 seconds, before moving on.
        /// </summary>
        private const float PHASE_CHANGE_DURATION = 1.0f; // Time required between phase changes
        private const float PHASE_CHANGE_EXTRA_PAUSE = 0.4f; // Extra pause after each phase change after duration

        /// <summary>
        /// The idle states flip the orbit direction or pick a new radius only while
        /// _attackPreparationTimer is above this, so the orbit holds steady for the last 1.5
        /// seconds before an attack; AwaitAttackFinish also raises both orbit timers to at least
        /// this value.
        /// </summary>
        private const float ORBIT_CHANGE_MINIMUM_UNINTERUPPTED_DURATION = 1.5f; // if Boss is right about to attack, clone orbit changes should not occur until this time has elapsed

        /// <summary>
        /// Category names group the tuning properties in the editor's property grid; the Class and
        /// Instance suffixes match the GameObjectAttributes scope each group uses.
        /// </summary>
        private const string CATEGORY_0_BOSS_GENERAL_CLASS = "0 - Boss General (Class)";
        private const string CATEGORY_0_BOSS_GENERAL_INSTANCE = "0 - Boss General (Instance)";

        private const string CATEGORY_1_PESTLE_ATTACK_CLASS = "1 - Pestle Attack (Class)";
        private const string CATEGORY_2_MORTAR_STOMP_CLASS = "2 - Mortar Stomp (Class)";
        private const string CATEGORY_3_SHROOM_DROP_CLASS = "3 - Shroom Drop (Class)";
        private const string CATEGORY_4_CIRCLING_ATTACK_CLASS = "4 - Circling Attack (Class)";
        private const string CATEGORY_5_DASH_TRIO_CLASS = "5 - Dash Trio (Class)";
        private const string CATEGORY_5_DASH_TRIO_INSTANCE = "5 - Dash Trio (Instance)";
        private const string CATEGORY_6_STOMP_TRIO_CLASS = "6 - Stomp Trio (Class)";
        private const string CATEGORY_7_GIANT_SCEPTER_CLASS = "7 - Giant Scepter (Class)";

        #endregion // Constants

        #region States

        /// <summary>
        /// Values start at 11 so they follow the base enemy states; StartPhase1 - 1 is the state
        /// Reset enters and IsHUDVisible tests, and AddStates registers handlers in this same
        /// order.
        /// </summary>
        public enum BabaYagaBossStates
        {
            // Sync these states to the rest of the enemies, and then after StateAwaitAttackFinish.
            StartPhase1 = 11,
            IdlePhase1,
            StartPhase2,
            IdlePhase2,
            StartPhase3,
            IdlePhase3,

            /// <summary>
            /// Final-form scepter volley, entered from IdlePhase3 by HandleAttack in the Desperate
            /// phase.
            /// </summary>
            ShootPhase3,

            /// <summary>
            /// Waits until no clone reports IsBusyAttacking, then issues the chosen attack.
            /// </summary>
            AwaitAttackReady,
            /// <summary>
            /// Waits until every clone reports CanPrepareAttack, repeating stomp or dash rounds
            /// before returning to idle.
            /// </summary>
            AwaitAttackFinish,

            Count
        }

        #endregion // States

        #region Enums

        /// <summary>
        /// Count doubles as the no-attack-yet value set by Reset, so the first choice in
        /// HandleAttack is never treated as a repeat.
        /// </summary>
        public enum AttackTypes
        {
            ShroomAttack,
            StompAttack,
            DashAttack,

            Count
        }

        /// <summary>
        /// Healthy, Unhealthy and Desperate are phases 1, 2 and 3; _phase moves forward only in the
        /// StartPhase2 and StartPhase3 Enter steps, and back to Healthy in Reset and StartPhase1.
        /// </summary>
        public enum PhaseTypes
        {
            Healthy,
            Unhealthy,
            Desperate,

            Count
        }

        #endregion // Enums

        #region Properties - Phase Switching

        /// <summary>
        /// ShouldAdvancePhase leaves phase 1 once HP &lt;= MaxHP * this ratio, 700 with MaxHP 1000;
        /// StartPhase1 also sets MinHP to the same truncated value, and StartPhase2 snaps HP to it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("HP Ratio required to be <=, before phase 2")]
        public float Phase2RequiredHPRatio { get; set; } = 0.7f;

        /// <summary>
        /// Phase 2 ends at HP &lt;= MaxHP * this ratio, 150 of 1000 by default; StartPhase2 sets
        /// MinHP to it, and StartPhase3 snaps HP to it before clearing MinHP to 0.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("HP Ratio required to be <=, before phase 3")]
        public float Phase3RequiredHPRatio { get; set; } = 0.15f;

        /// <summary>
        /// IdlePhase2 starts this sound whenever it is not already playing, until every clone
        /// reports IsInOrbitPosition after the split.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID CloneSplittingSound { get; set; } = new SoundID("FoeBabaYagaCloneSplitting");

        /// <summary>
        /// Played as each phase change is started from IdlePhase1 or IdlePhase2.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID CrySound { get; set; } = new SoundID("FoeBabaYagaCry");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ShroomDropSound { get; set; } = new SoundID("FoeBabaYagaDropShoom");

        /// <summary>
        /// FallWarningSound and GroundImpactSound are played by the public OnMortarStompStart and
        /// OnMortarStompLand hooks.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID FallWarningSound { get; set; } = new SoundID("FoeBabaYagaFallWarning");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID GroundImpactSound { get; set; } = new SoundID("FoeBabaYagaGroundImpact");

        /// <summary>
        /// Played on entering ShootPhase3, before the start wait of the scepter volley.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID LastFormAttackWarningSound { get; set; } = new SoundID("FoeBabaYagaLastFormAttackWarning");

        /// <summary>
        /// Played when IdlePhase3 is entered while the body is not on the ground, at the start of
        /// the final-form drop.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID LastFormDisappearSound { get; set; } = new SoundID("FoeBabaYagaLastFormDisappear");

        /// <summary>
        /// Played by ShootGiantScepter for every projectile thrown.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID LastFormThrowScytheSound { get; set; } = new SoundID("FoeBabaYagaLastFormThrowScythe");

        #endregion // Properties - Phase Switching

        #region Properties - Shared (Across Phases)

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Chance to go into a block stance after hurt")]
        public float BlockChanceAfterHurt { get; set; } = 0.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Minimum duration to block the player")]
        public float BlockDurationMin { get; set; } = 2.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Maximum duration to block the player")]
        public float BlockDurationMax { get; set; } = 4.0f;

        /// <summary>
        /// StartPhase1 adds this to each first timer. With the defaults that is 3.5 + 1.5 = 5 s
        /// before the first retarget, 3.5 + 5 = 8.5 s before the first random offset and radius
        /// change, and 3.5 + 10 = 13.5 s before the first orbit reversal.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Initial delay before retargetting movement in Phase 1, added to Phase1RetargetDelay")]
        public float Phase1InitialRetargetDelay { get; set; } = 3.5f;

        /// <summary>
        /// StartPhase2 adds this to twice each interval: 2.5 + 1.5*2 = 5.5 s before the first
        /// retarget, 2.5 + 5*2 = 12.5 s before the first random offset and radius change, and 2.5 +
        /// 10*2 = 22.5 s before the first reversal.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Initial delay before retargetting movement in Phase 2, added to Phase2RetargetDelay")]
        public float Phase2InitialRetargetDelay { get; set; } = 2.5f;

        #endregion // Properties - Shared (Across Phases)

        #region Properties - Movement and Retargetting (Phase 1)

        /// <summary>
        /// When _cloneRetargettingTimer runs out in phase 1, HandleRetargetting moves the orbit
        /// base to the target's position and restarts the timer from this value.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay between retargetting movement in Phase 1")]
        public float Phase1RetargetDelay { get; set; } = 1.5f;

        /// <summary>
        /// Half-width of the random offset: each axis draws from -16 to 16, so the orbit centre can
        /// sit up to 16 units off the target on X and on Y before clamping.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Randomness around target position when retargetting occurs.")]
        public float Phase1RetargetRandomness { get; set; } = 16.0f;

        /// <summary>
        /// Period for drawing a new random offset; the first draw waits until a base retarget has
        /// set _cloneTargetActive.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay on recalculating random offset.")]
        public float Phase1RetargetRandomnessDelay { get; set; } = 5.0f;

        #endregion // Properties - Movement and Retargetting (Phase 1)

        #region Properties - Movement and Retargetting (Phase 2)

        /// <summary>
        /// Phase 2 counterpart of Phase1RetargetDelay; ApplyCloneRetargettingDelay also uses the
        /// phase 2 values in the Desperate phase, since it picks phase 1 values only for Healthy.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay between retargetting movement in Phase 2")]
        public float Phase2RetargetDelay { get; set; } = 1.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Randomness around target position when retargetting occurs.")]
        public float Phase2RetargetRandomness { get; set; } = 16.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay on recalculating random offset.")]
        public float Phase2RetargetRandomnessDelay { get; set; } = 5.0f;

        #endregion // Properties - Movement and Retargetting (Phase 2)

        #region Attacks - Base

        /// <summary>
        /// HandleAttack rerolls while the pick equals the previous attack and _attackCounter has
        /// reached this limit. With the default 2, Stomp then Stomp forces the third pick to be
        /// Shroom in phase 1 or Dash in phase 2, and the counter restarts at 1.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Max number of times to repeat the same random attack (to account for bad RNG sometimes)")]
        public int AttackRepeatLimit { get; set; } = 2;

        /// <summary>
        /// ApplyAttackDelay draws the next phase 1 wait from this range; StartPhase1 uses the
        /// minimum, 10 s, for the first attack.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Minimum delay between main attacks (not pestle attack) in Phase 1")]
        public float Phase1AttackDelayMin { get; set; } = 10.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Maximum delay between main attacks (not pestle attack) in Phase 1")]
        public float Phase1AttackDelayMax { get; set; } = 15.0f;

        /// <summary>
        /// ApplyAttackDelay draws phase 2 waits between this and Phase2AttackDelayMax, 8 to 12 s;
        /// StartPhase2 uses the maximum for the first attack.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Minimum delay between main attacks (not pestle attack) in Phase 1")]
        public float Phase2AttackDelayMin { get; set; } = 8.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Maximum delay between main attacks (not pestle attack) in Phase 2")]
        public float Phase2AttackDelayMax { get; set; } = 12.0f;

        #endregion // Attacks - Base

        #region Properties - Phase 1

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay before going off side for Dash")]
        public float Phase1AttackTransitionDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay before going off side for Dash")]
        public float Phase1AttackTransitionAccel { get; set; } = 500.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay before going off side for Dash")]
        public float Phase1AttackTransitionMaxSpeed { get; set; } = 200.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Recovery after going off side")]
        public float Phase1AttackReturnTransitionRecovery { get; set; } = 0.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay before going off side for Dash")]
        public float Phase1AttackReturnTransitionAccel { get; set; } = 120.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay before going off side for Dash")]
        public float Phase1AttackReturnTransitionMaxSpeed { get; set; } = 80.0f;

        #endregion // Properties - Phase 1

        #region Properties - Phase 2

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Recovery after going off side")]
        public float Phase2AttackReturnTransitionRecovery { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay before going off side for Dash")]
        public float Phase2AttackReturnTransitionAccel { get; set; } = 400.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay before going off side for Dash")]
        public float Phase2AttackReturnTransitionMaxSpeed { get; set; } = 150.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Delay before going off side for Dash")]
        public float Phase2AttackTransitionDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Acceleration to going off side for Dash")]
        public float Phase2AttackGoOffSideAccel { get; set; } = 300.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Maximum speed to going off side for Dash")]
        public float Phase2AttackGoOffSideMaxSpeed { get; set; } = 200.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Recovery after going off side")]
        public float Phase2AttackGoOffSideRecovery { get; set; } = 1.2f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_0_BOSS_GENERAL_CLASS)]
        [Description("Time to transition to attack after going off side")]
        public float Phase2AttackAfterGoOffSideTransitionDuration { get; set; } = 0.5f;

        #endregion // Properties - Phase 2

        #region Properties - Phase Independent Attack

        /// <summary>
        /// Instance-scoped box, drawn cyan in the editor, into which UpdateCloneEffectiveTarget
        /// clamps the orbit centre; by default X runs from 52 to 268 and Y from 64 to 116.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category(CATEGORY_0_BOSS_GENERAL_INSTANCE)]
        [Description("Movement track for the clones to chase the player. (Where the center of their circular movement track is allowed to go)")]
        public Rectangle Phase1And2TargetMovementTrack { get; set; } = new Rectangle(52, 64, 216, 52);

        #endregion // Properties - Phase Independent Attack

        #region Properties - Attack 1 Pestle Attack

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_1_PESTLE_ATTACK_CLASS)]
        [Description("Damage dealt by the Pestle Attack")]
        public int PestleAttackDamage { get; set; } = 150;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_1_PESTLE_ATTACK_CLASS)]
        [Description("Cooldown duration in seconds for the Pestle Attack")]
        public float PestleAttackCooldownDuration { get; set; } = 1.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_1_PESTLE_ATTACK_CLASS)]
        [Description("Range requirement for the Pestle Attack")]
        public Vector2 PestleAttackRange { get; set; } = new Vector2(56.0f, 16.0f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_1_PESTLE_ATTACK_CLASS)]
        [Description("Range requirement for the Pestle Attack")]
        public float PestleAttackDecel { get; set; } = 600.0f;

        #endregion // Properties - Attack 1 Pestle Attack

        #region Properties - Attack 2 Mortar Stomp

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Damage dealt by the Mortar Stomp")]
        public int MortarStompDamage { get; set; } = 150;

        /// <summary>
        /// IssueStompAttack draws the number of back-to-back stomps in phase 1 from this range up
        /// to MortarStompRepeatCountMax, then raises a result of 0 to 1.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Minimum number of Mortar Stomp attacks to do in a row.")]
        public int MortarStompRepeatCountMin { get; set; } = 1;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Maximum number of Mortar Stomp attacks to do in a row.")]
        public int MortarStompRepeatCountMax { get; set; } = 3;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Maximum number of Mortar Stomp attacks to do in a row.")]
        public float MortarStompMaxSpeed { get; set; } = 200.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Maximum number of Mortar Stomp attacks to do in a row.")]
        public float MortarStompAccel { get; set; } = 800.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Maximum number of Mortar Stomp attacks to do in a row.")]
        public float MortarStompBounceImpulse { get; set; } = -150.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Wait before Mortar Stomp starts")]
        public float MortarStompStartWait { get; set; } = 0.3f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Recovery after Mortar Stomp lands")]
        public float MortarStompLandRecovery { get; set; } = 0.3f;

        /// <summary>
        /// IssueSingleStompAttack passes this Y, with each column's CenterX, as the clone's stomp
        /// start position.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Start Y from top for the Mortar Stomp")]
        public int MortarStompStartY { get; set; } = 48;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Y to rise for the Mortar Stomp")]
        public int MortarStompRiseBackY { get; set; } = -64;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Recovery after rising to upward position")]
        public float MortarStompRiseBackRecovery { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Acceleration to rise upward after Mortar Stomp")]
        public float MortarStompRiseBackAccel { get; set; } = 600.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Maximum speed to rise upward after Mortar Stomp")]
        public float MortarStompRiseBackMaxSpeed { get; set; } = -250.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_2_MORTAR_STOMP_CLASS)]
        [Description("Duration to take for transitions when repeating the Mortar Stop.")]
        public float MortarStompRepeatTransitionSpeed { get; set; } = 0.5f;

        #endregion // Properties - Attack 2 Mortar Stomp

        #region Properties - Attack 3 Shroom Drop

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_SHROOM_DROP_CLASS)]
        [Description("Number of Shroom Drop projectiles to spawn")]
        public float ShroomDropCount { get; set; } = 3.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_SHROOM_DROP_CLASS)]
        [Description("Recovery after final Shroom Drop projectile")]
        public float ShroomDropStartWait { get; set; } = 0.3f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_SHROOM_DROP_CLASS)]
        [Description("Interval between Shroom Drop projectiles")]
        public float ShroomDropInterval { get; set; } = 1.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_SHROOM_DROP_CLASS)]
        [Description("Recovery after final Shroom Drop projectile")]
        public float ShroomDropEndRecovery { get; set; } = 1.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_SHROOM_DROP_CLASS)]
        [Description("Max speed for the Shroom Drop projectile to fall")]
        public float ShroomDropProjectileFallMaxSpeed { get; set; } = 150.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_SHROOM_DROP_CLASS)]
        [Description("Acceleration for the Shroom Drop projectile to fall")]
        public float ShroomDropProjectileFallAccel { get; set; } = 300.0f;

        /// <summary>
        /// IssueShroomAttack starts a clone this far in from the left edge, or at playfield width
        /// minus this on the right; on a 320-wide playfield that is X 48 or X 272, at Y
        /// ShroomDropStartY.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_SHROOM_DROP_CLASS)]
        [Description("Start X from sides for the Shroom Drop")]
        public int ShroomDropStartX { get; set; } = 48;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_SHROOM_DROP_CLASS)]
        [Description("Start Y from top for the Shroom Drop")]
        public int ShroomDropStartY { get; set; } = 56;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_3_SHROOM_DROP_CLASS)]
        [Description("Speed for the boss to fly across horizontally when doing the Shroom Drop")]
        public float ShroomDropFlyingSpeed { get; set; } = 30.0f;

        #endregion // Properties - Attack 3 Shroom Drop

        #region Properties - Attack 4 Circling Attack

        /// <summary>
        /// RenderEditor draws the phase 1 minimum and maximum as dark blue and blue circles;
        /// StartPhase1 starts at the minimum, and IdlePhase1 later draws radii between the two.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Min radiuses of the Circling Attack in each axis")]
        public float CirclingAttackRadiusMinPhase1 { get; set; } = 64.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Max radiuses of the Circling Attack in each axis")]
        public float CirclingAttackRadiusMaxPhase1 { get; set; } = 80.0f;

        /// <summary>
        /// Phase 2 radii, drawn dark red and red; RenderEditor also places its three preview clones
        /// on the phase 2 minimum.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Min radiuses of the Circling Attack in each axis")]
        public float CirclingAttackRadiusMinPhase2 { get; set; } = 80.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Max radiuses of the Circling Attack in each axis")]
        public float CirclingAttackRadiusMaxPhase2 { get; set; } = 128.0f;

        /// <summary>
        /// IdlePhase1 and IdlePhase2 draw a new orbit radius each time this interval runs out,
        /// unless an attack is ORBIT_CHANGE_MINIMUM_UNINTERUPPTED_DURATION or less away.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Interval in seconds to change the Circling Attack radius")]
        public float CirclingAttackRadiusChangeInterval { get; set; } = 5.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Maximum rotational speed the Circling Attack, in degrees/second")]
        public float CirclingAttackRotationMaxSpeed { get; set; } = 1.2f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Rotational acceleration the Circling Attack, in degrees/second/second")]
        public float CirclingAttackRotationAccel { get; set; } = 2.0f;

        /// <summary>
        /// Period for flipping _orbitDirection between 1 and -1 in the idle states, under the same
        /// guard near an attack.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Interval in seconds to reverse the Circling Attack direction")]
        public float CirclingAttackDirectionReverseInterval { get; set; } = 10.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Growth rate of the Circling Attack orbit")]
        public float CirclingAttackOrbitGrowthMaxSpeed { get; set; } = 80.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Growth rate of the Circling Attack orbit")]
        public float CirclingAttackOrbitGrowthAccel { get; set; } = 30.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Distance threshold for the Circling Attack orbit before grow/shrink happens")]
        public float CirclingAttackOrbitDistanceThreshold { get; set; } = 5.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Speed to interpolate the orbit target position of the Circling Attack")]
        public float CirclingAttackOrbitTargetInterpolateMaxSpeed { get; set; } = 120.0f; 

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_4_CIRCLING_ATTACK_CLASS)]
        [Description("Speed to interpolate the orbit target position of the Circling Attack")]
        public float CirclingAttackOrbitTargetInterpolateAccel { get; set; } = 30.0f; 

        #endregion // Properties - Attack 4 Circling Attack

        #region Properties - Attack 5 Dash Trio

        /// <summary>
        /// A clone dashing right (+1) starts at X 16; one dashing left (-1) starts at playfield
        /// width minus 16, which is 304 on a 320-wide playfield.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_DASH_TRIO_CLASS)]
        [Description("Start X from edge for the Dash Trio")]
        public int DashTrioStartMarginX { get; set; } = 16;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_DASH_TRIO_CLASS)]
        [Description("Stopping X from edge for the Dash Trio")]
        public int DashTrioStopMarginX { get; set; } = -32;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_DASH_TRIO_CLASS)]
        [Description("Damage dealt by the Dash Trio")]
        public int DashTrioDamage { get; set; } = 150;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_DASH_TRIO_CLASS)]
        [Description("Damage dealt by the Dash Trio")]
        public float DashTrioMaxSpeed { get; set; } = 200.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_DASH_TRIO_CLASS)]
        [Description("Damage dealt by the Dash Trio")]
        public float DashTrioAccel { get; set; } = 500.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_DASH_TRIO_CLASS)]
        [Description("Recovery after final Shroom Drop projectile")]
        public float DashTrioStartWait { get; set; } = 0.8f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_5_DASH_TRIO_CLASS)]
        [Description("Recovery after final Shroom Drop projectile")]
        public float DashTrioEndRecovery { get; set; }

        /// <summary>
        /// The three Y lanes IssueSingleDashAttack hands out, one per clone, drawn in the editor as
        /// yellow lines across the playfield.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category(CATEGORY_5_DASH_TRIO_INSTANCE)]
        [Description("Absolute Y position of the top attacker in the Dash Trio")]
        public float DashTrioTopYPosition { get; set; } = 72.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category(CATEGORY_5_DASH_TRIO_INSTANCE)]
        [Description("Absolute Y position of the middle attacker in the Dash Trio")]
        public float DashTrioMiddleYPosition { get; set; } = 120.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category(CATEGORY_5_DASH_TRIO_INSTANCE)]
        [Description("Absolute Y position of the bottom attacker in the Dash Trio")]
        public float DashTrioBottomYPosition { get; set; } = 168.0f;

        #endregion // Properties - Attack 5 Dash Trio

        #region Properties - Attack 6 Stomp Trio

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_STOMP_TRIO_CLASS)]
        [Description("Damage dealt by the Stomp Trio")]
        public int StompTrioDamage { get; set; } = 150;

        /// <summary>
        /// IssueStompAttack draws the stomp repeat count from this range in any phase other than
        /// Healthy, instead of from the Mortar Stomp range.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_STOMP_TRIO_CLASS)]
        [Description("Minimum number of times to perform the Stomp Trio attack")]
        public int StompTrioRepeatCountMin { get; set; } = 2;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_STOMP_TRIO_CLASS)]
        [Description("Minimum number of times to perform the Stomp Trio attack")]
        public int StompTrioRepeatCountMax { get; set; } = 3;

        /// <summary>
        /// IssueDashAttack draws the number of dash rounds from this range up to
        /// DashTrioRepeatCountMax.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_STOMP_TRIO_CLASS)]
        [Description("Minimum number of times to perform the Stomp Trio attack")]
        public int DashTrioRepeatCountMin { get; set; } = 1;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_6_STOMP_TRIO_CLASS)]
        [Description("Minimum number of times to perform the Stomp Trio attack")]
        public int DashTrioRepeatCountMax { get; set; } = 3;

        #endregion // Properties - Attack 6 Stomp Trio

        #region Properties - Attack 7 Giant Scepter

        /// <summary>
        /// ShootPhase3 stops throwing once _scepterAttackCounter reaches this count.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Number of Giant Scepter projectiles to spawn")]
        public int GiantScepterCount { get; set; } = 8;

        /// <summary>
        /// Minimum _localTimer between throws; ShootGiantScepter zeroes the timer, so at 0.3 s the
        /// default eight throws span at least 7 * 0.3 = 2.1 s after the first.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Interval to spawn Giant Scepter projectiles")]
        public float GiantScepterInterval { get; set; } = 0.3f;

        /// <summary>
        /// GiantScepterHorizontalDecel, GiantScepterFallAccel, the start velocities and
        /// GiantScepterFallMaxSpeed are the arguments ShootGiantScepter passes to Throw.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Max fall speed of Giant Scepter projectiles")]
        public float GiantScepterFallMaxSpeed { get; set; } = 175.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Acceleration of Giant Scepter projectiles")]
        public float GiantScepterFallAccel { get; set; } = 695.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Launch speed of Giant Scepter projectiles")]
        public float GiantScepterVerticalSpeedStart { get; set; } = -230.0f;
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Minimum horizontal speed of Giant Scepter projectiles")]
        public float GiantScepterHorizontalSpeedMin { get; set; } = 10.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Maximum horizontal speed of Giant Scepter projectiles")]
        public float GiantScepterHorizontalSpeedMax { get; set; } = 230.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Minimum horizontal speed of Giant Scepter projectiles")]
        public float GiantScepterHorizontalDecel { get; set; } = 110.0f;

        /// <summary>
        /// ShootGiantScepter subtracts the aim shift from the horizontal distance, so these
        /// negative values add speed: a squire-shift throw at 100 units gets 100 + 60 = 160
        /// units/s, within the 10 to 230 clamp.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Maximum horizontal speed of Giant Scepter projectiles")]
        public float GiantScepterAimShiftPaladinHigh { get; set; } = -92.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Maximum horizontal speed of Giant Scepter projectiles")]
        public float GiantScepterAimShiftPaladin { get; set; } = -68.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Maximum horizontal speed of Giant Scepter projectiles")]
        public float GiantScepterAimShiftSquire { get; set; } = -60.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Wait time before Giant Scepter attack starts")]
        public float GiantScepterStartWait { get; set; } = 0.3f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Recovery after Giant Scepter attack finishes")]
        public float GiantScepterEndRecovery { get; set; } = 0.3f;     

        /// <summary>
        /// ApplyAttackDelay sets this fixed wait in the Desperate phase, both before the first
        /// volley and between volleys.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category(CATEGORY_7_GIANT_SCEPTER_CLASS)]
        [Description("Delay between rounds of Giant Scepter projectiles")]
        public float GiantScepterAttackDelay { get; set; } = 1.0f;
          
        #endregion // Properties - Attack 7 Giant Scepter

        #region Pool Structs

        /// <summary>
        /// A horizontal span of the playfield in world units, from StartX up to EndX, found by
        /// RecalculateStompColumns; HasFloorCover is true for spans under floor tiles. CenterX uses
        /// integer division, so a 96 to 160 span centres at 128 and a 0 to 33 span at 16.
        /// </summary>
        private class StompColumn
        {
            public StompColumn(int startX, int endX, bool hasFloorCover)
            {
                StartX = startX;
                EndX = endX;
                HasFloorCover = hasFloorCover;
            }
            
            public int StartX { get; }
            public int EndX { get; }
            public int CenterX { get { return (StartX + EndX) / 2; } }
            
            public bool HasFloorCover { get; }
        }

        /// <summary>
        /// Counts down in HandleRetargetting; on reaching zero the orbit base jumps to the target's
        /// position.
        /// </summary>
        private float _cloneRetargettingTimer = 0.0f; // Timer for countdown to next retargetting provided that phase is valid
        private float _cloneRetargettingRandomnessTimer = 0.0f; // Timer for random offset around target
        private Vector3 _cloneTargetBasePosition = Vector3.Zero; // Base target position for clones to chase around
        /// <summary>
        /// Random offset added to the base before clamping; zeroed at each phase start and after
        /// each attack.
        /// </summary>
        private Vector3 _cloneTargetRandomOffset = Vector3.Zero; // Offset position for clones to chase around

        private Vector3 _targetEffectivePosition = Vector3.Zero; // target centered around players, clamped within _targetMovementTrack (in updateTarget()

        /// <summary>
        /// Set once a base retarget has happened; random offsets are drawn only while it is true,
        /// and it is cleared when no target is held.
        /// </summary>
        private bool _cloneTargetActive = false; // Is clone active (based on actual scenario)
        private Vector3 _lastTargetObjectPosition = Vector3.Zero; // Data Record in updateTarget, to allow clones to start attacking even if someone wandered away

        /// <summary>
        /// Number of times _currentAttack has been chosen in a row, compared with
        /// AttackRepeatLimit.
        /// </summary>
        private int _attackCounter = 0;
        /// <summary>
        /// Counts down only inside HandleAttack; an attack may start once it is at or below zero,
        /// and the idle states also read it to hold orbit changes near an attack.
        /// </summary>
        private float _attackPreparationTimer = 0.0f;
        private PhaseTypes _phase = PhaseTypes.Healthy;
        private AttackTypes _currentAttack = AttackTypes.Count;

        /// <summary>
        /// Throws made in the current ShootPhase3 visit; _scepterAttackStartWait stays true until
        /// GiantScepterStartWait has passed.
        /// </summary>
        private int _scepterAttackCounter = 0;
        private bool _scepterAttackStartWait = false;
        /// <summary>
        /// Orbit radius and direction (1 or -1) exposed through OrbitRadius and OrbitDirection; the
        /// two timers count down to the next direction flip and radius draw.
        /// </summary>
        private float _orbitRadius = 0.0f;
        private int _orbitDirection = 1;
        private float _orbitReversalTimer = 0.0f;
        private float _orbitRadiusTimer = 0.0f;
        
        private int _attackIndex = 0;       // Attack index for this attack. Used for Stomp Attack and Dash attack right now.
        private int _attackTotal = 0;       // Total number of times to perform this attack. Used for Stomp attack
        /// <summary>
        /// _stompColumns holds every column of the map, _nextStompColumns the candidate list built
        /// for each stomp, and _previousStompColumns the columns the last stomp used, indexed like
        /// _clones.
        /// </summary>
        private List<StompColumn> _stompColumns = new List<StompColumn>();
        private List<StompColumn> _previousStompColumns = new List<StompColumn>();
        private List<StompColumn> _nextStompColumns = new List<StompColumn>();

        /// <summary>
        /// Live clones in spawn order; index 0 is the clone from OnIntroEnd, whose OrbitAngle seeds
        /// the angles of the others in StartPhase2.
        /// </summary>
        private List<BabaYagaClone> _clones = new List<BabaYagaClone>();

        /// <summary>
        /// Each pair holds a dash direction (-1 left, +1 right) as Key and a lane Y as Value; the
        /// two lists play the same previous and next roles as the stomp column lists.
        /// </summary>
        private List<KeyValuePair<int, float>> _previousDashPositions = new List<KeyValuePair<int, float>>(); // Use this to track the previous random settings. 
        private List<KeyValuePair<int, float>> _nextDashPositions = new List<KeyValuePair<int, float>>(); // Use this to track the previous random settings. 

        /// <summary>
        /// Set when the split into three clones finishes; IdlePhase2 keeps it set until every clone
        /// is in orbit position.
        /// </summary>
        private bool _shouldPlayCloneSplittingSound = false;
        
        #endregion // Pool Structs

        public float OrbitRadius => _orbitRadius;
        public int OrbitDirection => _orbitDirection;
        public PhaseTypes CurrentPhase => _phase;

        public int CurrentAttackIndex => _attackIndex;
        public int CurrentAttackTotal => _attackTotal;

        /// <summary>
        /// Hurt plays FinalStagger only in IdlePhase3, so a hit during ShootPhase3 does not
        /// interrupt the throwing animation.
        /// </summary>
        private bool CanPlayStaggerAnim => _fsm.IsInState((byte)BabaYagaBossStates.IdlePhase3);

        /// <summary>
        /// Spells can affect the boss in phases 1 and 3 but not in phase 2.
        /// </summary>
        public override bool CanBeAffectedBySpell => _phase != PhaseTypes.Unhealthy;

        public BossIntroTypes BossIntroType => BossIntroTypes.Warning;
        /// <summary>
        /// The HUD stays hidden while the FSM sits in the state just below StartPhase1, unless the
        /// intro warning is playing.
        /// </summary>
        public bool IsHUDVisible => (_introPlayWarning || !_fsm.IsInState((byte)(BabaYagaBossStates.StartPhase1 - 1)));
        public bool IsEndOfStageBoss => true;

        public LocID BossName { get; } = new LocID("bossRussia");

        public BabaYagaBoss()
            : base()
        {
        }

        /// <summary>
        /// Registers pools for three clones, one spawn effect, ten scepters and three shrooms; the
        /// SpawnObject calls in OnIntroEnd, StartPhase2 and ShootGiantScepter draw from these
        /// pools, so Init needs to have run first.
        /// </summary>
        public override void Init()
        {
            base.Init();

            _clones.Clear();

            // The boss cannot be pushed back or have its pushback mirrored; Reset sets the first
            // of these again after base.Reset.
            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;

            // Clones
            GameObjectPoolManager.Singleton.AddPool("Boss\\Russia\\BabaYagaClone", CLONE_POOL_COUNT);
            GameObjectPoolManager.Singleton.AddPool("FX\\EnemySpawnFX", 1);

            // Scepter Projectiles
            GameObjectPoolManager.Singleton.AddPool(SCEPTER_PROJECTILE_PROJECT_TEMPLATE, SCEPTER_PROJECTILE_POOL_COUNT);

            // Shroom Projectiles
            GameObjectPoolManager.Singleton.AddPool(SHROOM_PROJECTILE_PROJECT_TEMPLATE, SHROOM_PROJECTILE_POOL_COUNT);


        }

        #region FSM

        /// <summary>
        /// States are added in the same order as BabaYagaBossStates, whose values reach these
        /// handlers through ChangeState and IsInState.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateStartPhase1));
            _fsm.AddState(new FSM.State(StateIdlePhase1));
            _fsm.AddState(new FSM.State(StateStartPhase2));
            _fsm.AddState(new FSM.State(StateIdlePhase2));
            _fsm.AddState(new FSM.State(StateStartPhase3));
            _fsm.AddState(new FSM.State(StateIdlePhase3));
            _fsm.AddState(new FSM.State(StateShootPhase3));
            _fsm.AddState(new FSM.State(StateAwaitAttackReady));
            _fsm.AddState(new FSM.State(StateAwaitAttackFinish));
        }

        #endregion // FSM

        /// <summary>
        /// Clones are deactivated and dropped before base.Reset, so none from a previous run
        /// remains in _clones. The body then cannot be hurt and has its BodyComponent disabled and
        /// its speed cleared until StartPhase3 turns them back on.
        /// </summary>
        public override void Reset()
        {
            foreach (BabaYagaClone clone in _clones)
            {
                clone.Active = false;
            }
            _clones.Clear();

            base.Reset();

            _pushback.CanBePushedBack = false;
            CanBeHurt = false;

            if (BodyComponent != null)
            {
                BodyComponent.Enabled = false;
                BodyComponent.Displacement.ResetSpeed();
            }

            // Count makes the first HandleAttack pick count as a fresh attack.
            _currentAttack = AttackTypes.Count;
            _attackCounter = 0;

            _cloneRetargettingTimer = 0.0f;
            _cloneTargetActive = false;
            _cloneTargetBasePosition = Vector3.Zero;
            _cloneTargetRandomOffset = Vector3.Zero;

            _orbitReversalTimer = 0.0f;
            _orbitRadiusTimer = 0.0f;

            _shouldPlayCloneSplittingSound = false;

            _phase = PhaseTypes.Healthy;

            PlayAnimation("FinalIdle", false);

            _attackIndex = 0;
            _attackTotal = 0;
            // The column layout depends on Scene2d.Active's collision layer, so Reset rebuilds it
            // for the scene now loaded.
            RecalculateStompColumns();

            // Outside the editor the FSM is set to the state below StartPhase1, and OnIntroEnd
            // later moves it to StartPhase1.
            if (!GameContextManager.Singleton.EditorMode)
            {
                _fsm.SetState((byte)(BabaYagaBossStates.StartPhase1 - 1));
            }
        }

        /// <summary>
        /// Left empty so the base reaction to leaving the scene does not happen for this boss,
        /// whose body is hidden and positioned by code.
        /// </summary>
        public override void OnMovedOutsideScene()
        {
        }

        /// <summary>
        /// True in ShootPhase3, or in IdlePhase3 once displacement is enabled, which happens when
        /// the Transition animation has finished and the drop starts. In phases 1 and 2, and while
        /// the hidden body waits to drop, the four box overrides below report no attack or
        /// vulnerability boxes.
        /// </summary>
        private bool IsFinalFormActive()
        {
            return (_fsm.IsInState((byte)BabaYagaBossStates.IdlePhase3) && BodyComponent.Displacement.Enabled) || _fsm.IsInState((byte)BabaYagaBossStates.ShootPhase3);
        }

        public override int GetAttackBoxCount()
        {
            if (!IsFinalFormActive())
            {
                return 0;
            }
            return base.GetAttackBoxCount();
        }

        public override Rectangle GetAttackBox(int index)
        {
            if (!IsFinalFormActive())
            {
                return Rectangle.Empty;
            }
            return base.GetAttackBox(index);
        }

        public override int GetVulnerabilityBoxCount()
        {
            if (!IsFinalFormActive())
            {
                return 0;
            }
            return base.GetVulnerabilityBoxCount();
        }

        public override Rectangle GetVulnerabilityBox(int index)
        {
            if (!IsFinalFormActive())
            {
                return Rectangle.Empty;
            }
            return base.GetVulnerabilityBox(index);
        }

        /// <summary>
        /// Phase 1 starts with one clone spawned at the boss position and facing the same way,
        /// while the boss's own animator is hidden; StartPhase1 then puts that clone into idle
        /// orbit.
        /// </summary>
        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();

            var clone = (BabaYagaClone)GameObjectPoolManager.Singleton.SpawnObject("Boss\\Russia\\BabaYagaClone", Position, true);
            clone.SetupOwner(this);
            clone.WaitForOrders();
            clone.HorizontalFlipped = HorizontalFlipped;
            _clones.Add(clone);

            Animator.Visible = false;

            _fsm.ChangeState((byte)BabaYagaBossStates.StartPhase1);
        }

        /// <summary>
        /// When selected, previews three clones 120 degrees apart on the phase 2 minimum radius at
        /// alpha 63 of 255, then restores the animator's position so the normal render is
        /// unaffected.
        /// </summary>
        public override void RenderEditor()
        {
            base.RenderEditor();

            if (Selected)
            {
                Vector2 previousPosition = Animator.Position2D;
                int animationID = Animator.GetAnimationByName("Idle");
                for (int i = 0; i < 3; i += 1)
                {
                    float orbitAngle = 120.0f * (float)Math.PI / 180.0f * i;
                    Vector2 cloneCurrentPosition = Position2D + ParisMath.Vector2FromAngle(orbitAngle) * CirclingAttackRadiusMinPhase2;
                    Animator.SetPosition(cloneCurrentPosition);
                    Animator.Render(0.0f, animationID, 0, 0, new Color(255, 255, 255, 63));
                }
                Animator.SetPosition(previousPosition);

                Renderer.Singleton.DrawCircle(Position2D, CirclingAttackRadiusMinPhase1, Color.DarkBlue);
                Renderer.Singleton.DrawCircle(Position2D, CirclingAttackRadiusMaxPhase1, Color.Blue);
                Renderer.Singleton.DrawCircle(Position2D, CirclingAttackRadiusMinPhase2, Color.DarkRed);
                Renderer.Singleton.DrawCircle(Position2D, CirclingAttackRadiusMaxPhase2, Color.Red);
            
                float playFieldWidth = Scene2d.Active.PlayfieldSize.X;
                Renderer.Singleton.DrawLine(new Vector2(0.0f, DashTrioTopYPosition), new Vector2(playFieldWidth, DashTrioTopYPosition), Color.Yellow);
                Renderer.Singleton.DrawLine(new Vector2(0.0f, DashTrioMiddleYPosition), new Vector2(playFieldWidth, DashTrioMiddleYPosition), Color.Yellow);
                Renderer.Singleton.DrawLine(new Vector2(0.0f, DashTrioBottomYPosition), new Vector2(playFieldWidth, DashTrioBottomYPosition), Color.Yellow);
                Renderer.Singleton.DrawRectangle(Phase1And2TargetMovementTrack, Color.Cyan);
            }
        }

        /// <summary>
        /// Spawns one scepter at anchor point 0 and throws it toward the target, or toward the last
        /// recorded target position when none is held.
        /// </summary>
        private void ShootGiantScepter()
        {
            AudioManager.Singleton.PlaySound(LastFormThrowScytheSound);

            EnemyProjectile bullet = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(SCEPTER_PROJECTILE_PROJECT_TEMPLATE, GetAnchorPoint(0).ToVector3(), true);

            Vector3 targetObjectPosition = _target != null ? _target.Position : _lastTargetObjectPosition;
            // The aim shift defaults to GiantScepterAimShiftSquire for every target that is not a
            // Paladin. A standing Paladin whose Y is less than the projectile's Y + 32 gets
            // GiantScepterAimShiftPaladinHigh; a crouching or lower one gets
            // GiantScepterAimShiftPaladin.
            Paladin paladin = _target as Paladin;

            float projectileShift = GiantScepterAimShiftSquire;
            float adjustedSpeedMultiplier = 1.0f;
            if (paladin != null)
            {
                // If target is below projectile, Paladin is running here
                projectileShift = (!paladin.IsCrouching && paladin.Position.Y < bullet.Position.Y + 32.0f) ? GiantScepterAimShiftPaladinHigh : GiantScepterAimShiftPaladin;
            }
            // Distance ahead of the boss in its facing direction, floored at 0, so a target behind
            // it counts as distance 0. Under 45 units the shift shrinks to 60%; from 45 to under
            // 64 it shrinks to 80% and the launch speed gains 30%. Example: a squire-shift target
            // 50 units ahead gives shift -48, horizontal speed 50 + 48 = 98 and vertical speed
            // -230 * 1.3 = -299.
            float horizontalAngleOffsetDistance = Math.Max(IsFacingRight ? targetObjectPosition.X - Position.X : Position.X - targetObjectPosition.X, 0.0f);
            if (horizontalAngleOffsetDistance < 45.0f)
            {
                projectileShift *= 0.6f;
            }
            else if (horizontalAngleOffsetDistance < 64.0f)
            {
                projectileShift *= 0.8f;
                adjustedSpeedMultiplier *= 1.3f;
            }
             
            Vector3 scepterVelocity =
                new Vector3(
                    ParisMath.Clamp(horizontalAngleOffsetDistance - projectileShift, GiantScepterHorizontalSpeedMin, GiantScepterHorizontalSpeedMax),
                    GiantScepterVerticalSpeedStart * adjustedSpeedMultiplier,
                    0.0f);

            // Throw receives the horizontal deceleration and fall acceleration, the velocity
            // mirrored by InvertFacing for the facing direction, and a vertical speed cap; the
            // bullet also copies the boss's flip.
            bullet.Throw(new Vector3(GiantScepterHorizontalDecel, GiantScepterFallAccel, 0.0f), ParisMath.InvertFacing(scepterVelocity, IsFacingRight), new Vector3(0.0f, GiantScepterFallMaxSpeed, 0.0f));
            bullet.HorizontalFlipped = HorizontalFlipped;

            // Zeroing _localTimer makes ShootPhase3 measure GiantScepterInterval from this throw,
            // whichever path made it, and the counter ends the volley at GiantScepterCount.
            _localTimer = 0.0f;
            _scepterAttackCounter += 1;
        }

        /// <summary>
        /// Handler for clone hurt notifications; the boss takes no action here.
        /// </summary>
        public void OnHurtClone(BabaYagaClone clone)
        {
        }

        /// <summary>
        /// Draws the wait before the next attack: random within the phase 1 or phase 2 range, or
        /// the fixed GiantScepterAttackDelay in the Desperate phase.
        /// </summary>
        private void ApplyAttackDelay()
        {
            switch (_phase)
            {
                case PhaseTypes.Healthy:
                    _attackPreparationTimer = ParisMath.GetRandom(BehaviorRandomizer, Phase1AttackDelayMin, Phase1AttackDelayMax);
                    break;
                case PhaseTypes.Unhealthy:
                    _attackPreparationTimer = ParisMath.GetRandom(BehaviorRandomizer, Phase2AttackDelayMin, Phase2AttackDelayMax);
                    break;
                case PhaseTypes.Desperate:
                    _attackPreparationTimer = GiantScepterAttackDelay;
                    break;
            }
        }

        /// <summary>
        /// Restarts the base timer, the randomness timer or both; phase 1 values apply only when
        /// Healthy, and phase 2 values otherwise.
        /// </summary>
        private void ApplyCloneRetargettingDelay(bool applyBaseDelay, bool applyRandomnessDelay)
        {
            if (applyBaseDelay)
            {
                _cloneRetargettingTimer = (_phase == PhaseTypes.Healthy) ? Phase1RetargetDelay : Phase2RetargetDelay;
            }
            if (applyRandomnessDelay)
            {
                _cloneRetargettingRandomnessTimer = (_phase == PhaseTypes.Healthy) ? Phase1RetargetRandomnessDelay : Phase2RetargetRandomnessDelay;
            }
        }

        /// <summary>
        /// Inactive clones are skipped, so an empty or all-inactive list returns true.
        /// </summary>
        public bool IsAllInReadyPosition()
        {
            foreach (BabaYagaClone clone in _clones)
            {
                if (clone.Active && !clone.IsInReadyPosition)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes GetTarget's player when there is one; with force, it falls back to the first
        /// Player in the scene. This method never clears _target, so a null result keeps the
        /// previous target.
        /// </summary>
        private void UpdateTarget(bool force = false)
        {
            Player newTarget = GetTarget();
            if (newTarget == null && force)
            {
                newTarget = Scene.GetGameObjectsOfType<Player>().FirstOrDefault();
            }
            if (newTarget != null)
            {
                _target = newTarget;
            }
        }

        /// <summary>
        /// Runs on each idle frame in which no attack starts. Both timers count down together. The
        /// base timer moves the orbit base to the target, and the randomness timer, once a base has
        /// been set, draws a new offset. Either event pushes a new clamped orbit centre to the
        /// clones; frames with neither leave the clones on their current centre.
        /// </summary>
        private void HandleRetargetting(float deltaTime)
        {
            UpdateTarget();

            if (_target != null)
            {
                // Recorded every frame a target is held, so stomp and scepter aiming can still use
                // a position after _target becomes null.
                _lastTargetObjectPosition = _target.Position;

                bool shouldUpdateOrbitTarget = false;
                _cloneRetargettingTimer -= deltaTime;
                _cloneRetargettingRandomnessTimer -= deltaTime;
                // Track Timer for move retargetting.
                if (_cloneRetargettingTimer <= 0.0f)
                {
                    _cloneTargetActive = true;
                    _cloneTargetBasePosition = _target.Position;

                    ApplyCloneRetargettingDelay(true, false);
                    shouldUpdateOrbitTarget = true;
                }
                // Track Timer for random offset.
                if (_cloneTargetActive && _cloneRetargettingRandomnessTimer <= 0.0f)
                {
                    float orbitDistanceOffset = (_phase == PhaseTypes.Healthy) ? Phase1RetargetRandomness : Phase2RetargetRandomness;
                    _cloneTargetRandomOffset = new Vector3(
                        ParisMath.GetRandom(BehaviorRandomizer, -orbitDistanceOffset, orbitDistanceOffset),
                        ParisMath.GetRandom(BehaviorRandomizer, -orbitDistanceOffset, orbitDistanceOffset),
                        0.0f);

                    ApplyCloneRetargettingDelay(false, true);
                    shouldUpdateOrbitTarget = true;
                }

                if (shouldUpdateOrbitTarget)
                {
                    UpdateCloneEffectiveTarget();
                }
            }
            else
            {   // No target, reset variables and return to idle orbit
                // With no target the timers are zeroed, so on the first frame a target appears the
                // base retarget fires at once and, because _cloneTargetActive turns true in that
                // frame, a random offset is drawn too.
                _cloneTargetActive = false;
                _cloneRetargettingTimer = 0.0f;
                _cloneRetargettingRandomnessTimer = 0.0f;
                foreach (BabaYagaClone clone in _clones)
                {
                    clone.ClearOrbitTarget();
                }
            }
        }

        /// <summary>
        /// Clamps base plus offset into Phase1And2TargetMovementTrack, stores it in
        /// _targetEffectivePosition and sends the same point to every clone.
        /// </summary>
        private void UpdateCloneEffectiveTarget()
        {
            // Clamp the base target positino to the calculated movement track
            _targetEffectivePosition = ParisMath.Clamp(_cloneTargetBasePosition + _cloneTargetRandomOffset, Phase1And2TargetMovementTrack);

            foreach (BabaYagaClone clone in _clones)
            {
                clone.SetOrbitTarget(_targetEffectivePosition);
            }
        }

        /// <summary>
        /// Returns false at once, without decrementing the preparation timer, if any clone cannot
        /// prepare an attack. Otherwise an attack starts when the timer was already at or below
        /// zero on entry, or when any clone asks to start early. A true result means the FSM has
        /// changed state, and the idle states skip retargetting that frame. With no clones, as in
        /// phase 3, only the timer decides.
        /// </summary>
        private bool HandleAttack(float deltaTime)
        {
            bool shouldStartAttack = (_attackPreparationTimer <= 0.0f);
            foreach (BabaYagaClone clone in _clones)
            {
                if (!clone.CanPrepareAttack)
                {
                    return false; // We want to stop looking for which attack to prepare, and wait for attack orders to finish first
                }
                else if (clone.ShouldStartAttackEarly)
                {
                    shouldStartAttack = true;
                }
            }
            _attackPreparationTimer -= deltaTime;

            if (shouldStartAttack)
            {
                switch (_phase)
                {
                    case PhaseTypes.Healthy:
                        {   // Phase 1
                            // Rolls 50/50 until the choice is accepted: a different attack resets
                            // the run to 1, and the same attack is taken only while the run is
                            // below AttackRepeatLimit.
                            AttackTypes prevAttack = _currentAttack;
                            bool attackChosen = false;
                            while (!attackChosen)
                            {
                                // In Phase 1, Baba Yaga can only do the following attacks
                                //  * Shroom Attack
                                //  * Stomp Attack
                                _currentAttack = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f ? AttackTypes.ShroomAttack : AttackTypes.StompAttack;
                                if (prevAttack == _currentAttack)
                                {
                                    if (_attackCounter < AttackRepeatLimit)
                                    {
                                        _attackCounter += 1;
                                        attackChosen = true;
                                    }
                                }
                                else
                                {
                                    _attackCounter = 1;
                                    attackChosen = true;
                                }
                            }
                            _fsm.ChangeState((byte)BabaYagaBossStates.AwaitAttackReady);
                        }
                        return true;
                    case PhaseTypes.Unhealthy:
                        {   // Phase 2
                            AttackTypes prevAttack = _currentAttack;
                            bool attackChosen = false;
                            while (!attackChosen)
                            {
                                // In Phase 2, Baba Yaga can only do the following attacks
                                //  * Dash Attack
                                //  * Stomp Attack
                                _currentAttack = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f ? AttackTypes.DashAttack : AttackTypes.StompAttack;
                                if (prevAttack == _currentAttack)
                                {
                                    if (_attackCounter < AttackRepeatLimit)
                                    {
                                        _attackCounter += 1;
                                        attackChosen = true;
                                    }
                                }
                                else
                                {
                                    _attackCounter = 1;
                                    attackChosen = true;
                                }
                            }
                            _fsm.ChangeState((byte)BabaYagaBossStates.AwaitAttackReady);
                        }
                        return true;
                    // Phase 3 has a single attack, so it goes straight to the scepter volley
                    // without a choice or AwaitAttackReady.
                    case PhaseTypes.Desperate:
                        {   // Phase 3
                            _fsm.ChangeState((byte)BabaYagaBossStates.ShootPhase3);
                        }
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Outside spans wider than 64 units are cut into thirds with integer division, so 0 to 100
        /// becomes 0-33, 33-66 and 66-100. Floor-covered spans and outside spans of 64 or less stay
        /// whole, and a zero-width span is still added.
        /// </summary>
        private void CreateStompColumnSpan(int startX, int endX, bool inside)
        {
            int totalWidth = endX - startX;
            if (!inside && totalWidth > 64)
            {
                // We are outside and encountered a space bigger than a tile, split them into 3rds now.
                _stompColumns.Add(new StompColumn(startX, startX + totalWidth / 3, inside));
                _stompColumns.Add(new StompColumn(startX + totalWidth / 3, startX + totalWidth * 2 / 3, inside));
                _stompColumns.Add(new StompColumn(startX + totalWidth * 2 / 3, endX, inside));
            }
            else
            {
                _stompColumns.Add(new StompColumn(startX, endX, inside));
            }
        }

        /// <summary>
        /// Scans the collision layer column by column. While outside, the first tile in a column
        /// whose TileID equals floorID closes the outside span and records that row; while inside,
        /// only the recorded row is tested, and a tile there that is not floor closes the floor
        /// span. The last call closes the span still open at the right edge. Example: 20 tiles of
        /// scale 16 with floor on row 8 from column 5 to 14 give outside 0-80 in thirds, floor
        /// 80-240, and outside 240-320 in thirds.
        /// </summary>
        private void RecalculateStompColumns()
        {
            _stompColumns.Clear();

            bool inside = false;
            int prevX = 0;
            int prevY = 0;

            // Iterate through to find floor outside edges
            var playfieldLayer = Scene2d.Active.Playfield.CollisionLayer;
            const int floorID = 9;
            for (int x = 0; x < playfieldLayer.Width; x += 1)
            {
                for (int y = 0; y < playfieldLayer.Height; y += 1)
                {
                    if ((!inside && playfieldLayer.TileMap[y][x].TileID == floorID)
                        || (inside && y == prevY && playfieldLayer.TileMap[y][x].TileID != floorID))
                    {
                        // switch states
                        CreateStompColumnSpan(prevX * playfieldLayer.TileScale, x * playfieldLayer.TileScale, inside);
                        // The span just closed ran from prevX to x, and inside still described it
                        // when it was passed as HasFloorCover; prevX now marks the start of the
                        // next span.
                        prevX = x;
                        inside = !inside;
                        if (!inside)
                        {
                            // Either way the column's scan stops at the switch, so one column can
                            // change state at most once.
                            break;
                        }
                        else
                        {
                            prevY = y;
                            break;
                        }
                    }
                }
            }

            // Account for the final column not inside (outside then reaches seam)
            CreateStompColumnSpan(prevX * playfieldLayer.TileScale, playfieldLayer.Width * playfieldLayer.TileScale, inside);
        }

        /// <summary>
        /// Dispatches the attack HandleAttack chose; Count, meaning no attack, issues nothing.
        /// </summary>
        private void IssueAttack()
        {
            switch (_currentAttack)
            {
                case AttackTypes.ShroomAttack:
                    IssueShroomAttack();
                    break;
                case AttackTypes.StompAttack:
                    IssueStompAttack();
                    break;
                case AttackTypes.DashAttack:
                    IssueDashAttack();
                    break;
            }
        }

        /// <summary>
        /// Each clone picks its own side, so clones may start from the same or opposite sides.
        /// Direction -1 starts on the right at width - ShroomDropStartX and +1 on the left at
        /// ShroomDropStartX, and the direction goes to the clone along with the position.
        /// </summary>
        private void IssueShroomAttack()
        {
            var playFieldSize = Scene2d.Active.PlayfieldSize;
            // For Baba Yaga Boss, assign all the clones Shroom Attack
            foreach (BabaYagaClone clone in _clones)
            {
                // In Shroom Attack, All the clone will start Shroom Attack from either side, chosen at random
                int flipDirection = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f ? -1 : 1;

                clone.StartShroomAttack(new Vector3(flipDirection < 0 ? playFieldSize.X - ShroomDropStartX : ShroomDropStartX, ShroomDropStartY, 0.0f), flipDirection);
            }
        }

        /// <summary>
        /// Sets the run length for this stomp sequence: Mortar Stomp counts in phase 1, Stomp Trio
        /// counts otherwise, and never fewer than 1.
        /// </summary>
        private void IssueStompAttack()
        {
            _attackTotal = (_phase == PhaseTypes.Healthy)
                ? ParisMath.GetRandom(BehaviorRandomizer, MortarStompRepeatCountMin, MortarStompRepeatCountMax)
                : ParisMath.GetRandom(BehaviorRandomizer, StompTrioRepeatCountMin, StompTrioRepeatCountMax);
            _attackIndex = 0;
            _attackTotal = Math.Max(_attackTotal, 1); // Failsafe in case total is 0
            // Clearing the history in phase 1 means the first stomp of each sequence is not
            // compared with the previous sequence's last columns.
            if (_phase == PhaseTypes.Healthy)
            {
                // In phase 1, if the attack sequence comes in, randomize again
                _previousStompColumns.Clear();
            }
            IssueSingleStompAttack();
        }

        /// <summary>
        /// History is kept only when the previous list, the clone list and the last candidate list
        /// all have the same length; otherwise it is cleared and the next draw is accepted at once.
        /// </summary>
        private void IssueSingleStompAttack()
        {
            // For Baba Yaga Boss, assign all the clones the Stomp attack
            if (_previousStompColumns.Count != _clones.Count || _previousStompColumns.Count != _nextStompColumns.Count)
            {
                // For safety, if the counts ever become unreliable, just clear previous ones.
                _previousStompColumns.Clear();
            }

            bool needsAnotherRandom = false;
            do // Fake while to push to go to the rest, and come back here if needed to rerandomize
            {
                // With several clones, the column list is repeated until it has at least one entry
                // per clone and is then shuffled; 4 columns and 3 clones give a 4-entry list, of
                // which clone i takes entry i. The shuffle repeats while every entry also appears
                // in the previous stomp's columns, and is accepted once any entry is new.
                if (_clones.Count > 1)
                {
                    _nextStompColumns.Clear();
                    // Since there are more clones than the columns, add to the list first.
                    while (_nextStompColumns.Count < _clones.Count)
                    {
                        _nextStompColumns.AddRange(_stompColumns);
                    }
                    _nextStompColumns.Shuffle(BehaviorRandomizer);

                    needsAnotherRandom = false;
                    // Fake while for organizing. Use this to check if no duplicates of positions allowed (happened to my Alpha test team)
                    foreach (StompColumn nextPosition in _nextStompColumns)
                    {
                        bool found = false;
                        foreach (StompColumn previousPosition in _previousStompColumns)
                        {
                            if (previousPosition == nextPosition)
                            {
                                found = true;
                            }
                        }
                        if (!found)
                        {
                            needsAnotherRandom = true;
                            break;
                        }
                    }
                }
                else if (_clones.Count == 1)
                {
                    // When there is only one clone, impose a new rule on not having a position overlapping with the player until the last tap (bare minimum, most trouble/easiest)
                    Vector3 targetObjectPosition = _target != null ? _target.Position : _lastTargetObjectPosition;

                    // With one clone, the candidate is the column holding the target's X. If that
                    // is the same floor-covered column as the last stomp, it moves to a neighbour:
                    // right when a right neighbour exists and either the column is first or a coin
                    // flip says so, otherwise left.
                    _nextStompColumns.Clear();

                    foreach (StompColumn column in _stompColumns)
                    {
                        if (column.StartX <= targetObjectPosition.X && targetObjectPosition.X < column.EndX)
                        {
                            _nextStompColumns.Add(column);
                        }
                    }

                    if (_nextStompColumns.Count == 1 && _previousStompColumns.Count > 0 && _nextStompColumns[0] == _previousStompColumns[0] && _nextStompColumns[0].HasFloorCover)
                    {
                        int currentColumnIndex = _stompColumns.IndexOf(_previousStompColumns[0]);
                        bool leftOrRight = (ParisMath.GetRandom(BehaviorRandomizer) < 0.5f);

                        if (currentColumnIndex < _stompColumns.Count - 1 && (currentColumnIndex == 0 || leftOrRight))
                        {
                            _nextStompColumns[0] = _stompColumns[currentColumnIndex + 1];
                        }
                        else if (currentColumnIndex > 0)
                        {
                            _nextStompColumns[0] = _stompColumns[currentColumnIndex - 1];
                        }
                    }

                    // Shouldn't happen (bad map), but if can't find another column, allow the player to fight baba yaga by giving a pass
                    if (_nextStompColumns.Count == 0)
                    {
                        foreach (StompColumn column in _stompColumns)
                        {
                            _nextStompColumns.Add(column);
                        }
                    }

                    // Shuffled and cut to one entry, so with every column as fallback the stomp
                    // lands in a random one; setting needsAnotherRandom ends the loop for this
                    // branch at once.
                    _nextStompColumns.Shuffle(BehaviorRandomizer);
                    while (_nextStompColumns.Count > 1)
                    {
                        _nextStompColumns.RemoveAt(_nextStompColumns.Count - 1);
                    }
                    needsAnotherRandom = true;
                }
            } while (!needsAnotherRandom);

            // Clone i stomps at the centre of entry i, starting at MortarStompStartY, and the used
            // columns become the history for the next stomp in the sequence.
            _previousStompColumns.Clear();
            for (int i = 0; i < _clones.Count; i += 1)
            {
                BabaYagaClone clone = _clones[i];
                StompColumn nextPosition = _nextStompColumns[i];
                clone.StartStompAttack(new Vector3(nextPosition.CenterX, MortarStompStartY, 0.0f));
                _previousStompColumns.Add(nextPosition);
            }
        }

        /// <summary>
        /// Draws the number of dash rounds, at least 1, and issues the first; AwaitAttackFinish
        /// issues the rest.
        /// </summary>
        private void IssueDashAttack()
        {
            _attackTotal = ParisMath.GetRandom(BehaviorRandomizer, DashTrioRepeatCountMin, DashTrioRepeatCountMax);
            _attackIndex = 0;
            _attackTotal = Math.Max(_attackTotal, 1); // Failsafe in case total is 0
            IssueSingleDashAttack();
        }

        /// <summary>
        /// Gives each clone a lane and direction for one dash round, reshuffling while every
        /// pairing repeats one from the previous round.
        /// </summary>
        private void IssueSingleDashAttack()
        {
            var playFieldSize = Scene2d.Active.PlayfieldSize;

            // For Baba Yaga Boss, assign all the clones the Dash attack
            if (_previousDashPositions.Count != _clones.Count || _previousDashPositions.Count != _nextDashPositions.Count)
            {
                // For safety, if the counts ever become unreliable, just clear previous ones.
                _previousDashPositions.Clear();
            }

            bool needsAnotherRandom = false;
            do // Fake while to push to go to the rest, and come back here if needed to rerandomize
            {
                // Lanes are added three at a time until each clone has one; three clones get
                // exactly the top, middle and bottom lanes, and one clone gets a three-entry list
                // and uses only its first entry.
                _nextDashPositions.Clear();
                // Since there are more clones than the columns, add to the list first.
                while (_nextDashPositions.Count < _clones.Count)
                {
                    _nextDashPositions.Add(new KeyValuePair<int, float>(0, DashTrioTopYPosition));
                    _nextDashPositions.Add(new KeyValuePair<int, float>(0, DashTrioMiddleYPosition));
                    _nextDashPositions.Add(new KeyValuePair<int, float>(0, DashTrioBottomYPosition));
                }
                _nextDashPositions.Shuffle(BehaviorRandomizer);

                // Only allow 2 of each direction, so the computer would be faced with the easier fight of one direction to the other.
                int leftCounter = 0;
                int rightCounter = 0;
                for (int i = 0; i < _nextDashPositions.Count; i += 1)
                {
                    int flipDirection = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f ? -1 : 1;

                    // Each direction is capped at two: once two lefts are taken any further left
                    // is forced right, and the reverse, so three lanes split 2-1 and never all one
                    // way.
                    if (flipDirection < 0 && leftCounter >= 2)
                    {
                        flipDirection = 1;
                    }
                    else if (flipDirection > 0 && rightCounter >= 2)
                    {
                        flipDirection = -1;
                    }

                    _nextDashPositions[i] = new KeyValuePair<int, float>(flipDirection, _nextDashPositions[i].Value);
                    if (flipDirection < 0)
                    {
                        ++leftCounter;
                    }
                    else
                    {
                        ++rightCounter;
                    }
                }

                // The round is redrawn while every direction-and-lane pair matches some pair from
                // the last round, and is kept once any pair is new.
                needsAnotherRandom = false;
                // Fake while for organizing. Use this to check if no duplicates of positions allowed (happened to my Alpha test team)
                foreach (KeyValuePair<int, float> nextPosition in _nextDashPositions)
                {
                    bool found = false;
                    foreach (KeyValuePair<int, float> previousPosition in _previousDashPositions)
                    {
                        if (previousPosition.Key == nextPosition.Key && previousPosition.Value == nextPosition.Value)
                        {
                            found = true;
                        }
                    }
                    if (!found)
                    {
                        needsAnotherRandom = true;
                        break;
                    }
                }
            } while (!needsAnotherRandom);

            _previousDashPositions.Clear();
            // A left dash (-1) starts at width - DashTrioStartMarginX on its lane and a right dash
            // at DashTrioStartMarginX; on a 320-wide playfield that is X 304 or X 16.
            for (int i = 0; i < _clones.Count; i += 1)
            {
                BabaYagaClone clone = _clones[i];
                KeyValuePair<int, float> nextPosition = _nextDashPositions[i];

                // In Dash Attack, each clone will always start from the corners
                // When Launching Left, start from Right side, and then Left
                // When Launching Right, start from Left side, and then Right
                clone.StartDashAttack(new Vector3(nextPosition.Key < 0 ? playFieldSize.X - DashTrioStartMarginX : DashTrioStartMarginX, nextPosition.Value, 0.0f), nextPosition.Key);

                // Record previous positions.
                _previousDashPositions.Add(nextPosition);
            }
        }

        /// <summary>
        /// Public hook that only plays the fall warning sound.
        /// </summary>
        public void OnMortarStompStart()
        {
            AudioManager.Singleton.PlaySound(FallWarningSound);
        }

        /// <summary>
        /// Public hook that only plays the ground impact sound.
        /// </summary>
        public void OnMortarStompLand()
        {
            AudioManager.Singleton.PlaySound(GroundImpactSound);
        }

        /// <summary>
        /// Death uses the final-form animation; phase 3 is the only phase in which MinHP is set to
        /// 0.
        /// </summary>
        public override string GetDeathAnimName()
        {
            return "FinalDeath";
        }

        /// <summary>
        /// Only a hit that base.Hurt accepts while in IdlePhase3 restarts FinalStagger; Tick
        /// returns to FinalIdle when it ends.
        /// </summary>
        public override bool Hurt(DamageInfo damageInfo)
        {
            bool returnValue = base.Hurt(damageInfo);
            if (returnValue && CanPlayStaggerAnim)
            {
                PlayAnimation("FinalStagger", false);
            }
            return returnValue;
        }

        /// <summary>
        /// Runs after base.Tick each frame; the stagger is ended only while still in IdlePhase3, so
        /// other states keep their own animation choices.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (CanPlayStaggerAnim
                && Animator.CurrentAnimationName == "FinalStagger"
                && Animator.Finished)
            {
                PlayAnimation("FinalIdle", false);
            }
        }

        /// <summary>
        /// Clears the owner of every BabaYagaClone the active scene returns, not only those in
        /// _clones, before the base cleanup runs.
        /// </summary>
        protected override void CleanupSpawnedAssets(bool kill)
        {
            foreach (BabaYagaClone clone in Scene2d.Active.GetGameObjectsOfType<BabaYagaClone>())
            {
                clone.ClearOwner();
            }

            base.CleanupSpawnedAssets(kill);
        }

        /// <summary>
        /// Compares against float products, so HP must fall to or below the threshold; the
        /// Desperate phase never advances.
        /// </summary>
        private bool ShouldAdvancePhase()
        {
            switch (_phase)
            {
                case PhaseTypes.Healthy:
                    return (HP <= MaxHP * Phase2RequiredHPRatio);
                case PhaseTypes.Unhealthy:
                    return (HP <= MaxHP * Phase3RequiredHPRatio);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps the current phase to its idle state; Desperate and any other value map to
        /// IdlePhase3.
        /// </summary>
        private byte GetIdleState()
        {
            switch (_phase)
            {
                case PhaseTypes.Healthy:
                    return (byte)BabaYagaBossStates.IdlePhase1;
                case PhaseTypes.Unhealthy:
                    return (byte)BabaYagaBossStates.IdlePhase2;
                default:
                    return (byte)BabaYagaBossStates.IdlePhase3;
            }
        }

        /// <summary>
        /// On entering the intro, keeps X and moves the boss to the playfield's vertical middle
        /// with Z 0, for example Y 120 on a 240-high playfield, before the base intro logic runs.
        /// </summary>
        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        Vector2 playFieldSize = Scene2d.Active.PlayfieldSize / 2.0f;
                        Position = new Vector3(Position.X, playFieldSize.Y, 0.0f);                        
                    }
                    break;
            }

            base.StateIntro(stateStep, deltaTime);
        }

        /// <summary>
        /// Enter sets the phase 1 orbit and timer values and centres the orbit on the boss; Update
        /// keeps retargetting for 0.5 s before handing over to IdlePhase1.
        /// </summary>
        private void StateStartPhase1(FSM.StateStep callType, float deltaTime)
        {
            switch (callType)
            {
                case FSM.StateStep.Enter:
                    _phase = PhaseTypes.Healthy;
                    foreach (BabaYagaClone clone in _clones)
                    {
                        clone.StartIdle();
                        clone.StartOrbiting(0.0f, true);
                    }
                    _attackPreparationTimer = Phase1AttackDelayMin;
                    _localTimer = 0.5f;

                    _orbitRadius = CirclingAttackRadiusMinPhase1;
                    // Phase 1 starts turning with direction -1 at the minimum radius; phase 2
                    // later starts with +1.
                    _orbitDirection = -1;
                    _orbitRadiusTimer = Phase1InitialRetargetDelay + CirclingAttackRadiusChangeInterval;
                    _orbitReversalTimer = Phase1InitialRetargetDelay + CirclingAttackDirectionReverseInterval;

                    _cloneRetargettingTimer = Phase1InitialRetargetDelay + Phase1RetargetDelay;
                    _cloneRetargettingRandomnessTimer = Phase1InitialRetargetDelay + Phase1RetargetRandomnessDelay;

                    _cloneTargetBasePosition = Position;
                    _cloneTargetRandomOffset = Vector3.Zero;
                    UpdateCloneEffectiveTarget();

                    // The floor is the truncated phase 2 threshold: MaxHP 1001 gives (int)700.7 =
                    // 700, while ShouldAdvancePhase tests HP <= 700.7, so HP held at 700 still
                    // triggers phase 2.
                    MinHP = (int)(Phase2RequiredHPRatio * MaxHP);
                    break;
                case FSM.StateStep.Update:
                    _localTimer -= deltaTime;
                    if (_localTimer <= 0.0f)
                    {
                        _fsm.ChangeState(GetIdleState());
                        return;
                    }
                    else
                    {
                        HandleRetargetting(deltaTime);
                    }
                    break;
                default:
                    // Irrelevant
                    break;
            }
        }

        /// <summary>
        /// Per frame: count down the orbit flip and radius timers, then check for a phase change
        /// first, start an attack second, and retarget only when neither happened.
        /// </summary>
        private void StateIdlePhase1(FSM.StateStep callType, float deltaTime)
        {
            switch (callType)
            {
                case FSM.StateStep.Enter:
                    break;
                case FSM.StateStep.Update:
                    {
                        _orbitReversalTimer -= deltaTime;
                        if (_orbitReversalTimer <= 0.0f && _attackPreparationTimer > ORBIT_CHANGE_MINIMUM_UNINTERUPPTED_DURATION)
                        {
                            // Phase 1, when attacking, always attack CCW.
                            _orbitReversalTimer = CirclingAttackDirectionReverseInterval;
                            // While an attack is 1.5 s or less away, the timer keeps running below
                            // zero without flipping; AwaitAttackFinish later raises it back to at
                            // least 1.5 s.
                            _orbitDirection *= -1;
                        }

                        _orbitRadiusTimer -= deltaTime;
                        if (_orbitRadiusTimer <= 0.0f && _attackPreparationTimer > ORBIT_CHANGE_MINIMUM_UNINTERUPPTED_DURATION)
                        {
                            // Phase 1, when not attacking, randomize the rotation more.
                            _orbitRadius = ParisMath.GetRandom(BehaviorRandomizer, CirclingAttackRadiusMinPhase1, CirclingAttackRadiusMaxPhase1);
                            _orbitRadiusTimer = CirclingAttackRadiusChangeInterval;
                        }

                        // The phase check comes before HandleAttack, so a crossed threshold starts
                        // the transition instead of another attack.
                        if (ShouldAdvancePhase())
                        {
                            AudioManager.Singleton.PlaySound(CrySound);
                            _fsm.ChangeState((byte)BabaYagaBossStates.StartPhase2);
                        }
                        else if (!HandleAttack(deltaTime))
                        {
                            HandleRetargetting(deltaTime);
                        }
                    }
                    break;
                default:
                    // Irrelevant
                    break;
            }
        }

        /// <summary>
        /// Enter regroups every clone to (boss X, playfield mid Y) over PHASE_CHANGE_DURATION,
        /// snaps HP to the phase 2 threshold and lowers MinHP to the phase 3 one. After 1.4 s,
        /// Update splits into three clones, resets the orbit and retarget timers and moves to
        /// IdlePhase2.
        /// </summary>
        private void StateStartPhase2(FSM.StateStep callType, float deltaTime)
        {
            switch (callType)
            {
                case FSM.StateStep.Enter:
                    _phase = PhaseTypes.Unhealthy;
                    // Start regrouping all clones back to the middle.
                    Vector2 playFieldSize = Scene2d.Active.PlayfieldSize / 2.0f;
                    foreach (BabaYagaClone clone in _clones)
                    {
                        clone.StartPhaseTransition(new Vector3(Position.X, playFieldSize.Y, 0.0f), PHASE_CHANGE_DURATION);
                    }
                    _localTimer = PHASE_CHANGE_DURATION + PHASE_CHANGE_EXTRA_PAUSE;
                    HP = (int)(Phase2RequiredHPRatio * MaxHP);
                    MinHP = (int)(Phase3RequiredHPRatio * MaxHP);
                    break;
                case FSM.StateStep.Update:
                    _localTimer -= deltaTime;
                    {
                        if (_localTimer <= 0.0f)
                        {
                            // Two new clones spawn at the first clone's position; with the single
                            // phase 1 clone this gives the three the pool was sized for.
                            for (int i = 0; i < 2; i += 1)
                            {
                                BabaYagaClone clone = (BabaYagaClone)GameObjectPoolManager.Singleton.SpawnObject("Boss\\Russia\\BabaYagaClone", _clones[0].Position, true);
                                clone.SetupOwner(this);
                                _clones.Add(clone);
                            }

                            // Clone i orbits at i * 120 degrees, in radians, plus the first
                            // clone's angle, so a first clone at 30 degrees puts the others at 150
                            // and 270.
                            for (int i = 0; i < _clones.Count; i += 1)
                            {
                                BabaYagaClone clone = _clones[i];
                                float orbitAngle = 120.0f * (float)Math.PI / 180.0f * i + _clones[0].OrbitAngle;
                                clone.StartOrbiting(orbitAngle, false);
                                clone.EndPhaseTransition();
                            }

                            // The first phase 2 attack waits the full maximum delay, 12 s by
                            // default, and the retarget and orbit timers below use doubled
                            // intervals.
                            _attackPreparationTimer = Phase2AttackDelayMax;

                            _orbitRadius = CirclingAttackRadiusMinPhase2;
                            _orbitDirection = 1;
                            _orbitRadiusTimer = Phase2InitialRetargetDelay + CirclingAttackRadiusChangeInterval * 2.0f;
                            _orbitReversalTimer = Phase2InitialRetargetDelay + CirclingAttackDirectionReverseInterval * 2.0f;

                            _cloneRetargettingTimer = Phase2InitialRetargetDelay + Phase2RetargetDelay * 2.0f;
                            _cloneRetargettingRandomnessTimer = Phase2InitialRetargetDelay + Phase2RetargetRandomnessDelay * 2.0f;

                            _cloneTargetBasePosition = Position;
                            _cloneTargetRandomOffset = Vector3.Zero;
                            UpdateCloneEffectiveTarget();

                            // IdlePhase2 reads this flag to play the splitting sound until every
                            // clone has reached its orbit position.
                            _shouldPlayCloneSplittingSound = true;

                            _fsm.ChangeState((byte)BabaYagaBossStates.IdlePhase2);
                        }
                    }
                    break;
                default:
                    // Irrelevant
                    break;
            }
        }

        /// <summary>
        /// Same loop as IdlePhase1, with the phase 2 radius range, plus the splitting sound check.
        /// </summary>
        private void StateIdlePhase2(FSM.StateStep callType, float deltaTime)
        {
            switch (callType)
            {
                case FSM.StateStep.Enter:
                    break;
                case FSM.StateStep.Update:
                    {
                        if (_shouldPlayCloneSplittingSound)
                        {
                            if (!AudioManager.Singleton.IsSoundPlaying(CloneSplittingSound))
                            {
                                AudioManager.Singleton.PlaySound(CloneSplittingSound);
                            }
                            // The flag is cleared, then set again if any clone is not yet in orbit
                            // position, so the sound is restarted whenever it stops until all
                            // clones arrive.
                            _shouldPlayCloneSplittingSound = false;
                            for (int i = 0; i < _clones.Count; i += 1)
                            {
                                if (!_clones[i].IsInOrbitPosition)
                                {
                                    _shouldPlayCloneSplittingSound = true;
                                    break;
                                }
                            }
                        }

                        _orbitReversalTimer -= deltaTime;
                        if (_orbitReversalTimer <= 0.0f && _attackPreparationTimer > ORBIT_CHANGE_MINIMUM_UNINTERUPPTED_DURATION)
                        {
                            // Phase 2, when attacking, always attack CW.
                            _orbitReversalTimer = CirclingAttackDirectionReverseInterval;
                            _orbitDirection *= -1;
                        }

                        _orbitRadiusTimer -= deltaTime;
                        if (_orbitRadiusTimer <= 0.0f && _attackPreparationTimer > ORBIT_CHANGE_MINIMUM_UNINTERUPPTED_DURATION)
                        {
                            // Phase 2, when not attacking, randomize the rotation more.
                            _orbitRadius = ParisMath.GetRandom(BehaviorRandomizer, CirclingAttackRadiusMinPhase2, CirclingAttackRadiusMaxPhase2);
                            _orbitRadiusTimer = CirclingAttackRadiusChangeInterval;
                        }

                        if (ShouldAdvancePhase())
                        {
                            AudioManager.Singleton.PlaySound(CrySound);
                            _fsm.ChangeState((byte)BabaYagaBossStates.StartPhase3);
                        }
                        else if (!HandleAttack(deltaTime))
                        {
                            HandleRetargetting(deltaTime);
                        }
                    }
                    break;
                case FSM.StateStep.UpdateAnimation:
                    // Clones are performing the duties, not this boss.
                    _shouldPlayCloneSplittingSound = false;
                    break;
                default:
                    // Irrelevant
                    break;
            }
        }

        /// <summary>
        /// Enter regroups the clones, snaps HP to the phase 3 threshold, clears MinHP and lets the
        /// boss be hurt. Update makes the clones blink for the last 0.3 s, then swaps them for the
        /// body, which drops in through IdlePhase3.
        /// </summary>
        private void StateStartPhase3(FSM.StateStep callType, float deltaTime)
        {
            switch (callType)
            {
                case FSM.StateStep.Enter:
                    _phase = PhaseTypes.Desperate;
                    // Start regrouping all clones back to the middle.
                    Vector2 playFieldSize = Scene2d.Active.PlayfieldSize / 2.0f;
                    foreach (BabaYagaClone clone in _clones)
                    {
                        clone.StartPhaseTransition(new Vector3(Position.X, playFieldSize.Y, 0.0f), PHASE_CHANGE_DURATION);
                    }
                    _localTimer = PHASE_CHANGE_DURATION + PHASE_CHANGE_EXTRA_PAUSE;
                    HP = (int)(Phase3RequiredHPRatio * MaxHP);
                    // Only in the last form can the boss be brought down to zero, and only the
                    // last form is hit itself (its boxes show once it has dropped).
                    MinHP = 0;
                    CanBeHurt = true;
                    break;
                case FSM.StateStep.Update:
                    {
                        float old = _localTimer;
                        _localTimer -= deltaTime;

                        // Comparing the old and new timer values makes the blink setup run once,
                        // on the frame the timer crosses 0.3 s.
                        if (_localTimer < 0.3f && old >= 0.3f)
                        {
                            foreach (BabaYagaClone clone in _clones)
                            {
                                AnimatedGameObject agObject = (AnimatedGameObject)clone;
                                agObject.Animator.BlinkType = AnimatedObject2d.BlinkTypes.OncePerAnimationFrame;
                                agObject.Animator.BlinkTime = 0.02f;
                            }
                        }

                        if (_localTimer <= 0.0f)
                        {
                            // With _phase already Desperate this sets the fixed
                            // GiantScepterAttackDelay; HandleAttack counts it down only once the
                            // body has started dropping.
                            ApplyAttackDelay(); // After battle phase, they can just use the rest of Phase 3 for cooldown in regards to initial delay.
                             // After phase, Get rid of the clones, and move the main body  to where they were stationed, and bring down Baba Yaga
                            foreach (BabaYagaClone clone in _clones)
                            {
                                clone.Active = false;
                            }
                            _clones.Clear();

                            playFieldSize = Scene2d.Active.PlayfieldSize / 2.0f;
                            // The body is placed below the playfield's middle by
                            // SPAWN_TRANSITION_OFFSET, with physics enabled and _timeOffGround at
                            // 1.0, while the Transition animation plays on the still-hidden
                            // animator.
                            Position = new Vector3(Position.X, playFieldSize.Y, 0.0f) + SPAWN_TRANSITION_OFFSET;
                            BodyComponent.Enabled = true;
                            _timeOffGround = 1.0f;
                            PlayAnimation("Transition", false);

                            _fsm.ChangeState((byte)BabaYagaBossStates.IdlePhase3);
                        }
                    }
                    break;
                default:
                    // Irrelevant
                    break;
            }
        }

        /// <summary>
        /// Enter: if already grounded, as after a volley, the body shows FinalIdle; otherwise
        /// displacement is frozen and a downward fall is set up. Update: once the Transition
        /// animation finishes, displacement and visibility return and TransitionDrop plays, then
        /// TransitionLand on landing, then FinalIdle.
        /// </summary>
        private void StateIdlePhase3(FSM.StateStep callType, float deltaTime)
        {
            switch (callType)
            {
                case FSM.StateStep.Enter:
                    if (IsOnGround)
                    {
                        Animator.Visible = true;
                        PlayAnimation("FinalIdle", false);
                    }
                    else
                    {
                        AudioManager.Singleton.PlaySound(LastFormDisappearSound);
                        BodyComponent.Displacement.Enabled = false;
                        BodyComponent.Displacement.Acceleration = FallAcceleration * Vector3.UnitY;
                        BodyComponent.Displacement.MaxSpeed = FallMaxSpeed * Vector3.UnitY;
                    }

                    break;
                case FSM.StateStep.Update:
                    {
                        if (!BodyComponent.Displacement.Enabled)
                        {
                            if (Animator.Finished)
                            {
                                BodyComponent.Displacement.Enabled = true;
                                Animator.Visible = true;
                                PlayAnimation("TransitionDrop", false);
                            }
                        }
                        else
                        {
                            if (Animator.CurrentAnimationName == "TransitionDrop" && IsOnGround)
                            {
                                PlayAnimation("TransitionLand", false);
                            }
                            else if (Animator.CurrentAnimationName == "TransitionLand" && Animator.Finished)
                            {
                                PlayAnimation("FinalIdle", false);
                            }

                            // Unlike UpdateTarget, this can set _target to null when GetTarget
                            // finds no one; a target within 8 units horizontally does not turn the
                            // boss.
                            _target = GetTarget();
                            if (_target != null && !IsFacingTarget() && Math.Abs(_target.Position.X - Position.X) > 8.0f)
                            {
                                FaceTarget();
                            }
                            // With no clones left, HandleAttack moves to ShootPhase3 as soon as
                            // the attack delay has run out.
                            HandleAttack(deltaTime);
                        }
                    }
                    break;
                default:
                    // Irrelevant
                    break;
            }
        }

        /// <summary>
        /// Enter resets the volley. Update waits GiantScepterStartWait and starts FinalAttack, then
        /// throws when that animation finishes and every GiantScepterInterval afterwards until
        /// GiantScepterCount throws have been made. It returns to IdlePhase3
        /// GiantScepterEndRecovery after the last throw.
        /// </summary>
        private void StateShootPhase3(FSM.StateStep callType, float deltaTime)
        {
            switch (callType)
            {
                case FSM.StateStep.Enter:
                    AudioManager.Singleton.PlaySound(LastFormAttackWarningSound);
                    _localTimer = 0.0f;
                    _scepterAttackCounter = 0;
                    _scepterAttackStartWait = true;
                    break;
                case FSM.StateStep.Update:
                    UpdateTarget();

                    // The facing threshold here is 8 units or more, against more than 8 in
                    // IdlePhase3; UpdateTarget keeps the last target when none is found.
                    if (_target != null && !IsFacingTarget() && Math.Abs(_target.Position.X - Position.X) >= 8.0f)
                    {
                        FaceTarget();
                    }
                    _localTimer += deltaTime;
                    // The end of FinalAttack throws one scepter and starts FinalAttackloop; once
                    // the count is reached, the end of the loop animation returns to FinalIdle.
                    if (Animator.Finished)
                    {
                        if (Animator.CurrentAnimationName == "FinalAttack")
                        {
                            ShootGiantScepter();
                            PlayAnimation("FinalAttackloop", false);
                        }
                        else if (Animator.CurrentAnimationName == "FinalAttackloop")
                        {
                            if (_scepterAttackCounter >= GiantScepterCount)
                            {
                                PlayAnimation("FinalIdle", false);
                            }
                        }
                    }

                    // Throws are timed by _localTimer, which ShootGiantScepter zeroes; with
                    // defaults, 8 throws are followed by a 0.3 s recovery, then ApplyAttackDelay
                    // sets the 1.0 s wait and the FSM goes back to IdlePhase3.
                    if (!_scepterAttackStartWait)
                    {
                        if (_scepterAttackCounter < GiantScepterCount)
                        {
                            if (_localTimer >= GiantScepterInterval)
                            {
                                ShootGiantScepter();
                            }
                        }
                        else
                        {
                            if (_localTimer >= GiantScepterEndRecovery)
                            {
                                ApplyAttackDelay();
                                _fsm.ChangeState((byte)BabaYagaBossStates.IdlePhase3);
                            }
                        }
                    }
                    else
                    {
                        // After the start wait the timer restarts from zero, so the first interval
                        // throw can come 0.3 s after FinalAttack begins if the animation has not
                        // finished by then.
                        if (_localTimer >= GiantScepterStartWait)
                        {
                            _localTimer = 0.0f;
                            _scepterAttackStartWait = false;
                            PlayAnimation("FinalAttack", false);
                        }
                    }
                    break;
                default:
                    // Irrelevant
                    break;
            }
        }

        /// <summary>
        /// Waits until no clone is busy with an attack, then issues _currentAttack to all clones in
        /// the same frame and moves on.
        /// </summary>
        private void StateAwaitAttackReady(FSM.StateStep callType, float deltaTime)
        {
            switch (callType)
            {
                case FSM.StateStep.Enter:
                    break;
                case FSM.StateStep.Update:
                    {
                        bool allReadyForAttack = true;
                        foreach (BabaYagaClone clone in _clones)
                        {
                            if (clone.IsBusyAttacking)
                            {
                                allReadyForAttack = false;
                                break;
                            }
                        }
                        if (allReadyForAttack)
                        {
                            IssueAttack();
                            _fsm.ChangeState((byte)BabaYagaBossStates.AwaitAttackFinish);
                        }
                    }
                    break;
                default:
                    // Irrelevant
                    break;
            }
        }

        /// <summary>
        /// Each update waits until every clone can prepare an attack. A stomp or dash sequence then
        /// issues its next round until _attackIndex reaches _attackTotal; a total of 3 issues
        /// rounds at indices 1 and 2 and finishes on the third arrival. Finishing recentres the
        /// orbit, resets all timers and returns to the idle state for the phase.
        /// </summary>
        private void StateAwaitAttackFinish(FSM.StateStep callType, float deltaTime)
        {
            switch (callType)
            {
                case FSM.StateStep.Enter:
                    _localTimer = 0.0f;
                    break;
                case FSM.StateStep.Update:
                    {
                        bool allReadyForAttack = true;
                        foreach (BabaYagaClone clone in _clones)
                        {
                            if (!clone.CanPrepareAttack)
                            {
                                allReadyForAttack = false;
                                break;
                            }
                        }

                        // A crossed HP threshold requests the idle state for the current phase,
                        // whose own ShouldAdvancePhase check then starts the phase change.
                        if (ShouldAdvancePhase())
                        {
                            _fsm.ChangeState(GetIdleState());
                        }

                        if (allReadyForAttack)
                        {
                            switch (_currentAttack)
                            {
                                case AttackTypes.StompAttack:
                                    _attackIndex += 1;
                                    if (_attackIndex < _attackTotal)
                                    {
                                        IssueSingleStompAttack();
                                        return; // Issue new stomp attack.
                                    }
                                    break;
                                case AttackTypes.DashAttack:
                                    _attackIndex += 1;
                                    if (_attackIndex < _attackTotal)
                                    {
                                        IssueSingleDashAttack();
                                        return; // Issue new dash attack.
                                    }
                                    break;
                                default:
                                    // Do nothing for the active loop.
                                    break;
                            }

                            // Phase 1 recentres the orbit on the boss's own position; later phases
                            // recentre it on the target, or on the boss when no target is held.
                            switch (CurrentPhase)
                            {
                                case PhaseTypes.Healthy:
                                    _cloneTargetBasePosition = Position;
                                    break;
                                default:
                                    _cloneTargetBasePosition = (_target != null ? _target.Position : Position); // If no target, just use the position.
                                    break;
                            }
                            _cloneTargetRandomOffset = Vector3.Zero;
                            UpdateCloneEffectiveTarget();
                            ApplyCloneRetargettingDelay(true, true);

                            // Sets a fresh attack wait and raises both orbit timers to at least
                            // 1.5 s, so the clones keep a steady orbit while returning.
                            ApplyAttackDelay();

                            // Also delay the orbiting vars to give the clones some time to go back first.
                            _orbitRadiusTimer = Math.Max(_orbitRadiusTimer, ORBIT_CHANGE_MINIMUM_UNINTERUPPTED_DURATION);
                            _orbitReversalTimer = Math.Max(_orbitReversalTimer, ORBIT_CHANGE_MINIMUM_UNINTERUPPTED_DURATION);

                            _fsm.ChangeState(GetIdleState());
                        }
                    }
                    break;
                default:
                    // Irrelevant
                    break;
            }
        }
    }
}
