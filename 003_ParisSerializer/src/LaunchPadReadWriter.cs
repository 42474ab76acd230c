/*
 * Converts a LaunchPad to and from a binary stream, extending the 2D actor reader/writer.
 * Inherited fields go through the base class first. Next comes an editor-scoped indicator flag.
 * Last comes a normal-scoped block: action offset, localized action text, two particle paths,
 * activation sound, detection radius and a 3D summon offset. Localized text is stored as its ID
 * string. Null particle paths are stored as empty strings. The shared ParisObject.SerializingScope
 * decides which blocks appear, and Read must follow Write's order field for field.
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
    public class LaunchPadReadWriter : Actor2dReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Game.Actor.Objects.LaunchPad";
        }
        public override int VERSION
        {
            get { return -1274219648; }
        }
        public override void Read(BinaryReader reader, ref object obj)
        {
            // A new LaunchPad is created when obj is null, so base.Read fills the instance cast
            // below.
            if (obj == null) obj = new global::Paris.Game.Actor.Objects.LaunchPad();
            base.Read(reader, ref obj);

            global::Paris.Game.Actor.Objects.LaunchPad @launchpad = (global::Paris.Game.Actor.Objects.LaunchPad)obj;
			// Both reads this flag and the next block. Editor reads only the flag and Normal only
			// the block.
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                @launchpad.ActionIndicatorFlippedToLeft = reader.ReadBoolean();
            }
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                // The action offset is two floats, X then Y, rebuilt into a Vector2.
                float _ActionOffsetX = reader.ReadSingle();
			    float _ActionOffsetY = reader.ReadSingle();
			    @launchpad.ActionOffset = new Microsoft.Xna.Framework.Vector2(_ActionOffsetX, _ActionOffsetY);
                // The stored ID string is wrapped into a LocID.
                @launchpad.ActionText = new LocID(reader.ReadString());
                // The activate particle path is followed by the sound, then the idle particle
                // path. Write must use the same order.
                @launchpad.ActivateParticlePath = reader.ReadString();
                @launchpad.ActivateSound = (SoundID)BinaryContentManager.Singleton.Read(reader);
                @launchpad.IdleParticlePath = reader.ReadString();
                // The radius is a single float read before the summon offset.
                @launchpad.PaladinDetectionRadius = reader.ReadSingle();
                // The summon offset is three floats in X, Y, Z order. For example, (0, 24, 0)
                // comes back as 0, 24, 0.
                float _PaladinSummonOffsetX = reader.ReadSingle();
			    float _PaladinSummonOffsetY = reader.ReadSingle();
			    float _PaladinSummonOffsetZ = reader.ReadSingle();
			    @launchpad.PaladinSummonOffset = new Microsoft.Xna.Framework.Vector3(_PaladinSummonOffsetX, _PaladinSummonOffsetY, _PaladinSummonOffsetZ);                
            }
        }
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // Inherited fields are written first so the layout matches Read.
            base.Write(writer, obj, writeType);

            global::Paris.Game.Actor.Objects.LaunchPad @launchpad = (global::Paris.Game.Actor.Objects.LaunchPad)obj;
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Editor)
            {
                writer.Write(@launchpad.ActionIndicatorFlippedToLeft);
            }
			if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Both || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Normal)
            {
                writer.Write(@launchpad.ActionOffset.X);
			    writer.Write(@launchpad.ActionOffset.Y);
                // Only the LocID's ID string is stored, which the LocID constructor in Read takes
                // back.
                writer.Write(@launchpad.ActionText.ID);
                // A null path is written as "", so it loads back as an empty string; the same
                // applies to the idle path below.
                writer.Write(@launchpad.ActivateParticlePath == null ? "" : @launchpad.ActivateParticlePath);
                BinaryContentManager.Singleton.Save(writer, @launchpad.ActivateSound);
                writer.Write(@launchpad.IdleParticlePath == null ? "" : @launchpad.IdleParticlePath);
                writer.Write(@launchpad.PaladinDetectionRadius);
                // The summon offset is written component by component for Read to rebuild the
                // Vector3.
                writer.Write(@launchpad.PaladinSummonOffset.X);
			    writer.Write(@launchpad.PaladinSummonOffset.Y);
			    writer.Write(@launchpad.PaladinSummonOffset.Z);                
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            // Appends this reader/writer's assembly-qualified name to the base list.
            dependencies.Add(typeof(LaunchPadReadWriter).AssemblyQualifiedName);
            return dependencies;
        }

	}
}
