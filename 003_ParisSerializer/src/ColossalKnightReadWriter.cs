/*
 * Serializes Paris.Game.Actor.ColossalKnight objects to and from a binary stream by handing all
 * data to the EnemySwordplayReadWriter base, adding no fields of its own. Read creates the object
 * when none is supplied and then lets the base fill it. Write and GetDependencies likewise only
 * extend what the base does.
 */
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;

namespace ParisSerializer
{
    public class ColossalKnightReadWriter : EnemySwordplayReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.ColossalKnight";
        }

        public override int VERSION
        {
            get 
            { 
                return 1561364449; 
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if(obj == null)
            {
                // A null obj means the caller wants a fresh instance, and the ref parameter hands
                // it back.
                obj = new Paris.Game.Actor.ColossalKnight();
            }
            base.Read(reader, ref obj);
            var colossalknight = (Paris.Game.Actor.ColossalKnight) obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var colossalknight = (Paris.Game.Actor.ColossalKnight) obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            var result = base.GetDependencies(obj);
            {
                result.Add(typeof(ColossalKnightReadWriter).AssemblyQualifiedName);
            }
            return result;
        }
    }
}
