/*
 * Reads and writes Deflect objects. Read creates the instance if none is given and then lets
 * DeflectModReadWriter and its bases fill every stored field, since Deflect adds none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class DeflectReadWriter : DeflectModReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.Deflect";
        }

        public override int VERSION { get { return 1279210667; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // With nonPublic set to true, a non-public constructor can be used.
            if (obj == null)
                obj = (Deflect)Activator.CreateInstance(typeof(Deflect), true);

            base.Read(reader, ref obj);

            Deflect Thing = (Deflect)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Deflect Thing = (Deflect)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            // The dependency list grows from the base down, so this entry comes after the one
            // DeflectModReadWriter adds.
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(DeflectReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
