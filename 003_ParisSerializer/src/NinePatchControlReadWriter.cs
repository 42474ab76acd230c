/*
 * Serializes a NinePatchControl as the MenuObject fields followed by four unsigned margins, a size
 * rectangle, a stretch flag and a texture path, in Editor or Game serializing scope only. Read
 * mirrors Write field by field, and both check the same scope. A stream written outside those
 * scopes holds none of these values.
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
    public class NinePatchControlReadWriter : MenuObjectReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.Menu.Control.NinePatchControl"; }
        public override Int32 VERSION { get { return -1616199502; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new NinePatchControl();

            base.Read(reader, ref obj);

            NinePatchControl curObj = (NinePatchControl)obj;

            if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Editor || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game)
            {
                // Margins are read as UInt32 in bottom, left, right, top order, matching Write.
                // Swapping any two lines would silently exchange those values.
                curObj.MarginBottom = reader.ReadUInt32();
                curObj.MarginLeft = reader.ReadUInt32();
                curObj.MarginRight = reader.ReadUInt32();
                curObj.MarginTop = reader.ReadUInt32();
                // Size is a full Rectangle of four Int32 values: X, Y, Width, Height. Together
                // with the 16 margin bytes and the one-byte stretch flag, the fixed part is 33
                // bytes before the texture path string.
                Int32 cSize_X = reader.ReadInt32();
                Int32 cSize_Y = reader.ReadInt32();
                Int32 cSize_Width = reader.ReadInt32();
                Int32 cSize_Height = reader.ReadInt32();
                curObj.Size = new Rectangle(cSize_X, cSize_Y, cSize_Width, cSize_Height);
                curObj.StretchMiddle = reader.ReadBoolean();
                curObj.TexturePath = reader.ReadString();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            NinePatchControl curObj = (NinePatchControl)obj;

            if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Editor || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game)
            {
                // Each margin is written as a four-byte unsigned value, which ReadUInt32 expects
                // on the other side.
                writer.Write(curObj.MarginBottom);
                writer.Write(curObj.MarginLeft);
                writer.Write(curObj.MarginRight);
                writer.Write(curObj.MarginTop);
                writer.Write((curObj.Size).X);
                writer.Write((curObj.Size).Y);
                writer.Write((curObj.Size).Width);
                writer.Write((curObj.Size).Height);
                writer.Write(curObj.StretchMiddle);
                // A null texture path is stored as an empty string.
                writer.Write((curObj.TexturePath) == null ? "" : curObj.TexturePath);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(NinePatchControlReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
