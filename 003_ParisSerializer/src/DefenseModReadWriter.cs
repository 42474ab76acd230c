/*
 * Handles Paris.Game.Spells.DefenseMod by deferring entirely to PlayerModReadWriter, adding
 * nothing to the stream, and appending its own type name to the dependency list. Read has no null
 * check and creates no object, so DefenseDownReadWriter and DefenseUpReadWriter create the
 * concrete object before calling it.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class DefenseModReadWriter : PlayerModReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.DefenseMod"; }

        public override int VERSION { get { return -101995931; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            base.Read(reader, ref obj);
            Paris.Game.Spells.DefenseMod casted = ((Paris.Game.Spells.DefenseMod)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.DefenseMod casted = ((Paris.Game.Spells.DefenseMod)(obj));
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(DefenseModReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
