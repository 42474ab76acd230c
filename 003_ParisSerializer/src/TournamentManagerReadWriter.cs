/*
 * Reads and writes TournamentManager objects through ParisObjectReadWriter; no fields of its own
 * are stored here, so the stream holds only what the base writes.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ParisSerializer
{
    public class TournamentManagerReadWriter : ParisObjectReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.System.TournamentManager";
        }

        public override int VERSION { get { return -809956278; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // When obj is null, Read creates the object with nonPublic set to true so that a
            // non-public constructor may be used; base.Read then fills it.
            if (obj == null)
                obj = (Paris.Game.System.TournamentManager)Activator.CreateInstance(typeof(Paris.Game.System.TournamentManager), true);

            base.Read(reader, ref obj);

            Paris.Game.System.TournamentManager Thing = (Paris.Game.System.TournamentManager)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Paris.Game.System.TournamentManager Thing = (Paris.Game.System.TournamentManager)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            // This name follows the base entries.
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(TournamentManagerReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
