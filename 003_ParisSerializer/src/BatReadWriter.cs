/*
 * Stores the Bat enemy's detection rectangle, flight tuning values and start-of-flight sound in a
 * binary stream and restores them, after the enemy fields handled by EnemyReadWriter. Read and
 * Write call the base class first and then handle the same nine fields in the same order. Each
 * field is guarded by ParisObject.SerializingScope being All or ParisOnly. The guards are
 * identical on both sides, so under WorldOnly the Bat adds no bytes and reads none after the base
 * data. GetDependencies appends this read-writer's type name to the base list.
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
    /// Writes and reads 'Bat' objects
    /// </summary>
    public class BatReadWriter : EnemyReadWriter
    {
        /// <summary>
        /// Gets the name of the linked class
        /// </summary>
        /// <returns>The class name</returns>
        public override string LinkedClass()
        {
            // Must name the same class that Read instantiates and that both methods cast to.
            return "Paris.Game.Actor.Bat";
        }

        /// <summary>
        /// Gets the version number of the reader/writer
        /// </summary>
        public override int VERSION
        {
            // A fixed literal; it is not computed from the fields below.
            get { return -88023347; }
        }

        /// <summary>
        /// Reads 'Bat' objects
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="obj">The object that will be read</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Passing null gives a new Bat. Passing an existing Bat updates it in place, keeping
            // the current values of fields the scope skips.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.Bat();
            }
            
            // Base fields are read before Bat fields because Write emits them in that order. The
            // cast afterwards throws if the object left in obj is not a Bat.
            base.Read(reader, ref obj);
            Paris.Game.Actor.Bat o = (Paris.Game.Actor.Bat)obj;
            
            // A Rectangle is stored as four Int32 values in X, Y, Width, Height order, 16 bytes in
            // all. For example X=10, Y=20, Width=300, Height=40 is read back into the same four
            // values.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                int _DetectionZoneX = reader.ReadInt32();
                int _DetectionZoneY = reader.ReadInt32();
                int _DetectionZoneWidth = reader.ReadInt32();
                int _DetectionZoneHeight = reader.ReadInt32();
                // Rectangle's constructor takes x, y, width and height in that order, which
                // matches the order the four values were written.
                o.DetectionZone = new Rectangle(_DetectionZoneX, _DetectionZoneY, _DetectionZoneWidth, _DetectionZoneHeight);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The seven values from FallMinY to FlyHoverSpeed are four-byte floats, 28 bytes.
                // Together with the rectangle, the Bat adds 44 fixed-size bytes before the sound.
                o.FallMinY = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FlyHorizontalAccel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FlyHorizontalSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FlyHoverAccel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FlyHoverPauseDuration = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FlyHoverReverseDuration = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FlyHoverSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The sound ID is decoded by the shared BinaryContentManager, which decides its
                // layout. The cast throws if Read returns another type.
                o.StartFlyingSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
            
        }

        /// <summary>
        /// Writes 'Bat' objects
        /// </summary>
        /// <param name="writer">The writer to write to</param>
        /// <param name="obj">The objec that will be written</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Emits the enemy fields first; writeType only reaches the base class.
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Bat o = (Paris.Game.Actor.Bat)obj;
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Writes the rectangle's four ints in the X, Y, Width, Height order that Read
                // expects. All four are Int32, so reordering them here would swap values without
                // any error.
                writer.Write(o.DetectionZone.X);
                writer.Write(o.DetectionZone.Y);
                writer.Write(o.DetectionZone.Width);
                writer.Write(o.DetectionZone.Height);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FallMinY);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FlyHorizontalAccel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FlyHorizontalSpeed);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FlyHoverAccel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FlyHoverPauseDuration);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FlyHoverReverseDuration);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FlyHoverSpeed);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Saved through the same manager that Read uses. This is the last Bat field, so
                // any new field placed after it must also be read after the sound.
                BinaryContentManager.Singleton.Save(writer, o.StartFlyingSound, null);
            }
            
        }

        /// <summary>
        /// Gets the dependent files of a particular object
        /// </summary>
        /// <param name="obj">The object to test against</param>
        /// <returns>A list of filenames</returns>
        public override List<string> GetDependencies(object obj)
        {
            // Starts from the list built by EnemyReadWriter, so its entries come before this
            // class's entry.
            List<string> deps = base.GetDependencies(obj);
            
            // Adds the assembly-qualified type name of this read-writer rather than a file path;
            // duplicates are not filtered.
            deps.Add(typeof(BatReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
