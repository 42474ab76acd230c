/*
 * Runs a three-phase boss fight and the stage ending that follows it, all through one finite-state
 * machine whose handlers AddStates registers and which calls them at ENTER, UPDATE, POST_UPDATE
 * and EXIT steps. Phase 1 mixes melee combos, backdashes and thrown blades. Phase 2 starts when
 * the HP ratio falls to 0.5 and swaps the thrown blades for wall dives. When HP reaches zero, or
 * the body dies before that, the body is hidden and a final form made of separate scene objects
 * (two hands, a head, hammers and two spears) takes over, cycling hammer, spear and sword attacks
 * picked by SelectAttack from _subPhase. Counters shared between states (_attackCount,
 * _consecutiveAttacksToMake, _timeSinceLastAttack) link the melee states to each other. After the
 * final form dies, a chain of timed Ending states refills energy, drops a weapon, runs a horseman
 * scene and then picks an end cutscene from what the player did with that weapon.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Gameplay;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Engine.Context;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Game.Combat;
using Paris.Combat;
using Paris.Damage;
using Paris.System.FSM;
using Paris.Game.Levels;
using Paris.Game.Effects;
using Paris.Game.Actor.Projectiles;
using Paris.Game.System;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using Paris.Game.HUD;
using Paris.Engine.Cutscenes;
using Paris.Engine.Messaging;
using Paris.Game.Actor.Pickups;
using Paris.Game.Data;
using Paris.Game.Progression;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Besides the EnemyBoss state machine, implements IBoss through the intro type, name and HUD
    /// properties near the end of the class, and IOrbitProvider through CurrentOrbitRadius.
    /// </summary>
    public class RavenousBoss : EnemyBoss, IBoss, IOrbitProvider
    {
        /// <summary>
        /// Length of one final-form attack cycle. SelectAttack maps _subPhase 1 to 4 onto hammers,
        /// spears, swords, spears and wraps back to 1 past this value. UpdatePhase re-tests the
        /// final-form threshold only once _subPhase has reached it.
        /// </summary>
        private const int SubPhaseCountFinalForm = 4;

        /// <summary>
        /// Pool key for the blade used by both the ground throw and the air-throw fan. Init sizes
        /// its pool to DiveThrowProjectileCount, which is one full fan.
        /// </summary>
        private static readonly string BLADE_PROJECTILE_PATH = "Boss\\SpiritForge\\RavenousAirBladeProjectile";
        /// <summary>
        /// Indexed in step with SWORD_ANGLES, so the sword thrown at SWORD_ANGLES[i] spawns from
        /// entry i. Init pools two of each.
        /// </summary>
        private static readonly string[] SWORD_PROJECTILE_PATHS = { "Boss\\SpiritForge\\RavenousSwordProjectile112",
            "Boss\\SpiritForge\\RavenousSwordProjectile90",
            "Boss\\SpiritForge\\RavenousSwordProjectile68" };

        /// <summary>
        /// Interval in seconds at which StateMoveToPosition re-picks the primary attack while it
        /// closes in.
        /// </summary>
        private static readonly float ATTACK_UPDATE_TIME = 0.5f;

        // Used for jump attack poisition
        private static readonly float ARENA_WIDTH = 320.0f;
        /// <summary>
        /// Both wall anchors share this height. A dive to the other side sets its target Y from the
        /// current Y plus DiveOtherSideHeight, so only the first wall grab sits exactly here.
        /// </summary>
        private static readonly float WALL_ATTACH_Y = 72.0f;
        /// <summary>
        /// Inset from each side of the 320-wide arena, so the left anchor X is 13 and the right
        /// anchor X is 320 - 13 = 307.
        /// </summary>
        private static readonly float WALL_ATTACH_BUFFER_X = 13.0f;
        /// <summary>
        /// StateDiveMoveToPosition jumps to whichever anchor is nearer the target's X.
        /// StateDiveToOtherSide aims at the opposite anchor's X.
        /// </summary>
        private static readonly Vector2 WALL_ATTACH_POSITION_LEFT = new Vector2(WALL_ATTACH_BUFFER_X, WALL_ATTACH_Y);
        private static readonly Vector2 WALL_ATTACH_POSITION_RIGHT = new Vector2(ARENA_WIDTH - WALL_ATTACH_BUFFER_X, WALL_ATTACH_Y);

        // Curve for the X axis movement when jumping up to attach to the wall
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("Curve for the X axis movement when jumping up to attach to the wall")]
        public ParisCurve WallAttachCurveX { get; set; } = new ParisCurve();

        // Curve for the Y axis movement when jumping up to attach to the wall
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("Curve for the Y axis movement when jumping up to attach to the wall")]
        public ParisCurve WallAttachCurveY { get; set; } = new ParisCurve();

        // Speed when following the curve when jumping up to attach to the wall
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("Speed when following the curve when jumping up to attach to the wall")]
        public float WallAttachCurveSpeed { get; set; } = 250.0f;

        // Time to wait between getting attached to the wall & attacking.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("Time to wait between getting attached to the wall & attacking.")]
        public float WallAttachedWaitDuration { get; set; } = 0.5f;

        #region Common

        // Priority for the trail effect
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Class")]
        [Description("Priority for the trail effect")]
        public RenderPriorityID TrailPriority { get; set; } = new RenderPriorityID();

        /// <summary>
        /// Converted to a Vector3 and copied into _aiStats.BackdashImpulse in Init.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 1 - Combat")]
        [Description("Priority for the trail effect")]
        public Vector2 BackdashImpulse { get; set; } = new Vector2(400.0f, -240.0f);

        // Should the pause be interrupted if hurt? (will select new attack right away)
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Pause")]
        [Description("Should the pause be interrupted if hurt? (will select new attack right away)")]
        public bool InterruptPauseOnHurt { get; set; }

        /// <summary>
        /// Staggering is allowed in every phase, including the final form.
        /// </summary>
        public override bool CanBeStaggered
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Spells can affect the boss in phases 1 and 2 but not once it has reached the final form.
        /// </summary>
        public override bool CanBeAffectedBySpell
        {
            get
            {
                return _phase != RavenousBossPhase.FinalForm;
            }
        }

        /// <summary>
        /// Length of the FinalFormPauseSelectAttack wait before SelectAttack runs. Being hurt cuts
        /// it short only when InterruptPauseOnHurt is set.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Pause")]
        [Description("Amount of time to wait between attacks")]
        [DisplayName("PauseDuration")]
        public float PauseSelectAttackDuration { get; set; } = 1.5f;

        public override bool Active
        {
            get => base.Active;
            set
            {
                base.Active             = value;
            }
        }

        #endregion

        #region Attacks

        // Weight of the Dodge action in the random selection at the end of WaitBeforeAttack.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 1 - Combat")]
        [Description("Weight of the Dodge action in the random selection at the end of WaitBeforeAttack.")]
        [DisplayName("DodgeWeight")]
        public int CombatActionWeightDodgePhase1 { get; set; } = 2;

        // Weight of the Attack action in the random selection at the end of WaitBeforeAttack.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 1 - Combat")]
        [Description("Weight of the Attack action in the random selection at the end of WaitBeforeAttack.")]
        [DisplayName("AttackWeight")]
        public int CombatActionWeightAttackPhase1 { get; set; } = 5;


        // Weight of the Unblockable Attack action in the random selection at the end of WaitBeforeAttack.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 2 - Combat")]
        [Description("Weight of the Unblockable Attack action in the random selection at the end of WaitBeforeAttack.")]
        [DisplayName("UnblockableAttackWeight")]
        public int CombatActionWeightUnblockableAttack { get; set; } = 1;

        // Weight of the Attack action in the random selection at the end of WaitBeforeAttack.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 2 - Combat")]
        [Description("Weight of the Attack action in the random selection at the end of WaitBeforeAttack.")]
        [DisplayName("AttackWeight")]
        public int CombatActionWeightAttackPhase2 { get; set; } = 3;

        // When a quick attack needs to be made, how many attacks in a row will be made.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("1 - Spear Attacks")]
        [Description("When a quick attack needs to be made, how many attacks in a row will be made.")]
        public int ConsecutiveAttacks { get; set; } = 3;

        // Number of attacks to do in a row before trying an unblockable attack.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("2 - Unblockable Attack")]
        [Description("Number of attacks to do in a row before trying an unblockable attack.")]
        [DisplayName("AttackCountThreshold")]
        public int UnblockableAttackCountThreshold { get; set; } = 3;

        // Amount of time it takes without attacking before Revanous does a Throw Weapon attack.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("3 - Weapon Throw")]
        [Description("Amount of time it takes without attacking before Revanous does a Throw Weapon attack.")]
        [DisplayName("TriggerDelayFromLastAttack")]
        public float ThrowWeaponDelayFromLastAttack { get; set; } = 2.0f;

        // Projectile Speed
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("3 - Weapon Throw")]
        [Description("Projectile Speed")]
        public float ProjectileSpeed { get; set; } = 350.0F;

        /// <summary>
        /// Range from which StateThrowWeapon draws, on entry, how many blades one throw sequence
        /// fires.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("3 - Weapon Throw")]
        [Description("")]
        public Range ProjectileCount { get; set; } = new Range(1f, 3f);

        // Delay between end of Throw attack animation and beginning of a new one.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("3 - Weapon Throw")]
        [Description("Delay between end of Throw attack animation and beginning of a new one.")]
        public float AttackDelay { get; set; } = 0.5F;

        #endregion

        #region Dives

        // Damage dealt when an attack as landed
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("")]
        [DisplayName("AttackDamage")]
        public float DiveAttackDamage { get; set; } = 200.0f;

        // Pushback applied when an attack as landed
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("")]
        [DisplayName("AttackPushback")]
        public float DiveAttackPushback { get; set; } = 300.0f;

        /// <summary>
        /// Applied unchanged as the acceleration in StateDiveToPlayer. The initial and maximum
        /// speeds below are instead scaled along the normalised direction to the target.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("")]
        public Vector2 DiveToPlayerAcceleration { get; set; } = new Vector2(700.0f, 1000.0f);

        /// <summary>
        /// Starting speed along the dive direction. For example, a target straight below gives a
        /// speed of (0, 400).
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("")]
        public float DiveToPlayerInitialSpeed { get; set; } = 400.0f;

        /// <summary>
        /// Becomes a per-axis cap equal to this value times the unit direction, so each axis is
        /// bounded in proportion to its share of the direction.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("")]
        public float DiveToPlayerMaxSpeed { get; set; } = 400.0f;

        // Weight of the Dive to Player action when randomly chosing (see DiveOtherSideWeight)
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("Weight of the Dive to Player action when randomly chosing (see DiveOtherSideWeight)")]
        public int DiveToPlayerWeight { get; set; }

        // Decrease in height each time a dive is made to the other side.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("Decrease in height each time a dive is made to the other side.")]
        public float DiveOtherSideHeight { get; set; } = 40.0f;

        /// <summary>
        /// Same role as DiveToPlayerAcceleration, used by StateDiveToOtherSide on its way to the
        /// opposite wall anchor.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("")]
        public Vector2 DiveOtherSideAcceleration { get; set; } = new Vector2(700.0f, 1000.0f);

        /// <summary>
        /// Starting speed along the normalised direction toward the opposite anchor.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("")]
        public float DiveOtherSideInitialSpeed { get; set; } = 400.0f;

        /// <summary>
        /// Multiplied by the unit direction to form the per-axis speed cap for the crossing.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("")]
        public float DiveOtherSideMaxSpeed { get; set; } = 400.0f;

        // Time to wait when reaching the other side before diving again.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("Time to wait when reaching the other side before diving again.")]
        public float DiveOtherSideWait { get; set; } = 0.25f;

        // Number of projectiles thrown during Air Throw.
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("Number of projectiles thrown during Air Throw.")]
        [DisplayName("ProjectileCount")]
        public int DiveThrowProjectileCount { get; set; } = 5;


        // Weight of the Dive to Other Side action when randomly chosing (see DiveToPlayerWeight)
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("4 - Dives")]
        [Description("Weight of the Dive to Other Side action when randomly chosing (see DiveToPlayerWeight)")]
        public int DiveOtherSideWeight { get; set; } = 1;

        #endregion

        #region Final Form

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("5 - Final Form Hand")]
        [Description("Curve for the X axis movement when moving hands")]
        [DisplayName("MoveCurveX")]
        public ParisCurve FinalFormHandMoveCurveX { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("5 - Final Form Hand")]
        [Description("Curve for the Y axis movement when moving hands")]
        [DisplayName("MoveCurveY")]
        public ParisCurve FinalFormHandMoveCurveY { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("5 - Final Form Hand")]
        [Description("Speed when following the curve moving hands")]
        [DisplayName("MoveSpeed")]
        public float FinalFormHandMoveSpeed { get; set; } = 60.0f;



        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Curve for the X axis movement when moving hands")]
        [DisplayName("MoveCurveX")]
        public ParisCurve FinalFormHammerMoveCurveX { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Curve for the Y axis movement when moving hands")]
        [DisplayName("MoveCurveY")]
        public ParisCurve FinalFormHammerMoveCurveY { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Speed when following the curve to move in position")]
        [DisplayName("MoveSpeed")]
        public float FinalFormHammerMoveSpeed { get; set; } = 100.0f;


        /// <summary>
        /// Number of fall rounds in one hammer attack. StateFinalFormHammersFallingBackUp compares
        /// _attackCount with it, so the default 3 gives three falls before the hands go back.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Speed when following the curve to move in position")]
        [DisplayName("AttackCount")]
        public int FinalFormHammerAttackCount { get; set; } = 3;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("")]
        [DisplayName("FallAcceleration")]
        public float FinalFormHammerFallAcceleration { get; set; } = 1000.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("")]
        [DisplayName("FallMaxSpeed")]
        public float FinalFormHammerFallMaxSpeed { get; set; } = 480.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("")]
        [DisplayName("FallInitialSpeed")]
        public float FinalFormHammerFallInitialSpeed { get; set; }

        /// <summary>
        /// Seconds between successive hammer drops in StateFinalFormHammersFalling, and also the
        /// length of StateFinalFormHammersFallingWait. With four hammers and 0.5, the drops happen
        /// 0.5, 1.0, 1.5 and 2.0 seconds after entry.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Delay between hammers falling.")]
        [DisplayName("FallMaxSpeed")]
        public float FinalFormHammerFallDelay { get; set; } = 0.5f;

        /// <summary>
        /// Radius that CurrentOrbitRadius returns in every state except FinalFormSpears.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("")]
        public float OrbitRadius { get; set; } = 56.0f;

        /// <summary>
        /// Radius reported through IOrbitProvider: 128 by default while the FSM is in
        /// FinalFormSpears, and 56 otherwise.
        /// </summary>
        public float CurrentOrbitRadius
        {
            get
            {
                // Evaluated on every read, so the reported radius changes the moment the FSM
                // enters or leaves FinalFormSpears.
                if (_fsm.IsInState(RavenousStates.FinalFormSpears))
                    return OrbitRadiusSpears;
                else return OrbitRadius;
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Orbit radius during the Spears attack")]
        public float OrbitRadiusSpears { get; set; } = 128.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Direction of rotation; 1 or -1")]
        public int OrbitDirection { get; set; } = 1;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Maximum rotational speed of the Hammers, in degrees/second")]
        public float OrbitRotationMaxSpeed { get; set; } = 0.8F;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Rotational acceleration of the Hammers, in degrees/second^2")]
        public float OrbitRotationAccel { get; set; } = 2.0F;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Growth rate of the Hammers orbit")]
        public float OrbitGrowthMaxSpeed { get; set; } = 80.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Growth rate acceleration of the Hammers orbit")]
        public float OrbitGrowthAccel { get; set; } = 200.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Distance threshold for the Hammers orbit before grow/shrink happens")]
        public float OrbitDistanceThreshold { get; set; } = 5.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Speed to interpolate the orbit target position of the Hammers")]
        public float OrbitTargetInterpolateMaxSpeed { get; set; } = 240.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Speed to interpolate the orbit target position of the Hammers")]
        public float OrbitTargetInterpolateAccel { get; set; } = 200.0f;


        /// <summary>
        /// Positions the hands are raised to in StateFinalFormTransform3 and again on every round
        /// of the hammer attack.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("")]
        public Vector2 HandUpPositionLeft { get; set; } = new Vector2(45.0f, 80.0f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("")]
        public Vector2 HandUpPositionRight { get; set; } = new Vector2(275.0f, 80.0f);

        /// <summary>
        /// Margin added on each side of a hammer's chunk on top of half the hammer's width.
        /// StateFinalFormHammersMoveToPosition shows the arithmetic.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("6 - Final Form Hammer")]
        [Description("Minimum distance between zones in which each hammer can spawn.")]
        public float FinalFormHammersBufferDistanceInBetween { get; set; } = 4.0f;


        /// <summary>
        /// Seconds between the sword hand reaching its raised spot and the three swords being
        /// thrown.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("7 - Final Form Swords")]
        [Description("")]
        [DisplayName("PreAttackDelay")]
        public float FinalFormSwordsPreAttackDelay { get; set; } = 0.5f;

        /// <summary>
        /// Seconds to wait after the throw state's fixed 0.5 seconds before the hand starts moving
        /// back.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("7 - Final Form Swords")]
        [Description("")]
        [DisplayName("PostAttackDelay")]
        public float FinalFormSwordsPostAttackDelay { get; set; } = 1.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("7 - Final Form Swords")]
        [Description("Projectile Speed")]
        public float FinalFormSwordProjectileSpeed { get; set; } = 400F;

        /// <summary>
        /// Raised spot for the left hand when StateFinalFormSwordsMoveInPosition picks it at
        /// random. The right-hand spot below mirrors it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("7 - Final Form Swords")]
        [Description("")]
        [DisplayName("HandUpPositionLeft")]
        public Vector2 SwordHandUpPositionLeft { get; set; } = new Vector2(54.0f, 75.0f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("7 - Final Form Swords")]
        [Description("")]
        [DisplayName("HandUpPositionRight")]
        public Vector2 SwordHandUpPositionRight { get; set; } = new Vector2(266.0f, 75.0f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Curve for the X axis movement when moving in position")]
        [DisplayName("HorizontalMoveInPositionCurveX")]
        public ParisCurve FinalFormSpearHorizontalMoveInPositionCurveX { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Curve for the Y axis movement when moving in position")]
        [DisplayName("HorizontalMoveInPositionCurveY")]
        public ParisCurve FinalFormSpearHorizontalMoveInPositionCurveY { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Speed when following the curve to move in position")]
        [DisplayName("HorizontalMoveInPositionSpeed")]
        public float FinalFormSpearHorizontalMoveInPositionSpeed { get; set; } = 32f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Curve for the movement when attacking")]
        [DisplayName("HorizontalAttackCurve")]
        public ParisCurve FinalFormSpearHorizontalAttackCurve { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Speed when following the curve to attack")]
        [DisplayName("HorizontalAttackSpeed")]
        public float FinalFormSpearHorizontalAttackSpeed { get; set; } = 300f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Curve for the X axis movement when moving back in position after attack")]
        [DisplayName("HorizontalRecoveryCurveX")]
        public ParisCurve FinalFormSpearHorizontalRecoveryCurveX { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Curve for the Y axis movement when moving back in position after attack")]
        [DisplayName("HorizontalRecoveryCurveY")]
        public ParisCurve FinalFormSpearHorizontalRecoveryCurveY { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Speed when following the curve to move back in position after attack")]
        [DisplayName("HorizontalRecoverySpeed")]
        public float FinalFormSpearHorizontalRecoverySpeed { get; set; } = 24f;


        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Curve for the X axis movement when moving in position")]
        [DisplayName("VerticalMoveInPositionCurveX")]
        public ParisCurve FinalFormSpearVerticalMoveInPositionCurveX { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Curve for the Y axis movement when moving in position")]
        [DisplayName("VerticalMoveInPositionCurveY")]
        public ParisCurve FinalFormSpearVerticalMoveInPositionCurveY { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Speed when following the curve to move in position")]
        [DisplayName("VerticalMoveInPositionSpeed")]
        public float FinalFormSpearVerticalMoveInPositionSpeed { get; set; } = 32f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Curve for the movement when attacking")]
        [DisplayName("VerticalAttackCurve")]
        public ParisCurve FinalFormSpearVerticalAttackCurve { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Speed when following the curve to attack")]
        [DisplayName("VerticalAttackSpeed")]
        public float FinalFormSpearVerticalAttackSpeed { get; set; } = 300f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Curve for the X axis movement when moving back in position after attack")]
        [DisplayName("VerticalRecoveryCurveX")]
        public ParisCurve FinalFormSpearVerticalRecoveryCurveX { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Curve for the Y axis movement when moving back in position after attack")]
        [DisplayName("VerticalRecoveryCurveY")]
        public ParisCurve FinalFormSpearVerticalRecoveryCurveY { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("Speed when following the curve to move back in position after attack")]
        [DisplayName("VerticalRecoverySpeed")]
        public float FinalFormSpearVerticalRecoverySpeed { get; set; } = 24f;

        /// <summary>
        /// Spots the two hands move down to when StateFinalFormSpears begins.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("")]
        [DisplayName("HandPositionLeft")]
        public Vector2 SpearHandPositionLeft { get; set; } = new Vector2(24f, 160f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("8 - Final Form Spears")]
        [Description("")]
        [DisplayName("HandPositionRight")]
        public Vector2 SpearHandPositionRight { get; set; } = new Vector2(296f, 160f);

        /// <summary>
        /// Written to MaxHP when StateDead exits in phase 1 or 2, together with a damage-taker
        /// reset, giving the final form a fresh health bar.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 3 - Final Form")]
        [Description("")]
        [DisplayName("MaxHP")]
        public int FinalFormMaxHP { get; set; } = 1000;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 3 - Final Form")]
        [Description("Curve for the Y axis movement when moving the head")]
        [DisplayName("HeadMoveCurveY")]
        public ParisCurve FinalFormHeadMoveCurveY { get; set; } = new ParisCurve();

        // Speed when following the curve moving the head
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 3 - Final Form")]
        [Description("Speed when following the curve moving the head")]
        [DisplayName("HeadMoveSpeed")]
        public float FinalFormHeadMoveSpeed { get; set; } = 60.0f;

        /// <summary>
        /// Head Y used each time the head rises: for hammers, for swords and after spears. The X is
        /// taken from the boss body's own position.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 3 - Final Form")]
        [Description("")]
        [DisplayName("HeadHighPositionY")]
        public float FinalFormHeadHighPositionY { get; set; } = 22.0f;

        /// <summary>
        /// Used both as the StateFinalFormTransform1 timer and as its black fade-out length, so the
        /// fade completes just as the state ends.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 3 - Final Form")]
        [Description("")]
        [DisplayName("TransitionIntroFadeOutDuration")]
        public float FinalFormTransitionIntroPauseDuration { get; set; } = 1.0f;

        /// <summary>
        /// How long StateFinalFormTransform2 keeps the terrain and background flashed black.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 3 - Final Form")]
        [Description("")]
        [DisplayName("TransitionIntroBlackScreenDuration")]
        public float FinalFormTransitionIntroBlackScreenDuration { get; set; } = 5f;

        /// <summary>
        /// Length of both the black-to-white terrain flash and the parts' color fade-in in
        /// StateFinalFormTransform3.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Phase 3 - Final Form")]
        [Description("")]
        [DisplayName("TransitionIntroFadeInDuration")]
        public float FinalFormTransitionIntroFadeInDuration { get; set; } = 3f;

        #endregion

        #region Ending

        /// <summary>
        /// Time StateEndingVictory holds the cheering animations before moving on.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Ending")]
        [Description("")]
        [DisplayName("VictoryDuration")]
        public float EndingVictoryDuration { get; set; } = 7f;

        /// <summary>
        /// Divides the Paladin's missing HP to get the refill duration. For example, 700 missing
        /// points at 350 per second take 2 seconds.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Ending")]
        [Description("")]
        [DisplayName("RefillEnergyPointsPerSecond")]
        public float EndingRefillEnergyPointsPerSecond { get; set; } = 350;

        /// <summary>
        /// Wait in StateEndingWeaponDrop after the pickup appears, before the horseman sequence
        /// starts.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Ending")]
        [Description("")]
        [DisplayName("WeaponDropDuration")]
        public float EndingWeaponDropDuration { get; set; } = 3f;

        /// <summary>
        /// Pause after the horseman has landed and before it talks.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Ending")]
        [Description("")]
        [DisplayName("HorsemanAppearPauseDuration")]
        public float EndingHorsemanAppearPauseDuration { get; set; } = 2f;

        /// <summary>
        /// Added to the talk wait to make StateEndingHorsemanTalks last 3 + 3 = 6 seconds by
        /// default.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Ending")]
        [Description("")]
        [DisplayName("HorsemanTalkDuration")]
        public float EndingHorsemanTalkDuration { get; set; } = 3f;

        /// <summary>
        /// Passed to the horseman's StartEndingTalk, and also added into the talk state's own
        /// timer.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Ending")]
        [Description("")]
        [DisplayName("HorsemanTalkWaitDuration")]
        public float EndingHorsemanTalkWaitDuration { get; set; } = 3f;

        /// <summary>
        /// Time StateEndingHorsemanWaits holds after the talk stops.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Ending")]
        [Description("")]
        [DisplayName("HorsemanPostTalkWaitDuration")]
        public float EndingHorsemanPostTalkWaitDuration { get; set; } = 2f;

        /// <summary>
        /// Time StateEndingHorsemanLeaves waits after the hop up before the player's choice opens.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Ending")]
        [Description("")]
        [DisplayName("HorsemanLeaveDuration")]
        public float EndingHorsemanLeaveDuration { get; set; } = 3f;

        /// <summary>
        /// Timer that StateEndingPlayerChoiceFinalize sets only when it breaks a spear that was
        /// found. If no spear was found, the timer is not set.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Ending")]
        [Description("")]
        [DisplayName("SpearDestructionDuration")]
        public float EndingSpearDestructionDuration { get; set; } = 3f;
        #endregion

        #region Sounds

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BattleCrySound { get; set; } = new SoundID("FoeMictlanLastCry");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BackdashSound { get; set; } = new SoundID("PaladinBackStep");

        /// <summary>
        /// Played by Land, which ends every dive and backdash that touches the ground.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Sounds")]
        [Description("")]
        public SoundID LandSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Sounds")]
        [Description("")]
        public SoundID LightningSound { get; set; } = new SoundID("LightningStrike");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Sounds")]
        [Description("")]
        public SoundID DiveSound { get; set; } = new SoundID();

        /// <summary>
        /// Played on each update while the energy refill timer is above zero.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Sounds")]
        [Description("")]
        public SoundID EndingEnergyRefilleSoundLoop { get; set; } = new SoundID("SquireRechargeStation");

        /// <summary>
        /// Played once as the hammers start orbiting in StateFinalFormIntro.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Sounds")]
        [Description("")]
        public SoundID FinalFormBattleCrySound { get; set; } = new SoundID("FoeDudyanosBattleCry");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PREFAB)]
        [Category("Sounds")]
        [Description("")]
        public SoundID SwordThrowSound { get; set; } = new SoundID("FoeFurfurTridentThrow");

        #endregion


        /// <summary>
        /// Progress of a melee attack: StartAttack sets Anticipation, the EndAttack animation
        /// message sets Attack, and DoneAttack returns to Idle.
        /// </summary>
        protected enum AttackStates
        {
            Idle = 0,
            Anticipation,
            Attack,
        }



        /// <summary>
        /// Indexes PHASE_CHANGE_HP_RATIO_THRESHOLD. Count serves only as the upper bound that phase
        /// advancement clamps back to FinalForm.
        /// </summary>
        public enum RavenousBossPhase
        {
            Phase1 = 0,
            Phase2,
            FinalForm,

            Count
        }

        /// <summary>
        /// Boss-specific FSM states, numbered from 11. AddStates registers their handlers in this
        /// same order.
        /// </summary>
        public enum RavenousStates
        {

            /// <summary>
            /// Phase-2 idle, which decides only on dives.
            /// </summary>
            IdleBeginningPhase2 = 11,
            ThrowWeapon,
            DiveMoveToPosition,
            DiveAttachedWait,

            DiveAirThrow,
            DiveToPlayer,
            DiveToOtherSide,
            DiveToOtherSideWait,

            /// <summary>
            /// Transform1 to Transform3 fade the body out and bring the final-form parts in. Intro
            /// starts the hammer orbits. PauseSelectAttack is the hub that every final-form attack
            /// returns to.
            /// </summary>
            FinalFormTransform1,
            FinalFormTransform2,
            FinalFormTransform3,
            FinalFormIntro,
            FinalFormPauseSelectAttack,

            /// <summary>
            /// Hammer attack loop: move over chosen spots, fall one by one, wait, rise. It repeats
            /// FinalFormHammerAttackCount times.
            /// </summary>
            FinalFormHammersMoveToPosition,
            FinalFormHammersFalling,
            FinalFormHammersFallingWait,
            FinalFormHammersFallingBackUp,

            FinalFormSwordsMoveInPosition,
            FinalFormSwordsPreAttackWait,
            FinalFormSwordsAttack,
            FinalFormSwordsPostAttackWait,
            FinalFormSwordsFinished,

            FinalFormSpears,
            FinalFormSpearsFinished,

            /// <summary>
            /// Post-death sequence, run in listed order. After EndingVictory, the Speedrun,
            /// Tournament and Challenge modes branch to EndingSpeedrunTournament instead.
            /// </summary>
            EndingWaitDeathEnd,
            EndingVictory,
            EndingRefillEnergy,
            EndingWeaponAppear,
            EndingWeaponDrop,
            EndingHorsemanMusic,
            EndingHorsemanAppears,
            EndingHorsemanTalks,
            EndingHorsemanWaits,
            EndingHorsemanLeaves,
            EndingPlayerChoice,
            EndingPlayerChoiceFinalize,

            EndingSpeedrunTournament,

            Count,
        }

        /// <summary>
        /// Wraps a MotionTrail with an active flag and an extra-time countdown, so the trail can
        /// keep following for a short while after Stop.
        /// </summary>
        private class Trail
        {
            public bool IsActive { get; private set; }
            public float ExtraTimer { get; private set; }

            public MotionTrail Effect { get; private set; }
            public PaletteTrailFilter Filter { get; private set; }

            /// <summary>
            /// The boss builds its only trail with size 5, the base death-blink interval and
            /// interpolation level 1.
            /// </summary>
            public Trail(int trailSize, float interval, int interpolationLevel, bool renderAllInterpolation = false)
            {
                Effect = new MotionTrail(trailSize, interval, interpolationLevel, renderAllInterpolation);
            }

            /// <summary>
            /// Binds the effect to the animated object it follows and to the palette filter.
            /// TextureID is fixed at 1.
            /// </summary>
            public void Init(AnimatedObject2d target, IMotionTrailFilter filter)
            {
                Effect.Target = target;
                Effect.Filter = filter;
                Effect.TextureID = 1;
            }

            /// <summary>
            /// Clears both flags and the underlying effect. Called from the boss's Reset.
            /// </summary>
            public void Reset()
            {
                IsActive = false;
                ExtraTimer = 0;
                Effect.Reset();
            }

            /// <summary>
            /// ExtraTimer counts down on every tick and can go negative. Following stays on while
            /// the trail is active or while extra time remains, so Stop(0.1) keeps the trail
            /// following for about 0.1 seconds.
            /// </summary>
            public void Tick(float deltaTime)
            {
                ExtraTimer -= deltaTime;
                Effect.Following = IsActive || ExtraTimer > 0;
                Effect.Tick(deltaTime);
            }

            public void Render(float renderPriority)
            {
                Effect.Render(renderPriority);
            }

            public void Start()
            {
                IsActive = true;
            }

            /// <summary>
            /// Switches following off at once. If extraTime is positive, the next Tick switches it
            /// back on, which produces the lingering tail.
            /// </summary>
            public void Stop(float extraTime = 0)
            {
                ExtraTimer = extraTime;
                IsActive = false;
                Effect.Following = false;
            }
        }

        /// <summary>
        /// HP ratio at or below which each phase advances, indexed by phase. Phase 1 moves on at
        /// half HP, while phase 2 and the final form move on at zero.
        /// </summary>
        readonly float[] PHASE_CHANGE_HP_RATIO_THRESHOLD = { 0.5f, 0.0f, 0.0f };
        private RavenousBossPhase _phase = 0;
        /// <summary>
        /// Position in the final-form attack cycle: 0 before the first SelectAttack, then 1 to
        /// SubPhaseCountFinalForm.
        /// </summary>
        private int _subPhase = 0;

        /// <summary>
        /// Backdash trail, started on entering StateBackdash and stopped with a 0.1 second tail on
        /// exit.
        /// </summary>
        private Trail _trailBackdash;

        private AttackStates _attackState = AttackStates.Idle;

        /// <summary>
        /// Set by a successful Hurt and cleared whenever an idle state exits. While it is set,
        /// GetPreferenceScore rates ChangeGuard at 5 instead of -9.
        /// </summary>
        private bool _wasHurt = false;

        /// <summary>
        /// Opposite-wall X and lowered Y, computed on entering StateDiveToOtherSide. The boss snaps
        /// to this point once it passes the X.
        /// </summary>
        Vector3 _diveOtherSideTargetPosition = Vector3.Zero;

        private CurveFollower _wallAttachCurveFollower;

        /// <summary>
        /// Fallback for UpdateTarget, so the boss keeps aiming at its last target when GetTarget
        /// returns null.
        /// </summary>
        Player _lastValidTarget = null;
        /// <summary>
        /// Seconds since the last attack, throw or dive ended. It grows in the idle and move
        /// states, and StateMoveToPosition starts a throw or dive once it exceeds
        /// ThrowWeaponDelayFromLastAttack.
        /// </summary>
        private float _timeSinceLastAttack = 0.0f;

        /// <summary>
        /// In phases 1 and 2 it counts single attacks, backdashes and throws toward
        /// UnblockableAttackCountThreshold. In the final form it counts hammer fall rounds instead.
        /// </summary>
        int _attackCount = 0;
        /// <summary>
        /// Hits left in the current combo. StateAttack decrements it on every exit, so it can reach
        /// -1 until StateMoveToPosition clamps it back to 0.
        /// </summary>
        int _consecutiveAttacksToMake = 0;

        /// <summary>
        /// Blades left to throw in the current ThrowWeapon state.
        /// </summary>
        int _projectileCount = 0;
        /// <summary>
        /// Where StateDiveAttachedWait goes next. SelectDiveAttack sets it before every entry into
        /// DiveMoveToPosition, so Count is only the starting value.
        /// </summary>
        RavenousStates _stateAfterAttachedToWall = RavenousStates.Count;

        /// <summary>
        /// Set to FLASH_DURATION by StartFlashing. A value at or below zero means no white fade is
        /// in progress.
        /// </summary>
        private float _flashTimer = 0;

        /// <summary>
        /// Parallel arrays: entry i is where _hammerPerAttackPosition[i] falls. Both are rebuilt on
        /// every entry into StateFinalFormHammersMoveToPosition and reused by FallingBackUp.
        /// </summary>
        private Vector2[] _hammerAttackPositions = new Vector2[HAMMER_COUNT];
        private RavenousHammer[] _hammerPerAttackPosition = new RavenousHammer[HAMMER_COUNT];

        static readonly float FLASH_DURATION = 0.05f;

        /// <summary>
        /// Number of hammer spots and of hammers paired to them. The pairing loop indexes _hammers
        /// up to this count.
        /// </summary>
        static readonly int HAMMER_COUNT = 4;
        /// <summary>
        /// Ground line for the hammer spots. Each spot sits half a hammer width above it.
        /// </summary>
        static readonly float HAMMER_POSITION_Y = 88.0f;

        /// <summary>
        /// Final-form parts, looked up by name in Reset outside editor mode. The final-form states
        /// use them directly.
        /// </summary>
        RavenousHand _handLeft = null;
        RavenousHand _handRight = null;
        RavenousHead _head = null;
        List<RavenousHammer> _hammers = null;
        RavenousSpear _spearLeft = null;
        RavenousSpear _spearRight = null;
        /// <summary>
        /// Index into _hammers of the next hammer to drop. It is reset on entering
        /// StateFinalFormHammersFalling.
        /// </summary>
        private int _hammerFallCount = 0;

        /// <summary>
        /// Hand chosen for the current sword attack. It is cleared when
        /// StateFinalFormSwordsFinished exits.
        /// </summary>
        RavenousHand _handAttacking = null;

        /// <summary>
        /// Ending objects: the floating weapon, the horseman, the spawned pickup, and the spear
        /// found on the ground or in flight at the player's choice. _endingIsLawful selects the end
        /// cutscene.
        /// </summary>
        private StageEndWeapon _endingStageEndWeapon;
        private Horseman _horseman;
        private WeaponPickup _endingWeaponPickup;
        private WeaponPickup _endingRavenousSpearOnGround;
        private WeaponProjectile _endingThrownRavenousSpear;
        private bool _endingIsLawful;

        /// <summary>
        /// Horizontal spear sweeps at Y 144. The left spear travels from X -24 to 88 and the right
        /// from 344 to 232, both covering 112 units.
        /// </summary>
        public static readonly Vector2 SPEAR_HORIZONTAL_ATTACK_POSITION_LEFT_START = new Vector2(-24.0f, 144.0f);
        public static readonly Vector2 SPEAR_HORIZONTAL_ATTACK_POSITION_LEFT_END   = new Vector2( 88.0f, 144.0f);
        public static readonly Vector2 SPEAR_HORIZONTAL_ATTACK_POSITION_RIGHT_START= new Vector2(344.0f, 144.0f);
        public static readonly Vector2 SPEAR_HORIZONTAL_ATTACK_POSITION_RIGHT_END  = new Vector2(232.0f, 144.0f);
        /// <summary>
        /// Vertical spear strike heights. StateFinalFormSpears pairs them with the target's X at
        /// the moment it enters.
        /// </summary>
        public static readonly float SPEAR_VERTICAL_ATTACK_POSITION_START_Y = 48.0f;
        public static readonly float SPEAR_VERTICAL_ATTACK_POSITION_END_Y   = 104.0f;

        /// <summary>
        /// Angles in degrees for the three swords. Screen Y points down and the sine of each angle
        /// is positive, so 90 goes straight down and the other two fan 22.5 degrees to either side.
        /// </summary>
        private static readonly float[] SWORD_ANGLES = { 67.5f, 90, 112.5f };
        /// <summary>
        /// Distance out from the hand's spawn anchor, along each sword's direction, at which the
        /// sword appears.
        /// </summary>
        private static readonly float SWORD_SPAWN_OFFSET = 64;

        /// <summary>
        /// Five four-color palettes handed to the backdash trail's PaletteTrailFilter in Init.
        /// </summary>
        private static readonly Color[][] BACKDASH_TRAIL_PALETTES =
        {
            new Color[]{new Color(254, 39, 0), new Color(254, 39, 0), new Color(254, 174, 0), new Color(238, 238, 0) },
            new Color[]{new Color(254, 39, 0), new Color(254, 39, 0), new Color(254, 174, 0), new Color(238, 238, 0) },
            new Color[]{new Color(254, 39, 0), new Color(254, 39, 0), new Color(254, 174, 0), new Color(238, 238, 0) },
            new Color[]{new Color(190, 15, 0), new Color(246, 0, 0), new Color(254, 39, 0), new Color(254, 174, 0) },
            new Color[]{new Color(0, 0, 0), new Color(190, 15, 0), new Color(246, 0, 0), new Color(246, 0, 0) }
        };

        /// <summary>
        /// Palette flash with a 0.03 interval and seven color sets, started on entering
        /// StateBackdash.
        /// </summary>
        public static readonly PaletteFlashAnimation BACKDASH_START = new PaletteFlashAnimation(0.03f,
            new Color[]{new Color(190, 15, 0), new Color(254, 39, 158), new Color(254, 174, 206), new Color(238, 238, 238)},
            new Color[]{new Color(254, 39, 158), new Color(254, 39, 158), new Color(254, 174, 206), new Color(238, 238, 238)},
            new Color[]{new Color(190, 15, 0), new Color(246, 0, 87), new Color(254, 39, 158), new Color(254, 174, 206)},
            new Color[]{},
            new Color[]{new Color(190, 15, 0), new Color(254, 39, 158), new Color(254, 174, 206), new Color(238, 238, 238)},
            new Color[]{new Color(254, 39, 158), new Color(254, 39, 158), new Color(254, 174, 206), new Color(238, 238, 238)},
            new Color[]{new Color(190, 15, 0), new Color(246, 0, 87), new Color(254, 39, 158), new Color(254, 174, 206)}
            );

        /// <summary>
        /// Sets AI tuning before Init runs. AIPostMoveWaitDuration takes AIThinkDelay's value, and
        /// StateWaitBeforeAttack later samples it.
        /// </summary>
        public RavenousBoss()
        {
            // The trail's interval reuses the base class's BOSS_DEATH_BLINK_INTERVAL.
            _trailBackdash = new Trail(5, BOSS_DEATH_BLINK_INTERVAL, 1, false);

            AIAttackChanceWait              = 1f;
            AIReactionChangeGuardChance     = 1f;
            AIPostMoveWaitDuration          = AIThinkDelay;
        }

        #region Lifecycle
        /// <summary>
        /// Prepares the projectile pools, AI stats, trail filter and wall-attach curve follower.
        /// Per-fight state is set in Reset.
        /// </summary>
        public override void Init()
        {
            base.Init();

            _hasShield = true;

            // The pool size equals one air-throw fan, which spawns DiveThrowProjectileCount blades
            // in a single event.
            GameObjectPoolManager.Singleton.AddPool(BLADE_PROJECTILE_PATH, DiveThrowProjectileCount);
            foreach(var path in SWORD_PROJECTILE_PATHS)
            {
                GameObjectPoolManager.Singleton.AddPool(path, 2);
            }

            // Squire targets always take low attacks, guard changes wait a fixed 0.01 seconds, and
            // turning to face the target has no delay.
            _aiStats.SquireTargetAttackStyle = SquireAttackStyle.AlwaysAttackLow;
            _aiStats.ChangeGuardDelay.Min = 0.01f;
            _aiStats.ChangeGuardDelay.Max = 0.01f;

            _aiStats.BackdashImpulse = ParisMath.ToVector3(BackdashImpulse);
            _aiStats.FaceTargetDelay = 0.0f;

            // The trail filter needs the game context's palette shader, so it is built only
            // outside the editor. Render likewise skips the trail in the editor.
            if(!ContextManager.Singleton.EditorMode)
            {
                var backdashTrailFilter = new PaletteTrailFilter(GameContextManager.Singleton.PaletteFlashShader, BACKDASH_TRAIL_PALETTES);
                _trailBackdash.Init(Animator, backdashTrailFilter);
            }

            GameObjectPoolManager.Singleton.AddPool("FX\\PuffVFX", 4);

            // Wall Attach xurve
            _wallAttachCurveFollower = new CurveFollower(this, WallAttachCurveX, WallAttachCurveY);
        }


        /// <summary>
        /// Adds every RavenousStates handler after the base states, in the same order as the enum
        /// values.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateIdleBeginningPhase2));
            _fsm.AddState(new FSM.State(StateThrowWeapon));

            _fsm.AddState(new FSM.State(StateDiveMoveToPosition));
            _fsm.AddState(new FSM.State(StateDiveAttachedWait));
            _fsm.AddState(new FSM.State(StateDiveAirThrow));
            _fsm.AddState(new FSM.State(StateDiveToPlayer));
            _fsm.AddState(new FSM.State(StateDiveToOtherSide));
            _fsm.AddState(new FSM.State(StateDiveToOtherSideWait));

            _fsm.AddState(new FSM.State(StateFinalFormTransform1));
            _fsm.AddState(new FSM.State(StateFinalFormTransform2));
            _fsm.AddState(new FSM.State(StateFinalFormTransform3));
            _fsm.AddState(new FSM.State(StateFinalFormIntro));
            _fsm.AddState(new FSM.State(StateFinalFormPauseSelectAttack));

            _fsm.AddState(new FSM.State(StateFinalFormHammersMoveToPosition));
            _fsm.AddState(new FSM.State(StateFinalFormHammersFalling));
            _fsm.AddState(new FSM.State(StateFinalFormHammersFallingWait));
            _fsm.AddState(new FSM.State(StateFinalFormHammersFallingBackUp));

            _fsm.AddState(new FSM.State(StateFinalFormSwordsMoveInPosition));
            _fsm.AddState(new FSM.State(StateFinalFormSwordsPreAttackWait));
            _fsm.AddState(new FSM.State(StateFinalFormSwordsAttack));
            _fsm.AddState(new FSM.State(StateFinalFormSwordsPostAttackWait));
            _fsm.AddState(new FSM.State(StateFinalFormSwordsFinished));

            _fsm.AddState(new FSM.State(StateFinalFormSpears));
            _fsm.AddState(new FSM.State(StateFinalFormSpearsFinished));

            _fsm.AddState(new FSM.State(StateEndingWaitDeathEnd));
            _fsm.AddState(new FSM.State(StateEndingVictory));
            _fsm.AddState(new FSM.State(StateEndingRefillEnergy));
            _fsm.AddState(new FSM.State(StateEndingWeaponAppear));
            _fsm.AddState(new FSM.State(StateEndingWeaponDrop));
            _fsm.AddState(new FSM.State(StateEndingHorsemanMusic));
            _fsm.AddState(new FSM.State(StateEndingHorsemanAppears));
            _fsm.AddState(new FSM.State(StateEndingHorsemanTalks));
            _fsm.AddState(new FSM.State(StateEndingHorsemanWaits));
            _fsm.AddState(new FSM.State(StateEndingHorsemanLeaves));
            _fsm.AddState(new FSM.State(StateEndingPlayerChoice));
            _fsm.AddState(new FSM.State(StateEndingPlayerChoiceFinalize));

            _fsm.AddState(new FSM.State(StateEndingSpeedrunTournament));
        }

        /// <summary>
        /// Phase and sub-phase are reset before base.Reset, so the base reset already sees phase 1.
        /// The final-form parts are looked up and hidden again on every reset.
        /// </summary>
        public override void Reset()
        {
            _hasShield          = true;

            _phase              = RavenousBossPhase.Phase1;
            _subPhase           = 0;

            base.Reset();

            // Backdash is allowed again and the trail is cleared, so no tail survives the reset.
            _canBackdash = true;
            _trailBackdash.Reset();
            _attackState = AttackStates.Idle;

            _wasHurt = false;
            _shieldHeight       = ShieldHeight.High;
            _lastValidTarget    = null;

            // All melee counters restart, so the first unblockable again needs the full threshold.
            _timeSinceLastAttack = 0.0f;
            _attackCount = 0;
            _consecutiveAttacksToMake = 0;

            if(!ContextManager.Singleton.EditorMode)
            {
                // Lookups use fixed object names. Each part must exist in the scene under that
                // name and type, since the casts and the Active writes below use the results
                // directly.
                _handLeft         = (RavenousHand)Scene.GetGameObject2dByName("RavenousHand_Left");
                _handRight        = (RavenousHand)Scene.GetGameObject2dByName("RavenousHand_Right");
                _head             = (RavenousHead)Scene.GetGameObject2dByName("RavenousHead");
                // Hammers are found by type, so their list order follows the scene. The hammer
                // falls use this order.
                _hammers          = new List<RavenousHammer>(Scene.GetGameObjectsOfType<RavenousHammer>());
                _spearLeft        = (RavenousSpear)Scene.GetGameObject2dByName("RavenousSpear_Left");
                _spearRight       = (RavenousSpear)Scene.GetGameObject2dByName("RavenousSpear_Right");
                _horseman         = Scene2d.Active.GetGameObjectsOfType<Horseman>().FirstOrDefault();

                _handLeft.Active   = false;
                _handRight.Active  = false;
                _head.Active       = false;
                // Hammers start stacked on the head and stay inactive until
                // StateFinalFormTransform3 switches them on.
                foreach(var h in _hammers)
                {
                    h.Position  = _head.Position;
                    h.Active    = false;
                }
                _spearLeft.Active  = false;
                _spearRight.Active = false;
            }

            PlayAnimation(GetIdleAnimName());
            // Outside the editor every fight opens in the intro state. OnIntroEnd then enables
            // thinking and switches to Idle.
            if (!GameContextManager.Singleton.EditorMode)
            {
                _fsm.SetState(EnemyBossStates.Intro);
            }
        }

        /// <summary>
        /// The trail ticks every frame, even when it is not active, so a stopped trail's extra time
        /// keeps running down.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _trailBackdash.Tick(deltaTime);
        }

        /// <summary>
        /// The trail is drawn before the body, at TrailPriority's priority, and only when the
        /// animator would render.
        /// </summary>
        public override void Render()
        {
            if (ShouldRenderAnimator && !ContextManager.Singleton.EditorMode)
            {
                _trailBackdash.Render(TrailPriority.GetRenderPriority());
            }

            base.Render();
        }
        #endregion


        #region Preference Score


        /// <summary>
        /// ChangeGuard is strongly preferred (5) right after a hit and avoided (-9) otherwise.
        /// Backdash always scores -9; this class enters it directly from the dodge roll in
        /// StateWaitBeforeAttack.
        /// </summary>
        protected override int GetPreferenceScore(AIOperator oper)
        {
            switch (oper)
            {
                case AIOperator.ChangeGuard:
                    return _wasHurt ? 5 : -9;
                case AIOperator.Backdash:
                    return -9;
            }
            return base.GetPreferenceScore(oper);
        }

        #endregion


        #region Attacks

        /// <summary>
        /// Puts the melee attack into anticipation and resets the mirrored pushback.
        /// </summary>
        protected void StartAttack(string attackAnim)
        {
            _attackState = AttackStates.Anticipation;

            _pushback.ResetMirroredPushback();
        }

        protected void DoneAttack()
        {
            if (_attackState != AttackStates.Idle)
            {
                _attackState = AttackStates.Idle;
            }
        }

        /// <summary>
        /// A Squire target always gets a low attack. A Paladin gets a high attack while crouching
        /// and a low one while standing. With neither, the current guard height decides: low stays
        /// low, anything else becomes high.
        /// </summary>
        protected override ShieldHeight SelectAttackHeight()
        {
            if (_target != null)
            {
                if (_target is Squire)
                {
                    return ShieldHeight.Low;
                }
                if (_target is Paladin)
                {
                    if (((Paladin)_target).IsCrouching)
                        return ShieldHeight.High;
                    else return ShieldHeight.Low;
                }
            }

            if (_shieldHeight == ShieldHeight.Low)
                return ShieldHeight.Low;

            return ShieldHeight.High;
        }

        /// <summary>
        /// In the final form the body reports no attack boxes, and the next method reports no
        /// vulnerability boxes either.
        /// </summary>
        public override int GetAttackBoxCount()
        {
            if(_phase == RavenousBossPhase.FinalForm) return 0;
            return base.GetAttackBoxCount();
        }

        public override int GetVulnerabilityBoxCount()
        {
            if (_phase == RavenousBossPhase.FinalForm) return 0;
            return base.GetVulnerabilityBoxCount();
        }

        /// <summary>
        /// Handles two animation events. EndAttack puts the attack state into Attack. Throw spawns
        /// blades, but only while in ThrowWeapon or DiveAirThrow.
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            if (messageName == "EndAttack")
            {
                if (_attackState == AttackStates.Anticipation)
                    _attackState = AttackStates.Attack;
                else
                {
                    _attackState = AttackStates.Attack;
                }
            }
            else if (messageName == "Throw")
            {
                //throw sword
                if (_fsm.IsInState(RavenousStates.ThrowWeapon))
                {
                    // The spawn point stays at the body position when the animation has no
                    // SpawnPosition anchor.
                    Vector2 offset = Position2D;
                    Animator.TryGetAnchorPointByName("SpawnPosition", ref offset);
                    // Blades go toward the facing side, so the FaceTarget call on entering
                    // ThrowWeapon decides between left and right.
                    float direction = IsFacingRight ? 1.0f : -1.0f;

                    float diffX = Math.Abs(Position.X - _target.Position.X);
                    // a is the elevation angle to the target, from |dy| / |dx|. For dx 100 and dy
                    // 60 it is about 31 degrees, which selects the 45-degree throw. A target
                    // straight above gives infinity or NaN, and both end in the straight-up
                    // branch.
                    float a = (float)Math.Atan(Math.Abs(Position.Y - _target.Position.Y) / diffX);

                    var projectile = (Projectile)GameObjectPoolManager.Singleton.SpawnObject(BLADE_PROJECTILE_PATH, ParisMath.ToVector3(offset));

                    Vector3 throwDir = Vector3.Zero;

                    // Below 22.5 degrees the blade flies flat in the facing direction. Negative Y
                    // is up, so the other two branches aim upward and never downward.
                    if (a < MathHelper.ToRadians(22.5f))
                    {
                        throwDir.X = direction;
                    }

                    //45 degrees up?
                    else if (a < MathHelper.ToRadians(67.5f))
                    {
                        float x = (float)Math.Cos(MathHelper.PiOver4);
                        float y = (float)Math.Sin(MathHelper.PiOver4);

                        throwDir.X = direction * x;
                        throwDir.Y = -y;
                    }
                    else
                    {
                        throwDir.Y = -1f;
                    }

                    // Blade velocity is ProjectileSpeed along a unit direction: 350 when flat, or
                    // about 247 on each axis at 45 degrees.
                    projectile.Throw(Vector3.Zero, Vector3.Zero, throwDir * ProjectileSpeed);
                }

                // Airthrow
                if (_fsm.IsInState(RavenousStates.DiveAirThrow))
                {
                    Vector2 offset = Position2D;
                    Animator.TryGetAnchorPointByName("SpawnPosition", ref offset);

                    // Spreads the blades evenly over a quarter turn. With 5 blades the step is
                    // pi/8, or 22.5 degrees, giving 0, 22.5, 45, 67.5 and 90 degrees, from flat to
                    // straight down since Y is positive.
                    float dif       = DiveThrowProjectileCount > 0 ? MathHelper.PiOver2 / (DiveThrowProjectileCount - 1) : 0;
                    float a         = 0;
                    float direction = IsFacingRight ? 1 : -1;
                    var   throwDir  = Vector3.Zero;

                    for (int i = 0; i < DiveThrowProjectileCount; i++)
                    {
                        var projectile = (Projectile)GameObjectPoolManager.Singleton.SpawnObject(BLADE_PROJECTILE_PATH, ParisMath.ToVector3(offset));
                        float x = (float)Math.Cos(a);
                        float y = (float)Math.Sin(a);

                        throwDir.X = direction * x;
                        throwDir.Y = y;

                        projectile.Throw(Vector3.Zero, Vector3.Zero, throwDir * ProjectileSpeed);
                        // Each blade copies the boss's flip and is rotated to its own angle, so
                        // the sprite lines up with its path.
                        projectile.HorizontalFlipped = HorizontalFlipped;
                        projectile.Animator.Rotation = a;

                        a += dif;
                    }
                }
            }
        }
        /// <summary>
        /// An unblockable attack clears the block flag and restarts the count toward the next
        /// unblockable. Every other attack makes the weapon blockable again.
        /// </summary>
        protected override void OnAttackStart(AttackStats attack)
        {
            base.OnAttackStart(attack);

            StartAttack(_selectedAttack.Anim);

            // Matched by animation name, the same string GetAttackAnim returns for the
            // unblockable.
            if (attack.Anim == "Unblockableattack")
            {
                _weaponDamageInfo.CanBeBlocked = false;
                _attackCount = 0;
            }
            else
            {
                _weaponDamageInfo.CanBeBlocked = true;
            }
        }


        #endregion


        /// <summary>
        /// In the final form the hurt flash also runs on the head and both hands.
        /// </summary>
        public override void StartHurtPaletteFlash()
        {
            base.StartHurtPaletteFlash();
            if(_phase == RavenousBossPhase.FinalForm)
            {
                if(_head != null)       _head.StartHurtPaletteFlash();
                if(_handLeft != null)   _handLeft.StartHurtPaletteFlash();
                if(_handRight != null)  _handRight.StartHurtPaletteFlash();
            }
        }


        /// <summary>
        /// _wasHurt records only hits that the base accepted, and GetPreferenceScore reads it.
        /// </summary>
        public override bool Hurt(DamageInfo damageInfo)
        {
            if (base.Hurt(damageInfo))
            {
                _wasHurt = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Up attack wins when the boss is grounded and the target is more than 48 units higher
        /// (smaller Y). Otherwise an unblockable is used once no combo hits remain and _attackCount
        /// has reached the threshold, for example 3 after three single attacks or backdashes.
        /// Failing both, the height picks High or Low.
        /// </summary>
        public override string GetAttackAnim(ShieldHeight attackHeight)
        {
            if (_target != null && _target.Position.Y - Position.Y < -48.0f && IsOnGround)
            {
                return "Upattack";
            }
            if (_consecutiveAttacksToMake <= 0 && _attackCount >= UnblockableAttackCountThreshold)
            {
                return "Unblockableattack";
            }
            if (attackHeight == ShieldHeight.High)
            {
                return "Highattack";
            }
            else
            {
                return "Lowattack";
            }
        }

        public override string GetIdleAnimName()
        {
            if (_shieldHeight == ShieldHeight.High)
                return "Idle";
            else return "Idlelow";
        }

        /// <summary>
        /// Direct damage can cross the final threshold outside any idle state, so the switch is
        /// checked here and starts the transformation on the same hit.
        /// </summary>
        public override void HurtDirect(int damage)
        {
            base.HurtDirect(damage);
            if (UpdatePhaseFinalForm())
            {
                _fsm.ChangeState(RavenousStates.FinalFormTransform1);
            }
        }

        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();
            // Thinking is enabled only once the intro has finished.
            _canThink = true;
            _fsm.ChangeState(CharacterStates.Idle);
        }

        // Land called from DiveToPlayer & DiveToOtherSide
        private void Land()
        {
            // Restores gravity on Y, keeps only the horizontal speed and resets the Y speed cap,
            // undoing the vertical movement settings of a dive or backdash before returning to
            // Idle.
            BodyComponent.Displacement.Acceleration = ParisMath.WithY(BodyComponent.Displacement.Acceleration, PlayerSettings.GRAVITY_ACCEL.Y);
            BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed * Vector3.UnitX;
            BodyComponent.Displacement.MaxSpeed = ParisMath.WithY(BodyComponent.Displacement.MaxSpeed, PlayerSettings.GRAVITY_MAX.Y);

            AudioManager.Singleton.PlaySound(LandSound);
            if (_attackState != AttackStates.Idle)
            {
                DoneAttack();
            }
            _fsm.ChangeState(CharacterStates.Idle);
        }


        /// <summary>
        /// Refreshes _target, falling back to the last non-null target so the later states can read
        /// its position.
        /// </summary>
        private void UpdateTarget()
        {
            _target = GetTarget();
            if (_target != null)
            {
                _lastValidTarget = _target;
            }
            else
            {
                _target = _lastValidTarget;
            }
        }

        /// <summary>
        /// Advances one phase when the HP ratio falls to the current threshold. In the final form
        /// it checks only after a full attack cycle. Phase 1 at a 0.45 ratio becomes phase 2. A
        /// final form at zero past sub-phase 4 stays FinalForm through the Count clamp and restarts
        /// _subPhase at 0.
        /// </summary>
        private void UpdatePhase()
        {
            if (_phase == RavenousBossPhase.Phase1 || _phase == RavenousBossPhase.Phase2 ||
                (_phase == RavenousBossPhase.FinalForm && _subPhase >= SubPhaseCountFinalForm))
            {
                // The phase cast to int indexes the threshold table, so FinalForm reads index 2.
                bool changePhase = HPRatio <= PHASE_CHANGE_HP_RATIO_THRESHOLD[(int)_phase];
                if (changePhase)
                {
                    _phase = (RavenousBossPhase)((int)_phase + 1);
                    if ((int)_phase >= (int)RavenousBossPhase.Count)
                    {
                        _phase = RavenousBossPhase.FinalForm;
                    }
                    _subPhase = 0;
                }
            }
        }


        /// <summary>
        /// Same advancement as UpdatePhase, limited to phases 1 and 2. It returns true only on the
        /// call that enters FinalForm, so HurtDirect starts the transformation once.
        /// </summary>
        private bool UpdatePhaseFinalForm()
        {
            var previousPhase = _phase;

            if (_phase == RavenousBossPhase.Phase1 || _phase == RavenousBossPhase.Phase2)
            {
                bool changePhase = HPRatio <= PHASE_CHANGE_HP_RATIO_THRESHOLD[(int)_phase];
                if (changePhase)
                {
                    _phase = (RavenousBossPhase)((int)_phase + 1);
                    if ((int)_phase >= (int)RavenousBossPhase.Count)
                    {
                        _phase = RavenousBossPhase.FinalForm;
                    }
                    _subPhase = 0;
                }
            }

            return previousPhase != RavenousBossPhase.FinalForm && _phase == RavenousBossPhase.FinalForm;
        }

        /// <summary>
        /// Runs when the final-form pause ends. Outside the final form it only updates phase and
        /// sub-phase. In the final form, sub-phases 1 to 4 pick hammers, spears, swords and spears.
        /// If CanDoBehavior fails nothing changes, and the pause state calls again on the next
        /// update because its timer stays at or below zero.
        /// </summary>
        private void SelectAttack()
        {
            if (!CanDoBehavior())
            {
                return;
            }

            // Any leftover combo count is dropped before the next choice.
            _consecutiveAttacksToMake = 0;

            UpdatePhase();
            
            _subPhase++;

            if (_phase != RavenousBossPhase.FinalForm)
            {
                return;
            }
            else
            {
                // _subPhase has already been incremented, so a value of 5 means the cycle is
                // complete and it starts over with hammers.
                if (_subPhase > SubPhaseCountFinalForm) _subPhase = 1;
                
                switch(_subPhase)
                {
                    case 1: _fsm.ChangeState(RavenousStates.FinalFormHammersMoveToPosition); break;
                    case 2: _fsm.ChangeState(RavenousStates.FinalFormSpears); break;
                    case 3: _fsm.ChangeState(RavenousStates.FinalFormSwordsMoveInPosition); break;
                    case 4: _fsm.ChangeState(RavenousStates.FinalFormSpears); break;
                }
            }
        }


        /// <summary>
        /// A coin flip first picks an air throw, unless the previous choice was an air throw, so
        /// this method never picks two air throws in a row. Otherwise the weights decide. With the
        /// default weights 0 and 1 the player-dive chance is 0 / 1, so the boss dives to the other
        /// side, and it does the same when both weights are 0.
        /// </summary>
        private void SelectDiveAttack()
        {
            if (ParisMath.GetRandom(BehaviorRandomizer) < 0.5 && _stateAfterAttachedToWall != RavenousStates.DiveAirThrow)
            {
                _stateAfterAttachedToWall = RavenousStates.DiveAirThrow;
                return;
            }

            float totalWeight = DiveOtherSideWeight + DiveToPlayerWeight;
            // An int divided by the float total gives a float ratio, so the weights act as
            // fractions rather than truncating.
            if (totalWeight > 0 && ParisMath.GetRandom(BehaviorRandomizer) < DiveToPlayerWeight / totalWeight)
                _stateAfterAttachedToWall = RavenousStates.DiveToPlayer;
            else
                _stateAfterAttachedToWall = RavenousStates.DiveToOtherSide;
        }


        /// <summary>
        /// Starts an instant white fade-out only when no flash is running. Repeated calls just
        /// refresh the timer to 0.05 seconds.
        /// </summary>
        internal void StartFlashing()
        {
            if(_flashTimer <= 0)
            {
                ContextManager.Singleton.RequestFadeOut(0, Color.White);
            }
            _flashTimer = FLASH_DURATION;
        }

        /// <summary>
        /// Cancels the fade instantly and clears the timer.
        /// </summary>
        internal void StopFlashing()
        {
            ContextManager.Singleton.RequestFadeIn(0);
            _flashTimer = 0;
        }


        /// <summary>
        /// In the final form every enemy other than the boss and the horseman is killed or
        /// deactivated, depending on kill. Projectiles are deactivated in every phase.
        /// </summary>
        protected override void CleanupSpawnedAssets(bool kill)
        {
            if(_phase == RavenousBossPhase.FinalForm)
            {
                // Destroy all enemies but self during the final form.
                foreach (var e in Scene2d.Active.GetGameObjectsOfType<Enemy>())
                {
                    if (e != this && e != _horseman)
                    {
                        if (kill) e.Kill();
                        else e.Active = false;
                    }
                }
            }

            // Destroy all projectiles in both phases.
            foreach (var p in Scene2d.Active.GetGameObjectsOfType<Projectile>())
            {
                p.Active = false;
            }
        }

        /// <summary>
        /// Each entry re-checks the phase first. Phase 2 arriving from MoveToPosition switches to
        /// the phase-2 idle, the final form starts the transformation, and a combo in progress goes
        /// straight back to MoveToPosition. These branches return before base.StateIdle runs.
        /// </summary>
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                {
                    UpdatePhase();

                    // Phase 2 is caught here only when idle follows the approach state. The end of
                    // StateThrowWeapon also leads into the phase-2 idle.
                    if (_phase == RavenousBossPhase.Phase2 && _fsm.PreviousState == (byte)EnemyStates.MoveToPosition)
                    {
                        _fsm.ChangeState(RavenousStates.IdleBeginningPhase2);
                        return;
                    }
                    if (_phase == RavenousBossPhase.FinalForm)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormTransform1);
                        return;
                    }

                    // A combo in progress skips thinking and heads back to approach for its next
                    // hit.
                    if (_consecutiveAttacksToMake > 0)
                    {
                        _fsm.ChangeState(EnemyStates.MoveToPosition);
                        return;
                    }
                }
                break;

                case FSM.StateStep.UPDATE:
                {
                    UpdateTarget();
                    // Time spent idle counts toward the throw or dive trigger checked in
                    // StateMoveToPosition.
                    _timeSinceLastAttack += deltaTime;
                }
                break;

                case FSM.StateStep.EXIT:
                {
                    // A hit keeps ChangeGuard preferred until the next exit from an idle state.
                    _wasHurt = false;
                }
                break;
            }

            base.StateIdle(stateStep, deltaTime);
        }




        /// <summary>
        /// Phase-2 replacement for idle. It tracks and faces the target like a base idle, but when
        /// the think timer runs out it always picks a dive. It never calls the base idle handler.
        /// </summary>
        private void StateIdleBeginningPhase2(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    // Checked on entry so that a final-form threshold crossed during a throw or
                    // dive starts the transformation.
                    UpdatePhase();

                    if (_phase == RavenousBossPhase.FinalForm)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormTransform1);
                        return;
                    }

                    // Right after this, multiplying MaxSpeed by Vector3.Up keeps only the Y cap,
                    // which stops horizontal drift but still allows vertical movement.
                    PlayAnimation(GetIdleAnimName());

                    //allow to move up
                    BodyComponent.Displacement.MaxSpeed *= Vector3.Up;

                    _faceTargetTimer    = _aiStats.FaceTargetDelay;
                    // The first think delay is drawn at random from the AIThinkDelay range.
                    _thinkTimer         = AIThinkDelay.GetRandomFloat(BehaviorRandomizer);
                    break;

                case FSM.StateStep.UPDATE:
                    UpdateTarget();
                    _timeSinceLastAttack += deltaTime;

                    if (_isHurt)
                    {
                        return;
                    }

                    if (React())
                    {
                        return;
                    }

                    // Re-reads the target without the last-target fallback, so _target can be null
                    // here, and thinking then waits.
                    _target         = GetTarget();
                    _faceTargetTimer -= deltaTime;
                    if (_faceTargetTimer <= 0)
                    {
                        FaceTarget();
                    }

                    CheckCombatSlots();

                    _thinkTimer -= deltaTime;

                    if (_thinkTimer <= 0 && _target != null)
                    {
                        // When targets must be detected first, a failed detection adds 0.5 seconds
                        // before the next try.
                        if (_thinkOnlyIfTargetDetected && !_isTargetDetected)
                        {
                            _thinkTimer += 0.5f;

                            // Check if we can detect the target.
                            DetectTarget();
                        }
                        if (_thinkOnlyIfTargetDetected && !_isTargetDetected)
                        {
                            return;
                        }

                        // SelectDiveAttack sets what follows the wall wait before the jump to the
                        // wall starts.
                        SelectDiveAttack();
                        _fsm.ChangeState(RavenousStates.DiveMoveToPosition);
                        return;
                    }
                    break;

                case FSM.StateStep.EXIT:
                    _wasHurt = false;
                    break;
            }
        }


        /// <summary>
        /// Re-selects the primary attack every 0.5 seconds while closing in. Once more than
        /// ThrowWeaponDelayFromLastAttack seconds pass without an attack, it breaks off the
        /// approach for a throw in phase 1 or a dive later; the clock carries over from idle time.
        /// </summary>
        protected override void StateMoveToPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _stateTimer = ATTACK_UPDATE_TIME;
                    // StateAttack's exit decrement leaves -1 after a single attack, and clamping
                    // here lets the combo tests start from 0.
                    if (_consecutiveAttacksToMake < 0) _consecutiveAttacksToMake = 0;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        // Re-chosen from the current guard height, after which the 0.5 second
                        // timer restarts.
                        _selectedAttack = GetPrimaryAttack(_shieldHeight);
                        _stateTimer = ATTACK_UPDATE_TIME;
                    }

                    _timeSinceLastAttack += deltaTime;
                    if (_timeSinceLastAttack > ThrowWeaponDelayFromLastAttack)
                    {
                        if (_phase == RavenousBossPhase.Phase1)
                            _fsm.ChangeState(RavenousStates.ThrowWeapon);
                        else 
                        {
                            SelectDiveAttack();
                            _fsm.ChangeState(RavenousStates.DiveMoveToPosition);
                        }

                        return;
                    }
                    break;
            }

            base.StateMoveToPosition(stateStep, deltaTime);
        }
        /// <summary>
        /// The base runs first so that its ENTER sets _localTimer, which is then divided by the
        /// play speed: at speed 2, a 0.6 second timer becomes 0.3. Combo hits do not count toward
        /// the unblockable; only attacks started with no combo pending do.
        /// </summary>
        protected override void StateAttack(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateAttack(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    if(_consecutiveAttacksToMake <= 0) _attackCount++;

                    _localTimer /= Animator.PlaySpeed;
                    _timeSinceLastAttack = 0.0f;
                    break;

                case FSM.StateStep.EXIT:
                    // Runs after every attack, combo or not, so a 3-hit combo counts 3, 2, 1, 0.
                    _consecutiveAttacksToMake--;
                    break;
            }
        }
        /// <summary>
        /// Waits a random AIPostMoveWaitDuration while facing the target, then makes one random
        /// roll and picks a guard height and attack. A reachable attack, or an up attack, becomes a
        /// combo, backdash or unblockable by phase weights. An unreachable one becomes a throw in
        /// phase 1 or a dive later. The base handler is not called.
        /// </summary>
        protected override void StateWaitBeforeAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    // Keeping only the vertical speed cap holds the boss still horizontally while
                    // it waits.
                    BodyComponent.Displacement.MaxSpeed *= Vector3.Up;
                    PlayAnimation(GetIdleAnimName());

                    // Wait length comes from AIPostMoveWaitDuration, which the constructor set to
                    // AIThinkDelay.
                    _localTimer = AIPostMoveWaitDuration.GetRandomFloat(BehaviorRandomizer);
                    break;

                case FSM.StateStep.UPDATE:
                    if (_isHurt)
                    {
                        break;
                    }

                    if (React())
                    {
                        return;
                    }

                    UpdateTarget();

                    FaceTarget();

                    _changeGuardTimer -= deltaTime;
                    _backstepTimer -= deltaTime;
                    _localTimer -= deltaTime;

                    if (_localTimer <= 0)
                    {
                        // One roll serves both phases' weight tests.
                        float r = (float)ParisMath.GetRandom(BehaviorRandomizer);

                        _shieldHeight = SelectAttackHeight();
                        _selectedAttack = GetWeaponAttack(_shieldHeight);

                        // An up attack goes ahead even when the reach test fails.
                        if (CanAttackReachTarget(_selectedAttack) || _selectedAttack.Anim == "Upattack")
                        {
                            // Decide here if rm shd throw a weapon or do melee attacks
                            if (_phase == RavenousBossPhase.Phase1)
                            {
                                // In phase 1 a selected unblockable goes to MoveToPosition without
                                // a combo count.
                                if (_selectedAttack.Anim == "Unblockableattack")
                                {
                                    _fsm.ChangeState(EnemyStates.MoveToPosition);
                                    return;
                                }

                                // With the default weights 5 and 2, an r below 5/7 (about 0.71)
                                // starts a combo of ConsecutiveAttacks hits, and anything higher
                                // is a backdash.
                                float weightAttack = CombatActionWeightAttackPhase1 + CombatActionWeightDodgePhase1;
                                if (r < CombatActionWeightAttackPhase1 / weightAttack)
                                {
                                    _consecutiveAttacksToMake = ConsecutiveAttacks;
                                    _fsm.ChangeState(EnemyStates.MoveToPosition);
                                    return;
                                }
                                //else dodge
                                else
                                {
                                    _fsm.ChangeState(EnemyStates.Backdash);
                                    return;
                                }
                            }
                            // Phase 2
                            else
                            {
                                // With the default weights 3 and 1, an r below 0.75 starts a combo
                                // with the unblockable count cleared. Otherwise _attackCount is
                                // set to the threshold with no combo, so GetAttackAnim's
                                // unblockable test passes.
                                float weightAttack = CombatActionWeightAttackPhase2 + CombatActionWeightUnblockableAttack;
                                // attack & continue
                                if (r < CombatActionWeightAttackPhase2 / weightAttack)
                                {
                                    _consecutiveAttacksToMake = ConsecutiveAttacks;
                                    _attackCount = 0;
                                    _fsm.ChangeState(EnemyStates.MoveToPosition);
                                    return;
                                }
                                else // Unblockable
                                {
                                    _consecutiveAttacksToMake = 0;
                                    _attackCount = UnblockableAttackCountThreshold;
                                    _fsm.ChangeState(EnemyStates.MoveToPosition);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (_phase == RavenousBossPhase.Phase1)
                            {
                                _fsm.ChangeState(RavenousStates.ThrowWeapon);
                            }
                            else
                            {
                                SelectDiveAttack();
                                _fsm.ChangeState(RavenousStates.DiveMoveToPosition);
                            }
                            return;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// A backdash counts toward the unblockable threshold and ends any combo. The boss cannot
        /// be hurt for the first 0.3 seconds, and EXIT restores that flag in case the state ends
        /// sooner.
        /// </summary>
        protected override void StateBackdash(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _attackCount++;
                    _consecutiveAttacksToMake = 0;

                    CanBeHurt = false;
                    PlayAnimation("Backdash");
                    AudioManager.Singleton.PlaySound(BackdashSound);
                    _trailBackdash.Start();
                    PaletteFlashEffect.Start(BACKDASH_START);

                    // Uses the Paladin's backstep impulse, turned by facing, with a horizontal
                    // acceleration of 360 and the player gravity cap.
                    BodyComponent.Displacement.Speed = ParisMath.InvertFacing(PlayerSettings.PALADIN_BACKSTEP_IMPULSE, !IsFacingRight);
                    BodyComponent.Displacement.Acceleration = new Vector3(360.0f, PlayerSettings.GRAVITY_ACCEL.Y, 0);
                    BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                    _localTimer = 0.3f;
                    break;

                case FSM.StateStep.UPDATE:
                    if (_localTimer > 0)
                    {
                        _localTimer -= deltaTime;
                        if (_localTimer <= 0)
                        {
                            CanBeHurt = true;
                            _localTimer = 0.0f;
                        }
                    }

                    //Vertical axis
                    // Done backdashing
                    if (IsOnGround && BodyComponent.PlayfieldCollision.Y < 0)
                    {
                        // Landing is detected by ground contact with a negative Y collision push,
                        // the same test the dives use.
                        Land();
                    }
                    break;

                case FSM.StateStep.EXIT:
                    CanBeHurt = true;
                    _backdashCooldownTimer = AIBackdashCooldown.GetRandomFloat(BehaviorRandomizer);
                    // The trail lingers for 0.1 seconds after the backdash ends.
                    _trailBackdash.Stop(0.1f);
                    break;
            }
        }

        /// <summary>
        /// Throws a random number of blades; each throw is a full Throw animation whose Throw event
        /// spawns one blade. With a count of 3: the first animation ends and the count drops to 2,
        /// idle plays for AttackDelay, then Throw replays. After the third throw the count hits 0
        /// and the boss goes to the phase-2 idle or the normal idle.
        /// </summary>
        protected void StateThrowWeapon(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    UpdateTarget();
                    FaceTarget();

                    _attackCount++;
                    _consecutiveAttacksToMake = 0;

                    // Zeroing the horizontal speed cap makes the boss throw in place.
                    BodyComponent.Displacement.MaxSpeed = ParisMath.WithX(BodyComponent.Displacement.MaxSpeed, 0.0f);
                    PlayAnimation("Throw");

                    // Drawn once on entry. Each finished animation then uses up one throw.
                    _projectileCount = ProjectileCount.GetRandomInt(BehaviorRandomizer);
                    _stateTimer = 0.0f;
                    break;

                case FSM.StateStep.UPDATE:
                    _backstepTimer -= deltaTime;

                    //allowing to repeat the same throw multiple times
                    if(_stateTimer > 0.0f)
                    {
                        _stateTimer -= deltaTime;
                        if(_stateTimer <= 0.0f) PlayAnimation("Throw");
                    }

                    // Repeat throw.
                    if (Animator.Finished)
                    {
                        // The pre-decrement means the count still includes the throw that just
                        // finished.
                        if (--_projectileCount > 0)
                        {
                            PlayAnimation(GetIdleAnimName());
                            _stateTimer = AttackDelay;
                        }
                        else
                        {
                            //phase2
                            if (_phase == RavenousBossPhase.Phase2)
                            {
                                _fsm.ChangeState(RavenousStates.IdleBeginningPhase2);
                            }
                            else _fsm.ChangeState(CharacterStates.Idle);
                        }
                    }
                    break;

                case FSM.StateStep.EXIT:
                    // Resetting the throw clock on exit makes the next throw or dive wait the full
                    // delay again.
                    _timeSinceLastAttack = 0.0f;
                    _projectileCount = 0;
                    break;
            }
        }

        #region Dives
        /// <summary>
        /// Zeroes displacement so that only the curve follower moves the boss, then aims at the
        /// wall anchor nearer the target. A target at X 100 is 87 from the left anchor and 207 from
        /// the right, so the boss goes to the left wall.
        /// </summary>
        protected void StateDiveMoveToPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                {
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    float distToLeftPoint   = Math.Abs(_target.Position.X - WALL_ATTACH_POSITION_LEFT.X);
                    float distToRightPoint  = Math.Abs(_target.Position.X - WALL_ATTACH_POSITION_RIGHT.X);
                    Vector2 targetPos       = (distToLeftPoint < distToRightPoint) ? WALL_ATTACH_POSITION_LEFT : WALL_ATTACH_POSITION_RIGHT;

                    // Faces toward the anchor so the Dive animation points the way the boss moves.
                    HorizontalFlipped   = targetPos.X < Position.X;

                    PlayAnimation("Dive");
                    AudioManager.Singleton.PlaySound(DiveSound);

                    _wallAttachCurveFollower.StartWithSpeed(targetPos, WallAttachCurveSpeed);
                    break;
                }

                // The curve follower advances in POST_UPDATE, and reaching its destination starts
                // the wall wait.
                case FSM.StateStep.POST_UPDATE:
                    _wallAttachCurveFollower.PostTick(deltaTime);

                    // End of wall attach movement
                    if (_wallAttachCurveFollower.HasReachedDestination)
                    {
                        _fsm.ChangeState(RavenousStates.DiveAttachedWait);
                    }
                    break;
            }
        }

        /// <summary>
        /// Faces the arena centre (flipped when X is past 160), shows the wall grab, and waits
        /// WallAttachedWaitDuration before the chosen follow-up.
        /// </summary>
        protected void StateDiveAttachedWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    HorizontalFlipped = ARENA_WIDTH / 2.0f < Position.X;
                    PlayAnimation("Wallgrab");
                    _stateTimer = WallAttachedWaitDuration;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;

                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(_stateAfterAttachedToWall);
                    }
                    break;
            }
        }


        /// <summary>
        /// The Airthrow animation's Throw event fires the blade fan. When the animation finishes,
        /// the boss dives to the other wall.
        /// </summary>
        protected void StateDiveAirThrow(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    PlayAnimation("Airthrow");
                    break;

                case FSM.StateStep.UPDATE:
                    if (Animator.Finished)
                    {
                        _fsm.ChangeState(RavenousStates.DiveToOtherSide);
                    }
                    break;
            }
        }

        /// <summary>
        /// Dives along the straight line to the target with raised body damage and pushback, and
        /// ends through Land on touching ground. EXIT restores the default body damage and resets
        /// the attack clock.
        /// </summary>
        protected void StateDiveToPlayer(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    // For the whole dive, body contact deals DiveAttackDamage with
                    // DiveAttackPushback.
                    _bodyDamageInfo.PushbackImpulse  = DiveAttackPushback;
                    _bodyDamageInfo.Damage           = DiveAttackDamage;

                    UpdateTarget();
                    FaceTarget();
                    // Direction from the boss to the target, normalised. The target was refreshed
                    // just above, with the last known target as fallback.
                    var dir = _target.Position - Position;
                    dir.Normalize();

                    BodyComponent.Displacement.Acceleration = ParisMath.ToVector3(DiveToPlayerAcceleration);
                    BodyComponent.Displacement.Speed = DiveToPlayerInitialSpeed * dir;
                    BodyComponent.Displacement.MaxSpeed = DiveToPlayerMaxSpeed * dir;

                    PlayAnimation("Dive");
                    AudioManager.Singleton.PlaySound(DiveSound);
                    break;

                case FSM.StateStep.UPDATE:
                    if (IsOnGround && BodyComponent.PlayfieldCollision.Y < 0)
                    {
                        Land();
                    }
                    break;

                case FSM.StateStep.EXIT:
                    _bodyDamageInfo.PushbackImpulse   = GameSettings.Singleton.DefaultPushbackImpulse;
                    _bodyDamageInfo.Damage            = BodyDamage;
                    _timeSinceLastAttack = 0.0f;
                    break;
            }
        }

        /// <summary>
        /// A left-facing boss aims at the left anchor and a right-facing one at the right. Each
        /// crossing ends 40 units lower than it began: starting from the wall height of 72,
        /// crossings end at 112, 152 and so on, repeating through the wall wait until a dive
        /// touches ground and Land returns to Idle.
        /// </summary>
        protected void StateDiveToOtherSide(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _bodyDamageInfo.PushbackImpulse  = DiveAttackPushback;
                    _bodyDamageInfo.Damage           = DiveAttackDamage;

                    // HorizontalFlipped, as set on the wall while facing the arena centre, decides
                    // which wall is across.
                    if (HorizontalFlipped)      { _diveOtherSideTargetPosition.X = WALL_ATTACH_POSITION_LEFT.X; }
                    else                        { _diveOtherSideTargetPosition.X = WALL_ATTACH_POSITION_RIGHT.X; }
                    _diveOtherSideTargetPosition.Y = Position.Y + DiveOtherSideHeight;

                    var dir = _diveOtherSideTargetPosition - Position;
                    dir.Normalize();

                    BodyComponent.Displacement.Acceleration = ParisMath.ToVector3(DiveOtherSideAcceleration);
                    BodyComponent.Displacement.Speed = DiveOtherSideInitialSpeed * dir;
                    BodyComponent.Displacement.MaxSpeed = DiveOtherSideMaxSpeed * dir;

                    PlayAnimation("Dive");
                    AudioManager.Singleton.PlaySound(DiveSound);
                    break;

                case FSM.StateStep.UPDATE:
                    if (IsOnGround && BodyComponent.PlayfieldCollision.Y < 0)
                    {
                        Land();
                    }

                    // Pass the target position
                    if ((IsFacingRight && BodyComponent.Position.X >= _diveOtherSideTargetPosition.X) ||
                        (!IsFacingRight && BodyComponent.Position.X <= _diveOtherSideTargetPosition.X))
                    {
                        // Snapping to the exact target before the wall wait keeps each new start
                        // height exact.
                        BodyComponent.Position = _diveOtherSideTargetPosition;
                        _fsm.ChangeState(RavenousStates.DiveAttachedWait);
                    }
                    break;

                case FSM.StateStep.EXIT:
                    _bodyDamageInfo.PushbackImpulse   = GameSettings.Singleton.DefaultPushbackImpulse;
                    _bodyDamageInfo.Damage            = BodyDamage;
                    _timeSinceLastAttack = 0.0f;
                    break;
            }
        }

        /// <summary>
        /// Stops, flips, grabs the wall for DiveOtherSideWait seconds, then goes to the air throw.
        /// </summary>
        protected void StateDiveToOtherSideWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    HorizontalFlipped = !HorizontalFlipped;
                    PlayAnimation("Wallgrab");
                    _stateTimer = DiveOtherSideWait;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;

                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.DiveAirThrow);
                    }
                    break;
            }
        }

        #endregion


        #region Final Form

        /// <summary>
        /// First transformation step: fades to black over FinalFormTransitionIntroPauseDuration and
        /// disables pausing until the intro ends. EXIT cancels the fade instantly; Transform2 then
        /// keeps the screen dark with playfield flashes and a black background.
        /// </summary>
        protected void StateFinalFormTransform1(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _stateTimer = FinalFormTransitionIntroPauseDuration;
                    // The fade length equals the state timer, so the fade completes just as the
                    // state ends.
                    ContextManager.Singleton.RequestFadeOut(FinalFormTransitionIntroPauseDuration, Color.Black, true);
                    Scene2d.Active.PauseDisabled = true;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormTransform2);
                    }
                    break;

                case FSM.StateStep.EXIT:
                    ContextManager.Singleton.RequestFadeIn(0);
                    break;
            }
        }

        /// <summary>
        /// Hides the body and holds terrain and background black for
        /// FinalFormTransitionIntroBlackScreenDuration.
        /// </summary>
        protected void StateFinalFormTransform2(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    Animator.Visible        = false;
                    Scene.BackgroundColor   = Color.Black;

                    Scene.ApplyPlayfieldFlash(Paris.Engine.Graphics.Playfield.Playfield.FlashLayers.Terrain, Color.Black, Color.Black, 0, 1.0f, FinalFormTransitionIntroBlackScreenDuration);
                    Scene.ApplyPlayfieldFlash(Paris.Engine.Graphics.Playfield.Playfield.FlashLayers.Background, Color.Black, Color.Black, 0, 1.0f, FinalFormTransitionIntroBlackScreenDuration);
                    _stateTimer = FinalFormTransitionIntroBlackScreenDuration;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormTransform3);
                    }
                    break;
            }
        }

        /// <summary>
        /// Activates every part and tints it black, raises both hands, flashes the terrain from
        /// black to white and starts the final-form music. StateDead also enters this state
        /// directly in phases 1 and 2.
        /// </summary>
        protected void StateFinalFormTransform3(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _handLeft.MoveUp(HandUpPositionLeft, true);
                    _handRight.MoveUp(HandUpPositionRight, true);

                    _handLeft.Active   = true;
                    _handRight.Active  = true;
                    _head.Active       = true;
                    foreach (var h in _hammers)
                    {
                        h.Active = true;
                    }
                    _spearLeft.Active  = true;
                    _spearRight.Active = true;

                    // Every part starts fully black, so the UPDATE fade can brighten them in step
                    // with the terrain flash.
                    _handLeft.Animator.AnimColor   = Color.Black;
                    _handRight.Animator.AnimColor  = Color.Black;
                    _head.Animator.AnimColor       = Color.Black;

                    foreach (var h in _hammers)
                    {
                        h.Animator.AnimColor = Color.Black;
                    }

                    _spearLeft.Animator.AnimColor  = Color.Black;
                    _spearRight.Animator.AnimColor = Color.Black;

                    Scene.ApplyPlayfieldFlash(Paris.Engine.Graphics.Playfield.Playfield.FlashLayers.Terrain, Color.Black, Color.White,
                        FinalFormTransitionIntroFadeInDuration, 0, FinalFormTransitionIntroFadeInDuration);

                    // The same message is sent again in StateEndingPlayerChoice.
                    SendMessageAll(GameMessageType.EndgameHorsemanDone);

                    _stateTimer = FinalFormTransitionIntroFadeInDuration;

                    GameInfo.Singleton.PlayMusic("Panzer_Ravenous", true);
                    break;

                case FSM.StateStep.UPDATE:
                    // Brightness rises linearly as the timer falls. With the 3 second default, 1.5
                    // seconds left gives 0.5 grey, and 0 gives white, which is the untinted color.
                    Color curColor0 = new Color(Vector3.One * (1 - _stateTimer / FinalFormTransitionIntroFadeInDuration));

                    _handLeft.Animator.AnimColor   = curColor0;
                    _handRight.Animator.AnimColor  = curColor0;
                    _head.Animator.AnimColor       = curColor0;

                    foreach (var h in _hammers)
                    {
                        h.Animator.AnimColor = curColor0;
                    }

                    _spearLeft.Animator.AnimColor  = curColor0;
                    _spearRight.Animator.AnimColor = curColor0;

                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormIntro);
                    }
                    break;
            }
        }

        /// <summary>
        /// The hands return, the hammers start orbiting the head a quarter turn apart from 45
        /// degrees (45, 135, 225 and 315), and after a fixed 3 seconds EXIT makes the boss hurtable
        /// and re-enables pausing.
        /// </summary>
        protected void StateFinalFormIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _handLeft.MoveBack();
                    _handRight.MoveBack();

                    float startAngle = MathHelper.PiOver4;
                    foreach (var h in _hammers)
                    {
                        h.SetOrbitTarget(_head.Position);
                        h.StartOrbiting(startAngle);
                        startAngle += MathHelper.PiOver2;
                    }

                    AudioManager.Singleton.PlaySound(FinalFormBattleCrySound);
                    _stateTimer = 3;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormPauseSelectAttack);
                    }
                    break;

                case FSM.StateStep.EXIT:
                    CanBeHurt = true;
                    Scene2d.Active.PauseDisabled = false;
                    break;
            }
        }

        /// <summary>
        /// Hub between final-form attacks. Coming from any state other than the intro, it restarts
        /// the hammer orbits and returns the head to its start spot; the intro has already done
        /// both.
        /// </summary>
        protected void StateFinalFormPauseSelectAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    if (_fsm.PreviousState != (byte)RavenousStates.FinalFormIntro)
                    {
                        float startAngle = MathHelper.PiOver4;
                        foreach (var h in _hammers)
                        {
                            h.StartOrbiting(startAngle);
                            startAngle += MathHelper.PiOver2;
                        }
                    }

                    if (_fsm.PreviousState != (byte)RavenousStates.FinalFormIntro)
                    {
                        _head.Move(ParisMath.ToVector2(_head.InitialPosition));
                    }

                    _stateTimer = PauseSelectAttackDuration;
                    break;

                case FSM.StateStep.UPDATE:
                    UpdateTarget();

                    _stateTimer -= deltaTime;
                    // When hurt with InterruptPauseOnHurt set, the wait ends at once.
                    if (_isHurt && InterruptPauseOnHurt)
                    {
                        _stateTimer = 0;
                    }
                    if (_stateTimer <= 0)
                    {
                        SelectAttack();
                    }
                    break;
            }
        }


        /// <summary>
        /// Only the first round of an attack, one not coming from FallingBackUp, raises the head
        /// and resets the round counter. Every round raises the hands, picks new spots and sends
        /// the hammers to them.
        /// </summary>
        protected void StateFinalFormHammersMoveToPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    if (_fsm.PreviousState != (byte)RavenousStates.FinalFormHammersFallingBackUp)
                    {
                        // Move head & hands up.
                        _head.Move(ParisMath.WithY(Position2D, FinalFormHeadHighPositionY));
                        _attackCount = 0;
                    }

                    // Hands are raised on every round, including the first.
                    _handLeft.MoveUp(HandUpPositionLeft, false);
                    _handRight.MoveUp(HandUpPositionRight, false);

                    // Hammers fall and go back up.
                    // Randomize the hammers and the spots in which they will be

                    _hammerAttackPositions = new Vector2[HAMMER_COUNT];
                    
                    // Break the arena in _hammersCount equal-sized portions.
                    // One hammer will be in each portion after.
                    float chunksize  = ARENA_WIDTH / HAMMER_COUNT;

                    // Distance to the side walls when spawning inside a chunk.
                    float walldist   = _hammers[0].BodyComponent.CollisionRect.Width * 0.5f;

                    // The 320-wide arena is cut into four 80-wide chunks, each shrunk on both
                    // sides by half a hammer width plus the buffer. With a 16-wide hammer and a
                    // buffer of 4, chunk 1 runs from 92 to 148, and the spot's Y is 88 - 8 = 80.
                    for (int i = 0; i < _hammers.Count; ++i)
                    {
                        Range chunk = new Range();
                        chunk.Min = i * chunksize;
                        chunk.Max = chunk.Min + chunksize;
                        chunk.Min += walldist + FinalFormHammersBufferDistanceInBetween;
                        chunk.Max -= walldist + FinalFormHammersBufferDistanceInBetween;

                        _hammerAttackPositions[i] = new Vector2(chunk.GetRandomFloat(BehaviorRandomizer), HAMMER_POSITION_Y - walldist);
                    }

                    bool[] used = new bool[HAMMER_COUNT];
                    _hammerPerAttackPosition = new RavenousHammer[HAMMER_COUNT];

                    // Greedy pairing: each spot in turn takes the nearest unused hammer by squared
                    // distance, so earlier spots choose first. It needs at least HAMMER_COUNT
                    // hammers in _hammers.
                    for (int i = 0; i < HAMMER_COUNT; ++i)
                    {
                        float bestDist = float.MaxValue;
                        int bestIdx = -1;

                        for (int j = 0; j < HAMMER_COUNT; ++j)
                        {
                            if (!used[j])
                            {
                                RavenousHammer otherHammer = _hammers[j];
                                float distSq = Vector2.DistanceSquared(_hammerAttackPositions[i], otherHammer.Position2D);

                                if (distSq < bestDist)
                                {
                                    bestDist = distSq;
                                    bestIdx = j;
                                }
                            }
                        }

                        // The i-th pass still has HAMMER_COUNT - i unused hammers, so an index is
                        // always found.
                        used[bestIdx] = true;
                        _hammerPerAttackPosition[i] = _hammers[bestIdx];
                    }

                    for (int i = 0; i < HAMMER_COUNT; ++i)
                    {
                        RavenousHammer hammer = _hammerPerAttackPosition[i];

                        hammer.StopOrbiting();

                        // Each hammer moves with a random quarter-turn rotation, one way or the
                        // other.
                        hammer.MoveInPosition(_hammerAttackPositions[i], (ParisMath.GetRandom(BehaviorRandomizer) < 0.5) ? MathHelper.PiOver2 : -MathHelper.PiOver2);
                    }
                    break;

                case FSM.StateStep.UPDATE:
                    // Falling starts only after every hammer has stopped moving.
                    bool canMove = true;
                    // Check if everyone has finished moving before starting to fall
                    foreach (var h in _hammers)
                    {
                        if (h.IsMoving) { canMove = false; break; }
                    }
                    if (canMove)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormHammersFalling);
                    }

                    break;
            }
        }

        /// <summary>
        /// Drops one hammer per FinalFormHammerFallDelay, in _hammers order rather than spot order.
        /// Adding the delay instead of resetting it keeps any overshoot from drifting the cadence.
        /// After all four have fallen, it waits until none is moving.
        /// </summary>
        protected void StateFinalFormHammersFalling(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    // The first hammer drops after one full delay, not immediately.
                    _stateTimer = FinalFormHammerFallDelay;
                    _hammerFallCount = 0;
                    break;

                case FSM.StateStep.UPDATE:
                    if (_hammerFallCount < HAMMER_COUNT)
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            _hammers[_hammerFallCount++].Fall();
                            _stateTimer += FinalFormHammerFallDelay;
                        }
                    }
                    else
                    {
                        bool canBackUp = true;

                        foreach (var hammer in _hammers)
                        {
                            if (hammer.IsMoving)
                            {
                                canBackUp = false;
                                break;
                            }
                        }

                        if (canBackUp)
                        {
                            _fsm.ChangeState(RavenousStates.FinalFormHammersFallingWait);
                        }
                    }
                    break;
            }
        }

        protected void StateFinalFormHammersFallingWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _stateTimer = FinalFormHammerFallDelay;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormHammersFallingBackUp);
                    }
                    break;
            }
        }

        /// <summary>
        /// Counts a completed round, and on the last one sends the hands back. The hammers return
        /// to their spots keeping their current rotation. Another round reuses MoveToPosition,
        /// which skips the head move and counter reset because the previous state was this one.
        /// </summary>
        protected void StateFinalFormHammersFallingBackUp(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _attackCount++;
                    if (_attackCount >= FinalFormHammerAttackCount)
                    {
                        _handLeft.MoveBack();
                        _handRight.MoveBack();
                    }

                    for (int i = 0; i < HAMMER_COUNT; ++i)
                    {
                        RavenousHammer hammer = _hammerPerAttackPosition[i];
                        hammer.MoveInPosition(_hammerAttackPositions[i], hammer.Animator.Rotation);
                    }
                    break;

                case FSM.StateStep.UPDATE:
                    bool canStop = true;
                    // Check if everyone has finished moving
                    foreach (var h in _hammers)
                    {
                        if (h.IsMoving) { canStop = false; break; }
                    }
                    if (canStop)
                    {
                        if (_attackCount < FinalFormHammerAttackCount)
                        {
                            _fsm.ChangeState(RavenousStates.FinalFormHammersMoveToPosition);
                        }
                        else
                        {
                            // After the last round it also waits for both hands before returning
                            // to the pause hub.
                            if (!_handLeft.IsMoving && !_handRight.IsMoving)
                            {
                                _fsm.ChangeState(RavenousStates.FinalFormPauseSelectAttack);
                            }
                        }
                    }

                    break;
            }
        }


        /// <summary>
        /// Raises the head, and raises one randomly chosen hand to its sword spot. The attack waits
        /// until that hand stops moving.
        /// </summary>
        protected void StateFinalFormSwordsMoveInPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _head.Move(ParisMath.WithY(Position2D, FinalFormHeadHighPositionY));

                    bool leftHand = ParisMath.GetRandom(BehaviorRandomizer) < 0.5f;
                    _handAttacking = leftHand ? _handLeft : _handRight;
                    _handAttacking.MoveUp(leftHand ? SwordHandUpPositionLeft : SwordHandUpPositionRight, false);
                    break;

                case FSM.StateStep.UPDATE:
                    if(!_handAttacking.IsMoving)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormSwordsPreAttackWait);
                    }
                    break;
            }
        }



        protected void StateFinalFormSwordsPreAttackWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _stateTimer = FinalFormSwordsPreAttackDelay;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormSwordsAttack);
                    }
                    break;
            }
        }
        /// <summary>
        /// Spawns three swords from the hand's spawn anchor. Each appears 64 units out along its
        /// angle and moves at FinalFormSwordProjectileSpeed. Only the middle sword, at 90 degrees,
        /// is marked master, and none of them flips with facing.
        /// </summary>
        protected void StateFinalFormSwordsAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    Vector2 offset = Position2D;
                    _handAttacking.Animator.TryGetAnchorPointByName("SpawnPosition", ref offset);

                    Vector3 dir = Vector3.Zero;

                    for (int i = 0; i < SWORD_ANGLES.Length; i++)
                    {
                        float angleRad  = MathHelper.ToRadians(SWORD_ANGLES[i]);
                        float dirX      = (float)Math.Cos(angleRad);
                        float dirY      = (float)Math.Sin(angleRad);

                        dir.X = dirX;
                        dir.Y = dirY;

                        var projectile = (Paris.Game.Actor.Projectiles.RavenousSword)GameObjectPoolManager.Singleton.SpawnObject(SWORD_PROJECTILE_PATHS[i], 
                            ParisMath.ToVector3(offset) + dir * SWORD_SPAWN_OFFSET);

                        projectile.CanFlip = false;
                        projectile.IsMaster = i == 1;

                        projectile.Throw(Vector3.Zero, Vector3.Zero, dir * FinalFormSwordProjectileSpeed);
                    }

                    AudioManager.Singleton.PlaySound(SwordThrowSound);

                    // A fixed half second passes before the post-attack wait begins.
                    _stateTimer = 0.5f;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormSwordsPostAttackWait);
                    }
                    break;
            }
        }

        protected void StateFinalFormSwordsPostAttackWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _stateTimer = FinalFormSwordsPostAttackDelay;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormSwordsFinished);
                    }
                    break;
            }
        }
        /// <summary>
        /// Sends the sword hand back and returns to the hub once it stops. EXIT drops the reference
        /// so the next sword attack picks a new hand.
        /// </summary>
        protected void StateFinalFormSwordsFinished(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _handAttacking.MoveBack();
                    break;

                case FSM.StateStep.UPDATE:
                    if (!_handAttacking.IsMoving)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormPauseSelectAttack);
                    }
                    break;

                case FSM.StateStep.EXIT:
                    _handAttacking = null;
                    break;
            }
        }


        /// <summary>
        /// Lowers the hands, re-centres the head and opens its eye. Then, at random, one spear
        /// sweeps horizontally from its own side while the other strikes vertically at the target's
        /// current X. Both spears must report idle before either is told to finish.
        /// </summary>
        protected void StateFinalFormSpears(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    UpdateTarget();

                    _handLeft.MoveDown(SpearHandPositionLeft);
                    _handRight.MoveDown(SpearHandPositionRight);

                    _head.Move(ParisMath.ToVector2(_head.InitialPosition));
                    _head.OpenEye();

                    if (ParisMath.GetRandom(BehaviorRandomizer) < 0.5)
                    {
                        _spearLeft.StartHorizontalAttack(SPEAR_HORIZONTAL_ATTACK_POSITION_LEFT_START, SPEAR_HORIZONTAL_ATTACK_POSITION_LEFT_END);
                        _spearRight.StartVerticalAttack(new Vector2(_target.Position.X, SPEAR_VERTICAL_ATTACK_POSITION_START_Y),
                            new Vector2(_target.Position.X, SPEAR_VERTICAL_ATTACK_POSITION_END_Y));
                    }
                    else
                    {
                        _spearLeft.StartVerticalAttack(new Vector2(_target.Position.X, SPEAR_VERTICAL_ATTACK_POSITION_START_Y),
                            new Vector2(_target.Position.X, SPEAR_VERTICAL_ATTACK_POSITION_END_Y));
                        _spearRight.StartHorizontalAttack(SPEAR_HORIZONTAL_ATTACK_POSITION_RIGHT_START, SPEAR_HORIZONTAL_ATTACK_POSITION_RIGHT_END);
                    }
                    break;

                case FSM.StateStep.UPDATE:
                    if (_spearLeft.IsIdle && _spearRight.IsIdle)
                    {
                        _spearLeft.Finished();
                        _spearRight.Finished();
                        _fsm.ChangeState(RavenousStates.FinalFormSpearsFinished);
                    }
                    break;
            }
        }

        /// <summary>
        /// Raises the head and closes the eye. The pause hub follows once the head stops moving.
        /// </summary>
        protected void StateFinalFormSpearsFinished(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _head.Move(ParisMath.WithY(Position2D, FinalFormHeadHighPositionY));
                    _head.CloseEye();
                    break;

                case FSM.StateStep.UPDATE:
                    if (!_head.IsMoving)
                    {
                        _fsm.ChangeState(RavenousStates.FinalFormPauseSelectAttack);
                    }
                    break;
            }
        }


        #region Death & Ending

        /// <summary>
        /// The ending states handle the weapon drop, so the base drop is turned off. In the final
        /// form the hidden body is moved to the head before base.StateDying runs, so the base death
        /// handling runs from the head's position.
        /// </summary>
        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _hasWeaponToDrop = false;

                    if (_phase == RavenousBossPhase.FinalForm)
                    {
                        Animator.Visible = false;
                        MasterVisibility = true;
                        BodyComponent.Displacement.ResetSpeed();
                        Position = _head.Position;
                        SendMessageAll(GameMessageType.BossDeath);
                    }
                    break;
            }
            base.StateDying(stateStep, deltaTime);

            // Set after the base ENTER so that it replaces the timer the base set.
            if (_phase == RavenousBossPhase.FinalForm && stateStep == FSM.StateStep.ENTER)
            {
                // Restart the blink towards the end to sync it with the explosions.
                _bossDeathFXTimer = -0.3f;
            }
        }


        /// <summary>
        /// A final-form death hands over to the ending chain. An earlier death spawns the death
        /// effect at the DeathFXPosition anchor, or half the frame height above the position (a
        /// 64-high frame gives 32 up), and goes straight to Transform3. EXIT then switches to the
        /// final form with FinalFormMaxHP and a fresh damage taker.
        /// </summary>
        protected override void StateDead(FSM.StateStep stateStep, float deltaTime)
        {
            if (_phase == RavenousBossPhase.FinalForm)
            {
                switch (stateStep)
                {
                    case FSM.StateStep.ENTER:
                        _fsm.ChangeState(RavenousStates.EndingWaitDeathEnd);
                        break;
                }
            }
            else
            {
                switch (stateStep)
                {
                    case FSM.StateStep.ENTER:
                        {
                            Vector2 pos = Vector2.Zero;

                            if (SpawnDefaultVFXOnDeath)
                            {
                                if (!Animator.TryGetAnchorPointByName("DeathFXPosition", ref pos))
                                {
                                    Rectangle currentRect = Animator.GetCurrentFrameRect(true);
                                    pos = Position2D + new Vector2(0, -currentRect.Height / 2);
                                }

                                GameObjectPoolManager.Singleton.SpawnObject(Enemy.GetRandomDeathFXPath(), ParisMath.ToVector3(pos));
                            }

                            if (DisapearOnDeath)
                            {
                                Animator.Visible = false;
                            }

                            _fsm.ChangeState(RavenousStates.FinalFormTransform3);
                        }
                        break;

                    case FSM.StateStep.EXIT:
                        // The phase changes only on exit, so the ENTER branch above ran under the
                        // earlier phase.
                        _phase = RavenousBossPhase.FinalForm;
                        _subPhase = 0;
                        MaxHP = FinalFormMaxHP;
                        _damageTaker.ResetDamageTaker();
                        break;
                }
            }
        }

        /// <summary>
        /// Fades any playing music out over the base disappear delay, hides the body and sends
        /// BossDeath again.
        /// </summary>
        protected void StateEndingWaitDeathEnd(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    if (AudioManager.Singleton.IsMusicPlaying)
                    {
                        AudioManager.Singleton.StopMusic(BOSS_DEATH_DISAPPEAR_DELAY);
                    }

                    // Destroy the body as it's no longer part of the fight.
                    Animator.Visible = false;
                    SendMessageAll(GameMessageType.BossDeath);
                    break;

                case FSM.StateStep.UPDATE:
                    UpdateTarget();
                    if (_target != null && _target.IsOnGround && !AudioManager.Singleton.IsMusicPlaying)
                    {
                        _fsm.ChangeState(RavenousStates.EndingWaitDeathEnd);
                    }
                    _fsm.ChangeState(RavenousStates.EndingVictory);
                    break;
            }
        }

        /// <summary>
        /// The final form starts with no warning and the players free to move. Earlier phases play
        /// the warning intro.
        /// </summary>
        public BossIntroTypes BossIntroType => _phase == RavenousBossPhase.FinalForm ?
            BossIntroTypes.NoWarningPlayerFree :
            BossIntroTypes.Warning;

        public LocID BossName { get; } = new LocID("bossSpiritForge");

        /// <summary>
        /// The HUD shows once the warning has played or the intro is over, but stays hidden through
        /// the three transformation states.
        /// </summary>
        public bool IsHUDVisible => (_introPlayWarning || !_fsm.IsInState(EnemyBossStates.Intro)) && !IsFinalFormAppearing;

        private bool IsFinalFormAppearing => _fsm.IsInState(RavenousStates.FinalFormTransform1) || _fsm.IsInState(RavenousStates.FinalFormTransform2) || _fsm.IsInState(RavenousStates.FinalFormTransform3);

        /// <summary>
        /// Only the final form counts as the stage's closing boss.
        /// </summary>
        public bool IsEndOfStageBoss => _phase == RavenousBossPhase.FinalForm ? true : false;

        /// <summary>
        /// Plays the victory music and loops the cheer animations for EndingVictoryDuration. After
        /// that, the Speedrun, Tournament and Challenge modes skip the refill, weapon and horseman
        /// chain.
        /// </summary>
        protected void StateEndingVictory(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _stateTimer = EndingVictoryDuration;
                    GameInfo.Singleton.PlayMusic("Panzer_Level_Complete", false);

                    SendMessageAll(GameMessageType.CutscenePlayerAnimationRequested,
                        new CutscenePlayerAnimationRequestedMessageInfo()
                        {
                            PlayerType = PlayerType.Squire,
                            OnlyIfActive = true,
                            AnimationName = "Cheer",
                            ShouldLoop = true,
                            LoopDuration = 0,
                        });
                    SendMessageAll(GameMessageType.CutscenePlayerAnimationRequested,
                        new CutscenePlayerAnimationRequestedMessageInfo()
                        {
                            PlayerType = PlayerType.Paladin,
                            OnlyIfActive = true,
                            AnimationName = "Victory",
                            ShouldLoop = true,
                            LoopDuration = 0,
                        });
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        if (GameInfo.Singleton.CurrentGameMode == GameMode.Speedrun ||
                            GameInfo.Singleton.CurrentGameMode == GameMode.Tournament||
                            GameInfo.Singleton.CurrentGameMode == GameMode.Challenge //Challenge End == Speedrun Tournament End
                            )
                        {
                            _fsm.ChangeState(RavenousStates.EndingSpeedrunTournament);
                        }
                        else _fsm.ChangeState(RavenousStates.EndingRefillEnergy);
                    }
                    break;
            }
        }


        /// <summary>
        /// Refill time follows the missing HP: at 300 of 1000 HP it is 700 / 350 = 2 seconds for
        /// the HUD animation, while the HP itself is added at once. With no Paladin, or a full one,
        /// the timer stays 0 and the next update moves on.
        /// </summary>
        protected void StateEndingRefillEnergy(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    Paladin paladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();
                    {
                        _stateTimer = 0;

                        if (paladin != null)
                        {
                            var paladinStatus = paladin.Status;
                            if (paladinStatus.PaladinHP < paladin.MaxHP)
                            {
                                int addHp = paladin.MaxHP - paladinStatus.PaladinHP;

                                _stateTimer = (float)addHp / EndingRefillEnergyPointsPerSecond;
                                
                                ((MainHUD)Scene.HUD).RefillAndAnimatePaladinEnergy(_stateTimer);

                                paladinStatus.HealPaladin(addHp);

                                SendMessageAll(GameMessageType.PlayerHealed, new PlayerHealedMessageInfo(PlayerType.Paladin, HealType.ChargingStation));
                            }
                        }
                    }
                    break;

                case FSM.StateStep.UPDATE:
                    if (_stateTimer > 0)
                    {
                        AudioManager.Singleton.PlaySound(EndingEnergyRefilleSoundLoop);
                    }

                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.EndingWeaponAppear);
                    }
                    break;

                case FSM.StateStep.EXIT:
                    // On exit the Paladin is healed to full again regardless of the refill, and
                    // both characters return to their idle animation.
                    Paladin exitPaladin = Scene2d.Active.GetGameObjectsOfType<Paladin>().FirstOrDefault();
                    if (exitPaladin != null)
                    {
                        var paladinStatus = exitPaladin.Status;
                        paladinStatus.HealPaladin(paladinStatus.PaladinMaxHP);
                    }

                    // Return characters back to idle 
                    {
                        SendMessageAll(GameMessageType.CutscenePlayerAnimationRequested,
                            new CutscenePlayerAnimationRequestedMessageInfo()
                            {
                                PlayerType = PlayerType.Squire,
                                OnlyIfActive = true,
                                AnimationName = "Idle",
                                ShouldLoop = true,
                                LoopDuration = 0,
                            });
                        SendMessageAll(GameMessageType.CutscenePlayerAnimationRequested,
                            new CutscenePlayerAnimationRequestedMessageInfo()
                            {
                                PlayerType = PlayerType.Paladin,
                                OnlyIfActive = true,
                                AnimationName = "Idle",
                                ShouldLoop = true,
                                LoopDuration = 0,
                            });
                    }
                    break;
            }
        }

        /// <summary>
        /// When WeaponDrop holds a weapon, spawns the floating stage-end weapon at the boss, and
        /// turns both players toward the boss. It moves on once that weapon reports done, or
        /// immediately when there is no weapon.
        /// </summary>
        protected void StateEndingWeaponAppear(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    if (!WeaponDrop.IsEmpty)
                    {
                        _endingStageEndWeapon = (StageEndWeapon)GameObjectPoolManager.Singleton.SpawnObject("Weapons\\StageEndWeapon", Position);
                        _endingStageEndWeapon.Weapon = new Weapon(WeaponDrop.GetWeaponInfo());
                        _endingStageEndWeapon.IsEndingWeapon = true;
                    }

                    {
                        SendMessageAll(GameMessageType.CutscenePlayerSetFlipRequested,
                        new CutscenePlayerSetFlipRequestedMessageInfo()
                        {
                            PlayerType = PlayerType.Squire,
                            OnlyIfActive = true,
                            Target = this,
                        });
                        SendMessageAll(GameMessageType.CutscenePlayerSetFlipRequested,
                        new CutscenePlayerSetFlipRequestedMessageInfo()
                        {
                            PlayerType = PlayerType.Paladin,
                            OnlyIfActive = true,
                            Target = this,
                        });
                    }
                    break;

                case FSM.StateStep.UPDATE:
                    if (WeaponDrop.IsEmpty || _endingStageEndWeapon.IsDone)
                    {
                        _fsm.ChangeState(RavenousStates.EndingWeaponDrop);
                    }
                    break;
            }
        }

        /// <summary>
        /// Replaces the floating weapon with a pickup at the same spot, which drops with an impulse
        /// and has StageClearedOnPickup turned off.
        /// </summary>
        protected void StateEndingWeaponDrop(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    if (!WeaponDrop.IsEmpty)
                    {
                        _endingStageEndWeapon.Active = false;

                        _endingWeaponPickup = (WeaponPickup)GameObjectPoolManager.Singleton.SpawnObject("Objects\\WeaponPickup", _endingStageEndWeapon.Position);
                        _endingWeaponPickup.StartDropImpulse();
                        _endingWeaponPickup.Weapon = new Weapon(WeaponDrop.GetWeaponInfo());
                        _endingWeaponPickup.StageClearedOnPickup = false;
                    }
                    // The players, held since the stage-end weapon appeared, are free to take it or leave it:
                    // each is told alone, so that no boss reads it as its fight's start.
                    foreach (Player player in Scene.GetGameObjectsOfType<Player>())
                        SendMessage(player, GameMessageType.BossIntroEnd);

                    // After this wait the horseman sequence begins.
                    _stateTimer = EndingWeaponDropDuration;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.EndingHorsemanMusic);
                    }
                    break;
            }
        }


        /// <summary>
        /// Places the horseman 40 units from the wall on the half away from the target: a target
        /// past X 160 puts it at 40, otherwise at 280. It faces the target and starts its hop down.
        /// With no target, the camera centre is used.
        /// </summary>
        protected void StateEndingHorsemanMusic(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    UpdateTarget();
                    Vector2 targetPos = Vector2.Zero;
                    if (_target == null)    targetPos = Scene2d.Active.CurrentCamera.CenterPos;
                    else                    targetPos = _target.Position2D;

                    _horseman.InitialPosition = ParisMath.WithX(_horseman.InitialPosition, targetPos.X > ARENA_WIDTH / 2 ? 40 : ARENA_WIDTH - 40);
                    _horseman.HorizontalFlipped = _horseman.InitialPosition.X > targetPos.X;

                    _horseman.Active = true;

                    _horseman.StartEndingHopDown();
                    break;

                case FSM.StateStep.UPDATE:
                    // Wait for the horseman to settle to the ground
                    if (_horseman.IsEndingWaiting)
                    {
                        _fsm.ChangeState(RavenousStates.EndingHorsemanAppears);
                    }
                    break;
            }
        }

        protected void StateEndingHorsemanAppears(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _stateTimer = EndingHorsemanAppearPauseDuration;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.EndingHorsemanTalks);
                    }
                    break;
            }
        }


        /// <summary>
        /// The talk state lasts the talk time plus the wait time, 3 + 3 = 6 seconds by default.
        /// </summary>
        protected void StateEndingHorsemanTalks(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _horseman.StartEndingTalk(EndingHorsemanTalkWaitDuration);
                    _stateTimer = EndingHorsemanTalkDuration + EndingHorsemanTalkWaitDuration;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.EndingHorsemanWaits);
                    }
                    break;
            }
        }

        /// <summary>
        /// Stops the talk and holds for EndingHorsemanPostTalkWaitDuration.
        /// </summary>
        protected void StateEndingHorsemanWaits(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _horseman.StopEndingTalk();
                    _stateTimer = EndingHorsemanPostTalkWaitDuration;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.EndingHorsemanLeaves);
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts the hop up and waits EndingHorsemanLeaveDuration before the player's choice.
        /// </summary>
        protected void StateEndingHorsemanLeaves(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    _horseman.StartEndingHopUp();
                    _stateTimer = EndingHorsemanLeaveDuration;
                    break;

                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        _fsm.ChangeState(RavenousStates.EndingPlayerChoice);
                    }
                    break;
            }
        }



        /// <summary>
        /// Waits for the target to walk past X 310, 10 units from the right edge. It then looks for
        /// the dropped weapon on the ground or in flight, and checks whether the first player's
        /// save holds it equipped or stored; not holding it makes the ending lawful.
        /// </summary>
        protected void StateEndingPlayerChoice(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    // Remove the Horseman's lightning effects.
                    SendMessageAll(GameMessageType.EndgameHorsemanDone);
                    break;

                case FSM.StateStep.UPDATE:
                    UpdateTarget();

                    if (_target.Position.X > ARENA_WIDTH - 10)
                    {
                        _endingRavenousSpearOnGround = Scene
                            .GetGameObjectsOfType<WeaponPickup>()
                            .ToList()
                            .Find((x) => x.Weapon.Info == WeaponDrop.GetWeaponInfo());

                        _endingThrownRavenousSpear = Scene
                            .GetGameObjectsOfType<WeaponProjectile>()
                            .ToList()
                            .Find((x) => x.Weapon.Info == WeaponDrop.GetWeaponInfo());

                        PlayerInventory inventory = ((SaveGame)PlayerManager.Singleton.Players.FirstOrDefault().Save).Inventory;
                        // Only the first player's save is checked, and weapons match by their
                        // weapon info.
                        bool hasWeaponEquipped = inventory.EquippedWeapons.Find((x) => x.Info == WeaponDrop.GetWeaponInfo()) != null ||
                                                 inventory.StorageWeapons .Find((x) => x.Info == WeaponDrop.GetWeaponInfo()) != null;

                        _endingIsLawful = !hasWeaponEquipped;

                        _fsm.ChangeState(RavenousStates.EndingPlayerChoiceFinalize);
                    }
                    break;
            }
        }

        /// <summary>
        /// Breaks and hides any spear found, and allows EndingSpearDestructionDuration for the
        /// blink. With none found, _stateTimer is still at or below zero from the horseman states,
        /// so the next update finalizes at once.
        /// </summary>
        protected void StateEndingPlayerChoiceFinalize(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    if (_endingRavenousSpearOnGround != null)
                    {
                        _endingRavenousSpearOnGround.Weapon.Break(null, _endingRavenousSpearOnGround.Position2D, Weapon.WeaponBreakType.None, true);
                        _endingRavenousSpearOnGround.Active = false;

                        _stateTimer = EndingSpearDestructionDuration;
                    }
                    if (_endingThrownRavenousSpear != null)
                    {
                        _endingThrownRavenousSpear.Break();
                        _endingThrownRavenousSpear.Active = false;

                        _stateTimer = EndingSpearDestructionDuration;
                    }

                    // BossDeath is sent only when a spear was destroyed, to reuse its delete
                    // blink.
                    if(_stateTimer > 0.0f)
                    {
                        //play the boss blooink delete sfx
                        SendMessageAll(GameMessageType.BossDeath); //just to get the delete blink
                    }
                    break;

                // Records the stage as complete. For non-remix stages it also sets up the remixed
                // inventory and turns on the alternate title music, skipping the user-save unlock
                // while GameGoblin is active. It then queues the chosen end cutscene and the
                // credits, switches to the main menu after 2 seconds and deactivates the boss.
                case FSM.StateStep.UPDATE:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0)
                    {
                        var saveData = ((SaveGame)PlayerManager.Singleton.Players.FirstOrDefault().Save);
                        var level = ContextManager.Singleton.CurrentContext as Stage;

                        // CompleteStage reports whether this is the first completion, and the
                        // remixed inventory setup takes that flag.
                        bool isFirstTimeCompletingLevel = StageManager.Singleton.CompleteStage(level, saveData);

                        if (level != null && !level.Info.IsRemix)
                        {
                            saveData.SetupRemixedInventory(isFirstTimeCompletingLevel);

                            if(!GameGoblin.Singleton.IsActive)
                            {
                                GameUserSave.Singleton.HasUnlockedAlternateTitleScreenMusic = true;
                                GameUserSave.Singleton.RequestSave = true;
                            }

                            SettingsSaveGame.StaticIsUsingAlternateTitleScreenMusic = true;
                            SaveSystemBase.Singleton.RequestSave(typeof(SettingsSaveGame));
                        }

                        GameInfo.Singleton.TryOpenLevelSelectInInvertedTower = false;

                        CutsceneContext.CutscenesToLoad = new string[]
                        {
                            _endingIsLawful ? GameSettings.Singleton.EndOfGameLawfulCutscenePath : GameSettings.Singleton.EndOfGameChaoticCutscenePath,
                            GameSettings.Singleton.CreditsCutscenePath
                        };
                        CutsceneContext.NextContext = GameSettings.Singleton.GameContextMainMenu;
                        CutsceneContext.SwitchTo(2.0f, true, true);

                        // End the fight.
                        Active = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the outro transition message once and then stays in this state.
        /// </summary>
        protected void StateEndingSpeedrunTournament(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.ENTER:
                    SendMessageAll(GameMessageType.WeaponOutroTransition);
                    break;
            }
        }
        #endregion

        #endregion
    }
}
