/*
 * Serializes the shared fields of an input action to and from a binary stream, after the fields of
 * the BinaryReadWriter base. Read and Write must keep the same order: an Int32 action type, then a
 * string name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.System.Input;

namespace ParisSerializer
{
    public class BaseInputActionReadWriter : BinaryReadWriter
    {
        public override String LinkedClass() { return "Paris.System.Input.BaseInputAction"; }
        public override Int32 VERSION { get { return 1849787060; } }

        /// <summary>
        /// Read does not create the object. obj must already be a BaseInputAction, as it is when
        /// InputActionReadWriter creates one before calling here.
        /// </summary>
        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            base.Read(reader, ref obj);

            BaseInputAction curObj = (BaseInputAction)obj;

            curObj.ActionType = (ActionType)(reader.ReadInt32());
            curObj.Name = reader.ReadString();
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            BaseInputAction curObj = (BaseInputAction)obj;

            writer.Write((Int32)curObj.ActionType);
            // A null name is written as an empty string, so it reads back as "" rather than null.
            writer.Write((curObj.Name) == null ? "" : curObj.Name);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(BaseInputActionReadWriter).AssemblyQualifiedName);
            dependencies.Add(typeof(ActionType).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
