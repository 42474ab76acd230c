/*
 * Enemy projectile whose Reset replaces the collision mask with CollisionFlag.None, overriding the
 * CollisionFlag.Case value set in AnimatedProjectile.Reset.
 */
using Paris.Engine.Physic;
using Paris.Damage;
using Paris.Game.System;
using Paris.Engine;
using Paris.Engine.System;
using Paris.Engine.Messaging;
using Paris.Engine.Types;
using Paris.Game.Combat;
using Paris.Engine.Scene;
using Paris.Engine.Graphics.Animations;
using Microsoft.Xna.Framework;

namespace Paris.Game.Actor.Projectiles
{
    public class WizardProjectile : EnemyProjectile
    {
        public override void Reset()
        {
            base.Reset();
            if (BodyComponent != null)
            {
                BodyComponent.CollisionMask = CollisionFlag.None;
            }
        }
    }
}
