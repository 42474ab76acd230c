/*
 * Serializes a MenuTextureControl as the MenuObject fields followed by color, offset, texture
 * path, scale and vertical flip, in Editor or Game serializing scope only. Write and Read test the
 * same scope and keep the same field order. Both sides must therefore run under matching
 * ParisObject.SerializingScope values.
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
    public class MenuTextureControlReadWriter : MenuObjectReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.Menu.Control.MenuTextureControl"; }
        public override Int32 VERSION { get { return -1476204531; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new MenuTextureControl();

            base.Read(reader, ref obj);

            MenuTextureControl curObj = (MenuTextureControl)obj;

            if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Editor || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game)
            {
                // The color is four bytes in R, G, B, A order.
                Byte cColor_R = reader.ReadByte();
                Byte cColor_G = reader.ReadByte();
                Byte cColor_B = reader.ReadByte();
                Byte cColor_A = reader.ReadByte();
                curObj.Color = new Color(cColor_R, cColor_G, cColor_B, cColor_A);
                // The fixed-size part of this block is 4 color bytes, 8 offset bytes, 4 scale
                // bytes and 1 flag byte, 17 bytes in all. The length-prefixed path string sits
                // between the offset and the scale.
                Single cOffset_X = reader.ReadSingle();
                Single cOffset_Y = reader.ReadSingle();
                curObj.Offset = new Vector2(cOffset_X, cOffset_Y);
                curObj.Path = reader.ReadString();
                curObj.Scale = reader.ReadSingle();
                // BinaryWriter stores a bool as one byte, and ReadBoolean treats any nonzero byte
                // as true.
                curObj.VerticalFlip = reader.ReadBoolean();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            MenuTextureControl curObj = (MenuTextureControl)obj;

            if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Editor || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game)
            {
                writer.Write((curObj.Color).R);
                writer.Write((curObj.Color).G);
                writer.Write((curObj.Color).B);
                writer.Write((curObj.Color).A);
                writer.Write(curObj.Offset.X);
                writer.Write(curObj.Offset.Y);
                // A null path is written as an empty string and reads back as "".
                writer.Write((curObj.Path) == null ? "" : curObj.Path);
                writer.Write(curObj.Scale);
                writer.Write(curObj.VerticalFlip);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(MenuTextureControlReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
