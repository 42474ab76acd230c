/*
 * A projectile whose only change from EnemyProjectile is clearing its body's collision mask to
 * CollisionFlag.None on every reset, whenever a body exists.
 */
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.System;
using Paris.Game.Combat;
using Paris.Game.System;
using Paris.System.FSM;

namespace Paris.Game.Actor.Projectiles {
    public class PutridPaladinProjectile : EnemyProjectile {
        #region Behaviors
        public override void Reset() {
            base.Reset();

            if (BodyComponent != null) {
                BodyComponent.CollisionMask = CollisionFlag.None;
            }
        }
        #endregion
    }
}
