/*
 * An enemy that hides, appears beside its target, fires one horizontal projectile and vanishes
 * again, in a loop. Its state machine runs Idle, Invisible, TeleportIn, PreProjectileAttack,
 * ChargeProjectileAttack, ProjectileAttack, PostProjectileAttack, TeleportOut, then back to
 * Invisible. Being hurt while waiting or charging jumps straight to TeleportOut. Invisible picks a
 * landing spot from up to four candidates around the target, and only when the target overlaps a
 * bounds rectangle anchored at the spawn position. Animation messages spawn the projectile and
 * play the teleport sounds, and the flags and timer shared between states are cleared in Reset.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Physic;
using Paris.Game.Actor.Projectiles;
using Paris.System.FSM;
using Paris.Engine.Scene;
using System.ComponentModel;

namespace Paris.Game.Actor
{
    public class GoblinMagic : Enemy
    {
        #region States
        /// <summary>
        /// Values start at Enemy.EnemyStates.Count so they continue the base enemy's numbering and
        /// can be passed to ChangeState as byte ids. AddStates registers the handlers in this same
        /// order.
        /// </summary>
        protected enum GoblinMagicStates
        {
            Invisible = Enemy.EnemyStates.Count,
            TeleportIn,
            PreProjectileAttack,
            ChargeProjectileAttack,
            ProjectileAttack,
            PostProjectileAttack,
            TeleportOut,
            Count,
        }
        #endregion

        /// <summary>
        /// Slot 0 is the ground spot in front of the target, 1 is the raised spot in front, 2 is
        /// the ground spot behind and 3 is the raised spot behind. The index arithmetic in
        /// StateInvisible relies on there being exactly four slots.
        /// </summary>
        private static int TELEPORT_POSITIONS_SIZE = 4;

        #region Properties and Fields
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("How long to wait before charging an attack after teleporting")]
        public float AttackWaitDuration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("How long to charge an attack before attacking")]
        public float AttackChargeDuration { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("How long to wait before teleporting out of the scene after an attack")]
        public float TeleportOutDelay { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("How long to wait before teleporting back in the scene after teleporting out")]
        public float TeleportInDelay { get; set; }

        [ActorPath("Projectiles", typeof(EnemyProjectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Projectile to spawn")]
        public string ProjectilePath { get; set; } = "Projectiles\\GoblinMagicProjectile";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Projectile Speed")]
        public float ProjectileSpeed { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Teleport distance when teleporting in front of target")]
        public float TeleportDistanceInFrontOfTarget { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Teleport distance when teleporting behind the target")]
        public float TeleportDistanceBehindTarget { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("")]
        public float HighPositionHeightFromFloor { get; set; }

        /// <summary>
        /// Counts down the duration of the current state. It is reloaded in the Start step of
        /// Invisible, PreProjectileAttack, ChargeProjectileAttack and PostProjectileAttack.
        /// </summary>
        private float _stateTimer;
        /// <summary>
        /// Stays null until the first successful teleport. After that it lets the slot picker skip
        /// the previous slot on the next teleport.
        /// </summary>
        private int? _lastTeleportPositionIndex;
        private Rectangle _teleportBounds;

        /// <summary>
        /// Stored relative to the spawn point and offset by InitialPosition before each test. The
        /// default (-200, -100, 400, 200) is a 400 by 200 box centred on the spawn.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance")]
        [Description("When target is in rectangle, it is considered valid.")]
        public Rectangle TeleportBounds
        {
            get { return _teleportBounds; }
            set { _teleportBounds = value; }
        }

        /// <summary>
        /// _hasTeleported makes later Invisible visits wait TeleportInDelay. _isTeleportingIn tells
        /// AnimationMessageReceived whether a teleport animation is an arrival or a departure.
        /// </summary>
        private bool _hasTeleported, _isTeleportingIn;

        #region Sounds
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID TeleportSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("Optional; if set, will be used for teleport out sound, else will use TeleportSound.")]
        public SoundID TeleportOutSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ChargeSound { get; set; } = new SoundID("FoeWizardAttackCharge");

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ChargeSoundLoop { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID ShootSound { get; set; } = new SoundID("FoeWizardAttackRelease");
        #endregion

        /// <summary>
        /// One ray is reused for every cast; Start and End are overwritten just before each RayCast
        /// against primary terrain.
        /// </summary>
        private RayCastInfo _rayCast = new RayCastInfo(Vector2.Zero, Vector2.Zero, CollisionManager.GroundCollisionPlayfieldFlag,
                                                       CollisionFlag.PrimaryTerrain);

        /// <summary>
        /// Recomputed on every Invisible step. A null entry marks a slot that is unavailable for
        /// the target or was rejected as inside terrain.
        /// </summary>
        private Vector2?[] _teleportPositions = new Vector2?[TELEPORT_POSITIONS_SIZE];
        #endregion

        #region Methods
        public GoblinMagic()
        {
            AttackWaitDuration = .5f;
            AttackChargeDuration = .4f;
            TeleportOutDelay = .5f;
            TeleportInDelay = .5f;
            ProjectileSpeed = 200;
            TeleportDistanceInFrontOfTarget = 128;
            TeleportDistanceBehindTarget = 64;
            HighPositionHeightFromFloor = 16;
            // The SuperEnemy code in Reset can later overwrite the four timing values set here.
            _teleportBounds = new Rectangle(-200, -100, 400, 200);
        }

        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(StateInvisible));
            _fsm.AddState(new FSM.State(StateTeleportIn));
            _fsm.AddState(new FSM.State(StatePreProjectileAttack));
            _fsm.AddState(new FSM.State(StateChargeProjectileAttack));
            _fsm.AddState(new FSM.State(StateProjectileAttack));
            _fsm.AddState(new FSM.State(StatePostProjectileAttack));
            _fsm.AddState(new FSM.State(StateTeleportOut));
        }

        public override void Init()
        {
            // Cleared before base.Init runs.
            _canThink = false;
            base.Init();
            _pushback.CanPushbackBeMirrored = false;
            // Registers a pool for ProjectilePath before any Shoot message tries to spawn from it.
            GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 1);
        }

        public override void Reset()
        {
            base.Reset();
            // Displacement is reset and turned off, so the goblin only moves through the direct
            // Position assignments made in StateInvisible.
            if (BodyComponent != null)
            {
                BodyComponent.Displacement.ResetSpeed();
                BodyComponent.Displacement.Enabled = false;
            }
            _hasTeleported = false;
            _isTeleportingIn = false;
            _lastTeleportPositionIndex = null;
            // With the SuperEnemy code active, every wait and charge duration becomes zero. Each
            // phase then advances on its first step, or as soon as its animation finishes.
            if (GameGoblin.Singleton.HasKeyTrue(GameGoblin.CodeKey.SuperEnemy))
            {
                TeleportInDelay = 0f;
                TeleportOutDelay = 0f;
                AttackChargeDuration = 0f;
                AttackWaitDuration = 0f;
            }
        }

        public override void RenderEditor()
        {
            base.RenderEditor();
        }

        public override void Render()
        {
            base.Render();
        }

        public override void AnimationMessageReceived(string messageName)
        {
            base.AnimationMessageReceived(messageName);
            // Visibility is refreshed first so messages raised while off screen are ignored. That
            // means no projectile and no sound.
            UpdateScreenVisibility();
            if (IsVisibleOnScreen)
            {
                switch (messageName)
                {
                    case "Shoot":
                        // Spawned at anchor point 0. With ProjectileSpeed 200 and
                        // HorizontalFlipped true, the velocity passed to Throw is (-200, 0, 0).
                        var projectile =
                            (EnemyProjectile)
                            GameObjectPoolManager.Singleton.SpawnObject(ProjectilePath, GetAnchorPoint(0).ToVector3(), true);
                        projectile.Throw(Vector3.Zero, Vector3.Zero,
                                         Vector3.UnitX * ProjectileSpeed * (HorizontalFlipped ? -1 : 1));
                            
                        if (IsVisibleOnScreen)
                        {
                            AudioManager.Singleton.PlaySound(ShootSound);
                                
                        }
                        break;

                    case "TeleportForward":
                    case "TeleportReverse":
                        // Hurtable and harmful only on arrival. During a departure animation each
                        // teleport message makes the goblin intangible, even though
                        // StateTeleportOut enabled both flags.
                        CanBeHurt = CanDoDamage = _isTeleportingIn;
                        // Departures, whether played as "Teleportout" or as "Teleport" with the
                        // flag clear, use TeleportOutSound when set, else TeleportSound.
                        if (Animator.CurrentAnimationName == "Teleportout" || !_isTeleportingIn)
                        {
                            if (TeleportOutSound.IsEmpty)
                            {
                                AudioManager.Singleton.PlaySound(TeleportSound);
                            }
                            else
                            {
                                AudioManager.Singleton.PlaySound(TeleportOutSound);
                            }
                        }
                        else
                        {
                            // Only the reversed "Teleport" fallback gets its arrival sound here.
                            // When "Teleportin" exists, StateTeleportIn plays the sound at its
                            // start instead.
                            if (Animator.CurrentAnimationName == "Teleport" && _isTeleportingIn)
                            {
                                AudioManager.Singleton.PlaySound(TeleportSound);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Jumps to PreProjectileAttack at the current position, skipping Invisible and TeleportIn.
        /// Setting both flags makes the next Invisible visit wait TeleportInDelay, as after a
        /// normal arrival.
        /// </summary>
        public void SkipToPreProjectile()
        {
            _hasTeleported = true;
            _isTeleportingIn = true;
            _fsm.ChangeState((byte)GoblinMagicStates.PreProjectileAttack);
        }

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    CanBeHurt = CanDoDamage = true;
                    PlayAnimation(GetIdleAnimName());
                    break;
                case FSM.StateStep.Step:
                    // Idle lasts a single step before the goblin hides.
                    _fsm.ChangeState((byte)GoblinMagicStates.Invisible);
                    break;
                case FSM.StateStep.End:
                    break;
            }
        }

        protected void StateInvisible(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    CanBeHurt = CanDoDamage = false;
                    PlayAnimation(GetIdleAnimName());
                    Animator.Visible = false;
                    // The first visit searches for a spot at once; later visits wait
                    // TeleportInDelay first.
                    _stateTimer = _hasTeleported ? TeleportInDelay : 0f;
                    break;
                case FSM.StateStep.Step:
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0f)
                    {
                        _target = GetTarget();
                        if (_target != null)
                        {
                            // Rectangle is a struct, so Offset changes only the local copy. For an
                            // initial position of (500, 300) the default bounds test the area
                            // (300, 200, 400, 200).
                            var tpBoundsRelativeToMe = _teleportBounds; tpBoundsRelativeToMe.Offset(InitialPosition.ToPoint());
                            if (tpBoundsRelativeToMe.Intersects(_target.BodyComponent.GetCollisionAtWorldPos()))
                            {                           
								Vector2 hit=new Vector2();
                                bool collided = false;
                                // A grounded target's feet give the floor point directly, one unit
                                // up. An airborne target instead needs a downward ray from just
                                // above it, spanning a full playfield height.
                                if( _target.IsOnGround)
                                {
                                    hit = _target.Position2D-Vector2.UnitY;
                                    collided = true;
                                }
                                else
                                {
                                    _rayCast.Start = _target.Position2D.WithY( _target.Position.Y - 2 );
                                    _rayCast.End = _rayCast.Start.WithY( _rayCast.Start.Y + Scene.PlayfieldSize.Y );
                                    collided = Scene2d.Active.CollisionManager.RayCast( _rayCast, out hit );
                                }
                                if( collided==false)
                                {
                                    // Leaves the switch still invisible. The timer stays at or
                                    // below zero, so the search repeats on every later step until
                                    // ground is found.
                                    break;
                                }
                                
								bool targetIsSquire = _target is Squire;
								Vector2 rayCastHitPoint = hit;
                                // A target facing right (not flipped) gets the front spot 128
                                // units to its right with the defaults. The behind spot, 64 units
                                // to its left, uses the opposite sign.
                                _teleportPositions[0] = rayCastHitPoint + Vector2.UnitX * TeleportDistanceInFrontOfTarget *
                                                        (_target.HorizontalFlipped ? -1 : 1);
                                // Squire targets only get the two ground-level spots; the raised
                                // slots stay null.
                                if (targetIsSquire)
                                {
                                    _teleportPositions[1] = null;
                                }
                                else
                                {
                                    _teleportPositions[1] = _teleportPositions[0].Value.WithY(_teleportPositions[0].Value.Y - HighPositionHeightFromFloor);
                                }
                                _teleportPositions[2] = rayCastHitPoint + Vector2.UnitX * TeleportDistanceBehindTarget *
                                                        (_target.HorizontalFlipped ? 1 : -1);
                                if (targetIsSquire)
                                {
                                    _teleportPositions[3] = null;
                                }
                                else
                                {
                                    _teleportPositions[3] = _teleportPositions[2].Value.WithY(_teleportPositions[2].Value.Y - HighPositionHeightFromFloor);
                                }
                                // Counts candidates still considered live, 4 or 2. Each rejection
                                // inside the loop lowers it by one, and the loop ends at zero.
                                int size = TELEPORT_POSITIONS_SIZE;
                                if (targetIsSquire)
                                {
                                    size -= 2;
                                }
                                int teleportPosIndex = -1;
                                do
                                {
                                    // After a previous teleport, a random offset of 1 to 3 is
                                    // added to the last slot and wrapped past 3, so the same slot
                                    // is never picked twice in a row. For example, last slot 2 and
                                    // a random value of 7 give 1 + 7 % 3 = 2, then 4, which wraps
                                    // to 0.
                                    if (_lastTeleportPositionIndex != null)
                                    {
                                        // With one candidate left and the previous slot still
                                        // present, that slot is reused, since the offset rule
                                        // could never reach it.
                                        if (size == 1 && _teleportPositions[_lastTeleportPositionIndex.Value] != null)
                                        {
                                            teleportPosIndex = _lastTeleportPositionIndex.Value;
                                        }
                                        else
                                        {
                                            // Gets a number from 1 to (TELEPORT_POSITIONS_SIZE - 1), so we can use 2 positions that are next to each other
                                            teleportPosIndex = 1 + ParisMath.GetRandomInt(BehaviorRandomizer) % (TELEPORT_POSITIONS_SIZE - 1);
                                            // teleportPosIndex goes from 1 to 3, so we need to add the last teleport position to get a position we haven't chosen before
                                            teleportPosIndex += _lastTeleportPositionIndex.Value;
                                            // If it's over the max, substract the max, so we get back to the first positions
                                            if (teleportPosIndex >= TELEPORT_POSITIONS_SIZE)
                                            {
                                                teleportPosIndex -= TELEPORT_POSITIONS_SIZE;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The first teleport may land on any of the four slots.
                                        // Rolls that land on a null slot leave size unchanged and
                                        // simply roll again.
                                        teleportPosIndex = ParisMath.GetRandomInt(BehaviorRandomizer) % TELEPORT_POSITIONS_SIZE;
                                    }
                                    if (_teleportPositions[teleportPosIndex] != null)
                                    {
                                        // Is our teleport position inside some kind of terrain?
                                        // In those cases we need to discard it and try the next one
                                        Vector2 ignore;
                                        // The body's collision rectangle, moved to the candidate,
                                        // is tested against ground playfield collision. A rejected
                                        // slot is nulled, size drops, and the index goes back to
                                        // -1 so an exhausted search is recognisable after the
                                        // loop.
                                        if (Scene2d.Active.CollisionManager.IsRectCollidingWithPlayfield(BodyComponent.CollisionRect.OffsetExt(_teleportPositions[teleportPosIndex].Value), CollisionManager.GroundCollisionPlayfieldFlag, true, true, out ignore))
                                        {
                                            _teleportPositions[teleportPosIndex] = null;
                                            size--;
                                            teleportPosIndex = -1;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    //Every time a position is discarted, size decreases by 1. If everything
                                    //is discarted, there is no valid teleport position, and size goes to 0
                                    //also, size can't be negative since it discards 2 positions at once, and
                                    //the total amout of positions is 4
                                } while (size > 0);
                                // tp pos index = -1 only happens when size is 0, so there is
                                // no valid tp position
                                if (teleportPosIndex >= 0)
                                {
                                    _lastTeleportPositionIndex = teleportPosIndex;
                                    Position = _teleportPositions[teleportPosIndex].Value.ToVector3();
                                    _fsm.ChangeState((byte)GoblinMagicStates.TeleportIn);
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case FSM.StateStep.End:
                    // Restores visibility on leaving Invisible, so TeleportIn plays visibly.
                    Animator.Visible = true;
                    break;
            }
        }

        /// <summary>
        /// Intangible while appearing; the teleport message handling turns hurt and damage back on
        /// during the arrival. Without a "Teleportin" animation, the "Teleport" animation is played
        /// backwards.
        /// </summary>
        protected void StateTeleportIn(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    CanBeHurt = CanDoDamage = false;
                    FaceTarget();
                    if (Animator.HasAnimationByName("Teleportin"))
                    {
                        PlayAnimation("Teleportin");
                        AudioManager.Singleton.PlaySound(TeleportSound);
                    }
                    else
                    {
                        PlayAnimation("Teleport", false, 1f);
                        Animator.PlayReversed();
                    }
                    _isTeleportingIn = true;
                    _hasTeleported = true;
                    break;
                case FSM.StateStep.Step:
                    // The attack phases begin only once the arrival animation has completed.
                    if (Animator.Finished)
                    {
                        _fsm.ChangeState((byte)GoblinMagicStates.PreProjectileAttack);
                    }
                    break;
                case FSM.StateStep.End:
                    break;
            }
        }

        /// <summary>
        /// Waits AttackWaitDuration while turning to face the current target. The timer is checked
        /// before _isHurt, so on a step where both apply the goblin goes on to charge.
        /// </summary>
        protected void StatePreProjectileAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    CanBeHurt = CanDoDamage = true;
                    PlayAnimation(GetIdleAnimName());
                    _stateTimer = AttackWaitDuration;
                    break;
                case FSM.StateStep.Step:
                    _target = GetTarget();
                    FaceTarget();
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0f)
                    {
                        _fsm.ChangeState((byte)GoblinMagicStates.ChargeProjectileAttack);
                        break;
                    }
                    if (_isHurt)
                    {
                        _fsm.ChangeState((byte)GoblinMagicStates.TeleportOut);
                    }
                    break;
                case FSM.StateStep.End:
                    break;
            }
        }

        /// <summary>
        /// ChargeSound plays once on entry. ChargeSoundLoop is requested on every step while on
        /// screen.
        /// </summary>
        protected void StateChargeProjectileAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    CanBeHurt = CanDoDamage = true;
                    _target = GetTarget();
                    FaceTarget();
                    PlayAnimation("Attackcharge");
                    if( IsVisibleOnScreen )
                        AudioManager.Singleton.PlaySound(ChargeSound);
                    _stateTimer = AttackChargeDuration;
                    break;
                case FSM.StateStep.Step:
                    if( IsVisibleOnScreen )
                        AudioManager.Singleton.PlaySound(ChargeSoundLoop);
                    _stateTimer -= deltaTime;
                    // As in PreProjectileAttack, timer expiry takes priority over being hurt on
                    // the same step.
                    if (_stateTimer <= 0f)
                    {
                        _fsm.ChangeState((byte)GoblinMagicStates.ProjectileAttack);
                        break;
                    }
                    if (_isHurt)
                    {
                        _fsm.ChangeState((byte)GoblinMagicStates.TeleportOut);
                    }
                    break;
                case FSM.StateStep.End:
                    break;
            }
        }

        /// <summary>
        /// Being hurt does not interrupt this state. The projectile itself is spawned by the
        /// animation's "Shoot" message, not here.
        /// </summary>
        protected void StateProjectileAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    CanBeHurt = CanDoDamage = true;
                    PlayAnimation("Attack");
                    break;
                case FSM.StateStep.Step:
                    if (Animator.Finished)
                    {
                        _fsm.ChangeState((byte)GoblinMagicStates.PostProjectileAttack);
                    }
                    break;
                case FSM.StateStep.End:
                    break;
            }
        }

        /// <summary>
        /// Lingers for TeleportOutDelay facing the target. Both timer expiry and being hurt lead to
        /// TeleportOut.
        /// </summary>
        protected void StatePostProjectileAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    CanBeHurt = CanDoDamage = true;
                    PlayAnimation(GetIdleAnimName());
                    _stateTimer = TeleportOutDelay;
                    break;
                case FSM.StateStep.Step:
                    _target = GetTarget();
                    FaceTarget();
                    _stateTimer -= deltaTime;
                    if (_stateTimer <= 0f)
                    {
                        _fsm.ChangeState((byte)GoblinMagicStates.TeleportOut);
                        break;
                    }
                    if (_isHurt)
                    {
                        _fsm.ChangeState((byte)GoblinMagicStates.TeleportOut);
                    }
                    break;
                case FSM.StateStep.End:
                    break;
            }
        }

        /// <summary>
        /// Clearing _isTeleportingIn marks the animation as a departure for the message handler.
        /// Completion returns to Invisible, where TeleportInDelay now applies before the next
        /// search.
        /// </summary>
        protected void StateTeleportOut(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Start:
                    CanBeHurt = CanDoDamage = true;
                    if (Animator.HasAnimationByName("Teleportout"))
                    {
                        PlayAnimation("Teleportout");
                    }
                    else
                    {
                        PlayAnimation("Teleport");
                    }                    
                    _isTeleportingIn = false;
                    break;
                case FSM.StateStep.Step:
                    if (Animator.Finished)
                    {
                        _fsm.ChangeState((byte)GoblinMagicStates.Invisible);
                    }
                    break;
                case FSM.StateStep.End:
                    break;
            }
        }
        #endregion
    }
}
