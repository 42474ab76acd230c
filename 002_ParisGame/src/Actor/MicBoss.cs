/*
 * Runs a flying boss that waits for the player to enter a zone, plays an intro, then chases its
 * target, does a timed burst attack when the target stays close, and summons minions at intervals.
 * Reset puts it in the Intro state. Animation messages wake the weapon during the intro, and
 * OnIntroEnd hands control to Fly. Fly switches to Summon when the summon timer runs out and a
 * type is allowed, and Summon spawns one minion through a spawn effect before going back to Fly.
 * The spawn callback adds to _activeSummons and Tick prunes it, and that list is what limits each
 * minion type to one living instance. The motion trail follows either the main animator or the
 * burst-trail animator, depending on whether a burst is showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Messaging;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Game.Actor;
using Paris.Game.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NLog;
using Paris.System.FSM;
using Paris.Engine.System.Helper;
using Paris.Engine.System.Localisation;
using Paris.Game.Effects;
using System.ComponentModel;
using Paris.Combat;
using Paris.Damage;
using Paris.Game.HUD;

namespace Paris.Game.Actor
{
    public class MicBoss : EnemyBoss, IBoss
    {
        /// <summary>
        /// These values are cast to int and used in the same FSM as the EnemyBossStates ids, so Fly
        /// (11) and Summon (12) must not coincide with any of those ids.
        /// </summary>
        public enum MicBossStates
        {
            Fly = 11,
            Summon,
            Count
        }

        /// <summary>
        /// Pairs a pool path with the concrete enemy type, which is matched exactly when live
        /// instances are counted, and with a function that picks the spawn position from the boss.
        /// </summary>
        private class SummonInfo
        {
            public SummonInfo(string path, Type type, Func<MicBoss, Vector3> positionFrom)
            {
                Path = path;
                Class = type;
                PositionFrom = positionFrom;
            }

            public string Path { get; }
            public Type Class { get; }
            public Func<MicBoss, Vector3> PositionFrom { get; }
        }

        private const string SPAWN_EFFECT_PATH = "FX\\EnemySpawnFX";

        /// <summary>
        /// Used twice in StateSummon: once as the wait before the spawn and once as the wait after
        /// it, before returning to Fly.
        /// </summary>
        private const float SUMMON_ANIM_CHARGE_DURATION = 0.5f;
        private const float SUMMON_ANIM_RECOVERY_DURATION = 0.5f;
        /// <summary>
        /// Horizontal jitter applied around the boss X before clamping into a summon zone, so the
        /// offset falls in the range -48 to +48.
        /// </summary>
        private const float SUMMON_RANDOM_RANGE = 48.0f;
        /// <summary>
        /// The chase direction and speed cap are recomputed at most this often rather than every
        /// frame.
        /// </summary>
        private const float RECOMPUTE_TARGET_DELAY = 0.1f;
        /// <summary>
        /// The shortest time a Turn animation is held before the new facing is applied.
        /// </summary>
        private const float TURN_DELAY = 0.3f;

        /// <summary>
        /// The order of this array does not decide the spawn order, because CalculateSummonOrder
        /// shuffles a copy. Each lambda reads its own zone from the boss.
        /// </summary>
        private static readonly SummonInfo[] SUMMONS = new SummonInfo[]
        {
            new SummonInfo("Boss\\Mexico\\MicBird", typeof(Bird), (boss) => boss.GetRandomSummonPosition(boss.SummonZoneBird) ),
            new SummonInfo("Boss\\Mexico\\MicSpider", typeof(Spider), (boss) => boss.GetRandomSummonPosition(boss.SummonZoneSpider) ),
            new SummonInfo("Boss\\Mexico\\MicWolf", typeof(Wolf), (boss) => boss.GetRandomSummonPosition(boss.SummonZoneWolf) ),
        };

        /// <summary>
        /// Three four-colour palettes that Init hands to the palette trail filter.
        /// </summary>
        public static readonly Color[][] SPOOKY_TRAIL_PALETTES = new Color[][]
        {
            new Color[] { new Color(0, 0, 0), new Color(142, 7, 0), new Color(142, 7, 0), new Color(222, 23, 0) },
            new Color[] { new Color(0, 0, 0), new Color(23, 23, 23), new Color(142, 7, 0), new Color(222, 23, 0) },
            new Color[] { new Color(0, 0, 0), new Color(0, 0, 0),    new Color(0, 0, 0),    new Color(142, 7, 0) },
        };

        /// <summary>
        /// Its Target is swapped every Tick between the main Animator and _burstTrailAnimator.
        /// </summary>
        private Effects.MotionTrail _trailEffect;
        private Effects.PaletteTrailFilter _paletteTrailFilter;

        /// <summary>
        /// The render priority used only for the trail draw in Render.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Priority for the trail effect")]
        public RenderPriorityID TrailPriority { get; set; } = new RenderPriorityID();

        /// <summary>
        /// Used in world coordinates, not offset by the boss position. A spawn X is clamped between
        /// Left and Right, and the spawn Y is always the rectangle's Y.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Area to summon birds")]
        public Rectangle SummonZoneBird { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Area to summon spiders")]
        public Rectangle SummonZoneSpider { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Area to summon wolves")]
        public Rectangle SummonZoneWolf { get; set; }

        /// <summary>
        /// Per-axis speed cap that StateFly multiplies by the normalised direction to the target. A
        /// target straight to the right gives (35, 0); a direction of (0.6, 0.8) gives (21, 14.4).
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Speed for boss to chase")]
        public Vector2 ChaseSpeed { get; set; } = new Vector2(35.0f, 18.0f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Acceleration for boss to chase")]
        public Vector2 ChaseAccel { get; set; } = new Vector2(65.0f, 32.0f);

        /// <summary>
        /// The Fly time before a summon is attempted. Tick also raises the remaining time to at
        /// least half of this whenever a summon dies.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Interval to summon new enemies")]
        public float SummonInterval { get; set; } = 4.0f;

        /// <summary>
        /// Offset by the boss position before it is tested against the target's collision box.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Intro detection zone")]
        public Rectangle IntroDetectionZone { get; set; } = new Rectangle(-80, -64, 160, 128);

        /// <summary>
        /// Added to InitialPosition in full once the intro ramp factor reaches 1.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Where to move during the intro")]
        public Vector3 IntroMoveOffset { get; set; } = new Vector3(0.0f, 64.0f, 0.0f);

        /// <summary>
        /// Offset by the boss position. With the default, the target must overlap a 96 by 96 box
        /// centred on the boss.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Burst attack detection zone")]
        public Rectangle BurstDetectionZone { get; set; } = new Rectangle(-48, -48, 96, 96);

        /// <summary>
        /// The target must overlap the burst zone for this long without a break before BurstAntic
        /// starts.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Burst attack detection time")]
        public float BurstAttackStartTime { get; set; } = 1.0f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Burst attack cooldown before detection is allowed again.")]
        public float BurstAttackCooldown { get; set; } = 3.0f;

        /// <summary>
        /// Counts down only while the Burst animation is current. The burst ends when this has
        /// elapsed and that animation has also finished.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Burst attack duration.")]
        public float BurstAttackDuration { get; set; } = 3.0f;

        /// <summary>
        /// Replaces the body contact damage from the end of BurstAntic until the burst ends or Fly
        /// is exited.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Burst attack damage.")]
        public int BurstAttackDamage { get; set; } = 20;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Pushback from burst attack.")]
        public float BurstAttackPushback { get; set; } = 250.0f;

        /// <summary>
        /// Speed cap used instead of ChaseSpeed whenever _burstAttackTimer is positive, which
        /// includes the BurstAntic wind-up.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Class")]
        [Description("Speed for boss to chase during burst")]
        public Vector2 BurstChaseSpeed { get; set; } = new Vector2(18.0f, 9.0f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BurstAnticSound { get; set; } = new SoundID("FoeMictlanBattleCry");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Sounds")]
        [Description("")]
        public SoundID BurstSound { get; set; } = new SoundID("FoeBabaYagaLastFormThrowScythe");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Template)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("FoePopobawaShootFireball");

        public BossIntroTypes BossIntroType => BossIntroTypes.Warning;

        public LocID BossName { get; } = new LocID("bossMexico");

        /// <summary>
        /// The HUD stays hidden during the intro until the PlayWarning message has been received;
        /// it is shown in every other state.
        /// </summary>
        public bool IsHUDVisible => _introPlayWarning || !_fsm.IsInState((int)EnemyBossStates.Intro);
        public bool IsEndOfStageBoss => true;

        /// <summary>
        /// Counts down in Fly. When it goes below zero, the chase vector is recomputed and the
        /// timer is set back to RECOMPUTE_TARGET_DELAY.
        /// </summary>
        private float _recomputeTargetTimer;
        private float _turnTimer;
        /// <summary>
        /// The facing that a running Turn animation will apply when it completes.
        /// </summary>
        private bool _turnTargetFlip;

        /// <summary>
        /// Set once the target has entered IntroDetectionZone. It switches the intro from waiting
        /// to playing the intro animation and moving.
        /// </summary>
        private bool _introPlayerDetected;
        /// <summary>
        /// Burst timers: detection builds up overlap time, cooldown blocks detection after a burst,
        /// and attack is positive from BurstAntic until the burst ends.
        /// </summary>
        private float _burstDetectionTimer;
        private float _burstCooldownTimer;
        private float _burstAttackTimer;
        /// <summary>
        /// A second animator on the boss's animation set. It shows BurstTrails at the boss position
        /// and becomes the trail target while visible.
        /// </summary>
        private AnimatedObject2d _burstTrailAnimator = new AnimatedObject2d();
        /// <summary>
        /// Set in Reset to the first MicWeapon in the active scene and called from the intro, Hurt
        /// and dying code.
        /// </summary>
        private MicWeapon _weapon;

        /// <summary>
        /// A shuffled bag drawn from the back; it is refilled and reshuffled once it is empty.
        /// </summary>
        private List<SummonInfo> _summonOrder = new List<SummonInfo>();
        /// <summary>
        /// The types that have fewer than one live instance, rebuilt from _activeSummons by
        /// CalculateAllowedSummons.
        /// </summary>
        private HashSet<SummonInfo> _allowedSummons = new HashSet<SummonInfo>();
        /// <summary>
        /// Filled only by OnSummonFinished and emptied by Tick pruning or CleanupSpawnedAssets. A
        /// minion still inside its spawn effect is not listed yet.
        /// </summary>
        private List<Enemy> _activeSummons = new List<Enemy>();

        /// <summary>
        /// Lets StateSummon spawn exactly once per entry before it waits out the second delay.
        /// </summary>
        private bool _hasSummonedEnemy;
        private float _nextSummonTimer;

        public MicBoss()
        {
            // The trail keeps three snapshots taken 0.16 seconds apart.
            _trailEffect = new Effects.MotionTrail(trailSize: 3, interval: 0.16f, interpolationLevel: 1);
        }

        /// <summary>
        /// Creates one pooled object per summon type, which matches the one-per-type limit, and
        /// three spawn effects. The palette filter is created only outside the editor, so in the
        /// editor the trail has no filter.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if (!ContextManager.Singleton.EditorMode)
            {
                _paletteTrailFilter = new Effects.PaletteTrailFilter(GameContextManager.Singleton.PaletteFlashShader, SPOOKY_TRAIL_PALETTES);
            }

            foreach (SummonInfo summon in SUMMONS)
            {
                GameObjectPoolManager.Singleton.AddPool(summon.Path, 1);
            }

            GameObjectPoolManager.Singleton.AddPool(SPAWN_EFFECT_PATH, 3);

            // The boss is never pushed back, so its position comes only from its own displacement.
            _pushback.CanBePushedBack = false;
            _pushback.CanPushbackBeMirrored = false;

            // The trail animator shares the boss's animation set so it can play BurstTrails.
            _burstTrailAnimator.AnimationSetPath = this.AnimationSet;
            _burstTrailAnimator.Init();
        }

        public override void Uninit()
        {
            base.Uninit();

            _weapon = null;
        }

        protected override void AddStates()
        {
            base.AddStates();

            // Fly and Summon are registered right after the base states, in the order their enum
            // values follow.
            _fsm.AddState(new FSM.State(StateFly));
            _fsm.AddState(new FSM.State(StateSummon));
        }

        /// <summary>
        /// Rebuilds the runtime state: it finds the weapon, frees the body from tile and boundary
        /// collision so it can fly anywhere, resets the trail and burst data, and redraws the
        /// summon bag. Outside the editor it starts the Intro state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // FirstOrDefault gives null when no MicWeapon exists in the active scene.
            _weapon = Scene2d.Active.GetGameObjectsOfType<MicWeapon>().FirstOrDefault();

            _weaponDamageInfo.NullifyAttack();

            PlayAnimation("Introbegin");

            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.CollideWithTiles = PlayfieldFlag.None;
                BodyComponent.CollisionMask &= ~CollisionFlag.Tile;
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }

            _trailEffect.Target = Animator;
            _trailEffect.TextureID = 1;
            _trailEffect.Reset();
            // This is null in the editor, because Init builds the filter only outside it.
            _trailEffect.Filter = _paletteTrailFilter;
            // Following stays false until the first Tick has ticked the trail once, after which it
            // is set to true.
            _trailEffect.Following = false;

            _turnTimer = 0.0f;
            // Starting at the current facing means no Turn is triggered until the speed points the
            // other way.
            _turnTargetFlip = HorizontalFlipped;

            _burstDetectionTimer = 0.0f;
            _burstCooldownTimer = 0.0f;
            _burstAttackTimer = 0.0f;
            _burstTrailAnimator.Reset();
            _burstTrailAnimator.Visible = false;

            // Fly Init sets the full SummonInterval again, so this value matters only before Fly
            // is entered.
            _nextSummonTimer = 0.0f;

            CalculateSummonOrder();
            CalculateAllowedSummons();

            if (!GameContextManager.Singleton.EditorMode)
            {
                _fsm.SetState((int)EnemyBossStates.Intro);
            }
        }

        /// <summary>
        /// Reshuffles the bag so that the summon sequence follows the new BehaviorRandomizer seed.
        /// </summary>
        public override void SetNewRandomizersSeed(int seed)
        {
            base.SetNewRandomizersSeed(seed);

            CalculateSummonOrder();
        }

        /// <summary>
        /// Adds the random jitter to the boss X, clamps the result into the zone horizontally, and
        /// uses the zone's Y. Example: boss X 300 plus a jitter of 30 gives 330; with Left 200 and
        /// Right 320 the spawn X becomes 320.
        /// </summary>
        public Vector3 GetRandomSummonPosition(Rectangle summonZone)
        {
            return new Vector3(ParisMath.Clamp(Position.X + ParisMath.GetRandom(BehaviorRandomizer, -SUMMON_RANDOM_RANGE, SUMMON_RANDOM_RANGE), summonZone.Left, summonZone.Right), summonZone.Y, 0.0f);
        }

        /// <summary>
        /// Puts all three entries back and shuffles them, so each type is drawn once per cycle
        /// before the bag is refilled.
        /// </summary>
        private void CalculateSummonOrder()
        {
            _summonOrder.Clear();
            _summonOrder.AddRange(SUMMONS);

            _summonOrder.Shuffle(BehaviorRandomizer);
        }

        /// <summary>
        /// Counts live summons whose runtime type equals each entry's Class exactly. Example: with
        /// a Bird alive, Bird is left out and Spider and Wolf are allowed. With none alive, all
        /// three are allowed.
        /// </summary>
        private void CalculateAllowedSummons()
        {
            _allowedSummons.Clear();

            int maxInstancesPerType = 1;

            foreach (SummonInfo summon in SUMMONS)
            {
                int runningInstances = 0;
                foreach (Enemy enemy in _activeSummons)
                {
                    if (enemy.GetType() == summon.Class)
                    {
                        ++runningInstances;
                    }
                }

                if (runningInstances < maxInstancesPerType)
                {
                    _allowedSummons.Add(summon);
                }
            }
        }

        /// <summary>
        /// Each draw removes the entry from the bag, even when that type is not allowed. A
        /// disallowed draw retries up to retryAttempts more times, so the default allows four draws
        /// in all. If every draw is disallowed, nothing is spawned this time.
        /// </summary>
        private void SpawnNextSummon(int retryAttempts = 3)
        {
            if (_summonOrder.Count == 0)
            {
                CalculateSummonOrder();
            }

            SummonInfo summon = _summonOrder.PopBack();

            if (!_allowedSummons.Contains(summon))
            {
                if (retryAttempts > 0)
                {
                    SpawnNextSummon(retryAttempts - 1);
                }

                return;
            }

            Vector3 summonPosition = summon.PositionFrom(this);

            // The pooled object at SPAWN_EFFECT_PATH is cast to EnemySpawnFX. It is given the
            // minion path and a callback that runs once the minion has been created.
            EnemySpawnFX fx = (EnemySpawnFX)GameObjectPoolManager.Singleton.SpawnObject(SPAWN_EFFECT_PATH, summonPosition);
            fx.SpawnPath = summon.Path;
            fx.SpawnFinished = OnSummonFinished;
        }

        /// <summary>
        /// Turns the new minion to face the current target. Bird also needs ApplyFacingChange after
        /// its flip is set. The minion is counted toward the per-type limit only from this point.
        /// </summary>
        private void OnSummonFinished(Actor2d spawn, object spawnData)
        {
            _target = GetTarget();
            if (_target != null)
            {
                spawn.HorizontalFlipped = ParisMath.GetFlipToTarget(spawn.Position, _target.Position);
                if (spawn is Bird bird)
                {
                    bird.ApplyFacingChange();
                }
            }

            _activeSummons.Add((Enemy)spawn);
        }

        public override void Tick(float deltaTime)
        {
            // Walks the list backwards so RemoveAt does not skip the element that follows a
            // removed one.
            for (int i = _activeSummons.Count - 1; i >= 0; --i)
            {
                Enemy summon = _activeSummons[i];
                if (summon.IsDead || !summon.Active)
                {
                    _activeSummons.RemoveAt(i);
                    // A death brings the next summon forward. Example: with SummonInterval 4, a
                    // remaining time of 0.7 becomes 2, while 3 stays 3.
                    _nextSummonTimer = Math.Max(_nextSummonTimer, SummonInterval / 2.0f);
                }
            }

            // While the burst trail is showing, the motion trail records it instead of the body,
            // and it is kept on the boss position.
            if (_burstTrailAnimator.Visible)
            {
                _trailEffect.Target = _burstTrailAnimator;
                _burstTrailAnimator.SetPosition(Position);
                _burstTrailAnimator.Tick(deltaTime);
            }
            else
            {
                _trailEffect.Target = Animator;
            }

            _trailEffect.Tick(deltaTime);
            _trailEffect.Following = true;

            base.Tick(deltaTime);
        }

        public override void Render()
        {
            // The trail is drawn only when the body is drawn and only outside the editor, where
            // the filter exists.
            if (ShouldRenderAnimator && !ContextManager.Singleton.EditorMode)
            {
                _trailEffect.Render(TrailPriority.GetRenderPriority());
            }

            base.Render();
        }

        public override void RenderEditor()
        {
            base.RenderEditor();

            if (Selected)
            {
                // The summon zones are drawn unoffset because they are world rectangles. The two
                // detection zones are offset by the position, matching how the states test them.
                Renderer.Singleton.DrawRectangle(SummonZoneSpider, Color.Red);
                Renderer.Singleton.DrawRectangle(SummonZoneBird, Color.Green);
                Renderer.Singleton.DrawRectangle(SummonZoneWolf, Color.Blue);
                Renderer.Singleton.DrawRectangle(ParisMath.OffsetExt(IntroDetectionZone, Position2D), Color.DarkCyan);
                Renderer.Singleton.DrawRectangle(ParisMath.OffsetExt(BurstDetectionZone, Position2D), Color.Orange);
            }
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);

            // The weapon is woken only once, and _introPlayWarning also makes IsHUDVisible true
            // during the rest of the intro.
            if (messageName == "PlayWarning")
            {
                if (!_introPlayWarning)
                {
                    _weapon.Awaken();
                    _introPlayWarning = true;
                }
            }
            else if (messageName == "LockControls")
            {
                // CutsceneStart and CutsceneStop are sent to all objects, one when the intro locks
                // controls and the other when it ends.
                SendMessageAll(GameMessageType.CutsceneStart);
            }
        }

        /// <summary>
        /// Every Enemy in the scene except the boss and its weapon is killed or deactivated,
        /// depending on kill. All projectiles are deactivated and the summon list is emptied.
        /// </summary>
        protected override void CleanupSpawnedAssets(bool kill)
        {
            foreach (Enemy enemy in Scene2d.Active.GetGameObjectsOfType<Enemy>())
            {
                if (enemy != this && enemy != _weapon)
                {
                    if (kill)
                    {
                        enemy.Kill();
                    }
                    else
                    {
                        enemy.Active = false;
                    }
                }
            }

            foreach (Projectile projectile in Scene2d.Active.GetGameObjectsOfType<Projectile>())
            {
                projectile.Active = false;
            }

            _activeSummons.Clear();
        }

        /// <summary>
        /// The weapon reacts only when the base class reports that the hit was applied.
        /// </summary>
        public override bool Hurt(DamageInfo damageInfo)
        {
            bool hurt = base.Hurt(damageInfo);

            if (hurt)
            {
                _weapon.HandleBossHurtReaction();
            }

            return hurt;
        }

        /// <summary>
        /// Overridden with an empty body, so leaving the scene bounds triggers nothing for this
        /// boss.
        /// </summary>
        public override void OnMovedOutsideScene()
        {
            // Do nothing!
        }

        /// <summary>
        /// The weapon's awakening ends and Fly begins before CutsceneStop releases the controls
        /// locked at LockControls.
        /// </summary>
        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();

            _weapon.EndAwaken();
            _fsm.ChangeState((int)MicBossStates.Fly);

            SendMessageAll(GameMessageType.CutsceneStop);
        }

        /// <summary>
        /// Init makes the boss invulnerable, harmless and motionless. Update first waits for the
        /// on-screen target to touch IntroDetectionZone, then plays the intro while moving by
        /// IntroMoveOffset. Exit restores damage, movement and the camera.
        /// </summary>
        protected override void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                {
                    CanBeHurt = false;
                    _bodyDamageInfo.NullifyAttack();
                    BodyComponent.Displacement.Enabled = false;
                    _introPlayerDetected = false;

                    _localTimer = 0;

                    PlayAnimation("Introbegin");
                }
                break;

                case FSM.StateStep.Update:
                {
                    _target = GetTarget();

                    // Any music other than the boss music fades out over half a second while the
                    // intro runs.
                    if (AudioManager.Singleton.IsMusicPlaying && !GameInfo.Singleton.IsCurrentMusicPlaying(BossMusic))
                    {
                        AudioManager.Singleton.StopMusic(0.5f);
                    }

                    if (_introPlayerDetected)
                    {
                        if (Animator.CurrentAnimationName == "Intro" && Animator.Finished)
                        {
                            PlayAnimation("Idle");
                        }

                        // t stays 0 until _localTimer passes BOSS_DEATH_DISAPPEAR_DELAY, then
                        // reaches 1 two seconds later. With the default offset, t = 0.5 places the
                        // boss 32 units along Y from InitialPosition.
                        float t = ParisMath.Clamp((_localTimer - BOSS_DEATH_DISAPPEAR_DELAY) / 2, 0.0f, 1.0f);
                        Position = InitialPosition + IntroMoveOffset * t;

                        _localTimer += deltaTime;
                    }
                    else if (_target != null)
                    {
                        var targetBox = _target.BodyComponent.GetCollisionAtWorldPos();
                        var detectionBox = ParisMath.OffsetExt(IntroDetectionZone, Position);
                        // Detection requires the boss to be on screen as well as the overlap, so
                        // the intro cannot start off camera.
                        if (IsVisibleOnScreen && detectionBox.Intersects(targetBox))
                        {
                            PlayAnimation("Intro");

                            _introPlayerDetected = true;

                            _localTimer = 0;

                            Scene2d scene = Scene2d.Active;
                            var cam = scene.CurrentCamera;
                            if (cam != null)
                            {
                                cam.RestoreFollowSettings();

                                // Example: with the boss at Y 100, a target at Y 140 gives the
                                // offset (0, -40) and a target at Y 60 gives (0, 40). Within 32
                                // units either way, the restored settings are kept.
                                if (_target.Position.Y > Position.Y + 32)
                                {
                                    cam.FollowOffset = new Vector2(0.0f, -40.0f);
                                }
                                else if (_target.Position.Y < Position.Y - 32)
                                {
                                    cam.FollowOffset = new Vector2(0.0f, 40.0f);
                                }
                            }
                        }
                    }
                }
                break;

                case FSM.StateStep.Exit:
                {
                    BodyComponent.Displacement.Enabled = true;
                    CanBeHurt = true;
                    // Body damage, which Init nullified, is re-armed by setting AttackID and
                    // calling RefreshAttack.
                    _bodyDamageInfo.AttackID = int.MinValue;
                    _bodyDamageInfo.RefreshAttack();

                    Scene2d scene = Scene2d.Active;
                    var cam = scene.CurrentCamera;
                    if (cam != null)
                    {
                        cam.RestoreFollowSettings();
                        cam.FollowOffset = Vector2.Zero;
                        // Clears the intro offset and sets the follow acceleration to 120 for the
                        // fight.
                        cam.FollowAccel = 120.0f;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Chases the target with a throttled speed cap and builds up overlap time toward a burst.
        /// It also runs the Turn, BurstAntic and Burst animation sequence and starts Summon when
        /// its timer expires and no burst is pending.
        /// </summary>
        private void StateFly(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                {
                    // A zero cap holds the boss still until the first recompute. That happens on
                    // the first update, because the timer starts at 0 and drops below it.
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    BodyComponent.Displacement.Acceleration = new Vector3(ChaseAccel.X, ChaseAccel.Y, 0.0f);

                    _recomputeTargetTimer = 0;
                    _nextSummonTimer = SummonInterval;

                    _burstDetectionTimer = 0.0f;
                    _burstAttackTimer = 0.0f;

                    PlayAnimation("Idle");
                }
                break;

                case FSM.StateStep.Update:
                {
                    _recomputeTargetTimer -= deltaTime;

                    _target = GetTarget();
                    if (_target != null)
                    {
                        if (_recomputeTargetTimer < 0)
                        {
                            Vector3 toTarget = _target.Position - Position;
                            // The zero check avoids normalising a zero vector when the boss sits
                            // exactly on the target.
                            Vector3 chaseDirection = toTarget != Vector3.Zero ? Vector3.Normalize(toTarget) : Vector3.Zero;
                            // _burstAttackTimer is positive only while a burst is counting down,
                            // so the slower BurstChaseSpeed is used then and the faster
                            // ChaseSpeed applies otherwise.
                            if (_burstAttackTimer > 0.0f)
                            {
                                BodyComponent.Displacement.MaxSpeed = new Vector3(BurstChaseSpeed.X, BurstChaseSpeed.Y, 0.0f) * chaseDirection;
                            }
                            else
                            {
                                BodyComponent.Displacement.MaxSpeed = new Vector3(ChaseSpeed.X, ChaseSpeed.Y, 0.0f) * chaseDirection;
                            }

                            _recomputeTargetTimer = RECOMPUTE_TARGET_DELAY;
                        }

                        var targetBox = _target.BodyComponent.GetCollisionAtWorldPos();
                        var detectionBox = ParisMath.OffsetExt(BurstDetectionZone, Position);
                        // The cooldown only counts down while a target exists, and overlap time
                        // builds up only after the cooldown has expired. Leaving the zone resets
                        // the overlap time to zero.
                        _burstCooldownTimer -= deltaTime;
                        if (_burstCooldownTimer <= 0 && detectionBox.Intersects(targetBox))
                        {
                            _burstDetectionTimer += deltaTime;
                            // With the defaults, the target must stay within the 96 by 96 box for
                            // one second. A new burst cannot start while one is pending or while
                            // either burst animation is playing.
                            if (_burstDetectionTimer >= BurstAttackStartTime && _burstAttackTimer <= 0.0f && Animator.CurrentAnimationName != "BurstAntic" && Animator.CurrentAnimationName != "Burst")
                            {
                                PlayAnimation("BurstAntic");
                                _burstDetectionTimer = 0.0f;

                                _burstAttackTimer = BurstAttackDuration;

                                AudioManager.Singleton.PlaySound(BurstAnticSound);

                                _recomputeTargetTimer = RECOMPUTE_TARGET_DELAY;
                                // Zeroing the cap halts the boss until the recompute 0.1 seconds
                                // later applies the slower BurstChaseSpeed.
                                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                            }
                        }
                        else
                        {
                            _burstDetectionTimer = 0.0f;
                        }
                    }

                    // A turn is considered only from Idle. Moving left means the boss should face
                    // flipped.
                    if (BodyComponent.Displacement.Speed.X != 0 && Animator.CurrentAnimationName == "Idle")
                    {
                        _turnTargetFlip = BodyComponent.Displacement.Speed.X < 0.0f;

                        if (HorizontalFlipped != _turnTargetFlip)
                        {
                            PlayAnimation("Turn");
                            _turnTimer = TURN_DELAY;
                        }
                    }

                    _turnTimer -= deltaTime;
                    // The new facing is applied only once the Turn animation has finished and
                    // TURN_DELAY has passed.
                    if (Animator.CurrentAnimationName == "Turn" && Animator.Finished && _turnTimer <= 0.0f)
                    {
                        HorizontalFlipped = _turnTargetFlip;
                        PlayAnimation("Idle");
                    }

                    if (Animator.CurrentAnimationName == "BurstAntic")
                    {
                        // During the wind-up and the burst, the facing follows the movement
                        // directly instead of going through Turn.
                        HorizontalFlipped = BodyComponent.Displacement.Speed.X < 0.0f;

                        if (Animator.Finished)
                        {
                            _burstTrailAnimator.CurrentAnimationName = "BurstTrails";
                            _burstTrailAnimator.Visible = true;
                            _burstTrailAnimator.Replay();

                            PlayAnimation("Burst");

                            AudioManager.Singleton.PlaySound(BurstSound);

                            // Burst damage and pushback apply from the moment Burst starts.
                            _bodyDamageInfo.Damage = BurstAttackDamage;
                            _bodyDamageInfo.PushbackImpulse = BurstAttackPushback;
                        }

                    }
                    else if (Animator.CurrentAnimationName == "Burst")
                    {
                        _burstAttackTimer -= deltaTime;

                        HorizontalFlipped = BodyComponent.Displacement.Speed.X < 0.0f;

                        // Restores normal damage, starts the cooldown and hides the trail. The
                        // zero cap stops the boss until the next recompute.
                        if (_burstAttackTimer <= 0 && Animator.Finished)
                        {
                            _bodyDamageInfo.Damage = BodyDamage;
                            _bodyDamageInfo.PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;

                            _burstCooldownTimer = BurstAttackCooldown;
                            _burstTrailAnimator.Visible = false;

                            BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                            BodyComponent.Displacement.Acceleration = new Vector3(ChaseAccel.X, ChaseAccel.Y, 0.0f);

                            PlayAnimation("Idle");
                        }
                    }

                    _nextSummonTimer -= deltaTime;
                    // No summon happens while a burst is pending. If every type already has a live
                    // instance, the timer restarts at a full SummonInterval.
                    if (_nextSummonTimer <= 0 && _burstAttackTimer <= 0.0f)
                    {
                        CalculateAllowedSummons();
                        if (_allowedSummons.Count > 0)
                        {
                            _fsm.ChangeState((int)MicBossStates.Summon);
                        }
                        else
                        {
                            _nextSummonTimer = SummonInterval;
                        }
                    }
                }
                break;

                case FSM.StateStep.Exit:
                {
                    // Clears the burst visuals and damage in case the state is left while a burst
                    // is active.
                    _burstTrailAnimator.Visible = false;

                    _bodyDamageInfo.Damage = BodyDamage;
                    _bodyDamageInfo.PushbackImpulse = GameSettings.Singleton.DefaultPushbackImpulse;
                }
                break;
            }
        }

        /// <summary>
        /// Stops all motion, waits SUMMON_ANIM_CHARGE_DURATION, spawns one minion, waits the same
        /// time again, and then returns to Fly, which takes about one second in total. Fly Init
        /// restores the acceleration zeroed here.
        /// </summary>
        private void StateSummon(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                {
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;

                    _localTimer = SUMMON_ANIM_CHARGE_DURATION;

                    _hasSummonedEnemy = false;

                    PlayAnimation("Summon");
                }
                break;

                case FSM.StateStep.Update:
                {
                    _localTimer -= deltaTime;

                    if (_localTimer <= 0)
                    {
                        if (!_hasSummonedEnemy)
                        {
                            SpawnNextSummon();
                            _hasSummonedEnemy = true;
                            _localTimer = SUMMON_ANIM_CHARGE_DURATION;
                        }
                        else
                        {
                            _fsm.ChangeState((int)MicBossStates.Fly);
                        }
                    }
                }
                break;
            }
        }

        /// <summary>
        /// The base dying logic runs first, and the weapon is killed once when dying begins.
        /// </summary>
        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDying(stateStep, deltaTime);

            switch (stateStep)
            {
                case FSM.StateStep.Init:
                {
                    _weapon.Kill();
                }
                break;
            }
        }
    }
}
