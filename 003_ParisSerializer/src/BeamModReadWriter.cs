/*
 * Reads and writes BeamMod objects, which add no fields of their own, so the stream holds only
 * what PlayerModReadWriter and its bases write.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class BeamModReadWriter : PlayerModReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.BeamMod";
        }

        public override int VERSION { get { return -38934098; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // This reader never creates an instance, so obj must already hold the object when it
            // gets here.
            base.Read(reader, ref obj);

            BeamMod Thing = (BeamMod)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            BeamMod Thing = (BeamMod)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Appended after the base entries, so the list runs from the most basic reader to this
            // one.
            dependencies.Add(typeof(BeamModReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
