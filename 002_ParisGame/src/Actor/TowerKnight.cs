/*
 * A staggerable sword enemy locked to a high guard. Reset sets the shield flag before the base
 * reset and forces High shield height after it, Init disables guard changes, and every attack uses
 * High. It also holds an attack timer that starts at 10.
 */
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.GameObject;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Combat;
using Microsoft.Xna.Framework;

namespace Paris.Game.Actor
{
    public class TowerKnight : EnemySwordplay
    {
        public override bool CanBeStaggered { get { return true; } }

        protected float _attackTimer = 10;

        public override void Init()
        {
            base.Init();
            _canChangeGuard = false;
        }

        public override void Reset()
        {
            _hasShield = true;
            base.Reset();
            _shieldHeight = ShieldHeight.High;
        }

        protected override ShieldHeight SelectAttackHeight()
        {
            return ShieldHeight.High;
        }
    }
}
