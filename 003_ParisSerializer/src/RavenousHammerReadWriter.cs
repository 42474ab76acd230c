/*
 * Reads and writes a RavenousHammer. Both methods call EnemyReadWriter first. Then, only in the
 * Schema or Editor scope, they handle two sounds, a ground-hit shake, its duration and a rotation
 * speed in one fixed order. The shake Vector2 is stored as two separate floats, X then Y.
 */
namespace ParisSerializer
{
    using Microsoft.Xna.Framework;
    using Paris.Engine;
    using Paris.Game.Actor;
    using System.Collections.Generic;
    using System.IO;

    public class RavenousHammerReadWriter : EnemyReadWriter
    {
        public override int VERSION
        {
            get
            {
                return 1007640685;
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new RavenousHammer();
            }
            // Base enemy fields come before the hammer's own, because Write calls base.Write
            // first.
            base.Read(reader, ref obj);
            RavenousHammer hammer = (RavenousHammer)obj;
            if (((ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Schema) || (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)))
            {
                hammer.FallSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                // X is read before Y, matching Write. For example, a shake of (4, 2) is stored as
                // 4f then 2f and rebuilt here as new Vector2(4, 2).
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();
                hammer.GroundHitShake = new Vector2(x, y);
                hammer.GroundHitShakeDuration = reader.ReadSingle();
                hammer.ImpactSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                hammer.RotationSpeed = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            RavenousHammer hammer = (RavenousHammer)obj;
            // Same scope test as Read; outside Schema and Editor only the base data is written.
            if (((ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Schema) || (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)))
            {
                BinaryContentManager.Singleton.Save(writer, hammer.FallSound, null);
                writer.Write(hammer.GroundHitShake.X);
                writer.Write(hammer.GroundHitShake.Y);
                writer.Write(hammer.GroundHitShakeDuration);
                BinaryContentManager.Singleton.Save(writer, hammer.ImpactSound, null);
                writer.Write(hammer.RotationSpeed);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(RavenousHammerReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

        /// <summary>
        /// Names the game class that Read constructs when obj is null.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.RavenousHammer";
        }
    }
}
