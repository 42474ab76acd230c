/*
 * Serializes Paris.Game.Actor.PazuzuGiantBodyPart by relying entirely on
 * SegmentedEnemyPartReadWriter. Read creates the instance when obj is null and lets the base fill
 * it, Write writes only what the base writes, and this class adds no bytes of its own.
 * GetDependencies appends this read-writer's assembly-qualified name to the base's list.
 */
using System.Collections.Generic;

using Paris;
using Paris.Engine;

namespace ParisSerializer
{
    public class PazuzuGiantBodyPartReadWriter : SegmentedEnemyPartReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.PazuzuGiantBodyPart";
        }

        public override int VERSION
        {
            get
            {
                return 1478116372;
            }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            // A null obj is replaced by a new PazuzuGiantBodyPart, so the base fills an instance
            // of this derived type.
            if (obj == null)
                obj = new Paris.Game.Actor.PazuzuGiantBodyPart();
            base.Read(reader, ref obj);
            Paris.Game.Actor.PazuzuGiantBodyPart AsMyClass = (Paris.Game.Actor.PazuzuGiantBodyPart)obj;
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.PazuzuGiantBodyPart AsMyClass = (Paris.Game.Actor.PazuzuGiantBodyPart)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> tmp = base.GetDependencies(obj);
            tmp.Add(typeof(PazuzuGiantBodyPartReadWriter).AssemblyQualifiedName);
            return tmp;
        }
    }
}
