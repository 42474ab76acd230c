/*
 * Registers Ghost with the serializer by its type name, while the recorded-object base class reads
 * and writes all of its data, since Ghost adds no fields here. PaladinGhostReadWriter builds on
 * this class.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class GhostReadWriter : AnimatedRecordedObjectReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Ghost";
        }

        public override int VERSION
        {
            get { return 1125633529; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // Creating the Ghost before base.Read lets a null target come back as a Ghost.
            if (obj == null)
                obj = new Paris.Game.Actor.Ghost();

			base.Read(reader, ref obj);

            Paris.Game.Actor.Ghost thisObj = (Paris.Game.Actor.Ghost)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.Ghost thisObj = (Paris.Game.Actor.Ghost)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            // Appends this read-writer's name to the base list; subclasses extend the same list.
            ret.Add(typeof(GhostReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
