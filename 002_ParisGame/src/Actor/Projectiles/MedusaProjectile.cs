/*
 * Medusa's projectile: it cannot be deflected, passes through platforms, wounds players while
 * treating shields as vulnerable, and petrifies a Paladin it hits, but only where the recorder
 * lacks authority, broadcasting RecordedPaladinPetrified as well.
 */
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Game.Recorder;

namespace Paris.Game.Actor.Projectiles
{
    public class MedusaProjectile : EnemyProjectile
    {
        public static string PROJECT_TEMPLATE = @"Projectiles\MedusaProjectile";

        public MedusaProjectile()
        {
            Deflectable = false;
        }

        public override void Init()
        {
            base.Init();
            // Replaces whatever damage flags the base set, so this projectile damages players with
            // a wound.
            _damageInfo.DamageProperties = DamageFlag.DamagesPlayer | DamageFlag.Wound;
            _damageInfo.TreatShieldAsVulnerability = true;
        }

        public override void Throw(Vector3 acceleration, Vector3 speed, Vector3 maxSpeed)
        {
            base.Throw(acceleration, speed, maxSpeed);
            // Cancels any throw rotation from AnimatedProjectile, so the sprite stays unrotated in
            // flight.
            Animator.Rotation = 0;
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            // Set after base.Tick on every tick, so platforms never stop the projectile.
            BodyComponent.FallThru = true;
        }

        protected override void OnHitTarget(AttackResult attackResult)
        {
            base.OnHitTarget(attackResult);

            if (attackResult.Victim is Paladin)
            {
                // Petrify runs only where the recorder has no authority, and RecordedPaladinPetrified is sent
                // alongside it.
                if (!RecorderManager.Singleton.HasAuthority)
                {
                    (attackResult.Victim as Paladin).OnPetrify();
                    SendMessageAll(GameMessageType.RecordedPaladinPetrified, null);
                }
            }
        }
    }
}
