/*
 * Registers a reader-writer for global settings that stores no fields of its own. Read and Write
 * only delegate to BinaryReadWriter, so the record is exactly what the base writes.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Paris;
using Paris.Engine;


using Paris.Engine.Data;

namespace ParisSerializer
{
    public class GlobalSettingsReadWriter : BinaryReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Data.GlobalSettings";
        }

        public override int VERSION
        {
            get
            {
                return 1921650588;
            }
        }

        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            // Unlike the cutscene readers, this one creates no instance when obj is null; obj
            // holds whatever base.Read leaves in it.
            base.Read(reader, ref obj);
            var globalSettings = ((Paris.Engine.Data.GlobalSettings)(obj));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var globalSettings = ((Paris.Engine.Data.GlobalSettings)(obj));
        }

        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(GlobalSettingsReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }
}
