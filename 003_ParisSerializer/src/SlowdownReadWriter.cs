/*
 * Reads and writes Slowdown objects. Read creates the instance when needed and relies on
 * PlayerModReadWriter and its bases for every stored field, since Slowdown adds none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class SlowdownReadWriter : PlayerModReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.Slowdown";
        }

        public override int VERSION { get { return 698698843; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // The nonPublic flag lets a non-public constructor be used, and creating the object
            // first means base.Read fills this Slowdown.
            if (obj == null)
                obj = (Slowdown)Activator.CreateInstance(typeof(Slowdown), true);

            base.Read(reader, ref obj);

            Slowdown Thing = (Slowdown)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Slowdown Thing = (Slowdown)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            // Base entries come first and this name comes last.
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(SlowdownReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
