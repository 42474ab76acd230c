/*
 * A sword-fighting enemy that differs from its base only by reporting that it can be staggered;
 * Init and Reset only call the base versions.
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
    public class Scout : EnemySwordplay
    {
        public override bool CanBeStaggered { get { return true; } }


        public override void Init()
        {
            base.Init();           
        }

        public override void Reset()
        {
            base.Reset();         
        }
    }
}
