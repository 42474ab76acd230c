/*
 * Serializes a GameMenu as a count followed by each menu object in its ObjectList. Each object is
 * written and read as a nested object through BinaryContentManager.Singleton. The four Begin/End
 * overrides call the base hook first and then the menu's own hook with the same stream. Read and
 * Write must see the same element count and order for the stream to stay aligned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Engine.Menu;

namespace ParisSerializer
{
    public class GameMenuReadWriter : BinaryReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.GameMenu"; }
        public override Int32 VERSION { get { return -789993115; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new GameMenu();

            base.Read(reader, ref obj);

            GameMenu curObj = (GameMenu)obj;

            // A count of zero or less reads no items. Items are appended to whatever ObjectList
            // already holds, so a reused object keeps its existing entries.
            int _ObjectListCount = reader.ReadInt32();
            for (int cObjectList_i = 0; cObjectList_i < _ObjectListCount; ++cObjectList_i)
            {
                // Whatever object the content manager returns must be a MenuObject, or this cast
                // throws.
                MenuObject cObjectList = (MenuObject)(BinaryContentManager.Singleton.Read(reader));
                curObj.ObjectList.Add(cObjectList);
            }
        }

        public override void BeginWrite(System.IO.BinaryWriter writer, object obj)
        {
            base.BeginWrite(writer, obj);

            GameMenu curObj = (GameMenu)obj;

            curObj.BeginWrite(writer);
        }

        public override void EndWrite(System.IO.BinaryWriter writer, object obj)
        {
            base.EndWrite(writer, obj);

            GameMenu curObj = (GameMenu)obj;

            curObj.EndWrite(writer);
        }

        public override void BeginRead(System.IO.BinaryReader reader, ref object obj)
        {
            base.BeginRead(reader, ref obj);

            GameMenu curObj = (GameMenu)obj;

            curObj.BeginRead(reader);
        }

        public override void EndRead(System.IO.BinaryReader reader, ref object obj)
        {
            base.EndRead(reader, ref obj);

            GameMenu curObj = (GameMenu)obj;

            curObj.EndRead(reader);
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            GameMenu curObj = (GameMenu)obj;

            // The count is written first so that Read knows how many nested objects follow.
            writer.Write(curObj.ObjectList.Count);

            for (int i = 0; i < curObj.ObjectList.Count; ++i)
            {
                BinaryContentManager.Singleton.Save(writer, curObj.ObjectList[i]);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(GameMenuReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
