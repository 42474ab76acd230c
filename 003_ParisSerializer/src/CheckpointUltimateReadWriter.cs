/*
 * Serializes a CheckpointUltimate by adding its fields after those handled by
 * CheckpointReadWriter. Both Read and Write call the base first. They then process a level group
 * (remix flag, weapon, presentation animation set) and a prefab group (appear timing, particle,
 * sound, render priority). Each group is gated by the static ParisObject.SerializingScope, so the
 * scope and the field order must match between writing and reading. Otherwise later reads consume
 * the wrong bytes.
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
    public class CheckpointUltimateReadWriter : CheckpointReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.Objects.CheckpointUltimate");
        }

        public override int VERSION { get { return -748735875; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A caller may pass null to get a new CheckpointUltimate back through ref; otherwise
            // the existing object is updated.
            if (obj == null)
                obj = new CheckpointUltimate();
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Objects.CheckpointUltimate target = (Paris.Game.Actor.Objects.CheckpointUltimate)obj;
            
            // Default and LevelOnly read this group; under PrefabOnly it is skipped entirely,
            // because Write skipped it too.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                target.IsRemixed = reader.ReadBoolean();
                
                // The weapon is decoded by BinaryContentManager and cast to WeaponID; an entry of
                // another type throws InvalidCastException.
                target.UltimateWeapon = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);
                
                target.WeaponPresentationAnimationSet = reader.ReadString();
            }
            
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                // A single 4-byte float that opens the prefab group.
                target.AppearDuration = reader.ReadSingle();
                
                target.AppearParticlePath = reader.ReadString();
                
                target.SpiritsAppearSoundLoop = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                
                target.WeaponPresentationPriority = (Paris.Engine.Data.RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        /// <summary>
        /// Write the data to the file
        /// </summary>
        /// <param name="writer">File writer</param>
        /// <param name="obj">The object we are writing</param>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Base data goes first, so this class's fields always follow everything the checkpoint
            // base class wrote.
            base.Write(writer, obj, writeType);

            Paris.Game.Actor.Objects.CheckpointUltimate source = (Paris.Game.Actor.Objects.CheckpointUltimate)obj;
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                writer.Write(source.IsRemixed);
                
                BinaryContentManager.Singleton.Save(writer, source.UltimateWeapon, null);
                
                // A null animation set is written as "" and therefore reads back as an empty
                // string, not null.
                writer.Write(source.WeaponPresentationAnimationSet == null ? "" : source.WeaponPresentationAnimationSet);
            }
            
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                writer.Write(source.AppearDuration);
                
                writer.Write(source.AppearParticlePath == null ? "" : source.AppearParticlePath);
                
                // Sound and render priority go through BinaryContentManager, in the same order
                // that Read expects them: sound first, then priority.
                BinaryContentManager.Singleton.Save(writer, source.SpiritsAppearSoundLoop, null);
                
                BinaryContentManager.Singleton.Save(writer, source.WeaponPresentationPriority, null);
            }
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Returns the base list extended by this read-writer's assembly-qualified type name.
            dependencies.Add(typeof(CheckpointUltimateReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
