/*
 * Drives the whip-wielding Squire player. It handles whip attacks, ladder climbing, latching and
 * swinging on whip targets, and jumping into and out of a Paladin. Tick checks the whip's reach
 * every frame of an attack: a latch moves the state machine to FreezeToAttach, and from there to
 * Swing when the target allows it. Ladders report themselves through trigger messages into a
 * shared list. The Idle, Walk, Jump and Fall states read that list to enter Climb, and Tick
 * empties it unless the squire is climbing or frozen. Init must run before Reset, because Reset
 * spawns the whip from the pool that Init registers.
 */
#region Using Statements
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Paris;
using Paris.Engine;
using Paris.System;
using Paris.System.FSM;
using Paris.Combat;

using Paris.Damage;
using Paris.Game.Levels;
using Paris.Game.System;
using Paris.Game.Triggers;
using Paris.Game.Actor.Objects;
using Paris.Engine.Scene;
using Paris.Engine.Effects;
using Paris.Engine.Controller;
using Paris.Game.Data;
using Paris.Engine.Physic;
using Paris.Game.Combat;
using Paris.Engine.Audio;
using Paris.Engine.Gameplay;
using Paris.Engine.Messaging;
using Paris.Game.HUD;
using Paris.Engine.Context;
#endregion

namespace Paris.Game.Actor
{
    public sealed class Squire : Player
    {
        #region SquireHealthStat class
        /// <summary>
        /// Passes every HP read and write straight to the squire fields of the given PlayerStatus
        /// and caches nothing, so health lives in the status object rather than in this instance.
        /// </summary>
        public class SquireHealthStat : IHealthStat
        {
            private Game.Progression.PlayerStatus _status;
            public SquireHealthStat(Game.Progression.PlayerStatus status)
            {
                _status = status;
            }
            public int HP { get { return _status.SquireHP; } set { _status.SquireHP = value; } }
            public int MinHP { get { return _status.SquireMinHP; } set { _status.SquireMinHP = value; } }
            public int MaxHP { get { return _status.SquireMaxHP; } set { _status.SquireMaxHP = value; } }
        }
        #endregion

