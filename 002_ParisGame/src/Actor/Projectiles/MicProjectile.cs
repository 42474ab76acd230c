/*
 * An enemy projectile for a thrown microphone that keeps the base throw motion but starts
 * unrotated and ignores platforms.
 */
using Paris.Game.Actor;
using Paris.Game.Combat;
using Paris.Game.Effects;
using Paris.Game.System;
using Paris.System;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Paris.Damage;
using Paris.Engine.Physic;

namespace Paris.Game.Actor.Projectiles
{
    public class MicProjectile : EnemyProjectile
    {
        public static string PROJECT_TEMPLATE = "Projectiles\\MicProjectile";

        public override void Throw(Vector3 acceleration, Vector3 speed, Vector3 maxSpeed)
        {
            base.Throw(acceleration, speed, maxSpeed);
            // Set after base.Throw so any rotation the base applies is overwritten with 0.
            Animator.Rotation = 0.0f;    
        }

        // lets the microphone fall through platforms
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            BodyComponent.FallThru = true;
        }
    }
}
