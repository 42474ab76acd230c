using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Paris.Game.Actor;
using System.IO;
using Paris.Engine;
using Paris.Engine.Data;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Audio;

namespace ParisSerializer
{
    /// <summary>
    /// Writes and reads 'Crawler' objects
    /// </summary>
    public class CrawlerReadWriter : EnemyReadWriter
    {
        /// <summary>
        /// Gets the name of the linked class
        /// </summary>
        /// <returns>The class name</returns>
        public override string LinkedClass()
        {
            // Must match the full name of the Crawler game class.
            return "Paris.Game.Actor.Crawler";
        }

        /// <summary>
        /// Gets the version number of the reader/writer
        /// </summary>
        public override int VERSION
        {
            // Layout stamp; subclasses build on this layout.
            get { return 717846460; }
        }

        /// <summary>
        /// Reads 'Crawler' objects
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="obj">The object that will be read</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new Paris.Game.Actor.Crawler();
            }
            
            // Crawler adds no fields of its own, so its data is exactly the base enemy data; the
            // handlers for CrawlerCeiling and Spider rely on this.
            base.Read(reader, ref obj);
            Paris.Game.Actor.Crawler o = (Paris.Game.Actor.Crawler)obj;
        }

        /// <summary>
        /// Writes 'Crawler' objects
        /// </summary>
        /// <param name="writer">The writer to write to</param>
        /// <param name="obj">The objec that will be written</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Only base enemy fields are written.
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Crawler o = (Paris.Game.Actor.Crawler)obj;
        }

        /// <summary>
        /// Gets the dependent files of a particular object
        /// </summary>
        /// <param name="obj">The object to test against</param>
        /// <returns>A list of filenames</returns>
        public override List<string> GetDependencies(object obj)
        {
            List<string> deps = base.GetDependencies(obj);
            
            // Adds this handler's type to the base dependencies.
            deps.Add(typeof(CrawlerReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
