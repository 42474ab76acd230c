/*
 * Reads and writes DurabilityUp objects. Read makes the instance when obj is null, and
 * DurabilityModReadWriter and its bases then read every stored field, because DurabilityUp stores
 * none of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class DurabilityUpReadWriter : DurabilityModReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.DurabilityUp";
        }

        public override int VERSION { get { return 274569282; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // With nonPublic set to true, Activator may use a non-public parameterless
            // constructor.
            if (obj == null)
                obj = (DurabilityUp)Activator.CreateInstance(typeof(DurabilityUp), true);

            base.Read(reader, ref obj);

            DurabilityUp Thing = (DurabilityUp)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            DurabilityUp Thing = (DurabilityUp)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            // The base list comes first, so this name ends up last.
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(DurabilityUpReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
