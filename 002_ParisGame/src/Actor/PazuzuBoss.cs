/*
 * Runs a three-phase boss. It starts as a statue that bounces when hit, then becomes a giant
 * segmented body driven through a pooled head object. Reset arms the boss intro, and OnIntroEnd
 * enters phase 1. Each idle or bounce state then polls ShouldAdvancePhase against the HP ratios,
 * and MinHP is moved to the next threshold at every phase start. From phase 2 on, the public
 * Get…Offset methods turn a timer and a segment index into a PartOffset (position, depth and
 * flips), and GetPartPriority turns that depth into a render priority. Phase 3 waits for HP to
 * reach 1, then asks the head to start its pre-death sequence.
 */
using Paris.Combat;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.System.FSM;
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace Paris.Game.Actor
{
	public class PazuzuBoss : EnemyBoss, IBoss, IHealthStat
	{
		public enum MovementModes
		{
			None,
			Plunge,
			CoilRoll,
			FireDrop,
			WingPush,
			ScorpionSting,
			GiantIntro,
			Count
		}

		/// <summary>
		/// Healthy is the statue phase (1), Unhealthy is phase 2 and Desperate is phase 3.
		/// IsStatueFormActive, GetIdleState and ShouldAdvancePhase all switch on this value.
		/// </summary>
		public enum PhaseTypes
		{
			Healthy,
			Unhealthy,
			Desperate,
			Count
		}

		/// <summary>
		/// Category names for the System.ComponentModel attributes below, so the editable
		/// properties group by attack in a property grid.
		/// </summary>
		const string CATEGORY_0_BOSS_CLASS = "0 - Boss (Class)";
		const string CATEGORY_1_PLUNGE_CLASS = "1 - Plunge (Class)";
		const string CATEGORY_2_COIL_ROLL_CLASS = "2 - Coil Roll (Class)";
		const string CATEGORY_3_FIRE_DROP_CLASS = "3 - Fire Drop (Class)";
		const string CATEGORY_4_WING_PUSH_CLASS = "4 - Wing Push (Class)";
		const string CATEGORY_5_SCORPION_STING_CLASS = "5 - Scorpion Sting (Class)";
		const string CATEGORY_6_STATUE_FORM_CLASS = "6 - Statue Form (Class)";

		/// <summary>
		/// Raw FSM state ids. STATE_BOSS_INTRO is entered from Reset outside editor mode, and
		/// STATE_DEFAULT is entered from OnMovedOutsideScene.
		/// </summary>
		private const byte STATE_DEFAULT = 0;
		private const byte STATE_BOSS_INTRO = 10;

		// Pazuzu Boss States.
		private enum PazuzuBossStates
		{
			/// <summary>
			/// Numbering starts at 11 so these ids come after STATE_BOSS_INTRO (10) and never
			/// collide with it when cast to byte for ChangeState.
			/// </summary>
			StartPhase1 = 11,
			IdlePhase1,
			BouncePhase1,

			StartPhase2,
			IdlePhase2,

			StartPhase3,
			IdlePhase3,

			PreDeath,

			Count
		}

		/// <summary>
		/// Current phase, advanced only by the StartPhase2 and StartPhase3 states and set back to
		/// Healthy by Reset and StartPhase1.
		/// </summary>
		private PazuzuBoss.PhaseTypes _phase = PhaseTypes.Healthy;
		/// <summary>
		/// Null during the statue phase and set when StartPhase2 spawns the head. Any method that
		/// reads its flip flags or segment nodes needs it set.
		/// </summary>
		private PazuzuGiantHead _giantHead = null;

		/// <summary>
		/// Number of bounce-starting hits since StartPhase1; Hurt uses it to grow the horizontal
		/// knockback.
		/// </summary>
		private int _consecutiveHits = 0;
		/// <summary>
		/// Reset on entering the bounce state and accumulated there only after the first floor
		/// contact.
		/// </summary>
		private float _timeSinceLastHit = 0f;
		/// <summary>
		/// Floor landings counted during the current bounce; it is reset on entering the bounce
		/// state.
		/// </summary>
		private int _hitFloorCount = 0;

		/// <summary>
		/// Armed by StartScorpionSting and cleared the first time GetScorpionStingOffset plays the
		/// impact sound, so the sound plays once per sting even though the offset is computed
		/// repeatedly.
		/// </summary>
		private bool _shouldStingerPlayImpactSound = false;

		/// <summary>
		/// No initializer, so it is 0 unless set. The first-segment terms in the spacing methods
		/// then add nothing, except the fixed COIL_ROLL_POSITION_SPACING_FIRST.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_0_BOSS_CLASS)]
		[Description("The spacing in pixels between the first piece of the body.")]
		public int FirstPartSpacing { get; set; }

		/// <summary>
		/// With MaxHP 1000 the statue phase ends at HP 850. Reset and StartPhase1 also use it for
		/// MinHP.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_0_BOSS_CLASS)]
		[Description("HP Ratio required to be <=, before phase 2")]
		public float Phase2RequiredHPRatio { get; set; } = 0.85f;

		/// <summary>
		/// With MaxHP 1000 phase 2 ends at HP 400, which StartPhase2 also sets as MinHP.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_0_BOSS_CLASS)]
		[Description("HP Ratio required to be <=, before phase 3")]
		public float Phase3RequiredHPRatio { get; set; } = 0.4f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_0_BOSS_CLASS)]
		[Description("Offset from the bottom-left/bottom-right corner to appear for the idle")]
		public Vector3 GiantIdleOffset { get; set; } = new Vector3(64f, 104f, 0f);

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_0_BOSS_CLASS)]
		[Description("Offset from the bottom edge to the center of the coil/roll")]
		public float CoilRollBaseY { get; set; } = 40f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_0_BOSS_CLASS)]
		[Description("Offset from the bottom edge to the center of the fire drop")]
		public float FireDropBaseY { get; set; } = 48f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_0_BOSS_CLASS)]
		[Description("Offset from the bottom edge to the center of the fire drop")]
		public float WingPushBaseY { get; set; } = 48f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_0_BOSS_CLASS)]
		[Description("Offset from the bottom edge to the center of the scorpion sting")]
		public float ScorpionStingBaseY { get; set; } = 36f;

		/// <summary>
		/// Pixel gaps between segments. The spacing methods turn them into arc-angle, coil-angle or
		/// coil-position offsets by multiplying with their own factor constants.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_0_BOSS_CLASS)]
		[Description("The spacing in pixels between each piece of the body.")]
		public int PartSpacing { get; set; } = 14;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_0_BOSS_CLASS)]
		[Description("The spacing in pixels between the last piece of the body.")]
		public int LastPartSpacing { get; set; } = 5;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_1_PLUNGE_CLASS)]
		[Description("Speed for the idle wave effect.")]
		public float PlungeIdleWaveSpeed { get; set; } = 3.5f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_1_PLUNGE_CLASS)]
		[Description("Maximum scale for the idle wave effect.")]
		public float PlungeIdleWaveScaleMax { get; set; } = 4f;

		/// <summary>
		/// The head travels PlungeRiseWidth in X over the first half of the arc and then 0.5 ×
		/// PlungeFallWidth over the second half. With the defaults that is 32 + 64 = 96 px in
		/// total, times direction.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_1_PLUNGE_CLASS)]
		[Description("Width of the rising part of the plunge attack")]
		public float PlungeRiseWidth { get; set; } = 32f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_1_PLUNGE_CLASS)]
		[Description("Width of the falling part of the plunge attack")]
		public float PlungeFallWidth { get; set; } = 128f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_1_PLUNGE_CLASS)]
		[Description("Height of the plunge attack")]
		public float PlungeRiseHeight { get; set; } = 192f;

		/// <summary>
		/// For the head segment, the plunge progress stays clamped at 0 until about 1.02 s. It
		/// reaches the peak (0.5) at 1.5 s and the end (1) at 2.2 s, because the fall term is
		/// negative until the rise duration has passed.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_1_PLUNGE_CLASS)]
		[Description("Duration to move onscreen during the rising part of the plunge attack")]
		public float PlungeRiseDuration { get; set; } = 1.5f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_1_PLUNGE_CLASS)]
		[Description("Duration to move offscreen during the falling part of the plunge attack")]
		public float PlungeFallDuration { get; set; } = 0.7f;

		/// <summary>
		/// Base render priority for segments whose depth is 0.5 or more; see GetPartPriority.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_2_COIL_ROLL_CLASS)]
		[Description("The priority for the back parts of the coil")]
		public RenderPriorityID CoilBackPriority { get; set; } = new RenderPriorityID("BackgroundObjects");

		/// <summary>
		/// Fed straight into Math.Cos and Math.Sin, so this is in radians per second.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_2_COIL_ROLL_CLASS)]
		[Description("Angular speed to circle around the cylindrical shape that the boss is coiling/rolling around")]
		public float CoilRollAngleSpeed { get; set; } = 2f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_2_COIL_ROLL_CLASS)]
		[Description("Positional speed to move across the cylindrical shape that the boss is coiling/rolling around")]
		public float CoilRollPositionSpeed { get; set; } = 120f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_2_COIL_ROLL_CLASS)]
		[Description("Radius of the cylindrical shape that the boss coils around")]
		public float CoilRollRadius { get; set; } = 42f;

		/// <summary>
		/// The head completes a full 2π circle in this time. Later segments lag by their arc offset
		/// divided by FIRE_DROP_ARC_ANGLE_OFFSET_DIVISOR.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_3_FIRE_DROP_CLASS)]
		[Description("Duration for the fire drop to complete")]
		public float FireDropAppearDuration { get; set; } = 3.5f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_3_FIRE_DROP_CLASS)]
		[Description("Duration for the fire drop to wait after clearing the attack")]
		public float FireDropPostWaitDuration { get; set; } = 1.0f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_3_FIRE_DROP_CLASS)]
		[Description("Scale factor of the arc.")]
		public Vector2 FireDropArcRadiusScale { get; set; } = new Vector2(0.95f, 0.95f);

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_3_FIRE_DROP_CLASS)]
		[Description("Number of fire drop projectiles to spawn")]
		public Int32 FireDropProjectileCount { get; set; } = 4;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_3_FIRE_DROP_CLASS)]
		[Description("Acceleration of the fire drop projectiles")]
		public Single FireDropProjectileFallAccel { get; set; } = 400f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_3_FIRE_DROP_CLASS)]
		[Description("Max speed of the fire drop projectiles")]
		public Single FireDropProjectileFallMaxSpeed { get; set; } = 150f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_3_FIRE_DROP_CLASS)]
		[Description("Delay before firing the first fire drop projectile")]
		public Single FireDropProjectileInitialDelay { get; set; } = 1.4f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_3_FIRE_DROP_CLASS)]
		[Description("Delay between each subsequent fire drop projectile")]
		public Single FireDropProjectileInterval { get; set; } = 0.24f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_4_WING_PUSH_CLASS)]
		[Description("Duration for the wing push attack to appear")]
		public float WingPushAppearDuration { get; set; } = 1f;

		/// <summary>
		/// In degrees; GetWingPushOffset converts it to radians (145° ≈ 2.53 rad) and clamps each
		/// segment's arc to it.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_4_WING_PUSH_CLASS)]
		[Description("Maximum angle to use for the body arc on the wing push.")]
		public float WingPushArcAngleEnd { get; set; } = 145f;

		/// <summary>
		/// X scales half the game width and Y scales the full game height in GetWingPushOffset.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_4_WING_PUSH_CLASS)]
		[Description("Start radius of the spiral on the scorpion sting attack")]
		public Vector2 WingPushRadiusScale { get; set; } = new Vector2(.95f, .5f);

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_4_WING_PUSH_CLASS)]
		[Description("Speed for the idle wave effect.")]
		public float WingPushIdleWaveSpeed { get; set; } = 5f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_4_WING_PUSH_CLASS)]
		[Description("Maximum scale for the idle wave effect.")]
		public float WingPushIdleWaveScaleMax { get; set; } = 4f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_4_WING_PUSH_CLASS)]
		[Description("Passive speed to apply to the player when the wing push is active.")]
		public float WingPushPassiveSpeed { get; set; } = 50f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_4_WING_PUSH_CLASS)]
		[Description("Offset from the bottom left/right corner to spawn the wind particle effect.")]
		public Vector2 WingPushParticleSpawnOffset { get; set; } = new Vector2(32, 64);

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_4_WING_PUSH_CLASS)]
		[Description("Number of times to loop the wing push cycling animation.")]
		public int WingPushLoopCount { get; set; } = 16;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_4_WING_PUSH_CLASS)]
		[Description("Duration for the outro after the wing push attack finishes.")]
		public float WingPushOutroDuration { get; set; } = 1f;

		/// <summary>
		/// GetScorpionStingOffset gives the tail this radius and the head the end radius,
		/// interpolating linearly by segment index.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_5_SCORPION_STING_CLASS)]
		[Description("Start radius of the spiral on the scorpion sting attack")]
		public float ScorpionStingSpiralRadiusStart { get; set; } = 128f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_5_SCORPION_STING_CLASS)]
		[Description("End radius of the spiral on the scorpion sting attack")]
		public float ScorpionStingSpiralRadiusEnd { get; set; } = 1f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_5_SCORPION_STING_CLASS)]
		[Description("Ratio to scale the spiral radius by in each axis")]
		public Vector2 ScorpionStingRadiusScale { get; set; } = new Vector2(0.3f, 0.8f);

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_5_SCORPION_STING_CLASS)]
		[Description("The end angle for the tail of the scorpion sting attack")]
		public float ScorpionStingAngleEnd { get; set; } = 225f;

		/// <summary>
		/// The warning, move and hold durations run back to back in GetScorpionStingOffset. The
		/// sting reaches its end ratio by the end of the warning and its full arc by the end of the
		/// move.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_5_SCORPION_STING_CLASS)]
		[Description("Duration to warn before attacking")]
		public float ScorpionStingWarningDuration { get; set; } = 0.8f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_5_SCORPION_STING_CLASS)]
		[Description("The ratio to bounce during the warning")]
		public float ScorpionStingWarningBounceRatio { get; set; } = 0.3f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_5_SCORPION_STING_CLASS)]
		[Description("The ratio to move towards by the end of the warning")]
		public float ScorpionStingEndRatio { get; set; } = 0.3f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_5_SCORPION_STING_CLASS)]
		[Description("Duration for the scorpion sting to reach its end")]
		public float ScorpionStingMoveDuration { get; set; } = 0.8f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_5_SCORPION_STING_CLASS)]
		[Description("Duration to hold the scorpion sting")]
		public float ScorpionStingHoldDuration { get; set; } = 0.5f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_5_SCORPION_STING_CLASS)]
		[Description("Duration of the outro animation for the scorpion sting")]
		public float ScorpionStingOutroDuration { get; set; } = 1f;

		/// <summary>
		/// With the defaults this is 0.8 + 0.8 + 0.5 = 2.1 s. The outro duration is not included.
		/// </summary>
		public float ScorpionStingAttackDuration => ScorpionStingWarningDuration + ScorpionStingMoveDuration + ScorpionStingHoldDuration;

		/// <summary>
		/// Only the absolute values of these components are used, so their sign has no effect.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_6_STATUE_FORM_CLASS)]
		[Description("Rebound vector when bouncing horizontally")]
		public Vector3 BounceHorizontalReboundMultiplier { get; set; } = new Vector3(1.2f, 1.1f, 0f);

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_6_STATUE_FORM_CLASS)]
		[Description("Rebound vector when bouncing vertically")]
		public Vector3 BounceVerticalReboundMultiplier { get; set; } = new Vector3(1.2f, 0.7f, 0f);

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_6_STATUE_FORM_CLASS)]
		[Description("Minimum X speed to give if a vertical bounce occurs")]
		public float BounceVerticalReboundMinSpeedX { get; set; } = 30f;

		/// <summary>
		/// Also caps bounce X speed: Hurt limits its multiplier to 3 and the bounce state clamps
		/// rebounds to BounceImpulseX × 3 (300 by default).
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_6_STATUE_FORM_CLASS)]
		[Description("Initial X impulse of the bounce")]
		public float BounceImpulseX { get; set; } = 100f;

		/// <summary>
		/// Negative Y is upward here, because the bounce state treats a positive Y speed with a Y
		/// playfield collision as landing on the floor.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_6_STATUE_FORM_CLASS)]
		[Description("Initial Y impulse of the bounce when a down attack initiates the bounce")]
		public float BounceDownAttackImpulseY { get; set; } = -120f;

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_6_STATUE_FORM_CLASS)]
		[Description("Initial Y impulse of the bounce when a normal attack initiates the bounce")]
		public float BounceNormalAttackImpulseY { get; set; } = -300f;

		/// <summary>
		/// Stored as Displacement.Acceleration.X when a hit starts a bounce.
		/// </summary>
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category(CATEGORY_6_STATUE_FORM_CLASS)]
		[Description("Deceleration of the bounce in X")]
		public float BounceDecelX { get; set; } = 60f;

		/////////////////////////////////////////////////
		#region Sound IDs.
		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID AppearOnScreenSound { get; set; } = new SoundID("FoeNianRoomSweep");

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID TailAttackWarningSound { get; set; } = new SoundID("FoePazuzuTailAttackWarning");

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID TailAttackImpactSound { get; set; } = new SoundID("FoePazuzuTailAttackImpact");

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID WindAttackSoundLoop { get; set; } = new SoundID("FoePazuzuWingAttackLoop");

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID FireballSpawnSound { get; set; } = new SoundID("FoeNianSpitFireball");

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID FlyOffSound { get; set; } = new SoundID("FoeNianRoomSweep");

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID StatueBreakSound1 { get; set; } = new SoundID("FoePazuzuBreakFromStatue");

		[GameObjectAttributes(GameObjectAttributes.PropertyScope.Public)]
		[Category("Sounds")]
		[Description("")]
		public SoundID StatueBreakSound2 { get; set; } = new SoundID("FoeDudyanosBattleCry");

		#endregion
		/////////////////////////////////////////////////

		public override bool CanBeAffectedBySpell => false;

		/// <summary>
		/// Scales the head dip in GetCoilRollOffset: up to 8 px in X (times direction) and 44 px in
		/// Y for the head, less for the next two segments.
		/// </summary>
		public static readonly Vector2 COIL_ROLL_HEAD_EXTRA_DIP_OFFSET = new Vector2(8, 44);

		/// <summary>
		/// Layout result for one body segment. Depth runs from front (0) to back (1), and
		/// GetPartPriority splits it at 0.5.
		/// </summary>
		public struct PartOffset
		{
			public Vector2 Position;
			public float Depth;
			/// <summary>
			/// Set only by the constructor, so a default-initialised PartOffset has Valid false.
			/// </summary>
			public bool Valid;
			public bool HorizontalFlipped;
			public bool VerticalFlipped;

			public PartOffset(Vector2 position, float depth, bool horizontalFlipped, bool verticalFlipped)
			{
				Position = position;
				Depth = depth;
				Valid = true;
				HorizontalFlipped = horizontalFlipped;
				VerticalFlipped = verticalFlipped;
			}
		}

		public const string GIANT_HEAD_TEMPLATE = "Boss\\RavenousCity\\PazuzuGiantHead";
		public const string GIANT_BODY_PART_TEMPLATE = "Boss\\RavenousCity\\PazuzuGiantBodyPart";
		public const string FIREBALL_TEMPLATE = "Boss\\RavenousCity\\PazuzuFireball";
		public const string STATUE_BREAK_FX_TEMPLATE = "FX\\Debris\\PazuzuStatueBreak";

		/// <summary>
		/// Front depths fill [0, 0.46] and back depths fill [0.52, 0.98]. The gap keeps both bands
		/// on their own side of the 0.5 split in GetPartPriority.
		/// </summary>
		public const float DEPTH_RANGE = .46f;
		public const float DEPTH_FRONT_START = 0;
		public const float DEPTH_BACK_START = .52f;

		/// <summary>
		/// Turns pixel spacing into arc progress; with PartSpacing 14 each middle segment lags by
		/// 14 × 0.008 = 0.112.
		/// </summary>
		public const float ARC_ANGLE_SPACING_FACTOR = .008f;
		public const float ARC_ANGLE_SPACING_LAST = .05f;

		public const float PLUNGE_IDLE_WAVE_OFFSET_PER_PIECE = .7f;
		public const float PLUNGE_IDLE_WAVE_SCALE_IN_DURATION = .2f;
		public const float PLUNGE_IDLE_WAVE_SCALE_OUT_DURATION = .12f;
		/// <summary>
		/// Plunge progress below 0.5 is the rising half, drawn at back depth; from 0.5 on it is the
		/// falling half, drawn at front depth.
		/// </summary>
		public const float PLUNGE_ARC_SPLIT_OFFSET = .5f;
		/// <summary>
		/// Shrinks the per-segment lag for plunges (and scorpion stings), so segments trail closer
		/// together than the raw arc offset.
		/// </summary>
		public const float PLUNGE_ARC_ANGLE_OFFSET_DIVISOR = 2.2f;

		/// <summary>
		/// Coil-roll spacing: the angle factor gives radians of lag, and the position factors give
		/// pixels of lag along the roll direction.
		/// </summary>
		public const float COIL_ROLL_ANGLE_SPACING_FACTOR = .04f;
		public const float COIL_ROLL_ANGLE_SPACING_LAST = .2f;
		public const int COIL_ROLL_HEAD_EXTRA_DIP_SEGMENT_COUNT = 3;
		public const float COIL_ROLL_POSITION_SPACING_FIRST = 2f;
		public const float COIL_ROLL_POSITION_SPACING_FACTOR = .6f;
		/// <summary>
		/// Scales the coil's horizontal swing (cos + 1) × radius. The negative sign bends it
		/// against the travel direction; the wing push outro reuses it for Y.
		/// </summary>
		public const float COIL_ROLL_Z_FACTOR = -.3f;
		public const float COIL_HEAD_FORWARD_LEAN_OFFSET = 12f;

		public const float FIRE_DROP_ARC_ANGLE_OFFSET_DIVISOR = 5f;

		public const float WING_PUSH_ARC_ANGLE_SPACING_FACTOR = .008f;
		public const float WING_PUSH_ARC_ANGLE_SPACING_LAST = .05f;
		public const float WING_PUSH_ACTIVE_WAVE_OFFSET_PER_PIECE = .7f;
		public const float WING_PUSH_ACTIVE_WAVE_SCALE_DURATION = .3f;
		public const float WING_PUSH_HEAD_FORWARD_LEAN_OFFSET = 3f;

		/// <summary>
		/// Scorpion sting tuning. The pre-down shift pushes all segments down by (0.15 − t) × 300
		/// px during the first 0.15 s, 45 px at t = 0.
		/// </summary>
		public const float SCORPION_STING_ANGLE_START = 0;
		public const float SCORPION_STING_PRE_DOWN_SHIFT_TIME = .15f;
		public const float SCORPION_STING_PRE_DOWN_SHIFT_Y = 300f;
		public const float SCORPION_STING_ARC_ANGLE_OFFSET_DIVISOR = PLUNGE_ARC_ANGLE_OFFSET_DIVISOR;
		public const float SCORPION_STING_OFFSET_FROM_PLAYER_X = 32f;
		public const float SCORPION_STING_MINIMUM_BORDER_X = 40f;

		/// <summary>
		/// Giant intro timing: the spread eases in from 0.2 s to 2.2 s, and the rise runs from 0.8
		/// s to 2.3 s.
		/// </summary>
		public const float GIANT_INTRO_SPREAD_DELAY = .2f;
		public const float GIANT_INTRO_SPREAD_DURATION = 2f;
		public const float GIANT_INTRO_SPREAD_AMOUNT = 8f;
		public const float GIANT_INTRO_WAVE_SPEED = 5f;
		public const float GIANT_INTRO_WAVE_OFFSET_PER_PIECE = .9f;
		public const float GIANT_INTRO_WAVE_INTENSITY_A = 10f;
		public const float GIANT_INTRO_WAVE_INTENSITY_B = 20f;
		public const float GIANT_INTRO_RISE_DELAY = .8f;
		public const float GIANT_INTRO_RISE_DURATION = 1.5f;
		public const float GIANT_INTRO_TOTAL_DURATION = 2f;

		/// <summary>
		/// Zero until the head exists. Most layout methods guard divisions with
		/// Math.Max(BodyPartCount, 1).
		/// </summary>
		public int BodyPartCount => _giantHead?.BodyPartCount ?? 0;

		public PhaseTypes CurrentPhase => _phase;

		/// <summary>
		/// Once the head exists, death effects centre on a body segment's current frame, index
		/// min(5, BodyPartCount), instead of the base position.
		/// </summary>
		protected override Vector3 BossDeathPosition
		{
			get
			{
				if (_giantHead == null)
				{
					return base.BossDeathPosition;
				}
				return ParisMath.ToVector3((_giantHead.SegmentNodes[Math.Min(5, BodyPartCount)].Enemy).Animator.GetCurrentFrameRect(true).Center);
			}
		}

		/// <summary>
		/// Drops the floor of 1 set by StartPhase3 and StatePreDeath to 0 before calling Kill.
		/// </summary>
		public void FinishPreDeath()
		{
			MinHP = 0;
			Kill();
		}

		public BossIntroTypes BossIntroType => BossIntroTypes.Warning;
		public LocID BossName { get; } = new LocID("bossRavenousCity");
		/// <summary>
		/// The HUD hides during the boss intro state unless the intro is playing its warning.
		/// </summary>
		public bool IsHUDVisible => _introPlayWarning || !_fsm.IsInState(STATE_BOSS_INTRO);
		public bool IsEndOfStageBoss => true;

		public PazuzuBoss()
			: base()
		{
		}

		/// <summary>
		/// Clears any stale head reference and reserves pools for the single head and statue-break
		/// effect that StartPhase2 spawns.
		/// </summary>
		public override void Init()
		{
			base.Init();

			_giantHead = null;
			
			_pushback.CanBePushedBack = true;
			_pushback.CanPushbackBeMirrored = true;

			GameObjectPoolManager.Singleton.AddPool(GIANT_HEAD_TEMPLATE, 1);
			GameObjectPoolManager.Singleton.AddPool(STATUE_BREAK_FX_TEMPLATE, 1);
		}

		public override void Uninit()
		{
			base.Uninit();

			_giantHead = null;
		}

		protected override void AddStates()
		{
			base.AddStates();

			_fsm.AddState(new FSM.State(StateStartPhase1));
			_fsm.AddState(new FSM.State(StateIdlePhase1));
			_fsm.AddState(new FSM.State(StateBouncePhase1));

			_fsm.AddState(new FSM.State(StateStartPhase2));
			_fsm.AddState(new FSM.State(StateIdlePhase2));

			_fsm.AddState(new FSM.State(StateStartPhase3));
			_fsm.AddState(new FSM.State(StateIdlePhase3));

			_fsm.AddState(new FSM.State(StatePreDeath));
		}

		/// <summary>
		/// Deactivates a head left from a previous run before the base reset, then restores
		/// statue-form values: HP floor at the phase-2 threshold, hurtable, damaging and pushable.
		/// </summary>
		public override void Reset()
		{
			if (_giantHead != null)
			{
				_giantHead.Active = false;
			}
			_giantHead = null;

			base.Reset();

			// The int cast truncates, for example 0.85 × 1001 = 850.85 becomes 850.
			MinHP = (int)(Phase2RequiredHPRatio * MaxHP);

			_pushback.CanBePushedBack = true;
			CanBeHurt = true;
			CanDoDamage = true;

			_phase = PhaseTypes.Healthy;

			_shouldStingerPlayImpactSound = false;

			PlayAnimation("StatueIdle", false, 1f);

			Animator.Visible = true;
			// In editor mode the boss stays in its current state instead of playing the intro.
			if (!GameContextManager.Singleton.EditorMode)
			{
				_fsm.SetState(STATE_BOSS_INTRO);
			}
		}

		public override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);
		}

		public override string GetIdleAnimName()
		{
			return "StatueIdle";
		}

		/// <summary>
		/// Leaving the scene in statue form sets HP to exactly the truncated phase-2 threshold.
		/// ShouldAdvancePhase then returns true the next time a phase-1 state checks it.
		/// </summary>
		public override void OnMovedOutsideScene()
		{
			if (IsStatueFormActive())
			{
				HP = (int)(MaxHP * Phase2RequiredHPRatio);
				_fsm.ChangeState(STATE_DEFAULT);
			}
		}

		public bool IsStatueFormActive()
		{
			return _phase == PhaseTypes.Healthy;
		}

		/// <summary>
		/// Caps damage so HP lands no lower than the current phase threshold; Healthy uses the
		/// phase-2 ratio and any other phase uses the phase-3 ratio. Example with MaxHP 1000 in
		/// Healthy: minimum 850; at HP 900 a 100 hit becomes 50. If HP is already below 850 it is
		/// first raised to 850, and that hit becomes 0.
		/// </summary>
		private int ClampDamageToMinimum(int damage)
		{
			float requiredHpRatio = (CurrentPhase == PhaseTypes.Healthy ? Phase2RequiredHPRatio : Phase3RequiredHPRatio);
			int minHP = (int)(MaxHP * requiredHpRatio);

			if (HP < minHP)
			{
				HP = minHP;
			}

			if (HP - damage < minHP)
			{
				damage = HP - minHP;
			}

			return damage;
		}

		// Attack boxes and vulnerability boxes are only active in statue form.
		public override int GetAttackBoxCount()
		{
			if (!IsStatueFormActive())
			{
				return 0;
			}

			return base.GetAttackBoxCount();
		}

		public override Rectangle GetAttackBox(int index)
		{
			if (!IsStatueFormActive())
			{
				return Rectangle.Empty;
			}

			return base.GetAttackBox(index);
		}

		public override int GetVulnerabilityBoxCount()
		{
			if (!IsStatueFormActive())
			{
				return 0;
			}

			return base.GetVulnerabilityBoxCount();
		}

		public override Rectangle GetVulnerabilityBox(int index)
		{
			if (!IsStatueFormActive())
			{
				return Rectangle.Empty;
			}

			return base.GetVulnerabilityBox(index);
		}

		/// <summary>
		/// The boss intro hands over to phase 1 once the base intro logic finishes.
		/// </summary>
		protected override void OnIntroEnd()
		{
			base.OnIntroEnd();
			_fsm.ChangeState((byte)PazuzuBossStates.StartPhase1);
		}

		/// <summary>
		/// The comparison is in float against the untruncated ratio, so an HP set by an int-cast
		/// threshold always counts as reached. Desperate never advances.
		/// </summary>
		private bool ShouldAdvancePhase()
		{
			bool result;
			switch (_phase)
			{
				case PhaseTypes.Healthy:
					result = (float)HP <= (float)MaxHP * Phase2RequiredHPRatio;
					break;
				case PhaseTypes.Unhealthy:
					result = (float)HP <= (float)MaxHP * Phase3RequiredHPRatio;
					break;
				default:
					result = false;
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps the phase to its idle state; Desperate and any other value fall through to
		/// IdlePhase3.
		/// </summary>
		private byte GetIdleState()
		{
			switch (_phase)
			{
				case PhaseTypes.Healthy:
					return (byte)PazuzuBossStates.IdlePhase1;
				case PhaseTypes.Unhealthy:
					return (byte)PazuzuBossStates.IdlePhase2;
				default:
					return (byte)PazuzuBossStates.IdlePhase3;
			}
		}

		/// <summary>
		/// The hit normal is replaced with Vector3.Zero before it reaches the pushback component.
		/// </summary>
		public override void InitializePushback(DamageInfo damageInfo, Vector3 normal)
		{
			_pushback.InitializePushback(damageInfo, Vector3.Zero);
		}

		/// <summary>
		/// Starts a statue bounce when a hit lands in the Healthy phase and carries DamageInfoEx;
		/// other hits only go through the base handling.
		/// </summary>
		public override bool Hurt(DamageInfo damageInfo)
		{
			bool wasHit = base.Hurt(damageInfo);

			DamageInfoEx damageInfoEx = damageInfo as DamageInfoEx;

			if (wasHit && _phase == PhaseTypes.Healthy && damageInfoEx != null)
			{
				BodyComponent.Displacement.Acceleration = new Vector3(BounceDecelX, FallAcceleration, 0f);
				// X speed points away from the attacker and grows 0.3 per consecutive hit, capped
				// at 3×. With the defaults: 100, then 130, up to 300 after 7 hits. Y is −120 for a
				// down attack and −300 otherwise.
				BodyComponent.Displacement.Speed = new Vector3((Position.X < damageInfo.Owner.Position.X ? -1 : 1) * BounceImpulseX * Math.Min(1f + _consecutiveHits * WING_PUSH_ACTIVE_WAVE_SCALE_DURATION, 3f), (damageInfoEx.IsDownAttack ? BounceDownAttackImpulseY : BounceNormalAttackImpulseY), 0f);
				BodyComponent.Displacement.MaxSpeed = new Vector3(0f, FallMaxSpeed, 0f);

				_consecutiveHits++;

				// Also sent while already bouncing. StateBouncePhase1's Killing step checks
				// NextState so a re-entry keeps the current speed.
				_fsm.ChangeState((byte)PazuzuBossStates.BouncePhase1);
			}

			return wasHit;
		}

		/// <summary>
		/// The flash is forwarded to the head so the whole giant body flashes with the boss.
		/// </summary>
		public override void StartHurtPaletteFlash()
		{
			base.StartHurtPaletteFlash();

			if (_giantHead != null)
			{
				_giantHead.StartHurtPaletteFlash();
			}
		}

		/// <summary>
		/// When the cleanup is not a kill, every giant head in the active scene is detached from
		/// its owner before the base cleanup.
		/// </summary>
		protected override void CleanupSpawnedAssets(bool kill)
		{
			if (!kill)
			{
				foreach (PazuzuGiantHead pazuzuGiantHead in Scene2d.Active.GetGameObjectsOfType<PazuzuGiantHead>())
				{
					pazuzuGiantHead.ClearOwner();
				}
			}

			base.CleanupSpawnedAssets(kill);
		}

		/// <summary>
		/// Segment 1 always draws one priority step above the head node. Other segments offset from
		/// the boss's own priority (front, depth &lt; 0.5) or from CoilBackPriority (back), clamped
		/// to [0, 1].
		/// </summary>
		public float GetPartPriority(float depth, int segmentIndex)
		{
			if (segmentIndex == 1)
			{
				return _giantHead.SegmentNodes[0].GameObject.GetRenderPriority() + Renderer.Singleton.PriorityManager.PriorityStep;
			}

			// The whole body shares one priority step. With a step of 0.01 and 10 segments, each
			// segment gets 0.001, so depth 0.25 adds 0.0005 and depth 0.75 adds 0.0005 over
			// CoilBackPriority.
			float priorityPerSegment = Renderer.Singleton.PriorityManager.PriorityStep * (1f / Math.Max(BodyPartCount, 1));
			if (depth < .5f)
			{
				return ParisMath.Clamp((GetRenderPriority() + priorityPerSegment * depth * 2f), 0f, 1f);
			}

			return ParisMath.Clamp((CoilBackPriority.GetRenderPriority() + priorityPerSegment * (depth - .5f) * 2f), 0f, 1f);
		}

		/// <summary>
		/// Cumulative arc lag of a segment behind the head. With BodyPartCount 10 and the defaults:
		/// index 3 gives 2 × 14 × 0.008 = 0.224; index 10 gives 8 × 0.112 + 5 × 0.008 + 0.05 =
		/// 0.986.
		/// </summary>
		public float GetForwardArcAngleOffset(int segmentIndex)
		{
			float offset = 0f;

			if (segmentIndex >= 1)
			{
				offset += FirstPartSpacing * ARC_ANGLE_SPACING_FACTOR;
			}

			if (segmentIndex >= 2)
			{
				// Capped at BodyPartCount − 1 so segments past the last body part add no further
				// middle spacing.
				offset += (Math.Min(segmentIndex, BodyPartCount - 1) - 1) * PartSpacing * ARC_ANGLE_SPACING_FACTOR;
			}

			// Only the tail index (BodyPartCount) or beyond gets the last-part spacing and the
			// fixed extra gap.
			if (segmentIndex >= BodyPartCount)
			{
				offset += LastPartSpacing * ARC_ANGLE_SPACING_FACTOR + ARC_ANGLE_SPACING_LAST;
			}

			return offset;
		}

		/// <summary>
		/// Lays out a segment on a rise-and-fall arc. The progress (0 to 1) comes from the timer
		/// minus the segment's lag, and it drives X travel, a sine height and the back/front depth
		/// switch.
		/// </summary>
		public PartOffset GetPlungeOffset(Vector2 origin, float moveTimer, int segmentIndex, int direction, float idleTimer, float idleIntensity)
		{
			// The two timer terms sum to 0.5 at the rise end and to 1 at the end of the fall. The
			// fall term is negative before that, so progress is held at 0 until the sum turns
			// positive.
			float offset = ParisMath.Clamp(ParisMath.Clamp(moveTimer / PlungeRiseDuration, 0f, 1f) * .5f 
					+ ((moveTimer - PlungeRiseDuration) / PlungeFallDuration) * .5f 
					- GetForwardArcAngleOffset(segmentIndex) / PLUNGE_ARC_ANGLE_OFFSET_DIVISOR, 0f, 1f);

			// X is piecewise linear in progress, times direction, plus a per-segment sine sway. Y
			// adds (1 − sin(progress·π)) × PlungeRiseHeight, so segments sit 192 px below origin
			// at both ends and level with origin at progress 0.5.
			Vector2 position = new Vector2(
				origin.X + (offset < PLUNGE_ARC_SPLIT_OFFSET ? (offset / PLUNGE_ARC_SPLIT_OFFSET) * PlungeRiseWidth : PlungeRiseWidth + (offset - PLUNGE_ARC_SPLIT_OFFSET) * PlungeFallWidth) * direction +
					(float)Math.Sin(idleTimer * PlungeIdleWaveSpeed + segmentIndex * PLUNGE_IDLE_WAVE_OFFSET_PER_PIECE) * idleIntensity * PlungeIdleWaveScaleMax,
				origin.Y + (1 - (float)Math.Sin(offset * Math.PI)) * PlungeRiseHeight
			);

			// Depth increases along the body inside the 0.46 range and is shifted into the back
			// band while rising.
			return new PartOffset(
				position, 
				ParisMath.Clamp((float)segmentIndex / Math.Max(BodyPartCount, 1), 0, 1) * DEPTH_RANGE + (offset < PLUNGE_ARC_SPLIT_OFFSET ? DEPTH_BACK_START : DEPTH_FRONT_START), 
				_giantHead.HorizontalFlipped, 
				_giantHead.VerticalFlipped);
		}

		/// <summary>
		/// Same structure as GetForwardArcAngleOffset, but with the coil factors. For index 3 of 10
		/// it gives 2 × 14 × 0.04 = 1.12 rad of lag.
		/// </summary>
		public float GetCoilAngleOffset(int segmentIndex)
		{
			float offset = 0f;

			if (segmentIndex >= 1)
			{
				offset += FirstPartSpacing * COIL_ROLL_ANGLE_SPACING_FACTOR;
			}

			if (segmentIndex >= 2)
			{
				offset += (Math.Min(segmentIndex, BodyPartCount - 1) - 1) * PartSpacing * COIL_ROLL_ANGLE_SPACING_FACTOR;
			}

			if (segmentIndex >= BodyPartCount)
			{
				offset += LastPartSpacing * COIL_ROLL_ANGLE_SPACING_FACTOR + COIL_ROLL_ANGLE_SPACING_LAST;
			}

			return offset;
		}

		/// <summary>
		/// Pixel lag along the roll. For index 3 of 10 with FirstPartSpacing 0 it gives 2 + 2 × 14
		/// × 0.6 = 18.8 px, and the tail adds 5 × 0.6 = 3 px more.
		/// </summary>
		public float GetCoilPositionOffset(int segmentIndex)
		{
			float offset = 0f;

			if (segmentIndex >= 1)
			{
				offset += FirstPartSpacing * COIL_ROLL_POSITION_SPACING_FACTOR + COIL_ROLL_POSITION_SPACING_FIRST;
			}

			if (segmentIndex >= 2)
			{
				offset += (Math.Min(segmentIndex, BodyPartCount - 1) - 1) * PartSpacing * COIL_ROLL_POSITION_SPACING_FACTOR;
			}

			if (segmentIndex >= BodyPartCount)
			{
				offset += LastPartSpacing * COIL_ROLL_POSITION_SPACING_FACTOR;
			}

			return offset;
		}

		/// <summary>
		/// Moves the body across the screen while winding it around a cylinder of CoilRollRadius.
		/// Each segment lags in both angle and position, so the coil appears to roll.
		/// </summary>
		public PartOffset GetCoilRollOffset(Vector2 origin, float timer, int segmentIndex, int direction)
		{
			float angle = -GetCoilAngleOffset(segmentIndex) + (timer) * CoilRollAngleSpeed;
			// The lag is subtracted along the travel direction, so later segments trail behind the
			// head.
			float position = GetCoilPositionOffset(segmentIndex) * -direction + timer * CoilRollPositionSpeed * direction;

			float cosinX = (float)Math.Cos(angle);
			float sinY = (float)Math.Sin(angle);
			// Depth is taken 0.5 rad ahead of the drawn angle and spans 0.04 to 0.96. Segments
			// cross the 0.5 priority split when cos(angle + 0.5) changes sign.
			float nextCosinX = (float)Math.Cos(angle + .5f);
			// Extra dip only while sin is positive: the full amount for the head, 2/3 for segment
			// 1, 1/3 for segment 2 and none from segment 3 on.
			float headDip = Math.Max(sinY * (1f - ParisMath.Clamp(segmentIndex / (float)COIL_ROLL_HEAD_EXTRA_DIP_SEGMENT_COUNT, 0f, 1f)), 0f);
			float headDepthScale = 1f;
			// The head's vertical swing uses 1.45 × radius, about 61 px with the default 42.
			if (segmentIndex == 0) headDepthScale *= 1.45f;

			// X is travel position plus (cos + 1) × 42 × −0.3 (0 to −25.2 px) plus head dip. The
			// head also leans 12 px in its facing direction.
			var offset = new PartOffset(
				new Vector2(
					origin.X + ((position) + (cosinX + 1) * (CoilRollRadius) * COIL_ROLL_Z_FACTOR * direction + (headDip * direction * COIL_ROLL_HEAD_EXTRA_DIP_OFFSET.X)) + (segmentIndex == 0 ? COIL_HEAD_FORWARD_LEAN_OFFSET * (_giantHead.HorizontalFlipped ? -1 : 1) : 0f),
					origin.Y + sinY * ((CoilRollRadius) * headDepthScale) + headDip * COIL_ROLL_HEAD_EXTRA_DIP_OFFSET.Y
				),
				nextCosinX * DEPTH_RANGE + .5f,
				_giantHead.HorizontalFlipped,
				_giantHead.VerticalFlipped
			);

			return offset;
		}

		/// <summary>
		/// Sweeps the body around a full ellipse sized from the game resolution. Each segment
		/// trails the head by its arc lag divided by FIRE_DROP_ARC_ANGLE_OFFSET_DIVISOR.
		/// </summary>
		public PartOffset GetFireDropMovementOffset(Vector2 origin, float timer, int segmentIndex, int direction)
		{
			float arcAngleOffset = ParisMath.Clamp(timer / FireDropAppearDuration - GetForwardArcAngleOffset(segmentIndex) / FIRE_DROP_ARC_ANGLE_OFFSET_DIVISOR, 0f, 1f) * ((float)Math.PI * 2);
			// Adding π/2 starts every segment at cos = 0, sin = 1, that is origin.X and 0.95 ×
			// game height from origin.Y. Direction sets the turning sense.
			float angle = arcAngleOffset * direction + (float)Math.PI * .5f;

			// The X radius uses half the width and the Y radius the full height, both scaled by
			// FireDropArcRadiusScale. Segments are at back depth for the first half turn and at
			// front depth after.
			var offset = new PartOffset(
				new Vector2(
					origin.X + (float)Math.Cos(angle) * (EngineSettings.Singleton.GameResolution.X / 2) * FireDropArcRadiusScale.X,
					origin.Y + (float)Math.Sin(angle) * EngineSettings.Singleton.GameResolution.Y * FireDropArcRadiusScale.Y
				),
				ParisMath.Clamp((float)segmentIndex / Math.Max(BodyPartCount, 1), 0f, 1f) * DEPTH_RANGE + (arcAngleOffset < Math.PI ? DEPTH_BACK_START : DEPTH_FRONT_START),
				_giantHead.HorizontalFlipped,
				_giantHead.VerticalFlipped
			);

			return offset;
		}

		/// <summary>
		/// Splits the body into two wings at BodyPartCount / 2 (integer division). The front half
		/// measures lag from the head and the back half from the tail. With 10 parts, index 2 gives
		/// 0.112, index 7 gives 0.09 + 2 × 0.112 = 0.314, and the tail (index 10) gives 0.
		/// </summary>
		public float GetWingPushAngleOffset(int segmentIndex)
		{
			float offset = 0f;

			if (segmentIndex < BodyPartCount / 2)
			{
				if (segmentIndex >= 1)
				{
					offset += FirstPartSpacing * WING_PUSH_ARC_ANGLE_SPACING_FACTOR;
				}

				if (segmentIndex >= 2)
				{
					offset += (segmentIndex - 1) * PartSpacing * WING_PUSH_ARC_ANGLE_SPACING_FACTOR;
				}
			}
			else
			{
				// Only real body parts below the tail index get the last-part gap, so the tail
				// itself leads its wing.
				if (segmentIndex < BodyPartCount)
				{
					offset += LastPartSpacing * WING_PUSH_ARC_ANGLE_SPACING_FACTOR + WING_PUSH_ARC_ANGLE_SPACING_LAST;
				}

				if (segmentIndex < BodyPartCount - 1)
				{
					offset += (BodyPartCount - 1 - segmentIndex) * PartSpacing * WING_PUSH_ARC_ANGLE_SPACING_FACTOR;
				}
			}

			return offset;
		}

		/// <summary>
		/// Opens both wings from straight down (π/2) toward WingPushArcAngleEnd over
		/// WingPushAppearDuration. It then adds a circular sway, and during the outro flings the
		/// segments outward.
		/// </summary>
		public PartOffset GetWingPushOffset(Vector2 origin, float movementTimer, int segmentIndex, int direction, float outroTimer)
		{
			// The front half turns one way and the back half the other, so the two halves spread
			// as opposite wings.
			int rotDir = segmentIndex < BodyPartCount / 2 ? 1 : -1;
			float arcAngleOffsetMax = ParisMath.DegreeToRadian(WingPushArcAngleEnd);
			// Each segment's angle is clamped between 0 and the maximum after subtracting its lag.
			// Segments with larger lag therefore stay at π/2 longer.
			float arcAngleOffset = ParisMath.Clamp(ParisMath.Clamp(movementTimer / WingPushAppearDuration, 0f, 1f) * arcAngleOffsetMax - GetWingPushAngleOffset(segmentIndex), 0f, arcAngleOffsetMax) * rotDir * direction + (float)Math.PI * .5f;
			Vector2 resolution = EngineSettings.Singleton.GameResolution;

			// The cube makes the outro start slowly: halfway through it has moved 0.125 of the
			// way.
			float outroProgress = ParisMath.Clamp(outroTimer / WingPushOutroDuration, 0f, 1f);
			float y = (float)Math.Sin(arcAngleOffset);
			float x = (float)Math.Cos(arcAngleOffset);
			outroProgress = outroProgress * outroProgress * outroProgress;

			// Radius grows by up to 1.2 × width in X, and the Y term shrinks by 0.3 × height. The
			// sway starts after the appear duration, ramps in over 0.3 s and fades as the outro
			// progresses.
			var offset = new PartOffset(
				new Vector2(
					origin.X + x * (resolution.X / 2 * WingPushRadiusScale.X + outroProgress * resolution.X * 1.2f) + (movementTimer > WingPushAppearDuration ? (float)Math.Sin(movementTimer * WingPushIdleWaveSpeed + segmentIndex * WING_PUSH_ACTIVE_WAVE_OFFSET_PER_PIECE) * ParisMath.Clamp((movementTimer - WingPushAppearDuration) / WING_PUSH_ACTIVE_WAVE_SCALE_DURATION, 0f, 1f) * (1f - outroProgress) * WingPushIdleWaveScaleMax : 0f) + (segmentIndex == 0 ? WING_PUSH_HEAD_FORWARD_LEAN_OFFSET * (_giantHead.HorizontalFlipped ? -1 : 1) : 0f),
					origin.Y + y * (resolution.Y * WingPushRadiusScale.Y + outroProgress * resolution.Y * COIL_ROLL_Z_FACTOR) + (movementTimer > WingPushAppearDuration ? (float)Math.Cos(movementTimer * WingPushIdleWaveSpeed + segmentIndex * WING_PUSH_ACTIVE_WAVE_OFFSET_PER_PIECE) * ParisMath.Clamp((movementTimer - WingPushAppearDuration) / WING_PUSH_ACTIVE_WAVE_SCALE_DURATION, 0f, 1f) * (1f - outroProgress) * WingPushIdleWaveScaleMax : 0f)
				),
				ParisMath.Clamp((float)segmentIndex / Math.Max(BodyPartCount, 1), 0f, 1f),
				(rotDir < 0 && segmentIndex != BodyPartCount ? !_giantHead.HorizontalFlipped : _giantHead.HorizontalFlipped),
				_giantHead.VerticalFlipped
			);

			return offset;
		}

		/// <summary>
		/// Lag measured from the tail end. With 10 parts, index 0 gives 0.09 + 8 × 0.112 = 0.986,
		/// indices 8 and 9 give 0.09, and the tail gives 0. The head therefore trails furthest.
		/// </summary>
		public float GetScorpionStingAngleOffset(int segmentIndex)
		{
			float offset = 0f;

			if (segmentIndex < BodyPartCount)
			{
				offset += LastPartSpacing * ARC_ANGLE_SPACING_FACTOR + ARC_ANGLE_SPACING_LAST;
			}

			if (segmentIndex < BodyPartCount - 1)
			{
				offset += (BodyPartCount - 2 - segmentIndex) * PartSpacing * ARC_ANGLE_SPACING_FACTOR;
			}

			return offset;
		}

		/// <summary>
		/// Called at the start of a sting so the impact sound plays once, when the strike
		/// completes.
		/// </summary>
		public void StartScorpionSting()
		{
			_shouldStingerPlayImpactSound = true;
		}

		/// <summary>
		/// Curls the tail into a spiral arc. It bounces during the warning, snaps to the full angle
		/// during the move, and drops offscreen in the outro. It also plays the impact sound as a
		/// side effect.
		/// </summary>
		public PartOffset GetScorpionStingOffset(Vector2 origin, float movementTimer, int segmentIndex, int direction, float outroTimer)
		{
			float segmentRatio = ParisMath.Clamp((float)segmentIndex / BodyPartCount, 0f, 1f);
			float offsetTimerWarning = ParisMath.Clamp(movementTimer / ScorpionStingWarningDuration, 0f, 1f);
			float offsetTimerMotion = ParisMath.Clamp((movementTimer - ScorpionStingWarningDuration) / ScorpionStingMoveDuration, 0f, 1f);

			// During the warning, sin(w·π) × 0.3 + w × 0.3 peaks near 0.45 and ends at 0.3. The
			// move then continues from that same 0.3 as m³ + 0.3, clamped to 1 by m ≈ 0.89.
			float offsetTimer = offsetTimerWarning < 1f ? (float)Math.Sin(offsetTimerWarning * Math.PI) * ScorpionStingWarningBounceRatio + offsetTimerWarning * ScorpionStingEndRatio :
				ParisMath.Clamp(offsetTimerMotion * offsetTimerMotion * offsetTimerMotion + ScorpionStingEndRatio, 0, 1f);
			
			float outroProgress = 0f;
			// Reached once the move phase completes, and only while the flag from
			// StartScorpionSting is set.
			if (offsetTimerMotion >= 1f && _shouldStingerPlayImpactSound)
			{
				AudioManager.Singleton.PlaySound(TailAttackImpactSound);
				_shouldStingerPlayImpactSound = false;
			}

			if (outroTimer > 0)
			{
				outroProgress = ParisMath.Clamp(outroTimer / ScorpionStingOutroDuration, 0f, 1f);
				outroProgress = outroProgress * outroProgress * outroProgress;
			}

			float angleMax = ParisMath.DegreeToRadian(ScorpionStingAngleEnd);
			// Angle runs 0 to 225° (in radians) per segment, negated by direction so the curl
			// opens away from the facing side.
			float arcAngleOffset = (ParisMath.Clamp(offsetTimer - GetScorpionStingAngleOffset(segmentIndex) / SCORPION_STING_ARC_ANGLE_OFFSET_DIVISOR, 0f, 1f) * angleMax + SCORPION_STING_ANGLE_START) * -direction;

			// Interpolates from the end radius at the head (1 px) to the start radius at the tail
			// (128 px).
			var spiralRadius = (1 - segmentRatio) * (ScorpionStingSpiralRadiusEnd - ScorpionStingSpiralRadiusStart) + ScorpionStingSpiralRadiusStart;

			var offset = new PartOffset(
				new Vector2(
					origin.X - (float)Math.Sin(arcAngleOffset + direction * outroProgress * Math.PI / 2f) * spiralRadius * ScorpionStingRadiusScale.X,
					origin.Y + (float)Math.Cos(arcAngleOffset) * spiralRadius * ScorpionStingRadiusScale.Y + Math.Max((BodyPartCount - 1 - segmentIndex - (BodyPartCount/2)) * 8, 0) + Math.Max(SCORPION_STING_PRE_DOWN_SHIFT_TIME - movementTimer, 0) * SCORPION_STING_PRE_DOWN_SHIFT_Y + outroProgress * EngineSettings.Singleton.GameResolution.Y
				),
				(1 - segmentRatio) * DEPTH_RANGE + DEPTH_BACK_START,
				(segmentIndex > 0 && segmentIndex < BodyPartCount ? !_giantHead.HorizontalFlipped : _giantHead.HorizontalFlipped),
				_giantHead.VerticalFlipped
			);

			return offset;
		}

		/// <summary>
		/// Spreads the body vertically and waves it side to side, then lifts it up by twice the
		/// game height. All segments stay at back depth.
		/// </summary>
		public PartOffset GetGiantIntroOffset(Vector2 origin, float movementTimer, int segmentIndex, float idleTimer)
		{
			float segmentRatio = ParisMath.Clamp((float)segmentIndex / BodyPartCount, 0f, 1f);
			float spreadFactor = ParisMath.Clamp((movementTimer - GIANT_INTRO_SPREAD_DELAY) / GIANT_INTRO_SPREAD_DURATION, 0f, 1f);
			float risingFactor = ParisMath.Clamp((movementTimer - GIANT_INTRO_RISE_DELAY) / GIANT_INTRO_RISE_DURATION, 0f, 1f);

			// Sine easing makes the spread start quickly and settle at 1.
			spreadFactor = (float)Math.Sin(spreadFactor * Math.PI / 2);
			float waveTimer = idleTimer * spreadFactor * GIANT_INTRO_WAVE_SPEED + GIANT_INTRO_WAVE_OFFSET_PER_PIECE * segmentIndex;

			var offset = new PartOffset(
				new Vector2(
					origin.X + (float)Math.Sin(waveTimer) * (waveTimer % (4 * Math.PI) < 2 * Math.PI ? GIANT_INTRO_WAVE_INTENSITY_A : GIANT_INTRO_WAVE_INTENSITY_B) * spreadFactor,
					origin.Y + (segmentIndex - BodyPartCount / 2) * spreadFactor * GIANT_INTRO_SPREAD_AMOUNT - (risingFactor * EngineSettings.Singleton.GameResolution.Y * 2f)
				),
				segmentRatio * DEPTH_RANGE + (DEPTH_BACK_START),
				_giantHead.HorizontalFlipped,
				_giantHead.VerticalFlipped
			);

			return offset;
		}

		/// <summary>
		/// Phase 1 setup: resets the hit streak and HP floor. The timer is zeroed, so the first
		/// cycle moves straight on to IdlePhase1.
		/// </summary>
		private void StateStartPhase1(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					_phase = PhaseTypes.Healthy;
					_consecutiveHits = 0;
					_localTimer = 0f;

					MinHP = (int)(Phase2RequiredHPRatio * MaxHP);
					break;
				case FSM.StateStep.Cycling:
					_localTimer -= deltaTime;
					if (_localTimer <= 0f)
					{
						_fsm.ChangeState(GetIdleState());
					}
					break;
				case FSM.StateStep.Flickering:
				case FSM.StateStep.Exiting:
				case FSM.StateStep.Killing:
					break;
			}
		}

		/// <summary>
		/// Statue idle. It replays the idle animation only once horizontal motion has stopped, and
		/// leaves for phase 2 when HP reaches the threshold.
		/// </summary>
		private void StateIdlePhase1(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					if (BodyComponent.Displacement.Speed.X == 0f)
					{
						PlayAnimation(GetIdleAnimName(), false, 1f);
					}
					return;
				case FSM.StateStep.Cycling:
					if (BodyComponent.Displacement.Speed.X == 0f)
					{
						PlayAnimation(GetIdleAnimName(), false, 1f);
					}

					if (ShouldAdvancePhase())
					{
						_fsm.ChangeState((byte)PazuzuBossStates.StartPhase2);
					}
					break;
			}
		}

		/// <summary>
		/// Statue bounce after a hit, using the speeds set by Hurt. It reflects off walls and the
		/// floor until the landing is too soft or the phase should advance.
		/// </summary>
		private void StateBouncePhase1(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					PlayAnimation("Statue45", false, 1f);

					// Faces the direction of travel.
					HorizontalFlipped = BodyComponent.Displacement.Speed.X < 0f;
					_timeSinceLastHit = 0f;
					_hitFloorCount = 0;

					break;
				case FSM.StateStep.Cycling:
					// A wall hit is a nonzero X collision against the current X speed. X is
					// reversed and scaled by 1.2, up to 300. Rising Y is scaled by 1.1 but kept at
					// −150 or slower, so (−300, −200) becomes (300, −150).
					if (Math.Abs(BodyComponent.PlayfieldCollision.X) != 0f && Math.Sign(BodyComponent.Displacement.Speed.X) == -Math.Sign(BodyComponent.PlayfieldCollision.X))
					{
						BodyComponent.Displacement.Speed = new Vector3(
							-Math.Sign(BodyComponent.Displacement.Speed.X) * Math.Min(Math.Abs(BodyComponent.Displacement.Speed.X) * Math.Abs(BounceHorizontalReboundMultiplier.X), BounceImpulseX * 3f),
							BodyComponent.Displacement.Speed.Y < 0 ? Math.Max(BodyComponent.Displacement.Speed.Y * Math.Abs(BounceHorizontalReboundMultiplier.Y), -150f) : BodyComponent.Displacement.Speed.Y,
							0f);
						HorizontalFlipped = BodyComponent.Displacement.Speed.X < 0f;
					}

					if (_hitFloorCount > 0)
					{
						_timeSinceLastHit += deltaTime;
					}

					// Landing means downward speed plus a Y collision with the playfield.
					if (BodyComponent.Displacement.Speed.Y > 0 && BodyComponent.HasCollidedWithPlayfieldOnY)
					{
						_hitFloorCount++;

						// Ends the bounce on a landing slower than 0.3 × FallMaxSpeed. With a
						// FallMaxSpeed of 400, anything under 120 settles into idle.
						if (BodyComponent.Displacement.Speed.Y < FallMaxSpeed * WING_PUSH_ACTIVE_WAVE_SCALE_DURATION || ShouldAdvancePhase())
						{
							_fsm.ChangeState(GetIdleState());
						}
						else
						{
							// Otherwise the boss rebounds: X is scaled by 1.2 (capped at 300) and
							// Y is reversed at 0.7, so a 200 landing leaves at −140.
							BodyComponent.Displacement.Speed = new Vector3(Math.Sign(BodyComponent.Displacement.Speed.X) * Math.Min(Math.Abs(BodyComponent.Displacement.Speed.X) * Math.Abs(BounceVerticalReboundMultiplier.X), BounceImpulseX * 3f), -BodyComponent.Displacement.Speed.Y * Math.Abs(BounceVerticalReboundMultiplier.Y), 0);

							// Keeps a minimum sideways drift of 30; a zero X speed picks a random
							// side.
							if (Math.Abs(BodyComponent.Displacement.Speed.X) < BounceVerticalReboundMinSpeedX)
							{
								int bounceXDir = Math.Sign(BodyComponent.Displacement.Speed.X);
								if (bounceXDir == 0)
								{
									bounceXDir = (ParisMath.GetRandom(BehaviorRandomizer) < .5 ? -1 : 1);
								}

								BodyComponent.Displacement.Speed = ParisMath.WithX(BodyComponent.Displacement.Speed, bounceXDir * BounceVerticalReboundMinSpeedX);
							}
						}
					}

					break;
				case FSM.StateStep.Killing:
					// On leaving for a non-bounce state when the phase should advance, the speed
					// becomes MaxSpeed, which has no X component and the full fall speed in Y.
					if (this._fsm.NextState != (byte)PazuzuBossStates.BouncePhase1 && ShouldAdvancePhase())
					{
						BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;
					}
					break;
			}
		}

		/// <summary>
		/// Breaks the statue: disables its body, spawns the debris effect and the pooled giant
		/// head, and makes the boss itself invisible and harmless. The timer is zeroed, so the next
		/// cycle enters IdlePhase2.
		/// </summary>
		private void StateStartPhase2(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					BodyComponent.Enabled = false;

					// The debris effect copies the statue's facing.
					GameObjectPoolManager.Singleton.SpawnObject(STATUE_BREAK_FX_TEMPLATE, Position, true).HorizontalFlipped = HorizontalFlipped;
					_giantHead = (PazuzuGiantHead)GameObjectPoolManager.Singleton.SpawnObject(GIANT_HEAD_TEMPLATE, Position, true);
					// The owner must be set before StartGiantIntro so the head can use this boss's
					// layout methods.
					_giantHead.SetupOwner(this);
					_giantHead.StartGiantIntro();

					CanBeHurt = false;
					CanDoDamage = false;

					_phase = PhaseTypes.Unhealthy;

					Animator.Visible = false;
					_localTimer = 0f;

					// Overkill from the last statue hit is discarded: HP snaps to the phase-2
					// threshold (850 of 1000) and the floor moves to the phase-3 threshold (400).
					HP = (int)(Phase2RequiredHPRatio * MaxHP);
					MinHP = (int)(Phase3RequiredHPRatio * MaxHP);

					AudioManager.Singleton.PlaySound(StatueBreakSound1);
					AudioManager.Singleton.PlaySound(StatueBreakSound2);
					break;
				case FSM.StateStep.Cycling:
					_localTimer -= deltaTime;
					if (_localTimer <= 0f)
					{
						_fsm.ChangeState(GetIdleState());
					}
					break;
				case FSM.StateStep.Flickering:
				case FSM.StateStep.Exiting:
				case FSM.StateStep.Killing:
					break;
			}
		}

		/// <summary>
		/// Phase 2 has no behaviour here beyond watching for the phase-3 threshold.
		/// </summary>
		private void StateIdlePhase2(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Cycling:
					if (ShouldAdvancePhase())
					{
						_fsm.ChangeState((byte)PazuzuBossStates.StartPhase3);
					}
					break;
			}
		}

		/// <summary>
		/// Phase 3 setup: HP snaps to the phase-3 threshold and the floor drops to 1. The zero
		/// timer hands over to IdlePhase3 on the next cycle.
		/// </summary>
		private void StateStartPhase3(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					_phase = PhaseTypes.Desperate;

					Animator.Visible = false;
					_localTimer = 0f;

					HP = (int)(Phase3RequiredHPRatio * MaxHP);
					MinHP = 1;

					break;

				case FSM.StateStep.Cycling:
					_localTimer -= deltaTime;
					if (_localTimer <= 0f)
					{
						_fsm.ChangeState(GetIdleState());
					}
					break;
				case FSM.StateStep.Flickering:
				case FSM.StateStep.Exiting:
				case FSM.StateStep.Killing:
					break;
			}
		}

		/// <summary>
		/// Keeps the statue sprite hidden and waits for HP to reach the floor of 1.
		/// </summary>
		private void StateIdlePhase3(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					Animator.Visible = false;
					break;
				case FSM.StateStep.Cycling:
					if (HP <= 1)
					{
						_fsm.ChangeState((byte)PazuzuBossStates.PreDeath);
					}
					break;
			}
		}

		/// <summary>
		/// Hands the ending to the head. The boss stays here until FinishPreDeath lowers the floor
		/// and kills it.
		/// </summary>
		private void StatePreDeath(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					MinHP = 1;
					_giantHead.StartPreDeath();
					break;
				case FSM.StateStep.Cycling:
				case FSM.StateStep.Flickering:
				case FSM.StateStep.Exiting:
				case FSM.StateStep.Killing:
					break;
			}
		}

		/// <summary>
		/// Stops the appear sound when dying starts; the base dying logic then runs for every step.
		/// </summary>
		protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
		{
			switch (stateStep)
			{
				case FSM.StateStep.Entering:
					AudioManager.Singleton.StopSound(AppearOnScreenSound, false);
					break;
				case FSM.StateStep.Cycling:
					break;
				case FSM.StateStep.Flickering:
					break;
				case FSM.StateStep.Exiting:
					break;
				case FSM.StateStep.Killing:
					break;
			}
			base.StateDying(stateStep, deltaTime);
		}
	}
}
