/*
 * Serializes PaladinExplosionFX objects using only the GameObject2dReadWriter layout. Read creates
 * a PaladinExplosionFX if obj is null and lets the base read into it; Write calls the base and
 * stores nothing extra.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Effects;

namespace ParisSerializer
{
    public class PaladinExplosionFXReadWriter : GameObject2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Effects.PaladinExplosionFX";
        }

        public override int VERSION
        {
            get { return 1774269969; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new PaladinExplosionFX();
            }

            // After this returns, obj holds the base data and no further bytes are consumed here.
            base.Read(reader, ref obj);

            PaladinExplosionFX paladinexplosionfx = (PaladinExplosionFX)obj;

            

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            PaladinExplosionFX paladinexplosionfx = (PaladinExplosionFX)obj;

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Returns the base list with this type's name appended last.
            dependencies.Add(typeof(PaladinExplosionFXReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
