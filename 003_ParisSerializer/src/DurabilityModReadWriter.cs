/*
 * Reads and writes DurabilityMod objects, which add no fields of their own, so their stream layout
 * is exactly that of PlayerModReadWriter.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class DurabilityModReadWriter : PlayerModReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.DurabilityMod";
        }

        public override int VERSION { get { return 514416901; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // Unlike DurabilityUpReadWriter, this reader never creates the object, so callers pass
            // an existing instance or go through a subclass reader.
            base.Read(reader, ref obj);

            // The cast throws InvalidCastException if obj holds some other type.
            DurabilityMod Thing = (DurabilityMod)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            DurabilityMod Thing = (DurabilityMod)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(DurabilityModReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
