/*
 * Serializes a GaugeBar as the MenuObject fields followed by its background path, bar color, bar
 * path and bar region, but only in Editor or Game serializing scope. Read and Write use the same
 * scope test. A stream written in another scope carries none of these fields and must also be read
 * outside those scopes. Otherwise the reader consumes bytes that belong to whatever follows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;

namespace ParisSerializer
{
    public class GaugeBarReadWriter : MenuObjectReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.Menu.Control.GaugeBar"; }
        public override Int32 VERSION { get { return -247642690; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new GaugeBar();

            base.Read(reader, ref obj);

            GaugeBar curObj = (GaugeBar)obj;

            // ParisObject.SerializingScope is static state shared by every readwriter here, so it
            // must hold the same value while writing and while reading.
            if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Editor || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game)
            {
                curObj.BackgroundPath = reader.ReadString();
                // The color is stored as four single bytes in R, G, B, A order, matching Write.
                Byte cBarColor_R = reader.ReadByte();
                Byte cBarColor_G = reader.ReadByte();
                Byte cBarColor_B = reader.ReadByte();
                Byte cBarColor_A = reader.ReadByte();
                curObj.BarColor = new Color(cBarColor_R, cBarColor_G, cBarColor_B, cBarColor_A);
                curObj.BarPath = reader.ReadString();
                // The region takes four Int32 values, 16 bytes. With the 4 color bytes, the fixed
                // part of this block is 20 bytes, plus the two length-prefixed path strings.
                Int32 cBarRegion_X = reader.ReadInt32();
                Int32 cBarRegion_Y = reader.ReadInt32();
                Int32 cBarRegion_Width = reader.ReadInt32();
                Int32 cBarRegion_Height = reader.ReadInt32();
                curObj.BarRegion = new Rectangle(cBarRegion_X, cBarRegion_Y, cBarRegion_Width, cBarRegion_Height);
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            GaugeBar curObj = (GaugeBar)obj;

            if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Editor || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game)
            {
                // Null paths are written as empty strings, so they come back as "" after a round
                // trip.
                writer.Write((curObj.BackgroundPath) == null ? "" : curObj.BackgroundPath);
                writer.Write((curObj.BarColor).R);
                writer.Write((curObj.BarColor).G);
                writer.Write((curObj.BarColor).B);
                writer.Write((curObj.BarColor).A);
                writer.Write((curObj.BarPath) == null ? "" : curObj.BarPath);
                writer.Write(curObj.BarRegion.X);
                writer.Write(curObj.BarRegion.Y);
                writer.Write(curObj.BarRegion.Width);
                writer.Write(curObj.BarRegion.Height);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(GaugeBarReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
