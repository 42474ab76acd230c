/*
 * Enemy projectile that shakes the active scene's camera when it hits a wall. Only instances with
 * IsMaster set shake the camera, using GroundHitShake as the shake amount and
 * GroundHitShakeDuration as its length.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Engine.Physic;
using Paris.Damage;
using Paris.Game.System;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.System;
using Paris.Engine.Context;
using Paris.Engine.Messaging;
using Paris.Engine.Gameplay;
using Paris.Engine.Types;
using Paris.Game.Combat;
using Paris.Game.Recorder;
using Paris.System.FSM;
using Paris.Engine.Scene;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.System.Input;

namespace Paris.Game.Actor.Projectiles
{
    public class RavenousSword : EnemyProjectile
    {
        /// <summary>
        /// Not an editor property, so it is set only from code.
        /// </summary>
        public bool IsMaster { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("")]
        public Vector2 GroundHitShake { get; set; } = new Vector2(0f, 2f);

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.Instance), Category("Class"), Description("")]
        public float GroundHitShakeDuration { get; set; } = 0.05f;

        protected override void OnHitWall()
        {
            base.OnHitWall();
            if (IsMaster)
            {
                Scene2d.Active.ApplyGeneralCameraShake(GroundHitShake, GroundHitShakeDuration);
            }
        }
    }
}
