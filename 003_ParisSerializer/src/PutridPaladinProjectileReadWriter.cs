/*
 * Serializes Paris.Game.Actor.Projectiles.PutridPaladinProjectile without any fields beyond those
 * of EnemyProjectileReadWriter. Read only supplies a new instance when obj is null and then lets
 * the base fill it. Write forwards to the base. GetDependencies adds this read-writer's
 * assembly-qualified name to the base's list.
 */
using System.Collections.Generic;


using Paris.Engine;

namespace ParisSerializer
{
    public class PutridPaladinProjectileReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
        {
            // Names the same type that Read constructs when obj is null.
            return "Paris.Game.Actor.Projectiles.PutridPaladinProjectile";
        }

        public override int VERSION
        {
            get
            {
                return 1954290183;
            }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Game.Actor.Projectiles.PutridPaladinProjectile();
            base.Read(reader, ref obj);
            Paris.Game.Actor.Projectiles.PutridPaladinProjectile AsMyClass = (Paris.Game.Actor.Projectiles.PutridPaladinProjectile)obj;
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Projectiles.PutridPaladinProjectile AsMyClass = (Paris.Game.Actor.Projectiles.PutridPaladinProjectile)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> tmp = base.GetDependencies(obj);
            tmp.Add(typeof(PutridPaladinProjectileReadWriter).AssemblyQualifiedName);
            return tmp;
        }
    }
}
