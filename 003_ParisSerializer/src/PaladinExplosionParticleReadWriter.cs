/*
 * Serializes PaladinExplosionParticle objects through FXReadWriter alone, adding no fields. A null
 * obj is replaced with a new PaladinExplosionParticle before the base reads into it, and Write
 * hands everything to the base, so the stream holds only what the base writes.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Effects;

namespace ParisSerializer
{
    public class PaladinExplosionParticleReadWriter : FXReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Effects.PaladinExplosionParticle";
        }

        public override int VERSION
        {
            get { return 1504366111; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new PaladinExplosionParticle();
            }

            base.Read(reader, ref obj);

            // The cast fails with InvalidCastException for a non-null obj of a different type.
            PaladinExplosionParticle paladinexplosionparticle = (PaladinExplosionParticle)obj;

            

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            PaladinExplosionParticle paladinexplosionparticle = (PaladinExplosionParticle)obj;

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // This name follows the base's entries.
            dependencies.Add(typeof(PaladinExplosionParticleReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
