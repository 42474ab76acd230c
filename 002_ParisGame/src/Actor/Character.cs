using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Combat;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Messaging;
using Paris.Game.Effects;
using Paris.Game.Recorder;
using Paris.Game.System;
using Paris.System.FSM;

namespace Paris.Game.Actor
{
    /// <summary>
    /// An actor with hit points: it takes hits (or blocks them on a shield box), is pushed back,
    /// blinks while invulnerable, can flash its palette, and goes Idle -> Dying -> Dead. Base of
    /// Player, Enemy and Breakable.
    /// </summary>
    public class Character : Actor2d, IHealthStat
    {
        /// <summary>
        /// The states every character has, added first; sub-classes number theirs from Count.
        /// </summary>
        public enum CharacterStates
        {
            Idle,
            Dying,
            Dead,
            Count
        }

        /// <summary>
        /// Hit points kept on the character itself, until a sub-class points the damage taker
        /// elsewhere (e.g. the player status).
        /// </summary>
        private class CharacterHealthStat : IHealthStat
        {
            public int HP { get; set; }
            public int MinHP { get; set; }
            public int MaxHP { get; set; }
        }

        /// <summary>What the GameGoblin Scale and Rotate codes do to the character's sprites.</summary>
        protected struct GameGoblinData
        {
            public float Scale;
            /// <summary>Radians a second the sprites turn.</summary>
            public float RotationSpeed;
        }

        /// <summary>Attack boxes of this name are the body's contact damage (the others, the weapon's).</summary>
        public const string ATTACK_BOX_NAME_BODY = "Body";

        /// <summary>Vulnerability boxes of these names block the attacks that touch them.</summary>
        public const string VULNERABILITY_BOX_NAME_SHIELD = "Shield";
        public const string VULNERABILITY_BOX_NAME_BODYSHIELD = "BodyShield";

        protected const FSM.StateStep StateStart = FSM.StateStep.Enter;
        protected const FSM.StateStep StateTick = FSM.StateStep.Tick;
        protected const FSM.StateStep StateEnd = FSM.StateStep.Exit;

        private const float INVULNERABILITY_BLINK_INTERVAL = 0.05f;

        private static readonly NLog.Logger _log = NLog.LogManager.GetCurrentClassLogger();

        private readonly CharacterHealthStat _ownHealthStat = new CharacterHealthStat();
        private bool _repulseDownStab;
        private Vector3 _hitSpeed;
        private float _hitTimer;
        private float _hitDuration;
        private float _blinkTimer;
        private bool _wasInvulnerable;
        private int _recordedHP;
        // The attacks (by AttackID) that have hit since the last reset or invulnerability.
        private readonly HashSet<int> _processedAttacks = new HashSet<int>();

        protected DamageTaker _damageTaker;
        protected PushbackEx _pushback = new PushbackEx();
        protected PaletteFlashFX _paletteFlashFX = new PaletteFlashFX();
        protected DamageInfoEx _weaponDamageInfo;
        protected float _hurtDuration;
        protected bool _playDeathSound = true;
        protected GameObject2d _lastBlockedAttacker;
        protected GameGoblinData _ggData = new GameGoblinData { Scale = 1f };

        public Character()
        {
            _damageTaker = new DamageTaker(_ownHealthStat);
            _pushback.Owner = this;
        }

        #region properties

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class"), Description("Hit points at reset")]
        public int MaxHP
        {
            get { return _damageTaker.HealthStat.MaxHP; }
            set { _damageTaker.HealthStat.MaxHP = value; }
        }

        public int HP
        {
            get { return _damageTaker.HealthStat.HP; }
            set { _damageTaker.HealthStat.HP = value; }
        }

        /// <summary>Hits never take HP below this (0 unless a boss phase holds it higher).</summary>
        public int MinHP
        {
            get { return _damageTaker.HealthStat.MinHP; }
            set { _damageTaker.HealthStat.MinHP = value; }
        }

