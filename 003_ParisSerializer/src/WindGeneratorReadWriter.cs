/*
 * Reads and writes a WindGenerator after the data handled by OrientableObstacleReadWriter. The
 * level group holds the timing floats, three integer zone sizes, the force and three flags. The
 * prefab group holds only the active sound. The static ParisObject.SerializingScope selects the
 * groups, and the level group always comes first when both are present. Read and Write must keep
 * the same field order and the same value widths, or every later field is misread.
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
    public class WindGeneratorReadWriter : OrientableObstacleReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.Obstacle.WindGenerator");
        }

        public override int VERSION { get { return 1800900037; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj is replaced by a new WindGenerator, returned through ref.
            if (obj == null)
                obj = new WindGenerator();
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Obstacle.WindGenerator target = (Paris.Game.Actor.Obstacle.WindGenerator)obj;
            
            // Under Default and LevelOnly this group holds 3 floats, 3 ints, 2 more floats and 3
            // booleans: 35 bytes in total.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                target.ActiveDuration = reader.ReadSingle();
                
                // The three zone sizes are read as 32-bit ints, so Write must emit each of them as
                // four bytes.
                target.DetectionZoneLength = reader.ReadInt32();
                
                target.DetectionZoneWidth = reader.ReadInt32();
                
                target.DropOffLength = reader.ReadInt32();
                
                target.Force = reader.ReadSingle();
                
                target.InactiveDuration = reader.ReadSingle();
                
                target.InitialDelay = reader.ReadSingle();
                
                // The three boolean flags are read in order Silent, UsePlayfieldPassiveSpeed,
                // Visible, matching Write.
                target.Silent = reader.ReadBoolean();
                
                target.UsePlayfieldPassiveSpeed = reader.ReadBoolean();
                
                target.Visible = reader.ReadBoolean();
            }
            
            // The only prefab-scoped field; under LevelOnly the sound is neither read nor written.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                target.ActiveSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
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

            Paris.Game.Actor.Obstacle.WindGenerator source = (Paris.Game.Actor.Obstacle.WindGenerator)obj;
            // Write order mirrors Read: active duration, three zone sizes, force, inactive
            // duration, initial delay, then the three flags.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                // Durations and force are written as raw floats, with no range checks.
                writer.Write(source.ActiveDuration);
                
                writer.Write(source.DetectionZoneLength);
                
                writer.Write(source.DetectionZoneWidth);
                
                writer.Write(source.DropOffLength);
                
                writer.Write(source.Force);
                
                writer.Write(source.InactiveDuration);
                
                writer.Write(source.InitialDelay);
                
                writer.Write(source.Silent);
                
                writer.Write(source.UsePlayfieldPassiveSpeed);
                
                writer.Write(source.Visible);
            }
            
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                // The sound is saved through BinaryContentManager, so Read must decode it at this
                // same final position.
                BinaryContentManager.Singleton.Save(writer, source.ActiveSound, null);
            }
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Returns the base dependency list with this read-writer's type name appended.
            dependencies.Add(typeof(WindGeneratorReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
