// Stand-in for the game's engine, which is not part of this code.
// An animated object with a state machine and a collision body.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.GameObject;
using Paris.Engine.Physic;
using FSM = Paris.System.FSM.FSM;

namespace Paris.Engine
{
    public class Actor2d : AnimatedGameObject, IObjectWithBodyComponent
    {
        private Rectangle _collisionBox;

        protected FSM _fsm = new FSM();

        /// <summary>A timer the actor's states count with.</summary>
        protected float _localTimer;
        /// <summary>Time left (or spent) in the current state, as the states count it.</summary>
        protected float _stateTimer;
        private bool _seenOnScreen;

        /// <summary>When set, the actor does nothing until a camera has seen it.</summary>
        public bool ActivateByScreenVisibility { get; set; }

        /// <summary>How long the actor has been off the ground (0 while it stands on something).</summary>
        protected float _timeOffGround;

        /// <summary>Standing on something: the body was stopped going down.</summary>
        public virtual bool IsOnGround => _timeOffGround <= 0f;

        public override bool ShouldTick => base.ShouldTick && (!ActivateByScreenVisibility || _seenOnScreen || IsVisibleOnScreen);

        // The attacks (by AttackID) that have hit this actor, with the last step they touched it:
        // an attack hits once while it keeps touching, and again only after it has left.
        private readonly Dictionary<int, int> _processedHits = new Dictionary<int, int>();
        private readonly List<int> _expiredHits = new List<int>();
        private int _step;

        /// <summary>The body's box, relative to the actor's position.</summary>
        public virtual Rectangle CollisionBox
        {
            get { return _collisionBox; }
            set
            {
                _collisionBox = value;
                if (BodyComponent != null)
                    BodyComponent.CollisionRect = value;
            }
        }

        public override void Init()
        {
            AddStates();
            base.Init();
            CreateBody();
            _fsm.Init();
        }

        public override void Uninit()
        {
            _fsm.Uninit();
            base.Uninit();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            _fsm.Tick(deltaTime);
        }

        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            _fsm.PostTick(deltaTime);
            if (IsVisibleOnScreen)
                _seenOnScreen = true;
            _expiredHits.Clear();
            foreach (KeyValuePair<int, int> hit in _processedHits)
            {
                if (hit.Value != _step)
                    _expiredHits.Add(hit.Key);
            }
            foreach (int id in _expiredHits)
                _processedHits.Remove(id);
            _step++;
        }

        public override void Render()
        {
            base.Render();
            _fsm.Render();
        }

        /// <summary>Adds the actor's states to its FSM, in the order of their ids.</summary>
        protected virtual void AddStates()
        {
        }

        /// <summary>Makes the actor's body from its collision box.</summary>
        public override void CreateBody()
        {
            base.CreateBody();
            if (BodyComponent == null)
                BodyComponent = new RigidBody(this, _collisionBox);
            else
                BodyComponent.CollisionRect = _collisionBox;
        }

        protected virtual bool IsPushbackHorizontalLocked => true;

        public override void Reset()
        {
            base.Reset();
            _processedHits.Clear();
            _seenOnScreen = false;
            _localTimer = 0f;
            _stateTimer = 0f;
            _timeOffGround = 0f;
        }

        /// <summary>Counts the time off the ground from the body's last step.</summary>
        protected void UpdateGroundDetection(float deltaTime)
        {
            if (BodyComponent != null && BodyComponent.PlayfieldCollision.Y < 0f)
                _timeOffGround = 0f;
            else
                _timeOffGround += deltaTime;
        }

        /// <summary>An attack is ignored when it is this actor's own or is still touching after its hit.</summary>
        protected virtual bool ShouldIgnoreAttack(DamageInfo dmg)
        {
            if (dmg == null || dmg.Owner == this)
                return true;
            if (!_processedHits.ContainsKey(dmg.AttackID))
                return false;
            _processedHits[dmg.AttackID] = _step;
            return true;
        }

        /// <summary>Remembers that an attack has hit, so that it hits once while it keeps touching.</summary>
        protected void AddHitToProcessed(int attackID)
        {
            _processedHits[attackID] = _step;
        }
    }
}
