/*
 * Serializes a Checkpoint to and from a binary stream, extending the 2D actor reader/writer.
 * Inherited fields go through the base class first. Next comes an editor-scoped flag for the
 * action indicator. Last comes a normal-scoped block of offsets, localized text IDs, sounds and
 * render priorities. Localized texts are stored as their ID strings and rebuilt into LocID values
 * on load. Sounds and priorities are delegated to the shared content manager. The order of every
 * value in Read must match Write exactly, because the stream has no field markers.
 */
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Data;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.Game.Actor;
using Paris.Game.Actor.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParisSerializer
{
    public class CheckpointReadWriter : Actor2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Objects.Checkpoint";
        }
        public override int VERSION
        {
            get { return -677054684; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // Creates a Checkpoint when none is supplied, so the base class fills the instance
            // cast below.
            if (obj == null) obj = new global::Paris.Game.Actor.Objects.Checkpoint();
            base.Read(reader, ref obj);

            global::Paris.Game.Actor.Objects.Checkpoint @checkpoint = (global::Paris.Game.Actor.Objects.Checkpoint)obj;
            // Both reads this flag and the next block. Editor reads only the flag and Normal only
            // the block.
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                @checkpoint.ActionIndicatorFlippedToLeft = reader.ReadBoolean();
            }
 
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                // The action offset is two floats, X then Y.
                float _ActionOffsetX = reader.ReadSingle();
			    float _ActionOffsetY = reader.ReadSingle();
			    @checkpoint.ActionOffset = new Microsoft.Xna.Framework.Vector2(_ActionOffsetX, _ActionOffsetY);
                // The stored ID string is wrapped in a new LocID for each of the two action texts.
                @checkpoint.ActionTextInsertWeapon = new LocID(reader.ReadString());
                @checkpoint.ActionTextRemoveWeapon = new LocID(reader.ReadString());
                // Sounds and render priorities alternate here as activate sound, block priority,
                // then deactivate sound. Write must follow the same order.
                @checkpoint.ActivateSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                @checkpoint.BlockPriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
                @checkpoint.DeactivateSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                // The respawn offset is three floats in X, Y, Z order. For example, (0, 16, 0) is
                // read as 0, then 16, then 0.
                float _PaladinRespawnOffsetX = reader.ReadSingle();
			    float _PaladinRespawnOffsetY = reader.ReadSingle();
			    float _PaladinRespawnOffsetZ = reader.ReadSingle();
			    @checkpoint.PaladinRespawnOffset = new Microsoft.Xna.Framework.Vector3(_PaladinRespawnOffsetX, _PaladinRespawnOffsetY, _PaladinRespawnOffsetZ);
                // The inactive plant priority sits between the respawn offset and the plant offset
                // in the stream.
                @checkpoint.WeaponPlantInactivePriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);
                // The plant offset is another X, Y, Z float triple, rebuilt into a Vector3.
                float _WeaponPlantOffsetX = reader.ReadSingle();
			    float _WeaponPlantOffsetY = reader.ReadSingle();
			    float _WeaponPlantOffsetZ = reader.ReadSingle();
			    @checkpoint.WeaponPlantOffset = new Microsoft.Xna.Framework.Vector3(_WeaponPlantOffsetX, _WeaponPlantOffsetY, _WeaponPlantOffsetZ);
                @checkpoint.WeaponPlantPriority = (RenderPriorityID)BinaryContentManager.Singleton.Read(reader);                
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Inherited fields are written first, so they precede this type's data as Read
            // expects.
            base.Write(writer, obj, writeType);

            global::Paris.Game.Actor.Objects.Checkpoint @checkpoint = (global::Paris.Game.Actor.Objects.Checkpoint)obj;
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                writer.Write(@checkpoint.ActionIndicatorFlippedToLeft);
            }


            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                writer.Write(@checkpoint.ActionOffset.X);
			    writer.Write(@checkpoint.ActionOffset.Y);
                // Only the ID string of each LocID is written, which is what the LocID constructor
                // in Read takes back.
                writer.Write(@checkpoint.ActionTextInsertWeapon.ID);
                writer.Write(@checkpoint.ActionTextRemoveWeapon.ID);
                // Each sound or priority is handed to the content manager, whose Read must consume
                // the same bytes on load.
                BinaryContentManager.Singleton.Save(writer, @checkpoint.ActivateSound);
                BinaryContentManager.Singleton.Save(writer, @checkpoint.BlockPriority);
                BinaryContentManager.Singleton.Save(writer, @checkpoint.DeactivateSound);
                // The respawn and plant offsets are written component by component so Read can
                // rebuild each Vector3.
                writer.Write(@checkpoint.PaladinRespawnOffset.X);
			    writer.Write(@checkpoint.PaladinRespawnOffset.Y);
			    writer.Write(@checkpoint.PaladinRespawnOffset.Z);
                BinaryContentManager.Singleton.Save(writer, @checkpoint.WeaponPlantInactivePriority);
                writer.Write(@checkpoint.WeaponPlantOffset.X);
			    writer.Write(@checkpoint.WeaponPlantOffset.Y);
			    writer.Write(@checkpoint.WeaponPlantOffset.Z);
                BinaryContentManager.Singleton.Save(writer, @checkpoint.WeaponPlantPriority);                
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Adds this reader/writer to the list returned by the base chain.
            dependencies.Add(typeof(CheckpointReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

	}
}