        public float HPRatio
        {
            get { return MaxHP > 0 ? (float)HP / MaxHP : 0f; }
        }

        public bool IsDead
        {
            get { return HP <= 0; }
        }

        public bool IsInStateDead
        {
            get { return _fsm.IsInState((byte)CharacterStates.Dead); }
        }

        public bool IsInStateDyingOrDead
        {
            get { return _fsm.IsInState((byte)CharacterStates.Dying) || _fsm.IsInState((byte)CharacterStates.Dead); }
        }

        public bool CanBeHurt
        {
            get { return _damageTaker.CanBeHurt; }
            set { _damageTaker.CanBeHurt = value; }
        }

        public bool IsInvulnerable
        {
            get { return _damageTaker.IsInvulnerable; }
        }

        /// <summary>While false, the character's attack boxes deal no damage.</summary>
        public bool CanDoDamage { get; set; } = true;

        /// <summary>Enemies stand still while the freeze cheat is on.</summary>
        public bool IsFrozen
        {
            get { return !(this is Player) && CheatManager.Singleton.IsActive((int)GameCheats.EnemiesFreeze); }
        }

        /// <summary>A recorder playing back a run decides deaths; the live game does otherwise.</summary>
        public bool HasAuthorityOnDamage
        {
            get { return !RecorderManager.Singleton.HasAuthority; }
        }

        /// <summary>Set while the invulnerability blink hides the sprite.</summary>
        public bool InvisibleFromBlinking { get; set; }

        /// <summary>Seconds since the body last stood on something (0 while it stands).</summary>
        public float TimeOffGround
        {
            get { return _timeOffGround; }
        }

        public PaletteFlashFX PaletteFlashEffect
        {
            get { return _paletteFlashFX; }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Sounds"), Description("Played when an attack is blocked")]
        public SoundID BlockSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Sounds"), Description("One of these is played on death")]
        public List<SoundItem> DeathSound { get; set; } = new List<SoundItem>();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Animations"), Description("Palette used at reset")]
        public AnimationTextureID DefaultPalette { get; set; } = new AnimationTextureID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Sounds"), Description("Played when hurt")]
        public SoundID HurtSound { get; set; } = new SoundID();

        /// <summary>A paladin's down stab on this character bounces him away instead of up.</summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Build)]
        [Category("Class"), Description("Down stabs are repulsed")]
        public virtual bool RepulseDownStab
        {
            get { return _repulseDownStab; }
            set { _repulseDownStab = value; }
        }

        public virtual bool CanDeflectProjectiles
        {
            get { return false; }
        }

        /// <summary>Whether the sprite is hidden once dead.</summary>
        public virtual bool DisapearOnDeath
        {
            get { return true; }
        }

        /// <summary>The GameGoblin scale and rotate codes leave these characters as they are.</summary>
        public virtual bool IgnoreGameGoblinScaleAndRotate
        {
            get { return false; }
        }

        /// <summary>Whether a pushback from above or below is turned into a sideways one.</summary>
        protected virtual bool AllowRedirectingVerticalPushback
        {
            get { return false; }
        }

        public override bool ShouldRenderAnimator
        {
            get { return base.ShouldRenderAnimator && !InvisibleFromBlinking; }
        }

        #endregion

        #region life cycle

        public override void Init()
        {
            base.Init();
            DefaultPalette.Source = Animator;
            _paletteFlashFX.Init();
        }

        public override void Uninit()
        {
            base.Uninit();
            _paletteFlashFX.Uninit();
        }

        public override void Reset()
        {
            base.Reset();

            _damageTaker.ResetDamageTaker();
            if (_damageTaker.HealthStat == _ownHealthStat)
            {
                _ownHealthStat.HP = _ownHealthStat.MaxHP;
            }

            CanDoDamage = true;
            _playDeathSound = true;
            _lastBlockedAttacker = null;
            _processedAttacks.Clear();
            _hurtDuration = 0f;
            InvisibleFromBlinking = false;
            _wasInvulnerable = false;
            _paletteFlashFX.Reset();
            _pushback.ResetMirroredPushback();
            StopHit();

            if (Animator != null && !DefaultPalette.IsEmpty)
            {
                Animator.CurrentAnimationTextureID = DefaultPalette.GetTextureID();
            }

            _ggData.Scale = 1f;
            _ggData.RotationSpeed = 0f;
            if (!IgnoreGameGoblinScaleAndRotate)
            {
                float scale = 1f;
                if (GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.Scale, ref scale) && scale > 0f)
                {
                    _ggData.Scale = scale;
                }
                GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.Rotate, ref _ggData.RotationSpeed);
            }

