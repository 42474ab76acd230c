// Stand-in for the game's engine, which is not part of this code.
// A finite state machine: each state is a method called with the step it is in.
using System;
using System.Collections.Generic;

namespace Paris.System.FSM
{
    public class FSM
    {
        /// <summary>
        /// The step a state method is called for. Entering a state sends Init then Enter; each frame
        /// sends Tick, PostTick and Render; leaving sends Exit then Uninit (NextState is set for both).
        /// The game's files spell the steps in many ways: each spelling below is an alias of one step.
        /// </summary>
        public enum StateStep
        {
            Init,
            Enter,
            Tick,
            PostTick,
            Render,
            Exit,
            Uninit,

            // Init: the state is set up, just before Enter. (Several files use Init as their entry step,
            // others list it beside Enter; sending both on entry serves them all. Hurt falls through to
            // clean-up code in its one file, which is harmless before Enter.)
            INIT = Init,
            Initialize = Init,
            Setup = Init,
            SET = Init,
            OnReEnter = Init,
            Hurt = Init,

            // Enter: the state is entered.
            ENTER = Enter,
            ON_ENTER = Enter,
            OnEnter = Enter,
            Entering = Enter,
            Entry = Enter,
            Start = Enter,
            START = Enter,
            StateStart = Enter,
            Begin = Enter,
            OnBegin = Enter,
            OnCreate = Enter,
            Open = Enter,
            Attemp = Enter,

            // Tick: once a frame while the state is current.
            TICK = Tick,
            OnTick = Tick,
            Update = Tick,
            UPDATE = Tick,
            OnUpdate = Tick,
            ON_UPDATE = Tick,
            Updating = Tick,
            StateUpdate = Tick,
            Execute = Tick,
            EXECUTE = Tick,
            NORMAL = Tick,
            Running = Tick,
            RUNNING = Tick,
            OnRun = Tick,
            Step = Tick,
            Cycling = Tick,
            Process = Tick,
            PROCESS = Tick,
            Act = Tick,
            ACTION = Tick,
            Inside = Tick,
            Repeat = Tick,

            // PostTick: once a frame, after the objects have moved and animated. (The spellings from
            // Animation on are per-frame or empty cases that need a step of their own in their switch.)
            PostExecute = PostTick,
            PostUpdate = PostTick,
            POST_UPDATE = PostTick,
            LATE_UPDATE = PostTick,
            LATE_NORMAL = PostTick,
            UpdateAnimation = PostTick,
            Animation = PostTick,
            Flickering = PostTick,
            OnHit = PostTick,
            OnResume = PostTick,
            Done = PostTick,

            // Render: once a frame when drawn.
            RENDER = Render,
            OnRender = Render,
            ON_RENDER = Render,
            Draw = Render,
            OnHurt = Render,

            // Exit: the state is left.
            EXIT = Exit,
            ON_EXIT = Exit,
            OnExit = Exit,
            Exiting = Exit,
            Leave = Exit,
            Leaving = Exit,
            OnLeave = Exit,
            End = Exit,
            OnEnd = Exit,
            StateEnd = Exit,
            Terminate = Exit,
            Close = Exit,
            Stop = Exit,
            Clear = Exit,

            // Uninit: the state is torn down, just after Exit. (END, Killing and Die sit beside another
            // leaving step in their switches; Killing reads NextState, which is still set.)
            END = Uninit,
            Cleanup = Uninit,
            Finalize = Uninit,
            Killing = Uninit,
            RESET = Uninit,
            Die = Uninit,
        }

        public delegate void StateMethod(StateStep stateStep, float deltaTime);

        public class State
        {
            public StateMethod Method;

            public State(StateMethod method)
            {
                Method = method;
            }

            public void Call(StateStep stateStep, float deltaTime)
            {
                if (Method != null)
                    Method(stateStep, deltaTime);
            }
        }

        private const byte NoState = byte.MaxValue;

        private readonly List<State> _states = new List<State>();
        private byte _currentState = NoState;
        private byte _previousState = NoState;
        private byte _nextState = NoState;
        private bool _changePending;
        private bool _enterPending;
        private int _stepsRunning;
        private bool _enteredSinceTick;

        public byte CurrentState
        {
            get { return _currentState; }
        }

        public byte PreviousState
        {
            get { return _previousState; }
        }

        public byte NextState
        {
            get { return _nextState; }
        }

