/*
 * Reads and writes Burst spells. After the Spell reader and its bases handle inherited data, Burst
 * stores damage, an explosion offset, an explosion sound and a particle system path. Read and
 * Write handle these in the same order, and both skip them unless the serializing scope is Game or
 * Full.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Game.Spells;

namespace ParisSerializer
{
    public class BurstReadWriter : SpellReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Spells.Burst";
        }

        public override int VERSION { get { return 374025569; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // The object is created before base.Read, so every base reader fills this one Burst
            // instance.
            if (obj == null)
                obj = (Burst)Activator.CreateInstance(typeof(Burst), true);

            base.Read(reader, ref obj);

            Burst Thing = (Burst)obj;

            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                Thing.Damage = reader.ReadInt32();
                float ExplosionOffsetX = reader.ReadSingle();
                float ExplosionOffsetY = reader.ReadSingle();
                // The Vector2 is stored as two floats, X before Y, matching the two writes in
                // Write.
                Thing.ExplosionOffset = new Microsoft.Xna.Framework.Vector2(ExplosionOffsetX, ExplosionOffsetY);
                // The sound is handed to BinaryContentManager, which sets its byte layout, so this
                // Read must stay paired with the Save in Write.
                Thing.ExplosionSound = (Paris.Engine.Audio.SoundID)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
                Thing.ParticleSystemProjectPath = reader.ReadString();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Burst Thing = (Burst)obj;

            if (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.Full)
            {
                writer.Write(Thing.Damage);
                writer.Write(Thing.ExplosionOffset.X);
                writer.Write(Thing.ExplosionOffset.Y);
                Paris.Engine.BinaryContentManager.Singleton.Save(writer, Thing.ExplosionSound, null);
                // A null path is written as an empty string, so it reads back as an empty string
                // rather than null.
                writer.Write(Thing.ParticleSystemProjectPath == null ? "" : Thing.ParticleSystemProjectPath);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            dependencies.Add(typeof(BurstReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
