/*
 * Serializes EnemySpawnFX objects after the FXReadWriter base data, in two scope-gated blocks.
 * InstanceSpawnPath is stored when the scope is CONSTRUCT or INSTANCE, and the two sound IDs when
 * it is CONSTRUCT or RUNTIME, so CONSTRUCT carries all three, INSTANCE only the path and RUNTIME
 * only the sounds. The sounds go through BinaryContentManager.Singleton, and Read and Write must
 * keep the same block order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Effects;
using Paris.Game.Actor;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class EnemySpawnFXReadWriter : FXReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Effects.EnemySpawnFX";
        }

        public override int VERSION
        {
            get { return 2007791703; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new EnemySpawnFX();
            }

            base.Read(reader, ref obj);

            EnemySpawnFX enemyspawnfx = (EnemySpawnFX)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.INSTANCE)
            {
                // A null path was written as an empty string, so this yields "" rather than null
                // after a round trip.
                enemyspawnfx.InstanceSpawnPath = reader.ReadString();
            }

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                // The manager returns an object that is cast to SoundID; AppearSound precedes
                // SpawnSound here and in Write.
                enemyspawnfx.AppearSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

                enemyspawnfx.SpawnSound = (SoundID)BinaryContentManager.Singleton.Read(reader);

            }

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            EnemySpawnFX enemyspawnfx = (EnemySpawnFX)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.INSTANCE)
            {
                // BinaryWriter.Write(string) throws on null, so a missing path is stored as an
                // empty string.
                writer.Write(enemyspawnfx.InstanceSpawnPath == null ? "" : enemyspawnfx.InstanceSpawnPath);
            }

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.RUNTIME)
            {
                BinaryContentManager.Singleton.Save(writer, enemyspawnfx.AppearSound, null);

                BinaryContentManager.Singleton.Save(writer, enemyspawnfx.SpawnSound, null);

            }

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(EnemySpawnFXReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
