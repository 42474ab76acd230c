/*
 * Handles Paris.Game.Spells.MindControl, which adds no fields of its own on top of
 * PlayerModReadWriter. Read supplies the object and defers to the base, Write defers entirely, and
 * GetDependencies appends this class's type name.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class MindControlReadWriter : PlayerModReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Spells.MindControl"; }

        public override int VERSION { get { return 756785116; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Creating the concrete type here means the base readers receive a MindControl
                // rather than null.
                obj = new Paris.Game.Spells.MindControl();
            }
            base.Read(reader, ref obj);
            Paris.Game.Spells.MindControl casted = ((Paris.Game.Spells.MindControl)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Spells.MindControl casted = ((Paris.Game.Spells.MindControl)(obj));
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(MindControlReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
