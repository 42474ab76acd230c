using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;

namespace Paris.Game.Actor.Projectiles
{
    /// <summary>
    /// A flame Beelzebub drops while flying over: it falls, and where it lands it burns the
    /// ground (BurnGroundSound) until its time runs out, hurting whoever walks into it.
    /// </summary>
    public class BeelzebubFireflyProjectile : EnemyProjectile
    {
        private const string BURN_ANIMATION = "Burn";

        private bool _burning;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Class)]
        [Category("Sounds"), Description("Played when the flame lands")]
        public SoundID BurnGroundSound { get; set; } = new SoundID();

        public override void Reset()
        {
            base.Reset();
            _burning = false;
        }

        protected override void OnHitWall()
        {
            if (_burning)
            {
                return;
            }

            // Landing: the flame stays where it fell and burns for a full TimeLimit.
            if (BodyComponent.HasCollidedWithPlayfieldOnY && BodyComponent.Displacement.Speed.Y >= 0f)
            {
                _burning = true;
                _timeAlive = 0f;
                BodyComponent.Displacement.Speed = Vector3.Zero;
                BodyComponent.Displacement.MaxSpeed = Vector3.Zero;
                BodyComponent.Displacement.Acceleration = Vector3.Zero;
                if (Animator.HasAnimationByName(BURN_ANIMATION))
                {
                    PlayAnimation(BURN_ANIMATION);
                }
                AudioManager.Singleton.PlaySound(BurnGroundSound);
                return;
            }

            base.OnHitWall();
        }
    }
}
