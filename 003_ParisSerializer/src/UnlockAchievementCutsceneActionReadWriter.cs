/*
 * Stores a cutscene action that unlocks an achievement. After the inherited cutscene action
 * fields, it stores only AchievementID, as a 4-byte Int32. Read creates the action when passed
 * null before the base fills it, and GetDependencies appends this reader's type name to the base
 * list.
 */
using Microsoft.Xna.Framework;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Cutscenes;
using Paris.Engine.System.Localisation;
using System;
using System.Collections.Generic;
using System.IO;

#region: Paris.Engine.Cutscenes.UnlockAchievementCutsceneAction
namespace ParisSerializer
{
    public class UnlockAchievementCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.UnlockAchievementCutsceneAction";
        }

        public override int VERSION
        {
            get
            {
                return 60181321;
            }
        }

        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Cutscenes.UnlockAchievementCutsceneAction();

            base.Read(reader, ref obj);
            var unlockAchievementCutsceneAction = ((Paris.Engine.Cutscenes.UnlockAchievementCutsceneAction)(obj));
            // This is read with ReadInt32 to match the int overload used in Write. BinaryWriter is
            // little-endian, so 7 is stored as the bytes 07 00 00 00.
            unlockAchievementCutsceneAction.AchievementID = reader.ReadInt32();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var unlockAchievementCutsceneAction = ((Paris.Engine.Cutscenes.UnlockAchievementCutsceneAction)(obj));
            // This write must stay the last item of the record so that it lines up with the single
            // ReadInt32 in Read.
            writer.Write(unlockAchievementCutsceneAction.AchievementID);
        }

        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(UnlockAchievementCutsceneActionReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }

#endregion
}
