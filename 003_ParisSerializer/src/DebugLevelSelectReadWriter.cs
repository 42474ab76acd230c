/*
 * Reads and writes a DebugLevelSelect as the GameMenu layout followed by two Int32 font values,
 * the heading font before the main font.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Menu;

namespace ParisSerializer
{
    public class DebugLevelSelectReadWriter : GameMenuReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.Menu.DebugLevelSelect"; }
        public override Int32 VERSION { get { return -1427249649; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            // The object is created before base.Read so that the GameMenuReadWriter chain fills
            // the menu fields on this same instance and the later cast succeeds.
            if (obj == null)
                obj = new DebugLevelSelect();

            base.Read(reader, ref obj);

            DebugLevelSelect curObj = (DebugLevelSelect)obj;

            // These two reads must match the order of the writes in Write, or the two fonts swap.
            curObj.HeadingFont = reader.ReadInt32();
            curObj.MainFont = reader.ReadInt32();
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            DebugLevelSelect curObj = (DebugLevelSelect)obj;

            writer.Write(curObj.HeadingFont);
            writer.Write(curObj.MainFont);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(DebugLevelSelectReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
