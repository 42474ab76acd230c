/*
 * Serializes PaladinExplosionStrand objects with nothing beyond the GameObject2dReadWriter data.
 * Read instantiates a PaladinExplosionStrand when given null so the base has an object to fill,
 * and Write simply defers to the base without adding bytes.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Effects;

namespace ParisSerializer
{
    public class PaladinExplosionStrandReadWriter : GameObject2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Effects.PaladinExplosionStrand";
        }

        public override int VERSION
        {
            get { return -1644480295; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new PaladinExplosionStrand();
            }

            // All stream reading for this type happens inside the base call.
            base.Read(reader, ref obj);

            PaladinExplosionStrand paladinexplosionstrand = (PaladinExplosionStrand)obj;

            

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            PaladinExplosionStrand paladinexplosionstrand = (PaladinExplosionStrand)obj;

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // The list from the base is extended in place with this type's assembly-qualified name
            // and returned.
            dependencies.Add(typeof(PaladinExplosionStrandReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
