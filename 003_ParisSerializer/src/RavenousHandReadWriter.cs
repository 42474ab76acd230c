/*
 * Reads and writes a RavenousHand after the EnemyReadWriter base data. Only when the serializing
 * scope is Schema or Editor does it add a ground-hit shake, its duration and an impact sound.
 */
namespace ParisSerializer
{
    using Microsoft.Xna.Framework;
    using Paris.Engine;
    using Paris.Game.Actor;
    using System.Collections.Generic;
    using System.IO;

    public class RavenousHandReadWriter : EnemyReadWriter
    {
        public override int VERSION
        {
            get
            {
                return 415227984;
            }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new RavenousHand();
            }
            // Inherited enemy fields are read first, because Write emits them first.
            base.Read(reader, ref obj);
            RavenousHand hand = (RavenousHand)obj;
            if (((ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Schema) || (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)))
            {
                // The shake vector arrives as two floats, X then Y, in the order Write puts them.
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();
                hand.GroundHitShake = new Vector2(x, y);
                hand.GroundHitShakeDuration = reader.ReadSingle();
                // The impact sound goes through the content manager and is cast back to SoundID.
                hand.ImpactSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            RavenousHand hand = (RavenousHand)obj;
            // Outside Schema or Editor scope, only the base data is written; Read skips the same
            // block under the same test.
            if (((ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Schema) || (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)))
            {
                writer.Write(hand.GroundHitShake.X);
                writer.Write(hand.GroundHitShake.Y);
                writer.Write(hand.GroundHitShakeDuration);
                BinaryContentManager.Singleton.Save(writer, hand.ImpactSound, null);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(RavenousHandReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

        /// <summary>
        /// Type name of the class Read builds when no object is supplied.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.RavenousHand";
        }
    }
}
