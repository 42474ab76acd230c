/*
 * Reads and writes a ChallengeEnd object as binary, placing its own fields after the data handled
 * by Actor2dReadWriter. Read and Write both call the base first. They then handle two groups of
 * fields, chosen by the shared static ParisObject.SerializingScope: a level group and a prefab
 * group. Under Default both groups are stored, level group first; under LevelOnly or PrefabOnly
 * only the matching group is stored. The stream does not record which groups are present, so the
 * scope and the field order must be the same when reading as when writing.
 */
using System.IO;
using System;
using Paris.Engine;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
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
    public class ChallengeEndReadWriter : Actor2dReadWriter
    {
        /// <summary>
        /// Names the same type that Read constructs and casts to.
        /// </summary>
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.Objects.ChallengeEnd");
        }

        public override int VERSION { get { return -830443535; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj is replaced by a fresh ChallengeEnd and handed back through the ref
            // parameter; a non-null obj is filled in place.
            if (obj == null)
                obj = new ChallengeEnd();
            
            base.Read(reader, ref obj);

            // An obj that is not a ChallengeEnd throws InvalidCastException here, after the base
            // data has already been consumed from the stream.
            Paris.Game.Actor.Objects.ChallengeEnd target = (Paris.Game.Actor.Objects.ChallengeEnd)obj;
            
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                target.ActionIndicatorFlippedToLeft = reader.ReadBoolean();
            }
            
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                // The offset is stored as two consecutive 4-byte floats, X then Y, the same order
                // Write uses.
                float ActionOffset_x = reader.ReadSingle();
                float ActionOffset_y = reader.ReadSingle();
                target.ActionOffset = new Microsoft.Xna.Framework.Vector2(ActionOffset_x, ActionOffset_y);
                
                // The localisation key is stored as a plain ID string, and a LocID is rebuilt from
                // it here.
                target.ActionTextPaladin = new LocID(reader.ReadString());
                
                target.ActionTextSquire = new LocID(reader.ReadString());
                
                target.ActivateParticlePath = reader.ReadString();
                
                // BinaryContentManager decodes the sound in whatever form its Save wrote, so this
                // read must stay at exactly this position in the sequence.
                target.ActivateSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                
                target.IdleParticlePath = reader.ReadString();
                // Three floats, X, Y and Z, so this group ends 12 bytes after the idle particle
                // path.
                float ParticleSummonOffset_x = reader.ReadSingle();
                float ParticleSummonOffset_y = reader.ReadSingle();
                float ParticleSummonOffset_z = reader.ReadSingle();
                target.ParticleSummonOffset = new Microsoft.Xna.Framework.Vector3(ParticleSummonOffset_x, ParticleSummonOffset_y, ParticleSummonOffset_z);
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

            Paris.Game.Actor.Objects.ChallengeEnd source = (Paris.Game.Actor.Objects.ChallengeEnd)obj;
            // Example: under LevelOnly this writes a single boolean byte after the base data;
            // under Default the same byte comes before the whole prefab group.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                writer.Write(source.ActionIndicatorFlippedToLeft);
            }
            
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                writer.Write(source.ActionOffset.X);
                writer.Write(source.ActionOffset.Y);
                
                // The cast to CollectionID exposes the ID string that Read turns back into a
                // LocID.
                writer.Write(((CollectionID)source.ActionTextPaladin).ID);
                
                writer.Write(((CollectionID)source.ActionTextSquire).ID);
                
                // A null path is written as "", which is a single zero length byte, so it reads
                // back as an empty string rather than null.
                writer.Write(source.ActivateParticlePath == null ? "" : source.ActivateParticlePath);
                
                BinaryContentManager.Singleton.Save(writer, source.ActivateSound, null);
                
                writer.Write(source.IdleParticlePath == null ? "" : source.IdleParticlePath);
                writer.Write(source.ParticleSummonOffset.X);
                writer.Write(source.ParticleSummonOffset.Y);
                writer.Write(source.ParticleSummonOffset.Z);
            }
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Adds this read-writer's assembly-qualified type name after whatever entries the base
            // classes returned.
            dependencies.Add(typeof(ChallengeEndReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
