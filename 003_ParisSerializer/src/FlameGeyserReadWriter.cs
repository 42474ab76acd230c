/*
 * Serializes FlameGeyser's falling and particle settings after the enemy-projectile base class has
 * handled its fields. Its three values exist in the stream only when SerializingScope is All or
 * Edit. Read takes them in the order Write puts them: two floats, then a string.
 */
using System.Collections.Generic;
using Paris;
using Paris.Engine;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class FlameGeyserReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.FlameGeyser";
        }

        public override int VERSION
        {
            get { return -1314560300; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A missing target becomes a new FlameGeyser, so base.Read and the cast below both
            // work on this type.
            if (obj == null)
                obj = new Paris.Game.Actor.FlameGeyser();

			base.Read(reader, ref obj);

            Paris.Game.Actor.FlameGeyser thisObj = (Paris.Game.Actor.FlameGeyser)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				thisObj.FallAccel = reader.ReadSingle();
				thisObj.FallSpeed = reader.ReadSingle();
				// Reads the length-prefixed string that BinaryWriter wrote; a path that was null
				// when saved comes back as an empty string, not null.
				thisObj.ParticleSystemProjectPath = reader.ReadString();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

            Paris.Game.Actor.FlameGeyser thisObj = (Paris.Game.Actor.FlameGeyser)obj;
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.All || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Edit)
            {
				writer.Write(thisObj.FallAccel);
				writer.Write(thisObj.FallSpeed);
				// Null is written as empty because BinaryWriter.Write(string) throws
				// ArgumentNullException on null.
				writer.Write(thisObj.ParticleSystemProjectPath == null ? "" : thisObj.ParticleSystemProjectPath);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> ret = base.GetDependencies(obj);

            ret.Add(typeof(FlameGeyserReadWriter).AssemblyQualifiedName);

            return ret;
        }
    }
}
