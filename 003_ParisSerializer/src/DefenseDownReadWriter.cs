/*
 * Handles Paris.Game.Spells.DefenseDown, which adds nothing to the stream beyond the
 * DefenseModReadWriter layout. Read supplies the object and defers to the base, Write defers
 * entirely, and GetDependencies appends this class's type name.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class DefenseDownReadWriter : DefenseModReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.DefenseDown"; }

        public override int VERSION { get { return 358383712; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // DefenseModReadWriter has no null check of its own, so a DefenseDown is made here
                // when none is supplied.
                obj = new Paris.Game.Spells.DefenseDown();
            }
            base.Read(reader, ref obj);
            Paris.Game.Spells.DefenseDown casted = ((Paris.Game.Spells.DefenseDown)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.DefenseDown casted = ((Paris.Game.Spells.DefenseDown)(obj));
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(DefenseDownReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
