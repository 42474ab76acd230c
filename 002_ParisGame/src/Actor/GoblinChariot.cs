/*
 * A charging enemy that waits in idle, then runs in the direction it faces and turns around before
 * it would reach blocking terrain or leave the playfield. A state machine drives it. Idle counts
 * down a delay and can first wait until the target shares its Y. Walk accelerates, spawns pooled
 * puff effects and, each frame, casts a ray as far ahead as its braking distance. When that ray
 * hits something or passes the playfield edge, Turn brakes, plays the turn animation, flips facing
 * and goes back to Walk. Most attacks aimed at its front are blocked.
 */
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Effects;
using Paris.Engine.GameObject;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.Types;
using Paris.System.FSM;
using System.ComponentModel;

namespace Paris.Game.Actor
{
    public class GoblinChariot : Enemy
    {
        #region Constants / Statics

        /// <summary>
        /// Pool key for the puff effect; Init registers it with 12 objects, and Walk and Turn spawn
        /// from it.
        /// </summary>
        public const string PUFF_FX_PROJECT = "FX\\GoblinChariotFX";

        #endregion


        #region Gameobject Editor Properties

        /// <summary>
        /// Random range, in seconds, between puffs while running.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.General | GameObjectAttributes.PropertyScope.Template)]
        [Category("Class"), Description("")]
        public Range PuffFXDelay
        {
            get;
            set;
        } = new Range(0.25f, 0.5f);

        /// <summary>
        /// Shorter random range between puffs while braking in Turn, so puffs come more densely
        /// than in Walk.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.General | GameObjectAttributes.PropertyScope.Template)]
        [Category("Class"), Description("")]
        public Range PuffFXDelayTurn
        {
            get;
            set;
        } = new Range(0.05f, 0.1f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.General | GameObjectAttributes.PropertyScope.Template)]
        [Category("Sounds"), Description("")]
        public SoundID ChargeSound { get; set; } = new SoundID("FoeChariotGoblinChargeAttack");

