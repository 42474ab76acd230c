/*
 * Adds one float to the crawler's binary format for CrawlerSpiked actors, placed after everything
 * CrawlerReadWriter reads and writes. Read and Write both let the base class handle its part first
 * and then handle WalkSpeedSameFloor only when the static ParisObject.SerializingScope is Both or
 * Data. Both sides must therefore run under the same scope, or the stream falls out of step.
 */
using System.Collections.Generic;
using ParisSerializer;
using Paris.Game.Actor;
using Paris.Engine;

using Paris.Engine.Audio;
using Paris.Engine.Graphics.Animations;

namespace ParisSerializer
{
    public class CrawlerSpikedReadWriter : CrawlerReadWriter
    {
        // Methods
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.CrawlerSpiked";
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // A new actor is built only when the caller passes none; a supplied instance is
                // filled in place.
                obj = new Paris.Game.Actor.CrawlerSpiked();
            }
            base.Read(reader, ref obj);
            Paris.Game.Actor.CrawlerSpiked spiked1 = (Paris.Game.Actor.CrawlerSpiked)obj;
            // Under scope Graphic nothing is read here, because Write skips the same float under
            // that scope.
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                // Four bytes, read at the same point in the stream where Write puts them.
                spiked1.WalkSpeedSameFloor = reader.ReadSingle();
            }
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.CrawlerSpiked spiked1 = (Paris.Game.Actor.CrawlerSpiked)obj;
            if ((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Both) || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Data))
            {
                writer.Write(spiked1.WalkSpeedSameFloor);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> list1 = base.GetDependencies(obj);
            // Each level of the read-writer chain appends its own name to the base list, so the
            // result lists the ancestors' entries first and this class last.
            list1.Add(typeof(CrawlerSpikedReadWriter).AssemblyQualifiedName);

            return list1;
        }

        // Properties
        public override int VERSION
        {
            get
            {
                return -1806498693;
            }
        }
    }
}
