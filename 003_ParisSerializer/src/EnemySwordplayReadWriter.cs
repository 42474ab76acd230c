/*
 * Serializes an EnemySwordplay by passing every call to the enemy serializer. It adds no fields,
 * so its stream matches the enemy layout. The only thing it contributes is its own name in the
 * dependency list.
 */
using System;
using System.IO;
using Paris.Game.Actor;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;


namespace ParisSerializer
{
    // Generated from Paris.Game.Actor.EnemySwordplay

    public class EnemySwordplayReadWriter : EnemyReadWriter
    {

        public override String LinkedClass()
        {
            return "Paris.Game.Actor.EnemySwordplay";
        }

        public override Int32 VERSION
        {
            get { return -1067687262; }
        }

        public override void Read(BinaryReader reader, ref Object obj)
        {
            

            // Wraith's writer creates a Wraith before calling this method, so on that path obj is
            // already set when it reaches the enemy serializer.
            base.Read(reader, ref obj);

            Paris.Game.Actor.EnemySwordplay objAsT = (Paris.Game.Actor.EnemySwordplay)obj;

        }

        public override void Write(BinaryWriter writer, Object obj, Boolean writeType)
        {
            

            base.Write(writer, obj, writeType);

            Paris.Game.Actor.EnemySwordplay objAsT = (Paris.Game.Actor.EnemySwordplay)obj;

        }

        public override System.Collections.Generic.List<String> GetDependencies(Object obj)
        {
            Paris.Game.Actor.EnemySwordplay objAsT = (Paris.Game.Actor.EnemySwordplay)obj;

            System.Collections.Generic.List<string> ret = base.GetDependencies(obj);

            // Added after the enemy writer's entries.
            ret.Add(typeof(EnemySwordplayReadWriter).AssemblyQualifiedName);

            return ret;
        }

    }
}
