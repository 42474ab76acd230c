/*
 * Serializes MicProjectile objects with the EnemyProjectileReadWriter layout and nothing more.
 * When Read receives null it first creates a MicProjectile for the base to populate; Write
 * forwards to the base as is.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor.Projectiles;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class MicProjectileReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.MicProjectile";
        }

        public override int VERSION
        {
            get { return 508930207; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Creating it here means the base fills a MicProjectile rather than null.
                obj = new MicProjectile();
            }

            base.Read(reader, ref obj);

            MicProjectile micprojectile = (MicProjectile)obj;

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            MicProjectile micprojectile = (MicProjectile)obj;

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Adds this type's assembly-qualified name to the end of the base list and returns
            // that same list.
            dependencies.Add(typeof(MicProjectileReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
