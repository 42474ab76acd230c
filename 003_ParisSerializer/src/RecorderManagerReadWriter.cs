/*
 * Handles Paris.Game.Recorder.RecorderManager, which stores nothing beyond what
 * ParisObjectReadWriter stores. Read creates the manager when the caller passes none and then
 * defers to the base, Write defers entirely, and GetDependencies appends this class's type name.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class RecorderManagerReadWriter : ParisObjectReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Recorder.RecorderManager"; }

        public override int VERSION { get { return -557063273; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // Creating the concrete type here means the base reader fills a RecorderManager
                // rather than receiving null.
                obj = new Paris.Game.Recorder.RecorderManager();
            }
            base.Read(reader, ref obj);
            Paris.Game.Recorder.RecorderManager casted = ((Paris.Game.Recorder.RecorderManager)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Recorder.RecorderManager casted = ((Paris.Game.Recorder.RecorderManager)(obj));
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(RecorderManagerReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
