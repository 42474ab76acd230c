/*
 * Converts a Paris.Game.Levels.StageInfo to and from a binary stream directly on top of the
 * engine's BinaryReadWriter. Unlike the scoped readers, every field is stored under every
 * SerializingScope. Localisation IDs and paths are stored as strings, indexes and seeds as Int32,
 * flags as booleans, speedrun times as floats, and weapon IDs through BinaryContentManager. Read
 * must consume fields in exactly the order Write produces them, which follows the property names
 * alphabetically, ignoring case. A single mismatch shifts every later field.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class StageInfoReadWriter : Paris.Engine.BinaryReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Levels.StageInfo"; }

        public override int VERSION { get { return -416075863; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // A caller may pass an existing StageInfo to fill in; a new one is created only
                // when null is passed.
                obj = new Paris.Game.Levels.StageInfo();
            }
            base.Read(reader, ref obj);
            Paris.Game.Levels.StageInfo casted = ((Paris.Game.Levels.StageInfo)(obj));
            string bossNameString = reader.ReadString();
            // Only the LocID's ID string is stored, and the LocID is rebuilt from it.
            casted.BossName = new Paris.Engine.System.Localisation.LocID(bossNameString);
            string bossTitleString = reader.ReadString();
            casted.BossTitle = new Paris.Engine.System.Localisation.LocID(bossTitleString);
            string endOfStageCutscenePathString = reader.ReadString();
            casted.EndOfStageCutscenePath = endOfStageCutscenePathString;
            casted.InvertedTowerIndex = reader.ReadInt32();
            casted.IsRemix = reader.ReadBoolean();
            casted.LeaderboardID = reader.ReadInt32();
            // The level list is stored as an Int32 count followed by one path string per level.
            // For example, two levels give the count 2 and then two strings. A count of zero or
            // less ends the loop without reading anything.
            int LevelsToLoadCount = reader.ReadInt32();
            for (int LevelsToLoadIndex = 0; (LevelsToLoadIndex < LevelsToLoadCount); LevelsToLoadIndex = (LevelsToLoadIndex + 1))
            {
                // Each LevelInfo is rebuilt with only its Path set, since no other LevelInfo
                // member is stored.
                Paris.Game.Levels.LevelInfo LevelsToLoadObj = new Paris.Game.Levels.LevelInfo();
                string LevelsToLoadObjString = reader.ReadString();
                LevelsToLoadObj.Path = LevelsToLoadObjString;
                // Entries are appended to the list already on the object, so any levels it held
                // before Read stay in front of the loaded ones.
                casted.LevelsToLoad.Add(LevelsToLoadObj);
            }
            casted.Locked = reader.ReadBoolean();
            string musicString = reader.ReadString();
            casted.Music = musicString;
            // BinaryContentManager decodes the five weapon IDs in the same order Write saves them:
            // the horseman drop first, then loadout slots 1 to 4.
            casted.SpeedHorsemanDrop = ((Paris.Game.System.WeaponID)(Paris.Engine.BinaryContentManager.Singleton.Read(reader)));
            casted.SpeedLoadoutSlot1 = ((Paris.Game.System.WeaponID)(Paris.Engine.BinaryContentManager.Singleton.Read(reader)));
            casted.SpeedLoadoutSlot2 = ((Paris.Game.System.WeaponID)(Paris.Engine.BinaryContentManager.Singleton.Read(reader)));
            casted.SpeedLoadoutSlot3 = ((Paris.Game.System.WeaponID)(Paris.Engine.BinaryContentManager.Singleton.Read(reader)));
            casted.SpeedLoadoutSlot4 = ((Paris.Game.System.WeaponID)(Paris.Engine.BinaryContentManager.Singleton.Read(reader)));
            casted.SpeedrunIsChallenge = reader.ReadBoolean();
            casted.SpeedRunnable = reader.ReadBoolean();
            casted.SpeedrunSeed = reader.ReadInt32();
            // Times are read bronze, gold, silver, matching Write. This is name order, not medal
            // order, so keep it when adding fields.
            casted.SpeedrunTimeBronze = reader.ReadSingle();
            casted.SpeedrunTimeGold = reader.ReadSingle();
            casted.SpeedrunTimeSilver = reader.ReadSingle();
            string startOfStageCutscenePathString = reader.ReadString();
            casted.StartOfStageCutscenePath = startOfStageCutscenePathString;
            string targetStageNameString = reader.ReadString();
            casted.TargetStageName = new Paris.Engine.System.Localisation.LocID(targetStageNameString);
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Levels.StageInfo casted = ((Paris.Game.Levels.StageInfo)(obj));
            writer.Write(casted.BossName.ID);
            writer.Write(casted.BossTitle.ID);
            string endOfStageCutscenePathString = ((casted.EndOfStageCutscenePath == null) ? "" : casted.EndOfStageCutscenePath);
            writer.Write(endOfStageCutscenePathString);
            writer.Write(casted.InvertedTowerIndex);
            writer.Write(casted.IsRemix);
            writer.Write(casted.LeaderboardID);
            // Writing the count first lets Read know how many path strings follow.
            writer.Write(casted.LevelsToLoad.Count);
            for (int LevelsToLoadIndex = 0; (LevelsToLoadIndex < casted.LevelsToLoad.Count); LevelsToLoadIndex = (LevelsToLoadIndex + 1))
            {
                // A level with a null path is stored as an empty string, so the count and the
                // number of strings always agree.
                string LevelsToLoadObjString = ((casted.LevelsToLoad[LevelsToLoadIndex].Path == null) ? "" : casted.LevelsToLoad[LevelsToLoadIndex].Path);
                writer.Write(LevelsToLoadObjString);
            }
            writer.Write(casted.Locked);
            string musicString = ((casted.Music == null) ? "" : casted.Music);
            writer.Write(musicString);
            Paris.Engine.BinaryContentManager.Singleton.Save(writer, casted.SpeedHorsemanDrop, null);
            Paris.Engine.BinaryContentManager.Singleton.Save(writer, casted.SpeedLoadoutSlot1, null);
            Paris.Engine.BinaryContentManager.Singleton.Save(writer, casted.SpeedLoadoutSlot2, null);
            Paris.Engine.BinaryContentManager.Singleton.Save(writer, casted.SpeedLoadoutSlot3, null);
            Paris.Engine.BinaryContentManager.Singleton.Save(writer, casted.SpeedLoadoutSlot4, null);
            writer.Write(casted.SpeedrunIsChallenge);
            writer.Write(casted.SpeedRunnable);
            writer.Write(casted.SpeedrunSeed);
            writer.Write(casted.SpeedrunTimeBronze);
            writer.Write(casted.SpeedrunTimeGold);
            writer.Write(casted.SpeedrunTimeSilver);
            string startOfStageCutscenePathString = ((casted.StartOfStageCutscenePath == null) ? "" : casted.StartOfStageCutscenePath);
            writer.Write(startOfStageCutscenePathString);
            writer.Write(casted.TargetStageName.ID);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(StageInfoReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
