/*
 * Serializes Looper actors entirely through the EnemyReadWriter base. Read creates a Looper when
 * obj is null and lets the base fill it, and Write only calls the base. The stream layout is
 * therefore exactly the base layout.
 */
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;

namespace ParisSerializer
{
    public class LooperReadWriter : EnemyReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Looper";
        }

        public override int VERSION
        {
            get 
            { 
                return -816644334; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                // The new instance reaches the caller through the ref parameter.
                obj = new Paris.Game.Actor.Looper();
            }
            base.Read(reader, ref obj);
            var looper = (Paris.Game.Actor.Looper) obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var looper = (Paris.Game.Actor.Looper) obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                // Registers this read-writer's assembly-qualified name on top of the base list.
                result.Add(typeof(LooperReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
