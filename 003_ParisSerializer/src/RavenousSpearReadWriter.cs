/*
 * Reads and writes a RavenousSpear. EnemyReadWriter data comes first. Then, in Schema or Editor
 * scope only, it stores a ground-hit shake split into X and Y floats, its duration, and impact and
 * thrust sounds handled by the content manager.
 */
namespace ParisSerializer
{
    using Microsoft.Xna.Framework;
    using Paris.Engine;
    using Paris.Game.Actor;
    using System.Collections.Generic;
    using System.IO;

    public class RavenousSpearReadWriter : EnemyReadWriter
    {
        public override int VERSION
        {
            get
            {
                return -1246680046;
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new RavenousSpear();
            }
            // Base fields lead the stream, as base.Write leads Write.
            base.Read(reader, ref obj);
            RavenousSpear spear = (RavenousSpear)obj;
            if (((ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Schema) || (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)))
            {
                // X is read before Y, the same order in which Write emits GroundHitShake's
                // components.
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();
                spear.GroundHitShake = new Vector2(x, y);
                spear.GroundHitShakeDuration = reader.ReadSingle();
                // ImpactSound is read before ThrustSound. Both are SoundIDs, so swapping the order
                // on one side would silently put each sound in the other's property.
                spear.ImpactSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                spear.ThrustSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            RavenousSpear spear = (RavenousSpear)obj;
            // This scope check must agree with Read's. If they differ, the reader stops early or
            // reads past the spear's fields.
            if (((ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Schema) || (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)))
            {
                writer.Write(spear.GroundHitShake.X);
                writer.Write(spear.GroundHitShake.Y);
                writer.Write(spear.GroundHitShakeDuration);
                BinaryContentManager.Singleton.Save(writer, spear.ImpactSound, null);
                BinaryContentManager.Singleton.Save(writer, spear.ThrustSound, null);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(RavenousSpearReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

        /// <summary>
        /// Type name of the game class that Read constructs when obj is null.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.RavenousSpear";
        }
    }
}
