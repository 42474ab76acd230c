/*
 * Stores the Bird enemy's flight zone, detection rectangle, dive and flight tuning values and
 * anticipation sound in a binary stream and restores them, after the enemy fields handled by
 * EnemyReadWriter. Read and Write call the base class first and then walk the same eighteen fields
 * in the same order. The first field, FlyZone, is present when the shared
 * ParisObject.SerializingScope is All or WorldOnly; every other field needs All or ParisOnly. The
 * Bird's share of the stream is therefore 16 bytes under WorldOnly, 76 bytes plus the sound under
 * ParisOnly, and 92 bytes plus the sound under All. GetDependencies appends this read-writer's
 * type name to the base list.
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
    /// Writes and reads 'Bird' objects
    /// </summary>
    public class BirdReadWriter : EnemyReadWriter
    {
        /// <summary>
        /// Gets the name of the linked class
        /// </summary>
        /// <returns>The class name</returns>
        public override string LinkedClass()
        {
            // Name of the game class this read-writer handles; Read builds this type and both
            // methods cast to it.
            return "Paris.Game.Actor.Bird";
        }

        /// <summary>
        /// Gets the version number of the reader/writer
        /// </summary>
        public override int VERSION
        {
            // A fixed literal, not derived from the field list below.
            get { return 291397509; }
        }

        /// <summary>
        /// Reads 'Bird' objects
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="obj">The object that will be read</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Null produces a new Bird. An existing one is updated in place, so fields the active
            // scope skips keep the values already there.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.Bird();
            }
            
            // The enemy base data comes before the Bird data in the stream, as Write lays it out.
            // The cast after it throws if obj does not hold a Bird.
            base.Read(reader, ref obj);
            Paris.Game.Actor.Bird o = (Paris.Game.Actor.Bird)obj;
            
            // FlyZone is the only Bird field under WorldOnly, so in that scope the Bird data is
            // just these four Int32 values.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                int _FlyZoneX = reader.ReadInt32();
                int _FlyZoneY = reader.ReadInt32();
                int _FlyZoneWidth = reader.ReadInt32();
                int _FlyZoneHeight = reader.ReadInt32();
                // The constructor takes x, y, width and height, the order in which they were
                // written. For example 0, 0, 640, 200 comes back as a 640 by 200 zone at the
                // origin.
                o.FlyZone = new Rectangle(_FlyZoneX, _FlyZoneY, _FlyZoneWidth, _FlyZoneHeight);
            }
            
            // From here on, every field needs All or ParisOnly, so none of the following bytes
            // exist in a WorldOnly stream.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.AnticipationDuration = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.AnticipationHorizontalDecel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The sound ID is read by the shared BinaryContentManager, which decides how many
                // bytes it takes. The rectangle below starts wherever that manager stops reading.
                o.AttackAnticipationSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // DetectionZone has the same four-Int32 shape as FlyZone. If the read order ever
                // differed from the write order, the values would land in the wrong rectangle with
                // no error raised.
                int _DetectionZoneX = reader.ReadInt32();
                int _DetectionZoneY = reader.ReadInt32();
                int _DetectionZoneWidth = reader.ReadInt32();
                int _DetectionZoneHeight = reader.ReadInt32();
                o.DetectionZone = new Rectangle(_DetectionZoneX, _DetectionZoneY, _DetectionZoneWidth, _DetectionZoneHeight);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The thirteen values from DiveAccel to ReturnMaxSpeed are four-byte floats, 52
                // bytes, read in exactly the order Write emits them.
                o.DiveAccel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.DiveMaxDistance = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.DiveMaxSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.DiveMinDistance = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.DiveStopDecel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.DiveStopWait = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.EdgeStopDistance = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FlyHorizontalAccel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FlyHorizontalMaxSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FlyHorizontalTurnDecel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.FlyMinimumDuration = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ReturnAccel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Last Bird field; any new field must go at the same spot in Write as here.
                o.ReturnMaxSpeed = reader.ReadSingle();
            }
            
        }

        /// <summary>
        /// Writes 'Bird' objects
        /// </summary>
        /// <param name="writer">The writer to write to</param>
        /// <param name="obj">The objec that will be written</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Enemy data goes first; writeType is handed to the base class only.
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.Bird o = (Paris.Game.Actor.Bird)obj;
            
            // This guard is the same as in Read, so a WorldOnly stream holds only this rectangle
            // after the base data.
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.WorldOnly)
            {
                writer.Write(o.FlyZone.X);
                writer.Write(o.FlyZone.Y);
                writer.Write(o.FlyZone.Width);
                writer.Write(o.FlyZone.Height);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.AnticipationDuration);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.AnticipationHorizontalDecel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Written through the same manager that reads it, so both sides agree on the ID's
                // layout.
                BinaryContentManager.Singleton.Save(writer, o.AttackAnticipationSound, null);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Written in the same X, Y, Width, Height order as FlyZone and as Read expects.
                writer.Write(o.DetectionZone.X);
                writer.Write(o.DetectionZone.Y);
                writer.Write(o.DetectionZone.Width);
                writer.Write(o.DetectionZone.Height);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.DiveAccel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.DiveMaxDistance);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.DiveMaxSpeed);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.DiveMinDistance);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.DiveStopDecel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.DiveStopWait);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.EdgeStopDistance);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The float order from here to ReturnMaxSpeed must stay identical to Read. All of
                // these values are four-byte floats, so a swap would move values between
                // properties without failing.
                writer.Write(o.FlyHorizontalAccel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FlyHorizontalMaxSpeed);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FlyHorizontalTurnDecel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.FlyMinimumDuration);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ReturnAccel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ReturnMaxSpeed);
            }
            
        }

        /// <summary>
        /// Gets the dependent files of a particular object
        /// </summary>
        /// <param name="obj">The object to test against</param>
        /// <returns>A list of filenames</returns>
        public override List<string> GetDependencies(object obj)
        {
            // Starts from the list built by EnemyReadWriter and appends to it.
            List<string> deps = base.GetDependencies(obj);
            
            // Adds the assembly-qualified type name of this read-writer after the base entries;
            // List.Add does not skip duplicates.
            deps.Add(typeof(BirdReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
