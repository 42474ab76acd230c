/*
 * Stores a cutscene dialog action. The cutscene action reader-writer handles the inherited fields
 * first, then this class adds, in order: the sound-enabled flag, the sound ID through
 * BinaryContentManager, the duration as a 4-byte float and the text ID as its string. Read creates
 * a DialogAction when given null, so the base fields fill the concrete type.
 */
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Cutscenes;
using Paris.Engine.System.Localisation;
using System;
using System.Collections.Generic;
using System.IO;

namespace ParisSerializer
{
    #region: Paris.Engine.Cutscenes.DialogAction
    public class DialogActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.DialogAction";
        }

        public override int VERSION
        {
            get
            {
                return 837498783;
            }
        }

        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Cutscenes.DialogAction();

            base.Read(reader, ref obj);
            var dialogAction = ((Paris.Engine.Cutscenes.DialogAction)(obj));
            dialogAction.DialogSoundEnabled = reader.ReadBoolean();
            // The content manager must consume exactly what its Save wrote at the same point in
            // Write, or Duration and TextID are read from misaligned bytes.
            dialogAction.DialogSoundID = ((SoundID)(BinaryContentManager.Singleton.Read(reader)));
            dialogAction.Duration = reader.ReadSingle();
            dialogAction.TextID = new Paris.Engine.System.Localisation.LocID(reader.ReadString());
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var dialogAction = ((Paris.Engine.Cutscenes.DialogAction)(obj));
            writer.Write(dialogAction.DialogSoundEnabled);
            BinaryContentManager.Singleton.Save(writer, dialogAction.DialogSoundID);
            writer.Write(dialogAction.Duration);
            // The LocID travels as its ID string, which is passed to the LocID constructor on
            // read.
            writer.Write(dialogAction.TextID.ID);
        }

        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(DialogActionReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }

    #endregion
}
