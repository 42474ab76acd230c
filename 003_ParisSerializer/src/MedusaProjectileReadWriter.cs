/*
 * Serializes MedusaProjectile objects by deferring completely to EnemyProjectileReadWriter; no
 * MedusaProjectile-specific fields enter the stream. Read supplies a new MedusaProjectile when obj
 * is null before the base fills it, and Write calls the base unchanged, so the byte layout is
 * exactly the base layout.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor.Projectiles;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class MedusaProjectileReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.MedusaProjectile";
        }

        public override int VERSION
        {
            get { return -1520335613; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new MedusaProjectile();
            }

            base.Read(reader, ref obj);

            // Throws InvalidCastException if the caller passed an object of another type.
            MedusaProjectile medusaprojectile = (MedusaProjectile)obj;

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            MedusaProjectile medusaprojectile = (MedusaProjectile)obj;

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // The name goes after the base list's entries.
            dependencies.Add(typeof(MedusaProjectileReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
