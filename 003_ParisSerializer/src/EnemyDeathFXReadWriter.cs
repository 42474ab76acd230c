/*
 * Serializes EnemyDeathFX objects on top of GameObject2dReadWriter. After the base data, one
 * float, FlameSpawnQuantityFactor, is stored, but only when the serializing scope is CONSTRUCT or
 * INSTANCE; RUNTIME and other scopes skip it in both directions. Read and Write must keep this
 * same test so the stream stays aligned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Effects;

namespace ParisSerializer
{
    public class EnemyDeathFXReadWriter : GameObject2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Effects.EnemyDeathFX";
        }

        public override int VERSION
        {
            get { return 69116370; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new EnemyDeathFX();
            }

            base.Read(reader, ref obj);

            EnemyDeathFX enemydeathfx = (EnemyDeathFX)obj;

            // This test uses INSTANCE rather than RUNTIME, so under RUNTIME the float is neither
            // written nor read.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.INSTANCE)
            {
                enemydeathfx.FlameSpawnQuantityFactor = reader.ReadSingle();
            }

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            EnemyDeathFX enemydeathfx = (EnemyDeathFX)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.CONSTRUCT || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.INSTANCE)
            {
                // Cast to Single so four bytes are written, matching ReadSingle.
                writer.Write((Single)enemydeathfx.FlameSpawnQuantityFactor);
            }

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(EnemyDeathFXReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
