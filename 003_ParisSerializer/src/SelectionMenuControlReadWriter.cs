/*
 * Serializes a SelectionMenuControl as the MenuObject fields followed by layout flags, offsets,
 * text case, cursor settings, scroll paths and two sound IDs, in Editor or Game serializing scope
 * only. The sounds are nested objects saved and loaded through BinaryContentManager.Singleton,
 * while every other field is a primitive written inline. Read and Write share the same field order
 * and the same scope test, so a change to one side needs the same change on the other.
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
    public class SelectionMenuControlReadWriter : MenuObjectReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.Menu.Control.SelectionMenuControl"; }
        public override Int32 VERSION { get { return -1490456023; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new SelectionMenuControl();

            base.Read(reader, ref obj);

            SelectionMenuControl curObj = (SelectionMenuControl)obj;

            if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Editor || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game)
            {
                // Fields are read in the same order Write writes them, and each Vector2 is two
                // floats, X then Y.
                curObj.AllowSelectingDisabled = reader.ReadBoolean();
                Single cArrowOffset_X = reader.ReadSingle();
                Single cArrowOffset_Y = reader.ReadSingle();
                curObj.ArrowOffset = new Vector2(cArrowOffset_X, cArrowOffset_Y);
                // TextCase is stored as its Int32 value, and the enum is listed in
                // GetDependencies.
                curObj.Case = (TextCase)(reader.ReadInt32());
                curObj.Centered = reader.ReadBoolean();
                // ConfirmSound comes back from the content manager as an object and must be a
                // SoundID, or this cast throws. The nested object occupies however many bytes its
                // own readwriter wrote.
                curObj.ConfirmSound = (SoundID)(BinaryContentManager.Singleton.Read(reader));
                curObj.CursorAnim = reader.ReadString();
                curObj.CursorDrawnOver = reader.ReadBoolean();
                curObj.CursorIsConfirmButton = reader.ReadBoolean();
                Single cCursorOffset_X = reader.ReadSingle();
                Single cCursorOffset_Y = reader.ReadSingle();
                curObj.CursorOffset = new Vector2(cCursorOffset_X, cCursorOffset_Y);
                curObj.DropdownMode = reader.ReadBoolean();
                // MaxShownItems is read as a raw Int32 with no range check here.
                curObj.MaxShownItems = reader.ReadInt32();
                curObj.MoveSound = (SoundID)(BinaryContentManager.Singleton.Read(reader));
                Single cOffset_X = reader.ReadSingle();
                Single cOffset_Y = reader.ReadSingle();
                curObj.Offset = new Vector2(cOffset_X, cOffset_Y);
                curObj.ScrollArrowPath = reader.ReadString();
                curObj.ScrollThumbPath = reader.ReadString();
                // ScrollThumbVerticalSizeOffset is a single float and the last field of this
                // block.
                curObj.ScrollThumbVerticalSizeOffset = reader.ReadSingle();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            SelectionMenuControl curObj = (SelectionMenuControl)obj;

            if (ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Editor || ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game)
            {
                writer.Write(curObj.AllowSelectingDisabled);
                writer.Write(curObj.ArrowOffset.X);
                writer.Write(curObj.ArrowOffset.Y);
                writer.Write((Int32)curObj.Case);
                writer.Write(curObj.Centered);
                // The sound is saved as a nested object, so its bytes sit between Centered and
                // CursorAnim in the stream.
                BinaryContentManager.Singleton.Save(writer, curObj.ConfirmSound);
                writer.Write((curObj.CursorAnim) == null ? "" : curObj.CursorAnim);
                writer.Write(curObj.CursorDrawnOver);
                writer.Write(curObj.CursorIsConfirmButton);
                writer.Write(curObj.CursorOffset.X);
                writer.Write(curObj.CursorOffset.Y);
                writer.Write(curObj.DropdownMode);
                writer.Write(curObj.MaxShownItems);
                BinaryContentManager.Singleton.Save(writer, curObj.MoveSound);
                writer.Write(curObj.Offset.X);
                writer.Write(curObj.Offset.Y);
                // Null scroll paths are written as empty strings and read back as "".
                writer.Write((curObj.ScrollArrowPath) == null ? "" : curObj.ScrollArrowPath);
                writer.Write((curObj.ScrollThumbPath) == null ? "" : curObj.ScrollThumbPath);
                writer.Write(curObj.ScrollThumbVerticalSizeOffset);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(SelectionMenuControlReadWriter).AssemblyQualifiedName);
            dependencies.Add(typeof(TextCase).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
