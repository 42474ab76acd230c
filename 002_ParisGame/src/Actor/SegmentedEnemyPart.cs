/*
 * A non-root piece of a segmented enemy. SetupSegment links it to a root and an index, and points
 * its damage taker's health at the root, so damage to any piece drains shared health. ClearSegment
 * undoes both. A hit on a linked part is forwarded to the root, which fans it back out to all
 * parts. _hitRecursion lets the part recognize that call-back and react only once. The part
 * processes only while its root is active, and a dying part kills its root.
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

namespace Paris.Game.Actor
{
    public class SegmentedEnemyPart : Enemy, ISegmentedEnemyChild
    {
        public SegmentedEnemyPart() { }

        public Enemy Enemy => this;

        public ISegmentedEnemyRoot SegmentOwner => _segmentOwner;
        public int SegmentIndex => _segmentIndex;

        public virtual void ClearSegment()
        {
            _segmentOwner = null;
            _segmentIndex = -1;

            // Restores the health stat captured in Init, so an unlinked part uses its own health
            // again.
            _damageTaker.HealthStat = _defaultHealthStat;
        }

        public virtual void SetupSegment(ISegmentedEnemyRoot owner, int index)
        {
            _segmentOwner = owner;
            _segmentIndex = index;

            // From here on the root, seen through its Enemy, serves as this part's health stat.
            _damageTaker.HealthStat = owner.Enemy;
        }

        //--------------------------------------------------

        public override bool ShouldProcess => base.ShouldProcess && (SegmentOwner == null || SegmentOwner.Enemy.Active); // Update or die with parent

        public override bool IsDemon => false;

        //--------------------------------------------------

        public override void Init()
        {
            // The default is captured only once, so a later Init after SetupSegment never records
            // the root's health as the default.
            if( ReferenceEquals(_defaultHealthStat, null) )
                _defaultHealthStat = _damageTaker.HealthStat;

            base.Init();
        }

        public override void Uninit()
        {
            base.Uninit();
        }

        public override void Reset()
        {
            // Parts start each life unlinked; only the root's SetupSegmentNodes links them again.
            ClearSegment();
            base.Reset();

            _hitRecursion = false;
        }

        //--------------------------------------------------

        public override void StartHurtPaletteFlash()
        {
            if( SegmentOwner != null )
            {
                for( int i = 0; i < SegmentOwner.SegmentNodes.Count; i++ )
                    SegmentOwner.SegmentNodes[i].Enemy.PaletteFlashEffect.Start(PaletteFlashAnimation.HURT);
            }
        }

        public override void StartHit(DamageInfoEx attackInfo, Vector3 normal)
        {
            // This path runs when the root calls back during its fan-out, with the flag set by the
            // else branch, or when the part is unlinked and reacts alone.
            if( _hitRecursion || SegmentOwner == null )
            {
                _hitRecursion = false;
                base.StartHit(attackInfo, normal);
            }
            else
            {
                // Trace: the flag is set, and the root calls StartHit on every part from index 1.
                // The call reaching this part takes the first branch and clears the flag, so the
                // check below is skipped and the part reacts exactly once.
                _hitRecursion = true;
                SegmentOwner.Enemy.StartHit(attackInfo, normal);
                // The owner was already fanning out and did not call back, so react here.
                if( _hitRecursion )
                {
                    _hitRecursion = false;
                    base.StartHit(attackInfo, normal);
                }
            }
        }

        public override void StopHit()
        {
            // Same forwarding scheme as StartHit: stopping a hit on one linked part stops it on
            // the whole enemy.
            if( _hitRecursion || SegmentOwner == null )
            {
                _hitRecursion = false;
                base.StopHit();
            }
            else
            {
                _hitRecursion = true;
                SegmentOwner.Enemy.StopHit();
                if( _hitRecursion )
                {
                    _hitRecursion = false;
                    base.StopHit();
                }
            }
        }

        public override void StartBlockedHit(DamageInfoEx attackInfo, AttackResult attackResult)
        {
            // Same forwarding scheme as StartHit, applied to blocked hits.
            if( _hitRecursion || SegmentOwner == null )
            {
                _hitRecursion = false;
                base.StartBlockedHit(attackInfo, attackResult);
            }
            else
            {
                _hitRecursion = true;
                SegmentOwner.Enemy.StartBlockedHit(attackInfo, attackResult);
                if( _hitRecursion )
                {
                    _hitRecursion = false;
                    base.StartBlockedHit(attackInfo, attackResult);
                }
            }
        }

        //--------------------------------------------------

        protected override void StateDying(FSM.StateStep stateStep, float deltaTime)
        {
            if( stateStep == FSM.StateStep.ENTER )
            {
                // When coming from Dead, the whole step returns early, including base.StateDying,
                // and the root is not killed again.
                if( _fsm.PreviousState == (byte)CharacterStates.Dead ) return;

                if (SegmentOwner != null)
                {
                    // Killing the root makes its dying state kill every part from index 1, so one
                    // dying segment takes down the whole enemy.
                    SegmentOwner.Enemy.Kill();
                }
            }
            
            base.StateDying(stateStep, deltaTime);
        }

        private ISegmentedEnemyRoot _segmentOwner;
        /// <summary>
        /// -1 marks an unlinked part; ClearSegment sets it back to -1.
        /// </summary>
        private int _segmentIndex = -1;
        private IHealthStat _defaultHealthStat;
        private bool _hitRecursion;
    }
}
