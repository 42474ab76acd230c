/*
 * Runs an end-of-stage flying boss as a finite-state machine. After the intro, a pause state calls
 * SelectAttack, which steps through a fixed attack sequence for the current health phase and
 * enters the first state of the chosen attack. Some steps are coin-flip pairs that alternate
 * afterwards. Each attack's states chain into one another and all of them end back in the pause
 * state. Animation events ("Shoot", "Summon") arrive through AnimationMessageReceived and become
 * flags or timer values that the current state reads on its next tick, so shots and spawns line up
 * with animation frames. Crawlers, goo tiles, homing kisses and clones are tracked in lists that
 * Tick prunes every frame.
 */
using Microsoft.Xna.Framework;
using Paris.Combat;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System.Localisation;
using Paris.Engine.Types;
using Paris.Game.Actor.Obstacle;
using Paris.Game.Combat;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FSM = Paris.System.FSM;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Boss enemy that also implements IBoss with fixed answers: a warning-style intro, an
    /// end-of-stage boss flag and a localised name. Movement is done either by setting the body's
    /// Displacement acceleration, speed and max speed, or by writing Position2D directly along
    /// eased curves. Timers and movement fields (_stateTimer, _stateProgress, the movement start
    /// and delta, _shouldShoot) are shared by all attacks, so the ON_ENTER steps set them up before
    /// the NORMAL steps read them.
    /// </summary>
    public class LilithBoss : EnemyBoss, IBoss
    {
        // === [Boss] ===

        public BossIntroTypes BossIntroType
        {
            get { return BossIntroTypes.Warning; }
        }

        public bool IsHUDVisible
        {
            // The HUD is hidden during the intro state unless the intro is playing its warning,
            // and is shown in every other state. _introPlayWarning is inherited, since it is not
            // declared in this class.
            get { return _introPlayWarning || !_fsm.IsInState((byte)EnemyBossStates.Intro); }
        }

        public bool IsEndOfStageBoss
        {
            get { return true; }
        }

        public LocID BossName { get; } = new LocID("bossUSA");

        /// <summary>
        /// Most recent non-null result of GetTarget, kept by UpdateTarget. Attacks aim at it, and
        /// Tick steers homing kisses toward it, so on frames where GetTarget returns null the boss
        /// keeps acting on the last player it saw.
        /// </summary>
        private Player _lastValidTarget;
        /// <summary>
        /// Raised by the "Summon" animation event and consumed by StateFlySummonSummon and
        /// StateCloneDuplicate. Both clear it on entry, so an event from an earlier animation
        /// cannot trigger a spawn in the new state.
        /// </summary>
        private bool _shouldSummon;

        public override void Init()
        {
            base.Init();

            // Pre-sizes a pool for each object this boss spawns. The goo pool is by far the
            // largest because every crawler lays one tile each time it has moved GOO_WIDTH units,
            // and each tile lives for FlySummonGooLifespan seconds.
            GameObjectPoolManager.Singleton.AddPool(CRAWLER_ENEMY_PATH, 2);
            GameObjectPoolManager.Singleton.AddPool(CLONE_ENEMY_PATH, 3);
            GameObjectPoolManager.Singleton.AddPool(CRAWLER_GOO_PATH, 36);
            GameObjectPoolManager.Singleton.AddPool(SMOKE_PROJECTILE_PATH, 4);
            GameObjectPoolManager.Singleton.AddPool(PROJECTILE_PATH, 4);
            GameObjectPoolManager.Singleton.AddPool(WING_STOMP_PROJECTILE_PATH, 2);
            GameObjectPoolManager.Singleton.AddPool(HOMING_PROJECTILE_PATH, 2);

            // Hits never knock the boss back and her pushback is not mirrored. Reset applies the
            // first setting again after base.Reset.
            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;

            // The detection zone starts at Y 0 and reaches down to the floor line, so it covers
            // the full arena height, and it is WingStompDetectionZoneWidth wide. Only its X is
            // moved later. The width is read here only, so editing the property has no effect
            // until Init runs again.
            _wingStompDetectionZone = new Rectangle(0, 0, (int)WingStompDetectionZoneWidth, (int)ARENA_HEIGHT);
        }

        protected override void AddStates()
        {
            // Registers the attack states after the base states. These AddState calls follow the
            // same order as the LilithBossStates enum, whose values start at 11. States are later
            // addressed by casting those enum values to byte.
            base.AddStates();

            _fsm.AddState(new FSM.FSM.State(StatePauseSelectAttack));
            _fsm.AddState(new FSM.FSM.State(StateSmokeMoveInPosition));
            _fsm.AddState(new FSM.FSM.State(StateSmokeThrowProjectiles));
            _fsm.AddState(new FSM.FSM.State(StateSmokeProjectilesWaitToFall));
            _fsm.AddState(new FSM.FSM.State(StateSmokeProjectilesFall));
            _fsm.AddState(new FSM.FSM.State(StateWalkNShootMoveInPosition));
            _fsm.AddState(new FSM.FSM.State(StateWalkNShootAttack));
            _fsm.AddState(new FSM.FSM.State(StateFlySummonMoveInPosition));
            _fsm.AddState(new FSM.FSM.State(StateFlySummonSummon));
            _fsm.AddState(new FSM.FSM.State(StateFlySummonShoot));
            _fsm.AddState(new FSM.FSM.State(StateFlySummonWait));
            _fsm.AddState(new FSM.FSM.State(StateDashFlyOff));
            _fsm.AddState(new FSM.FSM.State(StateDashFlyOffWait));
            _fsm.AddState(new FSM.FSM.State(StateDash));
            _fsm.AddState(new FSM.FSM.State(StateDashWait));
            _fsm.AddState(new FSM.FSM.State(StateDashFlyIn));
            _fsm.AddState(new FSM.FSM.State(StateWingStompMoveInPosition));
            _fsm.AddState(new FSM.FSM.State(StateWingStompMoveSideways));
            _fsm.AddState(new FSM.FSM.State(StateWingStompFallAntic));
            _fsm.AddState(new FSM.FSM.State(StateWingStompFall));
            _fsm.AddState(new FSM.FSM.State(StateWingStompBackUp));
            _fsm.AddState(new FSM.FSM.State(StateHomingKissMoveInPosition));
            _fsm.AddState(new FSM.FSM.State(StateHomingKissShoot));
            _fsm.AddState(new FSM.FSM.State(StateCloneMoveInPosition));
            _fsm.AddState(new FSM.FSM.State(StateCloneDuplicate));
            _fsm.AddState(new FSM.FSM.State(StateCloneWait));
            _fsm.AddState(new FSM.FSM.State(StateCloneAttack));
        }

        public override void Reset()
        {
            base.Reset();

            // Pushback is disabled again because base.Reset runs first and may have changed it.
            _pushback.CanBePushedBack = false;

            // Clears leftover speed and turns off tile, actor and X/Y boundary collisions. The
            // boss then moves only through the states' Displacement and Position writes, including
            // the Dash positions 48 units outside each side of the arena.
            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.CollisionMask &= ~CollisionFlag.Actor;
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }

            // Every fight restarts in the Healthy phase. SelectAttack increments _subPhase before
            // using it, so 0 makes the first pick sequence step 1.
            _phase = LilithBossPhase.Healthy;
            _subPhase = 0;

            // Count marks a slot as "no pick made yet". The first time each alternating pair comes
            // up, SelectAttack flips a coin; on later visits it alternates.
            for (int i = 0; i < _nextAttackToSelect.Length; i++)
            {
                _nextAttackToSelect[i] = LilithBossStates.Count;
            }

            // The clone patterns are rebuilt on every reset because they use the ClonePatternYHigh
            // and ClonePatternYLow properties, which a field initializer cannot reference.
            // Rebuilding here also picks up edited values. Pattern 0 puts all four slots at the
            // high Y. Pattern 1 lowers the two middle slots and pulls them inward to X 140 and
            // 276.
            CLONE_PATTERNS_POSITIONS[0] = new Vector2[]
            {
                new Vector2(52, ClonePatternYHigh),
                new Vector2(156, ClonePatternYHigh),
                new Vector2(260, ClonePatternYHigh),
                new Vector2(364, ClonePatternYHigh)
            };

            CLONE_PATTERNS_POSITIONS[1] = new Vector2[]
            {
                new Vector2(52, ClonePatternYHigh),
                new Vector2(140, ClonePatternYLow),
                new Vector2(276, ClonePatternYLow),
                new Vector2(364, ClonePatternYHigh)
            };

            // In editor mode this does not force the intro state.
            if (!GameContextManager.Singleton.EditorMode)
            {
                _fsm.SetState((byte)EnemyBossStates.Intro);
            }
        }

        /// <summary>
        /// Runs after the base tick and maintains the spawned-object lists. Each list is pruned
        /// through its own to-remove list and a second loop, because removing from a List&lt;T&gt;
        /// while a foreach enumerates it throws InvalidOperationException.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            // An active crawler may lay goo. ProcessGoo returns true at most once per tick, and
            // the tile is placed at the crawler's tracked X on the floor line. Crawlers that have
            // become inactive are queued for removal, and that removal is what lets
            // StateFlySummonShoot see the list empty.
            foreach (CrawlerData crawler in _crawlerSpawns)
            {
                if (crawler.Crawler.Active)
                {
                    if (crawler.ProcessGoo())
                    {
                        LilithCrawlerGoo goo = (LilithCrawlerGoo)GameObjectPoolManager.Singleton.SpawnObject(CRAWLER_GOO_PATH, new Vector3(crawler.LastGooSpawnPositionX.Value, FLOOR_POSITION_Y, 0));
                        goo.Active = true;
                        _gooSpawns.Add(new GooData(goo, FlySummonGooLifespan));
                    }
                }
                else
                {
                    _crawlerSpawnsToRemove.Add(crawler.Crawler);
                }
            }

            foreach (LilithCrawler crawler in _crawlerSpawnsToRemove)
            {
                // Find matches by reference. Every queued crawler was taken from _crawlerSpawns
                // during this same tick, so a matching entry exists.
                _crawlerSpawns.Remove(_crawlerSpawns.Find(x => x.Crawler == crawler));
            }
            _crawlerSpawnsToRemove.Clear();

            // Each goo tile counts down its lifespan. Expired tiles are deactivated here and then
            // dropped from the list in the loop below.
            foreach (GooData goo in _gooSpawns)
            {
                if (goo.Process(deltaTime))
                {
                    goo.Goo.Deactivate();
                    _gooSpawnsToRemove.Add(goo.Goo);
                }
            }

            foreach (LilithCrawlerGoo goo in _gooSpawnsToRemove)
            {
                _gooSpawns.Remove(_gooSpawns.Find(x => x.Goo == goo));
            }
            _gooSpawnsToRemove.Clear();

            // Live homing kisses are re-aimed at _lastValidTarget every frame, so they keep
            // chasing the last player seen even when GetTarget returns null. Inactive kisses are
            // dropped.
            foreach (Actor.Projectiles.LilithHomingProjectile projectile in _homingProjectiles)
            {
                if (projectile.Active)
                {
                    projectile.SetTarget(_lastValidTarget);
                }
                else
                {
                    _homingProjectilesToRemove.Add(projectile);
                }
            }

            foreach (Actor.Projectiles.LilithHomingProjectile projectile in _homingProjectilesToRemove)
            {
                _homingProjectiles.Remove(projectile);
            }
            _homingProjectilesToRemove.Clear();

            // Clones are not deactivated here. They are only dropped once something else has made
            // them inactive, and the number that remain drives the destroyed-clone rule in
            // StateCloneWait and StateCloneAttack.
            foreach (CloneData clone in _cloneSpawns)
            {
                if (!clone.Clone.Active)
                {
                    _cloneSpawnsToRemove.Add(clone.Clone);
                }
            }

            foreach (LilithClone clone in _cloneSpawnsToRemove)
            {
                _cloneSpawns.Remove(_cloneSpawns.Find(x => x.Clone == clone));
            }
            _cloneSpawnsToRemove.Clear();
        }

        /// <summary>
        /// Empty override, so no base behaviour runs when the boss moves outside the scene. The
        /// Dash states place her beyond the screen edges and keep her there between passes.
        /// </summary>
        public override void OnMovedOutsideScene()
        {
        }

        /// <summary>
        /// The intro ends straight into the pause state. Its timer leads to the first SelectAttack
        /// call.
        /// </summary>
        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();
            _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
        }

        /// <summary>
        /// Turns animation events into state input instead of acting on them directly. During
        /// SmokeThrowProjectiles a "Shoot" event moves _stateTimer from its idle value -1 to 0,
        /// which starts the smoke spawn sequence on the next tick. In any other state it raises
        /// _shouldShoot for the shooting states to consume. "Summon" raises _shouldSummon.
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            switch (messageName)
            {
                case "Shoot":
                    if (_fsm.IsInState((byte)LilithBossStates.SmokeThrowProjectiles))
                    {
                        _stateTimer = 0;
                    }
                    else
                    {
                        _shouldShoot = true;
                    }
                    break;

                case "Summon":
                    _shouldSummon = true;
                    break;
            }
        }

        /// <summary>
        /// Deactivates and forgets crawlers, goo tiles and homing kisses. Clones and smoke
        /// projectiles are not touched here: the clone and smoke states deal with their own lists
        /// on entry, and CloneAttack kills remaining clones on exit.
        /// </summary>
        protected override void CleanupSpawnedAssets(bool kill)
        {
            base.CleanupSpawnedAssets(kill);

            foreach (CrawlerData crawler in _crawlerSpawns)
            {
                crawler.Crawler.Active = false;
            }
            _crawlerSpawns.Clear();

            foreach (GooData goo in _gooSpawns)
            {
                goo.Goo.Active = false;
            }
            _gooSpawns.Clear();

            foreach (Actor.Projectiles.LilithHomingProjectile projectile in _homingProjectiles)
            {
                projectile.Active = false;
            }
            _homingProjectiles.Clear();
        }

        /// <summary>
        /// Refreshes _target from GetTarget and falls back to the last non-null target. Example: on
        /// a frame where GetTarget returns null after having returned a player, _target stays
        /// pointed at that player, so FaceTarget and aiming still have a subject.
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
        /// A Wing Stomp fall that lands a hit is cut short. The boss backs up into the air instead
        /// of reaching the floor, so no stomp projectile is spawned for that attack.
        /// </summary>
        public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
            base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);

            if (attackResult.Result == AttackResultType.Hit && _fsm.IsInState((byte)LilithBossStates.WingStompFall))
            {
                _fsm.ChangeState((byte)LilithBossStates.WingStompBackUp);
            }
        }

        /// <summary>
        /// Adds the idle animation on entry on top of the base intro behaviour.
        /// </summary>
        protected override void StateIntro(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIntro(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        PlayAnimation("Idle");
                        break;
                    }
            }
        }

        // === [Sound] ===

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("Sounds"),
            Description("")]
        public SoundID ProjectileShootSound { get; set; } = new SoundID();

        /// <summary>
        /// Played on every NORMAL tick of the flying-movement states: the move-ins, the Wing Stomp
        /// sideways sweep, the fly-off and the back-up. StateDashFlyIn plays it in LATE_NORMAL.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("Sounds"),
            Description("")]
        public SoundID WingFlapSound { get; set; } = new SoundID();

        /// <summary>
        /// Played once as each dash pass begins, on entry to StateDash.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("Sounds"),
            Description("")]
        public SoundID DashStartSound { get; set; } = new SoundID();

        // === [Phase Change] ===

        public enum LilithBossPhase { Healthy, Unhealthy, Desperate, Count }
        /// <summary>
        /// Current health phase. During a fight it only moves forward, and only inside SelectAttack
        /// at the end of a full attack sequence.
        /// </summary>
        private LilithBossPhase _phase;
        /// <summary>
        /// Step in the current phase's attack sequence, 1-based once SelectAttack has run. Healthy
        /// cycles through 1-5, Unhealthy 1-6 and Desperate 1-4.
        /// </summary>
        private int _subPhase;

        /// <summary>
        /// HP ratio at or below which the phase used as the index ends. The Desperate entry is 0,
        /// so from Desperate the check passes only at zero HP, and the phase is then clamped back
        /// to Desperate.
        /// </summary>
        private readonly float[] PHASE_CHANGE_HP_RATIO_THRESHOLD = new float[]
            {
                0.6f, //Healthy To Unhealthy
                0.3f, //Unhealthy to Desperate
                0.0f
            };

        /// <summary>
        /// One memory slot per alternating pair in SelectAttack, indices 0 to 4, so the length is
        /// Count + 2 = 5. Each slot holds the attack to take on the next visit, or Count when no
        /// pick has been made since Reset.
        /// </summary>
        LilithBossStates[] _nextAttackToSelect = new LilithBossStates[(int)LilithBossPhase.Count + 2];

        /// <summary>
        /// Chooses the next attack and enters its first state. The phase test runs only after the
        /// last step of a sequence, so a phase never changes mid-sequence even if HP falls far
        /// below the threshold. Example: Healthy with _subPhase 5 and HPRatio 0.55 moves to
        /// Unhealthy, resets to 0, increments to 1 and starts Walk &amp; Shoot. With HPRatio 0.7 it
        /// stays Healthy, 6 wraps to 1 and Clone starts again.
        /// </summary>
        private void SelectAttack()
        {
            // When the boss cannot act, the method returns without touching _subPhase. The pause
            // state calls it again on each tick because its timer is already at or below zero.
            if (!CanDoBehavior())
            {
                return;
            }

            // The last steps of the three sequences are 5, 6 and 4. The HP test happens only once
            // that step has been picked.
            if (_phase == LilithBossPhase.Healthy && _subPhase >= 5 ||
                _phase == LilithBossPhase.Unhealthy && _subPhase >= 6 ||
                _phase == LilithBossPhase.Desperate && _subPhase >= 4)
            {
                if (HPRatio <= PHASE_CHANGE_HP_RATIO_THRESHOLD[(int)_phase])
                {
                    // Stepping past Desperate is clamped, so reaching zero HP in Desperate just
                    // restarts the Desperate sequence at step 1.
                    _phase++;
                    if ((int)_phase > (int)LilithBossPhase.Desperate)
                    {
                        _phase = LilithBossPhase.Desperate;
                    }
                    _subPhase = 0;
                }
            }

            // Incremented before the switch, so the value tested below is the step being started
            // now.
            _subPhase++;

            switch (_phase)
            {
                //Wing Stomp, Homing Kiss
                case LilithBossPhase.Healthy:
                    {
                        // Wraps the Healthy cycle. Clone appears twice in it, at steps 1 and 3.
                        if (_subPhase > 5)
                        {
                            _subPhase = 1;
                        }

                        switch (_subPhase)
                        {
                            case 1:
                                _fsm.ChangeState((byte)LilithBossStates.CloneMoveInPosition);
                                break;

                            case 2:
                                {
                                    // Coin-flip pair with memory. With slot 0 empty, rand < 0.5
                                    // picks Fly & Summon and stores Smoke as the next pick;
                                    // otherwise Smoke is chosen and Fly & Summon is stored. After
                                    // that the stored value forces strict alternation: a stored
                                    // Fly & Summon takes the first branch, and a stored Smoke
                                    // falls to the else branch.
                                    double rand = ParisMath.GetRandom(BehaviorRandomizer);
                                    if (_nextAttackToSelect[0] == LilithBossStates.Count && rand < 0.5 ||
                                        _nextAttackToSelect[0] == LilithBossStates.FlySummonMoveInPosition)
                                    {
                                        _nextAttackToSelect[0] = LilithBossStates.SmokeMoveInPosition;
                                        _fsm.ChangeState((byte)LilithBossStates.FlySummonMoveInPosition);
                                    }
                                    else
                                    {
                                        _nextAttackToSelect[0] = LilithBossStates.FlySummonMoveInPosition;
                                        _fsm.ChangeState((byte)LilithBossStates.SmokeMoveInPosition);
                                    }
                                    break;
                                }

                            case 3:
                                _fsm.ChangeState((byte)LilithBossStates.CloneMoveInPosition);
                                break;

                            case 4:
                                _fsm.ChangeState((byte)LilithBossStates.WingStompMoveInPosition);
                                break;

                            case 5:
                                _fsm.ChangeState((byte)LilithBossStates.HomingKissMoveInPosition);
                                break;
                        }

                        break;
                    }

                //Clone, Dash
                case LilithBossPhase.Unhealthy:
                    {
                        // Unhealthy cycle: Walk & Shoot, Dash, Clone, Wing Stomp or Smoke, Clone,
                        // then Homing Kiss or Fly & Summon.
                        if (_subPhase > 6)
                        {
                            _subPhase = 1;
                        }

                        switch (_subPhase)
                        {
                            case 1:
                                _fsm.ChangeState((byte)LilithBossStates.WalkNShootMoveInPosition);
                                break;

                            case 2:
                                _fsm.ChangeState((byte)LilithBossStates.DashFlyOff);
                                break;

                            case 3:
                                _fsm.ChangeState((byte)LilithBossStates.CloneMoveInPosition);
                                break;

                            case 4:
                                {
                                    // Same alternating scheme as Healthy step 2, with slot 1
                                    // alternating Wing Stomp and Smoke.
                                    double rand = ParisMath.GetRandom(BehaviorRandomizer);
                                    if (_nextAttackToSelect[1] == LilithBossStates.Count && rand < 0.5 ||
                                        _nextAttackToSelect[1] == LilithBossStates.WingStompMoveInPosition)
                                    {
                                        _nextAttackToSelect[1] = LilithBossStates.SmokeMoveInPosition;
                                        _fsm.ChangeState((byte)LilithBossStates.WingStompMoveInPosition);
                                    }
                                    else
                                    {
                                        _nextAttackToSelect[1] = LilithBossStates.WingStompMoveInPosition;
                                        _fsm.ChangeState((byte)LilithBossStates.SmokeMoveInPosition);
                                    }
                                    break;
                                }

                            case 5:
                                _fsm.ChangeState((byte)LilithBossStates.CloneMoveInPosition);
                                break;

                            case 6:
                                {
                                    // Slot 2 alternates Homing Kiss and Fly & Summon in the same
                                    // way.
                                    double rand = ParisMath.GetRandom(BehaviorRandomizer);
                                    if (_nextAttackToSelect[2] == LilithBossStates.Count && rand < 0.5 ||
                                        _nextAttackToSelect[2] == LilithBossStates.HomingKissMoveInPosition)
                                    {
                                        _nextAttackToSelect[2] = LilithBossStates.FlySummonMoveInPosition;
                                        _fsm.ChangeState((byte)LilithBossStates.HomingKissMoveInPosition);
                                    }
                                    else
                                    {
                                        _nextAttackToSelect[2] = LilithBossStates.HomingKissMoveInPosition;
                                        _fsm.ChangeState((byte)LilithBossStates.FlySummonMoveInPosition);
                                    }
                                    break;
                                }
                        }

                        break;
                    }

                case LilithBossPhase.Desperate:
                    {
                        // Desperate cycle: Smoke or Wing Stomp, Walk & Shoot, Dash or Homing Kiss,
                        // Walk & Shoot. Walk & Shoot comes on every other pick.
                        if (_subPhase > 4)
                        {
                            _subPhase = 1;
                        }

                        switch (_subPhase)
                        {
                            case 1:
                                {
                                    // Slot 3 alternates Smoke and Wing Stomp.
                                    double rand = ParisMath.GetRandom(BehaviorRandomizer);
                                    if (_nextAttackToSelect[3] == LilithBossStates.Count && rand < 0.5 ||
                                        _nextAttackToSelect[3] == LilithBossStates.SmokeMoveInPosition)
                                    {
                                        _nextAttackToSelect[3] = LilithBossStates.WingStompMoveInPosition;
                                        _fsm.ChangeState((byte)LilithBossStates.SmokeMoveInPosition);
                                    }
                                    else
                                    {
                                        _nextAttackToSelect[3] = LilithBossStates.SmokeMoveInPosition;
                                        _fsm.ChangeState((byte)LilithBossStates.WingStompMoveInPosition);
                                    }
                                    break;
                                }

                            case 2:
                                _fsm.ChangeState((byte)LilithBossStates.WalkNShootMoveInPosition);
                                break;

                            case 3:
                                {
                                    double rand = ParisMath.GetRandom(BehaviorRandomizer);
                                    // Slot 4 alternates Dash and Homing Kiss.
                                    if (_nextAttackToSelect[4] == LilithBossStates.Count && rand < 0.5 ||
                                        _nextAttackToSelect[4] == LilithBossStates.DashFlyOff)
                                    {
                                        _nextAttackToSelect[4] = LilithBossStates.HomingKissMoveInPosition;
                                        _fsm.ChangeState((byte)LilithBossStates.DashFlyOff);
                                    }
                                    else
                                    {
                                        _nextAttackToSelect[4] = LilithBossStates.DashFlyOff;
                                        _fsm.ChangeState((byte)LilithBossStates.HomingKissMoveInPosition);
                                    }
                                    break;
                                }

                            case 4:
                                _fsm.ChangeState((byte)LilithBossStates.WalkNShootMoveInPosition);
                                break;
                        }

                        break;
                    }
            }
        }

        // === [Pause] ===

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("Pause"),
            Description("Amount of time Lilith waits between attacks"),
            DisplayName("PauseDuration")]
        public float PauseSelectAttackDuration { get; set; } = 1.5f;
        /// <summary>
        /// Checked against _isHurt on every tick of StatePauseSelectAttack.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("Pause"),
            Description("Should the pause be interrupted if hurt? (will select new attack right away)")]
        public bool InterruptPauseOnHurt { get; set; } = true;

        // === [Smoke] ===

        private const string SMOKE_PROJECTILE_PATH = @"Boss\USA\LilithSmokeProjectile";
        /// <summary>
        /// The regular projectile shared by Walk &amp; Shoot, the Fly &amp; Summon shots and the
        /// Clone shots.
        /// </summary>
        private const string PROJECTILE_PATH = @"Boss\USA\LilithProjectile";
        /// <summary>
        /// Y of the floor line. Larger Y is lower on screen: falls accelerate toward positive Y and
        /// are clamped to this value. The arena height is taken as the distance from Y 0 down to
        /// this line.
        /// </summary>
        private static readonly float FLOOR_POSITION_Y = 201f;
        /// <summary>
        /// The arena spans X 0 to 416. The edge margins (ARENA_BUFFER_X,
        /// WingStompDistanceFromArenaBounds), the centre X 208 and the off-screen Dash positions
        /// are all measured from these bounds.
        /// </summary>
        private static readonly float ARENA_WIDTH = 416f;
        private static readonly float ARENA_HEIGHT = FLOOR_POSITION_Y;

        /// <summary>
        /// The smoke move-in changes only Y to this value; X stays wherever the boss already was.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("1 - Smoke"),
            Description("Position on the Y axis where Lilith will go to start the attack."),
            DisplayName("PositionY")]
        public float SmokePositionY { get; set; } = 120;

        /// <summary>
        /// With the default 0.1, the four smoke projectiles go out over about 0.3 s after the first
        /// one.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("1 - Smoke"),
            Description("Interval between Smoke projectile spawn"),
            DisplayName("ProjectileSpawnDelay")]
        public float SmokeProjectileSpawnDelay { get; set; } = 0.1f;

        /// <summary>
        /// Acceleration, initial speed and max speed here apply only to the falling pass in
        /// StateSmokeProjectilesFall. The upward throw passes only the max speed.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("1 - Smoke"),
            Description("Acceleration of Smoke projectiles"),
            DisplayName("ProjectileAcceleration")]
        public float SmokeProjectileAcceleration { get; set; } = 400;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("1 - Smoke"),
            Description("Initial speed of Smoke projectiles"),
            DisplayName("ProjectileInitialSpeed")]
        public float SmokeProjectileInitialSpeed { get; set; } = 0;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("1 - Smoke"),
            Description("Max speed of Smoke projectiles"),
            DisplayName("ProjectileMaxSpeed")]
        public float SmokeProjectileMaxSpeed { get; set; } = 400;

        /// <summary>
        /// Landing X for each smoke projectile as it falls, indexed in spawn order. The X values
        /// are the centres of four equal 104-unit columns across the 416-wide arena, and Y 0 is the
        /// top of the arena. The array length also sets how many smoke projectiles are thrown.
        /// </summary>
        readonly Vector2[] SMOKE_PROJECTILES_POSITIONS = new Vector2[]
        {
            new Vector2(52, 0),
            new Vector2(156, 0),
            new Vector2(260, 0),
            new Vector2(364, 0)
        };

        /// <summary>
        /// Smoke projectiles of the current smoke attack, kept in spawn order so index i maps to
        /// SMOKE_PROJECTILES_POSITIONS[i].
        /// </summary>
        List<Projectile> _smokeProjectiles = new List<Projectile>();
        /// <summary>
        /// Overall time budget for an attack. The Fly &amp; Summon states share it, and so do the
        /// Clone states. Each of those attacks sets it when entering its first timed state.
        /// </summary>
        private float _attackFullDurationTimer;

        /// <summary>
        /// Flies vertically to SmokePositionY while turning to face the target. The move reuses the
        /// Walk &amp; Shoot duration and curves: each axis is offset by |delta| times
        /// curve(progress), with the sign of the delta. Example: starting at Y 201 with a target of
        /// 120, delta.Y is -81, so at a curve value of 0.5 the boss is at Y 160.5.
        /// </summary>
        private void StateSmokeMoveInPosition(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        // Zeroing the Displacement values stops physics-driven motion, so only the
                        // Position2D writes below move the boss during the move-in.
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        UpdateTarget();
                        FaceTarget();
                        PlayAnimation("Idle");

                        _stateProgress = 0.0f;
                        // The start and delta are stored once on entry. NORMAL recomputes the
                        // absolute position from them on every tick, so the path does not depend
                        // on how many ticks the move takes.
                        _movementInitialPosition = Position2D;
                        _movementTargetPositionDelta = new Vector2(Position.X, SmokePositionY) - Position2D;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound);

                        UpdateTarget();
                        FaceTarget();

                        // Progress grows by deltaTime / duration. For example, at 1/60 s per tick
                        // and 0.6 s it reaches 1 after 36 ticks. It is clamped to [0, 1] for the
                        // curves, but the >= 1 exit test uses the raw value.
                        _stateProgress += deltaTime / WalkNShootMoveInPositionDuration;

                        float moveX = (Math.Abs(_movementTargetPositionDelta.X) * WalkNShootMoveInPositionDisplacementCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.X);
                        float moveY = (Math.Abs(_movementTargetPositionDelta.Y) * WalkNShootMoveInPositionDisplacementCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.Y);

                        Position2D = _movementInitialPosition + new Vector2(moveX, moveY);

                        if (_stateProgress >= 1)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.SmokeThrowProjectiles);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Plays the throw animation and releases the smoke projectiles one by one, starting when
        /// the animation's "Shoot" event arrives. _stateTimer stays at -1 while idle. The event
        /// sets it to 0, the next tick spawns a projectile, and the timer is re-armed by
        /// SmokeProjectileSpawnDelay until SMOKE_PROJECTILES_POSITIONS.Length spawns have been
        /// counted.
        /// </summary>
        private void StateSmokeThrowProjectiles(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                        // Projectiles left from a previous smoke attack are deactivated and
                        // forgotten, so list indices line up with the landing table again.
                        foreach (Projectile projectile in _smokeProjectiles)
                        {
                            projectile.Active = false;
                        }

                        _smokeProjectiles.Clear();

                        PlayAnimation("SmokeProjectiles");
                        // _projectileCount is shared with Walk & Shoot, and both states reset it
                        // on entry.
                        _projectileCount = 0;
                        _stateTimer = -1;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        if (_stateTimer >= 0)
                        {
                            _stateTimer -= deltaTime;
                            if (_stateTimer <= 0)
                            {
                                Vector2 position = Position2D;
                                // A projectile is spawned only when the animation exposes the
                                // "SpawnPosition" anchor. The count below advances either way.
                                if (Animator.TryGetAnchorPointByName("SpawnPosition", ref position))
                                {
                                    Projectile projectile = (Projectile)GameObjectPoolManager.Singleton.SpawnObject(SMOKE_PROJECTILE_PATH, position.ToVector3());
                                    Vector3 dir = Vector3.Down;
                                    // Thrown straight toward negative Y, up and out of view, with
                                    // zero acceleration and zero starting speed passed and
                                    // SmokeProjectileMaxSpeed as the max speed.
                                    projectile.Throw(Vector3.Zero, Vector3.Zero, dir * SmokeProjectileMaxSpeed);
                                    _smokeProjectiles.Add(projectile);
                                }

                                _projectileCount++;
                                if (_projectileCount < SMOKE_PROJECTILES_POSITIONS.Length)
                                {
                                    // Adding instead of assigning keeps the overshoot. If this
                                    // tick went 0.02 s past zero, the next spawn comes 0.08 s
                                    // later with a 0.1 delay.
                                    _stateTimer += SmokeProjectileSpawnDelay;
                                }
                                else
                                {
                                    _stateTimer = -1;
                                }
                            }
                        }

                        // The state exits only when the animation has finished and every
                        // projectile has been added to the list.
                        if (Animator.Finished && _smokeProjectiles.Count == SMOKE_PROJECTILES_POSITIONS.Length)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.SmokeProjectilesWaitToFall);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Keeps facing the target and waits until no smoke projectile is visible on screen,
        /// meaning all have risen out of view, before dropping them.
        /// </summary>
        private void StateSmokeProjectilesWaitToFall(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        UpdateTarget();
                        FaceTarget();
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        UpdateTarget();
                        FaceTarget();

                        bool done = true;

                        foreach (Projectile projectile in _smokeProjectiles)
                        {
                            if (projectile.IsVisibleOnScreen)
                            {
                                done = false;
                                break;
                            }
                        }

                        if (done)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.SmokeProjectilesFall);
                        }

                        break;
                    }
            }
        }

        private void StateSmokeProjectilesFall(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        UpdateTarget();
                        FaceTarget();

                        // Each projectile is moved to its column at the top, with index i matching
                        // spawn order, and thrown toward positive Y (down) using the tuned
                        // acceleration, initial speed and max speed.
                        for (int i = 0; i < _smokeProjectiles.Count; i++)
                        {
                            Projectile smokeProjectile = _smokeProjectiles[i];
                            smokeProjectile.Position2D = SMOKE_PROJECTILES_POSITIONS[i];
                            Vector3 dir = Vector3.Up;
                            smokeProjectile.Throw(dir * SmokeProjectileAcceleration, dir * SmokeProjectileInitialSpeed, dir * SmokeProjectileMaxSpeed);
                        }
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        UpdateTarget();
                        FaceTarget();

                        bool done = true;

                        foreach (Projectile projectile in _smokeProjectiles)
                        {
                            if (projectile.Active)
                            {
                                done = false;
                                break;
                            }
                        }

                        // The attack ends once every smoke projectile has become inactive.
                        if (done)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Values start at 11 and are cast to byte whenever they are passed to the FSM. Count is
        /// also the "no pick yet" marker in _nextAttackToSelect.
        /// </summary>
        public enum LilithBossStates
        {
            PauseSelectAttack = 11,
            SmokeMoveInPosition,
            SmokeThrowProjectiles,
            SmokeProjectilesWaitToFall,
            SmokeProjectilesFall,
            WalkNShootMoveInPosition,
            WalkNShootAttack,
            FlySummonMoveInPosition,
            FlySummonSummon,
            FlySummonShoot,
            FlySummonWait,
            DashFlyOff,
            DashFlyOffWait,
            Dash,
            DashWait,
            DashFlyIn,
            WingStompMoveInPosition,
            WingStompMoveSideways,
            WingStompFallAntic,
            WingStompFall,
            WingStompBackUp,
            HomingKissMoveInPosition,
            HomingKissShoot,
            CloneMoveInPosition,
            CloneDuplicate,
            CloneWait,
            CloneAttack,
            Count
        }

        /// <summary>
        /// Stops all movement, idles for PauseSelectAttackDuration, then calls SelectAttack. When
        /// SelectAttack changes state, the FSM moves on. When it returns early, the timer is
        /// already at or below zero, so the call repeats on the next tick.
        /// </summary>
        private void StatePauseSelectAttack(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                        // The pause restarts at its full length on every entry, so the wait is
                        // measured from the end of the previous attack.
                        _stateTimer = PauseSelectAttackDuration;

                        PlayAnimation("Idle");
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        _stateTimer -= deltaTime;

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
        }

        // === [Walk & Shoot Stuff] ===

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("2 - Walk & Shoot"),
            Description("Initial distance to player"),
            DisplayName("InitialDistanceToTarget")]
        public float WalkNShootInitialDistanceToTarget { get; set; } = 150;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("2 - Walk & Shoot"),
            Description("Amount of time between playing the shoot anim"),
            DisplayName("ShootProjectileDelay")]
        public float WalkNShootProjectileDelay { get; set; } = 1.0f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("2 - Walk & Shoot"),
            Description("Projectile speed"),
            DisplayName("ProjectileSpeed")]
        public float WalkNShootProjectileSpeed { get; set; } = 300;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("2 - Walk & Shoot"),
            Description("Number of projectiles to shoot"),
            DisplayName("ProjectilesToShoot")]
        public int WalkNShootProjectilesCount { get; set; } = 6;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("2 - Walk & Shoot"),
            Description("Duration of the movement to move in position"),
            DisplayName("MoveInPositionDuration")]
        public float WalkNShootMoveInPositionDuration { get; set; } = 0.6f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("Class"),
            Description("Curve for the X axis movement when moving in position"),
            DisplayName("MoveInPositionDisplacementCurveX")]
        public ParisCurve WalkNShootMoveInPositionDisplacementCurveX { get; set; } = new ParisCurve();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("Class"),
            Description("Curve for the Y axis movement when moving in position"),
            DisplayName("MoveInPositionDisplacementCurveY")]
        public ParisCurve WalkNShootMoveInPositionDisplacementCurveY { get; set; } = new ParisCurve();

        private Vector2 _movementInitialPosition, _movementTargetPositionDelta;
        private float _stateProgress;

        private int _projectileCount;
        private bool _shouldShoot;

        /// <summary>
        /// Flies to a spot on the floor line WalkNShootInitialDistanceToTarget units to the left or
        /// right of the last valid target, then starts walking and shooting.
        /// </summary>
        private void StateWalkNShootMoveInPosition(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        PlayAnimation("Idle");

                        UpdateTarget();
                        FaceTarget();

                        // The destination uses the floor Y whatever the target's height, so a
                        // jumping target does not raise the spot.
                        Vector2 targetPos = _lastValidTarget.Position2D.WithY(FLOOR_POSITION_Y);
                        Vector2 posLeft = targetPos - Vector2.UnitX * WalkNShootInitialDistanceToTarget;
                        Vector2 posRight = targetPos + Vector2.UnitX * WalkNShootInitialDistanceToTarget;

                        Vector2 pos;

                        // The left spot wins if it is closer and lies right of the left margin, or
                        // whenever the right spot would be past the right margin at X 400. Example
                        // with the defaults: a target at X 300 gives 150 and 450, and since 450 is
                        // beyond 400 the boss goes to X 150. A target at X 100 with the boss at X
                        // 50 gives -50 (closer, but not past 16) and 250, so X 250 is used.
                        if ((Vector2.DistanceSquared(posLeft, Position2D) < Vector2.DistanceSquared(posRight, Position2D) &&
                            posLeft.X > ARENA_BUFFER_X) ||
                            posRight.X > ARENA_WIDTH - ARENA_BUFFER_X)
                        {
                            pos = posLeft;
                        }
                        else
                        {
                            pos = posRight;
                        }

                        _stateProgress = 0.0f;
                        _movementInitialPosition = Position2D;
                        _movementTargetPositionDelta = pos - Position2D;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound);
                        _stateProgress += deltaTime / WalkNShootMoveInPositionDuration;

                        float moveX = (Math.Abs(_movementTargetPositionDelta.X) * WalkNShootMoveInPositionDisplacementCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.X);
                        float moveY = (Math.Abs(_movementTargetPositionDelta.Y) * WalkNShootMoveInPositionDisplacementCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.Y);

                        Position2D = _movementInitialPosition + new Vector2(moveX, moveY);

                        if (_stateProgress >= 1)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.WalkNShootAttack);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Walks in the facing direction while firing WalkNShootProjectilesCount shots, one per
        /// "Shoot" animation event. The animation is replayed every WalkNShootProjectileDelay
        /// seconds. After the last shot the timer is set to -1, which stops the replays and lets
        /// the state exit once the current Shoot animation finishes.
        /// </summary>
        private void StateWalkNShootAttack(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        UpdateTarget();
                        FaceTarget();
                        BodyComponent.Displacement.Acceleration = new Vector3(WalkAcceleration, 0, 0);
                        // The max speed is signed by the current facing through InvertFacing and
                        // is re-applied every tick, so the walk direction follows FaceTarget.
                        BodyComponent.Displacement.MaxSpeed = Vector3.Right.InvertFacing(IsFacingRight) * WalkSpeed;
                        _shouldShoot = false;
                        PlayAnimation("Shoot");

                        _stateTimer = WalkNShootProjectileDelay;
                        _projectileCount = 0;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        UpdateTarget();
                        FaceTarget();
                        BodyComponent.Displacement.MaxSpeed = Vector3.Right.InvertFacing(IsFacingRight) * WalkSpeed;

                        if (_shouldShoot)
                        {
                            AudioManager.Singleton.PlaySound(ProjectileShootSound);

                            UpdateTarget();

                            // Picks the shot height from the target's state. For a Paladin: more
                            // than 0.4 s off the ground gives the diagonal jump shot
                            // (ShieldHeight.None); shorter airborne time or crouching gives High;
                            // otherwise Low. Any other player gets High after 0.4 s off the ground
                            // and Low otherwise.
                            ShieldHeight attackHeight = ShieldHeight.Low;

                            if (_lastValidTarget is Paladin)
                            {
                                if (_lastValidTarget.TimeOffGround > 0.4f)
                                {
                                    attackHeight = ShieldHeight.None;
                                }
                                else if (!_lastValidTarget.IsOnGround)
                                {
                                    attackHeight = ShieldHeight.High;
                                }
                                else if ((_lastValidTarget as Paladin).IsCrouching)
                                {
                                    attackHeight = ShieldHeight.High;
                                }
                            }
                            else
                            {
                                if (_lastValidTarget.TimeOffGround > 0.4f)
                                {
                                    attackHeight = ShieldHeight.High;
                                }
                            }

                            // Each height spawns from its own animation anchor. startPos begins at
                            // the boss position before the anchor lookup.
                            Vector2 startPos = Position2D;
                            Vector3 dir = Vector3.Right;
                            switch (attackHeight)
                            {
                                case ShieldHeight.High:
                                    Animator.TryGetAnchorPointByName("SpawnPositionHigh", ref startPos);
                                    break;

                                case ShieldHeight.Low:
                                    Animator.TryGetAnchorPointByName("SpawnPositionLow", ref startPos);
                                    break;

                                case ShieldHeight.None:
                                    Animator.TryGetAnchorPointByName("SpawnPositionJump", ref startPos);
                                    // The jump shot has X and Y components of equal size and
                                    // opposite sign, so it travels diagonally toward negative Y
                                    // (upward) as well as forward.
                                    dir.X = 0.785398163397448278999490f;
                                    dir.Y = -0.785398163397448278999490f;
                                    break;
                            }

                            Projectile projectile = (Projectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, startPos.ToVector3());
                            // The direction is mirrored by facing before being scaled to
                            // WalkNShootProjectileSpeed.
                            projectile.Throw(Vector3.Zero, Vector3.Zero, dir.InvertFacing(IsFacingRight) * WalkNShootProjectileSpeed);
                            _projectileCount++;
                            if (_projectileCount >= WalkNShootProjectilesCount)
                            {
                                _stateTimer = -1;
                            }

                            _shouldShoot = false;
                        }

                        // While shots remain, the timer is reset to the full delay whenever it
                        // runs out, so it stays positive. The else branch is reached only after
                        // the last shot has set it to -1.
                        if (_stateTimer > 0)
                        {
                            _stateTimer -= deltaTime;
                            if (_stateTimer <= 0)
                            {
                                PlayAnimation("Shoot");
                                _stateTimer = WalkNShootProjectileDelay;
                            }
                        }
                        else
                        {
                            // Exit requires that the animation that just finished is "Shoot".
                            if (Animator.Finished && Animator.CurrentAnimationName == "Shoot")
                            {
                                _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                            }
                        }
                        break;
                    }
            }
        }

        // === [FlySummon] ===

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("3 - Fly & Summon"),
            Description("Distance from the player to spawn Crawlers, if possible"),
            DisplayName("SpawnDistanceToTarget")]
        public float FlySummonSpawnDistanceToTarget { get; set; } = 100;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("3 - Fly & Summon"),
            Description("Amount of time between playing the shoot anim"),
            DisplayName("ShootProjectileDelay")]
        public float FlySummonShootProjectileDelay { get; set; } = 2;
        /// <summary>
        /// Seconds each goo tile lasts before Tick deactivates it.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("3 - Fly & Summon"),
            Description(""),
            DisplayName("GooLifespan")]
        public float FlySummonGooLifespan { get; set; } = 6;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("3 - Fly & Summon"),
            Description("Position on the Y axis where Lilith will go to start the attack."),
            DisplayName("PositionY")]
        public float FlySummonPositionY { get; set; } = 120;
        /// <summary>
        /// Upper bound on crawlers per summon. Fewer are spawned when the arena has too few spots
        /// at FlySummonSpawnDistanceToTarget spacing from the target.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("3 - Fly & Summon"),
            Description(""),
            DisplayName("CrawlerSpawnCount")]
        public int FlySummonCrawlerSpawnCount { get; set; } = 3;
        /// <summary>
        /// Covers both the summon and the shoot states. The timer is set on entering
        /// FlySummonSummon and runs down in both.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("3 - Fly & Summon"),
            Description("Maximum amount of time in this attack"),
            DisplayName("MaxDurationTime")]
        public float FlySummonMaxDurationTime { get; set; } = 8;

        /// <summary>
        /// Pairs a summoned crawler with the X of the last goo tile it laid. LastGooSpawnPositionX
        /// stays null until the first ProcessGoo call.
        /// </summary>
        private class CrawlerData
        {
            public LilithCrawler Crawler;
            public float? LastGooSpawnPositionX;

            public CrawlerData(LilithCrawler crawler)
            {
                Crawler = crawler;
            }

            /// <summary>
            /// Returns true when a new goo tile should be placed at LastGooSpawnPositionX. The
            /// first call places a tile under the crawler. After that, once the crawler is more
            /// than GOO_WIDTH away, the marker steps one GOO_WIDTH toward it, so tiles sit edge to
            /// edge. Example: with the marker at 100 and the crawler at 117, |100 - 117| = 17 &gt;
            /// 16 and the sign of -17 is -1, so the marker becomes 116. A crawler that moves more
            /// than 16 units in a tick is caught up one tile per tick.
            /// </summary>
            public bool ProcessGoo()
            {
                bool spawnGoo = false;
                if (LastGooSpawnPositionX.HasValue)
                {
                    if (Math.Abs(LastGooSpawnPositionX.Value - Crawler.Position.X) > GOO_WIDTH)
                    {
                        LastGooSpawnPositionX += GOO_WIDTH * -Math.Sign(LastGooSpawnPositionX.Value - Crawler.Position.X);
                        spawnGoo = true;
                    }
                }
                else
                {
                    LastGooSpawnPositionX = Crawler.Position.X;
                    spawnGoo = true;
                }

                return spawnGoo;
            }
        }

        /// <summary>
        /// _crawlerSpawns holds the crawlers of the current summon. The to-remove list is scratch
        /// space for Tick's deferred removal.
        /// </summary>
        List<CrawlerData> _crawlerSpawns = new List<CrawlerData>();
        List<LilithCrawler> _crawlerSpawnsToRemove = new List<LilithCrawler>();

        /// <summary>
        /// A goo tile and its remaining lifetime. Process subtracts the frame time and reports
        /// expiry once the lifetime is at or below zero.
        /// </summary>
        private class GooData
        {
            public LilithCrawlerGoo Goo;
            public float TimeLeft;

            public GooData(LilithCrawlerGoo goo, float lifespan)
            {
                Goo = goo;
                TimeLeft = lifespan;
            }

            public bool Process(float deltaTime)
            {
                TimeLeft -= deltaTime;
                return TimeLeft <= 0;
            }
        }

        private const string CRAWLER_ENEMY_PATH = @"Boss\USA\LilithCrawler";
        private const string CRAWLER_GOO_PATH = @"Boss\USA\LilithCrawlerGoo";
        /// <summary>
        /// Spacing between the goo tiles a crawler lays.
        /// </summary>
        private static readonly float GOO_WIDTH = 16;
        /// <summary>
        /// Margin from each side wall, used when choosing Walk &amp; Shoot spots and crawler spawn
        /// spots.
        /// </summary>
        private static readonly float ARENA_BUFFER_X = 16;
        List<GooData> _gooSpawns = new List<GooData>();
        List<LilithCrawlerGoo> _gooSpawnsToRemove = new List<LilithCrawlerGoo>();

        /// <summary>
        /// Flies to the horizontal centre of the arena (X 208) at FlySummonPositionY, using the
        /// Walk &amp; Shoot move duration and curves. Unlike the other move-ins, it does not face
        /// the target while moving.
        /// </summary>
        private void StateFlySummonMoveInPosition(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        PlayAnimation("Idle");

                        _stateProgress = 0.0f;
                        _movementInitialPosition = Position2D;
                        _movementTargetPositionDelta = new Vector2(ARENA_WIDTH / 2, FlySummonPositionY) - Position2D;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound);
                        _stateProgress += deltaTime / WalkNShootMoveInPositionDuration;

                        float moveX = (Math.Abs(_movementTargetPositionDelta.X) * WalkNShootMoveInPositionDisplacementCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.X);
                        float moveY = (Math.Abs(_movementTargetPositionDelta.Y) * WalkNShootMoveInPositionDisplacementCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.Y);

                        Position2D = _movementInitialPosition + new Vector2(moveX, moveY);

                        if (_stateProgress >= 1)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.FlySummonSummon);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Plays the summon animation, spawns crawlers when its "Summon" event arrives, and moves
        /// on to shooting when the animation ends. The attack's overall timer starts here.
        /// </summary>
        private void StateFlySummonSummon(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        _shouldSummon = false;
                        UpdateTarget();
                        PlayAnimation("Summon");
                        _attackFullDurationTimer = FlySummonMaxDurationTime;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        if (_shouldSummon)
                        {
                            // Builds candidate spots every FlySummonSpawnDistanceToTarget units
                            // outward from the target on each side, stopping at the arena margins.
                            // It then takes spots alternately from the two sides, nearest first,
                            // starting on the side the target is facing.
                            List<Vector2> spawnPositions = new List<Vector2>();
                            List<Vector2> spawnPositionsLeft = new List<Vector2>();
                            List<Vector2> spawnPositionsRight = new List<Vector2>();

                            Vector2 left = _lastValidTarget.Position2D - Vector2.UnitX * FlySummonSpawnDistanceToTarget;
                            Vector2 right = _lastValidTarget.Position2D + Vector2.UnitX * FlySummonSpawnDistanceToTarget;

                            while (left.X >= ARENA_BUFFER_X)
                            {
                                spawnPositionsLeft.Add(left);
                                left -= Vector2.UnitX * FlySummonSpawnDistanceToTarget;
                            }

                            while (right.X < ARENA_WIDTH - ARENA_BUFFER_X)
                            {
                                spawnPositionsRight.Add(right);
                                right += Vector2.UnitX * FlySummonSpawnDistanceToTarget;
                            }

                            int leftIndex = 0;
                            int rightIndex = 0;

                            bool hasValuesToGrabLeft = spawnPositionsLeft.Count > 0;
                            bool hasValuesToGrabRight = spawnPositionsRight.Count > 0;

                            bool bothHaveValues = hasValuesToGrabLeft && hasValuesToGrabRight;

                            bool left2Right = !_lastValidTarget.IsFacingRight;
                            // Example with the defaults: a target at X 200 facing right gives left
                            // spots [100] (0 is below 16) and right spots [300] (400 is not below
                            // 400). Right is taken first, then left. Both lists are then used up,
                            // so the loop stops at 2 crawlers instead of 3.
                            while (spawnPositions.Count < FlySummonCrawlerSpawnCount)
                            {
                                if (bothHaveValues && left2Right || !bothHaveValues && hasValuesToGrabLeft)
                                {
                                    spawnPositions.Add(spawnPositionsLeft[leftIndex++]);

                                    hasValuesToGrabLeft = leftIndex < spawnPositionsLeft.Count;
                                }
                                else
                                {
                                    spawnPositions.Add(spawnPositionsRight[rightIndex++]);

                                    hasValuesToGrabRight = rightIndex < spawnPositionsRight.Count;
                                }

                                if (!hasValuesToGrabLeft && !hasValuesToGrabRight)
                                {
                                    break;
                                }

                                bothHaveValues = hasValuesToGrabLeft && hasValuesToGrabRight;
                                // Sides alternate only while both still have spots. Once one side
                                // runs out, the remaining picks come from the other side.
                                if (bothHaveValues)
                                {
                                    left2Right = !left2Right;
                                }
                            }

                            foreach (var position in spawnPositions)
                            {
                                LilithCrawler enemy = (LilithCrawler)GameObjectPoolManager.Singleton.SpawnObject(CRAWLER_ENEMY_PATH, position.ToVector3());
                                enemy.Active = true;
                                // Each crawler is set up with the last valid target and registered
                                // here, so Tick can lay its goo trail and notice when it is gone.
                                enemy.Setup(_lastValidTarget);

                                _crawlerSpawns.Add(new CrawlerData(enemy));
                            }

                            _shouldSummon = false;
                        }

                        // Time spent summoning counts against FlySummonMaxDurationTime.
                        _attackFullDurationTimer -= deltaTime;

                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.FlySummonShoot);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Hovers and fires aimed shots while crawlers are alive. The Shoot animation is replayed
        /// every FlySummonShootProjectileDelay seconds and falls back to Idle when it ends. The
        /// boss turns to face the target only while Idle, so her facing does not change during a
        /// shot.
        /// </summary>
        private void StateFlySummonShoot(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        UpdateTarget();
                        FaceTarget();
                        _shouldShoot = false;
                        PlayAnimation("Shoot");

                        _stateTimer = FlySummonShootProjectileDelay;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            PlayAnimation("Shoot");
                            _stateTimer = FlySummonShootProjectileDelay;
                        }

                        if (Animator.Finished && Animator.CurrentAnimationName == "Shoot")
                        {
                            PlayAnimation("Idle");
                        }

                        if (Animator.CurrentAnimationName == "Idle")
                        {
                            UpdateTarget();
                            FaceTarget();
                        }

                        if (_shouldShoot)
                        {
                            AudioManager.Singleton.PlaySound(ProjectileShootSound);

                            Vector2 startPos = Position2D;
                            Animator.TryGetAnchorPointByName("SpawnPositionHigh", ref startPos);
                            // Aims at the centre of the target's world collision box and
                            // normalises the vector, so every shot flies at
                            // WalkNShootProjectileSpeed whatever the distance.
                            Vector3 dir = _lastValidTarget.BodyComponent.GetCollisionAtWorldPos().Center.ToVector3() - startPos.ToVector3();
                            dir.Normalize();
                            Projectile projectile = (Projectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, startPos.ToVector3());
                            projectile.Throw(Vector3.Zero, Vector3.Zero, dir * WalkNShootProjectileSpeed);
                            _shouldShoot = false;
                        }

                        _attackFullDurationTimer -= deltaTime;
                        // The attack ends when the shared duration runs out. It can also end
                        // earlier, once every crawler has gone inactive and been removed by Tick
                        // and the target's movement is not hindered.
                        if (_attackFullDurationTimer <= 0)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                            break;
                        }

                        if (_crawlerSpawns.Count == 0 && !_lastValidTarget.IsMovementHindered)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.FlySummonWait);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Pass-through step: it does nothing on entry and hands control to the pause state on its
        /// first NORMAL tick.
        /// </summary>
        private void StateFlySummonWait(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                        break;
                    }
            }
        }

        // === [Dash] ===

        private static readonly float DASH_POSITION_X_LEFT = -48;
        /// <summary>
        /// Off-screen X positions 48 units beyond each side of the arena. StateDash places the boss
        /// at whichever one is nearer.
        /// </summary>
        private static readonly float DASH_POSITION_X_RIGHT = ARENA_WIDTH + 48;

        /// <summary>
        /// Dash heights: the first pass of a run uses the higher line (floor - 48) and later passes
        /// use the lower line (floor - 16).
        /// </summary>
        private static readonly float DASH_POSITION_Y_BOTTOM = FLOOR_POSITION_Y - 16;
        private static readonly float DASH_POSITION_Y_TOP = FLOOR_POSITION_Y - 48;

        /// <summary>
        /// Also used as the descent speed in StateDashFlyIn.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("4 - Dash"),
            Description("Top speed of the Dash"),
            DisplayName("Speed")]
        public float DashSpeed { get; set; } = 400;
        /// <summary>
        /// Used for both the wait after flying off and the wait between passes.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("4 - Dash"),
            Description("Amount of time Lilith is not visible at all after Dashing off screen"),
            DisplayName("WaitOffScreen")]
        public float DashWaitOffScreen { get; set; } = 1;
        /// <summary>
        /// Number of passes in one Dash attack. StateDashWait compares it with _dashCount.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("4 - Dash"),
            Description("")]
        public int DashCount { get; set; } = 2;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("4 - Dash"),
            Description("Speed of Lilith when flying off screen before Dash attack."),
            DisplayName("FlyOffSpeed")]
        public float DashFlyOffSpeed { get; set; } = 400;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("4 - Dash"),
            Description("Position on the Y axis where Lilith will go when the attack is done & she flied back in."),
            DisplayName("EndPositionY")]
        public float DashEndPositionY { get; set; } = 160;

        /// <summary>
        /// Passes made in the current run. It is reset in StateDashFlyOff and incremented on each
        /// entry to StateDash, so it already includes the pass in progress.
        /// </summary>
        int _dashCount = 0;

        /// <summary>
        /// Flies straight toward negative Y (up) at DashFlyOffSpeed until the boss is no longer
        /// visible on screen.
        /// </summary>
        private void StateDashFlyOff(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = new Vector3(0, -DashFlyOffSpeed, 0);
                        BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;
                        PlayAnimation("Idle");
                        _dashCount = 0;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound);

                        if (!IsVisibleOnScreen)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.DashFlyOffWait);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Keeps the boss invisible and unhurtable off screen for DashWaitOffScreen seconds.
        /// ON_EXIT restores both, and StateDash then immediately moves her to a start point outside
        /// the arena.
        /// </summary>
        private void StateDashFlyOffWait(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        CanBeHurt = false;
                        Animator.Visible = false;
                        _stateTimer = DashWaitOffScreen;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.Dash);
                        }
                        break;
                    }

                case FSM.FSM.StateStep.ON_EXIT:
                    {
                        CanBeHurt = true;
                        Animator.Visible = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Set once the dashing boss has appeared on screen. Each pass starts off screen, so
        /// without this flag the not-visible check would end the pass on its first tick.
        /// </summary>
        bool _isDashingVisible;

        /// <summary>
        /// Places the boss at the off-screen start nearer her current X, faces the target and flies
        /// along X at DashSpeed. With DashCount 2, the first pass starts high on the side nearer
        /// her fly-off X. She leaves on the far side, which is now nearer, so the second, lower
        /// pass starts there.
        /// </summary>
        private void StateDash(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        // Example: after flying off at X 100, the distance to the left start is
                        // 148 and to the right start 364, so the first pass starts at X -48.
                        float left = Math.Abs(Position.X - DASH_POSITION_X_LEFT);
                        float right = Math.Abs(Position.X - DASH_POSITION_X_RIGHT);
                        if (left < right)
                        {
                            Position = new Vector3(DASH_POSITION_X_LEFT, _dashCount == 0 ? DASH_POSITION_Y_TOP : DASH_POSITION_Y_BOTTOM, 0);
                        }
                        else
                        {
                            Position = new Vector3(DASH_POSITION_X_RIGHT, _dashCount == 0 ? DASH_POSITION_Y_TOP : DASH_POSITION_Y_BOTTOM, 0);
                        }

                        UpdateTarget();
                        FaceTarget();
                        int face = IsFacingRight ? 1 : -1;

                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.UnitX * DashSpeed * face;

                        AudioManager.Singleton.PlaySound(DashStartSound);
                        PlayAnimation("Dash");
                        // The attack data is refreshed for this pass and made unblockable, and the
                        // pushback is not mirrored.
                        _weaponDamageInfo.RefreshAttack(false);
                        _weaponDamageInfo.CanBeBlocked = false;
                        _weaponDamageInfo.AttackID = int.MinValue;
                        _pushback.CanPushbackBeMirrored = false;

                        _isDashingVisible = false;

                        _dashCount++;

                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        if (IsVisibleOnScreen)
                        {
                            _isDashingVisible = true;
                        }
                        else
                        {
                            if (_isDashingVisible)
                            {
                                _fsm.ChangeState((byte)LilithBossStates.DashWait);
                            }
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Between passes the boss is invisible, unhurtable and deals no damage. After
        /// DashWaitOffScreen seconds she makes another pass or, once DashCount passes are done,
        /// flies back in. ON_EXIT restores visibility, hurtability and damage.
        /// </summary>
        private void StateDashWait(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        CanBeHurt = false;
                        CanDoDamage = false;
                        Animator.Visible = false;
                        _stateTimer = DashWaitOffScreen;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            if (_dashCount >= DashCount)
                            {
                                _fsm.ChangeState((byte)LilithBossStates.DashFlyIn);
                            }
                            else
                            {
                                _fsm.ChangeState((byte)LilithBossStates.Dash);
                            }
                        }
                        break;
                    }

                case FSM.FSM.StateStep.ON_EXIT:
                    {
                        CanBeHurt = true;
                        CanDoDamage = true;
                        Animator.Visible = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Re-enters from the top centre (X 208, Y 0), moving toward positive Y at DashSpeed while
        /// facing the target.
        /// </summary>
        private void StateDashFlyIn(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = new Vector3(0, DashSpeed, 0);
                        UpdateTarget();
                        Position2D = new Vector2(ARENA_WIDTH / 2, 0);
                        FaceTarget();
                        PlayAnimation("Idle");
                        break;
                    }

                case FSM.FSM.StateStep.LATE_NORMAL:
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound);

                        // Checked in LATE_NORMAL. Any overshoot past DashEndPositionY is clamped
                        // back to it before the boss pauses.
                        if (BodyComponent.Position.Y > DashEndPositionY)
                        {
                            BodyComponent.Position = new Vector3(BodyComponent.Position.X, DashEndPositionY, BodyComponent.Position.Z);
                            _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                        }
                        break;
                    }
            }
        }

        // === [Wing Stomp] ===

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("5 - Wing Stomp"),
            Description(""),
            DisplayName("SidewaysSpeed")]
        public float WingStompSidewaysSpeed { get; set; } = 200;
        /// <summary>
        /// With the default value, the sideways sweep reverses at X 24 and X 392.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("5 - Wing Stomp"),
            Description("Distance from the level borders at which Lilith changes direction"),
            DisplayName("DistanceFromArenaBounds")]
        public float WingStompDistanceFromArenaBounds { get; set; } = 24;
        /// <summary>
        /// Copied into _wingStompDetectionZone only in Init. It has no initializer, so its default
        /// is 0.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("5 - Wing Stomp"),
            Description("Width of the zone to detect the player"),
            DisplayName("DetectionZoneWidth")]
        public float WingStompDetectionZoneWidth { get; set; }
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("5 - Wing Stomp"),
            Description("Position on the Y axis where Lilith will go to start the attack."),
            DisplayName("PositionY")]
        public float WingStompPositionY { get; set; } = 120;

        private const string WING_STOMP_PROJECTILE_PATH = @"Boss\USA\LilithWingStompProjectile";

        /// <summary>
        /// Full-height trigger rectangle whose left edge follows the boss's X during the sideways
        /// sweep. It extends WingStompDetectionZoneWidth to the right of her X.
        /// </summary>
        Rectangle _wingStompDetectionZone;

        /// <summary>
        /// Changes only Y, flying up or down to WingStompPositionY while facing the target, with
        /// the shared move duration and curves.
        /// </summary>
        private void StateWingStompMoveInPosition(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                        UpdateTarget();
                        FaceTarget();
                        PlayAnimation("Idle");

                        _stateProgress = 0.0f;
                        _movementInitialPosition = Position2D;
                        _movementTargetPositionDelta = new Vector2(Position.X, WingStompPositionY) - Position2D;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound);

                        UpdateTarget();
                        FaceTarget();

                        _stateProgress += deltaTime / WalkNShootMoveInPositionDuration;

                        float moveX = (Math.Abs(_movementTargetPositionDelta.X) * WalkNShootMoveInPositionDisplacementCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.X);
                        float moveY = (Math.Abs(_movementTargetPositionDelta.Y) * WalkNShootMoveInPositionDisplacementCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.Y);

                        Position2D = _movementInitialPosition + new Vector2(moveX, moveY);

                        if (_stateProgress >= 1)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.WingStompMoveSideways);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Sweeps along X at WingStompSidewaysSpeed, starting toward positive X. The max-speed sign
        /// is reversed on every tick the boss is at or beyond a bound. The sweep ends when the
        /// target's world collision box overlaps the detection zone.
        /// </summary>
        private void StateWingStompMoveSideways(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.MaxSpeed = Vector3.UnitX * WingStompSidewaysSpeed;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound);
                        if (Position2D.X <= WingStompDistanceFromArenaBounds ||
                            Position2D.X >= ARENA_WIDTH - WingStompDistanceFromArenaBounds)
                        {
                            BodyComponent.Displacement.MaxSpeed *= -1;
                        }

                        // Only X is moved; Y, width and height keep the values set in Init.
                        _wingStompDetectionZone.X = (int)Position.X;
                        UpdateTarget();

                        if (_lastValidTarget != null && _wingStompDetectionZone.Intersects(_lastValidTarget.BodyComponent.GetCollisionAtWorldPos()))
                        {
                            _fsm.ChangeState((byte)LilithBossStates.WingStompFallAntic);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Stops dead and plays the wind-up animation. The fall starts when that animation ends.
        /// </summary>
        private void StateWingStompFallAntic(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        PlayAnimation("WingstompAntic");
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        if (Animator.Finished)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.WingStompFall);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Drops under FallAcceleration up to FallMaxSpeed while unhurtable. On landing, the
        /// position is clamped to the floor, the stomp projectile is spawned there and triggered
        /// with Hit, and the boss pauses. A hit on a player sends her to WingStompBackUp through
        /// OnAttackOutcome instead. ON_EXIT restores hurtability on either path.
        /// </summary>
        private void StateWingStompFall(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = new Vector3(0, FallAcceleration, 0);
                        BodyComponent.Displacement.MaxSpeed = new Vector3(0, FallMaxSpeed, 0);
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        CanBeHurt = false;
                        PlayAnimation("Wingstomp");
                        break;
                    }

                case FSM.FSM.StateStep.LATE_NORMAL:
                    {
                        if (BodyComponent.Position.Y > FLOOR_POSITION_Y)
                        {
                            BodyComponent.Position = BodyComponent.Position.WithY(FLOOR_POSITION_Y);
                            Projectile projectile = (Projectile)GameObjectPoolManager.Singleton.SpawnObject(WING_STOMP_PROJECTILE_PATH, BodyComponent.Position);
                            projectile.Hit();
                            _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                        }
                        break;
                    }

                case FSM.FSM.StateStep.ON_EXIT:
                    {
                        CanBeHurt = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Climbs straight back to WingStompPositionY along the shared curves, then pauses. This
        /// ends the attack without a landing.
        /// </summary>
        private void StateWingStompBackUp(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                        UpdateTarget();
                        FaceTarget();
                        PlayAnimation("Idle");

                        _stateProgress = 0.0f;
                        _movementInitialPosition = Position2D;
                        _movementTargetPositionDelta = new Vector2(Position.X, WingStompPositionY) - Position2D;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound);

                        UpdateTarget();
                        FaceTarget();

                        _stateProgress += deltaTime / WalkNShootMoveInPositionDuration;

                        float moveX = (Math.Abs(_movementTargetPositionDelta.X) * WalkNShootMoveInPositionDisplacementCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.X);
                        float moveY = (Math.Abs(_movementTargetPositionDelta.Y) * WalkNShootMoveInPositionDisplacementCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.Y);

                        Position2D = _movementInitialPosition + new Vector2(moveX, moveY);

                        if (_stateProgress >= 1)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                        }

                        break;
                    }
            }
        }

        // === [Homing Kiss] ===

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("6 - Homing Kiss"),
            Description("Amount of time to wait before destroying a kiss projectile"),
            DisplayName("ProjectileLifespan")]
        public float HomingKissProjectileLifespan { get; set; } = 6;
        /// <summary>
        /// Counted from the start of each Homingkiss animation. The next kiss can come sooner when
        /// none of the earlier kisses is still alive.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("6 - Homing Kiss"),
            Description("Amount of time to wait to shoot the second kiss projectile"),
            DisplayName("ShootDelay")]
        public float HomingKissShootDelay { get; set; } = 5f;
        /// <summary>
        /// Converted to a Vector3 and passed to each kiss's Setup.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("6 - Homing Kiss"),
            Description("Projectile Acceleration"),
            DisplayName("ProjectileAcceleration")]
        public Vector2 HomingKissProjectileAcceleration { get; set; } = new Vector2(250, 750);
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("6 - Homing Kiss"),
            Description("Projectile Speed"),
            DisplayName("ProjectileSpeed")]
        public float HomingKissProjectileSpeed { get; set; } = 250;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("6 - Homing Kiss"),
            Description("Position on the Y axis where Lilith will go to start the attack."),
            DisplayName("PositionY")]
        public float HomingKissPositionY { get; set; } = 120;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("6 - Homing Kiss"),
            Description("Number of projectiles to shoot"),
            DisplayName("ProjectilesToShoot")]
        public int HomingKissProjectilesCount { get; set; } = 3;

        private const string HOMING_PROJECTILE_PATH = @"Boss\USA\LilithHomingProjectile";

        /// <summary>
        /// Kisses still alive. Tick retargets them every frame and moves inactive ones out through
        /// the to-remove list.
        /// </summary>
        List<Actor.Projectiles.LilithHomingProjectile> _homingProjectiles = new List<Actor.Projectiles.LilithHomingProjectile>();
        List<Actor.Projectiles.LilithHomingProjectile> _homingProjectilesToRemove = new List<Actor.Projectiles.LilithHomingProjectile>();

        /// <summary>
        /// Kisses thrown in the current Homing Kiss attack, whether or not they are still alive.
        /// </summary>
        int _homingProjectilesShot;

        /// <summary>
        /// Changes only Y to HomingKissPositionY while facing the target, with the shared move
        /// duration and curves.
        /// </summary>
        private void StateHomingKissMoveInPosition(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                        UpdateTarget();
                        FaceTarget();
                        PlayAnimation("Idle");

                        _stateProgress = 0.0f;
                        _movementInitialPosition = Position2D;
                        _movementTargetPositionDelta = new Vector2(Position.X, HomingKissPositionY) - Position2D;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound);

                        UpdateTarget();
                        FaceTarget();

                        _stateProgress += deltaTime / WalkNShootMoveInPositionDuration;

                        float moveX = (Math.Abs(_movementTargetPositionDelta.X) * WalkNShootMoveInPositionDisplacementCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.X);
                        float moveY = (Math.Abs(_movementTargetPositionDelta.Y) * WalkNShootMoveInPositionDisplacementCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.Y);

                        Position2D = _movementInitialPosition + new Vector2(moveX, moveY);

                        if (_stateProgress >= 1)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.HomingKissShoot);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Throws one kiss per "Shoot" event of the Homingkiss animation, up to
        /// HomingKissProjectilesCount. Between kisses the boss idles. She replays the animation
        /// when HomingKissShootDelay has passed or, sooner, when no kiss is alive. Example with the
        /// defaults (3 kisses, 5 s): if the first kiss is gone after 2 s, the next animation starts
        /// at once; if it lasts 6 s, the next starts at the 5 s mark.
        /// </summary>
        private void StateHomingKissShoot(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        _homingProjectilesShot = 0;
                        _shouldShoot = false;
                        PlayAnimation("Homingkiss");

                        _stateTimer = HomingKissShootDelay;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        UpdateTarget();
                        FaceTarget();

                        _stateTimer -= deltaTime;
                        if (Animator.CurrentAnimationName == "Idle")
                        {
                            if (_stateTimer <= 0 || _homingProjectiles.Count == 0 && _homingProjectilesShot < HomingKissProjectilesCount)
                            {
                                PlayAnimation("Homingkiss");
                                _stateTimer = HomingKissShootDelay;
                            }
                        }

                        if (_shouldShoot)
                        {
                            Vector2 startPos = Position2D;
                            Animator.TryGetAnchorPointByName("SpawnPosition", ref startPos);

                            Actor.Projectiles.LilithHomingProjectile projectile = (Actor.Projectiles.LilithHomingProjectile)GameObjectPoolManager.Singleton.SpawnObject(HOMING_PROJECTILE_PATH, startPos.ToVector3());
                            projectile.Setup(HomingKissProjectileLifespan, HomingKissProjectileAcceleration.ToVector3(), HomingKissProjectileSpeed);
                            _homingProjectiles.Add(projectile);
                            _homingProjectilesShot++;
                            _shouldShoot = false;
                        }

                        // When an animation ends, the boss idles if kisses remain to be thrown.
                        // After the last one the attack ends, even if kisses are still flying;
                        // Tick keeps steering those.
                        if (Animator.Finished)
                        {
                            if (_homingProjectilesShot < HomingKissProjectilesCount)
                            {
                                PlayAnimation("Idle");
                            }
                            else
                            {
                                _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                            }
                        }

                        break;
                    }
            }
        }

        // === [Clone] ===

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("7 - Clone"),
            Description("Time it takes for clones to get in position"),
            DisplayName("GetInPositionTime")]
        public float CloneGetInPositionTime { get; set; } = 1f;
        /// <summary>
        /// Starts counting on entry to CloneWait and keeps running down through CloneAttack.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("7 - Clone"),
            Description("Maximum amount of time in the Clone phase"),
            DisplayName("MaxDurationTime")]
        public float CloneMaxDurationTime { get; set; } = 8f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("7 - Clone"),
            Description("Amount of clones destroyed to stop the Clone phase"),
            DisplayName("DestroyedAmountToStop")]
        public int CloneDestroyedAmountToStop { get; set; } = 2;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("7 - Clone"),
            Description("Amount of time before starting to shoot projectiles"),
            DisplayName("AttackDelay")]
        public float CloneAttackDelay { get; set; } = 3f;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("7 - Clone"),
            Description("Position on the Y axis where Lilith will go to start the attack."),
            DisplayName("PositionY")]
        public float ClonePositionY { get; set; } = 160;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("7 - Clone"),
            Description("Amount of time between playing the shoot anim"),
            DisplayName("ShootProjectileDelay")]
        public float CloneShootProjectileDelay { get; set; } = 2f;
        /// <summary>
        /// Read when Reset rebuilds CLONE_PATTERNS_POSITIONS, so changes apply from the next reset.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("7 - Clone"),
            Description("The Low position in on the Y axis for clone positions.")]
        public float ClonePatternYLow { get; set; } = 180;
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Game),
            Category("7 - Clone"),
            Description("The High position in on the Y axis for clone positions.")]
        public float ClonePatternYHigh { get; set; } = 140;

        /// <summary>
        /// Two formation patterns of four slots each, filled in Reset. In the chosen pattern, one
        /// slot is taken by the real boss and every other slot gets a clone.
        /// </summary>
        readonly Vector2[][] CLONE_PATTERNS_POSITIONS = new Vector2[2][];

        private const string CLONE_ENEMY_PATH = @"Boss\USA\LilithClone";

        /// <summary>
        /// A clone and the index of the pattern slot it flies to.
        /// </summary>
        private class CloneData
        {
            public LilithClone Clone;
            public int PositionIndex;

            public CloneData(LilithClone clone, int positionIndex)
            {
                Clone = clone;
                PositionIndex = positionIndex;
            }
        }

        List<CloneData> _cloneSpawns = new List<CloneData>();
        List<LilithClone> _cloneSpawnsToRemove = new List<LilithClone>();
        /// <summary>
        /// _selectedClonePositions is a copy of the chosen pattern. _realLilithPositionIndex is the
        /// boss's own slot and stays -1 until the summon event. _initialClonePosition is the common
        /// starting point of the fan-out.
        /// </summary>
        Vector2[] _selectedClonePositions;
        int _realLilithPositionIndex;
        Vector2 _initialClonePosition;

        /// <summary>
        /// Changes only Y to ClonePositionY while facing the target, with the shared move duration
        /// and curves.
        /// </summary>
        private void StateCloneMoveInPosition(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.Speed = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                        UpdateTarget();
                        FaceTarget();
                        PlayAnimation("Idle");

                        _stateProgress = 0.0f;
                        _movementInitialPosition = Position2D;
                        _movementTargetPositionDelta = new Vector2(Position2D.X, ClonePositionY) - Position2D;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        AudioManager.Singleton.PlaySound(WingFlapSound);

                        UpdateTarget();
                        FaceTarget();

                        _stateProgress += deltaTime / WalkNShootMoveInPositionDuration;

                        float moveX = (Math.Abs(_movementTargetPositionDelta.X) * WalkNShootMoveInPositionDisplacementCurveX.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.X);
                        float moveY = (Math.Abs(_movementTargetPositionDelta.Y) * WalkNShootMoveInPositionDisplacementCurveY.Evaluate(ParisMath.Clamp(_stateProgress, 0, 1))) * Math.Sign(_movementTargetPositionDelta.Y);

                        Position2D = _movementInitialPosition + new Vector2(moveX, moveY);

                        if (_stateProgress >= 1)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.CloneDuplicate);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Clears old clones, makes the boss unhurtable and plays the summon animation. On its
        /// "Summon" event, a pattern and the boss's own slot are picked at random. A clone is
        /// spawned at her position for every other slot, with her animation frame and flip. Then
        /// she and the clones glide from that point to their slots over CloneGetInPositionTime.
        /// _stateTimer stays at -1 until the event, then counts up.
        /// </summary>
        private void StateCloneDuplicate(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        foreach (CloneData clone in _cloneSpawns)
                        {
                            clone.Clone.Active = false;
                        }
                        _cloneSpawns.Clear();

                        _realLilithPositionIndex = -1;

                        _shouldSummon = false;
                        UpdateTarget();
                        PlayAnimation("Summon");
                        CanBeHurt = false;
                        _stateTimer = -1;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        if (_shouldSummon)
                        {
                            // Example: pattern 1 with index 2 spawns clones for slots 0, 1 and 3
                            // (X 52, 140 and 364), while the boss takes slot 2 at X 276.
                            int patternSelect = ParisMath.GetRandomInt(BehaviorRandomizer) % CLONE_PATTERNS_POSITIONS.Length;
                            _selectedClonePositions = new Vector2[CLONE_PATTERNS_POSITIONS[patternSelect].Length];
                            CLONE_PATTERNS_POSITIONS[patternSelect].CopyTo(_selectedClonePositions, 0);

                            _realLilithPositionIndex = ParisMath.GetRandomInt(BehaviorRandomizer) % CLONE_PATTERNS_POSITIONS[patternSelect].Length;

                            for (int i = 0; i < CLONE_PATTERNS_POSITIONS[patternSelect].Length; i++)
                            {
                                if (i == _realLilithPositionIndex)
                                {
                                    continue;
                                }

                                LilithClone clone = (LilithClone)GameObjectPoolManager.Singleton.SpawnObject(CLONE_ENEMY_PATH, Position);
                                clone.Active = true;
                                clone.PlayAnimation("Summon");
                                clone.Animator.CurrentFrameID = Animator.CurrentFrameID;
                                // Clones start unhurtable like the boss. StateCloneWait makes all
                                // of them hurtable together.
                                clone.CanBeHurt = false;
                                clone.HorizontalFlipped = HorizontalFlipped;
                                _cloneSpawns.Add(new CloneData(clone, i));
                            }

                            Animator.CurrentFrameID = Animator.CurrentFrameID;

                            _initialClonePosition = Position2D;
                            _stateTimer = 0;
                            _shouldSummon = false;
                        }
                        else
                        {
                            if (_stateTimer >= 0)
                            {
                                _stateTimer += deltaTime;
                                // Linear interpolation: halfway through CloneGetInPositionTime
                                // (0.5 s with the default 1 s), everyone is halfway between the
                                // start and their slot. Math.Min caps the value at 1, so the final
                                // tick lands exactly on the slots.
                                float moveAlpha = Math.Min(1, _stateTimer / CloneGetInPositionTime);
                                foreach (CloneData clone in _cloneSpawns)
                                {
                                    clone.Clone.Position2D = ParisMath.Lerp(_initialClonePosition, _selectedClonePositions[clone.PositionIndex], moveAlpha);
                                }
                                Position2D = ParisMath.Lerp(_initialClonePosition, _selectedClonePositions[_realLilithPositionIndex], moveAlpha);

                                if (moveAlpha >= 1)
                                {
                                    _fsm.ChangeState((byte)LilithBossStates.CloneWait);
                                    break;
                                }
                            }
                        }

                        // When the summon animation ends, the boss and the clones switch to Idle
                        // together. This is independent of the glide.
                        if (Animator.Finished)
                        {
                            foreach (CloneData clone in _cloneSpawns)
                            {
                                clone.Clone.PlayAnimation("Idle");
                            }
                            PlayAnimation("Idle");
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Makes the boss and the clones hurtable and waits CloneAttackDelay before shooting. The
        /// attack ends early, with Kill called on every remaining clone, if the real boss is hurt
        /// or at least CloneDestroyedAmountToStop clones are gone.
        /// </summary>
        private void StateCloneWait(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        foreach (CloneData clone in _cloneSpawns)
                        {
                            clone.Clone.CanBeHurt = true;
                        }
                        CanBeHurt = true;
                        _stateTimer = CloneAttackDelay;

                        // The overall clone budget starts here, not when the clones are summoned,
                        // so the glide is not counted.
                        _attackFullDurationTimer = CloneMaxDurationTime;

                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        _attackFullDurationTimer -= deltaTime;
                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.CloneAttack);
                            break;
                        }

                        // Destroyed count = clones spawned (slots minus the boss's own) minus
                        // clones still tracked. Example: four slots give three clones; with one
                        // left, 3 - 1 = 2, which reaches the default stop value of 2.
                        int destroyedCount = (_selectedClonePositions.Length - 1) - _cloneSpawns.Count;

                        if (!_isHurt && destroyedCount < CloneDestroyedAmountToStop)
                        {
                            //keep going
                        }
                        else
                        {
                            foreach (CloneData clone in _cloneSpawns)
                            {
                                clone.Clone.Kill();
                            }

                            _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Same aimed-shot loop as Fly &amp; Summon, except the boss faces the target on every
        /// tick. It ends when the shared duration runs out or on the same hurt or destroyed-clone
        /// rule as CloneWait. ON_EXIT calls Kill on any clones left, whichever way the state is
        /// left.
        /// </summary>
        private void StateCloneAttack(FSM.FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.FSM.StateStep.ON_ENTER:
                    {
                        UpdateTarget();
                        FaceTarget();
                        _shouldShoot = false;
                        PlayAnimation("Shoot");

                        _stateTimer = CloneShootProjectileDelay;
                        break;
                    }

                case FSM.FSM.StateStep.NORMAL:
                    {
                        UpdateTarget();
                        FaceTarget();

                        _stateTimer -= deltaTime;
                        if (_stateTimer <= 0)
                        {
                            PlayAnimation("Shoot");
                            _stateTimer = CloneShootProjectileDelay;
                        }

                        if (Animator.Finished && Animator.CurrentAnimationName == "Shoot")
                        {
                            PlayAnimation("Idle");
                        }


                        if (_shouldShoot)
                        {
                            AudioManager.Singleton.PlaySound(ProjectileShootSound);

                            Vector2 startPos = Position2D;
                            Animator.TryGetAnchorPointByName("SpawnPositionHigh", ref startPos);
                            Vector3 dir = _lastValidTarget.BodyComponent.GetCollisionAtWorldPos().Center.ToVector3() - startPos.ToVector3();
                            dir.Normalize();
                            Projectile projectile = (Projectile)GameObjectPoolManager.Singleton.SpawnObject(PROJECTILE_PATH, startPos.ToVector3());
                            projectile.Throw(Vector3.Zero, Vector3.Zero, dir * WalkNShootProjectileSpeed);
                            _shouldShoot = false;
                        }

                        // Decremented both here and in CloneWait, so the budget covers the wait
                        // and the shooting together.
                        _attackFullDurationTimer -= deltaTime;

                        if (_attackFullDurationTimer <= 0)
                        {
                            _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                            break;
                        }

                        int destroyedCount = (_selectedClonePositions.Length - 1) - _cloneSpawns.Count;

                        if (!_isHurt && destroyedCount < CloneDestroyedAmountToStop)
                        {
                            //keep going
                        }
                        else
                        {
                            foreach (CloneData clone in _cloneSpawns)
                            {
                                clone.Clone.Kill();
                            }

                            _fsm.ChangeState((byte)LilithBossStates.PauseSelectAttack);
                        }

                        break;
                    }

                case FSM.FSM.StateStep.ON_EXIT:
                    {
                        foreach (CloneData clone in _cloneSpawns)
                        {
                            clone.Clone.Kill();
                        }
                        break;
                    }
            }
        }
    }
}
