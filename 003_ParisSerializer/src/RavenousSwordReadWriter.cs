/*
 * Reads and writes a RavenousSword, a projectile type, building on EnemyProjectileReadWriter
 * rather than EnemyReadWriter. After the base data it stores only a ground-hit shake, as X and Y
 * floats, and the shake's duration, and only in Schema or Editor scope.
 */
namespace ParisSerializer
{
    using Microsoft.Xna.Framework;
    using Paris.Engine;
    using Paris.Game.Actor.Projectiles;
    using System.Collections.Generic;
    using System.IO;

    public class RavenousSwordReadWriter : EnemyProjectileReadWriter
    {
        public override int VERSION
        {
            get
            {
                return 771652686;
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new RavenousSword();
            }
            // Projectile base fields come first, because Write calls base.Write at its start.
            base.Read(reader, ref obj);
            RavenousSword sword = (RavenousSword)obj;
            if (((ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Schema) || (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)))
            {
                // Two floats are rebuilt into the shake vector, X first, matching Write.
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();
                sword.GroundHitShake = new Vector2(x, y);
                sword.GroundHitShakeDuration = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            RavenousSword sword = (RavenousSword)obj;
            // Same Schema-or-Editor test as Read; the three floats are written only when it
            // passes.
            if (((ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Schema) || (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)))
            {
                writer.Write(sword.GroundHitShake.X);
                writer.Write(sword.GroundHitShake.Y);
                writer.Write(sword.GroundHitShakeDuration);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(RavenousSwordReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

        /// <summary>
        /// The full name includes the Projectiles namespace, matching the RavenousSword type that
        /// Read constructs.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.RavenousSword";
        }
    }
}
