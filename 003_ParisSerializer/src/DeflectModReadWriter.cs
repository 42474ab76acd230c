/*
 * Reads and writes DeflectMod objects, which add no fields, so the stream layout is exactly that
 * of PlayerModReadWriter; DeflectReadWriter builds on this class.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class DeflectModReadWriter : PlayerModReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.DeflectMod";
        }

        public override int VERSION { get { return 1448247253; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // The object is expected to come from a subclass reader such as DeflectReadWriter,
            // because this reader never creates one.
            base.Read(reader, ref obj);

            DeflectMod Thing = (DeflectMod)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            DeflectMod Thing = (DeflectMod)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // This entry follows the base entries in the list.
            dependencies.Add(typeof(DeflectModReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
