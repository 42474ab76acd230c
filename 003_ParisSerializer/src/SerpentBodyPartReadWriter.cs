/*
 * Gives SerpentBodyPart actors a read-writer that adds no fields beyond
 * SegmentedEnemyPartReadWriter. The record is therefore the plain enemy layout, since that base
 * also adds nothing. The class links the actor type name and extends the dependency list, with its
 * own VERSION value.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class SerpentBodyPartReadWriter : SegmentedEnemyPartReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.SerpentBodyPart";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // A SerpentBodyPart is built only when the caller passes none; it then travels
                // down the base chain to be filled.
                obj = new Paris.Game.Actor.SerpentBodyPart();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.SerpentBodyPart part1 = (Paris.Game.Actor.SerpentBodyPart)obj;
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.SerpentBodyPart part1 = (Paris.Game.Actor.SerpentBodyPart)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            // The result holds the enemy chain's names, then SegmentedEnemyPartReadWriter's, then
            // this one.
            list1.Add(typeof(SerpentBodyPartReadWriter).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return 1987369579;
            }
        }
    }
}
