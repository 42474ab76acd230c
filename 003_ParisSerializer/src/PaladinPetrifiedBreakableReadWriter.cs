/*
 * Hooks PaladinPetrifiedBreakable into the serializer, and its stream content is exactly what the
 * breakable base class reads and writes, since no fields are added here. Read supplies a new
 * PaladinPetrifiedBreakable when obj is null before handing off to the base class.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class PaladinPetrifiedBreakableReadWriter : BreakableReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.PaladinPetrifiedBreakable";
        }

        public override int VERSION
        {
            get { return -439762246; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Game.Actor.PaladinPetrifiedBreakable();

			base.Read(reader, ref obj);

            // The cast fails with InvalidCastException if a different breakable type is passed in.
            Paris.Game.Actor.PaladinPetrifiedBreakable thisObj = (Paris.Game.Actor.PaladinPetrifiedBreakable)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.PaladinPetrifiedBreakable thisObj = (Paris.Game.Actor.PaladinPetrifiedBreakable)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            // Appends this read-writer's assembly-qualified name to the base list.
            ret.Add(typeof(PaladinPetrifiedBreakableReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
