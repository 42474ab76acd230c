/*
 * Binds AnimatedRecordedObject to the binary read/write chain and adds no fields of its own. The
 * object's whole stream layout comes from AnimatedGameObjectReadWriter.
 */
using System.IO;
using Paris.Game.Actor;
using System.Collections.Generic;
using Paris.Engine;
using Microsoft.Xna.Framework;
using Paris.Engine.Types;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class AnimatedRecordedObjectReadWriter : AnimatedGameObjectReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.AnimatedRecordedObject";
        }
        public override int VERSION
        {
            get { return 663802110; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            
            // Only create an instance when the caller supplies none, so base.Read fills either a
            // supplied object or a fresh AnimatedRecordedObject.
            if (obj == null)
                obj = new AnimatedRecordedObject();
            base.Read(reader, ref obj);
            var o = (AnimatedRecordedObject)obj;
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            
            base.Write(writer, obj, writeType);
            var o = (AnimatedRecordedObject)obj;
        }
        public override List<string> GetDependencies(object obj)
        {
            var l = base.GetDependencies(obj);
            // Appends this writer's assembly-qualified name after the entries the base chain
            // returned.
            l.Add(typeof(AnimatedRecordedObjectReadWriter).AssemblyQualifiedName);
            return l;
        }
    }
}
