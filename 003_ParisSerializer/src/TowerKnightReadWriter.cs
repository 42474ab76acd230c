/*
 * Serializes TowerKnight actors, which have no fields of their own. Read builds a TowerKnight when
 * obj is null and the EnemySwordplayReadWriter base fills it, and Write only calls the base, so
 * the stream matches the base layout.
 */
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;

namespace ParisSerializer
{
    public class TowerKnightReadWriter : EnemySwordplayReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.TowerKnight";
        }

        public override int VERSION
        {
            get 
            { 
                return 2134214388; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                obj = new Paris.Game.Actor.TowerKnight();
            }
            base.Read(reader, ref obj);
            // The cast throws InvalidCastException if a non-null obj of another type was supplied.
            var towerknight = (Paris.Game.Actor.TowerKnight) obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var towerknight = (Paris.Game.Actor.TowerKnight) obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Appends this read-writer's assembly-qualified name to the base list.
                result.Add(typeof(TowerKnightReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
