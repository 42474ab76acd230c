/*
 * Runs a flying boss as a state machine that cycles through attack patterns. After the intro,
 * SelectAttack hovers along a looping idle path until its timer runs out, then starts a spear shot
 * or a flight off the top of the screen to dive. FlyTo sends every move through TakeOff when the
 * boss is perched and through Land when the target is a perch, ending in whichever state was
 * queued. _patternToComplete chooses the pattern, and _patternStep counts its stages: pattern 0
 * runs spears, then a slowdown beam, then dives, while pattern 1 runs spears, then a mind-control
 * beam, then a summon. Projectiles are spawned from the "Shoot" animation message using pools set
 * up in Init, and _localTimer is reused by each state for its own timing.
 */
namespace Paris.Game.Actor.Bosses.PopoBawa
{
    using global::System;
    using global::System.Collections.Generic;
    using Engine;
    using Engine.Audio;
    using Engine.Graphics.Playfield;
    using Engine.Scene;
    using Engine.System.Localisation;
    using Engine.Types;
    using Range = Paris.Engine.Types.Range;
    using Game.Effects;
    using Game.Actor.Projectiles;
    using Engine.Physic;
    using global::System.ComponentModel;
    using global::System.Runtime.Serialization;
    using global::System.Security.Permissions;
    using Engine.GameObject;
    using Microsoft.Xna.Framework;
    using global::System.Diagnostics;
    using Paris.System.Helper;
    using Paris.System.FSM;
    using Paris.Game;
    /// <summary>
    /// Boss whose behaviour depends on whether it is Healthy. The healthy or desperate version of
    /// each editor range is picked at the moment a state draws its random value.
    /// </summary>
    public class PopoBawaBoss : EnemyBoss, IBoss
    {
        /// <summary>
        /// Pool paths for the three projectile kinds. The same strings are used to create the pools
        /// in Init and to spawn objects from them in AnimationMessageReceived.
        /// </summary>
        private const string MINDCONTROL_BEAM_PROJECTILE = "Boss\\Tanzania\\PopoBawaMindControlBeamProjectile";
        private const string SLOWDOWN_BEAM_PROJECTILE = "Boss\\Tanzania\\PopoBawaSlowdownBeamProjectile";
        private const string SPEAR_PROJECTILE = "Boss\\Tanzania\\PopoBawaSpearProjectile";

        /// <summary>
        /// Vertical hover wobble set by UpdateFlyHover. It is exposed through AnimationOffset, so
        /// only the drawing is shifted, not Position.
        /// </summary>
        private Vector3 _flyBounceOffset = Vector3.Zero;

