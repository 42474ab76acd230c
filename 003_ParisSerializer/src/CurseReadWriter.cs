/*
 * Handles Paris.Game.Spells.Curse, which adds nothing to the stream beyond what
 * EnergyModReadWriter stores. Read supplies a Curse when none is given and defers to the base,
 * Write defers entirely, and GetDependencies appends this class's type name.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class CurseReadWriter : EnergyModReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.Curse"; }

        public override int VERSION { get { return -1912089016; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // EnergyModReadWriter has no null check of its own, so the concrete Curse must be
                // made here before the base call.
                obj = new Paris.Game.Spells.Curse();
            }
            base.Read(reader, ref obj);
            Paris.Game.Spells.Curse casted = ((Paris.Game.Spells.Curse)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.Curse casted = ((Paris.Game.Spells.Curse)(obj));
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(CurseReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
