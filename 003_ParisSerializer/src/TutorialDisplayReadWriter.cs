/*
 * Serializes a TutorialDisplay after the fields handled by AnimatedGameObjectReadWriter. It stores
 * only a level group, gated by the static ParisObject.SerializingScope, so under PrefabOnly
 * nothing past the base data is read or written. The group mixes input action IDs, handled by
 * BinaryContentManager, with plain strings and localisation keys. Read and Write must process them
 * in the same order.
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
    public class TutorialDisplayReadWriter : AnimatedGameObjectReadWriter
    {
        public override string LinkedClass()
        {
            return ("Paris.Game.Actor.Objects.TutorialDisplay");
        }

        public override int VERSION { get { return 1663048221; } }

        /// <summary>
        /// Update the data from the file
        /// </summary>
        /// <param name="reader">File reader</param>
        /// <param name="obj">The object we are reading into</param>
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Passing a null obj creates a new TutorialDisplay, handed back through ref.
            if (obj == null)
                obj = new TutorialDisplay();
            
            base.Read(reader, ref obj);

            Paris.Game.Actor.Objects.TutorialDisplay target = (Paris.Game.Actor.Objects.TutorialDisplay)obj;
            
            // Only Default and LevelOnly read this group; this class has no prefab-scoped fields.
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                // Input action IDs are decoded by BinaryContentManager and cast to InputActionID;
                // a different stored type throws InvalidCastException.
                target.ComboInput = (Paris.System.Input.InputActionID)BinaryContentManager.Singleton.Read(reader);
                
                target.ComboInputSeparator = reader.ReadString();
                
                // Header and Modifier are stored as ID strings and rebuilt as LocID values.
                target.Header = new LocID(reader.ReadString());
                
                target.Input = (Paris.System.Input.InputActionID)BinaryContentManager.Singleton.Read(reader);
                
                target.InputSet = reader.ReadString();
                
                target.Modifier = new LocID(reader.ReadString());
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

            Paris.Game.Actor.Objects.TutorialDisplay source = (Paris.Game.Actor.Objects.TutorialDisplay)obj;
            if ((ParisObject.SerializingScope == PropertyScope.Default) || (ParisObject.SerializingScope == PropertyScope.LevelOnly))
            {
                
                BinaryContentManager.Singleton.Save(writer, source.ComboInput, null);
                
                // Null separator and input set strings become "", so they read back as empty
                // strings rather than null.
                writer.Write(source.ComboInputSeparator == null ? "" : source.ComboInputSeparator);
                
                // Casting to CollectionID exposes the ID string that Read passes to the LocID
                // constructor.
                writer.Write(((CollectionID)source.Header).ID);
                
                BinaryContentManager.Singleton.Save(writer, source.Input, null);
                
                writer.Write(source.InputSet == null ? "" : source.InputSet);
                
                writer.Write(((CollectionID)source.Modifier).ID);
            }
        }

        /// <summary>
        /// Get all the files that this obj is dependent on.
        /// </summary>
        /// <param name="obj">Object to write</param>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);

            // Adds this read-writer's assembly-qualified name after the base classes' entries.
            dependencies.Add(typeof(TutorialDisplayReadWriter).AssemblyQualifiedName);

            return (dependencies);
        }
    }
}