        /// <summary>
        /// When set, Idle holds the chariot until the target's Y equals its own, but only before
        /// the first charge after a behavior reset.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.General | GameObjectAttributes.PropertyScope.Template)]
        [Category("Class"), Description("Actived when has same position Y with player.")]
        public bool IsSameYActive { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.General | GameObjectAttributes.PropertyScope.Template)]
        [Category("Class"), Description("Acceleration when running.")]
        public float RunAccel { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.General | GameObjectAttributes.PropertyScope.Template)]
        [Category("Class"), Description("Maximum speed when running.")]
        public float RunMaxSpeed { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.General | GameObjectAttributes.PropertyScope.Template)]
        [Category("Class"), Description("Deceleration when stopping (idle or turning).")]
        public float StopDecel { get; set; }

        /// <summary>
        /// Seconds Idle waits before charging; the timer restarts each time Idle is entered.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance)]
        [Category("Instance"), Description("Initial delay before moving.")]
        public float InitialDelay { get; set; }

        #endregion


        /// <summary>
        /// Becomes true on the first Idle-to-Walk transition and turns off the same-Y wait;
        /// BehaviorReset clears it.
        /// </summary>
        private bool _isReady = false;
        /// <summary>
        /// Created once in Init and reused; ShouldDecelerate rewrites Start and End on every call.
        /// </summary>
        private RayCastInfo _decelerationRayCast;
        private Vector2 _decelerationWallHitResult = Vector2.Zero;


        /// <summary>
        /// Starts at Enemy.EnemyStates.Count, so these state ids follow the base enemy's states and
        /// are cast to byte for ChangeState.
        /// </summary>
        private enum ChariotStates
        {
            Walk = Enemy.EnemyStates.Count,
            Turn,
            Count
        }


        /// <summary>
        /// Default physics values: accelerate at 500 up to 200, brake at 410.
        /// </summary>
        public GoblinChariot()
        {
            RunAccel = 500;
            RunMaxSpeed = 200;
            StopDecel = 410;
        }


        public override void Init()
        {
            _canThink = false;
            base.Init();

            _decelerationRayCast = new RayCastInfo(
                Vector2.Zero,
                Vector2.Zero,
                PlayfieldFlag.Terrain | PlayfieldFlag.Obstacle | PlayfieldFlag.Fissure | PlayfieldFlag.ClimbableWall,
                CollisionFlag.First
                );

            // Registering fx object pools
            GameObjectPoolManager.Singleton.AddPool(PUFF_FX_PROJECT, 12);
        }

        /// <summary>
        /// Walk and Turn are added after the base states, in the same order as the enum values that
        /// name them.
        /// </summary>
        protected override void AddStates()
        {
            base.AddStates();
            _fsm.AddState(new FSM.State(this.StateWalk));
            _fsm.AddState(new FSM.State(this.StateTurn));
        }

        /// <summary>
        /// Cancels any active weapon hit and re-arms the same-Y wait used by Idle.
        /// </summary>
        public override void BehaviorReset()
        {
            base.BehaviorReset();
            _weaponDamageInfo.NullifyAttack();
            _isReady = false;
        }

        /// <summary>
        /// Blocks any attack that is not a down attack when its owner is not an AnimatedGameObject,
        /// or when the chariot and the owner face each other; in every other case the base rule
        /// decides.
        /// </summary>
        protected override bool ProcessSpecialBlock(DamageInfoEx damageInfoEx)
        {
            return (!damageInfoEx.IsDownAttack && 
                    (!(damageInfoEx.Owner is AnimatedGameObject ao) ||
                      (((damageInfoEx.Owner is AnimatedGameObject ao1) && IsFacing(ao1)) && ao.IsFacing(this))
                    )                               
                    ) || base.ProcessSpecialBlock(damageInfoEx);
        }

        /// <summary>
        /// Uses v²/(2a). For example, at speed 200 with StopDecel 410 this gives 40000 / 820 ≈
        /// 48.8. A zero or negative acceleration yields 0 and false.
        /// </summary>
        protected bool GetDecelerationDistance(float acceleration, out float decelerationDistance)
        {
            if(acceleration > 0)
            {
                decelerationDistance = BodyComponent.Displacement.Speed.LengthSquared() / (acceleration * 2);               
                return true;
            }
            
            decelerationDistance = 0;
            return false;
        }

        /// <summary>
        /// The ray starts 4 units off the chariot's position on Y. It ends ahead in the facing
        /// direction, past the braking distance plus the collision rect's right edge (X + Width).
        /// </summary>
        protected bool ShouldDecelerate()
        {
            if(!GetDecelerationDistance(StopDecel, out float decDistance))
            {
                return false;
            }      
            int dir = (IsFacingRight ? 1 : -1);           
            _decelerationRayCast.Start = Position2D - Vector2.UnitY * 4;
            _decelerationRayCast.End = _decelerationRayCast.Start.WithX(this.Position.X + (decDistance + (BodyComponent.CollisionRect.X + BodyComponent.CollisionRect.Width) )* dir);
            // An end point past either playfield edge counts as a hit, so the chariot turns before
            // running off the playfield.
            if(_decelerationRayCast.End.X < 0 || _decelerationRayCast.End.X >= Scene2d.Active.PlayfieldSize.X)
            {
                return true;
            }
            // Tests only terrain, obstacles, fissures and climbable walls and stops at the first
            // hit.
            return Scene2d.Active.CollisionManager.RayCast(_decelerationRayCast, out _decelerationWallHitResult);
        }

        protected override void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateIdle(stateStep, deltaTime);
            switch(stateStep)
            {
                case FSM.StateStep.Enter:
                    // Setting horizontal acceleration to StopDecel lets the chariot brake toward a
                    // stop while idle.
                    BodyComponent.Displacement.Acceleration = new Vector3(StopDecel, BodyComponent.Displacement.Acceleration.Y, 0);
                    if(Animator.CurrentAnimationName != "Idle")
                    {
                        PlayAnimation("Idle", false, 1.0f);
                    }
                    _localTimer = InitialDelay;
                    break;
                case FSM.StateStep.Process:
                    _target = GetTarget();
                    // The timer is not decremented here, so InitialDelay starts counting only once
                    // the Y positions match.
                    if (_target != null && !_isReady && IsSameYActive && _target.Position.Y != this.Position.Y)
                    {
                        break;
                    }
                   

                    _localTimer -= deltaTime;
                    // Also waits for the current animation to finish, so a charge never cuts into
                    // it.
                    if(_localTimer <= 0 && Animator.Finished)
                    {
                        if(!_isReady)
                        {
                            _isReady = true;
                        }
                        _fsm.ChangeState((byte)ChariotStates.Walk);
                    }
                    break;
            }
        }

        protected void StateWalk(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // MaxSpeed is passed through InvertFacing with the current facing; Turn flips
                    // facing before coming back here, so each run uses the new direction.
                    BodyComponent.Displacement.Acceleration = new Vector3(RunAccel, BodyComponent.Displacement.Acceleration.Y, 0);
                    BodyComponent.Displacement.MaxSpeed = new Vector3(RunMaxSpeed, BodyComponent.Displacement.MaxSpeed.Y, 0).InvertFacing(IsFacingRight) ;
                    this.PlayAnimation(GetWalkAnimName(true), false, 1.0f);
                    // The charge sound plays only while the chariot is on screen.
                    if(IsVisibleOnScreen)
                    {
                        AudioManager.Singleton.PlaySound(ChargeSound);
                    }
                    // With the timer at zero, the first Process frame spawns a puff at once.
                    _localTimer = 0;
                    break;

                case FSM.StateStep.Process:
                    _localTimer -= deltaTime;
                    if (_localTimer <= 0)
                    {
                        // Adding to the timer, rather than assigning it, keeps any overshoot from
                        // a long frame. The puff spawns at animator anchor 0 and is flipped to
                        // match the chariot.
                        _localTimer += PuffFXDelay.GetRandomFloat();
                        FX fx = (FX)GameObjectPoolManager.Singleton.SpawnObject(PUFF_FX_PROJECT, Animator.GetAnchorPoint(0).ToVector3(), true, true);
                        fx.HorizontalFlipped = HorizontalFlipped;
                    }

                    if (ShouldDecelerate())
                    {
                        _fsm.ChangeState((byte)ChariotStates.Turn);
                    }
                    break;
            }
        }

        protected void StateTurn(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Enter:
                    // A zero horizontal max speed together with StopDecel makes the chariot slow
                    // to a halt while the turn animation plays.
                    BodyComponent.Displacement.Acceleration = new Vector3(StopDecel, BodyComponent.Displacement.Acceleration.Y, 0);
                    BodyComponent.Displacement.MaxSpeed *= Vector3.UnitY; // zero horizontal speed
                    PlayAnimation("Turn", false, 1.0f);
                    _localTimer = 0;
                    break;

                case FSM.StateStep.Process:

                    _localTimer -= deltaTime;
                    if(_localTimer <= 0)
                    {
                        _localTimer += PuffFXDelayTurn.GetRandomFloat();
                        FX fx = (FX)GameObjectPoolManager.Singleton.SpawnObject(PUFF_FX_PROJECT, Animator.GetAnchorPoint(0).ToVector3(), true, true);
                        fx.HorizontalFlipped = HorizontalFlipped;
                    }

                    // Facing flips only after the turn animation ends; Walk then restarts
                    // acceleration the other way.
                    if (Animator.Finished)
                    {
                        HorizontalFlipped = !HorizontalFlipped;
                        _fsm.ChangeState((byte)ChariotStates.Walk);
                    }
                    break;
            }
        }

    }
}
