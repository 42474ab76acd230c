/*
 * Gives SegmentedEnemy actors a read-writer that adds no fields. Reading and writing go entirely
 * through EnemyReadWriter, so the record matches the enemy layout byte for byte. The class still
 * links the type name, adds a dependency entry and reports its own VERSION, and subclasses build
 * on it.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class SegmentedEnemyReadWriter : EnemyReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.SegmentedEnemy";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // A SegmentedEnemy is created here only when no instance is passed in, so the base
                // fills the derived type.
                obj = new Paris.Game.Actor.SegmentedEnemy();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.SegmentedEnemy enemy1 = (Paris.Game.Actor.SegmentedEnemy)obj;
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.SegmentedEnemy enemy1 = (Paris.Game.Actor.SegmentedEnemy)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            // This class's name is appended after the entries returned by EnemyReadWriter's chain.
            list1.Add(typeof(SegmentedEnemyReadWriter).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return 1555527735;
            }
        }
    }
}
