/*
 * Stores the ThunderImp enemy's movement range, shooting delays, start offset, detection width and
 * shoot sound in a binary stream and restores them, after the enemy fields handled by
 * EnemyReadWriter. Read and Write call the base class first and then the same six fields in the
 * same order. The first three need ParisObject.SerializingScope to be All or WorldOnly; the last
 * three need All or ParisOnly. Under WorldOnly the ThunderImp adds 12 bytes, and under ParisOnly
 * it adds 8 bytes plus the sound.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Game.Actor;
using System.IO;
using Paris.Engine;
using Paris.Engine.Data;
using static Paris.Engine.GameObjectAttributes;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    /// <summary>
    /// Writes and reads 'ThunderImp' objects
    /// </summary>
    public class ThunderImpReadWriter : EnemyReadWriter
    {
        /// <summary>
        /// Gets the name of the linked class
        /// </summary>
        /// <returns>The class name</returns>
        public override string LinkedClass()
        {
            // Name of the class that Read creates and that both methods cast to.
            return "Paris.Game.Actor.ThunderImp";
        }

        /// <summary>
        /// Gets the version number of the reader/writer
        /// </summary>
        public override int VERSION
        {
            // A fixed literal, not derived from the field list.
            get { return -269140061; }
        }

        /// <summary>
        /// Reads 'ThunderImp' objects
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="obj">The object that will be read</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Null yields a new ThunderImp. A given object is filled in place, and skipped fields
            // keep their values.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.ThunderImp();
            }
            
            // Enemy fields come first, as Write emits them. The cast throws if obj is not a
            // ThunderImp.
            base.Read(reader, ref obj);
            Paris.Game.Actor.ThunderImp o = (Paris.Game.Actor.ThunderImp)obj;
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                // MovementRange and StartingPositionOffset are read as Int32 and ShootDelay as a
                // float. All three take four bytes, so using the wrong read method would stay
                // aligned but give a different number.
                o.MovementRange = reader.ReadInt32();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                o.ShootDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                o.StartingPositionOffset = reader.ReadInt32();
            }
            
            // AttackPauseDuration and DetectionWidth are four-byte floats, present only under All
            // or ParisOnly.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.AttackPauseDuration = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.DetectionWidth = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Decoded by the shared BinaryContentManager, which owns the sound's layout. The
                // cast throws if another type comes back.
                o.ShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
            
        }

        /// <summary>
        /// Writes 'ThunderImp' objects
        /// </summary>
        /// <param name="writer">The writer to write to</param>
        /// <param name="obj">The objec that will be written</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Enemy data first; writeType reaches only the base class.
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.ThunderImp o = (Paris.Game.Actor.ThunderImp)obj;
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                // The three WorldOnly values are written in the same order Read uses: int, float,
                // int.
                writer.Write(o.MovementRange);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                writer.Write(o.ShootDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                writer.Write(o.StartingPositionOffset);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.AttackPauseDuration);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.DetectionWidth);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Last field; new ones must be added at this same place in Read.
                BinaryContentManager.Singleton.Save(writer, o.ShootSound, null);
            }
            
        }

        /// <summary>
        /// Gets the dependent files of a particular object
        /// </summary>
        /// <param name="obj">The object to test against</param>
        /// <returns>A list of filenames</returns>
        public override List<string> GetDependencies(object obj)
        {
            List<string> deps = base.GetDependencies(obj);
            
            // Appends this read-writer's assembly-qualified type name after the EnemyReadWriter
            // entries; List.Add keeps duplicates.
            deps.Add(typeof(ThunderImpReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
