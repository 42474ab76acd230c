/*
 * Serializes WeaponProjectile objects by reusing the ProjectileReadWriter layout, which in turn
 * carries the Actor2dReadWriter data and the projectile settings. Read creates a WeaponProjectile
 * when obj is null; neither Read nor Write adds anything after the base, so the stream is the
 * Projectile stream.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor.Projectiles;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class WeaponProjectileReadWriter : ProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.WeaponProjectile";
        }

        public override int VERSION
        {
            get { return 1596835731; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Built here so the Projectile fields land on a WeaponProjectile.
                obj = new WeaponProjectile();
            }

            base.Read(reader, ref obj);

            WeaponProjectile weaponprojectile = (WeaponProjectile)obj;

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            WeaponProjectile weaponprojectile = (WeaponProjectile)obj;

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Follows ProjectileReadWriter's own name in the list.
            dependencies.Add(typeof(WeaponProjectileReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
