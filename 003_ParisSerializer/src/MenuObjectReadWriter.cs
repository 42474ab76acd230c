/*
 * Handles MenuObject, which adds no serialized fields to the GameObject2d layout. Its one addition
 * is an EndRead override that runs the object's EndRead hook after the base chain's hook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Engine.Scene;

namespace ParisSerializer
{
    public class MenuObjectReadWriter : GameObject2dReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.MenuObject"; }
        public override Int32 VERSION { get { return 1184855371; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            // Derived control readers such as GaugeBarReadWriter create their own type before
            // calling here. This fallback therefore only runs when this reader is called with no
            // object.
            if (obj == null)
                obj = new MenuObject();

            base.Read(reader, ref obj);

            MenuObject curObj = (MenuObject)obj;
        }

        public override void EndRead(System.IO.BinaryReader reader, ref object obj)
        {
            base.EndRead(reader, ref obj);

            MenuObject curObj = (MenuObject)obj;

            ((ParisObject)curObj).EndRead(reader);
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            MenuObject curObj = (MenuObject)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(MenuObjectReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
