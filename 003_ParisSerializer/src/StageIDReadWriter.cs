/*
 * Reads and writes StageID values on top of CollectionIDReadWriter. After the base reader runs,
 * the ID string inherited from CollectionID is stored with no scope check, so it is present in
 * every scope.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ParisSerializer
{
    public class StageIDReadWriter : CollectionIDReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.System.StageID";
        }

        public override int VERSION { get { return -1345427714; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = (Paris.Game.System.StageID)Activator.CreateInstance(typeof(Paris.Game.System.StageID), true);

            base.Read(reader, ref obj);

            // ID is reached through a CollectionID cast and is read as a length-prefixed string
            // right after the base data.
            Paris.Game.System.StageID Thing = (Paris.Game.System.StageID)obj;
            ((Paris.Engine.System.CollectionID)Thing).ID = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Paris.Game.System.StageID Thing = (Paris.Game.System.StageID)obj;
            // A null ID is written as an empty string, so it reads back empty.
            writer.Write(((Paris.Engine.System.CollectionID)Thing).ID == null ? "" : ((Paris.Engine.System.CollectionID)Thing).ID);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(StageIDReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