            if (Animator != null)
            {
                float animSpeed = 1f;
                if (GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.CharacterAnimSpeed, ref animSpeed) && animSpeed > 0f)
                {
                    Animator.PlaySpeed = animSpeed;
                }
                if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.CharacterBlack))
                {
                    Animator.AnimColor = Color.Black;
                }
            }
        }

        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateIdle));
            _fsm.AddState(new FSM.State(StateDying));
            _fsm.AddState(new FSM.State(StateDead));
        }

        public override void Tick(float deltaTime)
        {
            if (!IgnoreGameGoblinScaleAndRotate && Animator != null)
            {
                Animator.Rotation += _ggData.RotationSpeed * deltaTime;
                Animator.Scale = _ggData.Scale;
            }

            base.Tick(deltaTime);

            _damageTaker.Tick(deltaTime);
            _paletteFlashFX.Tick(deltaTime);

            // Invulnerable characters blink; the sprite comes back when it ends.
            if (_damageTaker.IsInvulnerable)
            {
                _blinkTimer += deltaTime;
                InvisibleFromBlinking = _blinkTimer % (INVULNERABILITY_BLINK_INTERVAL * 2f) < INVULNERABILITY_BLINK_INTERVAL;
                _wasInvulnerable = true;
            }
            else if (_wasInvulnerable)
            {
                // Once invulnerability is over, the same attacks (a body's contact) hurt again.
                _processedAttacks.Clear();
                _blinkTimer = 0f;
                InvisibleFromBlinking = false;
                _wasInvulnerable = false;
            }
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            // The body has moved by now: keep the time off the ground up to date.
            UpdateGroundDetection(deltaTime);
        }

        public override void Render()
        {
            base.Render();
            if (ShouldRenderAnimator)
            {
                _paletteFlashFX.Render(Animator, 1, GetRenderPriority());
            }
        }

        /// <summary>The current attack box of that name (world space), or an empty one.</summary>
        public Rectangle GetAttackBox(string name)
        {
            int count = GetAttackBoxCount();
            for (int i = 0; i < count; ++i)
            {
                if (GetAttackBoxName(i) == name)
                {
                    return GetAttackBox(i);
                }
            }
            return Rectangle.Empty;
        }

        /// <summary>Height of the character's body.</summary>
        public float GetHeight()
        {
            return CollisionBox.Height;
        }

        /// <summary>Takes the character out of play; a pooled one is then free for the next spawn.</summary>
        public void Unspawn()
        {
            Active = false;
            _log.Debug("{0} unspawned", Name);
        }

        /// <summary>The recorder sets the HP it recorded; a recorded death (the recorded HP falling to 0) starts the death here.</summary>
        public void SetHPAuthorative(int hp)
        {
            bool dies = _recordedHP > 0 && hp <= 0;
            HP = _recordedHP = hp;
            if (dies && !IsInStateDyingOrDead)
            {
                _fsm.ChangeState((byte)CharacterStates.Dying);
            }
        }

        #endregion

        #region damage

        public override DamageInfo GetAttackBoxDamageInfo(int index)
        {
            if (!CanDoDamage || IsDead || IsInStateDyingOrDead)
            {
                return null;
            }
            return _weaponDamageInfo;
        }

        /// <summary>
        /// One of the attacker's boxes touched one of ours: the hit is ignored, blocked (on a shield
        /// box or by the character's own rule), evaded (not hurtable now) or taken.
        /// </summary>
        public override AttackResult ApplyAttack(GameObject2d attacker, int attackBoxIndex, DamageInfo dmg, int vulnerabilityBoxIndex = 0)
        {
            Rectangle overlap = Rectangle.Empty;
            if (attacker != null)
            {
                overlap = Rectangle.Intersect(GetVulnerabilityBox(vulnerabilityBoxIndex), attacker.GetAttackBox(attackBoxIndex));
            }
            GameObject2d source = attacker ?? (dmg != null ? dmg.Owner : null);
            return TakeAttack(dmg, source != null ? source.Position : Position, vulnerabilityBoxIndex, overlap);
        }

        /// <summary>An attack that reaches the character without boxes (beams, lightning, lava): never blocked.</summary>
        public AttackResult ApplyAttackDirect(Vector3 sourcePosition, DamageInfo dmg)
        {
            return TakeAttack(dmg, sourcePosition, -1, Rectangle.Empty);
        }

        private AttackResult TakeAttack(DamageInfo dmg, Vector3 sourcePosition, int vulnerabilityBoxIndex, Rectangle overlap)
        {
            if (dmg == null || IsDead || IsInStateDyingOrDead || ShouldIgnoreAttack(dmg))
            {
                return AttackResult.Unaffected;
            }

            DamageInfoEx info = dmg as DamageInfoEx;

            AttackResultEx result = new AttackResultEx(info);
            result.Victim = this;
            result.Overlap = overlap;

            if (info != null && vulnerabilityBoxIndex >= 0 && IsBlocking(info, vulnerabilityBoxIndex))
            {
                AddHitToProcessed(dmg.AttackID);
                result.Result = AttackResult.Outcome.Clash;
                OnAttackBlock(info, result);
                StartBlockedHit(info, result);
                return result;
            }

            if (!CanBeHurt || IsInvulnerable || dmg.Damage > 0f && !Hurt(dmg))
            {
                result.Result = AttackResult.Outcome.Evaded;
                return result;
            }

            // Only a hit taken (or blocked) is remembered: one refused (an invincible player) hurts later. One that does
            // no damage is no hurt but a touch (Beelzebub's steal reads it as a hit): it starts no hit reaction, nor the
            // invulnerability whose end would forget it, so it is remembered while it keeps touching.
            result.Result = AttackResult.Outcome.Hit;
            if (dmg.Damage > 0f)
            {
                AddHitToProcessed(dmg.AttackID);
                StartHit(info, GetHitNormal(sourcePosition));
            }
            else
            {
                base.AddHitToProcessed(dmg.AttackID);
            }
            return result;
        }

        /// <summary>An attack is ignored when it is the character's own or has already hit it.</summary>
        protected override bool ShouldIgnoreAttack(DamageInfo dmg)
        {
            return dmg == null || dmg.Owner == this || _processedAttacks.Contains(dmg.AttackID) || base.ShouldIgnoreAttack(dmg);
        }

        /// <summary>Remembers that an attack has hit, until the next reset or the end of invulnerability.</summary>
        protected new void AddHitToProcessed(int attackID)
        {
            _processedAttacks.Add(attackID);
        }

        /// <summary>Blocked on a shield box, or by the character's own rule.</summary>
        private bool IsBlocking(DamageInfoEx info, int vulnerabilityBoxIndex)
        {
            if (!info.CanBeBlocked)
            {
                return false;
            }

            string boxName = GetVulnerabilityBoxName(vulnerabilityBoxIndex);
            if (!info.TreatShieldAsVulnerability
                && (boxName == VULNERABILITY_BOX_NAME_SHIELD || boxName == VULNERABILITY_BOX_NAME_BODYSHIELD))
            {
                return true;
            }

            return !info.IgnoresSpecialBlock && ProcessSpecialBlock(info);
        }

        /// <summary>Extra blocking rule of a character (a shield up, a hard shell...).</summary>
        protected virtual bool ProcessSpecialBlock(DamageInfoEx damageInfoEx)
        {
            return false;
        }

        public virtual void OnAttackBlock(DamageInfoEx attackInfo, AttackResult attackResult)
        {
            _lastBlockedAttacker = attackInfo.Owner;
            if (!attackInfo.WasBlockedBy.Contains(this))
            {
                attackInfo.WasBlockedBy.Add(this);
            }
            AudioManager.Singleton.PlaySound(BlockSound);
        }

        /// <summary>The blocker is pushed back (more strongly, see PushbackEx) but not hurt.</summary>
        public virtual void StartBlockedHit(DamageInfoEx attackInfo, AttackResult attackResult)
        {
            InitializePushback(attackInfo, GetHitNormal(attackInfo.Owner != null ? attackInfo.Owner.Position : Position));
            ApplyAttackPushback(attackInfo.Owner);
        }

        /// <summary>Takes a hit; true when it was taken (the caller then starts the hit reaction). At 0 HP the character dies.</summary>
        public virtual bool Hurt(DamageInfo damageInfo)
        {
            if (damageInfo == null || IsDead || !CanBeHurt || IsInvulnerable)
            {
                return false;
            }

            DoHurt(damageInfo, (int)Math.Ceiling(damageInfo.Damage));
            if (IsDead && HasAuthorityOnDamage && !IsInStateDyingOrDead)
            {
                _fsm.ChangeState((byte)CharacterStates.Dying);
            }
            return true;
        }

        /// <summary>Applies a taken hit: HP, sound and, if still alive, invulnerability; a hit that does no damage starts none of them.</summary>
        protected virtual void DoHurt(DamageInfo dmg, int effectiveDamage)
        {
            if (effectiveDamage <= 0)
            {
                return;
            }
            Hurt(effectiveDamage);
            _log.Info("{0} hurt for {1}, HP {2}/{3}", Name, effectiveDamage, HP, MaxHP);

            if (!IsDead)
            {
                AudioManager.Singleton.PlaySound(HurtSound);
                _damageTaker.StartInvulnerability();
            }
        }

        /// <summary>Takes the damage off the HP, never below MinHP.</summary>
        public virtual bool Hurt(int damage)
        {
            if (damage > 0)
            {
                HP = Math.Max(Math.Min(MinHP, HP), HP - damage);
            }
            return true;
        }

        /// <summary>Damage that ignores invulnerability and CanBeHurt; at 0 HP the character dies.</summary>
        public virtual void HurtDirect(int damage)
        {
            Hurt(damage);
            if (IsDead && HasAuthorityOnDamage && !IsInStateDyingOrDead)
            {
                _fsm.ChangeState((byte)CharacterStates.Dying);
            }
        }

        public void Heal(int amount)
        {
            if (amount > 0 && !IsDead)
            {
                HP = Math.Min(MaxHP, HP + amount);
            }
        }

        /// <summary>Dies at once, whatever HP is left.</summary>
        public void Kill()
        {
            _damageTaker.HealthStat.HP = 0;
            if (!IsInStateDyingOrDead)
            {
                _fsm.ChangeState((byte)CharacterStates.Dying);
            }
        }

        /// <summary>Marks the character dead (HP 0) and tells it (BasicMessage.Die); the dying state calls this.</summary>
        protected void Die()
        {
            if (_damageTaker.HealthStat.HP > 0)
            {
                _damageTaker.HealthStat.HP = 0;
            }
            _damageTaker.StopInvulnerability();
            InvisibleFromBlinking = false;
            _log.Debug("{0} killed", Name);
            SendMessageAll((int)BasicMessage.Die);
        }

        protected void PlayDeathSound()
        {
            if (DeathSound.Count > 0)
            {
                int index = ParisMath.GetRandom(ParisMath.DefaultRandomizer, 0, DeathSound.Count - 1);
                AudioManager.Singleton.PlaySound(DeathSound[index].Snd);
            }
        }

        public virtual void StartHurtPaletteFlash()
        {
            _paletteFlashFX.Start(PaletteFlashAnimation.HURT);
        }

        #endregion

        #region pushback

        /// <summary>Pushed away from where the attack came from, along X (facing decides when level).</summary>
        private Vector3 GetHitNormal(Vector3 sourcePosition)
        {
            float dir = Math.Sign(Position.X - sourcePosition.X);
            if (dir == 0f)
            {
                dir = HorizontalFlipped ? 1f : -1f;
            }
            return new Vector3(dir, 0f, 0f);
        }

        public virtual void InitializePushback(DamageInfo attackInfo, Vector3 normal)
        {
            if (IsPushbackHorizontalLocked && normal.Y != 0f)
            {
                if (normal.X == 0f && AllowRedirectingVerticalPushback)
                {
                    normal = new Vector3(HorizontalFlipped ? 1f : -1f, 0f, 0f);
                }
                else
                {
                    normal.Y = 0f;
                }
            }
            _pushback.InitializePushback(attackInfo, normal);
        }

        /// <summary>Gives the body the pushback set up by InitializePushback.</summary>
        protected void ApplyAttackPushback(GameObject2d attacker = null)
        {
            DamageInfo info = null;
            if (attacker != null)
            {
                info = new DamageInfo(attacker, 0f, DamageFlag.None);
            }
            _pushback.Apply(info);
        }

        /// <summary>Starts the reaction to a taken hit: pushback that fades over the hurt time.</summary>
        public virtual void StartHit(DamageInfoEx attackInfo, Vector3 normal)
        {
            InitializePushback(attackInfo, normal);
            ApplyAttackPushback(attackInfo != null ? attackInfo.Owner : null);

            _hitDuration = attackInfo != null ? attackInfo.HurtDuration : 0f;
            // A body that cannot be pushed back keeps its own speed (a boss on a scripted move).
            _hitTimer = _pushback.CanBePushedBack ? _hitDuration : 0f;
            _hitSpeed = BodyComponent != null ? BodyComponent.Displacement.Speed : Vector3.Zero;
            if (_pushback.WasPushbackMirrored || !_pushback.CanBePushedBack)
            {
                _hitSpeed = Vector3.Zero;
            }
        }

        /// <summary>
        /// Fades the hit's pushback speed out over the hurt time; with applyVertical the vertical
        /// speed fades too instead of being left to gravity.
        /// </summary>
        protected void UpdateHit(float deltaTime, bool applyVertical = false)
        {
            if (_hitTimer <= 0f || BodyComponent == null)
            {
                return;
            }

            _hitTimer = Math.Max(0f, _hitTimer - deltaTime);
            float ratio = _hitDuration > 0f ? _hitTimer / _hitDuration : 0f;
            Vector3 speed = BodyComponent.Displacement.Speed;
            speed.X = _hitSpeed.X * ratio;
            if (applyVertical)
            {
                speed.Y = _hitSpeed.Y * ratio;
            }
            BodyComponent.Displacement.Speed = speed;
        }

        public virtual void StopHit()
        {
            if (_hitTimer > 0f && BodyComponent != null)
            {
                BodyComponent.Displacement.Speed = BodyComponent.Displacement.Speed * Vector3.UnitY;
            }
            _hitTimer = 0f;
            _hitSpeed = Vector3.Zero;
        }

        #endregion

        #region states

        protected virtual void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
        }

        protected virtual void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    _log.Info("{0} killed", Name);
                    CanDoDamage = false;
                    _damageTaker.StopInvulnerability();
                    InvisibleFromBlinking = false;
                    if (_playDeathSound)
                    {
                        PlayDeathSound();
                    }
                    break;
            }
        }

        protected virtual void StateDead(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case StateStart:
                    if (DisapearOnDeath && Animator != null)
                    {
                        Animator.Visible = false;
                    }
                    _log.Debug("{0} dead", Name);
                    break;
            }
        }

        #endregion
    }
}
