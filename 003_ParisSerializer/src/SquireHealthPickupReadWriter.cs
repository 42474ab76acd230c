/*
 * Adds SquireHealthPickup's heal amount to the pickup base class's binary data. The value is one
 * 32-bit integer that follows the base fields and is present only when SerializingScope is All or
 * Edit.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class SquireHealthPickupReadWriter : PickupReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Pickups.SquireHealthPickup";
        }

        public override int VERSION
        {
            get { return -913129931; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A new SquireHealthPickup is created when obj is null, so base.Read fills this type.
            if (obj == null)
                obj = new Paris.Game.Actor.Pickups.SquireHealthPickup();

			base.Read(reader, ref obj);

            Paris.Game.Actor.Pickups.SquireHealthPickup thisObj = (Paris.Game.Actor.Pickups.SquireHealthPickup)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				// Read with ReadInt32 to match the four-byte integer Write stores; outside All or
				// Edit scope it is neither written nor read, so the object keeps its existing
				// value.
				thisObj.HealAmount = reader.ReadInt32();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.Pickups.SquireHealthPickup thisObj = (Paris.Game.Actor.Pickups.SquireHealthPickup)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				writer.Write(thisObj.HealAmount);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            // Appends this read-writer's assembly-qualified name to the base list.
            ret.Add(typeof(SquireHealthPickupReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
