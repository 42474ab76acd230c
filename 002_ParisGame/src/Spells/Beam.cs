/*
 * Beam status mod that fires pooled projectiles on request. Init pools three projectiles, but only
 * outside editor mode and only when ProjectilePath is set. Shoot, called from outside with a
 * position and a direction, launches a projectile and spawns a flash from SpellApplyFXPath that
 * matches the target's facing. It also plays ShootSound. Nothing happens when ProjectilePath is
 * empty.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Paris.Damage;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Context;
using Paris.Engine.Effects;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Physic;
using Paris.Engine.Scene;
using Paris.Game.Actor;
using Paris.Game.Progression;
using Paris.Game.System;

namespace Paris.Game.Spells
{
    public class Beam : BeamMod
    {
        [ActorPath("Projectiles", typeof(Projectile))]
        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Beam"), Description("The beam projectile")]
        public string ProjectilePath { get; set; } = "";

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Beam"), Description("The beam projectile's speed")]
        public float ProjectileSpeed { get; set; }

        [GameObjectAttributes(GameObjectAttributes.PropertyScope.External)]
        [Category("Sounds"), Description("")]
        public SoundID ShootSound { get; set; } = new SoundID();

        public Beam()
        {
            _statusEffect = PlayerStatus.StatusEffect.Beam;
        }

        /// <summary>
        /// Reports false for SpellApplyFXOnceOnPlayer; Shoot uses SpellApplyFXPath itself as a
        /// flash on each shot.
        /// </summary>
        protected override bool SpellApplyFXOnceOnPlayer
        {
            get { return false; }
        }

        public override void Init()
        {
            base.Init();

            if(!ContextManager.Singleton.EditorMode && !string.IsNullOrEmpty(ProjectilePath))
                GameObjectPoolManager.Singleton.AddPool(ProjectilePath, 3);
        }

        public override void Apply(Player player)
        {
            base.Apply(player);
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
        }

        public void Shoot(Vector3 pos, Vector3 dir)
        {
            if(!string.IsNullOrEmpty(ProjectilePath))
            {
                Projectile projectile = GameObjectPoolManager.Singleton.SpawnObject<Projectile>(ProjectilePath, pos);
                // The third argument is dir scaled by ProjectileSpeed; for example, dir (1,0,0) at
                // speed 300 gives (300,0,0).
                projectile.Throw(Vector3.Zero, Vector3.Zero, dir * ProjectileSpeed);
				
                FX flashFX = GameObjectPoolManager.Singleton.SpawnObject<FX>(SpellApplyFXPath, pos);
                // Flash needs the target set, since it copies Target's horizontal flip.
                flashFX.HorizontalFlipped = Target.HorizontalFlipped;

                // Vertical shots rotate the flash: dir.Y of 1 gives +90 degrees, and -1 gives -90.
                // With a horizontal dir the rotation is left as it is.
                if(dir.Y != 0.0f)
                    flashFX.Animator.Rotation = MathHelper.PiOver2 * dir.Y;
				
                AudioManager.Singleton.PlaySound(ShootSound);
            }
        }
    }
}
