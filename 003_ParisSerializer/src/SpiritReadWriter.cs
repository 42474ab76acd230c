/*
 * Serializes a Spirit actor on top of the data handled by Actor2dReadWriter. It has only a prefab
 * group, gated by the static ParisObject.SerializingScope. Under LevelOnly, Read and Write
 * therefore handle nothing beyond the base data. The group holds timing floats, two motion vectors
 * and a talk sound, and Read and Write must keep the same order.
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


namespace ParisSerializer
{
    public class SpiritReadWriter : Actor2dReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.Spirit");
        }

        public override int VERSION { get { return 1205044731; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj is replaced with a new Spirit and passed back through ref.
            if (obj == null)
                obj = new Spirit();
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Spirit target = (Paris.Game.Actor.Spirit)obj;
            
            // Only Default and PrefabOnly reach this block; this class has no level-scoped fields.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                target.AppearDelay = reader.ReadSingle();
                
                target.Lifespan = reader.ReadSingle();
                // MotionRange and then MotionSpeed are each stored as an X float followed by a Y
                // float, 16 bytes in all.
                float MotionRange_x = reader.ReadSingle();
                float MotionRange_y = reader.ReadSingle();
                target.MotionRange = new Microsoft.Xna.Framework.Vector2(MotionRange_x, MotionRange_y);
                float MotionSpeed_x = reader.ReadSingle();
                float MotionSpeed_y = reader.ReadSingle();
                target.MotionSpeed = new Microsoft.Xna.Framework.Vector2(MotionSpeed_x, MotionSpeed_y);
                
                target.SpeakDelay = reader.ReadSingle();
                
                // The talk sound comes last and is decoded by BinaryContentManager, so it must
                // stay the final read here.
                target.TalkSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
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

            Paris.Game.Actor.Spirit source = (Paris.Game.Actor.Spirit)obj;
            // Writing follows the same order as Read: appear delay, lifespan, range, speed, speak
            // delay, sound.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                writer.Write(source.AppearDelay);
                
                writer.Write(source.Lifespan);
                // Vector components are written separately, X before Y, matching the paired reads
                // in Read.
                writer.Write(source.MotionRange.X);
                writer.Write(source.MotionRange.Y);
                writer.Write(source.MotionSpeed.X);
                writer.Write(source.MotionSpeed.Y);
                
                writer.Write(source.SpeakDelay);
                
                BinaryContentManager.Singleton.Save(writer, source.TalkSound, null);
            }
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Appends this read-writer's assembly-qualified name to the dependencies gathered by
            // the base classes.
            dependencies.Add(typeof(SpiritReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
