/*
 * Tuning values for the Squire and Paladin characters: asset paths, timings, physics, combat
 * numbers, feedback colours and vibration. Most are compile-time constants or readonly fields.
 * Several are properties that recompute on each read, starting from a base value and applying a
 * multiplier or bonus that GameGoblin.HasKey may write for a given CodeKey. A read of such a
 * property reflects the keys active at that moment. Y grows downward here: gravity values are
 * positive, while jump, launch and bounce impulses are negative.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Paris;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Save;
using Paris.Engine.System;
using Paris.Engine.System.Achievements;
using Paris.Game.System;

namespace Paris.Game.Data
{
    public static class PlayerSettings
    {
        public const string SQUIRE_TEMPLATE = "Squire";
        public const string PALADIN_TEMPLATE = "Paladin";

        public const string SWIPE_ANIMATION_SET = "2d\\Animations\\FX\\Swipes\\Swipes";
        public const string DEAD_FX_ANIMATION_SET = "2d\\Animations\\FX\\PaladinDeath\\PaladinDeath";
        public const string PUFF_FX_PROJECT = "FX\\PuffVFX";
        public const string PUNCH_ANIMATION_SET = "2d\\Animations\\FX\\Punch\\Punch";
        public const string WEAPON_BREAK_FX_PROJECT = "FX\\WeaponBreakVFX";
        public const string WISP_FX_PROJECT = "FX\\WispFX";
        public const string WISP_SPAWN_FX_PROJECT = "FX\\WispSpawnFX";
        public const string PALADIN_EXPLOSION_PROJECT_TEMPLATE = "FX\\PaladinExplosionFX";
        public const string GRAPPLE_BREAK_FX_PROJECT = "FX\\GrappleBreakFX";

        public const string SEND_TO_STORAGE_POPUP_ANIMATION_SET = "2d\\Animations\\Menu\\HUD\\SentToStorage\\SentToStorage";
        /// <summary>
        /// Both popups share the same offset, 48 above the anchor in this Y-down space.
        /// </summary>
        public static readonly Vector2 SEND_TO_STORAGE_POPUP_OFFSET = new Vector2(0, -48);
        public static readonly Vector2 SEND_TO_EQUIPMENT_POPUP_OFFSET = new Vector2(0, -48);

        public static readonly Vector2 CAMERA_LOOK_OFFSET = new Vector2(0, -16);

        public const int MAX_EQUIPPED_WEAPONS = 4;
        public const int WEAPON_BASE_SPIRIT_BURDEN = 50;
        public const float WEAPON_THROW_SPEED = 300;
        /// <summary>
        /// Equal to WEAPON_DURABILITY_WARNING_VALUE, so a single hit's loss matches the warning
        /// threshold.
        /// </summary>
        public const int WEAPON_DURABILITY_LOSS_ON_HIT = 4;
        public const int WEAPON_DURABILITY_WARNING_VALUE = 4;
        public const float BACKBUFFER_DURATION = 0.15f;
        public const float BACKBUFFER_BACKSTEP_DURATION = 0.2f;

        /// <summary>
        /// The hurt pause, 0.08, is twice the successful-hit pause and four times the
        /// danger-trigger pause.
        /// </summary>
        public const float DRAMATIC_PAUSE_SUCCESSFUL_HIT_DURATION = 0.04f;
        public const float DRAMATIC_PAUSE_TRIGGER_DANGER_DURATION = 0.02f;
        public const float DRAMATIC_PAUSE_HURT_DURATION = 0.08f;

        public const float FALL_TOLERANCE_TIME = 0.05f;
        public const float FALLTHROUGH_DURATION = 0.07f;
        /// <summary>
        /// The multiplier starts at 1, so the base value stands unless HasKey writes another
        /// through ref. It is clamped to at least 0.1, so a key of 0 gives (0, 150, 0) and a key of
        /// 2 gives (0, 3000, 0).
        /// </summary>
        public static Vector3 GRAVITY_ACCEL
        {
            get
            {
                Vector3 vec = new Vector3(0, 1500, 0);
                float multiplier = 1.0f;
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.Gravity, ref multiplier);
                multiplier = Math.Max(0.1f, multiplier);
                return vec*multiplier;
            }
        }
        /// <summary>
        /// Unlike the gravity values, this multiplier is not clamped: 1.5 gives -510, and 0 gives
        /// no jump impulse.
        /// </summary>
        public static float JUMP_IMPULSE
        {
            get
            {
                float multiplier = 1.0f;
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.JumpPower, ref multiplier);
                return -340 * multiplier;
            }
        }
        /// <summary>
        /// Scaled by the same Gravity key and the same 0.1 floor as GRAVITY_ACCEL, so both move
        /// together; a key of 0.5 gives 500 here and 750 there.
        /// </summary>
        public static float JUMP_GRAVITY_ACCEL
        {
            get
            {
                float multiplier = 1.0f;
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.Gravity, ref multiplier);
                multiplier = Math.Max(0.1f, multiplier);
                return 1000*multiplier;
            }
        }
        /// <summary>
        /// Negative speeds point upward, so both thresholds are rising speeds.
        /// </summary>
        public const float JUMP_PEAK_REQUIRED_SPEED = -60;
        public const float JUMP_EARLY_FALL_MIN_SPEED = -100;
        public const float LAND_DURATION = 0.1f;
        public const float HARD_LAND_HEIGHT = 150;
        public const float FORCE_DROP_HEIGHT = 32f;
        /// <summary>
        /// Not scaled by the Gravity key, unlike the two gravity accelerations.
        /// </summary>
        public static readonly Vector3 GRAVITY_MAX = new Vector3(0, 300, 0);
        public const float HARD_LAND_PENALTY_DURATION = 0.2f;
        public const float HARD_LAND_DURATION = 0.5f;
        public const float LAND_RUMBLE_DURATION = 0.03f;

        public const float SQUIRE_GROUND_ACCELERATION_X = 720;
        public const float SQUIRE_GROUND_DECELERATION_X = 1440;

        /// <summary>
        /// Built on SQUIRE_SWING_DISTANCE_GROW (80), so editing that swing constant also changes
        /// this speed; a WalkSpeed key of 1.25 gives 100.
        /// </summary>
        public static float SQUIRE_WALK_MAX_SPEED_X
        {
            get
            {
                float multiplier = 1.0f;
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.WalkSpeed, ref multiplier);
                return SQUIRE_SWING_DISTANCE_GROW*multiplier;
            }
        }

        public const float SQUIRE_IN_AIR_ACCELERATION_X = 720;
        public const float SQUIRE_IN_AIR_DECELERATION_X = 720;

        public const float SQUIRE_EJECT_OFFSET_Y = -24f;
        public const float SQUIRE_EJECT_IMPULSE = -360f;
        public const float SQUIRE_EJECT_START_SPEED_MULTIPLIER_X = 3f;
        public const float SQUIRE_EJECT_DECELERATION_X = 650f;

        public static readonly Vector3 SQUIRE_DEATH_HIT_IMPULSE = new Vector3(-180, -150, 0);

        public const float SQUIRE_JUMP_IN_PALADIN_SPLINE_CONTROL_Y = 400;
        public const float SQUIRE_JUMP_IN_PALADIN_DURATION = 0.6f;
        public const float SQUIRE_SWING_REVERSE_HEIGHT = 24f;
        public const float SQUIRE_SWING_ACCEL = 20f;
        public const float SQUIRE_SWING_MAX_SPEED = 4f;
        public const float SQUIRE_SWING_HOLD_SPEED_MULTIPLIER = 1.5f;
        public const float SQUIRE_SWING_HOLD_DISTANCE_GROW_MULTIPLIER = 2.5f;
        public const float SQUIRE_SWING_SPEED_FACTOR = 100f;
        public const float SQUIRE_SWING_SPEED_RATIO_MIN = 0.2f;
        public const float SQUIRE_SWING_SPEED_RATIO_MAX = 1f;
        public const float SQUIRE_SWING_DISTANCE_MIN = 48f;
        public const float SQUIRE_SWING_DISTANCE_GROW = 80f;
        public const float SQUIRE_SWING_GROW_SPEED_MULTIPLIER = 1.2f;
        public const float SQUIRE_SWING_LAUNCH_IMPULSE = -280f;
        public const float SQUIRE_CLIMB_SPEED = 70f;
        public const int SQUIRE_CLIMB_LADDER_TOP_BORDER = 7;
        public const int SQUIRE_CLIMB_LADDER_TOP_FALLTHROUGH_RANGE = 12;

        public const float SQUIRE_DEATH_HIT_DURATION = 2f;
        public const float SQUIRE_DEATH_HIT_IMPULSE_DECELERATION_X = 270;

        public const float SQUIRE_HIT_WALL_PUSHBACK = 75f;

        public const float PALADIN_GROUND_ACCELERATION_X = 240;
        public const float PALADIN_GROUND_DECELERATION_X = 480;
        /// <summary>
        /// Uses the same base constant and WalkSpeed key as SQUIRE_WALK_MAX_SPEED_X, so the two
        /// walk speeds are always equal even though their accelerations differ.
        /// </summary>
        public static float PALADIN_WALK_MAX_SPEED_X
        {
            get
            {
                float multiplier = 1.0f;
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.WalkSpeed, ref multiplier);
                return SQUIRE_SWING_DISTANCE_GROW*multiplier;
            }
        }

        public const float PALADIN_IN_AIR_ACCELERATION_X = 210;
        public const float PALADIN_IN_AIR_DECELERATION_X = 360;

        public const float PALADIN_WALK_PUFF_INTERVAL = 0.2f;
        public static readonly Vector3 PALADIN_WALK_PUFF_OFFSET = new Vector3(-10, -1, 0);
        /// <summary>
        /// Positive Y moves the attachment 6 down while crouching.
        /// </summary>
        public static readonly Vector3 PALADIN_ATTACHMENT_CROUCH_OFFSET = new Vector3(0, 6, 0);

        public const int PALADIN_DOWN_ATTACK_SIDE_IMPULSE_REQUIREMENT = 2;
        public const float PALADIN_DOWN_ATTACK_SIDE_MAX_SPEED_REQ = 70;
        /// <summary>
        /// The cap equals the base plus two increments (60 + 30 + 30 = 120).
        /// </summary>
        public const float PALADIN_DOWN_ATTACK_SIDE_IMPULSE_X_BASE = 60;
        public const float PALADIN_DOWN_ATTACK_SIDE_IMPULSE_X_INCREMENT = 30;
        public const float PALADIN_DOWN_ATTACK_SIDE_IMPULSE_X_MAX = 120;
        public const float PALADIN_DOWN_ATTACK_REPULSE_SPEED_X = 240f;
        /// <summary>
        /// Equals 8/60, about 0.133.
        /// </summary>
        public const float PALADIN_DOWN_ATTACK_SWAP_WINDOW = (8f / 60f);

        public const float PALADIN_AIR_UP_ATTACK_SIDE_IMPULSE_X = 60;

        public const float PALADIN_SQUIRE_DETECTION_OFFSET_Y = -12;
        public const float PALADIN_SQUIRE_DETECTION_RADIUS = 36;
        /// <summary>
        /// Computed from the radius so the two stay consistent; 36 squared is 1296.
        /// </summary>
        public const float PALADIN_SQUIRE_DETECTION_RADIUS_SQUARED = PALADIN_SQUIRE_DETECTION_RADIUS * PALADIN_SQUIRE_DETECTION_RADIUS;
        
        /// <summary>
        /// RiseImpulse scales this upward impulse without a clamp; a key of 2 gives -660.
        /// </summary>
        public static float PALADIN_AIR_UP_ATTACK_THRUST_IMPULSE_Y
        {
            get
            {
                float multiplier = 1.0f;
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.RiseImpulse, ref multiplier);
                return -330 * multiplier;
            }
        }

        /// <summary>
        /// DownStabImpulse scales the bounce the same way; a key of 0.5 gives -130.
        /// </summary>
        public static float PALADIN_DOWN_ATTACK_BOUNCE_IMPULSE_Y
        {
            get
            {
                float multiplier = 1.0f;
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.DownStabImpulse, ref multiplier);
                return -260 * multiplier;
            }
        }

        /// <summary>
        /// The BackdashImpulse multiplier scales the whole vector, horizontal and upward parts
        /// alike: 2 gives (400, -240, 0).
        /// </summary>
        public static Vector3 PALADIN_BACKSTEP_IMPULSE
        {
            get
            {
                float multiplier = 1.0f;
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.BackdashImpulse, ref multiplier);
                return new Vector3(200, -120, 0) * multiplier;
            }
        }
        public const float PALADIN_BACKSTEP_INVULNERABILITY_DURATION = 0.3f;
        public const float PALADIN_BACKSTEP_QUICK_REVERSAL_DURATION = 0.035f;
        public const float PALADIN_BACKSTEP_COOLDOWN_DURATION = 0.5f;
        public const float PALADIN_BACKSTEP_OVERRIDE_IDLE_DURATION = 0.15f;
        public const float PALADIN_BACKSTEP_DECELERATION = 360f;
        public const float PALADIN_BACKSTEP_POST_TRAIL_DURATION = 0.1f;
        /// <summary>
        /// Five palettes of four colours each. The first three are identical, and the last two step
        /// toward darker blues, the final one starting with black.
        /// </summary>
        public static readonly Color[][] PALADIN_BACKSTEP_TRAIL_PALETTES = { new Color[]{ new Color( 39, 158, 254), 
                                                                                        new Color( 39, 158, 254),
                                                                                        new Color(174, 206, 254),
                                                                                        new Color(238, 238, 238)},
                                                                                        
                                                                             new Color[]{ new Color( 39, 158, 254),
                                                                                        new Color( 39, 158, 254),
                                                                                        new Color(174, 206, 254),
                                                                                        new Color(238, 238, 238)},
                                                                             
                                                                             new Color[]{ new Color( 39, 158, 254),
                                                                                        new Color( 39, 158, 254),
                                                                                        new Color(174, 206, 254),
                                                                                        new Color(238, 238, 238)},
                                                                             
                                                                             new Color[]{ new Color( 15,   0, 190),
                                                                                        new Color(  0,  87, 246),
                                                                                        new Color( 39, 158, 254),
                                                                                        new Color(174, 206, 254)},
                                                                             
                                                                             new Color[]{ new Color(  0,   0,   0),
                                                                                        new Color( 15,   0, 190),
                                                                                        new Color(  0,  87, 246),
                                                                                        new Color(  0,  87, 246)} };

        /// <summary>
        /// Same five-by-four shape as the backstep palettes, with red and orange tones in place of
        /// the blues.
        /// </summary>
        public static readonly Color[][] PALADIN_FORCEFUL_EJECT_TRAIL_PALETTES = {  new Color[]{ new Color(254,  39,   0), 
                                                                                                new Color(254,  39,   0),
                                                                                                new Color(254, 174,   0),
                                                                                                new Color(238, 238,   0)},
                                                                                        
                                                                                    new Color[]{ new Color(254,  39,   0),
                                                                                                new Color(254,  39,   0),
                                                                                                new Color(254, 174,   0),
                                                                                                new Color(238, 238,   0)},
                                                                             
                                                                                    new Color[]{ new Color(254,  39,   0),
                                                                                                new Color(254,  39,   0),
                                                                                                new Color(254, 174,   0),
                                                                                                new Color(238, 238,   0)},
                                                                             
                                                                                    new Color[]{ new Color(190,  15,   0),
                                                                                                new Color(246,   0,   0),
                                                                                                new Color(254,  39,   0),
                                                                                                new Color(254, 174,   0)},
                                                                             
                                                                                    new Color[]{ new Color(  0,   0,   0),
                                                                                                new Color(190,  15,   0),
                                                                                                new Color(246,   0,   0),
                                                                                                new Color(246,   0,   0)} };


        /// <summary>
        /// WeaponBreakTime scales the 0.5 base; a key of 2 gives 1.
        /// </summary>
        public static float PALADIN_WEAPON_BREAK_TOTAL_TIME
        {
            get
            {
                float multiplier = 1.0f;
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.WeaponBreakTime, ref multiplier);
                return 0.5f * multiplier;
            }
        }


        public const float PALADIN_WEAPON_BREAK_LOSS_DELAY = 0.6f;
        public const float PALADIN_WEAPON_BREAK_LOSS_RATIO = 0.4f;


        /// <summary>
        /// Here HasKey fills an int that is added rather than multiplied, starting at 0: a
        /// PunchPower value of 5 gives 25 damage.
        /// </summary>
        public static int PALADIN_PUNCH_DAMAGE
        {
            get
            {
                int multiplier = 0;
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.PunchPower, ref multiplier);
                return 20 + multiplier;
            }
        }



        public const float PALADIN_HIT_WALL_PUSHBACK = 68f;

        public const float PLAYER_DEATH_GAME_OVER_MUSIC_DURATION = 3.6f;
        public const float PLAYER_DEATH_FADE_TO_BLACK_DURATION = 0.5f;
        public const float PLAYER_DEAD_FROM_PIT_DURATION = 1.5f;

        public const float PALADIN_TARGET_LOCK_HEIGHT_AROUND_ENEMY = 4f;
        public const float PALADIN_TARGET_LOCK_SURROUNDED_DISTANCE = 128f;
        /// <summary>
        /// 128 squared, 16384, derived the same way as the squire detection radius.
        /// </summary>
        public const float PALADIN_TARGET_LOCK_SURROUNDED_DISTANCE_SQUARED = PALADIN_TARGET_LOCK_SURROUNDED_DISTANCE * PALADIN_TARGET_LOCK_SURROUNDED_DISTANCE;

        public const float QUICKSAND_FALL_MAX_SPEED = 7.5f;
        public const float QUICKSAND_HORIZONTAL_SPEED_MULTIPLIER = 0.12f;
        public const float QUICKSAND_WADING_HEIGHT = 6;
        public const float QUICKSAND_WADING_JUMP_IMPULSE_MULTIPLIER = 0.45f;

        public const float QUICKSAND_BACKSTEP_SPEED_MULTIPLIER = 0.4f;

        /// <summary>
        /// One shared instance with no source, 9999 damage and AttackID set to int.MinValue.
        /// </summary>
        public static readonly DamageInfoEx LAVA_DAMAGE = new DamageInfoEx(null, 9999f, WeaponType.None) { AttackID = int.MinValue };

        public static readonly Color HURT_ENEMY_DAMAGE_COLOR = Color.White;
        public static readonly Color HURT_ENEMY_DAMAGE_OUTLINE = new Color(53, 55, 90);
        public static readonly Vector2 HURT_ENEMY_DAMAGE_OFFSET = new Vector2(0, -20);

        /// <summary>
        /// Same white fill as enemy damage numbers, told apart by outline colour and a smaller
        /// upward offset.
        /// </summary>
        public static readonly Color HURT_PLAYER_DAMAGE_COLOR = Color.White;
        public static readonly Color HURT_PLAYER_DAMAGE_OUTLINE = new Color(255, 96, 66);
        public static readonly Vector2 HURT_PLAYER_DAMAGE_OFFSET = new Vector2(0, -12);

        /// <summary>
        /// Eight entries at 0.06 intervals cover 0.48 in total.
        /// </summary>
        public const int MOTION_BUFFER_SIZE = 8;
        public const float MOTION_BUFFER_INTERVAL = 0.06f;

        /// <summary>
        /// Death feedback doubles the hurt intensity, 0.25 to 0.50, and lasts 0.40 instead of 0.15.
        /// </summary>
        public const float VIBRATION_HURT_INTENSITY = 0.25f;
        public const float VIBRATION_HURT_DURATION = 0.15f;
        public const float VIBRATION_DEATH_INTENSITY = 0.50f;
        public const float VIBRATION_DEATH_DURATION = 0.40f;

        public const float LIFE_FX_DURATION = 1f;
        public const float LIFE_FX_MAX_HEIGHT = 12f;

        public const float PARRY_FLASH_DURATION = 0.5f;
    }
}
