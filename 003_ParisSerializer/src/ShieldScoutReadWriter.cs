/*
 * Serializes ShieldScout actors, which have no fields of their own. Read creates a ShieldScout
 * when obj is null and the EnemySwordplayReadWriter base fills it, and Write only calls the base,
 * so the layout is the base layout.
 */
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;

namespace ParisSerializer
{
    public class ShieldScoutReadWriter : EnemySwordplayReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.ShieldScout";
        }

        public override int VERSION
        {
            get 
            { 
                return 839228460; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                obj = new Paris.Game.Actor.ShieldScout();
            }
            base.Read(reader, ref obj);
            // The cast throws InvalidCastException if a non-null obj of another type arrives.
            var shieldscout = (Paris.Game.Actor.ShieldScout) obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var shieldscout = (Paris.Game.Actor.ShieldScout) obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Appends this read-writer's assembly-qualified name to the base list.
                result.Add(typeof(ShieldScoutReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
