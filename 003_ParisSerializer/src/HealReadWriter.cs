/*
 * Reads and writes Heal spells. After SpellReadWriter and its bases handle inherited data, the
 * only extra value is the heal amount, stored as a 32-bit integer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class HealReadWriter : SpellReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.Heal";
        }

        public override int VERSION { get { return -469764707; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // The instance is made here, before base.Read, so the base readers fill this same Heal
            // object through the ref parameter.
            if (obj == null)
                obj = (Heal)Activator.CreateInstance(typeof(Heal), true);

            base.Read(reader, ref obj);

            Heal Thing = (Heal)obj;

            // Amount is read only under Game or Full scope, matching the same test in Write; under
            // any other scope no Heal bytes follow.
            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                Thing.Amount = reader.ReadInt32();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Heal Thing = (Heal)obj;

            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                writer.Write(Thing.Amount);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(HealReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
