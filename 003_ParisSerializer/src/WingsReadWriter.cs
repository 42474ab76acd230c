/*
 * Reads and writes Wings objects. Read creates the instance when needed, and WingsModReadWriter
 * and its bases then fill every stored field, since Wings adds none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class WingsReadWriter : WingsModReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.Wings";
        }

        public override int VERSION { get { return 1232686818; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // With nonPublic set to true, a non-public parameterless constructor can be used.
            if (obj == null)
                obj = (Wings)Activator.CreateInstance(typeof(Wings), true);

            base.Read(reader, ref obj);

            Wings Thing = (Wings)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Wings Thing = (Wings)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            // The list runs from the most basic reader, through WingsModReadWriter, to this one.
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(WingsReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
