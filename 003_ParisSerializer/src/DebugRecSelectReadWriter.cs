/*
 * Serializes a Paris.Game.Recorder.DebugRecSelect on top of GameMenuReadWriter by appending two
 * Int32 values, HeadingFont and then MainFont, after the base fields. Unlike the spell readers, it
 * checks no SerializingScope, so both values are written and read under any scope.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class DebugRecSelectReadWriter : GameMenuReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Recorder.DebugRecSelect"; }

        public override int VERSION { get { return -1427249649; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new Paris.Game.Recorder.DebugRecSelect();
            }
            base.Read(reader, ref obj);
            Paris.Game.Recorder.DebugRecSelect casted = ((Paris.Game.Recorder.DebugRecSelect)(obj));
            // These must be read in the same order Write stores them, since swapping them would
            // silently exchange the two fonts without any error.
            casted.HeadingFont = reader.ReadInt32();
            casted.MainFont = reader.ReadInt32();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Recorder.DebugRecSelect casted = ((Paris.Game.Recorder.DebugRecSelect)(obj));
            writer.Write(casted.HeadingFont);
            writer.Write(casted.MainFont);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(DebugRecSelectReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