        /// <summary>True while a state change is asked for and not yet carried out.</summary>
        public bool HasChanged
        {
            get { return _changePending || _enterPending; }
        }

        public bool HasState
        {
            get { return _currentState != NoState; }
        }

        public int StateCount
        {
            get { return _states.Count; }
        }

        public void AddState(State state)
        {
            _states.Add(state);
        }

        public void AddState(StateMethod method)
        {
            _states.Add(new State(method));
        }

        /// <summary>Puts the state at the given id (ids in between stay empty until added).</summary>
        public void AddState(byte id, StateMethod method)
        {
            while (_states.Count <= id)
                _states.Add(null);
            _states[id] = new State(method);
        }

        public bool IsInState(byte state)
        {
            return _currentState == state;
        }

        public bool IsInState(int state)
        {
            return _currentState == state;
        }

        public bool IsInState(Enum state)
        {
            return _currentState == Convert.ToInt32(state);
        }

        /// <summary>
        /// Leaves the current state (Exit, Uninit) for another one (Init, Enter) at once. A change asked for
        /// while one of this machine's state steps runs is carried out as soon as that step returns. A change
        /// to the state entered since the last Tick, asked for from outside the machine's steps, is carried
        /// out already (a character's death asked for by each class of its Hurt enters Dying once).
        /// </summary>
        public void ChangeState(byte state)
        {
            if (_stepsRunning == 0 && _enteredSinceTick && state == _currentState && !_changePending)
                return;
            _nextState = state;
            _changePending = true;
            if (_stepsRunning == 0)
                ApplyChange();
        }

        public void ChangeState(int state)
        {
            ChangeState((byte)state);
        }

        public void ChangeState(Enum state)
        {
            ChangeState(Convert.ToByte(state));
        }

        /// <summary>Sets the state at once, without leaving the old one; Tick enters it.</summary>
        public void SetState(byte state)
        {
            _previousState = _currentState;
            _currentState = state;
            _nextState = state;
            _changePending = false;
            _enterPending = true;
        }

        public void SetState(int state)
        {
            SetState((byte)state);
        }

        public void SetState(Enum state)
        {
            SetState(Convert.ToByte(state));
        }

        public void Init()
        {
            _currentState = NoState;
            _previousState = NoState;
            _nextState = NoState;
            _changePending = false;
            _enterPending = false;
            _enteredSinceTick = false;
        }

        /// <summary>Stops the machine (its owner is being torn down: no state step runs).</summary>
        public void Uninit()
        {
            Init();
        }

        /// <summary>
        /// Enters a state set since the last Tick, then ticks the current state. A change that this Tick
        /// asks for is carried out when it returns (the new state is entered in this frame and ticks from
        /// the next).
        /// </summary>
        public void Tick(float deltaTime)
        {
            _enteredSinceTick = false;
            ApplyChange();
            Call(StateStep.Tick, deltaTime);
            ApplyChange();
        }

        /// <summary>
        /// Carries out the asked change and the set state's entry. A change asked for while a state is
        /// left or entered follows at once: a state may be entered only to hand on.
        /// </summary>
        private void ApplyChange()
        {
            while (_changePending || _enterPending)
            {
                if (_changePending)
                {
                    _changePending = false;
                    if (!_enterPending)
                    {
                        Call(StateStep.Exit, 0f);
                        Call(StateStep.Uninit, 0f);
                    }
                    _previousState = _currentState;
                    _currentState = _nextState;
                    _enterPending = true;
                }
                _enterPending = false;
                _enteredSinceTick = true;
                Call(StateStep.Init, 0f);
                Call(StateStep.Enter, 0f);
            }
        }

        public void PostTick(float deltaTime)
        {
            if (!_enterPending)
                Call(StateStep.PostTick, deltaTime);
            if (_changePending)
                ApplyChange();
        }

        /// <summary>Renders the current state, unless a change is pending (the old state may already be past its last frame).</summary>
        public void Render()
        {
            if (!_enterPending && !_changePending)
                Call(StateStep.Render, 0f);
            if (_changePending)
                ApplyChange();
        }

        private void Call(StateStep step, float deltaTime)
        {
            if (_currentState < _states.Count && _states[_currentState] != null)
            {
                _stepsRunning++;
                try
                {
                    _states[_currentState].Call(step, deltaTime);
                }
                finally
                {
                    _stepsRunning--;
                }
            }
        }
    }
}
