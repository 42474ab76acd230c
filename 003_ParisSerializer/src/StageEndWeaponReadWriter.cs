/*
 * Reads and writes a StageEndWeapon after the data handled by GameObject2dReadWriter. The weapon
 * identity forms the level group. The idle particle path and three sounds form the prefab group.
 * Both groups are selected by the shared ParisObject.SerializingScope, which must be the same when
 * reading as when writing. Every ID field is routed through BinaryContentManager.Singleton, so
 * Read and Write must make those calls in matching order.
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
    public class StageEndWeaponReadWriter : GameObject2dReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.StageEndWeapon");
        }

        public override int VERSION { get { return -1750121148; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj gets a new StageEndWeapon, returned to the caller through ref.
            if (obj == null)
                obj = new StageEndWeapon();
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.StageEndWeapon target = (Paris.Game.Actor.StageEndWeapon)obj;
            
            // Under Default and LevelOnly the weapon ID is the first value after the base data.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                // The result of BinaryContentManager's Read is cast to WeaponID, so the stream
                // must hold an entry saved from that type at this point.
                target.WeaponID = (Paris.Game.System.WeaponID)BinaryContentManager.Singleton.Read(reader);
            }
            
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                // The particle path may come back as an empty string, because Write turns null
                // into "".
                target.IdleParticlePath = reader.ReadString();
                
                target.WeaponAppearSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                
                target.WeaponFloatSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                
                target.WeaponSpinSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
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

            Paris.Game.Actor.StageEndWeapon source = (Paris.Game.Actor.StageEndWeapon)obj;
            // Example: under PrefabOnly this block is skipped, so the particle path directly
            // follows the base data.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                BinaryContentManager.Singleton.Save(writer, source.WeaponID, null);
            }
            
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.PrefabOnly))
            {
                
                // A null path is stored as "" so that Write never passes a null string to the
                // writer.
                writer.Write(source.IdleParticlePath == null ? "" : source.IdleParticlePath);
                
                BinaryContentManager.Singleton.Save(writer, source.WeaponAppearSound, null);
                
                BinaryContentManager.Singleton.Save(writer, source.WeaponFloatSound, null);
                
                BinaryContentManager.Singleton.Save(writer, source.WeaponSpinSound, null);
            }
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Returns the base dependency list with this read-writer's type name added at the end.
            dependencies.Add(typeof(StageEndWeaponReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
