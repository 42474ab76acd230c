/*
 * Read-writers for engine-wide settings and for render priority data: the settings object, a list
 * of priority entries, each entry, and the ID that refers to one. Each Read treats a null obj as a
 * request to construct the target, runs the base reader, then reads its own fields in the exact
 * order its Write emits them. Lists are stored as an Int32 count followed by the elements. Strings
 * are written inline, while priority entries go through BinaryContentManager.Singleton.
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
    /// Settings which are global to the whole game, different to ObjectSettings
    /// </summary>
    public class EngineSettingsReadWriter : GlobalSettingsReadWriter
    {
        public override string LinkedClass() { return typeof(Paris.Engine.Data.EngineSettings).FullName; }
        public override int VERSION { get { return -1432545873; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // Only a null obj leads to construction; a supplied settings object is filled in
            // place.
            if (obj == null)
                obj = new Paris.Engine.Data.EngineSettings();

            // Base settings come first; after them the properties follow alphabetically by name,
            // matching Write line for line.
            base.Read(reader, ref obj); Paris.Engine.Data.EngineSettings l_EngineSettings = (Paris.Engine.Data.EngineSettings)obj;

            // Strings use BinaryReader's length-prefixed format; a null written as "" comes back
            // as an empty string.
            l_EngineSettings.ActionSets = reader.ReadString();
            l_EngineSettings.AllowHotswappingInputsOnPC = reader.ReadBoolean();
            l_EngineSettings.AttackFreezeDuration = reader.ReadSingle();
            // Each Vector2 setting is two floats, X then Y.
            float l_ButtonDisplayButtonOffsetX = reader.ReadSingle();
            float l_ButtonDisplayButtonOffsetY = reader.ReadSingle();
            l_EngineSettings.ButtonDisplayButtonOffset = new Vector2(l_ButtonDisplayButtonOffsetX, l_ButtonDisplayButtonOffsetY);
            l_EngineSettings.ButtonDisplayButtonVerticalCenter = reader.ReadBoolean();
            l_EngineSettings.ButtonDisplayIgnoreButtonSize = reader.ReadBoolean();
            float l_ButtonDisplayTextOffsetX = reader.ReadSingle();
            float l_ButtonDisplayTextOffsetY = reader.ReadSingle();
            l_EngineSettings.ButtonDisplayTextOffset = new Vector2(l_ButtonDisplayTextOffsetX, l_ButtonDisplayTextOffsetY);
            float l_CameraDeadzoneHorizontalX = reader.ReadSingle();
            float l_CameraDeadzoneHorizontalY = reader.ReadSingle();
            l_EngineSettings.CameraDeadzoneHorizontal = new Vector2(l_CameraDeadzoneHorizontalX, l_CameraDeadzoneHorizontalY);
            float l_CameraDeadzoneVerticalX = reader.ReadSingle();
            float l_CameraDeadzoneVerticalY = reader.ReadSingle();
            l_EngineSettings.CameraDeadzoneVertical = new Vector2(l_CameraDeadzoneVerticalX, l_CameraDeadzoneVerticalY);
            // CircleDegreeIncrement is read as a full Int32 with no range check.
            l_EngineSettings.CircleDegreeIncrement = reader.ReadInt32();
            l_EngineSettings.DamageTakerInvulnerabilityBlinkFrequency = reader.ReadSingle();
            l_EngineSettings.DamageTakerInvulnerabilityDuration = reader.ReadSingle();
            l_EngineSettings.DefaultMusicVolume = reader.ReadSingle();
            l_EngineSettings.DefaultSoundVolume = reader.ReadSingle();
            // DiscordClientID is the one 64-bit value, read as eight bytes; reading it with a
            // narrower type would shift every later field.
            l_EngineSettings.DiscordClientID = reader.ReadInt64();
            l_EngineSettings.GameCursor = reader.ReadString();
            l_EngineSettings.GameFontList = reader.ReadString();
            // The resolution is stored as floats; a 1920 by 1080 setting would be 1920.0f followed
            // by 1080.0f.
            float l_GameResolutionX = reader.ReadSingle();
            float l_GameResolutionY = reader.ReadSingle();
            l_EngineSettings.GameResolution = new Vector2(l_GameResolutionX, l_GameResolutionY);
            l_EngineSettings.HasOnlineMultiplayer = reader.ReadBoolean();
            l_EngineSettings.Is3DGame = reader.ReadBoolean();
            l_EngineSettings.MaxPlayers = reader.ReadInt32();
            l_EngineSettings.MenuAllowMouse = reader.ReadBoolean();
            l_EngineSettings.SceneSectorReach = reader.ReadInt32();
            float l_SceneSectorSizeX = reader.ReadSingle();
            float l_SceneSectorSizeY = reader.ReadSingle();
            l_EngineSettings.SceneSectorSize = new Vector2(l_SceneSectorSizeX, l_SceneSectorSizeY);
            l_EngineSettings.SoundsSettings = reader.ReadString();
            l_EngineSettings.UGCLimitToKeepIfNotOwner = reader.ReadInt32();
            // The tag list is a count followed by that many strings; tags "a" and "b" are stored
            // as 2, "a", "b". A count of zero or less reads no strings.
            int l_UGCTagsToKeepCount = reader.ReadInt32();
            for (int i = 0; i < l_UGCTagsToKeepCount; i++)
            {
                string l_UGCTagsToKeepElement = reader.ReadString();
                // Tags are appended to whatever UGCTagsToKeep already holds, since nothing clears
                // it first, and the list must already exist when this runs.
                l_EngineSettings.UGCTagsToKeep.Add(l_UGCTagsToKeepElement);
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Engine.Data.EngineSettings l_EngineSettings = (Paris.Engine.Data.EngineSettings)obj;

            // Null strings become empty strings throughout this method, so nulls do not survive a
            // round trip.
            writer.Write(l_EngineSettings.ActionSets == null ? "" : l_EngineSettings.ActionSets); //String
            writer.Write(l_EngineSettings.AllowHotswappingInputsOnPC); //Bool
            writer.Write(l_EngineSettings.AttackFreezeDuration); //Float
            writer.Write(l_EngineSettings.ButtonDisplayButtonOffset.X);
            writer.Write(l_EngineSettings.ButtonDisplayButtonOffset.Y); //Vector2
            writer.Write(l_EngineSettings.ButtonDisplayButtonVerticalCenter); //Bool
            writer.Write(l_EngineSettings.ButtonDisplayIgnoreButtonSize); //Bool
            writer.Write(l_EngineSettings.ButtonDisplayTextOffset.X);
            writer.Write(l_EngineSettings.ButtonDisplayTextOffset.Y); //Vector2
            writer.Write(l_EngineSettings.CameraDeadzoneHorizontal.X);
            writer.Write(l_EngineSettings.CameraDeadzoneHorizontal.Y); //Vector2
            writer.Write(l_EngineSettings.CameraDeadzoneVertical.X);
            writer.Write(l_EngineSettings.CameraDeadzoneVertical.Y); //Vector2
            writer.Write(l_EngineSettings.CircleDegreeIncrement); //Int
            writer.Write(l_EngineSettings.DamageTakerInvulnerabilityBlinkFrequency); //Float
            writer.Write(l_EngineSettings.DamageTakerInvulnerabilityDuration); //Float
            writer.Write(l_EngineSettings.DefaultMusicVolume); //Float
            writer.Write(l_EngineSettings.DefaultSoundVolume); //Float
            // Written as Int64 to match the eight-byte ReadInt64 in Read.
            writer.Write(l_EngineSettings.DiscordClientID); //Int64
            writer.Write(l_EngineSettings.GameCursor == null ? "" : l_EngineSettings.GameCursor); //String
            writer.Write(l_EngineSettings.GameFontList == null ? "" : l_EngineSettings.GameFontList); //String
            writer.Write(l_EngineSettings.GameResolution.X);
            writer.Write(l_EngineSettings.GameResolution.Y); //Vector2
            writer.Write(l_EngineSettings.HasOnlineMultiplayer); //Bool
            writer.Write(l_EngineSettings.Is3DGame); //Bool
            writer.Write(l_EngineSettings.MaxPlayers); //Int
            writer.Write(l_EngineSettings.MenuAllowMouse); //Bool
            writer.Write(l_EngineSettings.SceneSectorReach); //Int
            writer.Write(l_EngineSettings.SceneSectorSize.X);
            writer.Write(l_EngineSettings.SceneSectorSize.Y); //Vector2
            writer.Write(l_EngineSettings.SoundsSettings == null ? "" : l_EngineSettings.SoundsSettings); //String
            writer.Write(l_EngineSettings.UGCLimitToKeepIfNotOwner); //Int
            // The count goes first so Read knows how many strings follow; null tags are written as
            // empty strings, so the count and the elements written stay the same length.
            writer.Write(l_EngineSettings.UGCTagsToKeep.Count);
            for (int i = 0; i < l_EngineSettings.UGCTagsToKeep.Count; i++)
                writer.Write(l_EngineSettings.UGCTagsToKeep[i] == null ? "" : l_EngineSettings.UGCTagsToKeep[i]); //String - Property name: UGCTagsToKeep
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            returnValue.Add(typeof(EngineSettingsReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }

    /// <summary>
    /// A Render Priority List
    /// </summary>
    public class RenderPriorityListReadWriter : BinaryReadWriter
    {
        public override string LinkedClass() { return typeof(Paris.Engine.Data.RenderPriorityList).FullName; }
        public override int VERSION { get { return -812735892; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Data.RenderPriorityList();

            // After the base data the list is an Int32 count followed by each RenderPriorityInfo,
            // as saved through the content manager.
            base.Read(reader, ref obj); Paris.Engine.Data.RenderPriorityList l_RenderPriorityList = (Paris.Engine.Data.RenderPriorityList)obj;
            int l_ItemsCount = reader.ReadInt32();
            for (int i = 0; i < l_ItemsCount; i++)
            {
                // Each element comes back through the content manager and is cast. A null result
                // is added as null, while an object of another type throws InvalidCastException.
                Paris.Engine.Data.RenderPriorityInfo l_ItemsElement = (Paris.Engine.Data.RenderPriorityInfo)BinaryContentManager.Singleton.Read(reader);
                // Elements are appended to Items without clearing it first, so filling a non-empty
                // list keeps its earlier entries ahead of the loaded ones.
                l_RenderPriorityList.Items.Add(l_ItemsElement);
            }

        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Engine.Data.RenderPriorityList l_RenderPriorityList = (Paris.Engine.Data.RenderPriorityList)obj;

            // The count is written before the elements, even when it is zero, so Read always finds
            // it.
            writer.Write(l_RenderPriorityList.Items.Count);
            for (int i = 0; i < l_RenderPriorityList.Items.Count; i++)
                BinaryContentManager.Singleton.Save(writer, l_RenderPriorityList.Items[i]); //RenderPriorityInfo - Property name: Items
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            returnValue.Add(typeof(RenderPriorityListReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }

    /// <summary>
    /// A part of a Render Priority List
    /// </summary>
    public class RenderPriorityInfoReadWriter : BinaryReadWriter
    {
        public override string LinkedClass() { return typeof(Paris.Engine.Data.RenderPriorityInfo).FullName; }
        public override int VERSION { get { return 1227660418; } }

        /// <summary>
        /// Null obj means construct a new entry; the content manager's Read in the list reader
        /// relies on this read-writer for each element.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Data.RenderPriorityInfo();

            // Description precedes Name in the stream; swapping the order on one side alone would
            // swap the two values on load.
            base.Read(reader, ref obj); Paris.Engine.Data.RenderPriorityInfo l_RenderPriorityInfo = (Paris.Engine.Data.RenderPriorityInfo)obj;

            l_RenderPriorityInfo.Description = reader.ReadString();
            l_RenderPriorityInfo.Name = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Engine.Data.RenderPriorityInfo l_RenderPriorityInfo = (Paris.Engine.Data.RenderPriorityInfo)obj;

            // Both strings are written with null replaced by "", in the same order Read expects.
            writer.Write(l_RenderPriorityInfo.Description == null ? "" : l_RenderPriorityInfo.Description); //String
            writer.Write(l_RenderPriorityInfo.Name == null ? "" : l_RenderPriorityInfo.Name); //String
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            returnValue.Add(typeof(RenderPriorityInfoReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }

    /// <summary>
    /// The ID of a Render Priority Info
    /// </summary>
    public class RenderPriorityIDReadWriter : CollectionIDReadWriter
    {
        /// <summary>
        /// Uses the same VERSION value as the animation collection ID read-writers, and the same
        /// single-ID-string layout after the base data.
        /// </summary>
        public override string LinkedClass() { return typeof(Paris.Engine.Data.RenderPriorityID).FullName; }
        public override int VERSION { get { return -1345427714; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Data.RenderPriorityID();

            base.Read(reader, ref obj); Paris.Engine.Data.RenderPriorityID l_RenderPriorityID = (Paris.Engine.Data.RenderPriorityID)obj;

            // The one field of this type, read after everything CollectionIDReadWriter reads.
            l_RenderPriorityID.ID = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Engine.Data.RenderPriorityID l_RenderPriorityID = (Paris.Engine.Data.RenderPriorityID)obj;

            // A null ID is written as "", so an unset ID loads back as an empty string.
            writer.Write(l_RenderPriorityID.ID == null ? "" : l_RenderPriorityID.ID); //String - Property name: ID
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            returnValue.Add(typeof(RenderPriorityIDReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }
}
