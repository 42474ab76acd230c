using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Messaging;
using Paris.Engine.Scene;
using Paris.Game.Data;
using Paris.Game.HUD;
using Paris.Game.Recorder;
using Paris.Game.System;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
    /// <summary>
    /// Base of the bosses: an intro state that the HUD's boss warning ends, the boss music, and a
    /// death that blinks and explodes before the boss is gone (and, at the end of a stage, drops
    /// the stage-end weapon and checks the boss achievements).
    /// </summary>
    public class EnemyBoss : Enemy
    {
        protected enum EnemyBossStates
        {
            Intro = EnemyStates.Count,
            Count
        }

        protected const string BOSS_DEATH_FX = "FX\\BossDeathFX";
        /// <summary>Time after the death explosion before the boss starts blinking.</summary>
        protected const float BOSS_DEATH_BLINK_DELAY = 1f;
        /// <summary>Half period of the death blink.</summary>
        protected const float BOSS_DEATH_BLINK_INTERVAL = 0.05f;
        /// <summary>Time after the death explosion when the boss disappears.</summary>
        protected const float BOSS_DEATH_DISAPPEAR_DELAY = 2f;
        private const float SMALL_EXPLOSION_INTERVAL = 0.25f;
        private const string INTRO_ANIMATION = "Intro";

        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        protected bool _introPlayWarning;
        protected bool _bossDeathFXStarted;
        protected float _bossDeathFXTimer;

        private bool _fightStarted;
        private float _fightTimer;
        private bool _hitOnlyByFists;
        private float _smallExplosionTimer;
        private Vector3 _introHeldAcceleration;
        private Vector3 _introHeldMaxSpeed;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PropertyEditor)]
        [Category("Boss"), Description("Time the small explosions go on once the boss is defeated")]
        public float DeathFXDuration { get; set; } = 1f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.CoreEngine)]
        [Category("Sounds"), Description("Played when the boss is defeated")]
        public SoundID DyingSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.CoreEngine)]
        [Category("Sounds"), Description("Played with the death explosion")]
        public SoundID ExplosionSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.CoreEngine)]
        [Category("Sounds"), Description("Played while the boss is dying")]
        public SoundID SmallExplosionSound { get; set; } = new SoundID();

        /// <summary>For IBoss: the boss is defeated and its dying sequence is over.</summary>
        public bool IsDeathComplete
        {
            get { return IsDead && !_fsm.IsInState((byte)CharacterStates.Dying) && _fsm.NextState != (byte)CharacterStates.Dying; }
        }

        /// <summary>Bosses with their own intro animations leave the animation to the sub-class.</summary>
        protected virtual bool HasCustonIntroAnimations
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the end-of-cutscene message now ends this boss's intro. A boss whose intro ends manually
        /// ends it itself: the HUD's warning end does not cut its appearance short.
        /// </summary>
        protected virtual bool ShouldProcessBossIntroEnd
        {
            get { return _fsm.IsInState((byte)EnemyBossStates.Intro) && !(this is IBoss boss && (boss.BossIntroType == BossIntroTypes.WarningManualEnd || boss.BossIntroType == BossIntroTypes.NoWarningManualEnd)); }
        }

        protected virtual string BossMusic
        {
            get { return "Panzer_Boss"; }
        }

        protected virtual Vector3 BossDeathPosition
        {
            get
            {
                Vector2 pos = default(Vector2);
                if (!Animator.TryGetAnchorPointByName("DeathFXPosition", ref pos))
                {
                    pos = Position2D + new Vector2(0, -Animator.GetCurrentFrameRect().Height / 2);
                }
                return new Vector3(pos, 0f);
            }
        }

        /// <summary>Whether the death explosion waits for the death animation to finish.</summary>
        protected virtual bool BossDeathWaitOnAnimBeforeFX
        {
            get { return false; }
        }

        private bool IsEndOfStage
        {
            get { return this is IBoss boss && boss.IsEndOfStageBoss; }
        }

        public override void Init()
        {
            base.Init();
            GameObjectPoolManager.Singleton.AddPool(BOSS_DEATH_FX, 1);
        }

        public override void Reset()
        {
            _introPlayWarning = false;
            _bossDeathFXStarted = false;
            _bossDeathFXTimer = 0f;
            _fightStarted = false;
            _fightTimer = 0f;
            _hitOnlyByFists = true;
            base.Reset();
        }

        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateIntro));
        }

        protected override void AddMessageLinks()
        {
            base.AddMessageLinks();
            LinkMessage((int)GameMessageType.CutsceneStop);
            LinkMessage((int)GameMessageType.BossIntroEnd);
            LinkMessage((int)GameMessageType.BossDeath);
        }

        public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
        {
            base.ProcessMessage(sender, messageType, param);
            // The HUD ends a warning with BossIntroEnd and a gauge fill with CutsceneStop, for the boss
            // whose HUD it shows; a boss with a manual end sends BossIntroEnd itself. The first one in
            // the boss's own scene, the one played, starts the fight.
            if ((messageType == (int)GameMessageType.CutsceneStop || messageType == (int)GameMessageType.BossIntroEnd)
                && !_fightStarted && !IsDead && ShouldProcessBossIntroEnd && Scene == Scene2d.Active
                && (sender == this || !(this is IBoss boss) || boss.IsHUDVisible))
            {
                OnIntroEnd();
            }
            // Every boss tells of its own death, whichever dying state sends it.
            if (messageType == (int)GameMessageType.BossDeath && sender == this)
            {
                _log.Info("Boss defeated: {0}", Name);
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            if (_fightStarted && !IsDead)
            {
                _fightTimer += deltaTime;
            }
        }

        public override bool Hurt(DamageInfo damageInfo)
        {
            int hpBefore = HP;
            bool hurt = base.Hurt(damageInfo);
            // In a tournament the HP a boss loses counts to the score.
            if (hurt && GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
            {
                TournamentManager.Singleton.OnBossHit(hpBefore - HP);
            }
            DamageInfoEx damageInfoEx = damageInfo as DamageInfoEx;
            if (hurt && damageInfoEx != null && damageInfoEx.Owner is Player && damageInfoEx.DamageType != WeaponType.Punch)
            {
                _hitOnlyByFists = false;
            }
            return hurt;
        }

        /// <summary>The intro is over: the fight starts with the boss music.</summary>
        protected virtual void OnIntroEnd()
        {
            _introPlayWarning = true;
            _fightStarted = true;
            _fightTimer = 0f;
            _log.Info("Boss fight started: {0}", Name);
            GameInfo.Singleton.PlayMusic(BossMusic);
            SendMessageAll((int)GameMessageType.BossIntroEnd, null);
        }

        /// <summary>Removes what the boss spawned (projectiles, minions); kill makes them die.</summary>
        protected virtual void CleanupSpawnedAssets(bool kill)
        {
        }

        /// <summary>
        /// Achievements for defeating an end-of-stage boss: in under the BlinkOfAnEye time, and
        /// with fists only (Pugilist). Replays decide nothing.
        /// </summary>
        protected void CheckEndOfStageBossDeathAchievements()
        {
            if (RecorderManager.Singleton.HasAuthority || !IsEndOfStage)
            {
                return;
            }

            if (_fightStarted)
            {
                AchievementData.UnlockOnRequirement(AchievementID.BlinkOfAnEye, (int)_fightTimer);
            }
            if (_hitOnlyByFists)
            {
                AchievementData.Unlock(AchievementID.Pugilist);
            }
        }

        protected virtual void StateIntro(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    _introPlayWarning = false;
                    // The boss waits where it is placed for its fight (on a platform, or clinging to
                    // a wall or ceiling), whether or not it collides with the ground; its own
                    // acceleration and target speed are given back when the intro ends.
                    if (BodyComponent != null)
                    {
                        _introHeldAcceleration = BodyComponent.Displacement.Acceleration;
                        _introHeldMaxSpeed = BodyComponent.Displacement.MaxSpeed;
                        BodyComponent.Displacement.ResetSpeed();
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    }
                    if (!HasCustonIntroAnimations)
                    {
                        PlayAnimation(Animator.HasAnimationByName(INTRO_ANIMATION) ? INTRO_ANIMATION : GetIdleAnimName());
                    }
                    break;

                case StateTick:
                    // Other music fades out while the boss waits for its fight.
                    if (AudioManager.Singleton.IsMusicPlaying && !GameInfo.Singleton.IsCurrentMusicPlaying(BossMusic))
                    {
                        AudioManager.Singleton.StopMusic(0.5f);
                    }

                    // Without an intro of its own, the boss raises the warning once it is seen and
                    // its intro animation (if any) is over.
                    if (!HasCustonIntroAnimations && !_introPlayWarning && IsVisibleOnScreen)
                    {
                        bool inIntroAnimation = Animator.CurrentAnimationName == INTRO_ANIMATION;
                        if (!inIntroAnimation || Animator.Finished)
                        {
                            _introPlayWarning = true;
                            if (inIntroAnimation)
                            {
                                PlayAnimation(GetIdleAnimName());
                            }
                        }
                    }
                    break;

                case StateEnd:
                    if (BodyComponent != null)
                    {
                        BodyComponent.Displacement.Acceleration = _introHeldAcceleration;
                        BodyComponent.Displacement.MaxSpeed = _introHeldMaxSpeed;
                    }
                    break;
            }
        }

        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    base.StateDying(stateStep, deltaTime);
                    CleanupSpawnedAssets(true);
                    AudioManager.Singleton.PlaySound(DyingSound);
                    _bossDeathFXStarted = false;
                    _bossDeathFXTimer = 0f;
                    _smallExplosionTimer = 0f;
                    if (IsEndOfStage)
                    {
                        AudioManager.Singleton.StopMusic(0.5f);
                        CheckEndOfStageBossDeathAchievements();
                    }
                    SendMessageAll((int)GameMessageType.BossDeath, null);
                    break;

                case StateTick:
                    // Unlike a plain enemy's single tick, a boss's dying lasts its death effect.
                    if (!_bossDeathFXStarted)
                    {
                        if (BossDeathWaitOnAnimBeforeFX && !Animator.Finished)
                        {
                            break;
                        }
                        GameObjectPoolManager.Singleton.SpawnObject(BOSS_DEATH_FX, BossDeathPosition, true, true);
                        AudioManager.Singleton.PlaySound(ExplosionSound);
                        StartHurtPaletteFlash();
                        _bossDeathFXStarted = true;
                    }

                    _bossDeathFXTimer += deltaTime;

                    if (_bossDeathFXTimer < DeathFXDuration)
                    {
                        _smallExplosionTimer -= deltaTime;
                        if (_smallExplosionTimer <= 0f)
                        {
                            AudioManager.Singleton.PlaySound(SmallExplosionSound);
                            _smallExplosionTimer = SMALL_EXPLOSION_INTERVAL;
                        }
                    }

                    if (_bossDeathFXTimer >= Math.Max(BOSS_DEATH_DISAPPEAR_DELAY, DeathFXDuration))
                    {
                        MasterVisibility = false;
                        if (IsEndOfStage)
                        {
                            DropWeapon();
                        }
                        _fsm.ChangeState((byte)CharacterStates.Dead);
                    }
                    else if (_bossDeathFXTimer >= BOSS_DEATH_BLINK_DELAY)
                    {
                        MasterVisibility = (_bossDeathFXTimer - BOSS_DEATH_BLINK_DELAY) % (BOSS_DEATH_BLINK_INTERVAL * 2f) < BOSS_DEATH_BLINK_INTERVAL;
                    }
                    break;

                case StateEnd:
                    base.StateDying(stateStep, deltaTime);
                    MasterVisibility = true;
                    break;
            }
        }
    }
}
