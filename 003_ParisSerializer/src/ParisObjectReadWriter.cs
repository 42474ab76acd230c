/*
 * Serializes the ParisObject base layer, which writes no fields beyond BinaryReadWriter, and
 * forwards the four stream hooks to the object. BeginWrite, EndWrite, BeginRead and EndRead each
 * run the base hook first and then call the same-named method on the ParisObject with the same
 * stream. Readers derived from this one, such as GameHUDReadWriter, get those calls without
 * overriding them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Engine.Scene;

namespace ParisSerializer
{
    public class ParisObjectReadWriter : BinaryReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.ParisObject"; }
        public override Int32 VERSION { get { return -723041013; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            // A new ParisObject is made only when no object was passed in. Derived readers create
            // their own type first, so this line does not replace it.
            if (obj == null)
                obj = new ParisObject();

            base.Read(reader, ref obj);

            ParisObject curObj = (ParisObject)obj;
        }

        public override void BeginWrite(System.IO.BinaryWriter writer, object obj)
        {
            base.BeginWrite(writer, obj);

            ParisObject curObj = (ParisObject)obj;

            (curObj).BeginWrite(writer);
        }

        public override void EndWrite(System.IO.BinaryWriter writer, object obj)
        {
            base.EndWrite(writer, obj);

            ParisObject curObj = (ParisObject)obj;

            (curObj).EndWrite(writer);
        }

        public override void BeginRead(System.IO.BinaryReader reader, ref object obj)
        {
            base.BeginRead(reader, ref obj);

            // This cast requires obj to be a non-null ParisObject by the time this hook runs.
            ParisObject curObj = (ParisObject)obj;

            (curObj).BeginRead(reader);
        }

        public override void EndRead(System.IO.BinaryReader reader, ref object obj)
        {
            base.EndRead(reader, ref obj);

            ParisObject curObj = (ParisObject)obj;

            (curObj).EndRead(reader);
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            ParisObject curObj = (ParisObject)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(ParisObjectReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
