/*
 * Handles Paris.Game.Spells.EnergyMod by deferring entirely to PlayerModReadWriter, adding nothing
 * to the stream, and appending its own type name to the dependency list. Read has no null check
 * and creates no object, so BlessingReadWriter and CurseReadWriter create the concrete object
 * before calling it.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class EnergyModReadWriter : PlayerModReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.EnergyMod"; }

        public override int VERSION { get { return -601140879; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            base.Read(reader, ref obj);
            Paris.Game.Spells.EnergyMod casted = ((Paris.Game.Spells.EnergyMod)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.EnergyMod casted = ((Paris.Game.Spells.EnergyMod)(obj));
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(EnergyModReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
