/*
 * Reads and writes Thunder spells. After SpellReadWriter and its bases handle inherited data,
 * Thunder stores damage, duration and a lightning sound, but only under Game or Full scope. Read
 * and Write must keep the int, float, sound order in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class ThunderReadWriter : SpellReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.Thunder";
        }

        public override int VERSION { get { return 677508097; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // Creating the Thunder here lets every base reader fill the same object through the
            // ref parameter.
            if (obj == null)
                obj = (Thunder)Activator.CreateInstance(typeof(Thunder), true);

            base.Read(reader, ref obj);

            Thunder Thing = (Thunder)obj;

            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                Thing.Damage = reader.ReadInt32();
                Thing.Duration = reader.ReadSingle();
                // The bytes for the sound are produced and consumed by BinaryContentManager, so
                // this call must stay paired with the Save in Write.
                Thing.LightningSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Thunder Thing = (Thunder)obj;

            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                writer.Write(Thing.Damage);
                writer.Write(Thing.Duration);
                Paris.Engine.BinaryContentManager.Singleton.Save(writer, Thing.LightningSound, null);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Appended after all base entries, including the enum name that SpellReadWriter adds.
            dependencies.Add(typeof(ThunderReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
