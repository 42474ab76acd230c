/*
 * Converts a Flamethrower obstacle to and from binary, appending its fields after those of
 * ExpandableObstacleReadWriter. The static ParisObject.SerializingScope decides which of two
 * groups is processed. The level group holds the sizing flag and start delay. The prefab group
 * holds the timing values and the two sounds. Read must consume the fields in exactly the order
 * Write emits them, because the stream carries no field names or markers.
 */
using System.IO;
using System;
using Paris.Engine;
using Paris.Engine.System;
using Paris.Engine.Data;
using Paris.Engine.Audio;
using System.Collections.Generic;
using static Paris.Engine.GameObjectAttributes;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Paris.System.Input;

using Paris.Game.System;

using Paris.Game.Actor;
using Paris.Game.Actor.Objects;
using Paris.Game.Actor.Obstacle;


namespace ParisSerializer
{
    public class FlamethrowerReadWriter : ExpandableObstacleReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.Obstacle.Flamethrower");
        }

        public override int VERSION { get { return 913549136; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj gets a new Flamethrower, returned through the ref parameter.
            if (obj == null)
                obj = new Flamethrower();
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Obstacle.Flamethrower target = (Paris.Game.Actor.Obstacle.Flamethrower)obj;
            
            // This group is read under Default and LevelOnly; PrefabOnly leaves these properties
            // untouched.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                target.DynamicSize = reader.ReadBoolean();
                
                // A 4-byte float; together with the boolean above, the level group takes 5 bytes.
                target.InitialDelay = reader.ReadSingle();
            }
            
            // Under Default this group follows the level group directly; under PrefabOnly it
            // follows the base data.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                target.ActiveDuration = reader.ReadSingle();
                
                target.FlameDeploymentDelay = reader.ReadSingle();
                
                target.FlameRetractionDelay = reader.ReadSingle();
                
                // The shoot sound is read before the warning sound, mirroring Write; swapping
                // these two reads would exchange the sounds.
                target.FlameShootSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                
                target.FlameWarningSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                
                target.InactiveDuration = reader.ReadSingle();
            }
        }

        /// <summary>
        /// Write the data to the file
        /// </summary>
        /// <param name="writer">File writer</param>
        /// <param name="obj">The object we are writing</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Obstacle.Flamethrower source = (Paris.Game.Actor.Obstacle.Flamethrower)obj;
            // Example: under Default, the base data is followed by one bool, one float, three
            // floats, two sounds and one final float.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                writer.Write(source.DynamicSize);
                
                writer.Write(source.InitialDelay);
            }
            
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                // Durations and delays are written as raw 4-byte floats, with no range checks on
                // either side.
                writer.Write(source.ActiveDuration);
                
                writer.Write(source.FlameDeploymentDelay);
                
                writer.Write(source.FlameRetractionDelay);
                
                BinaryContentManager.Singleton.Save(writer, source.FlameShootSound, null);
                
                BinaryContentManager.Singleton.Save(writer, source.FlameWarningSound, null);
                
                writer.Write(source.InactiveDuration);
            }
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // The list returned ends with this read-writer's type name, after the base classes'
            // entries.
            dependencies.Add(typeof(FlamethrowerReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
