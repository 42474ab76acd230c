/*
 * Gives SegmentedEnemyPart actors a read-writer that adds no fields of its own. Read and Write
 * pass the whole record to EnemyReadWriter, so the stream layout is exactly the enemy layout. The
 * class still links the actor type name, adds its own dependency entry and reports its own
 * VERSION.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class SegmentedEnemyPartReadWriter : EnemyReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.SegmentedEnemyPart";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // The base is handed a SegmentedEnemyPart only when the caller supplied no object.
                obj = new Paris.Game.Actor.SegmentedEnemyPart();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.SegmentedEnemyPart part1 = (Paris.Game.Actor.SegmentedEnemyPart)obj;
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.SegmentedEnemyPart part1 = (Paris.Game.Actor.SegmentedEnemyPart)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            // The list is the base chain's entries followed by this class's name.
            list1.Add(typeof(SegmentedEnemyPartReadWriter).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return 2140569795;
            }
        }
    }
}
