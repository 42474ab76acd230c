/*
 * A staggerable sword enemy locked to a high guard. Reset grants a shield before the base reset
 * and forces High height after it, Init disables guard changes, and every attack uses High.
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
    public class ShieldScout : EnemySwordplay
    {
        public override bool CanBeStaggered { get { return true; } }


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
