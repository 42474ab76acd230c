/*
 * Serializes a NianProjectile by handing all of its data to EnemyProjectileReadWriter. Neither
 * method reads or writes any field of its own, in any scope. The class links the NianProjectile
 * type name to this read-writer, creates a NianProjectile when Read is given null, and adds its
 * own name to the dependency list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Game.System;
using Paris.Game.Effects;

namespace ParisSerializer
{
    using Paris.Game.Actor.Projectiles;

    public class NianProjectileReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
		{
            return "Paris.Game.Actor.Projectiles.NianProjectile";
        }

        public override int VERSION
		{
            get { return -985535611; }
        }

        /// <summary>
        /// Creating the instance here makes base.Read fill a NianProjectile and not some other
        /// projectile type.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new NianProjectile();
            }
            
            base.Read(reader, ref obj);
            NianProjectile _Actor = (NianProjectile)obj;
        }
        
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            NianProjectile _NianProjectile = (NianProjectile)obj;
        }
		
		public override List<String> GetDependencies(object obj)
		{
            List<String> list = base.GetDependencies(obj);
            list.Add(typeof(NianProjectileReadWriter).AssemblyQualifiedName);
            return list;
		}

    }
}
