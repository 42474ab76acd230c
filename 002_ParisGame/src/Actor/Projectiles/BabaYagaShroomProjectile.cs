/*
 * An enemy projectile that bounces along the floor instead of being removed there. Each floor
 * contact plays a sound (when on screen), launches the projectile upward with a fixed horizontal
 * speed and counts one bounce. It cannot be deflected, has no time limit, and ignores the
 * playfield's X and Y boundaries after every reset. Only when a positive BounceLimit is exceeded
 * does a wall hit fall through to the base handling.
 */
using Paris.Game.Combat;
using Paris.System.FSM;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Graphics;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Engine.System;
using Paris.Game.System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace Paris.Game.Actor.Projectiles {
    public class BabaYagaShroomProjectile : EnemyProjectile {
        #region Editor Attributes

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("Vertical speed impulse to apply when the Shroom Drop projectile bounces")]
        public float BounceImpulse { get; set; } = -170f;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("Constant horizontal speed to activate after the Shroom Drop projectile bounces")]
        public float PostBounceHorizontalSpeed { get; set; } = 65f;
        
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Class")]
        [global::System.ComponentModel.Description("Maximum number of bounces before destroying (0 = infinite bounce)")]
        public int BounceLimit { get; set; } = 0;

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Editor)]
        [global::System.ComponentModel.Category("Sounds")]
        [global::System.ComponentModel.Description("Sound to be played when bouncing on a floor causes a rebound.")]
        public SoundID BounceSound { get; set; } = new SoundID();
        #endregion

        public BabaYagaShroomProjectile() {
            // Set once in the constructor, so every instance, pooled or not, refuses deflection.
            Deflectable=false;
        }
        
        public override bool HasTimeLimit => false;
        private int _bounceCounter = 0;
        #region Behaviors

        public override void Reset() {
            base.Reset();
            if (BodyComponent != null) {
                // Boundary collision is switched off on every reuse, so only playfield contact
                // reaches OnHitWall as a bounce.
                BodyComponent.CollideWithBoundaryX = false;
                BodyComponent.CollideWithBoundaryY = false;
            }
            if (_damageInfo != null)
                _damageInfo.AttackID = int.MinValue;
            // Cleared so a pooled instance gets its full bounce allowance again.
            _bounceCounter = 0;
        }

        protected override void OnHitWall() {
            // Only vertical playfield contact counts as a bounce. A hit on X alone changes neither
            // speed nor counter.
            if (BodyComponent.HasCollidedWithPlayfieldOnY) {
                // The sound plays only while the projectile is visible, so off-screen bounces are
                // silent.
                if (IsVisibleOnScreen) {
                    AudioManager.Singleton.PlaySound(BounceSound, -1);
                }
                // Speed is replaced outright rather than reflected, so every bounce has the same
                // height and forward speed. For example, with the defaults and facing right the
                // speed becomes (65, -170, 0) after InvertFacing, whatever the incoming speed was.
                BodyComponent.Displacement.Speed = new Vector3(PostBounceHorizontalSpeed, BounceImpulse, 0).InvertFacing(IsFacingRight);
                // Caps the horizontal max speed at the same value, keeping forward motion constant
                // after the bounce.
                BodyComponent.Displacement.MaxSpeed = BodyComponent.Displacement.MaxSpeed.WithX(PostBounceHorizontalSpeed).InvertFacing(IsFacingRight);
                _bounceCounter++;
            }

            // The counter must go past the limit. With BounceLimit 2, bounces 1 and 2 continue,
            // and the third floor hit (counter 3) hands over to the base wall handling.
            if(BounceLimit > 0 && _bounceCounter > BounceLimit)
                base.OnHitWall();
        }
        #endregion
    }
}
