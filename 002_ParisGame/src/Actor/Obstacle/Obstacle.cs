using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.GameObject;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.System;

namespace Paris.Game.Actor.Obstacle
{
    /// <summary>
    /// A hazard of the level: its attack boxes hurt the players (and, if asked, the enemies) with
    /// Damage of DamageType. Setting DamageInfo to null makes it harmless.
    /// </summary>
    public class Obstacle : AnimatedGameObject
    {
        private Vector3 _linkLastPosition;
        private bool _seenOnScreen;

        /// <summary>When set, the obstacle does nothing until a camera has seen it.</summary>
        public bool ActivateByScreenVisibility { get; set; }

        public override bool ShouldTick
        {
            get { return base.ShouldTick && (!ActivateByScreenVisibility || _seenOnScreen || IsVisibleOnScreen); }
        }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Animation played at reset")]
        public AnimationID Animation { get; set; } = new AnimationID();

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("The attack boxes also hurt enemies")]
        public bool CanAttackBoxDamageEnemies { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Damage dealt on touch")]
        public int Damage { get; set; } = 100;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Class"), Description("Kind of damage dealt")]
        public WeaponType DamageType { get; set; } = WeaponType.Impact;

        /// <summary>What a touch deals; null when the obstacle is harmless.</summary>
        public DamageInfoEx DamageInfo { get; set; }

        /// <summary>An object the obstacle rides along with (e.g. a spike on a boat).</summary>
        public GameObject2d Link
        {
            get { return _link; }
            set
            {
                _link = value;
                if (_link != null)
                {
                    _linkLastPosition = _link.Position;
                }
            }
        }
        private GameObject2d _link;

        public override void Init()
        {
            base.Init();
            Animation.Source = Animator;
            // Hazards of the level cannot be blocked by a shield.
            DamageInfo = new DamageInfoEx(this, Damage, DamageType);
            DamageInfo.CanBeBlocked = false;
        }

        public override void Reset()
        {
            base.Reset();
            _link = null;
            _seenOnScreen = false;
            if (!Animation.IsEmpty)
            {
                Animator.CurrentAnimationID = Animation.GetAnimID();
            }
        }

        public override void Tick(float deltaTime)
        {
            if (_link != null)
            {
                Position += _link.Position - _linkLastPosition;
                _linkLastPosition = _link.Position;
            }
            base.Tick(deltaTime);
        }

        public override void OnScreenVisibilityChanged()
        {
            base.OnScreenVisibilityChanged();
            if (IsVisibleOnScreen)
            {
                _seenOnScreen = true;
            }
        }

        public override DamageInfo GetAttackBoxDamageInfo(int index)
        {
            return DamageInfo;
        }

        public override CollisionFlag GetAttackBoxDefaultType()
        {
            return CanAttackBoxDamageEnemies ? CollisionFlag.EnemyAttack | CollisionFlag.Enemy : CollisionFlag.EnemyAttack;
        }

        /// <summary>Whether a living player's body touches the zone (world space).</summary>
        protected bool IsPlayerInZone(Rectangle zone)
        {
            if (Scene2d.Active == null)
            {
                return false;
            }
            foreach (Player player in Scene2d.Active.GetGameObjectsOfType<Player>())
            {
                if (player.Active && !player.IsDead && player.BodyComponent != null
                    && zone.Intersects(player.BodyComponent.GetCollisionAtWorldPos()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Makes the obstacle a solid box that actors stand on and bump into.</summary>
        protected void CreateSolidBody(Rectangle box)
        {
            if (BodyComponent == null)
            {
                BodyComponent = new RigidBody(this, box);
            }
            BodyComponent.CollisionRect = box;
            BodyComponent.CollisionType = CollisionFlag.Obstacle;
            BodyComponent.CollisionMask = CollisionFlag.None;
            BodyComponent.CollideWithTiles = PlayfieldFlag.None;
            BodyComponent.PlayfieldType = PlayfieldFlag.Solid;
            BodyComponent.IsMovedByTick = false;
            BodyComponent.Displacement.Enabled = false;
        }

        public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
            base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);
            // A new attack for the next touch, once the victim can be hurt again.
            if (attackResult != null && attackResult.Result == AttackResult.Outcome.Hit && DamageInfo != null)
            {
                DamageInfo.RefreshAttack(false);
            }
        }
    }
}
