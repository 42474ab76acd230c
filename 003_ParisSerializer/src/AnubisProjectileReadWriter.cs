using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Paris.Engine;
using Paris.Engine.Types;
using Microsoft.Xna.Framework;
using Paris.Engine.Audio;
using Microsoft.Xna.Framework.Graphics;



using Paris.Game.Actor.Projectiles;

namespace ParisSerializer
{

    /// <summary>
    /// Serializes AnubisProjectile, adding one type-scoped string after the
    /// EnemyProjectileReadWriter data.
    /// </summary>
    public class AnubisProjectileReadWriter : EnemyProjectileReadWriter
    {
        /// <summary>
        /// The assembly qualified name of the class this ReadWriter is for.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Projectiles.AnubisProjectile";
        }

        /// <summary>
        /// The unique version number for this ReadWriter. Must be updated whenever the ReadWriter is updated.
        /// </summary>
        public override int VERSION
        {
            // This must change if the field list changes.
            get { return  -992791608; }
        }

        /// <summary>
        /// Reads a game object using the given reader into a new instance of LinkedClass.
        /// </summary>
        /// <param name="reader">The reader to read the data from</param>
        /// <param name="obj">A reference to either a new instance of the class if obj was null, or the instance of the class to read into.</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // When obj is null, a new AnubisProjectile is created; otherwise the data is read into
            // the given instance.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.Projectiles.AnubisProjectile();
            }
            
            base.Read(reader, ref obj);

            var AnubisProjectile = (Paris.Game.Actor.Projectiles.AnubisProjectile)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Type | ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both)
            {
                // This uses a length-prefixed string. A null path was saved as an empty string, so
                // it always comes back non-null.
                AnubisProjectile.ParticleSystemProjectPath = reader.ReadString();
            }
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
            // The base fields are written first, as Read expects.
            base.Write(writer, obj, writeType);

            var AnubisProjectile = (Paris.Game.Actor.Projectiles.AnubisProjectile)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Type | ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both)
            {
                // BinaryWriter.Write(string) throws on null, so a null path is written as an empty
                // string instead.
                writer.Write(AnubisProjectile.ParticleSystemProjectPath == null ? "" : AnubisProjectile.ParticleSystemProjectPath);
            }
        }

        /// <summary>
        /// Returns a list of dependency files that need to be loaded before the object represented by obj is created
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            var list = base.GetDependencies(obj);

            list.Add(typeof(AnubisProjectileReadWriter).AssemblyQualifiedName);
            

            return list;
        }

    }
}
