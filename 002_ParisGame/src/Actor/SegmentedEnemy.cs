/*
 * Root actor of an enemy built from several linked actors. _nodes holds the root at index 0 and
 * the attached parts after it. Hits, blocked hits, teleports, hurt flashes and death are fanned
 * out from here to every part. _hitRecursion stays set during a fan-out so a part that forwards
 * its hit back to the root is ignored instead of looping. Reset rebuilds the list through the
 * virtual SetupSegmentNodes, except in editor mode, where the list stays empty.
 */
using Paris.Combat;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Scene;
using Paris.Engine.System.Input;
using Paris.Game.Combat;
using Paris.Game.Effects;
using Paris.System.FSM;
using Paris.Engine.Physic;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Paris.Game.Actor
{
    public class SegmentedEnemy : Enemy, ISegmentedEnemyRoot
    {
        public SegmentedEnemy() { }

        public Enemy Enemy => this;

        public ISegmentedEnemyRoot SegmentOwner => this;
        public int SegmentIndex => 0;

        public List<ISegmentedEnemyNode> SegmentNodes => _nodes;

        /// <summary>
        /// Detaches and deactivates every child in the list; the root entry is not a child, so the
        /// loop skips it.
        /// </summary>
        public virtual void ClearSegmentNodes()
        {
            foreach (var n in _nodes)
            {
                if( n is ISegmentedEnemyChild child )
                {
                    child.ClearSegment();
                    child.Enemy.Active = false; // Deactivate all the other parts
                }
            }

            _nodes.Clear();
        }

        public virtual void SetupSegmentNodes()
        {
            // Clears first, so repeated setup never leaves stale parts or a duplicate root entry.
            // Overrides can append further parts after this base call, making them indices 1 and
            // up.
            ClearSegmentNodes();
            _nodes.Add(this);
        }

        /// <summary>
        /// Returns false when the list is empty, which is the case in editor mode after Reset.
        /// </summary>
        public bool IsAnySegmentVisibleOnScreen
        {
            get
            {
                foreach( var n in _nodes )
                {
                    if( n.GameObject.IsVisibleOnScreen ) return true;
                }

                return false;
            }
        }

        public override bool IsDemon => false;

        //--------------------------------------------------

        public override void Init()
        {
            base.Init();
            ClearSegmentNodes();
        }

        public override void Uninit()
        {
            base.Uninit();
            ClearSegmentNodes();
        }

        public override void Reset()
        {
            // Clearing before base.Reset detaches the previous life's parts, even in editor mode,
            // where they are not rebuilt.
            ClearSegmentNodes();
            base.Reset();

            _hitRecursion = false;

            if( !GameContextManager.Singleton.EditorMode ) // In editor mode, other enemy parts won't be visible if we cause them to be spawned recursively here
            {
                SetupSegmentNodes();
            }
        }

        //--------------------------------------------------

        public override void StartHurtPaletteFlash()
        {
            if( SegmentOwner != null )
            {
                // The loop starts at 0, so the root flashes together with every part.
                for( int i = 0; i < SegmentNodes.Count; i++ )
                    SegmentNodes[i].Enemy.PaletteFlashEffect.Start(PaletteFlashAnimation.HURT);
            }
        }

        public override void StartHit(DamageInfoEx attackInfo, Vector3 normal)
        {
            if( !_hitRecursion )
            {
                _hitRecursion = true;
                base.StartHit(attackInfo, normal);
                // The loop starts at 1 because base.StartHit already handled the root at index 0.
                // The flag stays true throughout, so any part calling back into this method
                // returns immediately.
                for( int i = 1; i < _nodes.Count; i++ ) _nodes[i].Enemy.StartHit(attackInfo, normal);
                _hitRecursion = false;
            }
        }

        public override void StopHit()
        {
            if( !_hitRecursion )
            {
                _hitRecursion = true;
                base.StopHit();
                for( int i = 1; i < _nodes.Count; i++ ) _nodes[i].Enemy.StopHit();
                _hitRecursion = false;
            }
        }

        public override void StartBlockedHit(DamageInfoEx attackInfo, AttackResult attackResult)
        {
            if( !_hitRecursion )
            {
                _hitRecursion = true;
                base.StartBlockedHit(attackInfo, attackResult);
                for( int i = 1; i < _nodes.Count; i++ ) _nodes[i].Enemy.StartBlockedHit(attackInfo, attackResult);
                _hitRecursion = false;
            }
        }

        public override void TeleportTo(Vector3 position)
        {
            base.TeleportTo(position);

            // Each part lands on exactly the root's position; parts do not forward teleports, so
            // no guard is needed here.
            for( int i = 1; i < _nodes.Count; i++ )
            {
                _nodes[i].Enemy.TeleportTo(position);
            }
        }

        //--------------------------------------------------

        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            base.StateDying(stateStep, deltaTime);

            if( stateStep == FSM.StateStep.ENTER ) // If we are dying
            {
                // On entering the dying state, each part is killed. A part that is itself dying
                // also kills the root, and the cascade covers every segment whichever one dies
                // first.
                for( int i = 1; i < _nodes.Count; i++ )
                    _nodes[i].Enemy.Kill();
            }
        }

        private List<ISegmentedEnemyNode> _nodes = new List<ISegmentedEnemyNode>();
        /// <summary>
        /// True only while a hit fan-out is running; reset to false on Reset.
        /// </summary>
        private bool _hitRecursion;
    }
}
