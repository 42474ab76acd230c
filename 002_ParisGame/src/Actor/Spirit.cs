/*
 * Runs a ghost actor through a one-shot appearance. After Start, a state machine waits
 * AppearDelay, plays the appear animation facing the active player, drifts for SpeakDelay, talks,
 * and after Lifespan plays its disappear animation and hides again. Each state's Init step sets
 * visibility, animation and the _shouldMove flag, and Tick reads that flag every frame to feed a
 * sine wobble into the body's maximum speed. Other objects follow progress through the
 * SpiritSpeaks and SpiritDone messages, or by polling IsDone, which is true only in Hidden.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Scene;
using Paris.System.FSM;
using System;
using System.ComponentModel;
using System.Linq;

namespace Paris.Game.Actor
{
    public class Spirit : Actor2d
    {
        /// <summary>
        /// Byte ids for the state machine; AddStates registers the handlers in this same order.
        /// </summary>
        protected enum States
        {
            Hidden,
            WaitingToAppear,
            Appear,
            WaitingToSpeak,
            Idle,
            Disappear,
        };

        /// <summary>
        /// Per-axis amplitude of the wobble: Tick multiplies each axis's sine by this value to get
        /// the body's maximum speed.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Motion Range")]
        public Vector2 MotionRange { get; set; } = new Vector2(5, 64);

        /// <summary>
        /// Per-axis wobble frequency in cycles per second, since Tick multiplies it by 2π; the
        /// default (0.1, 1) gives one horizontal cycle every 10 s and one vertical cycle per
        /// second.
        /// </summary>
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Motion Speed")]
        public Vector2 MotionSpeed { get; set; } = new Vector2(0.1f, 1f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Delay between sword appearing and Spirit appearing")]
        public float AppearDelay { get; set; } = 1.5f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Delay between Spirit fully appeared and Spirit talking")]
        public float SpeakDelay { get; set; } = 1;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class")]
        [Description("Delay between Spirit talking and Spirit disappearing")]
        public float Lifespan { get; set; } = 4f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds")]
        [Description("")]
        public SoundID TalkSound { get; set; } = new SoundID("FriendGhostTalk");

        /// <summary>
        /// Per-axis sine phase in radians; only Reset zeroes it, so the wobble picks up at its old
        /// phase when motion restarts.
        /// </summary>
        protected Vector2 _accumulatedTime = Vector2.Zero;
        /// <summary>
        /// Counts down from Lifespan in Idle, apart from _localTimer, which Idle uses for the short
        /// delay before talking.
        /// </summary>
        private float _lifespanTimer = 0f;
        private bool _shouldMove = false;

        /// <summary>
        /// Hidden is entered by Reset outside editor mode and again when the disappear animation
        /// finishes.
        /// </summary>
        public bool IsDone => _fsm.IsInState((byte)States.Hidden);


        public override void Reset()
        {
            base.Reset();

            if (BodyComponent != null)
                BodyComponent.Displacement.ResetSpeed();

            _accumulatedTime = Vector2.Zero;
            _lifespanTimer = 0f;
            _shouldMove = false;

            // In editor mode Reset leaves the state machine where it is instead of forcing Hidden.
            if (!ContextManager.Singleton.EditorMode)
                _fsm.ChangeState((byte)States.Hidden);
        }

        protected override void AddStates()
        {
            base.AddStates();

            _fsm.AddState(new FSM.State(StateHidden));
            _fsm.AddState(new FSM.State(StateWaitingToAppear));
            _fsm.AddState(new FSM.State(StateAppear));
            _fsm.AddState(new FSM.State(StateWaitingToSpeak));
            _fsm.AddState(new FSM.State(StateIdle));
            _fsm.AddState(new FSM.State(StateDisappear));
        }

        /// <summary>
        /// Moves the ghost through the body's MaxSpeed cap; with _shouldMove false the cap is
        /// zeroed, which holds it still.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (_shouldMove)
            {
                // Each axis phase grows by deltaTime * frequency * 2π; at 60 fps with speed 1, the
                // Y phase grows by about 0.105 rad per frame.
                _accumulatedTime += deltaTime * MotionSpeed * MathHelper.TwoPi;
                Vector2 moveVec = new Vector2(
                    (float)Math.Sin(_accumulatedTime.X),
                    (float)Math.Sin(_accumulatedTime.Y));
                // Each axis swings between minus and plus its MotionRange value, so with the
                // defaults X stays within ±5 and Y within ±64.
                BodyComponent.Displacement.MaxSpeed = new Vector3(moveVec * MotionRange, 0);
            }
            else
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
        }

        public void Start() => _fsm.ChangeState((byte)States.WaitingToAppear);

        protected virtual void StateHidden(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    Animator.Visible = false;
                    _shouldMove = false;
                    break;
            }
        }
        
        protected virtual void StateWaitingToAppear(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    // _localTimer is shared by WaitingToAppear, WaitingToSpeak and Idle, so each
                    // of them sets it on Init.
                    _localTimer = AppearDelay;
                    break;

                case FSM.StateStep.Tick:
                    _localTimer -= deltaTime;
                    if (_localTimer <= 0)
                        _fsm.ChangeState((byte)States.Appear);
                    break;
            }
        }
        
        protected virtual void StateAppear(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    //Face towards player
                    Player paladin = Scene.GetGameObjectsOfType<Paladin>().FirstOrDefault();
                    // Prefers the Paladin when it is the active player object and otherwise falls
                    // back to an active Squire; with neither, the current facing is kept.
                    if ((paladin == null) || !(paladin.IsActivePlayerObject))
                    {
                        var squire = Scene.GetGameObjectsOfType<Squire>().FirstOrDefault();
                        paladin = (squire == null) || !(squire.IsActivePlayerObject) ? null : squire;
                    }
                    if(paladin != null)
                        HorizontalFlipped = ParisMath.GetFlipToTarget(Position, paladin.Position);

                    // The ghost becomes visible but stays still until the appear animation
                    // finishes and WaitingToSpeak turns motion on.
                    Animator.Visible = true;
                    _shouldMove = false;
                    this.PlayAnimation("Appear");
                    break;

                case FSM.StateStep.Tick:
                    if (Animator.Finished)
                        _fsm.ChangeState((byte)States.WaitingToSpeak);
                    break;
            }
        }
        
        protected virtual void StateWaitingToSpeak(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    this.PlayAnimation("Idle");
                    _shouldMove = true;
                    _localTimer = SpeakDelay;
                    break;

                case FSM.StateStep.Tick:
                    _localTimer -= deltaTime;
                    if (_localTimer <= 0)
                        _fsm.ChangeState((byte)States.Idle);
                    break;
            }
        }

        
        protected virtual void StateIdle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    _lifespanTimer = Lifespan;

                    // Half-second pause before talking. Lifespan counts from this same Init, so a
                    // Lifespan under 0.5 s reaches Disappear before the talk fires.
                    _localTimer = 0.5f;
                    break;

                case FSM.StateStep.Tick:
                    // A positive _localTimer means the talk has not fired yet; it fires once, on
                    // the tick the timer crosses zero, and this branch is skipped afterwards.
                    if(_localTimer > 0)
                    {
                        _localTimer -= deltaTime;
                        if (_localTimer <= 0)
                        {
                            AudioManager.Singleton.PlaySound(TalkSound, -1);
                            this.PlayAnimation("Talk");

                            SendMessageAll(GameMessageType.SpiritSpeaks);
                        }
                    }

                    _lifespanTimer -= deltaTime;
                    if (_lifespanTimer <= 0)
                        _fsm.ChangeState((byte)States.Disappear);
                    break;
            }
        }
        
        protected virtual void StateDisappear(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.Init:
                    _shouldMove = false;
                    this.PlayAnimation("Disappear");
                    // SpiritDone is sent as the disappear animation starts, before IsDone becomes
                    // true.
                    SendMessageAll(GameMessageType.SpiritDone);
                    break;

                case FSM.StateStep.Tick:
                    if (Animator.Finished)
                        _fsm.ChangeState((byte)States.Hidden);
                    break;
            }
        }
                
    }
}
