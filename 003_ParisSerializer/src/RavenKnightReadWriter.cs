/*
 * Serializes RavenKnight actors, which have no fields of their own. Read builds a RavenKnight when
 * obj is null and hands it to the EnemySwordplayReadWriter base, and Write only calls the base, so
 * the layout equals the base layout.
 */
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;

namespace ParisSerializer
{
    public class RavenKnightReadWriter : EnemySwordplayReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.RavenKnight";
        }

        public override int VERSION
        {
            get 
            { 
                return -2099080065; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                obj = new Paris.Game.Actor.RavenKnight();
            }
            base.Read(reader, ref obj);
            // The cast throws InvalidCastException if a non-null obj of another type was passed
            // in.
            var ravenknight = (Paris.Game.Actor.RavenKnight) obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var ravenknight = (Paris.Game.Actor.RavenKnight) obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Appends this read-writer's assembly-qualified name to the base list.
                result.Add(typeof(RavenKnightReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
