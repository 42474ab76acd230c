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
    /// Writes and reads 'Deprived' objects
    /// </summary>
    public class DeprivedReadWriter : EnemyReadWriter
    {
        /// <summary>
        /// Gets the name of the linked class
        /// </summary>
        /// <returns>The class name</returns>
        public override string LinkedClass()
        {
            // Must match the full name of the Deprived game class.
            return "Paris.Game.Actor.Deprived";
        }

        /// <summary>
        /// Gets the version number of the reader/writer
        /// </summary>
        public override int VERSION
        {
            // Layout stamp; change it when the single field below changes.
            get { return -2039110865; }
        }

        /// <summary>
        /// Reads 'Deprived' objects
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="obj">The object that will be read</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new Paris.Game.Actor.Deprived();
            }
            
            // Base enemy fields are read first.
            base.Read(reader, ref obj);
            Paris.Game.Actor.Deprived o = (Paris.Game.Actor.Deprived)obj;
            
            // The only Deprived field is class-wide; level-placed data holds just the base fields.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.StepPauseDuration = reader.ReadSingle();
            }
            
        }

        /// <summary>
        /// Writes 'Deprived' objects
        /// </summary>
        /// <param name="writer">The writer to write to</param>
        /// <param name="obj">The objec that will be written</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Base fields go first, matching Read.
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Deprived o = (Paris.Game.Actor.Deprived)obj;
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.StepPauseDuration);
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
            
            // Adds this handler's type to the base dependencies.
            deps.Add(typeof(DeprivedReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
