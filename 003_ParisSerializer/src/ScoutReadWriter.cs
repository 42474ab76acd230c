/*
 * Serializes Scout actors, which have no extra fields. Read creates a Scout when obj is null and
 * lets the EnemySwordplayReadWriter base fill it, and Write defers fully to the base, so the
 * stream layout is the base layout.
 */
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;

namespace ParisSerializer
{
    public class ScoutReadWriter : EnemySwordplayReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Scout";
        }

        public override int VERSION
        {
            get 
            { 
                return -1208957946; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                // The new instance is returned to the caller through the ref parameter.
                obj = new Paris.Game.Actor.Scout();
            }
            base.Read(reader, ref obj);
            var scout = (Paris.Game.Actor.Scout) obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var scout = (Paris.Game.Actor.Scout) obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Appends this read-writer's assembly-qualified name to the base dependency list.
                result.Add(typeof(ScoutReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