        private Vector3 _flyToTargetPos = Vector3.Zero;
        private Vector3 _flyToStartPos = Vector3.Zero;
        /// <summary>
        /// Last point on the idle path, written by UpdateIdlePos and Reset. Dives, summons and
        /// shots return here before going back to SelectAttack.
        /// </summary>
        private Vector3 _lastIdlePos = Vector3.Zero;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("First delay before dives start.")]
        public float InitialDiveDelay { get; set; } = 2;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Following delay for dives.")]
        public float DiveDelay { get; set; } = 1;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Speed of the dive.")]
        public float DiveSpeed { get; set; } = 700;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Time to summon all enemies.")]
        public float SummonDuration { get; set; } = 1.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Positions to summon enemies.")]
        public List<PropertyVector2> SummonPosition { get; set; } = new List<PropertyVector2>();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Number of summoned enemies when healthy.")]
        public Range HealthySummonCount { get; set; } = new Range(2, 4);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Number of summoned enemies when desperate.")]
        public Range DesperateSummonCount { get; set; } = new Range(3, 6);

        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Enemy to spawn")]
        public string SummonedEnemy { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Dive count when healthy.")]
        public Range HealthyDivesCount { get; set; } = new Range(1, 3);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Dive count when desperate.")]
        public Range DesperateDivesCount { get; set; } = new Range(3f, 5);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Fly duration when healthy.")]
        public Range HealthyFlyAround { get; set; } = new Range(2, 3);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Fly duration when desperate.")]
        public Range DesperateFlyAround { get; set; } = new Range(1, 2);
        /// <summary>
        /// Fraction of MaxHP above which the boss counts as Healthy. For example, with MaxHP 1000
        /// and 0.4, any HP above 400 is healthy and 400 or less is desperate.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Ratio considered healthy.")]
        public float HealthyMinRatio { get; set; } = 0.4f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Speed of the dive.")]
        public float FlyToSpeed { get; set; } = 120;
        /// <summary>
        /// GetReadyToShoot always reads index 0 as its fallback perch, so this list must hold at
        /// least one entry. Entries are split into left and right sides at X = 160.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Platform positions to stand on.")]
        public List<PropertyVector2> PerchPositions { get; set; } = new List<PropertyVector2>();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Speed of the spear projectile.")]
        public float SpearSpeed { get; set; } = 500.0f;
        /// <summary>
        /// Horizontal span of the idle path. UpdateIdlePos eases X between its Min and Max, and
        /// both idle states map the current X back into a 0 to 1 ratio using its Spread.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Pathing range in X")]
        public Range IdlePositionRange { get; set; } = new Range(60, 260);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Idle position in Y")]
        public float IdlePosY { get; set; } = 80;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Idle range in Y")]
        public float IdleRangeY { get; set; } = 15;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Healthy X speed when idle.")]
        public float HealthyFlySpeedX { get; set; } = 120;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Desperate X speed when idle.")]
        public float DesperateFlySpeedX { get; set; } = 180;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Amount of shots to be fired when healthy.")]
        public Range HealthySpearShots { get; set; } = new Range(2, 3);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Odds to shoot midair. (0-1)")]
        public float OddsToShootMidair { get; set; } = 0.5f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Amount of shots to be fired when healthy.")]
        public Range DesperateSpearShots { get; set; } = new Range(2, 4);
        /// <summary>
        /// Point the boss flies to after a mind-control beam, just before it enters the Summon
        /// state.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Summon boss position.")]
        public Vector2 SummoningBossPositon { get; set; } = new Vector2(160, 50);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Pattern A fly around range.")]
        public Range HealthyFlyAroundPatternA { get; set; } = new Range(2, 2);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Pattern A fly around range.")]
        public Range DesperateFlyAroundPatternA { get; set; } = new Range(1, 2);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Pattern B fly around range.")]
        public Range HealthyFlyAroundPatternB { get; set; } = new Range(4, 6);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Class")]
        [Description("Pattern B fly around range.")]
        public Range DesperateFlyAroundPatternB { get; set; } = new Range(3, 5);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID DiveStartSound { get; set; } = new SoundID("FoeNianRoomSweep");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ShootChargeSound { get; set; } = new SoundID("FoePopobawaLaserCharge");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BeamSoundLoop { get; set; } = new SoundID("FoePopobawaLaserRelease");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ShootSpearsSound { get; set; } = new SoundID("FoePopobawaShootFireball");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [Category("Sounds")]
        [Description("")]
        public SoundID WingFlapSound { get; set; } = new SoundID("FoePopobawaFlapWings");

        public LocID BossName { get; } = new LocID("bossTanzania");
        /// <summary>
        /// With the default ratio, the boss drops out of Healthy once HP is no longer above 40
        /// percent of MaxHP. Every state re-checks this each time it picks a range.
        /// </summary>
        private bool Healthy => HP > MaxHP * HealthyMinRatio;
        public override Vector3 AnimationOffset => _flyBounceOffset;

        public BossIntroTypes BossIntroType => BossIntroTypes.Warning;

        /// <summary>
        /// The HUD stays hidden for the rest of the intro, but is shown while the intro warning is
        /// playing.
        /// </summary>
        public bool IsHUDVisible => _introPlayWarning || !_fsm.IsInState((byte)EnemyBossStates.Intro);

        public bool IsEndOfStageBoss => true;

        /// <summary>
        /// The byte values of these members are the ids passed to _fsm.ChangeState. Dive is 11 and
        /// the rest count up from it in declaration order.
        /// </summary>
        protected enum PopoBawaStates
        {
            Dive = 11,
            FlyTo,
            Summon,
            Shoot,
            Land,
            TakeOff,
            SelectAttack,
        }
        /// <summary>
        /// Pre-sizes the object pools so that summons and shots can spawn from them during the
        /// fight.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Sizes the enemy pool and the spawn-effect pool for the larger summon maximum. With
            // the defaults this is 4 and 6, so 6 of each are pooled. Three spear projectiles match
            // the three spears thrown per volley.
            int max = (int)Math.Max(HealthySummonCount.Max, DesperateSummonCount.Max);
            GameObjectPoolManager.Singleton.AddPool("FX\\EnemySpawnFX", max);
            GameObjectPoolManager.Singleton.AddPool(SummonedEnemy, max);
            GameObjectPoolManager.Singleton.AddPool(MINDCONTROL_BEAM_PROJECTILE, 1);
            GameObjectPoolManager.Singleton.AddPool(SLOWDOWN_BEAM_PROJECTILE, 1);
            GameObjectPoolManager.Singleton.AddPool(SPEAR_PROJECTILE, 3);
        }

        /// <summary>
        /// Returns the boss to its starting setup and, outside editor mode, starts the intro.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // Turns off tile collision and removes the ground flag, so the boss can fly and dive
            // through the level geometry.
            BodyComponent.CollideWithTiles = (PlayfieldFlag)0;
            BodyComponent.CollisionMask &= ~CollisionFlag.Ground;

            _flyBounceOffset = Vector3.Zero;
            _flyBounceTimer = 0;

