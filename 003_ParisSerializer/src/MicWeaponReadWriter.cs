/*
 * Stores the MicWeapon enemy's render priority, movement and orbit values, shooting timings and
 * counts, and swipe settings in a binary stream and restores them, after the enemy fields handled
 * by EnemyReadWriter. Read and Write call the base class first and then handle the same nineteen
 * fields in the same order. Every one of these fields needs the shared
 * ParisObject.SerializingScope to be All or ParisOnly, so under WorldOnly the MicWeapon adds
 * nothing after the base data. In the other two scopes it adds the priority ID and then 80 fixed
 * bytes: sixteen floats, one Int32 and a three-float vector. GetDependencies appends this
 * read-writer's type name to the base list.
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
    /// Writes and reads 'MicWeapon' objects
    /// </summary>
    public class MicWeaponReadWriter : EnemyReadWriter
    {
        /// <summary>
        /// Gets the name of the linked class
        /// </summary>
        /// <returns>The class name</returns>
        public override string LinkedClass()
        {
            // Name of the class that Read instantiates and that both methods cast to.
            return "Paris.Game.Actor.MicWeapon";
        }

        /// <summary>
        /// Gets the version number of the reader/writer
        /// </summary>
        public override int VERSION
        {
            // A fixed literal; it is not derived from the field list.
            get { return -288113731; }
        }

        /// <summary>
        /// Reads 'MicWeapon' objects
        /// </summary>
        /// <param name="reader">The reader to read from</param>
        /// <param name="obj">The object that will be read</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Null yields a new MicWeapon. A given object is filled in place, and fields skipped
            // by the scope keep their values.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.MicWeapon();
            }
            
            // The enemy fields precede the MicWeapon fields, mirroring Write. The cast below
            // throws if obj is not a MicWeapon.
            base.Read(reader, ref obj);
            Paris.Game.Actor.MicWeapon o = (Paris.Game.Actor.MicWeapon)obj;
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The first MicWeapon field is read by the shared BinaryContentManager, which
                // decides its byte size. Every fixed-size field after it starts wherever that read
                // ends, and the cast throws if the result is not a RenderPriorityID.
                o.InactivePriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The nine values from InterruptStunReactionChance to ShootPreAttackDelay are
                // four-byte floats, 36 bytes, in this exact order.
                o.InterruptStunReactionChance = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.MovementDecel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.OrbitMaxRotationSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.OrbitRadius = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.OrbitRotationAccel = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ShootEndDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ShootFirstShotDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ShootNextShotDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ShootPreAttackDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Read as a four-byte Int32. Write's overload follows the property's declared
                // type, and it must remain a four-byte integer for both sides to stay aligned.
                o.ShootProjectileCount = reader.ReadInt32();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // A Vector3 is stored as three floats in X, Y, Z order, 12 bytes. For example (0,
                // 16, -4) is written as 0, 16, -4 and rebuilt from the same three values.
                float _ShootProjectileSpawnOffsetX = reader.ReadSingle();
                float _ShootProjectileSpawnOffsetY = reader.ReadSingle();
                float _ShootProjectileSpawnOffsetZ = reader.ReadSingle();
                // Vector3's constructor takes x, y and z in that order, which matches the read
                // order above.
                o.ShootProjectileSpawnOffset = new Vector3(_ShootProjectileSpawnOffsetX, _ShootProjectileSpawnOffsetY, _ShootProjectileSpawnOffsetZ);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // The seven values from ShootProjectileSpeed to SwipeReactionChance are four-byte
                // floats, 28 bytes.
                o.ShootProjectileSpeed = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ShootReactionChance = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.ShootStartDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.SwipeCooldown = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.SwipePreAttackDelay = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                o.SwipeRange = reader.ReadSingle();
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Last MicWeapon field; a new field must be added at this same position in Write.
                o.SwipeReactionChance = reader.ReadSingle();
            }
            
        }

        /// <summary>
        /// Writes 'MicWeapon' objects
        /// </summary>
        /// <param name="writer">The writer to write to</param>
        /// <param name="obj">The objec that will be written</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Enemy data first, matching Read; writeType only reaches the base class.
            base.Write(writer, obj, writeType);
            Paris.Game.Actor.MicWeapon o = (Paris.Game.Actor.MicWeapon)obj;
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Saved through the same manager that reads it, so both sides agree on the
                // priority's layout.
                BinaryContentManager.Singleton.Save(writer, o.InactivePriority, null);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // From here to SwipeReactionChance, each value is written in the order Read
                // consumes it. Most are four-byte floats, so a swap would silently move values
                // between properties.
                writer.Write(o.InterruptStunReactionChance);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.MovementDecel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.OrbitMaxRotationSpeed);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.OrbitRadius);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.OrbitRotationAccel);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ShootEndDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ShootFirstShotDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ShootNextShotDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ShootPreAttackDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Written as the property's own type; Read expects four bytes via ReadInt32.
                writer.Write(o.ShootProjectileCount);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Components go out as X, Y, Z, the order Read rebuilds them in.
                writer.Write(o.ShootProjectileSpawnOffset.X);
                writer.Write(o.ShootProjectileSpawnOffset.Y);
                writer.Write(o.ShootProjectileSpawnOffset.Z);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ShootProjectileSpeed);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ShootReactionChance);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.ShootStartDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.SwipeCooldown);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.SwipePreAttackDelay);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                writer.Write(o.SwipeRange);
            }
            
            if (Paris.Engine.ParisObject.SerializingScope == PropertyScope.All || Paris.Engine.ParisObject.SerializingScope == PropertyScope.ParisOnly)
            {
                // Last value written; the MicWeapon part ends here.
                writer.Write(o.SwipeReactionChance);
            }
            
        }

        /// <summary>
        /// Gets the dependent files of a particular object
        /// </summary>
        /// <param name="obj">The object to test against</param>
        /// <returns>A list of filenames</returns>
        public override List<string> GetDependencies(object obj)
        {
            // Starts from the list built by EnemyReadWriter, so its entries come first.
            List<string> deps = base.GetDependencies(obj);
            
            // Adds the assembly-qualified type name of this read-writer; List.Add does not check
            // for duplicates.
            deps.Add(typeof(MicWeaponReadWriter).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
