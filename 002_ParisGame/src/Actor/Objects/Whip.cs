/*
 * Drives a whip made of nine pooled ChainNode objects whose offsets are laid out relative to the
 * owner's Weapon anchor. Reset spawns the nodes, then PreAttack, Attack or LatchOnto and Hide move
 * a small state machine. Attack and Latched turn on chain processing, which PostTick runs each
 * frame through UpdatePositions before placing every node. DetectReach casts a ray and scans whip
 * targets to pick a latch point and set the chain length. Damage reaches the nodes only while
 * _canDoDamage is set and a caller invokes CheckSetupDamage.
 */
using Microsoft.Xna.Framework;
using Paris;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Levels;
using Paris.System.FSM;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Paris.Game.Actor.Objects
{
    public sealed class Whip : Actor2d, IMultiLevelObject
    {
        public const string PROJECT_TEMPLATE = @"Weapons\Whip";

        enum States
        {
            Inactive = 0,
            Dangle,
            PreAttack,
            Attack,
            Latched,
        }

        /// <summary>
        /// Three pre-attack poses of nine offsets each, one per chain node; ApplyPreAttackPositions
        /// picks one by index and scales it.
        /// </summary>
        static readonly Vector2[][] PRE_ATTACK_POSITIONS = new Vector2[][]
        {
            new Vector2[]
            {
                new Vector2(0f, 0f),
                new Vector2(0f, -4f),
                new Vector2(-2f, -7f),
                new Vector2(-5f, -6f),
                new Vector2(-7f, -3f),
                new Vector2(-7f, 0f),
                new Vector2(-8f, 3f),
                new Vector2(-11f, 5f),
                new Vector2(-14f, 5f),
            },
            new Vector2[]
            {
                new Vector2(0f, 0f),
                new Vector2(0f, -4f),
                new Vector2(-1f, -7f),
                new Vector2(-5f, -9f),
                new Vector2(-7f, -8f),
                new Vector2(-10f, -6f),
                new Vector2(-12f, -3f),
                new Vector2(-14f, 0f),
                new Vector2(-17f, 2f),
            },
            new Vector2[]
            {
                new Vector2(0f, 0f),
                new Vector2(3f, -2f),
                new Vector2(5f, -5f),
                new Vector2(4f, -8f),
                new Vector2(1f, -10f),
                new Vector2(-2f, -11f),
                new Vector2(-5f, -10f),
                new Vector2(-9f, -9f),
                new Vector2(-13f, -8f),
            },
        };

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Both)]
        [Category("Sounds")]
        [Description("")]
        public SoundID AttackSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Both)]
        [Category("Sounds")]
        [Description("")]
        public SoundID HitSound { get; set; } = new SoundID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Both)]
        [Category("Sounds")]
        [Description("")]
        public SoundID LatchSound { get; set; } = new SoundID();

        /// <summary>
        /// Time between flips of the up/down shake while the chain is still extending.
        /// </summary>
        const float WHIP_SHAKE_TIMER = 0.05f;
        const float DANGLE_DURATION = 0.2f;
        const int  CHAIN_ELEMENT_COUNT = 9;
        /// <summary>
        /// Rest spacing between nodes before scaling. With 9 nodes at scale 1 the full chain is 5 ×
        /// 8 = 40 units.
        /// </summary>
        const float CHAIN_SPREAD = 5f;
        /// <summary>
        /// Units per second each node advances; at 60 fps that is 10 units per frame.
        /// </summary>
        const float CHAIN_SPEED = 600f;
        /// <summary>
        /// Vertical window for targets: the attach point's Y offset from the whip must lie strictly
        /// between -26 and 12.
        /// </summary>
        const float CHAIN_DETECTION_ABOVE = 26f;
        const float CHAIN_DETECTION_BELOW = 12f;
        /// <summary>
        /// Extra reach added in DetectReach once the chain has finished extending.
        /// </summary>
        const float CHAIN_DETECTION_LENGTH_TOLERANCE = 12f;

        IWhipTarget _target;
        IWhipTarget _nextTarget;
        /// <summary>
        /// Filled only outside editor mode, so methods that index it directly need the nine nodes
        /// Reset spawns.
        /// </summary>
        List<ChainNode> _chainNodes = new List<ChainNode>();
        /// <summary>
        /// Distance from the whip to the chain end; DetectReach and ProcessChain both rewrite it
        /// when a target is involved.
        /// </summary>
        float _chainLength = 0f;
        /// <summary>
        /// Target spacing per node, always the chain length divided by the 8 gaps between nine
        /// nodes.
        /// </summary>
        float _chainSpread = 0f;
        /// <summary>
        /// Latches true once every node reaches its spacing. Only PreAttack, Attack and Reset clear
        /// it.
        /// </summary>
        bool _allFinished = false;
        bool _up = false;
        float _whipTimer = 0f;
        bool _visible = false;
        float _scale = 1f;
        /// <summary>
        /// Set by the Attack and Latched states. While true, UpdatePositions advances the chain
        /// every frame.
        /// </summary>
        bool _shouldProcessChain = false;
        bool _canDoDamage = false;
        /// <summary>
        /// False from each start or stop until the first ProcessChain call after a start.
        /// </summary>
        bool _hasProcessedChain = false;
        /// <summary>
        /// Created once in Init and reused by every DetectReach call.
        /// </summary>
        RayCastInfo _ray;

        public IEnumerable<IMultiLevelObject> GetMultiLevelChildren()
        {
            foreach (ChainNode node in _chainNodes)
            {
                yield return node;
            }
        }

        public void OnAdded()
        {

        }

        public void OnRemoved()
        {

        }

        public override void TeleportTo(Vector3 position)
        {
            base.TeleportTo(position);
            // Places the nodes at the new spot with a zero time step, so any chain processing
            // moves nothing. Then each node teleports to where it now sits.
            UpdatePositions(0f);
            foreach (ChainNode node in _chainNodes)
            {
                node.TeleportTo(node.Position);
            }
        }

        public override Vector2 DebugTextOffset => base.DebugTextOffset + new Vector2(0f, -28f);

        public IWhipTarget Target => _target;
        public float ChainLength => _chainLength;
        public bool HasProcessedChain => _hasProcessedChain;
        public Actor2d Owner { get; set; } = null;
        public bool Visible
        {
            get => _visible; 
            set
            {
                _visible = value;
                // Pushes visibility to every node's animator; UpdatePositions also reapplies it
                // each frame.
                for (int i = 0; i < _chainNodes.Count; ++i)
                {
                    _chainNodes[i].Animator.Visible = _visible;
                }
            }
        }
        public override bool Active { get => base.Active; set
            {
                base.Active = value;
                // Turning the whip off also turns off every node. Turning it on does not
                // reactivate them.
                if (!value && _chainNodes != null)
                {
                    foreach (ChainNode node in _chainNodes)
                    {
                        node.Active = false;
                    }
                }
            }
        }
        public bool IsAttached => _target != null;
        public bool Finished => _allFinished;
        public DamageInfoEx DamageInfo { get; set; } = null;
        public List<ChainNode> ChainNodes => _chainNodes;
        public override bool ShouldRecord => false;

        public override void Init()
        {
            base.Init();
            _chainNodes.Clear();
            // Registers a pool sized for exactly one chain's worth of nodes.
            GameObjectPoolManager.Singleton.AddPool(@"Weapons\ChainNode", CHAIN_ELEMENT_COUNT);
            if (_ray == null)
                _ray = new RayCastInfo(Vector2.Zero, Vector2.Zero, DirectionTests.All, PlayfieldFlag.Characters, CollisionFlag.Attackables | CollisionFlag.Environment);
        }

        public override void Uninit()
        {
            base.Uninit();
            Owner = null;
            _chainNodes.Clear();
        }

        protected override void AddStates()
        {
            _fsm.AddState(new FSM.State(StateInactive));
            _fsm.AddState(new FSM.State(StateDangle));
            _fsm.AddState(new FSM.State(StatePreAttack));
            _fsm.AddState(new FSM.State(StateAttack));
            _fsm.AddState(new FSM.State(StateLatched));
        }

        public override void Reset()
        {
            base.Reset();
            _scale = 1f;
            // The scale starts at 1 and may be replaced through the ScaleWhip key. It multiplies
            // pose offsets and chain spacing.
            GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.ScaleWhip, ref _scale);
            Owner = null;
            // Nodes from the previous chain are released before new ones are spawned, so a reset
            // never leaves stale nodes owned by this whip.
            foreach (ChainNode node in _chainNodes)
            {
                node.Owner = null;
                node.Active = false;
            }
            _chainNodes.Clear();
            if (!ContextManager.Singleton.EditorMode)
            {
                for (int i = 0; i < CHAIN_ELEMENT_COUNT; ++i)
                {
                    // Every node starts at the whip position with zero offset. Only the first node
                    // is a joint and only the last is the tip.
                    ChainNode node = (ChainNode)GameObjectPoolManager.Singleton.SpawnObject(@"Weapons\ChainNode", Position, true, true);
                    node.Offset = Vector3.Zero;
                    node.PreviousOffset = Vector3.Zero;
                    node.Acceleration = new Vector3(1f, 1f, 0f);
                    // apply a joint animation to the first whip element
                    node.IsJoint = (i == 0);
                    node.IsTip = (i == CHAIN_ELEMENT_COUNT - 1);
                    node.Owner = this;
                    node.SetAnim();
                    _chainNodes.Add(node);
                }
            }
            DamageInfo = null;
            Animator.Visible = false;
            Visible = false;
            _whipTimer = 0f;
            _up = false;
            _allFinished = false;
            _fsm.SetState((byte)States.Inactive);
        }
        public override void PostTick(float deltaTime)
        {
            base.PostTick(deltaTime);
            // Runs after the owner's own tick, so the chain follows the owner's latest anchor.
            UpdatePositions(deltaTime);
            if (Owner == null)
            {
                // A whip without an owner switches itself and, through Active, all its nodes off.
                Active = false;
            }
        }

        private void SetupDamage()
        {
            // Every node shares the same DamageInfo reference.
            for (int i = 0; i < _chainNodes.Count; ++i)
                _chainNodes[i].DamageInfo = DamageInfo;
        }

        private void ClearDamage()
        {
            for (int i = 0; i < _chainNodes.Count; ++i)
                _chainNodes[i].DamageInfo = null;
        }

        public void CheckSetupDamage()
        {
            // _canDoDamage is true from the first PreAttack tick, on entering Attack or Latched,
            // and false again on leaving those states.
            if (_canDoDamage)
                SetupDamage();
        }

        private void StartProcessingChain()
        {
            _shouldProcessChain = true;
            _hasProcessedChain = false;
        }

        private void StopProcessingChain()
        {
            _shouldProcessChain = false;
            _hasProcessedChain = false;
        }

        private void CheckProcessChain(float deltaTime)
        {
            if (_shouldProcessChain)
            {
                ProcessChain(deltaTime);
                _hasProcessedChain = true;
            }
        }

        private void UpdatePositions(float deltaTime)
        {
            if (Owner != null)
            {
                Vector3 weaponPosition = Owner.Position;
                Vector2 weaponAnchorPosition = new Vector2();
                // The Weapon anchor, when present, replaces the owner's origin as the chain root.
                if (Owner.Animator.TryGetAnchorPointByName("Weapon", ref weaponAnchorPosition))
                {
                    weaponPosition = weaponAnchorPosition.ToVector3();
                }
                Position = weaponPosition;

                // Chain offsets are updated before the nodes are placed, so positions use this
                // frame's offsets.
                CheckProcessChain(deltaTime);
                for (int i = 0; i < _chainNodes.Count; ++i)
                {
                    ChainNode node = _chainNodes[i];
                    // Offsets are stored relative to the facing and passed through InvertFacing
                    // with the owner's facing to give world positions.
                    node.Position = weaponPosition + node.Offset.InvertFacing(Owner.IsFacingRight);
                    node.Animator.Visible = _visible;
                }
            }
        }

        public void ApplyPreAttackPositions(int step)
        {
            // The step must be 0 to 2 and the node list must hold nine nodes, or the indexing
            // throws. PreviousOffset is set to match so the pose starts at rest.
            Vector2[] positions = PRE_ATTACK_POSITIONS[step];
            for (int i = 0; i < CHAIN_ELEMENT_COUNT; ++i)
            {
                ChainNode node = _chainNodes[i];
                node.Offset = (positions[i] * _scale).ToVector3();
                node.PreviousOffset = node.Offset;
            }
        }

        public IWhipTarget DetectReach()
        {
            // At scale 1 the base reach is 5 × 8 = 40, or 52 once the chain has finished
            // extending.
            _chainLength = (CHAIN_SPREAD * _scale) * (_chainNodes.Count - 1);
            float length = _chainLength;
            if (Finished)
            {
                length += CHAIN_DETECTION_LENGTH_TOLERANCE;
            }
            float facing = Owner.IsFacingRight ? 1f : -1f;
            Vector3 whipPos = Position;
            Vector2 anchorWhipPos = new Vector2();
            // A WeaponDetectionStart anchor, when the owner's animation has one, moves where
            // detection starts.
            if (Owner.Animator.TryGetAnchorPointByName("WeaponDetectionStart", ref anchorWhipPos))
            {
                whipPos = anchorWhipPos.ToVector3();
            }
            _ray.Start = whipPos.ToVector2();
            // The ray runs horizontally ahead of the owner, for the reach length.
            _ray.End = _ray.Start + new Vector2(length * facing, 0f);
            _ray.TestMask = DirectionTests.All;
            _ray.TestStartContainedByBody = true;
            Scene2d scene = Scene2d.Active;
            CollisionManager collisionManager = scene.CollisionManager;
            bool blockingProbe = false;
            if (collisionManager.RayCast(_ray, out Vector2 _, out RigidBody otherBody))
            {
                // Any hit counts as blocking unless the hit body belongs to a whip target.
                blockingProbe = otherBody == null || !(otherBody.Owner is IWhipTarget);
            }
            IWhipTarget target = null;
            // If there is any block between the start and target, we don't even check anything
            // to avoid latching on an element behind a wall.
            if (!blockingProbe)
            {
                // Each target that passes overwrites the previous one. The result is the last
                // qualifying target in scan order, not necessarily the nearest.
                foreach (IWhipTarget wt in scene.GetGameObjectsOfType<IWhipTarget>())
                {
                    if (wt.CanAttach)
                    {
                        Vector3 difference = wt.WhipAttachPoint - whipPos;
                        float d = difference.Length();
                        // to avoid latching behind the character anim, we make sure the element is in front
                        // of the character facing
                        if (difference.X >= 0 == Owner.IsFacingRight || Math.Abs(difference.X) <= 4)
                        {
                            // The straight-line distance must be under the reach. The vertical
                            // offset must fall in the open range (-26, 12).
                            if (d < length && -CHAIN_DETECTION_ABOVE < difference.Y && difference.Y < CHAIN_DETECTION_BELOW)
                            {
                                // set the whip on element
                                _chainLength = d;
                                target = wt;
                            }
                        }
                    }
                }
                // if we detected a valid target, we also check that there is no tile inside the bounding box
                // between the whip and the target.
                if (target != null)
                {
                    Vector3 targetPos = target.WhipAttachPoint;
                    // An axis-aligned box spans from the whip to the attach point. Any environment
                    // or one-way tile touching it cancels the target.
                    Rectangle rect = new Rectangle((int)Math.Min(targetPos.X, whipPos.X), (int)Math.Min(targetPos.Y, whipPos.Y), 
                        (int)Math.Abs(targetPos.X - whipPos.X), (int)Math.Abs(targetPos.Y - whipPos.Y));
                    RigidBody blockingTile = collisionManager.FindContactingObject(rect, CollisionFlag.Environment|CollisionFlag.OneWayPlatform, CollisionFlag.None, 0f);
                    if (blockingTile != null)
                        target = null;
                }
            }
            // With a target 32 units away the spacing becomes 32 / 8 = 4.
            _chainSpread = _chainLength / (_chainNodes.Count - 1);
            return target;
        }


        public void PreAttack()
        {
            // The attack sound plays at wind-up, not when the chain flies out.
            AudioManager.Singleton.PlaySound(AttackSound, -1);
            _allFinished = false;
            _fsm.ChangeState((byte)States.PreAttack);
        }

        public IWhipTarget Attack(bool detectLatchTarget)
        {
            IWhipTarget target = null;
            if (detectLatchTarget)
                target = DetectReach();
            _allFinished = false;
            // All nodes after the first collapse onto the first one and get a unit X push.
            // ProcessChain then pulls them out one by one.
            Vector3 pos = _chainNodes[0].Offset;
            for (int i = 1; i < _chainNodes.Count; ++i)
            {
                ChainNode node = _chainNodes[i];
                node.Offset = pos;
                node.PreviousOffset = pos;
                node.Acceleration = Vector3.UnitX;
            }
            if (target != null)
            {
                LatchOnto(target);
            }
            else
            {
                // Without a target the chain flies to full length in the Attack state, and any
                // previous target is dropped.
                _nextTarget = null;
                _fsm.ChangeState((byte)States.Attack);
                _target = null;
            }

            return target;
        }

        public void LatchOnto(IWhipTarget obj)
        {
            AudioManager.Singleton.PlaySound(LatchSound, -1);
            // A latched whip carries no damage info, so CheckSetupDamage hands nodes null while
            // latched.
            DamageInfo = null;
            // _nextTarget holds the object only while the state change runs and is cleared right
            // after.
            _nextTarget = obj;
            _fsm.ChangeState((byte)States.Latched);
            _target = obj;
            _nextTarget = null;
        }

        public void Hide()
        {
            DamageInfo = null;
            _nextTarget = null;
            // Dropping to Inactive hides the chain and clears node damage through that state's
            // entry.
            _fsm.ChangeState((byte)States.Inactive);
            _target = null;
        }

        public void OnWhipHit()
        {
            AudioManager.Singleton.PlaySound(HitSound, -1);
        }

        private void ProcessChain(float deltaTime)
        {
            // Without an owner the direction defaults to left.
            float facing = ((Owner != null && Owner.IsFacingRight) ? 1f : -1f);
            Vector3 whipPos = Position;
            Vector3 chainEnd = Position + (Vector3.UnitX * _chainLength * facing);

            if (_target != null)
            {
                // adjust length to match target
                chainEnd = _target.WhipAttachPoint;
                Vector3 diff = (chainEnd - whipPos);
                _chainLength = diff.Length();
                _chainSpread = _chainLength / (_chainNodes.Count - 1);
            }

            Vector3 norm = chainEnd - whipPos;
            norm = (norm == Vector3.Zero) ? norm : Vector3.Normalize(norm);
            // Offsets are facing-relative, so X is flipped back. With no target the direction is
            // (facing, 0, 0), which becomes (1, 0, 0) either way.
            norm.X *= facing;

            bool finished = true;


            for (int i = 1; i < _chainNodes.Count; ++i)
            {
                ChainNode node = _chainNodes[i];
                ChainNode prev = _chainNodes[i - 1];
                node.PreviousOffset = node.Offset;
                float speed = CHAIN_SPEED * deltaTime;
                // Each node moves by speed along its Acceleration, then its distance from the
                // previous node is laid along the chain direction.
                node.Offset = node.Offset + (speed * node.Acceleration);
                Vector3 dist = node.Offset - prev.Offset;
                node.Offset = prev.Offset + (dist.Length() * norm);
                // A node that reaches the spacing, or any node once the chain is done, snaps to
                // exactly one spacing past the previous node. A shorter one leaves the chain
                // unfinished.
                if (dist.Length() >= _chainSpread || _allFinished)
                {
                    node.Offset = prev.Offset + (norm * _chainSpread);
                }
                else
                {
                    finished = false;
                }
            }

            // shake for which direction
            if (!finished)
            {
                _whipTimer -= deltaTime;
                // While extending, the shake direction flips every 0.05 seconds.
                if (_whipTimer <= 0)
                {
                    _whipTimer = WHIP_SHAKE_TIMER;
                    _up = !_up;
                }
            }
            else
            {
                _allFinished = finished;
            }

            // calculate up and down shake after thrown
            for (int i = 1; i < _chainNodes.Count; ++i)
            {
                ChainNode node = _chainNodes[i];
                Vector3 offset = node.Offset;
                if (!_allFinished)
                {
                    // Odd and even nodes move 1 unit in opposite directions, giving a zig-zag that
                    // flips with _up. It stops once the chain is finished.
                    bool isOdd = (i % 2 != 0);
                    offset.Y += (_up == isOdd) ? 1 : -1;
                }
                node.Offset = offset;
            }
        }

        public override void RenderDebug()
        {
            base.RenderDebug();

            Scene2d s = Scene2d.Active;
            Renderer r = Renderer.Singleton;
            foreach (IWhipTarget wt in s.GetGameObjectsOfType<IWhipTarget>())
            {
                // Draws a purple circle of radius 6 at every whip target's attach point, whether
                // it can attach or not.
                r.DrawCircle(wt.WhipAttachPoint.ToVector2(), 6f, Color.Purple, 0f);
            }
        }
        #region States
        public void StateInactive(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    // Entering Inactive hides the chain and removes damage from every node.
                    Visible = false;
                    DamageInfo = null;
                    ClearDamage();
                    break;
                case FSM.StateStep.OnTick:
                    break;
                case FSM.StateStep.OnHit:
                    break;
                case FSM.StateStep.OnHurt:
                    break;
                case FSM.StateStep.OnExit:
                    break;
            }
        }

        public void StateDangle(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    Visible = true;
                    // Stays visible for 0.2 seconds, then drops back to Inactive.
                    _whipTimer = DANGLE_DURATION;
                    break;
                case FSM.StateStep.OnTick:
                    _whipTimer -= deltaTime;
                    if (_whipTimer <= 0f)
                    {
                        _fsm.ChangeState((byte)States.Inactive);
                    }
                    break;
                case FSM.StateStep.OnHit:
                    break;
                case FSM.StateStep.OnHurt:
                    break;
                case FSM.StateStep.OnExit:
                    break;
            }
        }

        public void StatePreAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    Visible = true;
                    // Starts in the first pre-attack pose. Damage is allowed only from the first
                    // tick, not on the entry frame.
                    ApplyPreAttackPositions(0);
                    _canDoDamage = false;
                    break;
                case FSM.StateStep.OnTick:
                    _canDoDamage = true;
                    break;
                case FSM.StateStep.OnHit:
                    break;
                case FSM.StateStep.OnHurt:
                    break;
                case FSM.StateStep.OnExit:
                    _canDoDamage = false;
                    ClearDamage();
                    break;
            }
        }

        public void StateAttack(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    Visible = true;
                    _whipTimer = WHIP_SHAKE_TIMER;
                    _canDoDamage = true;
                    // Turns on chain extension toward full length and allows damage. Leaving the
                    // state turns both off and strips node damage.
                    StartProcessingChain();
                    break;
                case FSM.StateStep.OnTick:
                    break;
                case FSM.StateStep.OnHit:
                    break;
                case FSM.StateStep.OnHurt:
                    break;
                case FSM.StateStep.OnExit:
                    StopProcessingChain();
                    _canDoDamage = false;
                    ClearDamage();
                    break;
            }
        }

        public void StateLatched(FSM.StateStep stateStep, float deltaTime)
        {
            switch (stateStep)
            {
                case FSM.StateStep.OnEnter:
                    Visible = true;
                    _whipTimer = WHIP_SHAKE_TIMER;
                    _canDoDamage = true;
                    // Like Attack, but the chain end tracks _target in ProcessChain.
                    StartProcessingChain();
                    break;
                case FSM.StateStep.OnTick:
                    break;
                case FSM.StateStep.OnHit:
                    break;
                case FSM.StateStep.OnHurt:
                    break;
                case FSM.StateStep.OnExit:
                    StopProcessingChain();
                    _canDoDamage = false;
                    ClearDamage();
                    // Leaving Latched drops the target, so IsAttached turns false.
                    _target = null;
                    break;
            }
        }

        #endregion
    }
}
