/*
 * Runs a stage-ending boss as a state machine that alternates an idle selection state with four
 * attacks: stomps aimed at the target, timed eye-fire projectiles, a scream that drops crumbling
 * blocks in preset slot patterns, and a crawler summon. Health sets the pattern. At 75% or more it
 * chains three stomps and then eye fire; below that one stomp alternates with a special attack;
 * below half, Summon is put between the specials. Each attack state chooses what follows by
 * writing _nextAttack and _stompAttacks, and StateSelectAttack reads them after its idle timer
 * runs out. Animation messages and Tick together drive the eye-flash and open-mouth sounds through
 * a three-valued flag.
 */
using Microsoft.Xna.Framework;
using Paris.Combat;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Paris.Game.Actor.Obstacle;
using Paris.Game.Actor.Projectiles;
using Paris.System.FSM;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Paris.Game.Actor.Bosses.Gashadokuro
{
    public class GashadokuroBoss : EnemyBoss, IBoss
    {
        // Path
        private const string PROJECTILE_PATH = "Boss\\Japan\\GashadokuroProjectile";
        private const string CRUMBLINGBLOCK_PATH = "Boss\\Japan\\GashadokuroCrumblingBlock";
        /// <summary>
        /// Number of stomps in a full chain at high health; Reset, StateStomp and StateEyeOfFire
        /// refill _stompAttacks to this value.
        /// </summary>
        private const int STOMP_ATTACK_CHAIN = 3;

        /// <summary>
        /// Extends the base boss state ids: the first new value starts at EnemyBossStates.Count so
        /// ids do not collide, and Count sits five past it for the five states added in AddStates.
        /// </summary>
        public enum GashadokuroBossStates
        {
            Stomp = EnemyBossStates.Count,
            EyeOfFire,
            Scream,
            Summon,
            SelectAttack,
            Count = EnemyBossStates.Count + 5
        }
        public override bool SpawnDefaultVFXOnDeath => false;
        public override bool DisapearOnDeath => false;
        public LocID BossName { get; } = new LocID("bossJapan");
        public BossIntroTypes BossIntroType => BossIntroTypes.Warning;
        /// <summary>
        /// The HUD shows once the intro state is left, or during the intro when _introPlayWarning
        /// is set.
        /// </summary>
        public bool IsHUDVisible => _introPlayWarning || !_fsm.IsInState((byte)EnemyBossStates.Intro);
        public bool IsEndOfStageBoss => true;
        protected override bool BossDeathWaitOnAnimBeforeFX => true;
        #region Class variables
        /// <summary>
        /// Eye-fire values feed StateEyeOfFire: speed is the projectile's velocity along -X, count
        /// is the shots per attack, and delay is the wait between shots.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Eye of fire projectile speed.")]
        public float EyeOfFireSpeed { get; set; } = 120;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Eye of fire projectile spawn count.")]
        public int EyeOfFireCount { get; set; } = 2;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Eye of fire delay between projectiles.")]
        public float EyeOfFireDelay { get; set; } = 1.5f;

        /// <summary>
        /// Scream block layout: a slot spawns DelaySlot * ScreamPatternSlotDelay after the loop
        /// starts, at X = SlotX * ScreamPatternSlotOffsetX + ScreamPatternSlotStartOffsetX; with
        /// the defaults, slot 4 at delay step 3 spawns at X 110 once the timer passes 1.5.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Delay between slots for crumbling blocks.")]
        public float ScreamPatternSlotDelay { get; set; } = .5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Slot offset of crumbling blocks.")]
        public float ScreamPatternSlotOffsetX { get; set; } = 20f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Start position of crumbling blocks slots.")]
        public float ScreamPatternSlotStartOffsetX { get; set; } = 30f;

        /// <summary>
        /// Also sizes the pool registered for SummonedEnemy in Init.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Number of crawlers to summon.")]
        public int SummonCount { get; set; } = 3;

        /// <summary>
        /// Idle ranges used by StateSelectAttack: normal at 75% health or more, weak below that,
        /// and the summon range right after a Summon attack.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Idle minimum duration when normal health.")]
        public float IdleNormalDelayMin { get; set; } = 2f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Idle maximum duration when normal health.")]
        public float IdleNormalDelayMax { get; set; } = 4f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Idle minimum duration when weak health.")]
        public float IdleWeakDelayMin { get; set; } = 1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Idle maximum duration when weak health.")]
        public float IdleWeakDelayMax { get; set; } = 3;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Idle minimum duration before summon.")]
        public float IdleSummonDelayMin { get; set; } = 3;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Idle maximum duration before summon.")]
        public float IdleSummonDelayMax { get; set; } = 5;

        /// <summary>
        /// StateSummon picks one entry at random for each crawler, so the list needs at least one
        /// entry before a Summon runs.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Crawler summon position.")]
        public List<PropertyVector2> SummonPosition { get; set; } = new List<PropertyVector2>();

        /// <summary>
        /// Pool path of the crawler; Init registers a pool of SummonCount objects for it.
        /// </summary>
        [ActorPath("Enemies", typeof(Enemy))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Class"), Description("Enemy to spawn")]
        public string SummonedEnemy { get; set; } = "";

        /// <summary>
        /// The eye flash follows the StartEyeFlash message; the open-mouth intro, loop and tail
        /// sounds follow StartOpenMouth, StopOpenMouth and the flag checked in Tick.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Sounds"), Description("")]
        public SoundID EyeFlashSound { get; set; } = new SoundID("FoeGashEyeAttack");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Sounds"), Description("")]
        public SoundID OpenMouthIntroSound { get; set; } = new SoundID("FoeGashInhaleAttackIntro");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Sounds"), Description("")]
        public SoundID OpenMouthLoopSound { get; set; } = new SoundID("FoeGashInhaleAttackLoop");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Sounds"), Description("")]
        public SoundID OpenMouthStopSound { get; set; } = new SoundID("FoeGashInhaleAttackTail");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.ExaScape)]
        [Category("Sounds"), Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("FoeGenericFireSpit");

        #endregion

        #region Private Class variables

        /// <summary>
        /// Index into BLOCK_PATTERNS; -1 means the scream is in its intro or outro animation rather
        /// than dropping blocks.
        /// </summary>
        private int _screamPatternToPlay = 0;
        /// <summary>
        /// Shots still to fire in the current eye-fire loop; zero also marks the intro and outro
        /// phases of that state.
        /// </summary>
        private int _fireBallsLeft = 0;
        private int _summonsLeft = 0;
        /// <summary>
        /// Stomps left before SelectAttack moves on to _nextAttack; every attack state sets it, and
        /// SelectAttack caps or clears it below 75% health.
        /// </summary>
        private int _stompAttacks = 0;

        /// <summary>
        /// null: no open-mouth sound is handled; false: the intro sound is playing and Tick waits
        /// for it to end; true: Tick keeps requesting the loop sound.
        /// </summary>
        private bool? _isPlayingOpenMouthLoopSound = null;
        /// <summary>
        /// HP ratio seen on the previous Tick, used to detect the one frame where health drops
        /// below half.
        /// </summary>
        private float _previousHPRatio = 1;
        /// <summary>
        /// Special attack that SelectAttack enters once no stomps remain; each special attack sets
        /// the one that comes after it.
        /// </summary>
        private GashadokuroBossStates _nextAttack = GashadokuroBossStates.Scream;

        /// <summary>
        /// Keys are stomp animation names. Values are where each stomp lands on X relative to the
        /// boss, all on its lower-X side.
        /// </summary>
        private Dictionary<string, int> STOMP_OFFSETS = new Dictionary<string, int>()
        {
            { "Stompfar", -229 },
            { "Stompmiddle", -187 },
            { "Stompnear", -86 },
        };

        /// <summary>
        /// One block drop: SlotX selects the horizontal slot and DelaySlot the time step; the
        /// constructor takes the slot first and the delay second.
        /// </summary>
        private struct BlockPatternInfo
        {
            public int SlotX;
            public int DelaySlot;

            public BlockPatternInfo(int slot, int delay)
            {
                DelaySlot = delay;
                SlotX = slot;
            }
        }

        /// <summary>
        /// Four patterns: a scattered order, a sweep from slot 0 to 9, a sweep from 9 to 0, and
        /// pairs closing in from both ends. The longest has ten blocks, the same as the pool of ten
        /// made in Init.
        /// </summary>
        private BlockPatternInfo[][] BLOCK_PATTERNS = new BlockPatternInfo[][]
        {
            new BlockPatternInfo[] { new BlockPatternInfo(0, 0), new BlockPatternInfo(5, 1), new BlockPatternInfo(8, 2),  new BlockPatternInfo(4, 3), new BlockPatternInfo(1, 4),  new BlockPatternInfo(9, 5) },
            new BlockPatternInfo[] { new BlockPatternInfo(0, 0), new BlockPatternInfo(1, 1), new BlockPatternInfo(2, 2),  new BlockPatternInfo(3, 3), new BlockPatternInfo(4, 4),  new BlockPatternInfo(5, 5), new BlockPatternInfo(6, 6), new BlockPatternInfo(7, 7), new BlockPatternInfo(8, 8), new BlockPatternInfo(9, 9) },
            new BlockPatternInfo[] { new BlockPatternInfo(9, 0), new BlockPatternInfo(8, 1), new BlockPatternInfo(7, 2),  new BlockPatternInfo(6, 3), new BlockPatternInfo(5, 4),  new BlockPatternInfo(4, 5), new BlockPatternInfo(3, 6), new BlockPatternInfo(2, 7), new BlockPatternInfo(1, 8), new BlockPatternInfo(0, 9) },
            new BlockPatternInfo[] { new BlockPatternInfo(0, 0), new BlockPatternInfo(9, 0),  new BlockPatternInfo(1, 1),  new BlockPatternInfo(8, 1), new BlockPatternInfo(2, 2),  new BlockPatternInfo(7, 2) },
        };

        /// <summary>
        /// Blocks spawned by the current scream; the scream ends only when every slot has spawned
        /// and none of these is still active.
        /// </summary>
        private List<CrumblingBlock> _blocks = new List<CrumblingBlock>();
        #endregion

        /// <summary>
        /// Registered in the same order as the GashadokuroBossStates values from Stomp onward,
        /// after the base states.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();

            // Routines
            _fsm.AddState(new FSM.State(StateStomp));
            _fsm.AddState(new FSM.State(StateEyeOfFire));
            _fsm.AddState(new FSM.State(StateScream));
            _fsm.AddState(new FSM.State(StateSummon));
            _fsm.AddState(new FSM.State(StateSelectAttack));
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            // Shake is checked on its own; the other messages form one else-if chain. A message
            // fired while an animation plays backwards undoes the forward effect: a reversed eye
            // flash stops its sound, and a reversed open mouth plays the tail instead of the
            // intro.
            if (messageName == "Shake")
            {
                Scene2d.Active.ApplyGeneralCameraShake(new Vector2(1, 5), .3f);
            }
            if (messageName == "StartEyeFlash")
            {
                if (Animator.IsPlayingReversed)
                {
                    AudioManager.Singleton.StopSound(EyeFlashSound, true);
                }
                else
                {
                    AudioManager.Singleton.PlaySound(EyeFlashSound);
                }
            }
            else if (messageName == "StartOpenMouth")
            {
                if (Animator.IsPlayingReversed)
                {
                    AudioManager.Singleton.PlaySound(OpenMouthStopSound);
                    _isPlayingOpenMouthLoopSound = null;
                }
                else
                {
                    AudioManager.Singleton.PlaySound(OpenMouthIntroSound);
                    // false hands the start of the loop to Tick, which waits for the intro sound
                    // to end.
                    _isPlayingOpenMouthLoopSound = false;
                }
            }
            else if (messageName == "StopOpenMouth")
            {
                AudioManager.Singleton.PlaySound(OpenMouthStopSound);
                _isPlayingOpenMouthLoopSound = null;
            }
        }

        public override string GetDeathAnimName()
        {
            return "Defeat";
        }

        public override void Init()
        {
            // Pools are registered before base.Init: two projectiles for the default
            // EyeOfFireCount, ten blocks for the longest pattern, and SummonCount crawlers.
            GameObjectPoolManager.Singleton.AddPool(PROJECTILE_PATH, 2);
            GameObjectPoolManager.Singleton.AddPool(CRUMBLINGBLOCK_PATH, 10);
            GameObjectPoolManager.Singleton.AddPool(SummonedEnemy, SummonCount);

            base.Init();
            // Pushback is disabled only after base.Init has run.
            _pushback.CanBePushedBack = false;
        }

        public override void Reset()
        {
            base.Reset();

            // Starts with a full stomp chain and Scream queued. _previousHPRatio is synced so the
            // half-health check in Tick does not fire from a stale value.
            _stompAttacks = STOMP_ATTACK_CHAIN;
            _nextAttack = GashadokuroBossStates.Scream;
            _blocks.Clear();
            _previousHPRatio = HPRatio;
            _isPlayingOpenMouthLoopSound = null;

            // Outside the editor the boss starts in its intro state.
            if (!GameContextManager.Singleton.EditorMode)
                _fsm.SetState((byte)EnemyBossStates.Intro);
        }

        public override void Tick(float deltaTime)
        {
            // Runs once, on the frame health first falls below half. Queueing Summon and clearing
            // the stomps sends the next SelectAttack straight to Summon when its idle timer ends.
            if (_previousHPRatio >= .5f && HPRatio < .5f)
            {
                _nextAttack = GashadokuroBossStates.Summon;
                _stompAttacks = 0;
            }
            _previousHPRatio = HPRatio;

            base.Tick(deltaTime);

            // Promotes false to true once the intro sound has finished, so the loop follows right
            // after it.
            if (_isPlayingOpenMouthLoopSound != null)
            {
                if (!_isPlayingOpenMouthLoopSound.Value && !AudioManager.Singleton.IsSoundPlaying(OpenMouthIntroSound))
                {
                    _isPlayingOpenMouthLoopSound = true;
                }
            }
            
            // The loop is requested on every tick while the flag is true; StopOpenMouth, a
            // reversed StartOpenMouth, or leaving the scream or intro state set the flag back to
            // null.
            if (_isPlayingOpenMouthLoopSound != null && _isPlayingOpenMouthLoopSound == true)
            {
                AudioManager.Singleton.PlaySound(OpenMouthLoopSound);
            }
        }

        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();

            // The intro hands control to the attack cycle through the idle selection state.
            _fsm.ChangeState((byte)GashadokuroBossStates.SelectAttack);
        }
        #region States
        protected void StateSelectAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    PlayAnimation("Idle");

                    // At 75% health or more the stomp count stays as the previous attack left it.
                    if (HPRatio >= 0.75f)
                    {
                        _localTimer = ParisMath.GetRandom(BehaviorRandomizer, IdleNormalDelayMin, IdleNormalDelayMax);
                    }
                    else
                    {
                        // Right after a Summon the stomps are cleared and the longer summon idle
                        // is used, so _nextAttack follows directly.
                        if (_fsm.PreviousState == (byte)GashadokuroBossStates.Summon)
                        {
                            _stompAttacks = 0;
                            _localTimer = ParisMath.GetRandom(BehaviorRandomizer, IdleSummonDelayMin, IdleSummonDelayMax);
                        }
                        else
                        {
                            // Below 75% health at most one stomp happens between specials, even if
                            // a chain of three was pending.
                            _stompAttacks = Math.Min(1, _stompAttacks);
                            _localTimer = ParisMath.GetRandom(BehaviorRandomizer, IdleWeakDelayMin, IdleWeakDelayMax);
                        }
                    }
                    break;
                case FSM.StateStep.Tick:
                    _localTimer -= deltaTime;
                    if (_localTimer <= 0f)
                    {
                        // Trace at full health: Reset gives 3 stomps, and each Stomp comes back
                        // here with one fewer; the third stomp goes straight to EyeOfFire, which
                        // refills 3. Between 50% and 75%: one stomp, then _nextAttack, which
                        // alternates Scream and EyeOfFire. At 75% or more with no stomps left,
                        // nothing happens and the check repeats every tick.
                        if (_stompAttacks > 0)
                        {
                            _fsm.ChangeState((byte)GashadokuroBossStates.Stomp);
                        }
                        else if (HPRatio < 0.75f)
                        {
                            _fsm.ChangeState((byte)_nextAttack);
                        }
                    }
                    break;
            }
        }

        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIntro(stateStep, deltaTime);

            if (stateStep == FSM.StateStep.OnExit)
            {
                _isPlayingOpenMouthLoopSound = null;
            }
        }

        protected void StateStomp(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    // Without a target the stomp is random: 0 picks near, 1 middle and any other
                    // value far.
                    var target = GetTarget();
                    if (target == null)
                    {
                        switch (ParisMath.GetRandom(BehaviorRandomizer, 0, 2))
                        {
                            case 0:
                                PlayAnimation("Stompnear");
                                break;
                            case 1:
                                PlayAnimation("Stompmiddle");
                                break;
                            default:
                                PlayAnimation("Stompfar");
                                break;
                        }
                    }
                    else
                    {
                        // Picks the stomp whose landing X is closest to the target. For a boss at
                        // X 300 and a target at 120: far lands at 71 (distance 49), middle at 113
                        // (7) and near at 214 (94), so Stompmiddle plays. On a tie the entry
                        // enumerated first wins, because the comparison is strict.
                        float offsetMin = float.MaxValue;
                        string offsetName = "";
                        foreach (var stomp in STOMP_OFFSETS)
                        {
                            var dist = Math.Abs(Position.X + stomp.Value - target.Position.X);
                            if (dist < offsetMin)
                            {
                                offsetMin = dist;
                                offsetName = stomp.Key;
                            }
                        }
                        PlayAnimation(offsetName);
                    }
                    break;
                case FSM.StateStep.Tick:
                    if (Animator.Finished)
                    {
                        // One stomp is spent for each finished animation. When the chain runs out
                        // at 75% or more, the count is refilled and EyeOfFire follows at once
                        // without an idle; otherwise control returns to SelectAttack.
                        _stompAttacks--;
                        if (_stompAttacks <= 0)
                        {
                            if (HPRatio >= 0.75f)
                            {
                                _stompAttacks = STOMP_ATTACK_CHAIN;
                                _fsm.ChangeState((byte)GashadokuroBossStates.EyeOfFire);
                            }
                            else
                            {
                                _fsm.ChangeState((byte)GashadokuroBossStates.SelectAttack);
                            }
                        }
                        else
                        {
                            _fsm.ChangeState((byte)GashadokuroBossStates.SelectAttack);
                        }
                    }
                    break;
            }
        }

        protected void StateEyeOfFire(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                // Three phases: the intro animation plays forward, a loop fires the shots, then
                // the intro animation plays reversed and hands back to idle selection.
                case FSM.StateStep.Init:
                    PlayAnimation("Eyeoffire");
                    _fireBallsLeft = 0;
                    _localTimer = 0;
                    // Queues the next special and the stomps before it: three above 75% health,
                    // otherwise one.
                    if (HPRatio >= 0.5f)
                        _nextAttack = GashadokuroBossStates.Scream;
                    else
                        _nextAttack = GashadokuroBossStates.Summon;

                    _stompAttacks = HPRatio > 0.75f ? STOMP_ATTACK_CHAIN : 1;
                    break;
                case FSM.StateStep.Tick:
                    if (_fireBallsLeft > 0)
                    {
                        _localTimer -= deltaTime;
                        // The timer starts at 0, so the first shot leaves on the first loop tick
                        // and each later shot EyeOfFireDelay after the previous one; with the
                        // defaults that is 2 shots, 1.5 apart.
                        if (_localTimer < 0f)
                        {
                            // spawnPosition starts at the boss position and is passed by ref to
                            // the lookup of the animation anchor named SpawnPosition.
                            var spawnPosition = Position2D;
                            Animator.TryGetAnchorPointByName("SpawnPosition", ref spawnPosition);
                            _localTimer = EyeOfFireDelay;
                            var projectile = (EnemyProjectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, spawnPosition.ToVector3(), true);
                            projectile.SetTarget(GetTarget());
                            // Shots travel along -X at EyeOfFireSpeed, the same side on which the
                            // stomps land.
                            var dir = Vector3.UnitX * -EyeOfFireSpeed;
                            projectile.Throw(Vector3.Zero, dir, dir);
                            _fireBallsLeft--;

                            AudioManager.Singleton.PlaySound(ShootSound);
                        }

                        // Right after the last shot the intro animation is replayed backwards; the
                        // end of that reversed animation ends the state.
                        if (_fireBallsLeft == 0)
                        {
                            PlayAnimation("Eyeoffire");
                            Animator.PlayReversed();
                        }
                    }
                    else if(Animator.Finished)
                    {
                        if(Animator.IsPlayingReversed)
                        {
                            _fsm.ChangeState((byte)GashadokuroBossStates.SelectAttack);
                        }
                        else
                        {
                            // The forward intro has finished: arm the shot count and start the
                            // loop animation.
                            _fireBallsLeft = EyeOfFireCount;
                            PlayAnimation("Eyeoffireloop");
                        }
                    }
                    break;
                case FSM.StateStep.OnExit:
                    // Stops the eye flash sound however the state is left.
                    AudioManager.Singleton.StopSound(EyeFlashSound, true);
                    break;
            }
        }

        protected void StateScream(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    // Same three-phase layout as eye fire, with a pattern index of -1 meaning
                    // intro or outro. Queues EyeOfFire above half health and Summon below it, with
                    // one stomp before it.
                    _screamPatternToPlay = -1;
                    PlayAnimation("Shatteringscream");
                    _localTimer = 0f;
                    _blocks.Clear();
                    if (HPRatio >= 0.5f)
                        _nextAttack = GashadokuroBossStates.EyeOfFire;
                    else
                        _nextAttack = GashadokuroBossStates.Summon;

                    _stompAttacks = 1;
                    break;
                case FSM.StateStep.Tick:
                    if (_screamPatternToPlay >= 0)
                    {
                        // Once every slot of the pattern has spawned, it waits for all blocks to
                        // become inactive and then reverses the scream; the break leaves the
                        // switch, so nothing spawns on that tick.
                        if (_blocks.Count == BLOCK_PATTERNS[_screamPatternToPlay].Length)
                        {
                            bool anyActive = false;
                            foreach (var block in _blocks)
                            {
                                if (block.Active)
                                {
                                    anyActive = true;
                                    break;
                                }
                            }

                            if(!anyActive)
                            {
                                _screamPatternToPlay = -1;
                                PlayAnimation("Shatteringscream");
                                Animator.PlayReversed();
                            }
                            break;
                        }

                        // Spawns each slot whose delay falls in [previousTimer, _localTimer), so
                        // while time moves forward every slot spawns exactly once across
                        // consecutive ticks, and slots with delay 0 spawn on the first tick.
                        var previousTimer = _localTimer;
                        _localTimer += deltaTime;
                        foreach (var slot in BLOCK_PATTERNS[_screamPatternToPlay])
                        {
                            var delay = slot.DelaySlot * ScreamPatternSlotDelay;
                            if (delay < _localTimer && delay >= previousTimer)
                            {
                                var slotX = slot.SlotX * ScreamPatternSlotOffsetX + ScreamPatternSlotStartOffsetX;
                                // Blocks are placed at a fixed world X with Y and Z at 0, whatever
                                // the boss position.
                                var block = (CrumblingBlock)GameObjectPoolManager.Singleton.SpawnObject(CRUMBLINGBLOCK_PATH, new Vector3(slotX, 0, 0), false);
                                block.Crumble();
                                _blocks.Add(block);
                            }
                        }
                    }
                    else
                    {
                        // A reversed finish returns to idle selection; a forward finish picks a
                        // random pattern with bounds 0 and BLOCK_PATTERNS.Length - 1 and starts
                        // the loop.
                        if (Animator.Finished)
                        {
                            if (Animator.IsPlayingReversed)
                                _fsm.ChangeState((byte)GashadokuroBossStates.SelectAttack);
                            else
                            {
                                _screamPatternToPlay = ParisMath.GetRandom(BehaviorRandomizer, 0, BLOCK_PATTERNS.Length - 1);
                                PlayAnimation("Shatteringscreamloop");
                            }
                        }
                    }
                    break;
                case FSM.StateStep.OnExit:
                    // Stops the open-mouth loop requests when the scream is left.
                    _isPlayingOpenMouthLoopSound = null;
                    break;
            }
        }

        protected void StateSummon(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    _screamPatternToPlay = -1;
                    PlayAnimation("Crawlersummon");
                    _localTimer = 0f;
                    _summonsLeft = SummonCount;
                    _stompAttacks = 1;
                    // The special after a summon is chosen at random between Scream and EyeOfFire,
                    // and either one queues Summon again while health stays under half.
                    _nextAttack = ParisMath.GetRandom(BehaviorRandomizer, 0, 1) == 0 ? GashadokuroBossStates.Scream : GashadokuroBossStates.EyeOfFire;
                    break;
                case FSM.StateStep.Tick:
                    // Each time the timer expires, one crawler spawns at a random SummonPosition
                    // entry.
                    if (_localTimer > 0f)
                    {
                        _localTimer -= deltaTime;
                        if (_localTimer <= 0f)
                        {
                            var summonIndex = ParisMath.GetRandom(BehaviorRandomizer, 0, SummonPosition.Count - 1);
                            var summonPos = SummonPosition[summonIndex].Vector.ToVector3();
                            var spawn = (Enemy)GameObjectPoolManager.Singleton.SpawnObject(SummonedEnemy, summonPos, true);
                            spawn.HorizontalFlipped = false;

                            // When the recorder is in any mode other than None, each crawler gets
                            // a seed derived from the recorder seed and its countdown index, so
                            // summons reproduce the same randomness.
                            if (Game.Recorder.RecorderManager.Singleton.RecorderMode != Game.Recorder.RecorderManager.RecorderModeType.None)
                            {
                                spawn.SetNewRandomizersSeed((Game.Recorder.RecorderManager.Singleton.RandomSeed + _summonsLeft).GetHashCode());
                            }

                            _summonsLeft--;
                            // After the last crawler the timer is zeroed and the summon animation
                            // is reversed, which routes later ticks to the finish check below.
                            if (_summonsLeft <= 0)
                            {
                                _localTimer = 0f;
                                AudioManager.Singleton.StopSound(EyeFlashSound, true);
                                PlayAnimation("Crawlersummon");
                                Animator.PlayReversed();
                            }
                        }
                    }
                    else
                    {
                        // With the timer at or below zero this branch runs. A reversed finish ends
                        // the state; a forward finish, of the intro or of the loop between
                        // summons, arms a 1 second timer before the next crawler.
                        if (Animator.Finished)
                        {
                            if (Animator.IsPlayingReversed)
                                _fsm.ChangeState((byte)GashadokuroBossStates.SelectAttack);
                            else
                            {
                                _localTimer = 1;
                                _screamPatternToPlay = ParisMath.GetRandom(BehaviorRandomizer, 0, BLOCK_PATTERNS.Length - 1);
                                PlayAnimation("Crawlersummonloop");
                            }
                        }
                    }
                    break;
                case FSM.StateStep.OnExit:
                    // Stops the eye flash sound on any exit, as the last summon also does.
                    AudioManager.Singleton.StopSound(EyeFlashSound, true);
                    break;
            }
        }

        protected override void StateDead(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDead(stateStep, deltaTime);

            // Forces Active to true after the base handling of the Init step.
            if (stateStep == FSM.StateStep.Init)
            {
                Active = true;
            }
        }
        #endregion
    }
}
