/*
 * Stores the Archer enemy's tuning values in a binary stream and restores them, on top of the
 * enemy fields that EnemyReadWriter handles. Read and Write each call the base class first and
 * then handle eight Archer fields in one fixed order, so the Archer bytes follow the base bytes.
 * Each of the eight fields is present only when the shared static ParisObject.SerializingScope is
 * All or ParisOnly. The scope in force while a stream is written must therefore also be in force
 * while it is read back. GetDependencies extends the base list with this read-writer's own type
 * name.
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
    /// Writes and reads 'Archer' objects
    /// </summary>
    public class ArcherReadWriter : EnemyReadWriter
    {
        /// <summary>
        /// Gets the name of the linked class
        /// </summary>
        /// <returns>The class name</returns>
        public override string LinkedClass()
        {
            // Full name of the game class handled here; Read creates this type and both Read and
            // Write cast to it.
            return "Paris.Game.Actor.Archer";
        }

        /// <summary>
        /// Gets the version number of the reader/writer
        /// </summary>
        public override int VERSION
        {
            // A fixed literal that nothing here derives from the field list, so it stays the same
            // when fields are added or reordered unless someone edits it.
            get { return 105968893; }
        }

        /// <summary>
        /// Reads 'Archer' objects
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="obj">The object that will be read</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null argument gets a fresh Archer. A non-null one is filled in place, and any
            // field the scope skips keeps the value it already has.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.Archer();
            }
            
            // Reads the enemy fields first, matching Write's order. Because obj is passed by ref
            // the base may replace it, and the cast below throws InvalidCastException if the
            // result is not an Archer.
            base.Read(reader, ref obj);
            Paris.Game.Actor.Archer o = (Paris.Game.Actor.Archer)obj;
            
            // Under All or ParisOnly the Archer part is, in order: float, float, palette, string,
            // float, float, sound, float, which is five four-byte floats in all. Under WorldOnly
            // it is empty.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.BackdashDistanceRequirement = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.InterruptedShootDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The palette ID goes through the shared BinaryContentManager, which sets its byte
                // layout. The cast fails at run time if Read returns an object of another type.
                o.ProjectilePalette = (AnimationTextureID)BinaryContentManager.Singleton.Read(reader);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ProjectilePath = reader.ReadString();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ProjectileSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ReloadedShootDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.StartReloadDelay = reader.ReadSingle();
            }
            
        }

        /// <summary>
        /// Writes 'Archer' objects
        /// </summary>
        /// <param name="writer">The writer to write to</param>
        /// <param name="obj">The objec that will be written</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // writeType is only passed on to the base class; this class writes no type information
            // of its own.
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Archer o = (Paris.Game.Actor.Archer)obj;
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.BackdashDistanceRequirement);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.InterruptedShootDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                BinaryContentManager.Singleton.Save(writer, o.ProjectilePalette, null);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // BinaryWriter.Write throws on a null string, so null is stored as an empty string
                // and reads back as "" rather than null. A string is a length prefix plus UTF-8
                // bytes, so a ten-letter ASCII path takes 11 bytes.
                writer.Write(o.ProjectilePath == null ? "" : o.ProjectilePath);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ProjectileSpeed);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ReloadedShootDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                BinaryContentManager.Singleton.Save(writer, o.ShootSound, null);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // A new field must be added at the same position in Read and Write; otherwise
                // every later value is read from the wrong offset.
                writer.Write(o.StartReloadDelay);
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
            
            // Appends the assembly-qualified name of this read-writer type after whatever the base
            // list holds. This is a type name, not a file path, and List.Add does not skip
            // duplicates.
            deps.Add(typeof(ArcherReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
