/*
 * Serializes a Scene2d in a fixed order in both Read and Write: background color, base scene name,
 * camera style, the list of game object data, the object groups, HUD type, offset and playfield
 * path. Game objects are nested objects saved and loaded through BinaryContentManager.Singleton,
 * while groups are written inline field by field. The four Begin/End overrides run the base hook
 * and then the scene's own hook with the same stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Game.Data;
using Paris.Engine.Graphics.Playfield;
using Paris.Engine.Scene;

namespace ParisSerializer
{
    public class Scene2dReadWriter : BinaryReadWriter
    {
        public override String LinkedClass() { return "Paris.Engine.Scene.Scene2d"; }
        public override Int32 VERSION { get { return -2030502509; } }

        public override void Read(System.IO.BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Scene2d();

            base.Read(reader, ref obj);

            Scene2d curObj = (Scene2d)obj;

            // The background color is four bytes in R, G, B, A order.
            Byte cBackgroundColor_R = reader.ReadByte();
            Byte cBackgroundColor_G = reader.ReadByte();
            Byte cBackgroundColor_B = reader.ReadByte();
            Byte cBackgroundColor_A = reader.ReadByte();
            curObj.BackgroundColor = new Color(cBackgroundColor_R, cBackgroundColor_G, cBackgroundColor_B, cBackgroundColor_A);
            curObj.BaseScene = reader.ReadString();
            // Enums are stored as their Int32 value, so reordering CameraStyle members would
            // change what existing data reads back as. The enum type is also listed in
            // GetDependencies.
            curObj.CameraType = (GameCamera2d.CameraStyle)(reader.ReadInt32());
            // Game object entries are appended to GameObject2dList, and each nested result must be
            // a GameObjectData or the cast throws.
            int _GameObject2dListCount = reader.ReadInt32();
            for (int cGameObject2dList_i = 0; cGameObject2dList_i < _GameObject2dListCount; ++cGameObject2dList_i)
            {
                GameObjectData cGameObject2dList = (GameObjectData)(BinaryContentManager.Singleton.Read(reader));
                curObj.GameObject2dList.Add(cGameObject2dList);
            }
            // Each group is rebuilt in the same order as Write: a Difficulty Int32, a member count
            // with that many Guid strings, a name string, then a GroupType Int32.
            int _GroupsCount = reader.ReadInt32();
            for (int cGroups_i = 0; cGroups_i < _GroupsCount; ++cGroups_i)
            {
                GameObjectGroup cGroups = new GameObjectGroup();
                cGroups.Difficulty = (Difficulty)(reader.ReadInt32());
                int _MembersCount = reader.ReadInt32();
                for (int cMembers_i = 0; cMembers_i < _MembersCount; ++cMembers_i)
                {
                    // Member keys are stored as Guid strings. new Guid(string) parses the default
                    // ToString format used by Write and throws FormatException on text it cannot
                    // parse.
                    Guid cMembers_Key = new Guid();
                    cMembers_Key = new Guid(reader.ReadString());
                    // Only the key is stored, so each membership value comes back as a newly
                    // constructed GroupMembership with whatever defaults its constructor sets.
                    GameObjectGroup.GroupMembership cMembers = new GameObjectGroup.GroupMembership();
                    cGroups.Members.Add(cMembers_Key, cMembers);
                }
                cGroups.Name = reader.ReadString();
                cGroups.Type = (GameObjectGroup.GroupType)(reader.ReadInt32());
                curObj.Groups.Add(cGroups);
            }
            curObj.HUDType = reader.ReadString();
            Single cOffset_X = reader.ReadSingle();
            Single cOffset_Y = reader.ReadSingle();
            curObj.Offset = new Vector2(cOffset_X, cOffset_Y);
            curObj.PlayfieldPath = reader.ReadString();
        }

        public override void BeginWrite(System.IO.BinaryWriter writer, object obj)
        {
            base.BeginWrite(writer, obj);

            Scene2d curObj = (Scene2d)obj;

            curObj.BeginWrite(writer);
        }

        public override void EndWrite(System.IO.BinaryWriter writer, object obj)
        {
            base.EndWrite(writer, obj);

            Scene2d curObj = (Scene2d)obj;

            curObj.EndWrite(writer);
        }

        public override void BeginRead(System.IO.BinaryReader reader, ref object obj)
        {
            base.BeginRead(reader, ref obj);

            Scene2d curObj = (Scene2d)obj;

            curObj.BeginRead(reader);
        }

        public override void EndRead(System.IO.BinaryReader reader, ref object obj)
        {
            base.EndRead(reader, ref obj);

            Scene2d curObj = (Scene2d)obj;

            curObj.EndRead(reader);
        }

        public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Scene2d curObj = (Scene2d)obj;

            writer.Write((curObj.BackgroundColor).R);
            writer.Write((curObj.BackgroundColor).G);
            writer.Write((curObj.BackgroundColor).B);
            writer.Write((curObj.BackgroundColor).A);
            writer.Write((curObj.BaseScene) == null ? "" : curObj.BaseScene);
            writer.Write((Int32)curObj.CameraType);
            // Each list and dictionary is preceded by its Int32 count so Read knows how many
            // entries follow. For example, two groups, the first with three members, write 2; then
            // the first group's Difficulty, 3, three Guid strings, name and type; then the second
            // group's Difficulty, 0, name and type.
            writer.Write(curObj.GameObject2dList.Count);

            for (int i = 0; i < curObj.GameObject2dList.Count; ++i)
            {
                BinaryContentManager.Singleton.Save(writer, curObj.GameObject2dList[i]);
            }
            writer.Write(curObj.Groups.Count);

            for (int i = 0; i < curObj.Groups.Count; ++i)
            {
                writer.Write((Int32)curObj.Groups[i].Difficulty);
                writer.Write(curObj.Groups[i].Members.Count);
                foreach (KeyValuePair<Guid, GameObjectGroup.GroupMembership> kv in curObj.Groups[i].Members)
                {
                    // Only the Guid key of each membership is written. The membership value itself
                    // is not stored.
                    writer.Write((kv.Key).ToString());
                }
                // A null group name is written as an empty string.
                writer.Write(curObj.Groups[i].Name == null ? "" : curObj.Groups[i].Name);
                writer.Write((Int32)curObj.Groups[i].Type);
            }
            writer.Write((curObj.HUDType) == null ? "" : curObj.HUDType);
            writer.Write(curObj.Offset.X);
            writer.Write(curObj.Offset.Y);
            writer.Write((curObj.PlayfieldPath) == null ? "" : curObj.PlayfieldPath);
        }

        /// <summary>
        /// The enum types used in the stream are added alongside this reader's own type.
        /// </summary>
        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(Scene2dReadWriter).AssemblyQualifiedName);
            dependencies.Add(typeof(GameCamera2d.CameraStyle).AssemblyQualifiedName);
            dependencies.Add(typeof(Difficulty).AssemblyQualifiedName);
            dependencies.Add(typeof(GameObjectGroup.GroupType).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
