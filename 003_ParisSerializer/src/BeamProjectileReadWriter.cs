/*
 * Serializes BeamProjectile objects by handing all work to AnimatedProjectileReadWriter, adding no
 * fields of its own to the stream. Read creates a fresh BeamProjectile only when given null, so
 * the base fills that instance, and Write passes straight through.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor.Projectiles;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class BeamProjectileReadWriter : AnimatedProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.BeamProjectile";
        }

        public override int VERSION
        {
            get { return 1074562060; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new BeamProjectile();
            }

            // Called after creation so the base reads into the BeamProjectile rather than into
            // null.
            base.Read(reader, ref obj);

            BeamProjectile beamprojectile = (BeamProjectile)obj;

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            BeamProjectile beamprojectile = (BeamProjectile)obj;

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Adds this type's assembly-qualified name after whatever the base listed.
            dependencies.Add(typeof(BeamProjectileReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
