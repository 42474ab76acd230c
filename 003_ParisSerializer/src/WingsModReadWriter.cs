/*
 * Reads and writes WingsMod objects, which add no fields, so the bytes are those of
 * PlayerModReadWriter and its bases; WingsReadWriter extends this class.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class WingsModReadWriter : PlayerModReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.WingsMod";
        }

        public override int VERSION { get { return 558673669; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // This reader never creates the object; WingsReadWriter does that before it calls
            // down.
            base.Read(reader, ref obj);

            WingsMod Thing = (WingsMod)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            WingsMod Thing = (WingsMod)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            // Base entries stay first and this name goes last.
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(WingsModReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
