/*
 * Serializes CurveProjectile objects entirely through EnemyProjectileReadWriter, writing no fields
 * of its own. Read builds a new CurveProjectile only when passed null, so the base has a concrete
 * instance to fill, and Write defers wholly to the base.
 */
using System.Collections.Generic;
using System.IO;
using Paris.Engine;
using Paris.Game.Actor.Projectiles;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    public class CurveProjectileReadWriter : EnemyProjectileReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.CurveProjectile";
        }

        public override int VERSION
        {
            get { return -424190771; }
        }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new CurveProjectile();
            }

            base.Read(reader, ref obj);

            // The cast throws InvalidCastException if a non-null obj of another type was passed
            // in.
            CurveProjectile curveprojectile = (CurveProjectile)obj;

        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            CurveProjectile curveprojectile = (CurveProjectile)obj;

        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Appends this type's name after the base entries.
            dependencies.Add(typeof(CurveProjectileReadWriter).AssemblyQualifiedName);

            return dependencies;
        }
    }
}
