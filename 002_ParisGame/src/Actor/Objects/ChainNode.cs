/*
 * One link of a whip chain: an actor holding chain state (offsets, acceleration) that other code
 * sets, attacking with the DamageInfo it is given and sending hit results up to whoever holds the
 * owning Whip. It reports no multi-level children, invalidates its collision entries when added to
 * or removed from a level, and switches itself off while it has no owner.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using Paris.Game.Combat;
using Paris.Game.Levels;

namespace Paris.Game.Actor.Objects
{
    public sealed class ChainNode : Actor2d, IMultiLevelObject
    {
        public const string PROJECT_TEMPLATE = "Weapons\\ChainNode";

        public IEnumerable<IMultiLevelObject> GetMultiLevelChildren()
        {
            return Enumerable.Empty<IMultiLevelObject>();
        }

        public void OnAdded()
        {
            Scene.CollisionManager.InvalidateRigidBody(BodyComponent);
            Scene.CollisionManager.InvalidateGameObject(this);
        }

        public void OnRemoved()
        {
            Scene.CollisionManager.InvalidateRigidBody(BodyComponent);
            Scene.CollisionManager.InvalidateGameObject(this);
        }

        public override Vector2 DebugTextOffset => base.DebugTextOffset + new Vector2(0, -56);

        public bool IsJoint { get; set; }

        public bool IsTip { get; set; }

        public Vector3 Offset { get; set; }

        public Vector3 PreviousOffset { get; set; }

        public Vector3 Acceleration { get; set; }

        public DamageInfoEx DamageInfo { get; set; }

        public Whip Owner { get; set; }

        public override bool ShouldRecord => false;

        public override void Init()
        {
            base.Init();
        }

        public override void Uninit()
        {
            base.Uninit();
            // Clearing the owner here means the next Tick deactivates the node.
            Owner = null;
        }

        public override void Reset()
        {
            base.Reset();
            Owner = null;
            DamageInfo = null;
            // The scale starts at 1 and is passed by ref to the ScaleWhip key lookup, so if that
            // call leaves it unchanged the node renders at normal size.
            float scale = 1f;
            GameGoblin.Singleton.HasKey(GameGoblin.CodeKey.ScaleWhip, ref scale);
            Animator.Scale = scale;
        }

        public void SetAnim()
        {
            // The tip node uses "Whiptip" and every other node "Whip"; if the animation is
            // missing, the current animation is left playing.
            string sName = IsTip ? "Whiptip" : "Whip";
            if (Animator.TryGetAnimationByName(sName, out int anim))
            {
                Animator.CurrentAnimationID = anim;
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // A node with no whip turns itself off on every tick, so nodes released by Uninit or
            // Reset stay inactive until an owner is assigned again.
            if (Owner == null)
            {
                Active = false;
            }
        }

        public override CollisionFlag GetAttackBoxDefaultType()
        {
            return CollisionFlag.Hit;
        }

        public override DamageInfo GetAttackBoxDamageInfo(int index)
        {
            // Every attack box index gets the same DamageInfo, which is null after Reset until one
            // is assigned.
            return DamageInfo;
        }

        public override void OnAttackOutcome(AttackResult attackResult, int attackBoxIndex, GameObject2d victim, int vulnerabilityBoxIndex)
        {
            base.OnAttackOutcome(attackResult, attackBoxIndex, victim, vulnerabilityBoxIndex);
            // Only extended results are handled. The whip's holder receives the outcome with
            // attack box index 0 rather than this node's index, and when there is no holder the
            // node spawns the hit effect itself.
            if (attackResult is AttackResultEx ex)
            {
                var owner = Owner?.Owner;
                if (owner != null)
                {
                    owner.OnAttackOutcome(attackResult, 0, victim, vulnerabilityBoxIndex);
                }
                else
                {
                    ex.SpawnHitFX();
                }
            }
        }
    }
}
