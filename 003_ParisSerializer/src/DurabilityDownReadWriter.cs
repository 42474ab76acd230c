/*
 * Handles Paris.Game.Spells.DurabilityDown, which adds no fields of its own on top of
 * DurabilityModReadWriter. Read supplies the object and defers to the base, Write defers entirely,
 * and GetDependencies appends this class's type name.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class DurabilityDownReadWriter : DurabilityModReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.DurabilityDown"; }

        public override int VERSION { get { return -694257013; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Creating the concrete type here means the base readers receive a DurabilityDown
                // rather than null.
                obj = new Paris.Game.Spells.DurabilityDown();
            }
            base.Read(reader, ref obj);
            Paris.Game.Spells.DurabilityDown casted = ((Paris.Game.Spells.DurabilityDown)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.DurabilityDown casted = ((Paris.Game.Spells.DurabilityDown)(obj));
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(DurabilityDownReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
