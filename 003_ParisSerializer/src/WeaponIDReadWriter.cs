/*
 * Reads and writes WeaponID values over CollectionIDReadWriter. After the base data, the ID string
 * inherited from CollectionID follows with no scope test, so it is written and read in every
 * scope.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ParisSerializer
{
    public class WeaponIDReadWriter : CollectionIDReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.System.WeaponID";
        }

        public override int VERSION { get { return -1345427714; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A missing object is created with nonPublic set to true before base.Read, so the base
            // readers and this reader fill one instance.
            if (obj == null)
                obj = (Paris.Game.System.WeaponID)Activator.CreateInstance(typeof(Paris.Game.System.WeaponID), true);

            base.Read(reader, ref obj);

            Paris.Game.System.WeaponID Thing = (Paris.Game.System.WeaponID)obj;
            ((Paris.Engine.System.CollectionID)Thing).ID = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Paris.Game.System.WeaponID Thing = (Paris.Game.System.WeaponID)obj;
            // Null IDs become empty strings, so a null ID reads back empty.
            writer.Write(((Paris.Engine.System.CollectionID)Thing).ID == null ? "" : ((Paris.Engine.System.CollectionID)Thing).ID);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(WeaponIDReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
