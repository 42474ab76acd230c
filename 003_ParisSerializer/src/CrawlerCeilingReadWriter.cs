/*
 * Stores the CrawlerCeiling's shooting delays, projectile path and speed, and shoot sound in a
 * binary stream and restores them, after the data handled by CrawlerReadWriter, which itself adds
 * nothing beyond the enemy base. Read and Write call the base first and then the same six fields
 * in the same order. The three delays come first and need ParisObject.SerializingScope to be All
 * or WorldOnly; the path, speed and sound need All or ParisOnly. Under WorldOnly this class adds
 * 12 bytes, and under ParisOnly it adds a string, a float and the sound.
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
    /// Writes and reads 'CrawlerCeiling' objects
    /// </summary>
    public class CrawlerCeilingReadWriter : CrawlerReadWriter
    {
        /// <summary>
        /// Gets the name of the linked class
        /// </summary>
        /// <returns>The class name</returns>
        public override string LinkedClass()
        {
            // Name of the class that Read creates and that both methods cast to.
            return "Paris.Game.Actor.CrawlerCeiling";
        }

        /// <summary>
        /// Gets the version number of the reader/writer
        /// </summary>
        public override int VERSION
        {
            // A fixed literal, not computed from the fields.
            get { return 1780799227; }
        }

        /// <summary>
        /// Reads 'CrawlerCeiling' objects
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="obj">The object that will be read</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null argument gives a new CrawlerCeiling. Otherwise the object is updated in
            // place, keeping the values of fields the scope skips.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.CrawlerCeiling();
            }
            
            // Runs the Crawler and enemy reads first, in the same order Write uses. The cast
            // throws if obj is not a CrawlerCeiling afterwards.
            base.Read(reader, ref obj);
            Paris.Game.Actor.CrawlerCeiling o = (Paris.Game.Actor.CrawlerCeiling)obj;
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                // The three delays, from InitialShootDelay to ShootPauseDuration, are four-byte
                // floats and form the whole CrawlerCeiling part under WorldOnly.
                o.InitialShootDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                o.ShootDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                o.ShootPauseDuration = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Reads a length-prefixed string. A null path was saved as "", so it comes back
                // empty rather than null.
                o.ProjectilePath = reader.ReadString();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ProjectileSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Decoded by the shared BinaryContentManager, which owns the sound ID's layout.
                // The cast throws if a different type comes back.
                o.ShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
            
        }

        /// <summary>
        /// Writes 'CrawlerCeiling' objects
        /// </summary>
        /// <param name="writer">The writer to write to</param>
        /// <param name="obj">The objec that will be written</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Base data first, to match Read; writeType only goes to the base.
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.CrawlerCeiling o = (Paris.Game.Actor.CrawlerCeiling)obj;
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                writer.Write(o.InitialShootDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                writer.Write(o.ShootDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                writer.Write(o.ShootPauseDuration);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // BinaryWriter rejects a null string, hence the empty-string substitute. An empty
                // path costs a single zero length byte.
                writer.Write(o.ProjectilePath == null ? "" : o.ProjectilePath);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ProjectileSpeed);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Last field; new fields must be appended at the same place in both methods.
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
            // The base here is CrawlerReadWriter, whose list already ends with its own type name.
            List<string> deps = base.GetDependencies(obj);
            
            // Appends this type's name after CrawlerReadWriter's entry, so the list ends with
            // CrawlerReadWriter and then CrawlerCeilingReadWriter.
            deps.Add(typeof(CrawlerCeilingReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
