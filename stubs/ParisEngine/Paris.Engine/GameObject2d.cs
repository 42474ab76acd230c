// Stand-in for the game's engine, which is not part of this code.
// A 2D object of a scene: position, body, boxes, life cycle.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Paris.Engine.Data;
using Paris.Engine.Physic;
using Paris.Engine.Scene;

namespace Paris.Engine
{
    public class GameObject2d : ParisObject, IGameObject
    {
        private Vector3 _position;
        private bool _active = true;
        private readonly List<RigidBody> _bodies = new List<RigidBody>();
        private GameObject2d _link;
        private Vector3 _linkLastPosition;

        public List<GameObject2d> Children { get; set; } = new List<GameObject2d>();
        public Guid Id { get; set; } = Guid.NewGuid();
        public RenderPriorityID InstanceRenderPriority { get; set; } = new RenderPriorityID();
        public RenderPriorityID ClassRenderPriority { get; set; } = new RenderPriorityID();
        public string Name { get; set; } = "";
        public bool StartActive { get; set; } = true;

        /// <summary>The content path this object was spawned from (empty when made in code).</summary>
        public string TemplatePath { get; set; } = "";
        public Scene2d Scene { get; set; }
        public RigidBody BodyComponent { get; set; }
        public GameObject2d Parent { get; set; }
        public bool PoolObject { get; set; }
        public bool Visible { get; set; } = true;
        public Vector3 InitialPosition { get; set; }
        public bool IsVisibleOnScreen { get; protected set; }
        /// <summary>Shown at all (a blinking boss turns it off and on).</summary>
        public bool MasterVisibility { get; set; } = true;
        /// <summary>Picked in the maker's editor (never in the game).</summary>
        public bool Selected { get; set; }
        public bool Initialized { get; private set; }
        /// <summary>Set when the object's state changed since it was last recorded or sent.</summary>
        public bool Dirty { get; set; }

        /// <summary>An object this one moves along with (an effect stuck to an actor or a platform).</summary>
        public GameObject2d Link
        {
            get { return _link; }
            set
            {
                _link = value;
                if (value != null)
                    _linkLastPosition = value.Position;
            }
        }

        public virtual bool IsFacingRight => !HorizontalFlipped;

        /// <summary>The object itself, for code that holds it by one of its interfaces.</summary>
        public GameObject2d GameObject => this;

        /// <summary>Every body of this object (its BodyComponent and its detection zones).</summary>
        public IReadOnlyList<RigidBody> Bodies => _bodies;

        internal void AddBody(RigidBody body)
        {
            if (!_bodies.Contains(body))
                _bodies.Add(body);
        }

        public virtual Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector2 Position2D
        {
            get { return new Vector2(Position.X, Position.Y); }
            set { Position = new Vector3(value.X, value.Y, Position.Z); }
        }

        public virtual bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public virtual bool ShouldTick => Active;
        public virtual bool ShouldProcess => Active;
        public virtual bool ShouldRecord => true;
        public virtual bool HasDynamicBoxes => false;
        public virtual bool HorizontalFlipped { get; set; }
        public virtual Vector3 ChildAttachmentPosition => Position;
        public virtual Vector2 DebugTextOffset => Vector2.Zero;
        public virtual byte ObjectPlayerID => 0;

        public override void Init()
        {
            base.Init();
            InitialPosition = Position;
            foreach (GameObject2d child in Children)
            {
                child.Parent = this;
                child.Init();
            }
            Initialized = true;
        }

        public override void Reset()
        {
            base.Reset();
            foreach (GameObject2d child in Children)
                child.Reset();
        }

        public override void Uninit()
        {
            foreach (GameObject2d child in Children)
                child.Uninit();
            Initialized = false;
            base.Uninit();
        }

        /// <summary>The object's own step. Its bodies move after it, in the scene's collision step.</summary>
        public virtual void Tick(float deltaTime)
        {
        }

        public virtual void PostTick(float deltaTime)
        {
        }

        public virtual void Render()
        {
        }

        public virtual void RenderDebug()
        {
        }

        /// <summary>Drawn after every object's Render (things over the scene).</summary>
        public virtual void RenderOverlay()
        {
        }

        /// <summary>The game window lost (or got back) the player's focus.</summary>
        public virtual void LoseFocus()
        {
        }

        public virtual void RegainFocus()
        {
        }

        public virtual void RenderEditor()
        {
        }

        public virtual float GetRenderPriority()
        {
            return InstanceRenderPriority.Priority != 0f ? InstanceRenderPriority.Priority : ClassRenderPriority.Priority;
        }

        public virtual void TeleportTo(Vector3 position)
        {
            Position = position;
            // Only its speed is lost: what it accelerates towards stays (a player teleported keeps falling).
            if (BodyComponent != null)
                BodyComponent.Displacement.Speed = Vector3.Zero;
        }

        public virtual void CreateBody()
        {
        }

