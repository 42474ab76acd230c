/*
 * Reads and writes cutscenes and their actions as binary records. Each class names the engine type
 * it handles through LinkedClass, reports a fixed VERSION and overrides Read, Write and
 * GetDependencies. The action classes derive from CutsceneActionReadWriter: each Write first calls
 * the base chain and then appends its own fields, and each Read consumes the same fields in the
 * same order. CutsceneReadWriter stores a cutscene as its cast list followed by its chapters, and
 * hands every cast entry and action to BinaryContentManager.Singleton. Values read back from
 * BinaryContentManager.Singleton.Read are cast to the type the field needs. GetDependencies builds
 * up a list of assembly-qualified type names along the same inheritance chain.
 */
using System;
using System.IO;
using Paris;
using Paris.Engine;
using Paris.Engine.Audio;
using Paris.Engine.Cutscenes;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;
using Paris.System.Helper;
namespace ParisSerializer
{
    /// <summary>
    /// Serializes a Cutscene as two length-prefixed sections: the cast entries, then the chapters.
    /// Each chapter is stored as its action count, the action records, and then the chapter name.
    /// </summary>
    public class CutsceneReadWriter : BinaryReadWriter
    {
        /// <summary>
        /// The full type name returned here ties this read-writer to the Cutscene class.
        /// </summary>
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.Cutscene";
        }

        public override int VERSION
        {
            get { return 1737628625; }
        }

