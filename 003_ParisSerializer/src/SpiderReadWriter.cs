/*
 * Stores the Spider's dive, return, post-hit and web values and two detection rectangles in a
 * binary stream and restores them, after the data handled by CrawlerReadWriter, whose own Read and
 * Write add nothing beyond the enemy base. Read and Write walk the same seventeen fields in the
 * same order. Three of these fields need ParisObject.SerializingScope to be All or WorldOnly, and
 * the rest need All or ParisOnly. Because the two groups interleave, a field's byte position
 * shifts with the scope: the Spider adds 24 bytes under WorldOnly, 68 under ParisOnly and 92 under
 * All. GetDependencies appends this read-writer's type name to the list from CrawlerReadWriter.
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
    /// Writes and reads 'Spider' objects
    /// </summary>
    public class SpiderReadWriter : CrawlerReadWriter
    {
        /// <summary>
        /// Gets the name of the linked class
        /// </summary>
        /// <returns>The class name</returns>
        public override string LinkedClass()
        {
            // Name of the class that Read creates and both methods cast to.
            return "Paris.Game.Actor.Spider";
        }

        /// <summary>
        /// Gets the version number of the reader/writer
        /// </summary>
        public override int VERSION
        {
            // A fixed literal, not computed from the fields below.
            get { return 1895905278; }
        }

        /// <summary>
        /// Reads 'Spider' objects
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="obj">The object that will be read</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Null gives a new Spider. An existing one is updated in place, keeping the values of
            // fields the active scope skips.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.Spider();
            }
            
            // Runs CrawlerReadWriter.Read, which in turn runs the enemy read, so the Spider bytes
            // start after both. The cast throws if obj is not a Spider.
            base.Read(reader, ref obj);
            Paris.Game.Actor.Spider o = (Paris.Game.Actor.Spider)obj;
            
            // InitialDiveDelay, InstanceDiveRange and InstanceDetectionZone are level-placed; the
            // other fields are class-wide.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                // Two four-byte floats, 8 bytes, open the Spider part under All or WorldOnly.
                o.InitialDiveDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                o.InstanceDiveRange = reader.ReadSingle();
            }
            
            // Stored as four Int32 values in X, Y, Width, Height order, 16 bytes. This block is
            // absent under WorldOnly.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                int _ClassDetectionZoneX = reader.ReadInt32();
                int _ClassDetectionZoneY = reader.ReadInt32();
                int _ClassDetectionZoneWidth = reader.ReadInt32();
                int _ClassDetectionZoneHeight = reader.ReadInt32();
                // Rectangle's constructor takes x, y, width and height in the same order the four
                // values were read.
                o.ClassDetectionZone = new Rectangle(_ClassDetectionZoneX, _ClassDetectionZoneY, _ClassDetectionZoneWidth, _ClassDetectionZoneHeight);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The six values from ClassDiveRange to FastReturnMaxSpeed are four-byte floats,
                // 24 bytes.
                o.ClassDiveRange = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.DiveAccel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.DiveCooldown = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.DiveMaxSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FastReturnAccel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FastReturnMaxSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                // Same rectangle layout, read under the level-placed scope like InstanceDiveRange.
                int _InstanceDetectionZoneX = reader.ReadInt32();
                int _InstanceDetectionZoneY = reader.ReadInt32();
                int _InstanceDetectionZoneWidth = reader.ReadInt32();
                int _InstanceDetectionZoneHeight = reader.ReadInt32();
                // Under All this rectangle sits between FastReturnMaxSpeed and
                // PostHitEvasionCooldown. Under WorldOnly it follows InstanceDiveRange directly,
                // because nothing between them is read.
                o.InstanceDetectionZone = new Rectangle(_InstanceDetectionZoneX, _InstanceDetectionZoneY, _InstanceDetectionZoneWidth, _InstanceDetectionZoneHeight);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The six floats from PostHitEvasionCooldown to ReturnMaxSpeed take 24 bytes.
                o.PostHitEvasionCooldown = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.PostHitWalkSpeedUpDuration = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.PostHitWalkSpeedUpMultiplier = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ReturnAccel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ReturnDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ReturnMaxSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Read as a four-byte Int32 rather than a float. Write's overload follows the
                // property's type, which must stay a four-byte integer for both sides to agree.
                o.WebOffsetY = reader.ReadInt32();
            }
            
        }

        /// <summary>
        /// Writes 'Spider' objects
        /// </summary>
        /// <param name="writer">The writer to write to</param>
        /// <param name="obj">The objec that will be written</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Crawler and enemy data first, mirroring Read; writeType is passed through only.
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Spider o = (Paris.Game.Actor.Spider)obj;
            
            // The write guards repeat Read's guards field by field. Changing one side's scope for
            // a field shifts every later offset for that scope.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                writer.Write(o.InitialDiveDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                writer.Write(o.InstanceDiveRange);
            }
            
            // Writes X, Y, Width, Height, the order Read rebuilds the rectangle in.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ClassDetectionZone.X);
                writer.Write(o.ClassDetectionZone.Y);
                writer.Write(o.ClassDetectionZone.Width);
                writer.Write(o.ClassDetectionZone.Height);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ClassDiveRange);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.DiveAccel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.DiveCooldown);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.DiveMaxSpeed);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FastReturnAccel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FastReturnMaxSpeed);
            }
            
            // Placed between FastReturnMaxSpeed and PostHitEvasionCooldown, the same place Read
            // expects it.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                // Written under WorldOnly, not ParisOnly, matching its read.
                writer.Write(o.InstanceDetectionZone.X);
                writer.Write(o.InstanceDetectionZone.Y);
                writer.Write(o.InstanceDetectionZone.Width);
                writer.Write(o.InstanceDetectionZone.Height);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.PostHitEvasionCooldown);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.PostHitWalkSpeedUpDuration);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.PostHitWalkSpeedUpMultiplier);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ReturnAccel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ReturnDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ReturnMaxSpeed);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Last Spider value; a new field must be added at this same spot in Read.
                writer.Write(o.WebOffsetY);
            }
            
        }

        /// <summary>
        /// Gets the dependent files of a particular object
        /// </summary>
        /// <param name="obj">The object to test against</param>
        /// <returns>A list of filenames</returns>
        public override List<string> GetDependencies(object obj)
        {
            // Starts from CrawlerReadWriter's list, which already ends with that class's name.
            List<string> deps = base.GetDependencies(obj);
            
            // Appends this type's name, so the list ends with CrawlerReadWriter followed by
            // SpiderReadWriter; duplicates are not filtered.
            deps.Add(typeof(SpiderReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
