/*
 * Handles binary reading and writing for FurfurClone through EnemyReadWriter alone. Read and Write
 * store nothing after the base call, so the stream layout is the base layout. GetDependencies adds
 * this read-writer's assembly-qualified name to the base list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor;
using Paris.Engine.Data;
using Paris.Engine.Types;

namespace ParisSerializer
{
    public class FurfurCloneReadWriter : EnemyReadWriter
    {
        #region Methods
        public override string LinkedClass() { return "Paris.Game.Actor.FurfurClone"; }
        public override int VERSION { get { return 1114790479; } }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj becomes a new FurfurClone before the base fills it, and the ref parameter
            // returns that instance.
            if (obj == null)
                obj = new FurfurClone();
            base.Read(reader, ref obj);
            FurfurClone Info = (FurfurClone)obj;

        }

        public override void Write(BinaryWriter writer, Object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            FurfurClone Info = (FurfurClone)obj;

        }

        public override List<string> GetDependencies(Object obj)
        {
            FurfurClone Info = (FurfurClone)obj;
            List<string> result = base.GetDependencies(obj);

            result.Add(typeof(FurfurCloneReadWriter).AssemblyQualifiedName);
            return result;
        }
        #endregion
    }

}