        #region Squire states
        /// <summary>
        /// Climb is 15, so Eject is 19, and Count and Custom are both 20. AddStates registers the
        /// handlers in the same order as these values are declared, so keep the two lists aligned.
        /// </summary>
        enum SquireStates
        {
            ///<summary>Climbing a ladder</summary>
            Climb = 15,
            ///<summary>Frozen while the whip latches onto a target</summary>
            FreezeToAttach,
            ///<summary>Swinging from the whip</summary>
            Swing,
            ///<summary>Jumping into paladin</summary>
            JumpInPaladin,
            ///<summary>Ejecting out of paladin</summary>
            Eject,
            Count,
            Custom = Count
        }
        #endregion
        #region Boarding/Eject Sounds
        /// <summary>
        /// EnteredPaladinSound starts as a SoundID created with no name, while the eject and
        /// jump-in sounds get named defaults. All three can be changed per object.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PerObject), Category("Sounds"), Description("")]
        public SoundID EnteredPaladinSound { get; set; } = new SoundID();
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PerObject), Category("Sounds"), Description("")]
        public SoundID EjectedFromPaladinSound { get; set; } = new SoundID("SquireEjectPaladin");
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.PerObject), Category("Sounds"), Description("")]
        public SoundID JumpInPaladinSound { get; set; } = new SoundID("SquireJumpInPaladin");
        #endregion
        #region Variables
        private Paladin _paladin;
        private Whip _whip;
        /// <summary>
        /// _previousLadder holds the ladder the squire was on when a whip latch began, so
        /// FreezeToAttach can go back to Climb afterwards. Climb's Start clears it.
        /// </summary>
        private Ladder _currentLadder, _previousLadder;
        /// <summary>
        /// Speed captured when a latch starts. StateSwing turns its length into the initial swing
        /// power.
        /// </summary>
        private Vector3 _previousSpeed;
        /// <summary>
        /// Swing motion in polar form around the whip attach point: the radius, the angle in
        /// radians (kept in 0..2π), the angular speed, and the sign (±1) of the angular
        /// acceleration.
        /// </summary>
        private float _swingDistance, _swingAngle, _swingAngleSpeed, _swingAngleDirection;
        /// <summary>
        /// Incremented on each swing reversal and reset to 0 when a swing starts.
        /// </summary>
        private int _swingReversalCount;
        /// <summary>
        /// True while horizontal input keeps pushing the swing. It raises the angular acceleration
        /// and limit, and speeds up radius growth.
        /// </summary>
        private bool _swingHolding;
        /// <summary>
        /// Moves the squire along a curve into the Paladin during StateJumpInPaladin.
        /// </summary>
        private SplinePositionTween _splinePositionTween = new SplinePositionTween();
        /// <summary>
        /// Reused result buffer for FindContactingObjects in TeleportTo, so teleporting does not
        /// allocate a new list.
        /// </summary>
        private List<GameObject2d> _contactingObjectCheckResults = new List<GameObject2d>();
        private WeaponInfo _whipInfo;
        /// <summary>
        /// Zero means the default in-air deceleration of 720 applies. StateEject sets 650 and Land
        /// puts it back to 0.
        /// </summary>
        private float _overrideInAirDecelerationX;
        /// <summary>
        /// Makes the wall-hit effect start at most once per attack. StartAttack resets it.
        /// </summary>
        private bool _hasDetectedWallThisAttack;
        /// <summary>
        /// Ladders reported through trigger messages. The entries are unique, because
        /// ProcessMessage skips ladders already in the list.
        /// </summary>
        private List<Ladder> _ladders = new List<Ladder>();

        public override string RecordableActorTemplate { get; } = "SquireGhost";
        #endregion
        #region Custom Properties
        public override PlayerType PlayerType { get { return PlayerType.Squire; } }
        /// <summary>
        /// Stops counting as the active player object as soon as the squire starts jumping into a
        /// Paladin.
        /// </summary>
        public override bool IsActivePlayerObject { get { return base.IsActivePlayerObject && !_fsm.IsInState((int)SquireStates.JumpInPaladin); } }

        public override bool HasControl { get { return base.HasControl; } }
        /// <summary>
        /// Stays targetable during the jump into the Paladin even when the base rules say
        /// otherwise.
        /// </summary>
        public override bool CanBeTargetted { get { return base.CanBeTargetted || IsJumpingInPaladin; } }

        /// <summary>
        /// An activation needs control, no attack in progress, and a buffered Eject action, so the
        /// same button that ejects also activates nearby targets.
        /// </summary>
        private bool ShouldActivateTarget
        {
            get
            {
                return HasControl && _attackState == AttackStates.Idle && IsActionBackBufferActive(ActionBackBuffers.Eject);
            }
        }

        public override bool CanBeGivenModifiers { get { return false; } }
        public bool IsJumpingInPaladin { get { return _fsm.IsInState((int)SquireStates.JumpInPaladin); } }

        protected override float GroundAccelerationX { get { return 720f; } }
        protected override float GroundDeclerationX { get { return 1440f; } }
        protected override float InAirAccelerationX { get { return 720f; } }
        /// <summary>
        /// A non-zero override replaces the 720 default. For example, after an eject it reads 650
        /// until the squire lands.
        /// </summary>
        protected override float InAirDecelerationX { get { return _overrideInAirDecelerationX != 0 ? _overrideInAirDecelerationX : 720f; } }
        protected override float MaxWalkSpeedX { get { return PlayerSettings.SQUIRE_WALK_MAX_SPEED_X; } }

        /// <summary>
        /// Impulse used by OnAttackOutcome to push the squire back when the whip strikes a wall.
        /// </summary>
        protected override float HitWallPushback { get { return 75f; } }

        public Whip Whip { get { return _whip; } }
        #endregion
        #region MultiLevelObject
        /// <summary>
        /// Yields the whip as the only multi-level child, so it follows the squire across levels.
        /// </summary>
        public override IEnumerable<IMultiLevelObject> GetMultiLevelChildren()
        {
            yield return _whip;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Moves the whip with the squire and drops any held ladder. It then calls OnCollision on
        /// every Trigger that overlaps the body at the new spot, so triggers at the destination
        /// react right away. The cast is needed because the contact results are plain GameObject2d
        /// values.
        /// </summary>
        public override void TeleportTo(Vector3 position)
        {
            base.TeleportTo(position);
            _whip.TeleportTo(position);
            if (_currentLadder != null)
                _currentLadder = null;
            if (Scene2d.Active.CollisionManager.FindContactingObjects(BodyComponent.GetCollisionAtWorldPos(), CollisionFlag.Trigger, CollisionFlag.None, 0, _contactingObjectCheckResults))
            {
                foreach (GameObject2d result in _contactingObjectCheckResults)
                {
                    Trigger trigger = result as Trigger;
                    if (trigger != null)
                        trigger.OnCollision(trigger.BodyComponent, BodyComponent);
                }
            }
        }
        /// <summary>
        /// Outside the editor, whip stats come from the "Whip" entry of the weapon manager; in the
        /// editor a default WeaponInfo is used. Registering the whip pool here is what lets Reset
        /// spawn from it later.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (ContextManager.Singleton.EditorMode)
                _whipInfo = new WeaponInfo();
            else
                _whipInfo = WeaponManager.Singleton.GetWeaponInfo("Whip");
            GameObjectPoolManager.Singleton.AddPool("Weapons\\Whip", 1);
        }
        /// <summary>
        /// Deactivates the whip before dropping the reference.
        /// </summary>
        public override void Uninit()
        {
            base.Uninit();
            if (_whip != null && _whip.Active)
                _whip.Active = false;
            _whip = null;
        }
        /// <summary>
        /// Adds the five Squire states after the base states, in the same order as the SquireStates
        /// declaration.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateClimb));
            _fsm.AddState(new FSM.State(StateFreezeToAttach));
            _fsm.AddState(new FSM.State(StateSwing));
            _fsm.AddState(new FSM.State(StateJumpInPaladin));
            _fsm.AddState(new FSM.State(StateEject));
        }

        /// <summary>
        /// Detaches and deactivates any existing whip before spawning a fresh one, so two whips
        /// never name this squire as owner. In editor mode no whip is spawned and _whip stays null.
        /// Ladder and swing state go back to their defaults.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _paladin = null;
            if (_whip != null)
            {
                _whip.Active = false;
                _whip.Owner = null;
                _whip = null;
            }
            if (!ContextManager.Singleton.EditorMode)
            {
                _whip = GameObjectPoolManager.Singleton.SpawnObject("Weapons\\Whip", Position, true, true) as Whip;
                _whip.Owner = this;
            }
            _ladders.Clear();
            _currentLadder = null;
            _previousLadder = null;
            _previousSpeed = Vector3.Zero;
            _swingDistance = 0;
            _swingAngle = 0;
            _swingAngleSpeed = 0;
            _swingAngleDirection = 0;
            _swingReversalCount = 0;
            _swingHolding = false;
            ControllingPlayerChanged(PlayerType.Squire, true);
        }
        /// <summary>
        /// The Paladin and ladder references belong to the suspended scene, so they are dropped
        /// here.
        /// </summary>
        public override void OnSuspendScene()
        {
            base.OnSuspendScene();
            _paladin = null;
            _ladders.Clear();
            _currentLadder = null;
            _previousLadder = null;
        }
        /// <summary>
        /// Installs SquireHealthStat only when another stat type is in place, so reloading the game
        /// does not replace an existing wrapper.
        /// </summary>
        protected override void GameLoaded()
        {
            base.GameLoaded();
            if (!(_damageTaker.HealthStat is SquireHealthStat))
            {
                _damageTaker.HealthStat = new SquireHealthStat(Status);
            }
        }

        /// <summary>
        /// During anticipation and attack, a visible, unattached whip checks its reach every tick.
        /// A target found means latch and freeze. Otherwise, once StartAttack has given the whip
        /// damage info, the chain is checked for wall hits.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (_attackState == AttackStates.Anticipation || _attackState == AttackStates.Attack)
            {
                if (_whip.Visible && !_whip.IsAttached)
                {
                    IWhipTarget target = _whip.DetectReach();
                    if (target != null)
                    {
                        _whip.LatchOnto(target);
                        _fsm.ChangeState((int)SquireStates.FreezeToAttach);
                    }
                    else if (_whip.DamageInfo != null)
                        ProcessWhipAttack();
                }
            }

            // Only Climb and FreezeToAttach keep the ladder list across ticks. Every other state
            // sees just the ladders reported since the last clear.
            if (!_fsm.IsInState((int)SquireStates.Climb) && !_fsm.IsInState((int)SquireStates.FreezeToAttach))
                _ladders.Clear();
        }
        /// <summary>
        /// Places the squire 24 units above the Paladin (negative Y is up, as StateEject's -360
        /// launch shows), copying its facing and camera. Invulnerability is optional, and the Eject
        /// state supplies the launch.
        /// </summary>
        public void EjectFromPaladin(Paladin paladin, bool invulnerable)
        {
            if (invulnerable)
                _damageTaker.StartInvulnerability();
            SendMessageAll(GameMessageType.WeaponChanged, new WeaponChangedMessageInfo(Inventory, false));
            ControllingPlayerChanged(PlayerType.Squire, false);
            HorizontalFlipped = paladin.HorizontalFlipped;
            Position = paladin.Position + (-24 * Vector3.UnitY);
            SetCamera(paladin.Camera, null);
            _fsm.ChangeState((int)SquireStates.Eject);
        }
        /// <summary>
        /// Stores the Paladin so StateJumpInPaladin can follow its position and call BoardSquire
        /// when the state ends.
        /// </summary>
        public void JumpInPaladin(Paladin paladin)
        {
            _paladin = paladin;
            _fsm.ChangeState((int)SquireStates.JumpInPaladin);
        }
        /// <summary>
        /// Damage is ignored for the whole boarding and eject sequence.
        /// </summary>
        protected override bool ShouldIgnoreAttack(DamageInfo dmg)
        {
            if (_fsm.IsInState((int)SquireStates.JumpInPaladin) || _fsm.IsInState((int)SquireStates.Eject))
                return true;
            return base.ShouldIgnoreAttack(dmg);
        }

        public override void OnMovedOutsideScene()
        {
            //Can't be outside scene while climbing (exempts screen boundaries on bottom of playfield)
            if (_fsm.IsInState((int)SquireStates.Climb))
                return;
            base.OnMovedOutsideScene();
        }

        /// <summary>
        /// Ladders announce contact through Trigger messages. They are collected only while
        /// CanActivateTrigger allows it, and duplicates are skipped.
        /// </summary>
        public override void ProcessMessage(ParisObject sender, int messageType, MessageExtraInfo param)
        {
            base.ProcessMessage(sender, messageType, param);
            switch (messageType)
            {
                case (int)PGMessageType.Trigger:
                    if (!CanActivateTrigger)
                        break;
                    if (sender is Ladder)
                    {
                        Ladder ladder = (Ladder)sender;
                        if (!_ladders.Contains(ladder))
                            _ladders.Add(ladder);
                    }
                    break;
            }
        }
        /// <summary>
        /// The attack animation drives the whip. The Antic0 to Antic2 markers pose the whip for the
        /// wind-up, and EndAttack fires it, passing false when the squire is on a ladder. A
        /// non-null result from Attack means the whip latched, so the squire freezes.
        /// </summary>
        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);
            switch (messageName)
            {
                case "Antic0": _whip.ApplyPreAttackPositions(0); break;
                case "Antic1": _whip.ApplyPreAttackPositions(1); break;
                case "Antic2": _whip.ApplyPreAttackPositions(2); break;
                case "EndAttack":
                    if (_attackState != AttackStates.Idle && !_whip.IsAttached && _whip.Attack(!_fsm.IsInState((int)SquireStates.Climb)) != null)
                        _fsm.ChangeState((int)SquireStates.FreezeToAttach);
                    break;
                default: break;
            }
        }
        /// <summary>
        /// A hit is forwarded to the whip. A wall collision pushes the squire back opposite its
        /// facing with HitWallPushback and marks the attack as pushed back on a wall.
        /// </summary>
        public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
            base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);
            switch (attackResult.Result)
            {
                case AttackResult.HitResult.Hit:
                    _whip.OnWhipHit();
                    break;
                case AttackResult.HitResult.CollideWithWall:
                    DamageInfo dmg = attackResult.DamageInfo;
                    dmg.PushbackImpulse = HitWallPushback;
                    InitializePushback(dmg, -ParisMath.InvertFacing(Vector3.UnitX, IsFacingRight));
                    ApplyAttackPushback();
                    _attackPushedBackOnWall = true;
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Whip damage is the base weapon damage plus any WhipPower code bonus. The bonus starts at
        /// 0 and stays 0 unless HasKey writes it; for example, 10 base plus a bonus of 5 gives 15.
        /// The shield height is Low on the ground and High in the air, and on a ladder the
        /// Climbattack animation plays.
        /// </summary>
        protected override void StartAttack(bool playSounds = true)
        {
            base.StartAttack(playSounds);
            int whipExtraDamage = 0;
            GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.WhipPower, ref whipExtraDamage);
            _whip.DamageInfo = new DamageInfoEx(this, _whipInfo.Damage + whipExtraDamage, _whipInfo.DamageType);
            MeleeAttackHeight = IsOnGround ? ShieldHeight.Low : ShieldHeight.High;
            HasStartedMeleeAttack = true;
            PlayAnimation(_fsm.IsInState((int)SquireStates.Climb) ? "Climbattack" : "Attack", false, 1);
            _hasDetectedWallThisAttack = false;
            _whip.PreAttack();
        }
        /// <summary>
        /// While the whip holds the squire in FreezeToAttach or Swing it stays visible, unless
        /// cancelVFX forces it hidden. The null check covers editor mode, where no whip exists.
        /// </summary>
        protected override void DoneAttack(bool cancelVFX)
        {
            base.DoneAttack(cancelVFX);
            if ((cancelVFX || !(_fsm.IsInState((int)SquireStates.FreezeToAttach) || _fsm.IsInState((int)SquireStates.Swing))) && _whip != null)
                _whip.Hide();
        }

        /// <summary>
        /// Waits until the whip has processed its chain. It then walks the nodes from the first
        /// onward, and the first node with any attack box bouncing off a wall marks the wall. That
        /// node and every later node lose their DamageInfo, so the whip cannot hit past the wall:
        /// with six nodes and a hit at node 2, nodes 2 to 5 are cleared and nodes 0 and 1 keep
        /// their damage.
        /// </summary>
        private void ProcessWhipAttack()
        {
            _whip.CheckSetupDamage();
            if (!_whip.HasProcessedChain)
                return;
            bool isHittingWall = false;
            for (int i = 0; i < _whip.ChainNodes.Count; i++)
            {
                ChainNode node = _whip.ChainNodes[i];
                if (!isHittingWall)
                {
                    int attackBoxCount = node.GetAttackBoxCount();
                    for (int j = 0; j < attackBoxCount; j++)
                    {
                        if (DetectAttackBoxWallBounce(node.GetAttackBox(j), node.GetAttackBoxDamageInfo(j)))
                        {
                            isHittingWall = true;
                            // Once the wall was already detected earlier in this attack, the
                            // effect is left alone and only the node clearing continues.
                            if (_hasDetectedWallThisAttack)
                                break;
                            _weaponWallHitFX.Reset();
                            _weaponWallHitFX.Position = node.Position;
                            // The effect is placed at the first wall-hitting node and faces
                            // opposite to the squire. It starts only after the loop.
                            _weaponWallHitFX.HorizontalFlipped = !HorizontalFlipped;
                            break;
                        }
                    }
                }
                if (isHittingWall)
                    node.DamageInfo = null;
            }
            if (isHittingWall && !_hasDetectedWallThisAttack)
            {
                _weaponWallHitFX.StartEmitters();
                _hasDetectedWallThisAttack = true;
            }
        }
        /// <summary>
        /// Moves a probe point 10 units up when up is held, or 10 down when down is held on the
        /// ground. With no vertical input it returns null, unless onlyCheckIfMoving is false, in
        /// which case the current position is used. It picks the ladder whose zone strictly
        /// contains the probe's Y with the smallest horizontal gap; ties keep the earlier entry.
        /// For example, squire X 120 and ladders at X 100 and 130 gives 130 (gap 10 against 20).
        /// </summary>
        private Ladder FindClosestLadder(bool onlyCheckIfMoving = true)
        {
            Vector2 dir = Controller.GetDirection();
            Ladder result = null;
            float distance = 0;
            Vector3 position = Position;
            if (dir.Y > 0)
                position.Y -= 10;
            else if (dir.Y < 0 && IsOnGround)
                position.Y += 10;
            else if (onlyCheckIfMoving)
                return null;

            foreach (Ladder ladder in _ladders)
            {
                Rectangle ladderZone = ladder.ZoneAtWorldPos;
                if (ladderZone.Top < position.Y && position.Y < ladderZone.Bottom)
                {
                    float currDist = Math.Abs(ladder.Position.X - Position.X);
                    if (result == null || currDist < distance)
                    {
                        result = ladder;
                        distance = currDist;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Landing ends any eject-specific deceleration override.
        /// </summary>
        protected override void Land()
        {
            base.Land();
            _overrideInAirDecelerationX = 0;
        }

        #region States
        #region StateSpawn
        /// <summary>
        /// Outside the editor, a scene that holds any Paladin starts with the squire hidden and not
        /// activated after load. Otherwise the squire is shown and activated.
        /// </summary>
        public override void StateWaitForGameLoad(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateWaitForGameLoad(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    if (!ContextManager.Singleton.EditorMode)
                    {
                        if (Scene2d.Active.GetGameObjectsOfType<Paladin>().Any())
                        {
                            MasterVisibility = false;
                            _activatedAfterGameLoad = false;
                        }
                        else
                        {
                            MasterVisibility = true;
                            _activatedAfterGameLoad = true;
                        }
                    }
                    break;
                case FSM.StateStep.Running:
                    break;
                default: break;
            }
        }
        #endregion
        #region StateIdle
        /// <summary>
        /// Every running tick first tries the closest activation target. A successful activation
        /// breaks out, skipping the ladder search for that tick; otherwise a ladder in reach starts
        /// Climb.
        /// </summary>
        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    break;
                case FSM.StateStep.Running:
                    _currentLadder = _previousLadder = null;

                    _activationFocus = FindClosestActivationTarget();
                    if (_activationFocus != null && ShouldActivateTarget)
                    {
                        _activationFocus.Activate(this);
                        break;
                    }
                    _currentLadder = FindClosestLadder();
                    if (_currentLadder != null)
                        _fsm.ChangeState((int)SquireStates.Climb);

                    break;
                default: break;
            }
        }
        #endregion
        #region StateDying
        /// <summary>
        /// The squire is knocked back with the death impulse mirrored by facing, plus 270
        /// horizontal acceleration and gravity. Playfield walls bounce it back at 70% horizontal
        /// speed. The timer starts at 2: death resolves once it reaches 0 and the squire is on the
        /// ground or fell out of the scene, or in any case when it reaches -2, four seconds after
        /// the start. ProcessDeath then picks Dead or GameOver.
        /// </summary>
        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDying(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    if (GameInfo.Singleton.CurrentGameMode == GameMode.Tournament)
                        TournamentManager.Singleton.OnPlayerDeath();
                    _localTimer = 2f;
                    MasterVisibility = true;
                    BodyComponent.Displacement.Acceleration = new Vector3(270f, PlayerSettings.GRAVITY_ACCEL.Y, 0);
                    BodyComponent.Displacement.Speed = ParisMath.InvertFacing(PlayerSettings.SQUIRE_DEATH_HIT_IMPULSE, IsFacingRight);
                    BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                    PlayAnimation("Deathfall");
                    _hud.CancelTutorial();
                    break;
                case FSM.StateStep.Running:
                    bool onGround = IsOnGround;
                    // The animation name check makes Deathland start once instead of every
                    // grounded frame.
                    if (onGround && _animator.CurrentAnimationName == "Deathfall")
                        PlayAnimation("Deathland");

                    if (BodyComponent.HasCollidedWithPlayfieldOnX)
                        BodyComponent.Displacement.Speed *= new Vector3(-0.7f, 1, 0);
                        
                    _localTimer -= deltaTime;
                    if ((_localTimer <= 0 && (onGround || _fellOutsideScene)) || _localTimer <= -2)
                    {
                        if (ProcessDeath())
                            _fsm.ChangeState((int)CharacterStates.Dead);
                        else
                            _fsm.ChangeState((int)PlayerStates.GameOver);
                    }
                    break;
                default: break;
            }
        }
        #endregion
        #region StateWalk
        protected override void StateWalk(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateWalk(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    break;
                case FSM.StateStep.Running:
                    _currentLadder = _previousLadder = null;

                    _activationFocus = FindClosestActivationTarget();
                    if (_activationFocus != null && ShouldActivateTarget)
                    {
                        _activationFocus.Activate(this);
                        break;
                    }
                    _currentLadder = FindClosestLadder();
                    if (_currentLadder != null)
                        _fsm.ChangeState((int)SquireStates.Climb);

                    break;
                default: break;
            }
        }
        #endregion
        #region StateJump
        /// <summary>
        /// While jumping, a ladder in reach under directional input grabs the squire straight into
        /// Climb.
        /// </summary>
        protected override void StateJump(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateJump(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    break;
                case FSM.StateStep.Running:
                    _previousLadder = null;
                    _currentLadder = FindClosestLadder();
                    if (_currentLadder != null)
                        _fsm.ChangeState((int)SquireStates.Climb);
                    break;
                default: break;
            }
        }
        #endregion
        #region StateFall
        /// <summary>
        /// Same ladder grab as StateJump, applied while falling.
        /// </summary>
        protected override void StateFall(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateFall(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    break;
                case FSM.StateStep.Running:
                    _previousLadder = null;
                    _currentLadder = FindClosestLadder();
                    if (_currentLadder != null)
                        _fsm.ChangeState((int)SquireStates.Climb);
                    break;
                default: break;
            }
        }
        #endregion
        #region StateInactive
        /// <summary>
        /// Hidden for the whole inactive period, for example while riding in the Paladin, and shown
        /// again when the state ends.
        /// </summary>
        protected override void StateInactive(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateInactive(stateStep, deltaTime);
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    MasterVisibility = false;
                    _currentLadder = _previousLadder = null;
                    break;
                case FSM.StateStep.End:
                    MasterVisibility = true;
                    break;
                default: break;
            }
        }
        #endregion

        #region StateClimb
        /// <summary>
        /// Start pauses the Climb animation, because Running sets its frame from height. It cancels
        /// any attack and stops the eject sound. It also empties the ladder list, since
        /// _currentLadder is already chosen.
        /// </summary>
        private void StateClimb(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    PlayAnimation("Climb");
                    AnimationPaused = true;
                    DoneAttack(true);
                    _ladders.Clear();
                    BodyComponent.Displacement.ResetSpeed();
                    _previousLadder = null;
                    AudioManager.Singleton.StopSound(EjectedFromPaladinSound, true);
                    break;
                case FSM.StateStep.Running:
                    if (_justFinishedAttack)
                    {
                        PlayAnimation("Climb");
                        AnimationPaused = true;
                    }
                    // With no current ladder, the list is searched without requiring input. If
                    // nothing is found the squire falls.
                    if (_currentLadder == null)
                    {
                        _currentLadder = FindClosestLadder(false);
                        if (_currentLadder == null)
                        {
                            _fsm.ChangeState((int)PlayerStates.Fall);
                            break;
                        }
                    }

                    bool canAcceptInput = CanInterruptAttack;
                    Vector2 dir = Controller.GetDirection();
                    bool atTopOrBottom = false;
                    Rectangle ladderZone = _currentLadder.ZoneAtWorldPos;
                    Rectangle bodyCollisionZone = BodyComponent.GetCollisionAtWorldPos();
                    // FallThru is on while the body's bottom is less than 12 units below the
                    // ladder top, and off otherwise.
                    if (bodyCollisionZone.Bottom < ladderZone.Top + 12)
                        BodyComponent.FallThru = true;
                    else
                        BodyComponent.FallThru = false;

                    bool climbingTop = false;

                    // More than 2 units off the ladder center, the squire slides toward it at up
                    // to 150 units per second. Within 2 units it snaps to the center and its
                    // horizontal max speed is zeroed. climbingTop is true only in the snapped
                    // case.
                    if (Math.Abs((int)Position.X - ladderZone.Center.X) > 2)
                    {
                        climbingTop = false;
                        BodyComponent.Displacement.MaxSpeed = ParisMath.WithX(BodyComponent.Displacement.MaxSpeed, Math.Sign(ladderZone.Center.X - Position.X) * 150);
                    }
                    else
                    {
                        climbingTop = true;
                        Position = ParisMath.WithX(Position, ladderZone.Center.X);
                        BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY;
                    }

                    // Holding up exits once the body bottom is less than 7 below the ladder top.
                    // Holding down exits once the body top passes the ladder bottom, or when
                    // centered and the playfield pushes from below. Exiting goes to Walk on the
                    // ground, otherwise to Fall.
                    if (dir.Y > 0)
                    {
                        if (bodyCollisionZone.Bottom < ladderZone.Top + 7)
                            atTopOrBottom = true;
                    }
                    else if (dir.Y < 0)
                    {
                        if (bodyCollisionZone.Top > ladderZone.Bottom || (climbingTop && BodyComponent.PlayfieldCollision.Y < 0))
                            atTopOrBottom = true;
                    }

                    // Facing only turns with the input while the current attack can be
                    // interrupted.
                    if (canAcceptInput)
                    {
                        bool turnAround = false;
                        if (IsFacingRight)
                        {
                            if (dir.X < 0)
                                turnAround = true;
                        }
                        else
                        {
                            if (dir.X > 0)
                                turnAround = true;
                        }
                        if (turnAround)
                            HorizontalFlipped = !HorizontalFlipped;
                    }
                    if (atTopOrBottom)
                    {
                        if (IsOnGround)
                            _fsm.ChangeState((int)PlayerStates.Walk);
                        else
                            _fsm.ChangeState((int)PlayerStates.Fall);
                    }
                    else if (ShouldJump)
                    {
                        // Jumping off the ladder carries the walk speed scaled by horizontal
                        // input. Holding down first tries a fallthrough and skips the jump if one
                        // starts.
                        DoneAttack(true);
                        BodyComponent.Displacement.Speed = ParisMath.WithX(BodyComponent.Displacement.Speed, MaxWalkSpeedX * dir.X);
                        BodyComponent.Displacement.Acceleration = ParisMath.WithX(BodyComponent.Displacement.Acceleration, InAirAccelerationX * dir.X);
                        BodyComponent.Displacement.MaxSpeed = ParisMath.WithX(BodyComponent.Displacement.MaxSpeed, BodyComponent.Displacement.Speed.X);
                        if (dir.Y < 0 && StartFallthrough())
                            break;
                        StartJump();
                    }
                    else if (ShouldAttack)
                    {
                        AnimationPaused = false;
                        StartAttack();
                    }
                    else if (_attackState == AttackStates.Idle)
                    {
                        // The animation frame follows height in a 24-unit cycle. For example, Y
                        // 130 gives 130 % 24 = 10, so 10/24 ≈ 0.42 of the loop, which is frame 3
                        // of an 8-frame animation. Vertical speed is set directly to
                        // -sign(input)*70 with no acceleration, so releasing input stops at once;
                        // the horizontal centering speed is kept.
                        float framesIntoLoop = (int)Position.Y % 24 / 24f;
                        _animator.CurrentFrameID = (int)(framesIntoLoop * _animator.CurrentAnimationFrameCount);
                        BodyComponent.Displacement.MaxSpeed = ParisMath.WithY(BodyComponent.Displacement.MaxSpeed, -Math.Sign(dir.Y) * 70);
                        BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;
                        BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    }
                    else
                    {
                        // While attacking on the ladder, vertical motion stops and only the
                        // horizontal centering continues.
                        BodyComponent.Displacement.MaxSpeed *= Vector3.UnitX;
                        BodyComponent.Displacement.Speed = BodyComponent.Displacement.MaxSpeed;
                    }
                    break;
                // Leaving the ladder restores normal gravity movement.
                case FSM.StateStep.End:
                    AnimationPaused = false;
                    BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
                    break;
            }
        }
        #endregion
        #region StateFreezeToAttach
        /// <summary>
        /// Start remembers the ladder and the current speed, then freezes movement.
        /// </summary>
        private void StateFreezeToAttach(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    _previousLadder = _currentLadder;
                    _previousSpeed = BodyComponent.Displacement.Speed;
                    BodyComponent.Displacement.Enabled = false;
                    BodyComponent.Displacement.ResetSpeed();
                    _localTimer = 0f;
                    break;
                case FSM.StateStep.Running:
                    // Nothing happens until the whip finishes latching. The target's Activate is
                    // called once and returns a hold time: at or below 0 the latch resolves at
                    // once, otherwise it resolves after the countdown drops below 0.
                    if (_whip.Finished)
                    {
                        bool done = false;
                        if (_localTimer > 0)
                        {
                            _localTimer -= deltaTime;
                            if (_localTimer < 0)
                                done = true;
                        }
                        else
                        {
                            _localTimer = _whip.Target.Activate();
                            if (_localTimer <= 0)
                                done = true;
                        }
                        if (done)
                        {
                            // Swingable targets lead to Swing. Any other target releases the whip
                            // and returns to the ladder the latch started from, or else to Walk or
                            // Fall.
                            if (_whip.Target.CanSwing)
                                _fsm.ChangeState((int)SquireStates.Swing);
                            else
                            {
                                _whip.Hide();
                                DoneAttack(true);
                                if (_previousLadder != null)
                                    _fsm.ChangeState((int)SquireStates.Climb);
                                else if (IsOnGround)
                                    _fsm.ChangeState((int)PlayerStates.Walk);
                                else
                                    _fsm.ChangeState((int)PlayerStates.Fall);
                            }
                        }
                    }
                    break;
                // Re-enables movement with gravity, whichever state comes next.
                case FSM.StateStep.End:
                    BodyComponent.Displacement.Enabled = true;
                    BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
                    break;
                default: break;
            }
        }
        #endregion
        #region StateSwing
        private void StateSwing(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    Vector2 dir = Controller.GetDirection();
                    PlayAnimation("Swing");
                    // Power scales with the speed at latch time, from 0.2 up to 1.0. For example,
                    // a speed of 50 gives 0.5*0.8+0.2 = 0.6, and 100 or more gives 1. A whip
                    // hanging below its attach point (greater Y) always gets power 1.
                    float power = ParisMath.Clamp(_previousSpeed.Length() / 100f, 0, 1) * 0.8f + 0.2f;
                    Vector3 whipPos = _whip.Position;
                    Vector3 attachPoint = _whip.Target.WhipAttachPoint;
                    Vector3 whipRelPos = whipPos - attachPoint;
                    if (attachPoint.Y > whipPos.Y)
                        power = 1;
                    _swingAngle = ParisMath.Angle(whipRelPos);
                    while (_swingAngle < 0)
                        _swingAngle += ParisMath.TWO_PI;
                    while (_swingAngle > ParisMath.TWO_PI)
                        _swingAngle -= ParisMath.TWO_PI;
                    _swingDistance = whipRelPos.Length();
                    // Radii under 24 become 12, with a fixed start angle: 3π/4 when facing right,
                    // π/4 otherwise.
                    if (_swingDistance < 24)
                    {
                        _swingDistance = 12;
                        _swingAngle = IsFacingRight ? (ParisMath.PI - ParisMath.PI_OVER_4) : (ParisMath.PI_OVER_4);
                    }
                    // Angles strictly between π/2 and 3π/2 accelerate with -1, and all others with
                    // +1. Either way the angle is pushed toward π/2. The initial angular speed is
                    // that sign times power times 4.
                    if (_swingAngle < ParisMath.PI)
                        _swingAngleDirection = (_swingAngle > ParisMath.PI_OVER_2) ? -1 : 1;
                    else
                        _swingAngleDirection = _swingAngle < (ParisMath.PI + ParisMath.PI_OVER_2) ? -1 : 1;
                    _swingAngleSpeed = (_swingAngleDirection * power * 4);
                    _swingReversalCount = 0;
                    _swingHolding = dir.X != 0;
                    BodyComponent.Displacement.Acceleration = Vector3.Zero;
                    BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                    SendMessage(_hud, GameMessageType.TutorialComplete, new TutorialCompleteMessageInfo(TutorialType.HookToRing));
                    break;
                case FSM.StateStep.Running:
                    float chainLength = _whip.ChainLength;
                    IWhipTarget target = _whip.Target;
                    Vector2 dir2 = Controller.GetDirection();
                    #region Swing movement
                    if (target != null)
                    {
                        whipPos = _whip.Position;
                        attachPoint = _whip.Target.WhipAttachPoint;
                        // While the whip is above a point 24 units below the attach point and the
                        // body is clear of the playfield, moving past the attach point while the
                        // angular speed still heads the other way flips the acceleration sign and
                        // counts a reversal.
                        if (whipPos.Y < attachPoint.Y + 24 && !BodyComponent.CollidingWithPlayfield)
                        {
                            if (attachPoint.X < whipPos.X && Math.Sign(_swingAngleSpeed) <= 0)
                            {
                                _swingAngleDirection = 1;
                                _swingReversalCount++;
                                _swingHolding = dir2.X != 0;
                            }
                            else if (attachPoint.X > whipPos.X && Math.Sign(_swingAngleSpeed) >= 0)
                            {
                                _swingAngleDirection = -1;
                                _swingReversalCount++;
                                _swingHolding = dir2.X != 0;
                            }
                        }
                        // The base acceleration is 20 rad/s² with a limit of 4 rad/s. Pushing in
                        // the direction of cos(angle) latches holding, which scales both by 1.5
                        // (30 and 6). Any input keeps holding until it is released, and releasing
                        // always clears it.
                        float angleAccel = 20;
                        float angleMax = 4;

                        if (dir2.X != 0)
                        {
                            if (Math.Sign(dir2.X) == Math.Sign(Math.Cos(_swingAngle)))
                                _swingHolding = true;

                            if (_swingHolding)
                            {
                                angleAccel *= 1.5f;
                                angleMax *= 1.5f;
                            }
                        }
                        else
                            _swingHolding = false;
                        // Touching the playfield shortens the radius by the collision depth
                        // rounded up plus 2, never below 4. The angular speed is then forced to
                        // the limit, toward π/2.
                        if (BodyComponent.CollidingWithPlayfield)
                        {
                            _swingDistance = Math.Max(_swingDistance - ((int)Math.Ceiling((double)BodyComponent.PlayfieldCollision.Length()) + 2), 4f);
                            if (_swingAngle < ParisMath.PI)
                                _swingAngleDirection = _swingAngle > ParisMath.PI_OVER_2 ? -1 : 1;
                            else
                                _swingAngleDirection = _swingAngle < (ParisMath.PI + ParisMath.PI_OVER_2) ? -1 : 1;
                            _swingAngleSpeed = angleMax * _swingAngleDirection;
                        }
                        // Radii under 48 grow at 80 units per second (200 when holding), but only
                        // while the angle is between π/4 and 3π/4. When not holding, the
                        // acceleration and limit are scaled by 1.2, giving 24 and 4.8.
                        if (_swingDistance < 48)
                        {
                            if (_swingAngle > ParisMath.PI_OVER_4 && _swingAngle < (ParisMath.PI - ParisMath.PI_OVER_4))
                                _swingDistance += deltaTime * 80 * (_swingHolding ? 2.5f : 1f);
                            if (!_swingHolding)
                            {
                                angleAccel *= 1.2f;
                                angleMax *= 1.2f;
                            }
                        }
                        // For example, holding with speed 5, sign +1 and deltaTime 0.1 gives 5 +
                        // 0.1*30 = 8, which clamps to 6.
                        _swingAngleSpeed = ParisMath.Clamp(_swingAngleSpeed + deltaTime * angleAccel * _swingAngleDirection, -angleMax, angleMax);
                        _swingAngle += deltaTime * _swingAngleSpeed;
                        while (_swingAngle < 0)
                            _swingAngle += ParisMath.TWO_PI;
                        while (_swingAngle > ParisMath.TWO_PI)
                            _swingAngle -= ParisMath.TWO_PI;
                        // Velocity is set to the displacement to the target point divided by
                        // deltaTime, so the body reaches it in one step. The deltaTime check
                        // avoids dividing by zero.
                        Vector3 newPos = attachPoint + (ParisMath.Vector3FromAngle(_swingAngle) * _swingDistance);
                        Vector3 displacementNeeded = newPos - Position;

                        BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                        BodyComponent.Displacement.Speed = deltaTime > 0 ? displacementNeeded / deltaTime : Vector3.Zero;
                        BodyComponent.Displacement.Acceleration = deltaTime > 0 ? displacementNeeded / deltaTime : Vector3.Zero;
                        BodyComponent.FallThru = true;
                        // Turning against the current facing applies the same reversal rules,
                        // using the whip position read at the start of this tick.
                        if (dir2.X != 0 && (dir2.X > 0) != IsFacingRight)
                        {
                            HorizontalFlipped = !HorizontalFlipped;
                            if (attachPoint.X < whipPos.X && Math.Sign(_swingAngleSpeed) <= 0)
                            {
                                _swingAngleDirection = 1;
                                _swingReversalCount++;
                                _swingHolding = dir2.X != 0;
                            }
                            else if (attachPoint.X > whipPos.X && Math.Sign(_swingAngleSpeed) >= 0)
                            {
                                _swingAngleDirection = -1;
                                _swingReversalCount++;
                                _swingHolding = dir2.X != 0;
                            }
                        }
                    }
                    #endregion
                    // Jumping off releases the whip. The horizontal max speed is taken from the
                    // speed StartJump left, and then the speed is replaced by the walk speed times
                    // input with a fixed upward 280.
                    if (ShouldJump)
                    {
                        DoneAttack(true);
                        _whip.Hide();
                        StartJump();
                        BodyComponent.Displacement.Acceleration = ParisMath.WithX(BodyComponent.Displacement.Acceleration, InAirAccelerationX * dir2.X);
                        BodyComponent.Displacement.MaxSpeed = ParisMath.WithX(BodyComponent.Displacement.MaxSpeed, BodyComponent.Displacement.Speed.X);
                        BodyComponent.Displacement.Speed = new Vector3(MaxWalkSpeedX * dir2.X, -280f, 0);
                    }
                    break;
                // Only the vertical acceleration is reset to gravity, so the horizontal
                // acceleration set by a swing jump survives.
                case FSM.StateStep.End:
                    BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                    BodyComponent.Displacement.Speed = Vector3.Zero;
                    BodyComponent.Displacement.Acceleration = ParisMath.WithY(BodyComponent.Displacement.Acceleration, PlayerSettings.GRAVITY_ACCEL.Y);
                    break;
                default: break;
            }
        }
        #endregion
        #region StateJumpInPaladin
        private void StateJumpInPaladin(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                // The body is disabled and the squire moves along a curve from its position to the
                // Paladin. The third point given is 400 units below the Paladin (40 * 10).
                case FSM.StateStep.Start:
                    AudioManager.Singleton.PlaySound(JumpInPaladinSound);
                    PlayAnimation("Somersault");
                    BodyComponent.Enabled = false;
                    _splinePositionTween.Start(Position.ToVector2(), _paladin.Position.ToVector2(), _paladin.Position.ToVector2() + new Vector2(0, 40 * 10), 0.6f);
                    Scene2d.Active.CollisionManager.InvalidateGameObject(this);
                    Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
                    break;
                case FSM.StateStep.Running:
                    _splinePositionTween.Tick(deltaTime);
                    Position = _splinePositionTween.Position.ToVector3();
                    // The curve end follows the Paladin each tick, so a moving Paladin is still
                    // reached.
                    _splinePositionTween.CurveEnd = _paladin.Position.ToVector2();
                    if (_splinePositionTween.Finished)
                    {
                        AudioManager.Singleton.PlaySound(EnteredPaladinSound);
                        _fsm.ChangeState((int)PlayerStates.Inactive);
                    }
                    break;
                // Boarding happens when the state is left, after Running has switched to Inactive.
                case FSM.StateStep.End:
                    _paladin.BoardSquire(this);
                    break;
                default: break;
            }
        }
        #endregion
        #region StateEject
        private void StateEject(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                // Clears buffered actions, then launches upward at 360 and horizontally at three
                // times the walk speed in the direction of the input (0 with no input). The lower
                // in-air deceleration of 650 holds until Land. FallThru is set here and again on
                // every running tick.
                case FSM.StateStep.Start:
                    ClearActionBackBuffers();
                    PlayAnimation("Somersault");
                    AudioManager.Singleton.PlaySound(EjectedFromPaladinSound);
                    BodyComponent.Enabled = true;
                    int dir = Math.Sign(Controller.GetDirection().X);
                    BodyComponent.Displacement.Speed = new Vector3(dir * MaxWalkSpeedX * 3, -360f, 0);
                    _overrideInAirDecelerationX = 650f;
                    BodyComponent.Displacement.Acceleration = PlayerSettings.GRAVITY_ACCEL;
                    BodyComponent.Displacement.MaxSpeed = PlayerSettings.GRAVITY_MAX;
                    Scene2d.Active.CollisionManager.InvalidateGameObject(this);
                    Scene2d.Active.CollisionManager.InvalidateRigidBody(BodyComponent);
                    BodyComponent.FallThru = true;
                    break;
                case FSM.StateStep.Running:
                    UpdateMovement();
                    #region Collisions
                    BodyComponent.FallThru = true;
                    // A positive vertical playfield push zeroes vertical speed, and a negative one
                    // lands the squire. The floor test matches the one in StateClimb.
                    if (BodyComponent.PlayfieldCollision.Y > 0)
                        BodyComponent.Displacement.Speed *= Vector3.UnitX;
                    else if (BodyComponent.PlayfieldCollision.Y < 0)
                        Land();
                    #endregion
                    // Once vertical speed turns downward (positive Y), normal Fall takes over.
                    if (BodyComponent.Displacement.Speed.Y > 0)
                        _fsm.ChangeState((int)PlayerStates.Fall);
                    break;
                default: break;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
