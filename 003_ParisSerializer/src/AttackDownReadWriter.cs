/*
 * Handles Paris.Game.Spells.AttackDown, which stores no fields of its own. Read creates the object
 * when none is supplied and leaves all reading to AttackModReadWriter, Write passes straight to
 * the base, and GetDependencies adds this class's type name. The stream layout is therefore the
 * same as the base's.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class AttackDownReadWriter : AttackModReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.AttackDown"; }

        public override int VERSION { get { return 457923739; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // Creating the concrete type here means the base readers receive an AttackDown rather
            // than null.
            if (obj == null)
            {
                obj = new Paris.Game.Spells.AttackDown();
            }
            base.Read(reader, ref obj);
            Paris.Game.Spells.AttackDown casted = ((Paris.Game.Spells.AttackDown)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.AttackDown casted = ((Paris.Game.Spells.AttackDown)(obj));
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(AttackDownReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