        public virtual bool OnCollision(RigidBody childBody, RigidBody otherBody)
        {
            return true;
        }

        public virtual void OnEnterScene()
        {
        }

        /// <summary>Told by the scene on each step the object's zone is out of the playfield.</summary>
        public virtual void OnMovedOutsideScene()
        {
        }

        public virtual void OnSuspendScene()
        {
        }

        public virtual void OnScreenVisibilityChanged()
        {
        }

        /// <summary>True when this object faces the other one (it is on the side it looks to).</summary>
        public bool IsFacing(GameObject2d other)
        {
            if (other == null)
                return false;
            return IsFacingRight ? other.Position.X >= Position.X : other.Position.X <= Position.X;
        }

        /// <summary>Moves with the linked object by as much as it moved since the last step.</summary>
        public void FollowLink()
        {
            if (_link == null)
                return;
            Vector3 delta = _link.Position - _linkLastPosition;
            _linkLastPosition = _link.Position;
            if (delta != Vector3.Zero)
                Position += delta;
        }

        public void RecomputeVisibleOnScreen()
        {
            UpdateScreenVisibility();
        }

        /// <summary>Asks the scene's cameras now whether they see this object.</summary>
        public void UpdateScreenVisibility()
        {
            Scene2d scene = Scene ?? Scene2d.Active;
            if (scene != null)
                SetVisibleOnScreen(scene.IsVisibleOnScreen(GetVisibilityZone()));
        }

        /// <summary>The scene tells each active object whether a camera sees it.</summary>
        public void SetVisibleOnScreen(bool visible)
        {
            if (visible == IsVisibleOnScreen)
                return;
            IsVisibleOnScreen = visible;
            OnScreenVisibilityChanged();
        }

        public virtual object GetEditorProperty(string prop)
        {
            return GetType().GetProperty(prop)?.GetValue(this);
        }

        /// <summary>Takes the object out of its scene; a pooled object goes back to its pool.</summary>
        public virtual void Remove()
        {
            if (Scene != null)
                Scene.RemoveGameObject(this);
        }

        // Boxes, in world space. The selection zone is the object's extent (its body, else a point).
        public virtual Rectangle GetSelectionZone()
        {
            Rectangle zone = BodyComponent != null ? BodyComponent.GetCollisionAtWorldPos() : Rectangle.Empty;
            return zone.Width > 0 && zone.Height > 0 ? zone : new Rectangle((int)Position.X, (int)Position.Y, 1, 1);
        }

        public virtual Rectangle GetVisibilityZone()
        {
            return GetSelectionZone();
        }

        public virtual int GetAttackBoxCount()
        {
            return 0;
        }

        public virtual Rectangle GetAttackBox(int index = 0)
        {
            return Rectangle.Empty;
        }

        /// <summary>The attack box with this name (empty when there is none).</summary>
        public Rectangle GetAttackBox(string name)
        {
            int count = GetAttackBoxCount();
            for (int i = 0; i < count; i++)
            {
                if (GetAttackBoxName(i) == name)
                    return GetAttackBox(i);
            }
            return Rectangle.Empty;
        }

        public virtual string GetAttackBoxName(int index)
        {
            return "";
        }

        public virtual DamageInfo GetAttackBoxDamageInfo(int index)
        {
            return null;
        }

        public virtual CollisionFlag GetAttackBoxDefaultType()
        {
            return CollisionFlag.None;
        }

        public virtual int GetVulnerabilityBoxCount()
        {
            return 0;
        }

        public virtual Rectangle GetVulnerabilityBox(int index = 0)
        {
            return Rectangle.Empty;
        }

        public virtual string GetVulnerabilityBoxName(int index)
        {
            return "";
        }

        public virtual CollisionFlag GetVulnerabilityBoxDefaultType()
        {
            return CollisionFlag.None;
        }

        /// <summary>The attacker's box hit one of this object's vulnerability boxes.</summary>
        public virtual AttackResult ApplyAttack(GameObject2d attacker, int attackBoxIndex, DamageInfo dmg, int vulnerabilityBoxIndex = 0)
        {
            return AttackResult.Unaffected;
        }

        /// <summary>The scene found this object's attack box over the victim's boxes (indices).</summary>
        public virtual void ProcessAttackBoxCollisionsDetected(GameObject2d victim, List<int> vulnerabilityBoxIndices)
        {
        }

        /// <summary>The scene found an attack over this object's boxes (indices), before ApplyAttack.</summary>
        public virtual void ProcessVulnerabilityBoxCollisionsDetected(DamageInfo dmg, List<int> vulnerabilityBoxIndices)
        {
        }

        public virtual bool EditProperty(string propertyName, Vector2 mousePos, GameObjectHandle linkedObject)
        {
            return false;
        }

        /// <summary>Told to the attacker once the victim has taken (or refused) the attack.</summary>
        public virtual void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
        }

        public override string ToString()
        {
            return GetType().Name + " '" + Name + "' @" + Position;
        }
    }
}
