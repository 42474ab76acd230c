/*
 * Serializes Seagull actors through the Actor2dReadWriter base alone, not an enemy base. Read
 * creates a Seagull when obj is null and the base fills it, and Write only calls the base, so no
 * Seagull-specific bytes are written.
 */
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;

namespace ParisSerializer
{
    public class SeagullReadWriter : Actor2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Seagull";
        }

        public override int VERSION
        {
            get 
            { 
                return 1656131695; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                obj = new Paris.Game.Actor.Seagull();
            }
            base.Read(reader, ref obj);
            // The cast throws InvalidCastException when a non-null obj of another type is passed.
            var seagull = (Paris.Game.Actor.Seagull) obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var seagull = (Paris.Game.Actor.Seagull) obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Appends this read-writer's assembly-qualified name to the base list.
                result.Add(typeof(SeagullReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