        /// <summary>
        /// Fills obj from the stream, creating a new Cutscene only when obj is null. If an existing
        /// instance is passed in, cast entries and chapters are added to its current Casting and
        /// Chapters lists, which are not cleared first.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new Cutscene();
            }

            // The base class consumes its own part of the record before the cutscene data,
            // matching base.Write being called first in Write.
            base.Read(reader, ref obj);

            Cutscene cast = (Cutscene) obj;

            // The cast count is a 32-bit int written by Write; a count of zero leaves Casting
            // unchanged and moves straight on to the chapters.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Each cast entry is a complete nested record read by BinaryContentManager, so
                // this loop advances the stream by however many bytes that record takes.
                CutsceneCast cutsceneCast = (CutsceneCast) BinaryContentManager.Singleton.Read(reader);
                cast.Casting.Add(cutsceneCast);
            }

            // Chapters are rebuilt as new CutsceneChapter objects rather than through a
            // read-writer of their own, so their layout is set entirely by this method and Write.
            int chapterCount = reader.ReadInt32();
            for (int i = 0; i < chapterCount; i++)
            {
                CutsceneChapter chapter = new CutsceneChapter();
                int actionCount = reader.ReadInt32();
                // Every action is read through BinaryContentManager and cast to CutsceneAction, so
                // the stream must hold a record for some CutsceneAction type at this point.
                for (int j = 0; j < actionCount; j++)
                {
                    CutsceneAction action = (CutsceneAction) BinaryContentManager.Singleton.Read(reader);
                    chapter.Actions.Add(action);
                }
                // The name follows the actions in the stream, so it can only be read after all of
                // the chapter's actions. For example, a chapter with 2 actions named "Intro" is
                // stored as the int 2, two action records, and then the string "Intro".
                chapter.Name = reader.ReadString();
                cast.Chapters.Add(chapter);
            }
        }

        /// <summary>
        /// Writes the cutscene in exactly the order Read expects: the base data, the cast count
        /// with each cast entry, then for each chapter its action count, its actions and its name.
        /// </summary>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            Cutscene cutscene = (Cutscene) obj;

            // Counts are written as 32-bit ints before each list, so Read knows how many nested
            // records to consume.
            writer.Write(cutscene.Casting.Count);
            for (int i = 0; i < cutscene.Casting.Count; i++)
            {
                // Each cast entry goes through BinaryContentManager.Singleton.Save, the
                // counterpart of the Read call in Read.
                BinaryContentManager.Singleton.Save(writer, cutscene.Casting[i], null);
            }

            writer.Write(cutscene.Chapters.Count);
            for (int i = 0; i < cutscene.Chapters.Count; i++)
            {
                writer.Write(cutscene.Chapters[i].Actions.Count);
                for (int j = 0; j < cutscene.Chapters[i].Actions.Count; j++)
                {
                    BinaryContentManager.Singleton.Save(writer, cutscene.Chapters[i].Actions[j], null);
                }
                // A null chapter name is written as an empty string, since
                // BinaryWriter.Write(string) cannot take null. It reads back as "", so null names
                // do not survive a round trip.
                writer.Write(cutscene.Chapters[i].Name == null ? "" : cutscene.Chapters[i].Name);
            }
        }

        /// <summary>
        /// Takes the base list and adds this read-writer's assembly-qualified name to it.
        /// </summary>
        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (CutsceneReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Shared base for every cutscene action read-writer. It stores the fields all actions have:
    /// the Cast Guid as a string, then the IsBlocking flag. Subclasses write their own fields after
    /// these.
    /// </summary>
    public class CutsceneActionReadWriter : BinaryReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.CutsceneAction";
        }

        public override int VERSION
        {
            get { return 276173745; }
        }

        /// <summary>
        /// This method does not create an instance. obj must already hold a CutsceneAction when it
        /// gets here; the subclasses make sure of that by creating their concrete type before
        /// calling base.Read.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            base.Read(reader, ref obj);

            CutsceneAction action = (CutsceneAction) obj;

            // Guid.ToString() in Write produces the hyphenated 32-hex-digit form, which this Guid
            // constructor parses, so the cast id survives the round trip as a length-prefixed
            // string.
            action.Cast = new Guid(reader.ReadString());
            // One byte read by ReadBoolean, matching the single byte that BinaryWriter.Write(bool)
            // produced.
            action.IsBlocking = reader.ReadBoolean();
        }

        /// <summary>
        /// writeType is passed on unchanged to the base class. The two common fields are then
        /// written in the same order Read reads them.
        /// </summary>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            CutsceneAction action = (CutsceneAction) obj;

            writer.Write(action.Cast.ToString());
            writer.Write(action.IsBlocking);
        }

        /// <summary>
        /// For a subclass, the resulting list holds the base entries, then this class's name, then
        /// the subclass's name, because each override appends after calling its base.
        /// </summary>
        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (CutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds a Position stored as two 32-bit floats, X then Y, after the common action fields.
    /// </summary>
    public class TeleportCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.TeleportCutsceneAction";
        }

        public override int VERSION
        {
            get { return -1150390538; }
        }

        /// <summary>
        /// Creates a TeleportCutsceneAction before calling base.Read so the shared fields are
        /// filled into the concrete type and the cast below succeeds.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new TeleportCutsceneAction();
            }

            base.Read(reader, ref obj);

            TeleportCutsceneAction action = (TeleportCutsceneAction) obj;

            // X is read before Y, mirroring the write order. Reading them the other way round
            // would swap the coordinates.
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            action.Position = new Microsoft.Xna.Framework.Vector2(x, y);
        }

        /// <summary>
        /// Eight bytes follow the common fields: Position.X and then Position.Y, each a 4-byte
        /// float.
        /// </summary>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            TeleportCutsceneAction action = (TeleportCutsceneAction) obj;

            writer.Write(action.Position.X);
            writer.Write(action.Position.Y);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (TeleportCutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds one float, Duration, after the common action fields.
    /// </summary>
    public class WaitCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.WaitCutsceneAction";
        }

        public override int VERSION
        {
            get { return -1804057409; }
        }

        /// <summary>
        /// A null obj is replaced with a WaitCutsceneAction before base.Read runs, so the shared
        /// fields land on the right concrete type.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new WaitCutsceneAction();
            }

            base.Read(reader, ref obj);

            WaitCutsceneAction action = (WaitCutsceneAction) obj;

            // Reads a single 4-byte float, the only field that Write appends for this action.
            action.Duration = reader.ReadSingle();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            WaitCutsceneAction action = (WaitCutsceneAction) obj;

            writer.Write(action.Duration);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (WaitCutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds one boolean, IsVisible, after the common action fields.
    /// </summary>
    public class SetVisibilityCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.SetVisibilityCutsceneAction";
        }

        public override int VERSION
        {
            get { return 2029549994; }
        }

        /// <summary>
        /// The concrete instance is created first so that CutsceneActionReadWriter.Read has an
        /// object to fill.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new SetVisibilityCutsceneAction();
            }

            base.Read(reader, ref obj);

            SetVisibilityCutsceneAction action = (SetVisibilityCutsceneAction) obj;

            // Reads one byte as a boolean, matching the single Write(bool) in Write.
            action.IsVisible = reader.ReadBoolean();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            SetVisibilityCutsceneAction action = (SetVisibilityCutsceneAction) obj;

            writer.Write(action.IsVisible);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (SetVisibilityCutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds a nested AnimationID record followed by Loop, which is stored as a 32-bit int.
    /// </summary>
    public class PlayAnimationCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.PlayAnimationCutsceneAction";
        }

        public override int VERSION
        {
            get { return 688066887; }
        }

        /// <summary>
        /// Creates a PlayAnimationCutsceneAction when obj is null, then lets the base chain read
        /// the shared fields.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new PlayAnimationCutsceneAction();
            }

            base.Read(reader, ref obj);

            PlayAnimationCutsceneAction action = (PlayAnimationCutsceneAction) obj;

            // The animation id is a full nested record read through BinaryContentManager, so its
            // length is set by that record. Loop can only be read after it.
            action.Animation = (AnimationID) BinaryContentManager.Singleton.Read(reader);
            // Unlike PlayMusicCutsceneAction, whose Loop is a boolean, this Loop is read as four
            // bytes with ReadInt32.
            action.Loop = reader.ReadInt32();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            PlayAnimationCutsceneAction action = (PlayAnimationCutsceneAction) obj;

            // The order, the animation record first and then Loop, has to match Read.
            BinaryContentManager.Singleton.Save(writer, action.Animation, null);
            writer.Write(action.Loop);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (PlayAnimationCutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds one string, Animations, after the common action fields.
    /// </summary>
    public class PlayAnimationSequenceCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.PlayAnimationSequenceCutsceneAction";
        }

        public override int VERSION
        {
            get { return 1274868790; }
        }

        /// <summary>
        /// A null obj becomes a PlayAnimationSequenceCutsceneAction before the shared fields are
        /// read.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new PlayAnimationSequenceCutsceneAction();
            }

            base.Read(reader, ref obj);

            PlayAnimationSequenceCutsceneAction action = (PlayAnimationSequenceCutsceneAction) obj;

            // Reads one length-prefixed string. A value that was null when written comes back as
            // "".
            action.Animations = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            PlayAnimationSequenceCutsceneAction action = (PlayAnimationSequenceCutsceneAction) obj;

            // A null Animations is written as an empty string, because BinaryWriter.Write(string)
            // cannot take null.
            writer.Write(action.Animations == null ? "" : action.Animations);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (PlayAnimationSequenceCutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds the TextureID as a nested record handled by BinaryContentManager.
    /// </summary>
    public class SetAnimationTextureCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.SetAnimationTextureCutsceneAction";
        }

        public override int VERSION
        {
            get { return 668310023; }
        }

        /// <summary>
        /// Creates the concrete action when needed so the base read and the cast below work on the
        /// same object.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new SetAnimationTextureCutsceneAction();
            }

            base.Read(reader, ref obj);

            SetAnimationTextureCutsceneAction action = (SetAnimationTextureCutsceneAction) obj;

            // The object that BinaryContentManager returns must be an AnimationTextureID, or this
            // cast throws InvalidCastException.
            action.TextureID = (AnimationTextureID) BinaryContentManager.Singleton.Read(reader);
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            SetAnimationTextureCutsceneAction action = (SetAnimationTextureCutsceneAction) obj;

            BinaryContentManager.Singleton.Save(writer, action.TextureID, null);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (SetAnimationTextureCutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds the sound id as a nested record handled by BinaryContentManager.
    /// </summary>
    public class PlaySFXCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.PlaySFXCutsceneAction";
        }

        public override int VERSION
        {
            get { return -1639955903; }
        }

        /// <summary>
        /// Creates a PlaySFXCutsceneAction before base.Read so the shared fields go into the
        /// concrete type.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new PlaySFXCutsceneAction();
            }

            base.Read(reader, ref obj);

            PlaySFXCutsceneAction action = (PlaySFXCutsceneAction) obj;

            // The nested record that follows the common fields must produce a SoundID, or this
            // cast throws InvalidCastException.
            action.SndID = (SoundID) BinaryContentManager.Singleton.Read(reader);
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            PlaySFXCutsceneAction action = (PlaySFXCutsceneAction) obj;

            BinaryContentManager.Singleton.Save(writer, action.SndID, null);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (PlaySFXCutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds Loop as a boolean and then Music as a string.
    /// </summary>
    public class PlayMusicCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.PlayMusicCutsceneAction";
        }

        public override int VERSION
        {
            get { return -1304838541; }
        }

        /// <summary>
        /// Creates a PlayMusicCutsceneAction when obj is null, then reads the shared fields through
        /// the base class.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new PlayMusicCutsceneAction();
            }

            base.Read(reader, ref obj);

            PlayMusicCutsceneAction action = (PlayMusicCutsceneAction) obj;

            // Loop comes before Music in the stream, so the two reads cannot be swapped.
            action.Loop = reader.ReadBoolean();
            action.Music = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            PlayMusicCutsceneAction action = (PlayMusicCutsceneAction) obj;

            writer.Write(action.Loop);
            // A null Music is written as "", so it reads back as an empty string rather than null.
            writer.Write(action.Music == null ? "" : action.Music);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (PlayMusicCutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds the Immediate flag and then a nested SoundID record.
    /// </summary>
    public class StopSFXCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.StopSFXCutsceneAction";
        }

        public override int VERSION
        {
            get { return 184009889; }
        }

        /// <summary>
        /// Creates the concrete action first so CutsceneActionReadWriter.Read can fill its shared
        /// fields.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new StopSFXCutsceneAction();
            }

            base.Read(reader, ref obj);

            StopSFXCutsceneAction action = (StopSFXCutsceneAction) obj;

            // The one-byte flag comes before the nested sound record, the reverse of the order a
            // reader might expect from PlaySFXCutsceneAction. This order must match Write.
            action.Immediate = reader.ReadBoolean();
            action.SndID = (SoundID) BinaryContentManager.Singleton.Read(reader);
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            StopSFXCutsceneAction action = (StopSFXCutsceneAction) obj;

            writer.Write(action.Immediate);
            BinaryContentManager.Singleton.Save(writer, action.SndID, null);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (StopSFXCutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds Duration as a float and then the text id as a string.
    /// </summary>
    public class SetTextCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.SetTextCutsceneAction";
        }

        public override int VERSION
        {
            get { return 934210998; }
        }

        /// <summary>
        /// Creates a SetTextCutsceneAction when obj is null before the base read.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new SetTextCutsceneAction();
            }

            base.Read(reader, ref obj);

            SetTextCutsceneAction action = (SetTextCutsceneAction) obj;

            action.Duration = reader.ReadSingle();
            // Only the id string is stored, so the LocID is rebuilt here from that string.
            action.TextID = new LocID(reader.ReadString());
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            SetTextCutsceneAction action = (SetTextCutsceneAction) obj;

            writer.Write(action.Duration);
            // Writes the LocID's ID string after Duration, in the same order Read reads them.
            writer.Write(action.TextID.ID);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (SetTextCutsceneActionReadWriter).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds Duration, then Target stored as X and Y floats: twelve bytes after the common fields.
    /// </summary>
    public class TranslateCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.TranslateCutsceneAction";
        }

        public override int VERSION
        {
            get { return -1182470733; }
        }

        /// <summary>
        /// Creates a TranslateCutsceneAction when obj is null, then reads the shared fields before
        /// the translation data.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new TranslateCutsceneAction();
            }

            base.Read(reader, ref obj);

            TranslateCutsceneAction action = (TranslateCutsceneAction) obj;
            // Duration is read first and the two Target coordinates after it, matching the write
            // order.
            action.Duration = reader.ReadSingle();
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            action.Target = new Microsoft.Xna.Framework.Vector2(x, y);
        }

        /// <summary>
        /// Writes three 4-byte floats in the order Duration, Target.X, Target.Y.
        /// </summary>
        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            TranslateCutsceneAction action = (TranslateCutsceneAction) obj;
            writer.Write(action.Duration);
            writer.Write(action.Target.X);
            writer.Write(action.Target.Y);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);
            deps.Add(typeof (TranslateCutsceneActionReadWriter).AssemblyQualifiedName);
            return deps;
        }
    }

    /// <summary>
    /// Adds Duration, the EaseType enum stored as a 32-bit int, and then Target as X and Y floats.
    /// </summary>
    public class EasingTranslationActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.EasingTranslationAction";
        }

        public override int VERSION
        {
            get { return -1713675783; }
        }

        /// <summary>
        /// Creates an EasingTranslationAction when obj is null, before the base read.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new EasingTranslationAction();
            }

            base.Read(reader, ref obj);

            EasingTranslationAction action = (EasingTranslationAction) obj;
            action.Duration = reader.ReadSingle();
            // The enum is rebuilt from its stored int with no range check, so any int in the
            // stream is accepted as an EasingType value.
            action.EaseType = (EasingType) reader.ReadInt32();
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            action.Target = new Microsoft.Xna.Framework.Vector2(x, y);
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            EasingTranslationAction action = (EasingTranslationAction) obj;
            writer.Write(action.Duration);
            // The enum is written as its underlying int, the counterpart of the ReadInt32 cast in
            // Read.
            writer.Write((int) action.EaseType);
            writer.Write(action.Target.X);
            writer.Write(action.Target.Y);
        }

        /// <summary>
        /// Besides its own name, this read-writer adds EasingType's assembly-qualified name,
        /// because that enum's values are stored in the stream.
        /// </summary>
        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);

            deps.Add(typeof (EasingTranslationActionReadWriter).AssemblyQualifiedName);
            deps.Add(typeof (EasingType).AssemblyQualifiedName);

            return deps;
        }
    }

    /// <summary>
    /// Adds two floats, Duration and then Zoom.
    /// </summary>
    public class ZoomAnimationCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.ZoomAnimationCutsceneAction";
        }

        public override int VERSION
        {
            get { return -78931935; }
        }

        /// <summary>
        /// Creates a ZoomAnimationCutsceneAction when obj is null before the shared fields are
        /// read.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new ZoomAnimationCutsceneAction();
            }

            base.Read(reader, ref obj);

            ZoomAnimationCutsceneAction action = (ZoomAnimationCutsceneAction) obj;
            // Duration is read before Zoom; swapping the reads would swap the two values, because
            // both are 4-byte floats.
            action.Duration = reader.ReadSingle();
            action.Zoom = reader.ReadSingle();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            ZoomAnimationCutsceneAction action = (ZoomAnimationCutsceneAction) obj;
            writer.Write(action.Duration);
            writer.Write(action.Zoom);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);
            deps.Add(typeof (ZoomAnimationCutsceneActionReadWriter).AssemblyQualifiedName);
            return deps;
        }
    }

    /// <summary>
    /// Adds one float, Scale, after the common action fields.
    /// </summary>
    public class SetScaleCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.SetScaleCutsceneAction";
        }

        public override int VERSION
        {
            get { return -901726803; }
        }

        /// <summary>
        /// Creates the concrete action first so the base read and the cast below apply to the same
        /// object.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new SetScaleCutsceneAction();
            }

            base.Read(reader, ref obj);

            SetScaleCutsceneAction action = (SetScaleCutsceneAction) obj;
            action.Scale = reader.ReadSingle();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            SetScaleCutsceneAction action = (SetScaleCutsceneAction) obj;
            writer.Write(action.Scale);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);
            deps.Add(typeof (SetScaleCutsceneActionReadWriter).AssemblyQualifiedName);
            return deps;
        }
    }

    /// <summary>
    /// Adds TargetPosition stored as two floats, X then Y.
    /// </summary>
    public class CameraTeleportCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.CameraTeleportCutsceneAction";
        }

        public override int VERSION
        {
            get { return -420964800; }
        }

        /// <summary>
        /// Creates a CameraTeleportCutsceneAction when obj is null, then reads the shared fields.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new CameraTeleportCutsceneAction();
            }

            base.Read(reader, ref obj);

            CameraTeleportCutsceneAction action = (CameraTeleportCutsceneAction) obj;
            // X is read before Y, matching Write.
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            action.TargetPosition = new Microsoft.Xna.Framework.Vector2(x, y);
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            CameraTeleportCutsceneAction action = (CameraTeleportCutsceneAction) obj;
            writer.Write(action.TargetPosition.X);
            writer.Write(action.TargetPosition.Y);
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);
            deps.Add(typeof (CameraTeleportCutsceneActionReadWriter).AssemblyQualifiedName);
            return deps;
        }
    }

    /// <summary>
    /// Adds Duration as a float, FadeColor as four bytes in R, G, B, A order, and FadeType as a
    /// 32-bit int: twelve bytes after the common fields.
    /// </summary>
    public class CameraFadeCutsceneActionReadWriter : CutsceneActionReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.CameraFadeCutsceneAction";
        }

        public override int VERSION
        {
            get { return -1071403626; }
        }

        /// <summary>
        /// Creates a CameraFadeCutsceneAction when obj is null before the base read.
        /// </summary>
        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new CameraFadeCutsceneAction();
            }

            base.Read(reader, ref obj);

            CameraFadeCutsceneAction action = (CameraFadeCutsceneAction) obj;
            action.Duration = reader.ReadSingle();

            // Each channel is a single byte, so every value is in 0 to 255 and passes unchanged
            // into the Color constructor.
            byte r = reader.ReadByte();
            byte g = reader.ReadByte();
            byte b = reader.ReadByte();
            byte a = reader.ReadByte();

            // Rebuilds the colour from the four channel bytes. For example, the bytes 255, 0, 0,
            // 128 become a red colour with alpha 128.
            action.FadeColor = new Microsoft.Xna.Framework.Color((int)r, (int)g, (int)b, (int)a);
            // FadeType is rebuilt from its stored int with no range check, as EaseType is.
            action.FadeType = (FadeType)reader.ReadInt32();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            CameraFadeCutsceneAction action = (CameraFadeCutsceneAction) obj;
            writer.Write(action.Duration);

            // Color.R, G, B and A are bytes, so each Write call emits exactly one byte, matching
            // the ReadByte calls in Read.
            writer.Write(action.FadeColor.R);
            writer.Write(action.FadeColor.G);
            writer.Write(action.FadeColor.B);
            writer.Write(action.FadeColor.A);
            writer.Write((int)action.FadeType);
        }

        /// <summary>
        /// Adds FadeType's assembly-qualified name alongside this read-writer's, because the enum's
        /// values are stored in the stream.
        /// </summary>
        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> deps = base.GetDependencies(obj);
            deps.Add(typeof (CameraFadeCutsceneActionReadWriter).AssemblyQualifiedName);
            deps.Add(typeof(FadeType).AssemblyQualifiedName);
            return deps;
        }
    }
}
