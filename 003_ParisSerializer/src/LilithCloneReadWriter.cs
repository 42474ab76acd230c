using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Types;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Microsoft.Xna.Framework.Graphics;



using Paris.Game.Actor;

namespace ParisSerializer
{

    /// <summary>
    /// LilithClone adds no fields of its own. Its stream is exactly the EnemyReadWriter data, with
    /// no scope checks here.
    /// </summary>
    public class LilithCloneReadWriter : EnemyReadWriter
    {
        /// <summary>
        /// The assembly qualified name of the class this ReadWriter is for.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.LilithClone";
        }

        /// <summary>
        /// The unique version number for this ReadWriter. Must be updated whenever the ReadWriter is updated.
        /// </summary>
        public override int VERSION
        {
            // This number identifies the current layout, which is the base class data only. It
            // must change if fields are added here.
            get { return  284409407; }
        }

        /// <summary>
        /// Reads a game object using the given reader into a new instance of LinkedClass.
        /// </summary>
        /// <param name="reader">The reader to read the data from</param>
        /// <param name="obj">A reference to either a new instance of the class if obj was null, or the instance of the class to read into.</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // When obj is null, a new LilithClone is created; otherwise the given instance is
            // filled in.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.LilithClone();
            }
            
            // All of the data is read by the base class; nothing follows it.
            base.Read(reader, ref obj);

            var LilithClone = (Paris.Game.Actor.LilithClone)obj;
        }

        /// <summary>
        /// Writes the given game object using the given writer
        /// </summary>
        /// <param name="writer">The writer object to write the data to.</param>
        /// <param name="obj">The object to be written</param>
        /// <param name="writeType">Whether or not to write the type information (This is required if writing a property on a type other than itself)</param>
        /// <exception cref="System.Exception">Thrown when obj is not an instance of LinkedClass</exception>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Only the base class data is written, which matches Read.
            base.Write(writer, obj, writeType);

            var LilithClone = (Paris.Game.Actor.LilithClone)obj;
        }

        /// <summary>
        /// Returns a list of dependency files that need to be loaded before the object represented by obj is created
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            var list = base.GetDependencies(obj);

            list.Add(typeof(LilithCloneReadWriter).AssemblyQualifiedName);
            

            return list;
        }

    }
}
