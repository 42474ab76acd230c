/*
 * Handles binary reading and writing for FurfurCloneProjectile by leaving it all to
 * EnemyProjectileReadWriter. Read and Write add no fields after the base call, so the stream
 * layout is exactly the base layout. GetDependencies adds this read-writer's assembly-qualified
 * name to the base list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor.Projectiles;
using Paris.Engine.Data;
using Paris.Engine.Types;

namespace ParisSerializer
{
    public class FurfurCloneProjectileReadWriter : EnemyProjectileReadWriter
    {
        #region Methods
        public override string LinkedClass() { return "Paris.Game.Actor.Projectiles.FurfurCloneProjectile"; }
        public override int VERSION { get { return 1421096721; } }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj is replaced with a new FurfurCloneProjectile before the base fills it,
            // and the ref parameter hands that instance back.
            if (obj == null)
                obj = new FurfurCloneProjectile();
            base.Read(reader, ref obj);
            FurfurCloneProjectile Info = (FurfurCloneProjectile)obj;

        }

        public override void Write(BinaryWriter writer, Object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            FurfurCloneProjectile Info = (FurfurCloneProjectile)obj;

        }

        public override List<string> GetDependencies(Object obj)
        {
            FurfurCloneProjectile Info = (FurfurCloneProjectile)obj;
            List<string> result = base.GetDependencies(obj);

            result.Add(typeof(FurfurCloneProjectileReadWriter).AssemblyQualifiedName);
            return result;
        }
        #endregion
    }

}