            // Draws the first pattern's spear count and pattern choice. SelectAttack later draws
            // new ones only when a pattern completes.
            _spearShotsLeftInPattern = HealthySpearShots.GetRandomInt(BehaviorRandomizer);
            _patternToComplete = ParisMath.GetRandom(BehaviorRandomizer,0,1);
            _patternStep = 0;

            // Sets the starting return point, used if an attack finishes before the idle path has
            // run.
            _lastIdlePos = Position;

            _perched = false;
            _isFlappingWings = false;

            // In editor mode the state machine is left alone and wing flapping stays off.
            if (!GameContextManager.Singleton.EditorMode)
            {
                _isFlappingWings = true;
                _fsm.SetState((byte)EnemyBossStates.Intro);
            }
        }

        /// <summary>
        /// Draws the opening spear count and pattern again after reseeding, so the first pattern
        /// comes from the new seed rather than the old one.
        /// </summary>
        public override void SetNewRandomizersSeed(int seed)
        {
            base.SetNewRandomizersSeed(seed);
            _spearShotsLeftInPattern = HealthySpearShots.GetRandomInt(BehaviorRandomizer);
            _patternToComplete = ParisMath.GetRandom(BehaviorRandomizer,0,1);
        }
        
        /// <summary>
        /// Asks for the wing flap sound on every tick for as long as _isFlappingWings is set. The
        /// states and the "StartWingFlap" animation message switch that flag on and off.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if(_isFlappingWings)
            {
                AudioManager.Singleton.PlaySound(WingFlapSound);
            }
        }

        /// <summary>
        /// Does not call the base handler, so going outside the scene, as each dive does, triggers
        /// nothing here.
        /// </summary>
        public override void OnMovedOutsideScene()
        {
            
        }

        /// <summary>
        /// Moves the boss one step along the idle path and records the result as _lastIdlePos.
        /// </summary>
        private void UpdateIdlePos(float deltaTime)
        {
            Vector3 pos = Position;
            pos.Y = IdlePosY;

            float range = IdlePositionRange.Spread;
            // Converts the horizontal speed into ratio per second. For example, if Spread is 200,
            // a healthy speed of 120 adds 0.6 per second, so one full crossing takes about 1.67
            // seconds.
            float ratioDir = (Healthy ? HealthyFlySpeedX : DesperateFlySpeedX) / range * deltaTime;
            if (!IsFacingRight) ratioDir = -ratioDir;
            _idleRatio += ratioDir;

            // At each end the ratio is clamped and the sprite is flipped. The direction of travel
            // comes from the facing, so the next tick moves the other way.
            if (IsFacingRight && _idleRatio >= 1.0f)
            {
                _idleRatio = 1.0f;
                HorizontalFlipped = !HorizontalFlipped;
            }
            else if (!IsFacingRight && _idleRatio < 0)
            {
                _idleRatio = 0;
                HorizontalFlipped = !HorizontalFlipped;
            }

            // Eases X between Min and Max, so the boss slows near each end of the path.
            pos.X = Easing.EaseInOut(IdlePositionRange.Min, IdlePositionRange.Max, _idleRatio);

            // cos(2πr − π/2) equals sin(2πr), which is 0 at both ends and in the middle and
            // reaches ±IdleRangeY at the quarter points.
            float ySpread = (float)Math.Cos(_idleRatio * Math.PI * 2 - Math.PI * 0.5) * IdleRangeY;

            // The sign of the wobble is inverted for the return trip. For example, at r = 0.25
            // with the defaults, Y is 95 going one way and 65 coming back, so the path forms a
            // closed loop instead of retracing itself.
            if (IsFacingRight)
            {
                pos.Y += ySpread;
            }
            else
            {
                pos.Y -= ySpread;
            }
            Position = pos;

            _lastIdlePos = Position;
        }

        /// <summary>
        /// Position along the idle path, from 0 at IdlePositionRange.Min to 1 at Max.
        /// </summary>
        private float _idleRatio = 0;

        /// <summary>
        /// True between a finished Land and a finished TakeOff. FlyTo reads it to decide whether
        /// the boss must take off first.
        /// </summary>
        private bool _perched = false;

        /// <summary>
        /// Handles timed events sent by the animations. "Shoot" releases the current shot at the
        /// ShootPosition anchor, and "StartWingFlap" turns flapping back on.
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);
            if(messageName == "Shoot")
            {
                Vector2 pos = Vector2.Zero;
                // If the animation has no ShootPosition anchor, nothing is fired.
                if (Animator.TryGetAnchorPointByName("ShootPosition", ref pos))
                {
                    Vector3 shootpos = pos.ToVector3();

                    if(_shotType == ShotType.Spears)
                    {
                        // A volley is three spears: one straight ahead and two diagonals, angled
                        // up and down. Each diagonal has components of 0.5 and 0.5, so its speed
                        // is about 0.71 of SpearSpeed. With 500 that is about 354 against 500 for
                        // the straight spear.
                        EnemyProjectile projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(SPEAR_PROJECTILE, shootpos);
                        Vector3 vec = new Vector3(HorizontalFlipped ? -1 : 1, 0, 0) * SpearSpeed;
                        projectile.Throw(Vector3.Zero, vec, vec);

                        EnemyProjectile projectileAngledA = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(SPEAR_PROJECTILE, shootpos);
                        projectileAngledA.Animator.CurrentAnimationName = "Arrowangle";
                        vec = new Vector3(HorizontalFlipped ? -0.5f : 0.5f, -0.5f, 0) * SpearSpeed;
                        projectileAngledA.Throw(Vector3.Zero, vec, vec);

                        EnemyProjectile projectileAngledB = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(SPEAR_PROJECTILE, shootpos);
                        projectileAngledB.Animator.CurrentAnimationName = "Arrowangle";
                        vec = new Vector3(HorizontalFlipped ? -0.5f : 0.5f, 0.5f, 0) * SpearSpeed;
                        projectileAngledB.Throw(Vector3.Zero, vec, vec);

                        // The charge sound started on entering Shoot is stopped at the moment of
                        // release and replaced with the throw sound.
                        AudioManager.Singleton.StopSound(ShootChargeSound, true);
                        AudioManager.Singleton.PlaySound(ShootSpearsSound);
                    }
                    else 
                    {
                        string PROJ_NAME = _shotType == ShotType.MindControl ? MINDCONTROL_BEAM_PROJECTILE : SLOWDOWN_BEAM_PROJECTILE;

                        // The beam is spawned with zero velocity and kept in _currentBeam.
                        // StateShoot reads that field to switch to the beam loop sound and to
                        // deactivate the beam on exit.
                        _currentBeam = (PopoBawaBeam)GameObjectPoolManager.Singleton.SpawnObject(PROJ_NAME, shootpos);
                        Vector3 vec = new Vector3(HorizontalFlipped ? -1 : 1, 0, 0);
                        _currentBeam.Throw(Vector3.Zero, Vector3.Zero, Vector3.Zero);
                        // Gives the beam the boss's flip so that it extends in the direction the
                        // boss faces.
                        _currentBeam.HorizontalFlipped = HorizontalFlipped;
                    }
                } 
            }
            else if(messageName == "StartWingFlap")
            {
                _isFlappingWings = true;
            }
        }

        /// <summary>
        /// Called for each summoned enemy once its spawn effect finishes. It sets the enemy's
        /// starting facing from its X and then resets the enemy's behaviour.
        /// </summary>
        private void OnSummonFinished(Actor2d spawn, object spawnData)
        {
            Enemy enemy = (Enemy)spawn;
            // Enemies left of X = 160 start facing right, and the rest face left.
            enemy.FaceRightOnStart = enemy.Position.X < 160;
            enemy.BehaviorReset();
        }

        /// <summary>
        /// Advances the hover wobble while the boss flies between points.
        /// </summary>
        private void UpdateFlyHover(float deltaTime)
        {
            _flyBounceTimer += deltaTime;
            // Wrapping the timer keeps it small while it grows without limit over a long fight.
            if (_flyBounceTimer > 180.0f)
                _flyBounceTimer -= 180.0f;
            // The offset is 4 times the Y component of ParisMath.Vector3FromAngle, taking an angle
            // that swings through sin(2t)·π.
            _flyBounceOffset.Y = ParisMath.Vector3FromAngle((float)Math.Sin(_flyBounceTimer * 2) * MathHelper.Pi).Y * 4;
        }

        /// <summary>
        /// Registers this boss's seven states after the base states, in the same order as the
        /// PopoBawaStates members.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateDive));
            _fsm.AddState(new FSM.State(StateFlyTo));
            _fsm.AddState(new FSM.State(StateSummon));
            _fsm.AddState(new FSM.State(StateShoot));
            _fsm.AddState(new FSM.State(StateLand) );
            _fsm.AddState(new FSM.State(StateTakeOff));
            _fsm.AddState(new FSM.State(StateSelectAttack));
        }

        /// <summary>
        /// The first attack decision is made as soon as the intro ends.
        /// </summary>
        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();

            _fsm.ChangeState((byte)PopoBawaStates.SelectAttack);
        }
        public override string GetIdleAnimName()
        {
            return "Idleair";
        }
        /// <summary>
        /// Places the boss off-screen and sets its diagonal velocity for one dive at the player
        /// target, or at a random point if there is no target.
        /// </summary>
        private void SetupDive()
        {
            Vector2 targetPos = Vector2.Zero;
            TileLayer lay = Scene2d.Active.Playfield.CollisionLayer;
            if(_target != null)
            {
                targetPos = _target.Position2D;
            }
            else
            {
                // Without a target, a random point is taken from the part of the playfield below Y
                // = 100.
                targetPos = ParisMath.GetRandom(new Rectangle(0, 100, lay.Width * lay.TileScale, lay.Height * lay.TileScale - 100), BehaviorRandomizer);
            }

            // The dive comes in toward whichever half of the playfield the target is in. That
            // choice sets both the flip and the sign of the horizontal speed.
            bool isOnRight = targetPos.X > lay.Width * lay.TileScale * 0.5f;

            HorizontalFlipped = !isOnRight;

            // Equal X and Y speeds, each half of DiveSpeed, give a 45 degree path. Setting
            // MaxSpeed to the same value holds the speed there.
            BodyComponent.Displacement.Speed = new Vector3(DiveSpeed*0.5f, DiveSpeed * 0.5f, 0);

            if (!isOnRight)
            {
                BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed.WithX(BodyComponent.Displacement.Speed.X * -1);
            }

            BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.Speed;

            // The start point is moved back from the target by the same amount in X and Y, equal
            // to target Y + 32. The start therefore always sits at Y = −32, above the screen. For
            // example, a target at (200, 150) gives an offset of 182, so the 45 degree path runs
            // through the target.
            float offsetOutY = -32;

            float offsetOutX = targetPos.Y - offsetOutY;
            Position2D = targetPos - new Vector2(IsFacingRight ? offsetOutX : -offsetOutX, offsetOutX);
            // Arms the one-shot dive sound, which plays when the boss first becomes visible.
            _isStartingDive = true;
        }

        private int _divesLeft = 0;

        private bool _isStartingDive = false;

        private byte _flyToNextState;
        private bool _flyingToPerch = false;
        private float _flyToSpeed;
        private float _flyBounceTimer = 0;
        private int _spearShotsLeftInPattern = 0;
        private PopoBawaBeam _currentBeam;
        private bool _isFlappingWings = false;
        private ShotType _shotType;
        private bool _shootMidAir = false;

        private int _summonsLeft = 0;
        private int _summonsCount = 0;
        private int _patternToComplete = 0;
        private int _patternStep = 0;
        /// <summary>
        /// Stores where to go, what state to enter on arrival and whether to land there. It then
        /// starts the move, going through TakeOff first if the boss is perched.
        /// </summary>
        private void FlyTo(Vector3 pos, byte nextState, bool perch)
        {
            _flyToTargetPos = pos;
            _flyToNextState = nextState;
            _flyingToPerch = perch;
            if(_perched) 
            {
                _fsm.ChangeState((byte)PopoBawaStates.TakeOff);
            }
            else 
            { 
                _fsm.ChangeState((byte)PopoBawaStates.FlyTo);
            }
        }

        private enum ShotType
        {
            Spears,
            MindControl,
            Slowdown,
        }
        /// <summary>
        /// Chooses how a shot will be delivered. Some spear shots are thrown straight from mid-air;
        /// every other shot first flies to a perch on the boss's current side of X = 160.
        /// </summary>
        private void GetReadyToShoot(ShotType shotType)
        {
            _shootMidAir = false;

            _shotType = shotType;
            bool isOnRight = Position.X > 160;
            Vector2 shootPos = PerchPositions[0].Vector;

            _target = GetTarget();

            // This roll happens only for spears, and beams always go to a perch. With
            // OddsToShootMidair at 0.5, a number drawn between 0 and 100 below 50 gives a mid-air
            // throw.
            if(shotType == ShotType.Spears && ParisMath.GetRandom(BehaviorRandomizer,0f,100f) < 100f * OddsToShootMidair)
            {
                _shootMidAir = true;
                _fsm.ChangeState((byte)PopoBawaStates.Shoot);
            }

            // Picks the perch on the same side whose Y is closest to the target's Y. If there is
            // no perch on that side, index 0 is kept.
            if (!_shootMidAir)
            {
                if (_target != null )
                {
                    float bestDiff = float.MaxValue;
                    Vector3 targetPos = _target.Position;
                    foreach (PropertyVector2 pos in PerchPositions)
                    {
                        Vector2 v = pos.Vector;
                        if ((v.X > 160) == isOnRight)
                        {
                            float diffY = Math.Abs((targetPos.Y - v.Y));
                            if (diffY < bestDiff)
                            {
                                shootPos = v;
                                bestDiff = diffY;
                            }
                        }
                    }
                }
                else
                {
                    // With no target, the perch is picked at random from the list.
                    int idx = ParisMath.GetRandom(BehaviorRandomizer,0, PerchPositions.Count - 1);
                    shootPos = PerchPositions[idx].Vector;
                }
                // The final true makes FlyTo finish with Land, which then enters Shoot.
                FlyTo(ParisMath.ToVector3(shootPos), (byte)PopoBawaStates.Shoot,true);
            }
        }
        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIntro(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    break;
                case FSM.StateStep.Update:
                    // Wing flapping stays off while the HUD is still in its IntroWarning stage.
                    _isFlappingWings = ((Scene.HUD as Paris.Game.HUD.MainHUD).BossHUDState != Paris.Game.HUD.MainHUD.BossHUDStates.IntroWarning);
                    break;
                case FSM.StateStep.Exit:
                    break;
                default:
                    break;
            }
        }

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _isFlappingWings = true;
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    float range = IdlePositionRange.Spread;
                    // Works out the path ratio from the current X so that the idle motion
                    // continues from where the boss is. For example, X = 160 with Min 60 and
                    // Spread 200 gives 0.5. Positions outside the range are clamped to 0 or 1.
                    _idleRatio = ParisMath.Clamp((Position.X - IdlePositionRange.Min) / range,0,1);

                    if (Animator.CurrentAnimationName != GetIdleAnimName())
                        PlayAnimation(GetIdleAnimName());
                    break;
                case FSM.StateStep.Update:
                    UpdateIdlePos(deltaTime);
                    break;
                case FSM.StateStep.Exit:
                    _isFlappingWings = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hover state between attacks. Entering it picks how long to wait, and when the wait ends
        /// it starts either the next spear shot or the flight up to dive.
        /// </summary>
        protected void StateSelectAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // The wait comes from a pattern range once the pattern has reached its later
                    // stages: pattern 1 from step 2 and pattern 0 from step 1. Before that, the
                    // general fly-around range is used.
                    if(_patternToComplete == 1 && _patternStep >= 2)
                    {
                        if (Healthy)
                        {
                            _localTimer = HealthyFlyAroundPatternB.GetRandomFloat(BehaviorRandomizer);

                        }
                        else
                        {
                            _localTimer = DesperateFlyAroundPatternB.GetRandomFloat(BehaviorRandomizer);
                        }
                    }
                    else if(_patternToComplete == 0 && _patternStep >= 1)
                    {
                        if (Healthy)
                        {
                            _localTimer = HealthyFlyAroundPatternA.GetRandomFloat(BehaviorRandomizer);

                        }
                        else
                        {
                            _localTimer = DesperateFlyAroundPatternA.GetRandomFloat(BehaviorRandomizer);
                        }
                    }
                    else 
                    {
                        if (Healthy)
                        {
                            _localTimer = HealthyFlyAround.GetRandomFloat(BehaviorRandomizer);

                        }
                        else
                        {
                            _localTimer = DesperateFlyAround.GetRandomFloat(BehaviorRandomizer);
                        }
                    }

                    // A step above 2 means the pattern is finished. The step is reset and a new
                    // pattern and spear count are drawn, after the wait for this visit has already
                    // been chosen.
                    if(_patternStep > 2)
                    {
                        _patternStep = 0;
                        _patternToComplete = ParisMath.GetRandom(BehaviorRandomizer, 0, 1);
                        if (Healthy)
                        {
                            _spearShotsLeftInPattern = HealthySpearShots.GetRandomInt(BehaviorRandomizer);

                        }
                        else
                        {
                            _spearShotsLeftInPattern = DesperateSpearShots.GetRandomInt(BehaviorRandomizer);
                        }
                    }
                    _isFlappingWings = true;
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    float range = IdlePositionRange.Spread;
                    _idleRatio = ParisMath.Clamp((Position.X - IdlePositionRange.Min) / range, 0, 1);

                    if (Animator.CurrentAnimationName != GetIdleAnimName())
                        PlayAnimation(GetIdleAnimName());
                    break;
                case FSM.StateStep.Update:
                    _localTimer -= deltaTime;
                    UpdateIdlePos(deltaTime);
                    // The spear counter is decremented after GetReadyToShoot. With 2 shots, the
                    // first shot leaves 1 and the second leaves 0, and StateShoot treats 0 as the
                    // last spear.
                    if (_localTimer < 0.0f)
                    { 
                        if(_spearShotsLeftInPattern > 0)
                        {
                            GetReadyToShoot(ShotType.Spears);
                            _spearShotsLeftInPattern--;
                        }
                        else 
                        { 
                            // When no spears remain, the boss flies straight up to Y = −32, above
                            // the screen, and then dives.
                            FlyTo(new Vector3(Position.X, -32, 0), (byte)PopoBawaStates.Dive,false);
                            _patternStep++;
                        }
                    }
                    break;
                case FSM.StateStep.Exit:
                    _isFlappingWings = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs a sequence of diagonal dives. Each dive waits off-screen, falls past the target's
        /// height, and then the next dive is set up until the count runs out.
        /// </summary>
        protected void StateDive(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _target = GetTarget();
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    // The first dive waits InitialDiveDelay and each later one waits DiveDelay.
                    // While the timer runs, displacement is off, so the boss stays put off-screen.
                    _localTimer = InitialDiveDelay;
                    
                    if (Healthy)
                    {
                        _divesLeft = HealthyDivesCount.GetRandomInt(BehaviorRandomizer);
                    }
                    else
                    {
                        _divesLeft = DesperateDivesCount.GetRandomInt(BehaviorRandomizer);
                    }
                    _isStartingDive = false;
                    SetupDive();
                    PlayAnimation("Dive");
                    break;
                case FSM.StateStep.Update:
                    if (_localTimer > 0.0f)
                    {
                        BodyComponent.Displacement.Enabled = false;
                        _localTimer -= deltaTime;
                    }
                    else
                    {
                        BodyComponent.Displacement.Enabled = true;

                        float targetY = 0;
                        if(_target == null)
                        {
                            TileLayer lay = Scene2d.Active.Playfield.CollisionLayer;
                            targetY = lay.Height * lay.TileScale;
                        }
                        else
                        {
                            targetY = _target.Position.Y;
                        }

                        // A dive counts as done only once the boss is below the target's Y and no
                        // longer on screen. Without a target, that means below the bottom of the
                        // collision layer.
                        if (Position.Y > targetY && !IsVisibleOnScreen)
                        {
                            _divesLeft--;
                            if (_divesLeft > 0)
                            {
                                _localTimer = DiveDelay;
                                SetupDive();
                            }
                            else
                            {
                                // After the last dive, the boss is moved above the screen and
                                // flies back to its last idle point.
                                Position = Position.WithY(-32);
                                FlyTo(_lastIdlePos, (byte)PopoBawaStates.SelectAttack, false);
                                _patternStep++;

                            }
                        }
                    }

                    // Plays the dive sound once per dive, when the boss first comes on screen.
                    if(_isStartingDive && IsVisibleOnScreen)
                    {
                        _isStartingDive = false;
                        AudioManager.Singleton.PlaySound(DiveStartSound);
                    }
                    break;
                case FSM.StateStep.Exit:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves the boss in a straight line from where it is on entry to _flyToTargetPos at a
        /// steady FlyToSpeed, adding a hover wobble.
        /// </summary>
        protected void StateFlyTo(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    PlayAnimation("MoveIn");
                    _flyToStartPos = Position;
                    Vector3 dir = _flyToTargetPos - _flyToStartPos;
                    HorizontalFlipped = dir.X < 0;
                    float length = dir.Length();
                    // Progress is measured as the fraction of the path covered per second. For
                    // example, 120 / 240 units gives 0.5, so the flight takes 2 seconds whatever
                    // its length.
                    _flyToSpeed = FlyToSpeed / length;
                    _localTimer = 0;
                    _isFlappingWings = true;
                    break;
                case FSM.StateStep.Update:
                    _localTimer += deltaTime * _flyToSpeed;
                    _localTimer = ParisMath.Clamp(_localTimer, 0, 1);
                    // Here _localTimer holds progress along the path, clamped to 0 to 1.
                    Position = Vector3.Lerp(_flyToStartPos, _flyToTargetPos, _localTimer);
                    UpdateFlyHover(deltaTime);

                    if(_localTimer >= 1)
                    {
                        // Landing snaps to the exact perch position and clears the wobble. The
                        // queued state is entered only after Land finishes.
                        if (_flyingToPerch)
                        {
                            Position = _flyToTargetPos;
                            _flyBounceOffset = Vector3.Zero;
                            _fsm.ChangeState((byte)PopoBawaStates.Land);
                        }
                        else
                        {
                            _fsm.ChangeState(_flyToNextState);
                        }
                    }
                    break;
                case FSM.StateStep.Exit:
                    _isFlappingWings = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Plays the landing animation and then marks the boss perched before entering the queued
        /// state.
        /// </summary>
        protected void StateLand(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayAnimation("Land");
                    BodyComponent.Displacement.ResetSpeed();
                    break;
                case FSM.StateStep.Update:
                    if(Animator.Finished)
                    {
                        _perched = true;
                        _fsm.ChangeState(_flyToNextState);
                    }
                    break;
                case FSM.StateStep.Exit:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Plays the take-off animation and then continues into FlyTo. The target and next state
        /// set by FlyTo are still stored.
        /// </summary>
        protected void StateTakeOff(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayAnimation("TakeOff");
                    BodyComponent.Displacement.ResetSpeed();
                    break;
                case FSM.StateStep.Update:
                    if (Animator.Finished)
                    {
                        _perched = false;
                        _fsm.ChangeState((byte)PopoBawaStates.FlyTo);
                    }
                    break;
                case FSM.StateStep.Exit:
                    _isFlappingWings = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Spawns a random number of enemies one at a time over about SummonDuration, then flies
        /// back to the idle path.
        /// </summary>
        protected void StateSummon(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    PlayAnimation("Summon");

                    if(Healthy)
                    {
                        _summonsLeft = HealthySummonCount.GetRandomInt(BehaviorRandomizer);

                    }
                    else
                    {
                        _summonsLeft = DesperateSummonCount.GetRandomInt(BehaviorRandomizer);
                    }
                    _summonsCount = _summonsLeft;
                    // The spawns are spread evenly. For example, 1.5 seconds with 3 summons places
                    // one every 0.5 seconds.
                    _localTimer = SummonDuration / _summonsCount;
                    break;
                case FSM.StateStep.Update:
                    _localTimer -= deltaTime;

                    if (_localTimer <= 0)
                    {
                        _localTimer += SummonDuration / _summonsLeft;
                        if (SummonPosition.Count > 0)
                        {
                            // The Nth summon uses the Nth position. Once the list runs out, every
                            // further summon reuses the last position.
                            Vector3 pos = SummonPosition[Math.Min(SummonPosition.Count - 1, _summonsCount - _summonsLeft)].Vector.ToVector3();
                            // The enemy is created by the spawn effect, which later calls
                            // OnSummonFinished with it.
                            EnemySpawnFX fx = (EnemySpawnFX)GameObjectPoolManager.Singleton.SpawnObject("FX\\EnemySpawnFX", pos, false, false);
                            fx.SpawnPath = SummonedEnemy;
                            fx.SpawnFinished = OnSummonFinished;
                            _localTimer = SummonDuration / _summonsCount;
                            _summonsLeft--;
                        }

                        // Finishing the summon is a pattern stage, and it is what lets pattern 1
                        // end in SelectAttack.
                        if (_summonsLeft <= 0)
                        {
                            FlyTo(_lastIdlePos, (byte)PopoBawaStates.SelectAttack, false);
                            _patternStep++;

                        }
                    }
                    break;
                case FSM.StateStep.Exit:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Plays the shot animation, with the release timed by the "Shoot" message. When the
        /// animation ends, it decides the next stage of the pattern.
        /// </summary>
        protected void StateShoot(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    if (_target != null)
                    { 

                        // Faces the target, or faces toward X = 160 when there is no target.
                        HorizontalFlipped = Position.X > _target.Position.X;
                    }
                    else
                    {
                        HorizontalFlipped = Position.X > 160;
                    }
                    switch (_shotType)
                    {
                        case ShotType.Spears:
                            if (_shootMidAir)
                            {
                                PlayAnimation("AirThrowSpear");
                            }
                            else
                            {
                                PlayAnimation("Throwspear");
                            }
                            break;
                        case ShotType.Slowdown:
                            PlayAnimation("Slowdown");
                            break;
                        case ShotType.MindControl:
                            PlayAnimation("MindControl");
                            break;
                        default:
                            break;
                    }
                    AudioManager.Singleton.PlaySound(ShootChargeSound);
                    break;
                case FSM.StateStep.Update:

                    if (Animator.Finished)
                    {
                        if(_shotType == ShotType.Spears)
                        {
                            // After the last spear, the shot switches to this pattern's beam:
                            // slowdown for pattern 0, mind control for pattern 1.
                            if(_spearShotsLeftInPattern == 0)
                            {
                                _shotType = _patternToComplete ==  0? ShotType.Slowdown : ShotType.MindControl;
                                _patternStep++;
                                // A mid-air thrower must first fly to a perch for the beam. A
                                // perched one re-enters Shoot where it stands.
                                if (_shootMidAir)
                                {
                                    GetReadyToShoot(_shotType);
                                }
                                else
                                {
                                    _fsm.ChangeState((byte)PopoBawaStates.Shoot);
                                }
                            }
                            else
                            {
                                FlyTo(_lastIdlePos, (byte)PopoBawaStates.SelectAttack, false);

                            }
                        } 
                        else
                        {
                            // Mind control leads into the summon at SummoningBossPositon, while
                            // slowdown goes back to hovering.
                            if(_shotType == ShotType.MindControl)
                            {
                                FlyTo(SummoningBossPositon.ToVector3(), (byte)PopoBawaStates.Summon, false);
                            }
                            else
                            {
                                FlyTo(_lastIdlePos, (byte)PopoBawaStates.SelectAttack, false);
                            }
                            _patternStep++;
                        }
                    } 
                    // Once the beam reports that it is firing, the charge sound is replaced by the
                    // beam loop.
                    if(_currentBeam != null && _currentBeam.IsFiring)
                    {
                        AudioManager.Singleton.StopSound(ShootChargeSound, true);
                        AudioManager.Singleton.PlaySound(BeamSoundLoop);
                    }    
                    break;
                case FSM.StateStep.Exit:
                    // Leaving Shoot for any reason switches off an active beam and forgets it.
                    if(_currentBeam != null && _currentBeam.Active)
                    {
                        _currentBeam.Active = false;
                        
                        _currentBeam = null;
                    }   
                    break;
                default:
                    break;
            }
            return;
        }

        /// <summary>
        /// On death, flapping is stopped along with the charge, spear and dive sounds.
        /// </summary>
        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDying(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    _isFlappingWings = false;
                    AudioManager.Singleton.StopSound(ShootChargeSound, true);
                    AudioManager.Singleton.StopSound(ShootSpearsSound, true);
                    AudioManager.Singleton.StopSound(DiveStartSound, true);
                    break;
                case FSM.StateStep.Update:
                    break;
                case FSM.StateStep.Exit:
                    break;
                default:
                    break;
            }
        }
    }
}
