/*
 * Handles Paris.Game.Spells.Blessing, which adds nothing to the stream beyond what
 * EnergyModReadWriter stores. Read supplies a Blessing when none is given and defers to the base,
 * Write defers entirely, and GetDependencies appends this class's type name.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class BlessingReadWriter : EnergyModReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.Blessing"; }

        public override int VERSION { get { return -1927077834; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // EnergyModReadWriter has no null check of its own, so the concrete Blessing must
                // be made here before the base call.
                obj = new Paris.Game.Spells.Blessing();
            }
            base.Read(reader, ref obj);
            Paris.Game.Spells.Blessing casted = ((Paris.Game.Spells.Blessing)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.Blessing casted = ((Paris.Game.Spells.Blessing)(obj));
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(BlessingReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
