/*
 * Reads and writes a LilithHomingProjectile on a binary stream. EnemyProjectileReadWriter handles
 * the inherited projectile fields first, and then one string, the particle system path, is added,
 * but only when ParisObject.SerializingScope is Quest or Game. Read and Write must see the same
 * scope, because the string is in the stream only in those two scopes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris;
using Paris.Engine;
using Paris.Game.Actor.Projectiles;
using Paris.Game.Effects;

namespace ParisSerializer
{
    public class LilithHomingProjectileReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
		{
            return "Paris.Game.Actor.Projectiles.LilithHomingProjectile";
        }

        public override int VERSION
		{
            get { return -992791608; }
        }

        /// <summary>
        /// When no instance is passed in, a new one is created so that base.Read fills it. The path
        /// string is then read from wherever the base read left the stream.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
		{
            if (obj == null)
			{
                obj = new LilithHomingProjectile();
            }

            base.Read(reader, ref obj);
			LilithHomingProjectile _Actor = (LilithHomingProjectile)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
			{
                _Actor.ParticleSystemProjectPath = reader.ReadString();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            LilithHomingProjectile _LilithHomingProjectile = (LilithHomingProjectile)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Quest || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game)
			{
                // BinaryWriter.Write(string) throws on null, so a null path is stored as an empty
                // string. After a round trip it comes back as "" and not as null.
                writer.Write(((_LilithHomingProjectile.ParticleSystemProjectPath) == null ? "" : _LilithHomingProjectile.ParticleSystemProjectPath));
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<String> list = base.GetDependencies(obj);
            list.Add(typeof(LilithHomingProjectileReadWriter).AssemblyQualifiedName);
            return list;
		}
    }
}
