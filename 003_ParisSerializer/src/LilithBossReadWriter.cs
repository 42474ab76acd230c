/*
 * Serializes a LilithBoss to and from a binary stream on top of the boss base read-writer. Each
 * direction handles the inherited data through the base call first, then LilithBoss's own tuning
 * values in one fixed sequence, since nothing in the stream labels a value. Only a type-scoped
 * block exists here, so under the Level scope Read and Write add nothing past the base data. Most
 * values are primitive reads and writes; the one vector is split into two floats, while curves and
 * sounds are delegated to BinaryContentManager.
 */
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
    /// Has no level-scoped properties, unlike the Horseman read-writer; the whole LilithBoss block
    /// depends on the Type or Both scope.
    /// </summary>
    public class LilithBossReadWriter : EnemyBossReadWriter
    {
        /// <summary>
        /// The assembly qualified name of the class this ReadWriter is for.
        /// </summary>
        public override string LinkedClass()
        {
            // A string literal rather than something derived from typeof, so it does not follow a
            // rename or namespace move of LilithBoss on its own.
            return "Paris.Game.Actor.LilithBoss";
        }

        /// <summary>
        /// The unique version number for this ReadWriter. Must be updated whenever the ReadWriter is updated.
        /// </summary>
        public override int VERSION
        {
            // A fixed constant tied to the exact value sequence below; adding, removing,
            // reordering or retyping any entry changes the layout it stands for.
            get { return -1475073727; }
        }

        /// <summary>
        /// Reads a game object using the given reader into a new instance of LinkedClass.
        /// </summary>
        /// <param name="reader">The reader to read the data from</param>
        /// <param name="obj">A reference to either a new instance of the class if obj was null, or the instance of the class to read into.</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A new LilithBoss is built only when the caller supplies none; an existing instance
            // has its values overwritten in place.
            if (obj == null)
            {
                obj = new Paris.Game.Actor.LilithBoss();
            }
            
            // Runs first because inherited data precedes this block in the stream; the base
            // receives the LilithBoss already created above.
            base.Read(reader, ref obj);

            // Throws InvalidCastException if obj is not a LilithBoss.
            var LilithBoss = (Paris.Game.Actor.LilithBoss)obj;

            // The | evaluates both comparisons and is true for Type or Both; with Level, Read
            // returns having consumed only the base data.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Type | ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both)
            {
                // Values follow case-insensitive alphabetical order of property name, and position
                // alone ties each value to its property, so any insertion, removal or swap here
                // must be repeated exactly in Write.
                LilithBoss.CloneAttackDelay = reader.ReadSingle();
                // ReadInt32 has to match the Write overload the property's type selects; a float
                // read here would reinterpret the same bytes and misalign nothing, but would yield
                // a wrong number.
                LilithBoss.CloneDestroyedAmountToStop = reader.ReadInt32();
                LilithBoss.CloneGetInPositionTime = reader.ReadSingle();
                LilithBoss.CloneMaxDurationTime = reader.ReadSingle();
                LilithBoss.ClonePatternYHigh = reader.ReadSingle();
                LilithBoss.ClonePatternYLow = reader.ReadSingle();
                LilithBoss.ClonePositionY = reader.ReadSingle();
                LilithBoss.CloneShootProjectileDelay = reader.ReadSingle();
                LilithBoss.DashCount = reader.ReadInt32();
                LilithBoss.DashEndPositionY = reader.ReadSingle();
                LilithBoss.DashFlyOffSpeed = reader.ReadSingle();
                LilithBoss.DashSpeed = reader.ReadSingle();
                // Read through the shared content manager and cast to SoundID; the bytes consumed
                // are whatever the matching Save call wrote.
                LilithBoss.DashStartSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                LilithBoss.DashWaitOffScreen = reader.ReadSingle();
                LilithBoss.FlySummonCrawlerSpawnCount = reader.ReadInt32();
                LilithBoss.FlySummonGooLifespan = reader.ReadSingle();
                LilithBoss.FlySummonMaxDurationTime = reader.ReadSingle();
                LilithBoss.FlySummonPositionY = reader.ReadSingle();
                LilithBoss.FlySummonShootProjectileDelay = reader.ReadSingle();
                LilithBoss.FlySummonSpawnDistanceToTarget = reader.ReadSingle();
                LilithBoss.HomingKissPositionY = reader.ReadSingle();
                // The vector arrives as two consecutive floats, X then Y, matching the two
                // component writes in Write; swapping them would silently exchange the axes rather
                // than fail.
                float HomingKissProjectileAcceleration_x = reader.ReadSingle();
                float HomingKissProjectileAcceleration_y = reader.ReadSingle();
                LilithBoss.HomingKissProjectileAcceleration = new Vector2(HomingKissProjectileAcceleration_x, HomingKissProjectileAcceleration_y);
                LilithBoss.HomingKissProjectileLifespan = reader.ReadSingle();
                // HomingKissProjectilesCount sits before HomingKissProjectileSpeed because the
                // ordering ignores letter case; a case-sensitive sort would put Speed first, and
                // moving either line would break data already written.
                LilithBoss.HomingKissProjectilesCount = reader.ReadInt32();
                LilithBoss.HomingKissProjectileSpeed = reader.ReadSingle();
                LilithBoss.HomingKissShootDelay = reader.ReadSingle();
                // A single byte, written by the bool overload of BinaryWriter.Write.
                LilithBoss.InterruptPauseOnHurt = reader.ReadBoolean();
                LilithBoss.PauseSelectAttackDuration = reader.ReadSingle();
                LilithBoss.ProjectileShootSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                LilithBoss.SmokePositionY = reader.ReadSingle();
                LilithBoss.SmokeProjectileAcceleration = reader.ReadSingle();
                LilithBoss.SmokeProjectileInitialSpeed = reader.ReadSingle();
                LilithBoss.SmokeProjectileMaxSpeed = reader.ReadSingle();
                LilithBoss.SmokeProjectileSpawnDelay = reader.ReadSingle();
                LilithBoss.WalkNShootInitialDistanceToTarget = reader.ReadSingle();
                // Curves are read through the content manager and cast to ParisCurve, X before Y,
                // as Save writes them in Write.
                LilithBoss.WalkNShootMoveInPositionDisplacementCurveX = (ParisCurve)BinaryContentManager.Singleton.Read(reader);
                LilithBoss.WalkNShootMoveInPositionDisplacementCurveY = (ParisCurve)BinaryContentManager.Singleton.Read(reader);
                LilithBoss.WalkNShootMoveInPositionDuration = reader.ReadSingle();
                LilithBoss.WalkNShootProjectileDelay = reader.ReadSingle();
                LilithBoss.WalkNShootProjectilesCount = reader.ReadInt32();
                LilithBoss.WalkNShootProjectileSpeed = reader.ReadSingle();
                LilithBoss.WingFlapSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                LilithBoss.WingStompDetectionZoneWidth = reader.ReadSingle();
                LilithBoss.WingStompDistanceFromArenaBounds = reader.ReadSingle();
                LilithBoss.WingStompPositionY = reader.ReadSingle();
                LilithBoss.WingStompSidewaysSpeed = reader.ReadSingle();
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
            // Base properties are written first, matching the order Read consumes them; writeType
            // goes only to the base and does not affect this block.
            base.Write(writer, obj, writeType);

            // Throws InvalidCastException when obj is not a LilithBoss, after base.Write has
            // already written its part.
            var LilithBoss = (Paris.Game.Actor.LilithBoss)obj;

            // Must use the same scope as the later Read; data written under Type or Both and read
            // under Level leaves this whole block unread in the stream.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Type | ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both)
            {
                // Must mirror Read line for line, with the same properties in the same sequence
                // and overloads whose encoding matches each reader method.
                writer.Write(LilithBoss.CloneAttackDelay);
                writer.Write(LilithBoss.CloneDestroyedAmountToStop);
                writer.Write(LilithBoss.CloneGetInPositionTime);
                writer.Write(LilithBoss.CloneMaxDurationTime);
                writer.Write(LilithBoss.ClonePatternYHigh);
                writer.Write(LilithBoss.ClonePatternYLow);
                writer.Write(LilithBoss.ClonePositionY);
                writer.Write(LilithBoss.CloneShootProjectileDelay);
                writer.Write(LilithBoss.DashCount);
                writer.Write(LilithBoss.DashEndPositionY);
                writer.Write(LilithBoss.DashFlyOffSpeed);
                writer.Write(LilithBoss.DashSpeed);
                BinaryContentManager.Singleton.Save(writer, LilithBoss.DashStartSound, null);
                writer.Write(LilithBoss.DashWaitOffScreen);
                writer.Write(LilithBoss.FlySummonCrawlerSpawnCount);
                writer.Write(LilithBoss.FlySummonGooLifespan);
                writer.Write(LilithBoss.FlySummonMaxDurationTime);
                writer.Write(LilithBoss.FlySummonPositionY);
                writer.Write(LilithBoss.FlySummonShootProjectileDelay);
                writer.Write(LilithBoss.FlySummonSpawnDistanceToTarget);
                writer.Write(LilithBoss.HomingKissPositionY);
                // X then Y, the order in which Read takes the two floats back before rebuilding
                // the Vector2.
                writer.Write(LilithBoss.HomingKissProjectileAcceleration.X);
                writer.Write(LilithBoss.HomingKissProjectileAcceleration.Y);
                writer.Write(LilithBoss.HomingKissProjectileLifespan);
                writer.Write(LilithBoss.HomingKissProjectilesCount);
                writer.Write(LilithBoss.HomingKissProjectileSpeed);
                writer.Write(LilithBoss.HomingKissShootDelay);
                writer.Write(LilithBoss.InterruptPauseOnHurt);
                writer.Write(LilithBoss.PauseSelectAttackDuration);
                BinaryContentManager.Singleton.Save(writer, LilithBoss.ProjectileShootSound, null);
                writer.Write(LilithBoss.SmokePositionY);
                writer.Write(LilithBoss.SmokeProjectileAcceleration);
                writer.Write(LilithBoss.SmokeProjectileInitialSpeed);
                writer.Write(LilithBoss.SmokeProjectileMaxSpeed);
                writer.Write(LilithBoss.SmokeProjectileSpawnDelay);
                writer.Write(LilithBoss.WalkNShootInitialDistanceToTarget);
                // Save is called with null as the third argument for every curve and sound in this
                // file; its output is consumed by BinaryContentManager.Singleton.Read at the
                // matching position.
                BinaryContentManager.Singleton.Save(writer, LilithBoss.WalkNShootMoveInPositionDisplacementCurveX, null);
                BinaryContentManager.Singleton.Save(writer, LilithBoss.WalkNShootMoveInPositionDisplacementCurveY, null);
                writer.Write(LilithBoss.WalkNShootMoveInPositionDuration);
                writer.Write(LilithBoss.WalkNShootProjectileDelay);
                writer.Write(LilithBoss.WalkNShootProjectilesCount);
                writer.Write(LilithBoss.WalkNShootProjectileSpeed);
                BinaryContentManager.Singleton.Save(writer, LilithBoss.WingFlapSound, null);
                writer.Write(LilithBoss.WingStompDetectionZoneWidth);
                writer.Write(LilithBoss.WingStompDistanceFromArenaBounds);
                writer.Write(LilithBoss.WingStompPositionY);
                // Last value of the block; if Read and Write disagree on the count before this
                // point, whatever the caller reads next from the same stream starts at the wrong
                // byte.
                writer.Write(LilithBoss.WingStompSidewaysSpeed);
            }
        }

        /// <summary>
        /// Returns a list of dependency files that need to be loaded before the object represented by obj is created
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            // Starts from the base list so inherited dependencies come first.
            var list = base.GetDependencies(obj);

            // Names this serializer type through typeof, so the entry tracks the class's actual
            // name, unlike the literal in LinkedClass.
            list.Add(typeof(LilithBossReadWriter).AssemblyQualifiedName);
            

            // Returned as built, with no filtering of duplicate entries.
            return list;
        }

    }
}
