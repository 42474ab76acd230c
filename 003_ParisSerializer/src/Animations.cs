/*
 * Read-writers that turn animation collection IDs, texture IDs, palette IDs and reloadable
 * textures into a binary stream and back. Each Read constructs the target when handed null, lets
 * the base read-writer consume the inherited fields first, then reads its own fields. Each Write
 * calls the base first and then writes the same fields in the same order, so the two methods must
 * change together. GetDependencies takes the base list and appends the read-writer's own
 * assembly-qualified type name.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Paris;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;
using Paris.System.Input;

using Microsoft.Xna.Framework;


namespace ParisSerializer
{
    /// <summary>
    /// The ID of an object in the Base Animation Collection
    /// </summary>
    public class BaseAnimationCollectionIDReadWriter : CollectionIDReadWriter
    {
        /// <summary>
        /// LinkedClass ties this read-writer to the engine type by full name; the VERSION number
        /// here is the same value used by the texture and palette ID read-writers below.
        /// </summary>
        public override string LinkedClass() { return typeof(Paris.Engine.Graphics.Animations.BaseAnimationCollectionID).FullName; }
        public override int VERSION { get { return -1345427714; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A caller may pass an existing instance to fill; only a null obj leads to
            // construction, so base.Read never receives null from this method.
            if (obj == null)
                obj = new Paris.Engine.Graphics.Animations.BaseAnimationCollectionID();

            // Base fields come off the stream before the ID because Write emits the base data
            // first; the cast throws InvalidCastException if obj is some other type.
            base.Read(reader, ref obj); Paris.Engine.Graphics.Animations.BaseAnimationCollectionID l_BaseAnimationCollectionID = (Paris.Engine.Graphics.Animations.BaseAnimationCollectionID)obj;

            l_BaseAnimationCollectionID.ID = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Engine.Graphics.Animations.BaseAnimationCollectionID l_BaseAnimationCollectionID = (Paris.Engine.Graphics.Animations.BaseAnimationCollectionID)obj;

            // A null ID is written as an empty string, so it reads back as "" rather than null.
            writer.Write(l_BaseAnimationCollectionID.ID == null ? "" : l_BaseAnimationCollectionID.ID); //String - Property name: ID
        }

        public override List<string> GetDependencies(object obj)
        {
            // Dependencies build up along the hierarchy: the base list comes first and each level
            // appends its own read-writer type.
            List<string> returnValue = base.GetDependencies(obj);

            returnValue.Add(typeof(BaseAnimationCollectionIDReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }

    /// <summary>
    /// The ID of an AnimationTexture
    /// </summary>
    public class AnimationTextureIDReadWriter : BaseAnimationCollectionIDReadWriter
    {
        public override string LinkedClass() { return typeof(Paris.Engine.Graphics.Animations.AnimationTextureID).FullName; }
        public override int VERSION { get { return -1345427714; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Graphics.Animations.AnimationTextureID();

            // Here base.Read is BaseAnimationCollectionIDReadWriter.Read, which has already taken
            // one ID string, so the next read takes a second string from the stream.
            base.Read(reader, ref obj); Paris.Engine.Graphics.Animations.AnimationTextureID l_AnimationTextureID = (Paris.Engine.Graphics.Animations.AnimationTextureID)obj;

            l_AnimationTextureID.ID = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Engine.Graphics.Animations.AnimationTextureID l_AnimationTextureID = (Paris.Engine.Graphics.Animations.AnimationTextureID)obj;

            // Written after the ID string that base.Write already emitted, so this type's layout
            // is base data, ID, ID, which is exactly what Read expects.
            writer.Write(l_AnimationTextureID.ID == null ? "" : l_AnimationTextureID.ID); //String - Property name: ID
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            returnValue.Add(typeof(AnimationTextureIDReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }

    /// <summary>
    /// The ID of an Palette
    /// </summary>
    public class PaletteIDReadWriter : BaseAnimationCollectionIDReadWriter
    {
        public override string LinkedClass() { return typeof(Paris.Engine.Graphics.Animations.PaletteID).FullName; }
        public override int VERSION { get { return -1345427714; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Graphics.Animations.PaletteID();

            // Same two-string layout as the texture ID: base.Read takes the first ID string and
            // this line takes the next.
            base.Read(reader, ref obj); Paris.Engine.Graphics.Animations.PaletteID l_PaletteID = (Paris.Engine.Graphics.Animations.PaletteID)obj;

            l_PaletteID.ID = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Engine.Graphics.Animations.PaletteID l_PaletteID = (Paris.Engine.Graphics.Animations.PaletteID)obj;

            writer.Write(l_PaletteID.ID == null ? "" : l_PaletteID.ID); //String - Property name: ID
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            returnValue.Add(typeof(PaletteIDReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }

    /// <summary>
    /// Texture that P2D resends on device reset
    /// </summary>
    public class ReloadableTextureReadWriter : ParisObjectReadWriter
    {
        public override string LinkedClass() { return typeof(Paris.Engine.Graphics.ReloadableTexture).FullName; }
        public override int VERSION { get { return -804042973; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Graphics.ReloadableTexture();

            // No fields of its own are read, so this type's layout is whatever
            // ParisObjectReadWriter reads; the cast only checks the object's type.
            base.Read(reader, ref obj); Paris.Engine.Graphics.ReloadableTexture l_ReloadableTexture = (Paris.Engine.Graphics.ReloadableTexture)obj;
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Engine.Graphics.ReloadableTexture l_ReloadableTexture = (Paris.Engine.Graphics.ReloadableTexture)obj;
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            // The dependency list is the ParisObjectReadWriter list plus this read-writer's type
            // name.
            returnValue.Add(typeof(ReloadableTextureReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }
}
