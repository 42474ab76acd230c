/*
 * Drives a flying boss fight in an arena 400 units wide as a state machine. After an intro the
 * boss waits in a pause state, and then SelectAttack picks the next attack from a phase and
 * sub-phase counter. Each attack runs through a chain of states that ends back in the pause. Most
 * movement goes through StartSwoopUp, UpdateSwoopUp and EndSwoopUp, which share the start
 * position, delta and progress fields. Three particle systems and four ColumnData slots add their
 * boxes after the boss's own through the attack and vulnerability box overrides, and they all use
 * the _weaponDamageInfo that each attack state fills on entry.
 */
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Effects;
using Paris.Engine.Graphics;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Combat;
using Paris.Game.Data;
using Paris.Game.System;
using Paris.System.FSM;
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Paris.Game.Actor
{
    public class BeelzebubBoss : EnemyBoss, IBoss
    {
        /// <summary>
        /// Y grows downward: falls use a positive Y acceleration and end on the ground, so 80 is
        /// the top of a swoop and 161 is the ground line the boss snaps to on Reset and in the
        /// intro.
        /// </summary>
        private static readonly float HIGHEST_POSITION_Y = 80;
        private static readonly float FLOOR_POSITION_Y = 161;

        /// <summary>
        /// The arena spans X 0 to 400. With the 48 buffer, the two far-end spots are X 48 and X
        /// 352.
        /// </summary>
        private static readonly float ARENA_WIDTH = 400;
        private static readonly float ARENA_BUFFER_X = 48;
        private static readonly float FAR_END_POSITION1 = ARENA_BUFFER_X;
        private static readonly float FAR_END_POSITION2 = ARENA_WIDTH - ARENA_BUFFER_X;

        /// <summary>
        /// Each throw releases one boulder per entry, aimed at the target's X shifted by -48, 0 and
        /// +48, so three boulders land in a spread centred on the target.
        /// </summary>
        private static readonly float[] BOULDER_OFFSET_X = new float[] { -48, 0, +48 };

        /// <summary>
        /// Compared with the signed difference target Y minus boss Y. Only a target less than 16
        /// below the boss counts, and a target at any height above it also passes.
        /// </summary>
        private static readonly float SHOVEL_SLAP_MIN_DIST_Y = 16;

        private static readonly float SWARM_SUMMON_POSITION_Y = 100;

        /// <summary>
        /// The shield attack hovers at Y 88. Its particle pivot sits 87 units above the boss
        /// position and is set on spawn and on every moving frame.
        /// </summary>
        private static readonly float FETID_SHIELD_POSITION_Y = 88;
        private static readonly float FETID_SHIELD_PIVOT_OFFSET_Y = -87;

        public BossIntroTypes BossIntroType { get { return BossIntroTypes.Warning; } }

        /// <summary>
        /// The HUD stays hidden during the intro until the intro animation ends and sets
        /// _introPlayWarning. In any other state it is shown.
        /// </summary>
        public bool IsHUDVisible { get { return _introPlayWarning || !_fsm.IsInState((byte)EnemyBossStates.Intro); } }

        /// <summary>
        /// Read by IBoss consumers. Beelzebub always ends the stage when defeated.
        /// </summary>
        public bool IsEndOfStageBoss { get { return true; } }

        public LocID BossName { get; } = new LocID("bossCatacombs");

        private static readonly float OFFSCREEN_POSITION_X = 64;

        /// <summary>
        /// Firefly dashes run 64 units past either edge, to X -64 on the left and X 464 on the
        /// right, outside the 0 to 400 arena.
        /// </summary>
        private static readonly float FIREFLY_OFFSCREEN_POSITION_X_LEFT = -OFFSCREEN_POSITION_X;
        private static readonly float FIREFLY_OFFSCREEN_POSITION_X_RIGHT = ARENA_WIDTH + OFFSCREEN_POSITION_X;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("0 - Movement"), Description("Curve for the X axis movement when swooping up")]
        public ParisCurve SwoopUpCurveX { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("0 - Movement"), Description("Curve for the Y axis movement when swooping up")]
        public ParisCurve SwoopUpCurveY { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("0 - Movement"), Description("")]
        public float SwoopUpBaseDuration { get; set; } = 0.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("0 - Movement"), Description("")]
        public float SwoopUpDistanceToTimeRatio { get; set; } = 300;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("1 - Throw Rocks"), Description("")]
        public float BoulderDistanceToTimeRatio { get; set; } = 250;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("1 - Throw Rocks"), Description("")]
        public float BoulderFallAcceleration { get; set; } = 750;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("2 - Firefly"), Description("")]
        public float FireflyMoveSpeed { get; set; } = 300;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("2 - Firefly"), Description("")]
        [DisplayName("ProjectilesToSpawn")]
        public int FlameProjectilesToSpawn { get; set; } = 6;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("2 - Firefly"), Description("")]
        [DisplayName("ProjectilesSpawnDistanceFromEdges")]
        public float FlameProjectilesSpawnDistanceFromEdges { get; set; } = 16;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("2 - Firefly"), Description("Projectile acceleration")]
        [DisplayName("ProjectileAcceleration")]
        public float FlameProjectileAcceleration { get; set; } = 1000;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("2 - Firefly"), Description("Projectile initial speed")]
        [DisplayName("ProjectileInitialSpeed")]
        public float FlameProjectileInitialSpeed { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("2 - Firefly"), Description("Projectile max speed")]
        [DisplayName("ProjectileMaxSpeed")]
        public float FlameProjectileMaxSpeed { get; set; } = 350;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("2 - Firefly"), Description("Amount of time Beelzebub is not visible at all after flying off screen before dropping flames")]
        [DisplayName("WaitOffScreen")]
        public float FireflyWaitOffScreen { get; set; } = 1;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("3 - Paladin Steal"), Description("")]
        [DisplayName("SuckInDuration")]
        public float PaladinStealSuckInDuration { get; set; } = 6;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("3 - Paladin Steal"), Description("")]
        [DisplayName("SuckInForce")]
        public float PaladinStealSuckInForce { get; set; } = 100;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("3 - Paladin Steal"), Description("Amount of damage to deal for Beelzebub to release the stolen Paladin.")]
        [DisplayName("ReleaseDamageThreshold")]
        public int PaladinStealReleaseDamageThreshold { get; set; } = 75;

        [ParticlePathAttribute]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("3 - Paladin Steal"), Description("Path for the particle system project for the suck-in effect.")]
        [DisplayName("ParticleSystemProjectPath")]
        public string PaladinStealSuckInParticleSystemProjectPath
        {
            get { return _particleProjectPathSuckIn; }
            // A non-empty path loads the project right away and restarts the suck-in system. A
            // null or empty path only stores the string and keeps whatever project is already
            // loaded.
            set
            {
                _particleProjectPathSuckIn = value;
                if (!String.IsNullOrEmpty(_particleProjectPathSuckIn))
                {
                    _particleSystemSuckIn.Uninit();
                    _particleSystemSuckIn.Project = ContextManager.Singleton.LoadContent<ParticleSystemProject>(_particleProjectPathSuckIn);
                    _particleSystemSuckIn.Init();
                    _particleSystemSuckIn.Reset();
                }
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("4 - Underground Summon"), Description("Time to wait between finishing diggin & starting the attack with columns.")]
        [DisplayName("AttackWaitDuration")]
        public float DigAttackWaitDuration { get; set; } = 1;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("4 - Underground Summon"), Description("")]
        [DisplayName("ColumnLifespan")]
        public float DigColumnLifespan { get; set; } = 3;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("4 - Underground Summon"), Description("")]
        [DisplayName("ColumnSpacing")]
        public float DigColumnSpacing { get; set; } = 40;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("4 - Underground Summon"), Description("")]
        [DisplayName("ColumnSpawnDelay")]
        public float DigColumnSpawnDelay { get; set; } = 1.1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("4 - Underground Summon"), Description("")]
        [DisplayName("ColumnSpeed")]
        public float DigColumnSpeed { get; set; } = 30;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("4 - Underground Summon"), Description("")]
        [DisplayName("ColumnsCount")]
        public Range DigColumnsCount { get; set; } = new Range(5, 8);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("4 - Underground Summon"), Description("")]
        [DisplayName("ColumnDamage")]
        public float DigColumnDamage { get; set; } = 50;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("4 - Underground Summon"), Description("Time where only dirt is animated and the flies are not yet spawned.")]
        [DisplayName("ColumnAnticTime")]
        public float DigColumnAnticTime { get; set; } = 1;

        [ParticlePathAttribute]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("4 - Underground Summon"), Description("Path for the particle system project for the columns of flies.")]
        [DisplayName("ParticleSystemProjectPath")]
        public string ColumnParticleSystemProjectPath
        {
            get { return _particleProjectPathColumns; }
            // Only stores the path. The columns load it in Init, and Init and Reset skip the
            // columns entirely while it is empty.
            set { _particleProjectPathColumns = value; }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("5 - Swarm Summon"), Description("")]
        [DisplayName("Duration")]
        public float SwarmSummonDuration { get; set; } = 8;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("5 - Swarm Summon"), Description("")]
        [DisplayName("Damage")]
        public float SwarmSummonDamage { get; set; } = 50;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("5 - Swarm Summon"), Description("")]
        [DisplayName("Pushback")]
        public float SwarmSummonPushback { get; set; } = 300;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("5 - Swarm Summon"), Description("")]
        [DisplayName("RotationSpeed")]
        public float SwarmRotationSpeed { get; set; } = 45;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("5 - Swarm Summon"), Description("")]
        [DisplayName("RotationAcceleration")]
        public float SwarmRotationAcceleration { get; set; } = 300;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("5 - Swarm Summon"), Description("")]
        [DisplayName("RotationSwitchDirectionTime")]
        public float SwarmRotationSwitchDirectionTime { get; set; } = 2.5f;

        [ParticlePathAttribute]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("5 - Swarm Summon"), Description("Path for the particle system project for the swarm effect.")]
        [DisplayName("ParticleSystemProjectPath")]
        public string SwarmParticleSystemProjectPath
        {
            get { return _particleProjectPathSwarms; }
            set
            {
                // Keeps the loaded project in _particleSystemSwarmsSourceProject and gives the
                // running system a clone, which Reset clones again. Attack-box tracking is turned
                // on so swarm particles can hit players.
                _particleProjectPathSwarms = value;
                if (!String.IsNullOrEmpty(_particleProjectPathSwarms))
                {
                    _particleSystemSwarms.Uninit();
                    _particleSystemSwarmsSourceProject = ContextManager.Singleton.LoadContent<ParticleSystemProject>(_particleProjectPathSwarms);
                    _particleSystemSwarms.Project = _particleSystemSwarmsSourceProject.Clone();
                    _particleSystemSwarms.TrackAttackBoxes = true;
                    _particleSystemSwarms.Init();
                    _particleSystemSwarms.Reset();
                }
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("6 - Shovel Slap"), Description("Maximum distance between Beelzebub & player for the player to be deemed too close.")]
        [DisplayName("Distance")]
        public float ShovelSlapPlayerTooCloseDistance { get; set; } = 64;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("6 - Shovel Slap"), Description("Amount of time it takes for Beelzebub to do a Shovel Slap when the player is deemed too close.")]
        [DisplayName("Time")]
        public float ShovelSlapPlayerTooCloseTime { get; set; } = 0.75f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("6 - Shovel Slap"), Description("Amount of time it takes for Beelzebub to check for the player being too close after a Shovel Slap attack.")]
        [DisplayName("RepeatDelay")]
        public float ShovelSlapRepeatDelay { get; set; } = 0.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("6 - Shovel Slap"), Description("")]
        [DisplayName("Pushback")]
        public float ShovelSlapPushback { get; set; } = 300;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("7 - Shovel Block"), Description("")]
        [DisplayName("BlockChance")]
        public float ShovelBlockChance { get; set; } = 0.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("8 - Fetid Shield"), Description("")]
        [DisplayName("MovementSpeed")]
        public Vector2 FetidShieldMovementSpeed { get; set; } = new Vector2(64, 64);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("8 - Fetid Shield"), Description("")]
        [DisplayName("MovementAcceleration")]
        public Vector2 FetidShieldMovementAcceleration { get; set; } = new Vector2(350, 350);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("8 - Fetid Shield"), Description("Time it takes between starting movemenent in a direction and changing direction.")]
        [DisplayName("MovementSwitchDirectionTime")]
        public float FetidShieldMovementSwitchDirectionTime { get; set; } = 1.1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("8 - Fetid Shield"), Description("")]
        [DisplayName("Duration")]
        public float FetidShieldDuration { get; set; } = 7;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("8 - Fetid Shield"), Description("")]
        [DisplayName("Damage")]
        public int FetidShieldDamage { get; set; } = 50;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("8 - Fetid Shield"), Description("")]
        [DisplayName("Pushback")]
        public float FetidShieldPushback { get; set; } = 300;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("8 - Fetid Shield"), Description("Distance between Beelzebub and the arena's edge (left or right) at which it changes direction (simultates hitting a wall)")]
        [DisplayName("DistanceToEdgeForDirChange")]
        public float FetidShieldDistanceToEdgeForDirChange { get; set; } = 48;

        [ParticlePathAttribute]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("8 - Fetid Shield"), Description("Path for the particle system project for the circular shield effect.")]
        [DisplayName("ParticleSystemProjectPath")]
        public string FetidShieldParticleSystemProjectPath
        {
            get { return _particleProjectPathShield; }
            set
            {
                // As with the swarm path, a non-empty value reloads and restarts the system. Both
                // attack and vulnerability boxes are tracked, so the shield can hit players and be
                // hit itself.
                _particleProjectPathShield = value;
                if(!string.IsNullOrEmpty(_particleProjectPathShield))
                {
                    _particleSystemShield.Uninit();
                    _particleSystemShield.Project = ContextManager.Singleton.LoadContent<ParticleSystemProject>(_particleProjectPathShield);
                    _particleSystemShield.TrackAttackBoxes = true;
                    _particleSystemShield.TrackVulnerabilityBoxes = true;
                    _particleSystemShield.Init();
                    _particleSystemShield.Reset();
                }
            }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("Pause"), Description("Amount of time Beelzebub waits between attacks")]
        [DisplayName("PauseDuration")]
        public float PauseSelectAttackDuration { get; set; } = 2;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("Pause"), Description("Should the pause be interrupted if hurt? (will select new attack right away)")]
        public bool InterruptPauseOnHurt { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("Sounds"), Description("")]
        public SoundID ProjectileShootSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("Sounds"), Description("")]
        public SoundID DashStartSound { get; set; } = new SoundID("FoeNianRoomSweep");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("Sounds"), Description("")]
        public SoundID ReleasePaladinSound { get; set; } = new SoundID("FoeBabaYagaGroundImpact");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("Sounds"), Description("")]
        public SoundID AscendSound { get; set; } = new SoundID("FoeBeelzebubAscend");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("Sounds"), Description("")]
        public SoundID DescendSound { get; set; } = new SoundID("FoeBeelzebubDescend");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("Sounds"), Description("")]
        public SoundID FliesSoundLoop { get; set; } = new SoundID("FoeBeelzebubMothWalls");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.GameObjectAttribute)]
        [Category("Sounds"), Description("")]
        public SoundID VacuumSoundLoop { get; set; } = new SoundID("FoeBeelzebubVacuum");

        protected override bool HasCustonIntroAnimations { get { return true; } }

        /// <summary>
        /// Pool keys. Init creates the pools, and the throw, firefly and dig code spawns from them.
        /// </summary>
        private const string PROJECTILE_BOULDER_PATH = "Boss\\Catacombs\\BeelzebubBoulder";
        private const string PROJECTILE_FLAME_PATH = "Boss\\Catacombs\\BeelzebubFlame";

        private const string DIRT_FX_PATH = "Boss\\Catacombs\\BeelzebubDirt";

        public override bool CanBeStaggered { get { return true; } }

        /// <summary>
        /// The values start at 11 and follow the order in which AddStates registers the handlers.
        /// States switch by casting these values to byte.
        /// </summary>
        public enum BeelzebubBossStates
        {
            PauseSelectAttack = 11,
            ThrowRockMoveInPosition,
            ThrowRock,
            FireflyMoveInPosition,
            FireflyWait,
            Firefly,
            FireflyMoveBackIn,
            PaladinStealMoveInPosition,
            PaladinStealAntic,
            PaladinSteal,
            PaladinStealRecovery,
            PaladinStealSuccess,
            PaladinStealRelease,
            DigMoveInPosition,
            Dig,
            DigAttackWait,
            DigAttack,
            DigMoveBackIn,
            SwarmSummonMoveInPosition,
            SwarmSummonAntic,
            SwarmSummonAttack,
            SwarmSummonRecovery,
            ShovelSlap,
            FetidShieldMoveInPosition,
            FetidShieldSpawn,
            FetidShieldMove,
            Count
        }

        /// <summary>
        /// Healthy cycles through two attacks and Desperate through three. Count is an end marker
        /// only.
        /// </summary>
        public enum BeelzebubBossPhase
        {
            Healthy,
            Desperate,

            Count
        }

        /// <summary>
        /// Set by StartSwoopUp and cleared by the states that end a swoop with a fall.
        /// UpdateSwoopUp moves the boss only while it is set.
        /// </summary>
        bool _isSwoopingUp;
        float _swoopUpDuration;
        /// <summary>
        /// Normalised swoop progress. It starts at 0 and reaches 1 when the swoop duration has
        /// elapsed. States test it against 1 and may overshoot past 1 for a frame.
        /// </summary>
        float _stateProgress;

        Vector2 _movementInitialPosition;
        /// <summary>
        /// Offset from _movementInitialPosition to the swoop destination. Its sign per axis gives
        /// the direction in which the curves are applied.
        /// </summary>
        Vector2 _movementTargetPositionDelta;

        /// <summary>
        /// Grows while the target is within slap range and drops to 0 when it is not. It can be
        /// negative right after a slap.
        /// </summary>
        float _playerTooCloseTimer;

        /// <summary>
        /// Indexed by the current phase. Healthy moves on at an HP ratio of 0.5 or less.
        /// Desperate's 0 only triggers at no HP, and the phase is then clamped back to Desperate.
        /// </summary>
        readonly float[] PHASE_CHANGE_HP_RATIO_THRESHOLD = new float[] { 0.5f, 0.0f };
        BeelzebubBossPhase _phase = BeelzebubBossPhase.Healthy;
        /// <summary>
        /// Counts attacks within the phase. SelectAttack increments it before choosing and wraps it
        /// back to 1.
        /// </summary>
        int _subPhase;

        /// <summary>
        /// Holds the most recent non-null target so the states that read _target keep a position
        /// after GetTarget returns null.
        /// </summary>
        Player _lastValidTarget;

        float _flameProjectileNextPositionX;
        float _flameProjectileDistanceInBetweenSpawns;
        /// <summary>
        /// Flames still to drop during the current dash, the X where the next one falls, and the
        /// spacing between drops.
        /// </summary>
        int _flameProjectileToSpawn;

        bool _hasStolenPaladin;
        /// <summary>
        /// While a Paladin is held, Tick compares HP against this snapshot to decide when to let
        /// go.
        /// </summary>
        int _stolenPaladinStartingHP;

        ParticleSystem _particleSystemSwarms = new ParticleSystem();
        string _particleProjectPathSwarms = "";

        ParticleSystem _particleSystemSuckIn = new ParticleSystem();
        string _particleProjectPathSuckIn = "";

        int _columnsSpawned;
        /// <summary>
        /// The only branch using this flag picks DigColumnsCount.Min. Otherwise Max columns are
        /// spawned.
        /// </summary>
        bool _hasColumnHitPlayer;
        /// <summary>
        /// Columns may spawn anywhere from X 0 to X 400. COLUMNS_MAX caps how many columns can
        /// exist at once, and each column hits over 24 units of width.
        /// </summary>
        static readonly float COLUMN_ARENA_BUFFER_X = 0;
        static readonly int COLUMNS_MAX = 4;
        static readonly float COLUMN_COLLISION_WIDTH = 24;

        /// <summary>
        /// Swarm rotation state. The timer counts down to the next direction flip, the direction is
        /// +1 or -1, and the current speed is clamped to plus or minus SwarmRotationSpeed.
        /// </summary>
        float _swarmRotationTimer;
        float _swarmRotationDir;
        float _swarmRotationCurrentSpeed;
        float _swarmRotationCurrentMaxSpeed;

        ParticleSystemProject _particleSystemSwarmsSourceProject;

        /// <summary>
        /// Set on entering Dig and FetidShieldSpawn and cleared just before their normal
        /// transition, so their Exit handlers can tell a finished state from one left early.
        /// </summary>
        bool _isStateInterrupted;
        /// <summary>
        /// Signs per axis for the shield move. X follows facing and edge bounces, and Y flips on a
        /// timer.
        /// </summary>
        Vector2 _fetidShieldMovementDir;
        float _fetidShieldMovementTimer;

        ParticleSystem _particleSystemShield = new ParticleSystem();
        string _particleProjectPathShield = "";

        /// <summary>
        /// Slot used by the last spawned column. The second column is placed relative to it.
        /// </summary>
        int _previousColumnIndex;
        /// <summary>
        /// Seconds since a column slot was last found. When it reaches 2.5 with columns still due,
        /// the dig attack ends early.
        /// </summary>
        private float _digAttackTimeout;

        /// <summary>
        /// Fixed pool of four column slots. ColumnData is a struct, so the code always works on the
        /// array elements by index; a local copy would change only the copy.
        /// </summary>
        ColumnData[] _columns = new ColumnData[COLUMNS_MAX];

        string _particleProjectPathColumns = "";

        public BeelzebubBoss()
            : base()
        {
            // Every array slot gets a ColumnData up front so later calls on _columns[i] have an
            // element to work on.
            RepulseDownStab = true;

            for(int i = 0; i < _columns.Length; ++i)
            {
                _columns[i] = new ColumnData();
            }
        }

        /// <summary>
        /// Registers the pools before any attack can spawn from them. The six boulders match two
        /// throws of three, the eight flames cover one six-flame dash, and there is one dirt effect
        /// per column slot plus one.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Static field, so every column shares this warning time.
            ColumnData.WarningDuration = DigColumnAnticTime;

            GameObjectPoolManager.Singleton.AddPool(PROJECTILE_BOULDER_PATH, 6);
            GameObjectPoolManager.Singleton.AddPool(PROJECTILE_FLAME_PATH, 8);
            GameObjectPoolManager.Singleton.AddPool(DIRT_FX_PATH, COLUMNS_MAX + 1);

            _particleSystemShield.Init();
            _particleSystemSuckIn.Init();
            _particleSystemSwarms.Init();

            // Columns load their particle project only when a path is set. Without one their
            // ParticleSystem stays null, and Reset and the column loops that reach it depend on a
            // path having been given.
            if (!String.IsNullOrEmpty(_particleProjectPathColumns))
            {
                for(int i = 0; i < _columns.Length; ++i)
                {
                    _columns[i].Init(_particleProjectPathColumns);
                }
            }
        }

        /// <summary>
        /// Mirrors Init: each particle system is shut down and its project dropped so the loaded
        /// content is no longer referenced.
        /// </summary>
        public override void Uninit()
        {
            base.Uninit();

            _particleSystemShield.Uninit();
            _particleSystemShield.Project = null;
            _particleSystemSuckIn.Uninit();
            _particleSystemSuckIn.Project = null;
            _particleSystemSwarms.Uninit();
            _particleSystemSwarms.Project = null;

            for (int i = 0; i < _columns.Length; ++i)
            {
                _columns[i].Uninit();
            }
        }

        /// <summary>
        /// Handlers are added in the same order as the BeelzebubBossStates values after the base
        /// states, starting with PauseSelectAttack.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StatePauseSelectAttack));
            _fsm.AddState(new FSM.State(StateThrowRockMoveInPosition));
            _fsm.AddState(new FSM.State(StateThrowRock));
            _fsm.AddState(new FSM.State(StateFireflyMoveInPosition));
            _fsm.AddState(new FSM.State(StateFireflyWait));
            _fsm.AddState(new FSM.State(StateFirefly));
            _fsm.AddState(new FSM.State(StateFireflyMoveBackIn));
            _fsm.AddState(new FSM.State(StatePaladinStealMoveInPosition));
            _fsm.AddState(new FSM.State(StatePaladinStealAntic));
            _fsm.AddState(new FSM.State(StatePaladinSteal));
            _fsm.AddState(new FSM.State(StatePaladinStealRecovery));
            _fsm.AddState(new FSM.State(StatePaladinStealSuccess));
            _fsm.AddState(new FSM.State(StatePaladinStealRelease));
            _fsm.AddState(new FSM.State(StateDigMoveInPosition));
            _fsm.AddState(new FSM.State(StateDig));
            _fsm.AddState(new FSM.State(StateDigAttackWait));
            _fsm.AddState(new FSM.State(StateDigAttack));
            _fsm.AddState(new FSM.State(StateDigMoveBackIn));
            _fsm.AddState(new FSM.State(StateSwarmSummonMoveInPosition));
            _fsm.AddState(new FSM.State(StateSwarmSummonAntic));
            _fsm.AddState(new FSM.State(StateSwarmSummonAttack));
            _fsm.AddState(new FSM.State(StateSwarmSummonRecovery));
            _fsm.AddState(new FSM.State(StateShovelSlap));
            _fsm.AddState(new FSM.State(StateFetidShieldMoveInPosition));
            _fsm.AddState(new FSM.State(StateFetidShieldSpawn));
            _fsm.AddState(new FSM.State(StateFetidShieldMove));
        }

        public override void Reset()
        {
            base.Reset();

            // The boss is never pushed back by hits, which keeps scripted swoops and dash paths on
            // track.
            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;

            // Replaces the swarm's running project with a fresh clone of the loaded source.
            if (_particleSystemSwarmsSourceProject != null)
            {
                _particleSystemSwarms.Project = _particleSystemSwarmsSourceProject.Clone();
            }

            PlayAnimation(GetIdleAnimName());

            // Boundary collisions are turned off so the boss can leave the 0 to 400 area, as it
            // does for the firefly dash at X -64 and X 464.
            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }

            Position = Position.WithY(FLOOR_POSITION_Y);

            // Restarts the attack sequence from the first Healthy attack, since SelectAttack
            // increments _subPhase from 0 to 1.
            _phase = BeelzebubBossPhase.Healthy;
            _subPhase = 0;

            _stateProgress = 0;

            _playerTooCloseTimer = 0;

            _lastValidTarget = null;

            _hasStolenPaladin = false;
            _stolenPaladinStartingHP = 0;

            _particleSystemShield.Reset();
            _particleSystemSuckIn.Reset();
            _particleSystemSwarms.Reset();
            // Each particle system is reset and then has its emitters stopped, so nothing shows
            // until an attack state starts or positions it.
            _particleSystemShield.StopEmitters();
            _particleSystemSuckIn.StopEmitters();
            _particleSystemSwarms.StopEmitters();

            if(!String.IsNullOrEmpty(_particleProjectPathColumns))
            {
                for(int i = 0; i < _columns.Length; ++i)
                {
                    _columns[i].Reset();
                }
            }

            // In the editor the boss stays in its current state instead of running the intro.
            if (!GameContextManager.Singleton.EditorMode)
            {
                _fsm.SetState((byte)EnemyBossStates.Intro);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            Player t = GetTarget();
            // The range check uses the boss's own target, not the last valid one. The timer grows
            // every frame the target stays close and resets the moment it leaves, so only
            // continuous closeness triggers a slap.
            if (t != null && Math.Abs(t.Position.X - Position.X) < ShovelSlapPlayerTooCloseDistance && t.Position.Y - Position.Y < SHOVEL_SLAP_MIN_DIST_Y)
            {
                _playerTooCloseTimer += deltaTime;
            }
            else
            {
                _playerTooCloseTimer = 0;
            }

            //Quick & nasty way to check any damage & immediately interrupt the attack
            if(_hasStolenPaladin && !_isHurt && (_stolenPaladinStartingHP - HP) >= PaladinStealReleaseDamageThreshold)
            {
                _fsm.SetState((byte)BeelzebubBossStates.PaladinStealRelease);
            }

            // Particle systems and columns tick every frame whatever the state, so emitters
            // released on state exit can finish their remaining particles.
            _particleSystemShield.Tick(deltaTime);
            _particleSystemSuckIn.Tick(deltaTime);
            _particleSystemSwarms.Tick(deltaTime);

            for(int i = 0; i < _columns.Length; ++i)
            {
                _columns[i].Tick(deltaTime);
            }
        }

        public override void Render()
        {
            // Particles and columns are drawn after the base render, so they appear over the boss
            // sprite.
            base.Render();

            _particleSystemShield.Render();
            _particleSystemSuckIn.Render();
            _particleSystemSwarms.Render();
            for(int i = 0; i < _columns.Length; ++i)
            {
                _columns[i].Render();
            }
        }

        public override void OnMovedOutsideScene()
        {
            //Here we just don't want Beelzebub to end the intro state when moved outside scene, or it makes it look like he is moving to his starting location
        }

        /// <summary>
        /// Hands control to the attack loop once the base intro logic has run.
        /// </summary>
        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();

            _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
        }

        /// <summary>
        /// Chooses and enters the next attack state, or does nothing while CanDoBehavior is false,
        /// in which case the caller's state simply continues.
        /// </summary>
        void SelectAttack()
        {
            if (!CanDoBehavior())
            {
                return;
            }

            // The phase can change only at the end of a full cycle: after attack 2 in Healthy or
            // attack 3 in Desperate. Resetting _subPhase to 0 makes the increment below pick
            // attack 1 of the new phase.
            if ((_phase == BeelzebubBossPhase.Healthy && _subPhase >= 2) || (_phase == BeelzebubBossPhase.Desperate && _subPhase >= 3))
            {
                if (HPRatio <= PHASE_CHANGE_HP_RATIO_THRESHOLD[(int)_phase])
                {
                    _phase++;
                    if(_phase > BeelzebubBossPhase.Desperate)
                    {
                        _phase = BeelzebubBossPhase.Desperate;
                    }
                    _subPhase = 0;
                }
            }

            // Trace from Reset: 0 becomes 1 (rocks), then 2 (firefly or steal). Then either the HP
            // check moves to Desperate and restarts at 1, or 2 becomes 3 and wraps to 1 (rocks
            // again).
            ++_subPhase;

            switch (_phase)
            {
                case BeelzebubBossPhase.Healthy:
                    {
                        if(_subPhase > 2)
                        {
                            _subPhase = 1;
                        }

                        switch (_subPhase)
                        {
                            case 1:
                                _fsm.ChangeState((byte)BeelzebubBossStates.ThrowRockMoveInPosition);
                                break;
                            case 2:
                                {
                                    // Stealing needs a Paladin in the scene that can be targeted
                                    // and none already held. Otherwise it falls back to the
                                    // firefly dash.
                                    Paladin target = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
                                    if (_hasStolenPaladin || target == null || !target.CanBeTargetted)
                                    {
                                        _fsm.ChangeState((byte)BeelzebubBossStates.FireflyMoveInPosition);
                                        break;
                                    }
                                    // When a steal is possible, it and the firefly dash each have
                                    // an even chance.
                                    _fsm.ChangeState((ParisMath.GetRandom(BehaviorRandomizer) < 0.5f) ? (byte)BeelzebubBossStates.FireflyMoveInPosition : (byte)BeelzebubBossStates.PaladinStealMoveInPosition);
                                    break;
                                }
                        }
                    }
                    break;

                case BeelzebubBossPhase.Desperate:
                    {
                        if(_subPhase > 3)
                        {
                            _subPhase = 1;
                        }

                        switch (_subPhase)
                        {
                            case 1:
                                // While a Paladin is held, the dig and swarm attacks are replaced
                                // by another rock throw.
                                if (_hasStolenPaladin)
                                {
                                    _fsm.ChangeState((byte)BeelzebubBossStates.ThrowRockMoveInPosition);
                                    break;
                                }
                                _fsm.ChangeState((ParisMath.GetRandom(BehaviorRandomizer) < 0.5f) ? (byte)BeelzebubBossStates.DigMoveInPosition : (byte)BeelzebubBossStates.SwarmSummonMoveInPosition);
                                break;
                            case 2:
                                _fsm.ChangeState((byte)BeelzebubBossStates.ThrowRockMoveInPosition);
                                break;
                            case 3:
                                // With a Paladin held the choice is always the firefly dash.
                                // Otherwise it is an even chance between the firefly dash and the
                                // fetid shield.
                                _fsm.ChangeState((_hasStolenPaladin || ParisMath.GetRandom(BehaviorRandomizer) < 0.5f) ? (byte)BeelzebubBossStates.FireflyMoveInPosition : (byte)BeelzebubBossStates.FetidShieldMoveInPosition);
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Refreshes _target from GetTarget. When that returns null, the last valid target is put
        /// back instead, so _target stays null only if none was ever found.
        /// </summary>
        void UpdateTarget()
        {
            _target = GetTarget();
            if(_target != null)
            {
                _lastValidTarget = _target;
            }
            else
            {
                _target = _lastValidTarget;
            }
        }

        /// <summary>
        /// The same slap animation name is given for every attack height.
        /// </summary>
        public override string GetAttackAnim(ShieldHeight attackHeight)
        {
            return "ShovelSlap";
        }

        void TurnToFaceTarget()
        {
            FaceTarget();
        }

        public override string GetIdleAnimName()
        {
            // While holding the Paladin, every idle, including the pause and the swoops that use
            // GetIdleAnimName, uses the stolen variant.
            return _hasStolenPaladin ? "StealIdleStolen" : "Idle";
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            // The ThrowRock animation sends this message at the frame where the boulders leave the
            // anchor point.
            if(messageName == "Throw")
            {
                for(int i = 0; i < BOULDER_OFFSET_X.Length; ++i)
                {
                    EnemyProjectile boulder = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_BOULDER_PATH, ParisMath.ToVector3(Animator.GetAnchorPoint(0)));
                    boulder.BodyComponent.CollideWithBoundaryX = false;

                    // Horizontal distance from the spawn point to this boulder's landing X. Its
                    // sign gives the throw direction.
                    float offsetFinalX = _target.Position.X + BOULDER_OFFSET_X[i] - boulder.Position.X;

                    // Flight time is distance over the ratio. For example, 100 units at 250 gives
                    // 0.4 s. A boulder aimed at exactly its own X gives 0 and is spawned but not
                    // thrown.
                    float timeFrame = Math.Abs(offsetFinalX / BoulderDistanceToTimeRatio);
                    if(timeFrame <= 0)
                    {
                        continue;
                    }
                    // Always plus or minus BoulderDistanceToTimeRatio, since the time was derived
                    // from the same distance.
                    float horizontalSpeed = offsetFinalX / timeFrame;
                    // t squared over t is just t, so this is -a*t/2. With a = 750 and t = 0.4 it
                    // is -150, and y = -150*0.4 + 750*0.16/2 = 0, so the boulder returns to its
                    // spawn height after t.
                    float verticalSpeed = -BoulderFallAcceleration * 0.5f * timeFrame * timeFrame / timeFrame;
                    // Max speed keeps the horizontal speed and allows up to 9999 downward, so the
                    // fall is effectively uncapped.
                    boulder.Throw(new Vector3(0, BoulderFallAcceleration, 0),
                        new Vector3(horizontalSpeed, verticalSpeed, 0),
                        new Vector3(horizontalSpeed, 9999, 0));
                }
            }
        }

        /// <summary>
        /// Starts a curved move to targetPosition. It records the start point and delta, resets
        /// progress, faces the destination and plays the ascend sound. The calling state must run
        /// UpdateSwoopUp every PostExecute and check _stateProgress to finish.
        /// </summary>
        void StartSwoopUp(Vector2 targetPosition)
        {
            HorizontalFlipped = ParisMath.GetFlipToTarget(Position2D, targetPosition);

            _movementInitialPosition = Position2D;
            _movementTargetPositionDelta = targetPosition - Position2D;

            _stateProgress = 0;

            // Longer horizontal trips take longer. Vertical distance does not affect the duration.
            _swoopUpDuration = SwoopUpBaseDuration + (Math.Abs(_movementTargetPositionDelta.X) / SwoopUpDistanceToTimeRatio);

            _isSwoopingUp = true;

            AudioManager.Singleton.PlaySound(AscendSound);
        }

        /// <summary>
        /// Advances progress by the elapsed fraction of the duration and places the boss from the
        /// two curves. Progress keeps growing past 1, but the curves are sampled with it clamped.
        /// </summary>
        void UpdateSwoopUp(float deltaTime)
        {
            if(_isSwoopingUp)
            {
                _stateProgress += deltaTime / _swoopUpDuration;

                // Each axis moves by its full distance times the curve value, with the sign of the
                // delta, so a curve value of 1 puts the boss exactly on the destination for that
                // axis.
                float x = Math.Abs(_movementTargetPositionDelta.X) * SwoopUpCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1)) * Math.Sign(_movementTargetPositionDelta.X);
                float y = Math.Abs(_movementTargetPositionDelta.Y) * SwoopUpCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1)) * Math.Sign(_movementTargetPositionDelta.Y);

                Position2D = _movementInitialPosition + new Vector2(x, y);
            }
        }

        /// <summary>
        /// Snaps to the exact destination, removing any curve value short of 1 or any overshoot
        /// from the last frame.
        /// </summary>
        void EndSwoopUp()
        {
            Position2D = _movementInitialPosition + _movementTargetPositionDelta;
        }

        public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
            base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);

            // A hit landed during the suck-in loop counts as a steal only if the victim is a
            // Paladin that can be targeted. A hit on any other player leaves the loop running.
            if(attackResult.Result == AttackResult.ResultType.Hit && _fsm.IsInState((byte)BeelzebubBossStates.PaladinSteal))
            {
                Paladin p = victim as Paladin;
                if(p != null && p.CanBeTargetted)
                {
                    _fsm.ChangeState((byte)BeelzebubBossStates.PaladinStealSuccess);
                }
            }
        }

        /// <summary>
        /// Boxes are listed with the base boxes first, then the boxes of whichever particle effect
        /// the current state owns, so GetAttackBox must use the same state checks and order.
        /// </summary>
        public override int GetAttackBoxCount()
        {
            int count = base.GetAttackBoxCount();

            if(_fsm.IsInState((byte)BeelzebubBossStates.DigAttack))
            {
                for(int i = 0; i < _columns.Length; ++i)
                {
                    // Only active columns count, so columns still in warning or already
                    // deactivated add no boxes.
                    if(_columns[i].Active && _columns[i].ParticleSystem.TrackAttackBoxes)
                    {
                        count += _columns[i].ParticleSystem.AttackBoxes.Count;
                    }
                }
            }
            else if(_fsm.IsInState((byte)BeelzebubBossStates.SwarmSummonAttack))
            {
                if (_particleSystemSwarms.TrackAttackBoxes)
                {
                    count += _particleSystemSwarms.AttackBoxes.Count;
                }
            }
            else if(_fsm.IsInState((byte)BeelzebubBossStates.FetidShieldSpawn) || _fsm.IsInState((byte)BeelzebubBossStates.FetidShieldMove))
            {
                if(_particleSystemShield.TrackAttackBoxes)
                {
                    count += _particleSystemShield.AttackBoxes.Count;
                }
            }

            return count;
        }

        /// <summary>
        /// Maps a flat index to a box. Indices below the base count go to the base, and the rest
        /// are offset into the particle boxes counted by GetAttackBoxCount.
        /// </summary>
        public override Rectangle GetAttackBox(int index)
        {
            int baseAttackBoxCount = base.GetAttackBoxCount();

            if (index < baseAttackBoxCount)
            {
                return base.GetAttackBox(index);
            }

            if (_fsm.IsInState((byte)BeelzebubBossStates.DigAttack))
            {
                // Walks the active columns in slot order. For example, with 2 base boxes and
                // columns holding 3 and 4 boxes, index 5 becomes 3, skips the first column (3 is
                // not under 3) and returns the second column's box 0.
                index -= baseAttackBoxCount;
                int currentIndex = 0;
                for (int i = 0; i < _columns.Length; ++i)
                {
                    if (_columns[i].Active && _columns[i].ParticleSystem.TrackAttackBoxes)
                    {
                        int count = _columns[i].ParticleSystem.AttackBoxes.Count;
                        if (index < (count + currentIndex))
                        {
                            return _columns[i].ParticleSystem.AttackBoxes[index - currentIndex];
                        }
                        currentIndex += count;
                    }
                }
            }
            else if (_fsm.IsInState((byte)BeelzebubBossStates.SwarmSummonAttack))
            {
                index -= baseAttackBoxCount;
                if (_particleSystemSwarms.TrackAttackBoxes)
                {
                    return _particleSystemSwarms.AttackBoxes[index];
                }
            }
            else if (_fsm.IsInState((byte)BeelzebubBossStates.FetidShieldSpawn) || _fsm.IsInState((byte)BeelzebubBossStates.FetidShieldMove))
            {
                index -= baseAttackBoxCount;
                if (_particleSystemShield.TrackAttackBoxes)
                {
                    return _particleSystemShield.AttackBoxes[index];
                }
            }

            // Returned when the state changed between the count and this call, or when tracking is
            // off.
            return Rectangle.Empty;
        }

        /// <summary>
        /// The boss's own boxes use the base damage, and none while CanDoDamage is false. Every
        /// particle box shares _weaponDamageInfo as set by the current attack state.
        /// </summary>
        public override DamageInfo GetAttackBoxDamageInfo(int index)
        {
            int baseAttackBoxCount = base.GetAttackBoxCount();

            if (index < baseAttackBoxCount)
            {
                if(!CanDoDamage)
                {
                    return null;
                }
                return base.GetAttackBoxDamageInfo(index);
            }

            return _weaponDamageInfo;
        }

        /// <summary>
        /// Shield particles can be hit only during the two shield states, where they are appended
        /// after the boss's own vulnerability boxes.
        /// </summary>
        public override int GetVulnerabilityBoxCount()
        {
            int count = base.GetVulnerabilityBoxCount();

            if(_fsm.IsInState((byte)BeelzebubBossStates.FetidShieldSpawn) || _fsm.IsInState((byte)BeelzebubBossStates.FetidShieldMove))
            {
                if(_particleSystemShield.TrackVulnerabilityBoxes)
                {
                    count += _particleSystemShield.VulnerabilityBoxes.Count;
                }
            }

            return count;
        }

        public override Rectangle GetVulnerabilityBox(int index)
        {
            int baseCount = base.GetVulnerabilityBoxCount();

            if (index < baseCount)
            {
                return base.GetVulnerabilityBox(index);
            }

            if(_fsm.IsInState((byte)BeelzebubBossStates.FetidShieldSpawn) || _fsm.IsInState((byte)BeelzebubBossStates.FetidShieldMove))
            {
                index -= baseCount;
                if (_particleSystemShield.TrackVulnerabilityBoxes)
                {
                    return _particleSystemShield.VulnerabilityBoxes[index];
                }
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// Every extra box beyond the base ones is named as a body shield during the shield states.
        /// Outside them the name is empty.
        /// </summary>
        public override string GetVulnerabilityBoxName(int index)
        {
            int baseAttackBoxCount = base.GetVulnerabilityBoxCount();

            if (index < baseAttackBoxCount)
            {
                return base.GetVulnerabilityBoxName(index);
            }

            if(_fsm.IsInState((byte)BeelzebubBossStates.FetidShieldSpawn) || _fsm.IsInState((byte)BeelzebubBossStates.FetidShieldMove))
            {
                return VULNERABILITY_BOX_NAME_BODYSHIELD;
            }

            return "";
        }

        /// <summary>
        /// Nothing idles here: as soon as the base idle logic has run, control moves to the pause
        /// state.
        /// </summary>
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Execute:
                    _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
                    break;
            }
        }

        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIntro(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Enter:

                    Position = Position.WithY(FLOOR_POSITION_Y);

                    // The boss stays invisible for one second before the intro animation starts.
                    _stateTimer = 1;
                    Animator.Visible = false;
                    break;

                case FSM.StateStep.Execute:

                    if (_stateTimer > 0)
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            PlayAnimation("Intro");
                            Animator.Visible = true;
                        }
                    }
                    else
                    {
                        // _introPlayWarning is set only once the Intro animation has finished,
                        // which also makes the HUD visible.
                        if (Animator.Finished && Animator.CurrentAnimationName == "Intro")
                        {
                            _introPlayWarning = true;
                            PlayAnimation(GetIdleAnimName());
                        }
                    }

                    // The enemy-freeze cheat skips the intro animation and shows the HUD at once.
                    if (CheatManager.Singleton.IsActive((int)GameCheats.EnemiesFreeze))
                    {
                        _introPlayWarning = true;
                        PlayAnimation(GetIdleAnimName());
                    }

                    break;

                case FSM.StateStep.Exit:
                    // Leaving the intro puts the boss back at its placed position, whatever Y it
                    // was snapped to on entry.
                    Position = InitialPosition;
                    break;
            }
        }

        public void StatePauseSelectAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        // Clears any motion left by the previous attack, such as a fall or the
                        // shield drift, so the boss holds still while it waits.
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                        if(Animator.CurrentAnimationName != GetIdleAnimName())
                        {
                            PlayAnimation(GetIdleAnimName());
                        }

                        UpdateTarget();
                        TurnToFaceTarget();

                        _stateTimer = PauseSelectAttackDuration;
                    }
                    break;

                case FSM.StateStep.Execute:
                    {
                        UpdateTarget();
                        TurnToFaceTarget();

                        // A block can start only when the target is attacking in melee, the boss
                        // faces it, is not hurt, holds no Paladin and is not already blocking, and
                        // the random roll passes.
                        if (!_isHurt && _target != null && _target.HasStartedMeleeAttack && IsFacingTarget() && !_hasStolenPaladin && !Animator.CurrentAnimationName.Contains("Shovelblock") && ParisMath.GetRandom(BehaviorRandomizer) < ShovelBlockChance)
                        {
                            PlayAnimation("ShovelblockBegin");
                        }

                        // Block sequence: Begin is followed by Loop. When End finishes, the boss
                        // goes straight to the next attack instead of finishing the wait.
                        if (Animator.Finished)
                        {
                            if (Animator.CurrentAnimationName == "ShovelblockBegin")
                            {
                                PlayAnimation("ShovelblockLoop");
                            }
                            else if (Animator.CurrentAnimationName == "ShovelblockEnd")
                            {
                                PlayAnimation(GetIdleAnimName());
                                SelectAttack();
                                return;
                            }
                        }

                        // The wait keeps counting during a block. When it runs out mid-loop it
                        // starts the End animation, and during Begin it waits for the loop.
                        _stateTimer -= deltaTime;
                        if(_isHurt && InterruptPauseOnHurt)
                        {
                            _stateTimer = 0;
                        }

                        //Shovel slap
                        if(_playerTooCloseTimer > ShovelSlapPlayerTooCloseTime && !Animator.CurrentAnimationName.Contains("Shovelblock"))
                        {
                            _fsm.ChangeState((byte)BeelzebubBossStates.ShovelSlap);
                            return;
                        }

                        if (_stateTimer <= 0)
                        {
                            if (Animator.CurrentAnimationName == "ShovelblockBegin")
                            {
                                //Do nothing - wait for the block loop to start
                            }
                            else if (Animator.CurrentAnimationName == "ShovelblockLoop")
                            {
                                PlayAnimation("ShovelblockEnd");
                            }
                            else
                            {
                                SelectAttack();
                            }
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    break;
            }
        }

        public void StateShovelSlap(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                // The slap plays a low swing against a Squire or a standing Paladin, and a high
                // swing against a crouching Paladin. Other target types keep the current
                // animation.
                case FSM.StateStep.Enter:
                    UpdateTarget();
                    FaceTarget();

                    if (_target != null)
                    {
                        if (_target is Squire)
                        {
                            PlayAnimation("ShovelslapLow");
                        }
                        else if (_target is Paladin)
                        {
                            if ((_target as Paladin).IsCrouching)
                            {
                                PlayAnimation("ShovelslapHigh");
                            }
                            else
                            {
                                PlayAnimation("ShovelslapLow");
                            }
                        }
                    }

                    // Unlike the other attacks, the slap uses the configured weapon damage and can
                    // be blocked.
                    _weaponDamageInfo.RefreshAttack(true);
                    _weaponDamageInfo.Damage = WeaponDamage;
                    _weaponDamageInfo.DamageType = WeaponDamageType;
                    _weaponDamageInfo.PushbackImpulse = ShovelSlapPushback;
                    _weaponDamageInfo.CanBeBlocked = true;
                    _weaponDamageInfo.DamageProperties = DamageFlag.None;

                    break;

                case FSM.StateStep.Execute:
                    // _stateTimer is not set on entry, so it keeps counting down whatever the
                    // pause left. If the pause time had run out, the slap leads to a new attack;
                    // otherwise the pause resumes.
                    _stateTimer -= deltaTime;
                    if (Animator.Finished)
                    {
                        if (_stateTimer <= 0)
                        {
                            SelectAttack();
                        }
                        else
                        {
                            _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
                        }
                    }
                    break;

                case FSM.StateStep.Exit:
                    // A negative start delays the next too-close trigger by ShovelSlapRepeatDelay
                    // seconds of continuous closeness.
                    _playerTooCloseTimer = -ShovelSlapRepeatDelay;
                    break;
            }
        }

        /// <summary>
        /// Rock-throw approach: swoops up to the far end nearer the target, then drops under
        /// gravity and throws once on the ground.
        /// </summary>
        public void StateThrowRockMoveInPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    UpdateTarget();

                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    // The far end nearer the target is chosen. A target at X 100 gives distances
                    // 52 and 252, so the boss goes to X 48.
                    float distFarEnd1 = Math.Abs(_target.Position.X - FAR_END_POSITION1);
                    float distFarEnd2 = Math.Abs(_target.Position.X - FAR_END_POSITION2);

                    Vector2 targetPosition;
                    if(distFarEnd1 < distFarEnd2)
                    {
                        targetPosition = new Vector2(FAR_END_POSITION1, HIGHEST_POSITION_Y);
                    }
                    else
                    {
                        targetPosition = new Vector2(FAR_END_POSITION2, HIGHEST_POSITION_Y);
                    }

                    StartSwoopUp(targetPosition);

                    PlayAnimation(GetIdleAnimName());
                    break;

                case FSM.StateStep.Execute:
                    if (_isSwoopingUp)
                    {
                        // At the top, the swoop hands over to normal falling physics, and the boss
                        // turns to face the target before landing.
                        if(_stateProgress >= 1)
                        {
                            EndSwoopUp();
                            UpdateTarget();
                            TurnToFaceTarget();
                            BodyComponent.Displacement.Acceleration = new Vector3(0, FallAcceleration, 0);
                            BodyComponent.Displacement.MaxSpeed = new Vector3(0, FallMaxSpeed, 0);
                            BodyComponent.Displacement.Speed = Vector3.Zero;
                            _isSwoopingUp = false;

                            AudioManager.Singleton.PlaySound(DescendSound);
                        }
                    }
                    else
                    {
                        if (IsOnGround)
                        {
                            _fsm.ChangeState((byte)BeelzebubBossStates.ThrowRock);
                        }
                    }
                    break;

                // Swoop movement runs after Execute on the same tick, so the progress checked
                // above belongs to the previous update.
                case FSM.StateStep.PostExecute:
                    UpdateSwoopUp(deltaTime);
                    break;

                case FSM.StateStep.Exit:
                    break;
            }
        }

        /// <summary>
        /// Holds still while the throw animation plays. The boulders come from its Throw message in
        /// AnimationMessageReceived.
        /// </summary>
        public void StateThrowRock(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    UpdateTarget();
                    FaceTarget();

                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    PlayAnimation("ThrowRock");
                    break;

                case FSM.StateStep.Execute:
                    if (Animator.Finished)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
                    }
                    break;
            }
        }

        /// <summary>
        /// Firefly exit: swoops from the current position to the nearer off-screen point at swoop
        /// height.
        /// </summary>
        public void StateFireflyMoveInPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    // Distances are measured from the boss's own X, not the target's. Ties go to
                    // the right side.
                    float distLeftOffscreen = Math.Abs(Position.X - FIREFLY_OFFSCREEN_POSITION_X_LEFT);
                    float distRightOffscreen = Math.Abs(Position.X - FIREFLY_OFFSCREEN_POSITION_X_RIGHT);

                    Vector2 targetPosition;
                    if(distLeftOffscreen < distRightOffscreen)
                    {
                        targetPosition = new Vector2(FIREFLY_OFFSCREEN_POSITION_X_LEFT, HIGHEST_POSITION_Y);
                    }
                    else
                    {
                        targetPosition = new Vector2(FIREFLY_OFFSCREEN_POSITION_X_RIGHT, HIGHEST_POSITION_Y);
                    }

                    StartSwoopUp(targetPosition);

                    PlayAnimation("FireflyBegin");
                    break;

                case FSM.StateStep.Execute:
                    if (_isSwoopingUp)
                    {
                        // Firefly goes straight to FireflyWait at the top with no fall.
                        if(_stateProgress >= 1)
                        {
                            EndSwoopUp();
                            _fsm.ChangeState((byte)BeelzebubBossStates.FireflyWait);
                        }
                    }
                    break;

                case FSM.StateStep.PostExecute:
                    UpdateSwoopUp(deltaTime);
                    break;

                case FSM.StateStep.Exit:
                    break;
            }
        }

        /// <summary>
        /// Simply stays off screen with no motion for FireflyWaitOffScreen seconds.
        /// </summary>
        public void StateFireflyWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    _stateTimer = FireflyWaitOffScreen;

                    break;

                case FSM.StateStep.Execute:
                    _stateTimer -= deltaTime;
                    if(_stateTimer <= 0)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.Firefly);
                    }
                    break;

                case FSM.StateStep.Exit:
                    break;
            }
        }

        public void StateFirefly(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // Faces toward the arena centre: a boss on the right side at X 464 flips to
                    // face left, and one at X -64 faces right.
                    HorizontalFlipped = (ARENA_WIDTH / 2) < Position.X;
                    float dir = IsFacingRight ? 1 : -1;

                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    // Only the X max speed is set, signed by the facing direction.
                    BodyComponent.Displacement.MaxSpeed = Vector3.UnitX * FireflyMoveSpeed * dir;

                    PlayAnimation("FireflyLoop");

                    _flameProjectileToSpawn = FlameProjectilesToSpawn;
                    // The first drop is 16 units in from the edge the boss enters from, and later
                    // drops step toward the other edge.
                    _flameProjectileNextPositionX = IsFacingRight ? FlameProjectilesSpawnDistanceFromEdges : ARENA_WIDTH - FlameProjectilesSpawnDistanceFromEdges;
                    _flameProjectileDistanceInBetweenSpawns = ((ARENA_WIDTH - FlameProjectilesSpawnDistanceFromEdges * 2) / (FlameProjectilesToSpawn - 1));

                    AudioManager.Singleton.PlaySound(DashStartSound);

                    break;

                case FSM.StateStep.Execute:
                    if(_flameProjectileToSpawn > 0)
                    {
                        Vector2 anchorPosition = Animator.GetAnchorPoint(0);
                        // Flames drop when the anchor passes the next drop X in the direction of
                        // travel, so each flame lands on its planned X whatever the frame timing.
                        if((IsFacingRight && anchorPosition.X >= _flameProjectileNextPositionX) || (!IsFacingRight && anchorPosition.X <= _flameProjectileNextPositionX))
                        {
                            Vector3 position = new Vector3(_flameProjectileNextPositionX, anchorPosition.Y, 0);
                            BeelzebubFireflyProjectile projectile = (BeelzebubFireflyProjectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_FLAME_PATH, position);
                            projectile.Throw(Vector3.UnitY * FlameProjectileAcceleration, Vector3.UnitY * FlameProjectileInitialSpeed, Vector3.UnitY * FlameProjectileMaxSpeed);

                            _flameProjectileToSpawn--;
                            // The next drop X moves one spacing further along the direction of
                            // travel.
                            _flameProjectileNextPositionX += _flameProjectileDistanceInBetweenSpawns * (IsFacingRight ? 1 : -1);
                        }
                    }

                    // The dash ends at the opposite off-screen point. This check also runs when
                    // flames remain, so any left over are not dropped.
                    if ((IsFacingRight && Position.X >= FIREFLY_OFFSCREEN_POSITION_X_RIGHT) || (!IsFacingRight && Position.X <= FIREFLY_OFFSCREEN_POSITION_X_LEFT))
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.FireflyMoveBackIn);
                    }
                    break;

                case FSM.StateStep.Exit:
                    break;
            }
        }

        /// <summary>
        /// Comes back from off screen to the nearer far end at swoop height and resumes the pause
        /// while still in the air.
        /// </summary>
        public void StateFireflyMoveBackIn(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    float distFarEnd1 = Math.Abs(Position.X - FAR_END_POSITION1);
                    float distFarEnd2 = Math.Abs(Position.X - FAR_END_POSITION2);

                    Vector2 targetPosition;
                    if(distFarEnd1 < distFarEnd2)
                    {
                        targetPosition = new Vector2(FAR_END_POSITION1, HIGHEST_POSITION_Y);
                    }
                    else
                    {
                        targetPosition = new Vector2(FAR_END_POSITION2, HIGHEST_POSITION_Y);
                    }

                    StartSwoopUp(targetPosition);

                    PlayAnimation(GetIdleAnimName());

                    break;

                case FSM.StateStep.Execute:
                    if (_isSwoopingUp)
                    {
                        if (_stateProgress >= 1)
                        {
                            EndSwoopUp();
                            _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
                        }
                    }
                    break;

                case FSM.StateStep.PostExecute:
                    UpdateSwoopUp(deltaTime);
                    break;

                case FSM.StateStep.Exit:
                    break;
            }
        }

        public void StatePaladinStealMoveInPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    UpdateTarget();
                    TurnToFaceTarget();

                    // Starts falling straight down from wherever the last attack left it, with no
                    // swoop.
                    BodyComponent.Displacement.Acceleration = new Vector3(0, FallAcceleration, 0);
                    BodyComponent.Displacement.MaxSpeed = new Vector3(0, FallMaxSpeed, 0);
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    _isSwoopingUp = false;

                    // Before falling, the boss is moved inside the far ends, X 48 to X 352, so a
                    // boss that was off screen lands on screen.
                    if(Position.X < ARENA_BUFFER_X)
                    {
                        Position = Position.WithX(ARENA_BUFFER_X);
                    }
                    else if(Position.X > (ARENA_WIDTH - ARENA_BUFFER_X))
                    {
                        Position = Position.WithX(ARENA_WIDTH - ARENA_BUFFER_X);
                    }

                    PlayAnimation(GetIdleAnimName());

                    AudioManager.Singleton.PlaySound(DescendSound);

                    break;

                case FSM.StateStep.Execute:
                    if (IsOnGround)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.PaladinStealAntic);
                    }
                    break;

                case FSM.StateStep.Exit:
                    break;
            }
        }

        /// <summary>
        /// Plays the suck-in wind-up facing the target before the loop starts.
        /// </summary>
        public void StatePaladinStealAntic(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    UpdateTarget();
                    FaceTarget();

                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    PlayAnimation("PaladinstealSuckBegin");
                    break;

                case FSM.StateStep.Execute:
                    if (Animator.Finished)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.PaladinSteal);
                    }
                    break;

                case FSM.StateStep.Exit:
                    break;
            }
        }

        public void StatePaladinSteal(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        PlayAnimation("PaladinstealSuckLoop");

                        _particleSystemSuckIn.Reset();
                        // The emitter is placed at the animation anchor and never flipped. The
                        // pull direction comes from this position.
                        _particleSystemSuckIn.Position = Animator.GetAnchorPoint(0);
                        _particleSystemSuckIn.HorizontalFlipped = false;

                        // A zero-damage, unblockable hit meant only to register contact. A hit on
                        // a Paladin in OnAttackOutcome turns it into a steal.
                        _weaponDamageInfo.AttackID = Int32.MinValue;
                        _weaponDamageInfo.Damage = 0;
                        _weaponDamageInfo.DamageType = WeaponType.None;
                        _weaponDamageInfo.PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;
                        _weaponDamageInfo.DamageProperties = DamageFlag.Squire | DamageFlag.Paladin;
                        _weaponDamageInfo.CanBeBlocked = false;
                        _weaponDamageInfo.RefreshAttack(false);

                        _stateTimer = PaladinStealSuckInDuration;
                        break;
                    }

                case FSM.StateStep.Execute:
                    {
                        AudioManager.Singleton.PlaySound(VacuumSoundLoop);

                        // Sign of emitter X minus target X, so the passive speed always pulls the
                        // target toward the emitter. A target exactly in line gets zero pull.
                        int dirReversed = Math.Sign(_particleSystemSuckIn.Position.X - _target.Position.X);

                        _target.BodyComponent.PlayfieldPassiveSpeed = Vector3.UnitX * dirReversed * PaladinStealSuckInForce;

                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            _fsm.ChangeState((byte)BeelzebubBossStates.PaladinStealRecovery);
                        }
                        break;
                    }

                case FSM.StateStep.Exit:
                    {
                        // Releasing rather than stopping lets particles already emitted fade out,
                        // since the system keeps ticking in Tick.
                        _particleSystemSuckIn.ReleaseEmitters();

                        break;
                    }
            }
        }

        /// <summary>
        /// Plays the end of the suck-in and returns to the pause when it finishes.
        /// </summary>
        public void StatePaladinStealRecovery(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        PlayAnimation("PaladinstealSuckEnd");
                        break;
                    }

                case FSM.StateStep.Execute:
                    {
                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
                        }
                        break;
                    }
            }
        }

        public void StatePaladinStealSuccess(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        PlayAnimation("StealSlam");

                        Paladin target = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
                        // The first Paladin in the scene is the one taken. Its Squire is ejected,
                        // and the high play speed rushes its animation.
                        target.ForcefulSquireEjection(0, false);
                        target.Animator.PlaySpeed = 10; //Skip all intro frames to make it feel like it is just coming along
                        
                        _hasStolenPaladin = true;
                        // Snapshot for the release check in Tick: from now on, losing
                        // PaladinStealReleaseDamageThreshold HP frees the Paladin.
                        _stolenPaladinStartingHP = HP;

                        break;
                    }

                case FSM.StateStep.Execute:
                    {
                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Entered from Tick when enough damage was dealt while holding the Paladin. Clearing the
        /// flag first keeps Tick from re-entering on later frames.
        /// </summary>
        public void StatePaladinStealRelease(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    {
                        UpdateTarget();
                        FaceTarget();

                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                        Paladin target = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
                        // The freed Paladin reappears at the boss's position and is made available
                        // again.
                        target.Position = Position;
                        target.IsAvailable = true;

                        _hasStolenPaladin = false;

                        AudioManager.Singleton.PlaySound(ReleasePaladinSound);
                        PlayAnimation(GetIdleAnimName());

                        break;
                    }

                case FSM.StateStep.Execute:
                    {
                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Dig approach: rises straight up at the current X, then falls back down and starts
        /// digging on landing.
        /// </summary>
        public void StateDigMoveInPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    UpdateTarget();
                    TurnToFaceTarget();

                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    // Only Y changes, so the swoop lasts exactly SwoopUpBaseDuration.
                    Vector2 targetPosition = new Vector2(Position.X, HIGHEST_POSITION_Y);
                    StartSwoopUp(targetPosition);

                    PlayAnimation(GetIdleAnimName());
                    
                    break;
                }

                case FSM.StateStep.Execute:
                {
                    if(_isSwoopingUp)
                    {
                        if(_stateProgress >= 1)
                        {
                            EndSwoopUp();
                            UpdateTarget();
                            TurnToFaceTarget();
                            BodyComponent.Displacement.Acceleration = new Vector3(0, FallAcceleration, 0);
                            BodyComponent.Displacement.MaxSpeed = new Vector3(0, FallMaxSpeed, 0);
                            BodyComponent.Displacement.Speed = Vector3.Zero;
                            _isSwoopingUp = false;
                            
                            AudioManager.Singleton.PlaySound(DescendSound);
                        }
                    }
                    else
                    {
                        if(IsOnGround)
                        {
                            _fsm.ChangeState((byte)BeelzebubBossStates.Dig);
                        }
                    }
                    break;
                }

                case FSM.StateStep.PostExecute:
                {
                    UpdateSwoopUp(deltaTime);
                    break;
                }

                case FSM.StateStep.Exit:
                {
                    break;
                }
            }
        }

        public void StateDig(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    PlayAnimation("SummonDig");

                    // Marks the state as interrupted until the animation finishes. The Exit
                    // handler hides the boss only on a normal finish.
                    _isStateInterrupted = true;
                    
                    break;
                }

                case FSM.StateStep.Execute:
                {
                    if(Animator.Finished)
                    {
                        _isStateInterrupted = false;
                        _fsm.ChangeState((byte)BeelzebubBossStates.DigAttackWait);
                    }
                    break;
                }

                case FSM.StateStep.Exit:
                {
                    // After a completed dig the boss is invisible, cannot be hurt and deals no
                    // contact damage until DigMoveBackIn restores all three.
                    if(!_isStateInterrupted)
                    {
                        Animator.Visible = false;
                        CanBeHurt = false;
                        CanDoDamage = false;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Waits DigAttackWaitDuration seconds underground before the columns begin.
        /// </summary>
        public void StateDigAttackWait(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    _stateTimer = DigAttackWaitDuration;

                    break;
                }

                case FSM.StateStep.Execute:
                {
                    _stateTimer -= deltaTime;
                    if(_stateTimer <= 0)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.DigAttack);
                    }
                    break;
                }
            }
        }

        public void StateDigAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    // The spawn timer starts at 0, so the first column is tried on the first
                    // Execute tick.
                    _digAttackTimeout = 0;

                    _columnsSpawned = 0;
                    _stateTimer = 0;

                    _weaponDamageInfo.DamageProperties = DamageFlag.None;
                    _weaponDamageInfo.CanBeBlocked = false;
                    _weaponDamageInfo.AttackID = Int32.MinValue;
                    _weaponDamageInfo.Damage = DigColumnDamage;
                    _weaponDamageInfo.DamageType = WeaponType.None;
                    _weaponDamageInfo.PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;
                    _weaponDamageInfo.RefreshAttack(false);

                    break;
                }

                case FSM.StateStep.Execute:
                {
                    // Fixed for the whole attack: Max columns (8 by default) from four slots, so
                    // slots must free up before all columns can appear.
                    int columnsToSpawn = _hasColumnHitPlayer ? (int)DigColumnsCount.Min : (int)DigColumnsCount.Max;

                    _digAttackTimeout += deltaTime;

                    _stateTimer -= deltaTime;
                    // The timer can run below zero, and DigColumnSpawnDelay is added after every
                    // attempt, so the attempts keep a steady 1.1 s rhythm.
                    if(_stateTimer <= 0 && _columnsSpawned < columnsToSpawn)
                    {
                        int columnIndexToSpawn = -1;
                        // A slot is free only when it is inactive and its particles have finished,
                        // so a just-ended column cannot be reused while its particles still show.
                        for(int i = 0; i < _columns.Length; ++i)
                        {
                            if(!_columns[i].Active && _columns[i].CanBeReused)
                            {
                                columnIndexToSpawn = i;
                                break;
                            }
                        }

                        if(columnIndexToSpawn > -1)
                        {
                            UpdateTarget();

                            Vector2? spawnPosition = null;
                            int dir = 0;

                            // The first column starts under the boss and runs toward the target.
                            if(_columnsSpawned == 0) //First column is directly towards the player
                            {
                                spawnPosition = ParisMath.ToVector2(Position);
                                dir = (_target.Position.X - Position.X) > 0 ? 1 : -1;
                            }
                            else if(_columnsSpawned == 1) //Second one is a gap
                            {
                                // The second column is placed beyond the far edge of the first
                                // column's zone, in the first column's direction, leaving a gap
                                // the player can stand in.
                                int dirBase = _columns[_previousColumnIndex].Dir;
                                // The gap size uses the Spread of a reference zone built at X 0
                                // with full lifespan, plus DigColumnSpacing.
                                float halfLength = ColumnData.GetZoneOfInfluence(0, DigColumnSpeed, 1, DigColumnLifespan, COLUMN_COLLISION_WIDTH * 0.5f).Spread;
                                float candidatePositionX = ((dirBase < 0 ? _columns[_previousColumnIndex].ZoneOfInfluence.Min : _columns[_previousColumnIndex].ZoneOfInfluence.Max) + (halfLength + DigColumnSpacing) * dirBase);
                                // A candidate outside X 0 to 400 is dropped and the random search
                                // below is used instead.
                                if(candidatePositionX > COLUMN_ARENA_BUFFER_X && candidatePositionX < (ARENA_WIDTH - COLUMN_ARENA_BUFFER_X))
                                {
                                    spawnPosition = ParisMath.ToVector2(Position.WithX(candidatePositionX));
                                    dir = (_target.Position.X - candidatePositionX) > 0 ? 1 : -1;
                                }
                            }

                            // Later columns, and a second column that did not fit, get up to 32
                            // random tries.
                            if(!spawnPosition.HasValue)
                            {
                                int attempts = 32;
                                do
                                {
                                    --attempts;

                                    Vector2 candidateSpawnPosition = ParisMath.ToVector2(Position.WithX(ParisMath.GetRandom(BehaviorRandomizer, COLUMN_ARENA_BUFFER_X, (ARENA_WIDTH - COLUMN_ARENA_BUFFER_X))));
                                    int candidateDir = (_target.Position.X - candidateSpawnPosition.X) > 0 ? 1 : -1;
                                    Range candidateRange = ColumnData.GetZoneOfInfluence(candidateSpawnPosition.X, DigColumnSpeed, candidateDir, DigColumnLifespan, COLUMN_COLLISION_WIDTH * 0.5f);
                                    bool candidateRangeIsFree = true;
                                    // A candidate whose whole path would leave the arena is
                                    // rejected before any overlap test.
                                    if(candidateRange.Max > ARENA_WIDTH - COLUMN_ARENA_BUFFER_X || candidateRange.Min < COLUMN_ARENA_BUFFER_X)
                                    {
                                        candidateRangeIsFree = false;
                                    }
                                    else
                                    {
                                        // The candidate zone is widened by the spacing on both
                                        // sides, so accepted columns stay at least
                                        // DigColumnSpacing apart from the active ones.
                                        candidateRange.Min -= DigColumnSpacing;
                                        candidateRange.Max += DigColumnSpacing;
                                        for(int j = 0; j < _columns.Length; ++j)
                                        {
                                            if(_columns[j].Active && candidateRange.Intersects(_columns[j].ZoneOfInfluence))
                                            {
                                                candidateRangeIsFree = false;
                                                break;
                                            }
                                        }
                                    }

                                    if (candidateRangeIsFree)
                                    {
                                        spawnPosition = candidateSpawnPosition;
                                        dir = candidateDir;
                                        break;
                                    }
                                } while(attempts > 0);
                            }

                            if (spawnPosition.HasValue)
                            {
                                // The dirt effect marks the column's start during its warning
                                // phase. The column hides it when the warning ends.
                                FX dirt = (FX)GameObjectPoolManager.Singleton.SpawnObject(DIRT_FX_PATH, ParisMath.ToVector3(spawnPosition.Value), false, false);
                                // The particles start 8 units above the ground point. Speed
                                // carries the direction sign.
                                _columns[columnIndexToSpawn].Activate(spawnPosition.Value + Vector2.UnitY * -8, DigColumnSpeed * dir, DigColumnLifespan, COLUMN_COLLISION_WIDTH, dirt);

                                _previousColumnIndex = columnIndexToSpawn;
                            }

                            // The count and timeout advance whenever a slot was found, even if no
                            // position fit, so a failed placement still uses up one of the
                            // columns.
                            ++_columnsSpawned;
                            _digAttackTimeout = 0;
                        }

                        _stateTimer += DigColumnSpawnDelay;
                    }

                    // Columns whose lifespan is spent are deactivated here. allColumnsEnded is
                    // true only when no slot was active at the start of this pass.
                    bool allColumnsEnded = true;
                    for(int i = 0; i < _columns.Length; ++i)
                    {
                        if(_columns[i].Active)
                        {
                            allColumnsEnded = false;
                            if(_columns[i].Lifespan <= 0)
                            {
                                _columns[i].Deactivate();
                            }
                        }
                    }

                    if (!allColumnsEnded)
                    {
                        // The flies loop plays every tick while any column is active.
                        AudioManager.Singleton.PlaySound(FliesSoundLoop);
                    }

                    // When no slot has freed up for 2.5 s while columns are still due, the attack
                    // ends early.
                    if (_columnsSpawned < columnsToSpawn && _digAttackTimeout >= 2.5f)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.DigMoveBackIn);
                    }

                    // Normal end: every column has been attempted and none remain active.
                    if(_columnsSpawned >= columnsToSpawn && allColumnsEnded)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.DigMoveBackIn);
                    }
                    break;
                }

                case FSM.StateStep.Exit:
                {
                    // Stops every column if the state is left, whatever the reason. Particles
                    // already emitted finish on their own through Tick.
                    for(int i = 0; i < _columns.Length; ++i)
                    {
                        _columns[i].Deactivate();
                    }

                    break;
                }
            }
        }

        public void StateDigMoveBackIn(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    UpdateTarget();

                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    float distFarEnd1 = Math.Abs(_target.Position.X - FAR_END_POSITION1);
                    float distFarEnd2 = Math.Abs(_target.Position.X - FAR_END_POSITION2);
                    // Unlike the approach states, the boss resurfaces at the far end farther from
                    // the target. A target at X 100 brings it up at X 352.
                    if(distFarEnd1 > distFarEnd2)
                    {
                        Position = new Vector3(FAR_END_POSITION1, FLOOR_POSITION_Y, 0);
                    }
                    else
                    {
                        Position = new Vector3(FAR_END_POSITION2, FLOOR_POSITION_Y, 0);
                    }

                    PlayAnimation("SummonGetout");

                    // Undoes what StateDig's Exit hid, so the boss can be seen, hurt and can deal
                    // damage again.
                    Animator.Visible = true;
                    CanBeHurt = true;
                    CanDoDamage = true;

                    break;
                }

                case FSM.StateStep.Execute:
                {
                    // Two animations in a row: the getout animation, then the transition
                    // animation, after which the pause resumes.
                    if(Animator.Finished)
                    {
                        if(Animator.CurrentAnimationName == "SummonGetout")
                        {
                            PlayAnimation("IntroTransition");
                        }
                        else {
                            _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
                        }
                    }
                    break;
                }
            }
        }

        public void StateSwarmSummonMoveInPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    UpdateTarget();

                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    // The summon is cast from the arena centre at Y 100.
                    Vector2 targetPosition = new Vector2(ARENA_WIDTH / 2, SWARM_SUMMON_POSITION_Y);
                    StartSwoopUp(targetPosition);

                    PlayAnimation(GetIdleAnimName());

                    break;
                }

                case FSM.StateStep.Execute:
                {
                    // Goes on as soon as progress reaches 1, without EndSwoopUp, so the boss stays
                    // wherever the last curve sample put it.
                    if(_stateProgress >= 1)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.SwarmSummonAntic);
                    }
                    break;
                }

                case FSM.StateStep.PostExecute:
                {
                    UpdateSwoopUp(deltaTime);
                    break;
                }
            }
        }

        /// <summary>
        /// Faces the target and plays the summon wind-up before the swarm appears.
        /// </summary>
        public void StateSwarmSummonAntic(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    UpdateTarget();
                    FaceTarget();

                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    PlayAnimation("SummonBegin");
                    
                    break;
                }

                case FSM.StateStep.Execute:
                {
                    if(Animator.Finished)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.SwarmSummonAttack);
                    }
                    break;
                }
            }
        }

        public void StateSwarmSummonAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayAnimation("SummonLoop");
                    _weaponDamageInfo.DamageProperties = DamageFlag.None;
                    _weaponDamageInfo.AttackID = Int32.MinValue;
                    _weaponDamageInfo.Damage = SwarmSummonDamage;
                    _weaponDamageInfo.DamageType = WeaponType.None;
                    _weaponDamageInfo.PushbackImpulse = SwarmSummonPushback;
                    _weaponDamageInfo.CanBeBlocked = false;
                    _weaponDamageInfo.RefreshAttack(false);

                    _stateTimer = SwarmSummonDuration;

                    // Starting the timer at 0 with direction -1 makes the first tick flip it to
                    // +1, so the swarm first turns in the positive direction.
                    _swarmRotationTimer = 0;
                    _swarmRotationDir = -1;
                    _swarmRotationCurrentSpeed = 0;
                    _swarmRotationCurrentMaxSpeed = 0;

                    _particleSystemSwarms.Reset();

                    Vector2 anchorPositionSwarms = new Vector2();
                    // The swarm is centred on the animation anchor named SpawnPosition.
                    Animator.TryGetAnchorPointByName("SpawnPosition", ref anchorPositionSwarms);
                    _particleSystemSwarms.Position = anchorPositionSwarms;

                    break;

                case FSM.StateStep.Execute:
                    {
                        AudioManager.Singleton.PlaySound(FliesSoundLoop);

                        // Every SwarmRotationSwitchDirectionTime seconds the direction reverses.
                        // Adding the period rather than setting it keeps the rhythm steady when a
                        // frame overshoots.
                        _swarmRotationTimer -= deltaTime;
                        if (_swarmRotationTimer <= 0)
                        {
                            _swarmRotationTimer += SwarmRotationSwitchDirectionTime;
                            _swarmRotationDir *= -1;
                            _swarmRotationCurrentMaxSpeed = _swarmRotationDir * SwarmRotationSpeed;
                        }
                        // Speed ramps toward the current direction at SwarmRotationAcceleration
                        // and is clamped to plus or minus SwarmRotationSpeed, so each reversal
                        // eases through zero.
                        _swarmRotationCurrentSpeed = ParisMath.Clamp(_swarmRotationCurrentSpeed + SwarmRotationAcceleration * deltaTime * _swarmRotationDir, -SwarmRotationSpeed, SwarmRotationSpeed);

                        // Only particles of the first emitter pattern are turned.
                        foreach (ParticleInstance particleInstance in _particleSystemSwarms.EmitterPatterns[0].ParticleInstances)
                        {
                            particleInstance.Angle += _swarmRotationCurrentSpeed * deltaTime;
                        }

                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            _fsm.ChangeState((byte)BeelzebubBossStates.SwarmSummonRecovery);
                        }

                        break;
                    }

                case FSM.StateStep.Exit:
                    {
                        _particleSystemSwarms.ReleaseEmitters();

                        break;
                    }
            }
        }

        /// <summary>
        /// Plays the summon end and returns to the pause when it finishes.
        /// </summary>
        public void StateSwarmSummonRecovery(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    PlayAnimation("SummonEnd");
                    
                    break;
                }

                case FSM.StateStep.Execute:
                {
                    if(Animator.Finished)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Shield approach: swoops to the arena centre at Y 88 and moves on when progress reaches
        /// 1, like the swarm approach.
        /// </summary>
        public void StateFetidShieldMoveInPosition(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    Vector2 targetPosition = new Vector2(ARENA_WIDTH / 2, FETID_SHIELD_POSITION_Y);
                    StartSwoopUp(targetPosition);

                    PlayAnimation(GetIdleAnimName());
                    
                    break;
                }

                case FSM.StateStep.Execute:
                {
                    if(_stateProgress >= 1)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.FetidShieldSpawn);
                    }
                    break;
                }

                case FSM.StateStep.PostExecute:
                {
                    UpdateSwoopUp(deltaTime);
                    break;
                }
            }
        }

        public void StateFetidShieldSpawn(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    //This entire attack is invulnerable, Beelzebub will start vulnerable only after the movement phase (which is done in the other state)
                    CanBeHurt = false;

                    UpdateTarget();
                    TurnToFaceTarget();

                    PlayAnimation("SwarmSummon");
                    _particleSystemShield.Reset();
                    _particleSystemShield.Position = Position2D.WithY(Position.Y + FETID_SHIELD_PIVOT_OFFSET_Y);
                    // The shield's flip follows the boss's facing at spawn time.
                    _particleSystemShield.HorizontalFlipped = this.HorizontalFlipped;

                    _weaponDamageInfo.AttackID = Int32.MinValue;
                    _weaponDamageInfo.Damage = FetidShieldDamage;
                    _weaponDamageInfo.DamageType = WeaponType.None;
                    _weaponDamageInfo.PushbackImpulse = FetidShieldPushback;
                    _weaponDamageInfo.DamageProperties = DamageFlag.None;
                    _weaponDamageInfo.CanBeBlocked = false;
                    _weaponDamageInfo.RefreshAttack(false);

                    // The shield grows for a fixed one second before the boss starts moving.
                    _stateTimer = 1;

                    _isStateInterrupted = true;

                    break;
                }

                case FSM.StateStep.Execute:
                {
                    AudioManager.Singleton.PlaySound(FliesSoundLoop);

                    UpdateTarget();
                    TurnToFaceTarget();

                    _stateTimer -= deltaTime;
                    if(_stateTimer <= 0)
                    {
                        _isStateInterrupted = false;
                        _fsm.ChangeState((byte)BeelzebubBossStates.FetidShieldMove);
                    }
                    break;
                }

                case FSM.StateStep.Exit:
                {
                    //This way we destroy the rest, only if the move state was interrupted (hit during the spawn, it's invulnerable otherwise)
                    CanBeHurt = true;
                    // _isStateInterrupted is cleared just before the normal change to
                    // FetidShieldMove, so on that path the emitters carry over into the move
                    // state.
                    if(_isStateInterrupted)
                    {
                        _particleSystemShield.ReleaseEmitters();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Drifts the shielded boss across the arena for FetidShieldDuration seconds, bobbing up
        /// and down and bouncing off the edge limits, while it cannot be hurt.
        /// </summary>
        public void StateFetidShieldMove(FSM.StateStep stateStep, float deltaTime)
        {
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                {
                    CanBeHurt = false;

                    UpdateTarget();
                    TurnToFaceTarget();

                    // Horizontal travel starts toward the target, and vertical travel starts
                    // downward.
                    _fetidShieldMovementDir.X = IsFacingRight ? 1 : -1;
                    _fetidShieldMovementDir.Y = 1;

                    // The first vertical reversal comes after half a period, so the bob is offset
                    // from the starting height rather than running entirely below it.
                    _fetidShieldMovementTimer = FetidShieldMovementSwitchDirectionTime * 0.5f;

                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    // Max speed and acceleration are both per axis, and the direction signs live
                    // only in max speed.
                    BodyComponent.Displacement.MaxSpeed = new Vector3(FetidShieldMovementSpeed * _fetidShieldMovementDir, 0);
                    BodyComponent.Displacement.Acceleration = new Vector3(FetidShieldMovementAcceleration, 0);
                   
                    PlayAnimation("SwarmSummon");

                    _stateTimer = FetidShieldDuration;

                    break;
                }

                case FSM.StateStep.Execute:
                {
                    AudioManager.Singleton.PlaySound(FliesSoundLoop);

                    _fetidShieldMovementTimer -= deltaTime;
                    if(_fetidShieldMovementTimer <= 0)
                    {
                        _fetidShieldMovementTimer += FetidShieldMovementSwitchDirectionTime;

                        // Only the Y sign flips here, and the new max speed takes effect through
                        // the displacement.
                        _fetidShieldMovementDir.Y *= -1;

                        BodyComponent.Displacement.MaxSpeed = new Vector3(FetidShieldMovementSpeed * _fetidShieldMovementDir, 0);
                    }

                    // The shield's pivot follows the boss every tick so its boxes move with it.
                    _particleSystemShield.Position = Position2D.WithY(Position.Y + FETID_SHIELD_PIVOT_OFFSET_Y);

                    _stateTimer -= deltaTime;
                    if(_stateTimer <= 0)
                    {
                        _fsm.ChangeState((byte)BeelzebubBossStates.PauseSelectAttack);
                    }
                    break;
                }

                case FSM.StateStep.PostExecute:
                {
                    // Runs after movement. Past the left limit, the overshoot is mirrored back in:
                    // at a limit of 48, X 40 becomes 56, and horizontal speed and facing turn
                    // right.
                    if(BodyComponent.Position.X < FetidShieldDistanceToEdgeForDirChange)
                    {
                        float diff = FetidShieldDistanceToEdgeForDirChange - BodyComponent.Position.X;
                        BodyComponent.Position = BodyComponent.Position.WithX(FetidShieldDistanceToEdgeForDirChange + diff);

                        HorizontalFlipped = false;

                        _fetidShieldMovementDir.X = 1;
                        BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(Math.Abs(BodyComponent.Displacement.Speed.X));
                        BodyComponent.Displacement.MaxSpeed = new Vector3(FetidShieldMovementSpeed * _fetidShieldMovementDir, 0);
                    }
                    else if(BodyComponent.Position.X > ARENA_WIDTH - FetidShieldDistanceToEdgeForDirChange)
                    {
                        // Same reflection at the right limit: with the default, X 360 becomes 344,
                        // and horizontal speed and facing turn left.
                        float diff = BodyComponent.Position.X - (ARENA_WIDTH - FetidShieldDistanceToEdgeForDirChange);
                        BodyComponent.Position = BodyComponent.Position.WithX(ARENA_WIDTH - FetidShieldDistanceToEdgeForDirChange - diff);

                        HorizontalFlipped = true;

                        _fetidShieldMovementDir.X = -1;
                        BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(-Math.Abs(BodyComponent.Displacement.Speed.X));
                        BodyComponent.Displacement.MaxSpeed = new Vector3(FetidShieldMovementSpeed * _fetidShieldMovementDir, 0);
                    }
                    break;
                }

                case FSM.StateStep.Exit:
                {
                    // Vulnerable again once the move ends, and the shield's emitters are released
                    // so its remaining particles fade out.
                    CanBeHurt = true;

                    _particleSystemShield.ReleaseEmitters();

                    break;
                }
            }
        }

        /// <summary>
        /// One dig column: a dirt warning at a spot, then a particle column sliding along X for its
        /// lifespan. DigAttack places it, GetZoneOfInfluence predicts where it will reach, and Tick
        /// and Render run for every slot each frame.
        /// </summary>
        private struct ColumnData
        {
            //Settings
            public static float WarningDuration;

            //State
            public bool Active;
            /// <summary>
            /// False from activation until its particle system reports finished, which keeps a slot
            /// from being reused while its particles still show.
            /// </summary>
            public bool CanBeReused;
            /// <summary>
            /// Counts down the warning phase. While it is above 0 the column does not move or lose
            /// lifespan.
            /// </summary>
            public float WarningTimer;

            //Visuals
            public ParticleSystem ParticleSystem;

            //Movement
            public float Speed;
            public float Lifespan;
            /// <summary>
            /// X span the column covers from now until its lifespan ends, recomputed every active
            /// tick. DigAttack tests it against candidate spots.
            /// </summary>
            public Range ZoneOfInfluence;

            //Others
            public float Width;
            /// <summary>
            /// Dirt effect from the pool, given in Activate and hidden when the warning ends.
            /// </summary>
            FX Fx;

            /// <summary>
            /// Guarded because a slot whose Init never ran has no particle system.
            /// </summary>
            public void Uninit()
            {
                if (ParticleSystem != null)
                {
                    ParticleSystem.Uninit();
                    ParticleSystem.Project = null;
                }
            }

            /// <summary>
            /// Each slot loads its own copy of the column project, with attack boxes tracked so the
            /// boss can include them in its attack boxes.
            /// </summary>
            public void Init(string particlePath)
            {
                Active = false;
                CanBeReused = true;
                WarningTimer = 0;

                ParticleSystem = new ParticleSystem();
                ParticleSystem.Project = ContextManager.Singleton.LoadContent<ParticleSystemProject>(particlePath);
                ParticleSystem.TrackAttackBoxes = true;
                ParticleSystem.Init();

                Speed = 0;
                ZoneOfInfluence = new Range();
            }

            /// <summary>
            /// Reset comes first so the particle system starts clean. The emitters stay stopped
            /// until the warning runs out in Tick.
            /// </summary>
            public void Activate(Vector2 position, float speed, float lifespan, float width, FX fx)
            {
                Reset();

                Active = true;
                CanBeReused = false;

                // Copies the shared static warning time into this slot.
                WarningTimer = WarningDuration;

                Lifespan = lifespan;
                ParticleSystem.Position = position;
                ParticleSystem.StopEmitters();

                Speed = speed;

                Width = width;

                Fx = fx;
                // Plays the dirt warning's opening animation. Tick switches it to a loop when it
                // finishes.
                Fx.PlayAnimation("DirtTransition", false);

                UpdateZoneOfInfluence();
            }

            /// <summary>
            /// Ends the column's hit span and travel. Releasing the emitters lets live particles
            /// finish, after which Tick marks the slot reusable.
            /// </summary>
            public void Deactivate()
            {
                Active = false;
                ParticleSystem.ReleaseEmitters();
            }

            /// <summary>
            /// Unlike Deactivate, this also marks the slot reusable at once and resets the particle
            /// system.
            /// </summary>
            public void Reset()
            {
                Active = false;
                CanBeReused = true;

                ParticleSystem.Reset();
                ParticleSystem.StopEmitters();
            }

            /// <summary>
            /// Active columns first run the warning, then travel. The particle system ticks even
            /// when the column is inactive, so released particles can finish.
            /// </summary>
            public void Tick(float deltaTime)
            {
                if (Active)
                {
                    if (IsInWarningPhase)
                    {
                        if (Fx.Animator.Finished)
                        {
                            Fx.PlayAnimation("DirtLoop");
                        }

                        WarningTimer -= deltaTime;
                        // When the warning ends the dirt is hidden and the column's particles
                        // begin; from the next tick it travels and its lifespan drains.
                        if(WarningTimer <= 0)
                        {
                            Fx.Active = false;
                            ParticleSystem.StartEmitters();
                        }
                    }
                    else
                    {
                        // DigAttack deactivates the column once this reaches 0 or less.
                        Lifespan -= deltaTime;

                        ParticleSystem.Position = ParticleSystem.Position.WithX(ParticleSystem.Position.X + Speed * deltaTime);
                    }

                    UpdateZoneOfInfluence();
                }

                ParticleSystem.Tick(deltaTime);

                // Reuse opens only once every particle is gone.
                if (ParticleSystem.Finished)
                {
                    CanBeReused = true;
                }
            }

            public void Render()
            {
                ParticleSystem.Render();
            }

            /// <summary>
            /// Uses the remaining lifespan, so the zone narrows from behind as the column advances.
            /// </summary>
            public void UpdateZoneOfInfluence()
            {
                ZoneOfInfluence = GetZoneOfInfluence(Position.X, Speed, Dir, Lifespan, Width * 0.5f);
            }

            /// <summary>
            /// Span from the column's back edge to where its front edge will be when its lifespan
            /// ends. For example, X 100 with speed 30, direction +1, lifespan 3 and half width 12
            /// gives 88 to 202, and direction -1 gives -2 to 112.
            /// </summary>
            public static Range GetZoneOfInfluence(float positionX, float speed, int dir, float lifespan, float halfWidth)
            {
                Range result = new Range();

                // Total travel over the whole lifespan, taken as a positive distance. Direction
                // comes only from dir.
                float distPerFrame = Math.Abs(speed * lifespan);
                if (dir > 0)
                {
                    result.Min = positionX - halfWidth;
                    result.Max = positionX + (distPerFrame + halfWidth);
                }
                else if (dir < 0)
                {
                    result.Max = positionX + halfWidth;
                    result.Min = positionX - (distPerFrame + halfWidth);
                }
                else
                {
                    // A direction of 0 means no travel, so the zone is just the column's own
                    // width.
                    result.Min = positionX - halfWidth;
                    result.Max = positionX + halfWidth;
                }

                return result;
            }

            public Vector2 Position { get { return ParticleSystem.Position; } }

            /// <summary>
            /// Sign of the speed: +1, -1, or 0 for a stationary column.
            /// </summary>
            public int Dir { get { return Math.Sign(Speed); } }

            /// <summary>
            /// True while warning time remains. Activate sets it from WarningDuration, so a
            /// duration of 0 skips the warning phase.
            /// </summary>
            public bool IsInWarningPhase { get { return WarningTimer > 0; } }
        }
    }
}
