/*
 * Converts cutscene cast members to and from a binary stream, with one reader-writer class per
 * cast type. CutsceneCastReadWriter handles the fields the casts share (Id, Name, StartVisible)
 * after its own base has run. Each derived class lets that chain run first and then appends its
 * own fields, so a record runs from base-most fields to most-derived ones. Derived Read methods
 * create the concrete cast when handed null and fill it in place through the ref argument. The
 * stream carries no field names, so Write and Read in each class list the same fields, with the
 * same widths, in the same order, which in every class here is alphabetical by property name.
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

#region: Paris.Engine.Cutscenes.CutsceneCast
namespace ParisSerializer
{
    /// <summary>
    /// Shared layer for every cast type below. It creates no instance itself, so its Read relies on
    /// obj already holding a CutsceneCast once base.Read returns; the derived readers make sure of
    /// this by allocating first.
    /// </summary>
    public class CutsceneCastReadWriter : BinaryReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.CutsceneCast";
        }

        public override int VERSION
        {
            get
            {
                return -1419301616;
            }
        }

        /// <summary>
        /// Consumes Id, Name and StartVisible in the order Write emits them, right after whatever
        /// the base reader consumed.
        /// </summary>
        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            base.Read(reader, ref obj);
            var cutsceneCast = ((Paris.Engine.Cutscenes.CutsceneCast)(obj));
            // Id travels as text: Guid.ToString() gives the 36-character hyphenated form, and new
            // Guid(string) parses it back. A malformed string makes the constructor throw
            // FormatException.
            cutsceneCast.Id = new Guid(reader.ReadString());
            cutsceneCast.Name = reader.ReadString();
            // BinaryReader.ReadBoolean takes one byte and treats any nonzero value as true.
            cutsceneCast.StartVisible = reader.ReadBoolean();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var cutsceneCast = ((Paris.Engine.Cutscenes.CutsceneCast)(obj));
            // The Guid is written as a length-prefixed string, so it takes 37 bytes: one length
            // byte followed by 36 characters.
            writer.Write(cutsceneCast.Id.ToString());
            // Null names become empty strings, so a round trip turns null into "".
            writer.Write(cutsceneCast.Name == null ? "" : cutsceneCast.Name);
            writer.Write(cutsceneCast.StartVisible);
        }

        /// <summary>
        /// The base list comes first and this reader's name is added after it. Every derived class
        /// appends its own name after this one, so the final list runs from the base-most reader to
        /// the most-derived.
        /// </summary>
        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(CutsceneCastReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }

#endregion
#region: Paris.Engine.Cutscenes.AnimationCutsceneCast
    /// <summary>
    /// Adds animation display state (alpha, animation set, flip flags, position, flash flag and
    /// starting animation) after the shared cast fields.
    /// </summary>
    public class AnimationCutsceneCastReadWriter : CutsceneCastReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.AnimationCutsceneCast";
        }

        public override int VERSION
        {
            get
            {
                return 294786945;
            }
        }

        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            // The concrete cast is created before base.Read, so the shared fields are written into
            // the object the caller gets back through ref.
            if (obj == null)
                obj = new Paris.Engine.Cutscenes.AnimationCutsceneCast();

            base.Read(reader, ref obj);
            var animationCutsceneCast = ((Paris.Engine.Cutscenes.AnimationCutsceneCast)(obj));
            animationCutsceneCast.Alpha = reader.ReadSingle();
            animationCutsceneCast.AnimationSet = reader.ReadString();
            animationCutsceneCast.HorizontalFlipped = reader.ReadBoolean();
            // Position is two floats, X then Y, 8 bytes in all. For example, (12.5, -3) is stored
            // as 12.5f followed by -3f.
            float _Position_X = reader.ReadSingle();
            float _Position_Y = reader.ReadSingle();
            animationCutsceneCast.Position = new Vector2(_Position_X, _Position_Y);
            animationCutsceneCast.RenderFlashTexture = reader.ReadBoolean();
            // StartAnimation is decoded by BinaryContentManager, and the result is cast to
            // AnimationID. That call must consume exactly what the matching Save wrote, or
            // StartHorizontalFlipped is read from the wrong byte.
            animationCutsceneCast.StartAnimation = ((Paris.Engine.Graphics.Animations.AnimationID)(BinaryContentManager.Singleton.Read(reader)));
            animationCutsceneCast.StartHorizontalFlipped = reader.ReadBoolean();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var animationCutsceneCast = ((Paris.Engine.Cutscenes.AnimationCutsceneCast)(obj));
            writer.Write(animationCutsceneCast.Alpha);
            // A null AnimationSet is stored as "" and comes back as an empty string, not null.
            writer.Write(animationCutsceneCast.AnimationSet == null ? "" : animationCutsceneCast.AnimationSet);
            writer.Write(animationCutsceneCast.HorizontalFlipped);
            writer.Write(animationCutsceneCast.Position.X);
            writer.Write(animationCutsceneCast.Position.Y);
            writer.Write(animationCutsceneCast.RenderFlashTexture);
            // Delegated to the content manager at the same point in the sequence as the Read call,
            // between RenderFlashTexture and StartHorizontalFlipped.
            BinaryContentManager.Singleton.Save(writer, animationCutsceneCast.StartAnimation);
            writer.Write(animationCutsceneCast.StartHorizontalFlipped);
        }

        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(AnimationCutsceneCastReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }

#endregion
#region: Paris.Engine.Cutscenes.ParticleFXCast
    /// <summary>
    /// Adds particle settings to the shared cast fields: animation set, count, spread, position,
    /// spawn area, speed and starting animation.
    /// </summary>
    public class ParticleFXCastReadWriter : CutsceneCastReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.ParticleFXCast";
        }

        public override int VERSION
        {
            get
            {
                return 1875871493;
            }
        }

        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            // The ParticleFXCast is allocated here, when needed, before the base layers fill in
            // the shared fields.
            if (obj == null)
                obj = new Paris.Engine.Cutscenes.ParticleFXCast();

            base.Read(reader, ref obj);
            var particleFXCast = ((Paris.Engine.Cutscenes.ParticleFXCast)(obj));
            particleFXCast.AnimationSet = reader.ReadString();
            // ParticleCount is a 4-byte Int32 and ParticleSpread is a 4-byte float; swapping these
            // read calls would reinterpret the same bytes.
            particleFXCast.ParticleCount = reader.ReadInt32();
            particleFXCast.ParticleSpread = reader.ReadSingle();
            float _Position_X = reader.ReadSingle();
            float _Position_Y = reader.ReadSingle();
            particleFXCast.Position = new Vector2(_Position_X, _Position_Y);
            // SpawnZone is four Int32 values in X, Y, Width, Height order, 16 bytes in all.
            // Together with Position and Speed, the geometry block is 8 + 16 + 8 = 32 bytes.
            int _SpawnZone_X = reader.ReadInt32();
            int _SpawnZone_Y = reader.ReadInt32();
            int _SpawnZone_Width = reader.ReadInt32();
            int _SpawnZone_Height = reader.ReadInt32();
            particleFXCast.SpawnZone = new Microsoft.Xna.Framework.Rectangle(_SpawnZone_X, _SpawnZone_Y, _SpawnZone_Width, _SpawnZone_Height);
            float _Speed_X = reader.ReadSingle();
            float _Speed_Y = reader.ReadSingle();
            particleFXCast.Speed = new Vector2(_Speed_X, _Speed_Y);
            // StartAnimation comes last in this record, so a mismatch in the content manager's
            // encoding affects whatever the stream holds next.
            particleFXCast.StartAnimation = ((Paris.Engine.Graphics.Animations.AnimationID)(BinaryContentManager.Singleton.Read(reader)));
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var particleFXCast = ((Paris.Engine.Cutscenes.ParticleFXCast)(obj));
            // A null AnimationSet is written as "", so it reads back as an empty string.
            writer.Write(particleFXCast.AnimationSet == null ? "" : particleFXCast.AnimationSet);
            writer.Write(particleFXCast.ParticleCount);
            writer.Write(particleFXCast.ParticleSpread);
            writer.Write(particleFXCast.Position.X);
            writer.Write(particleFXCast.Position.Y);
            // Rectangle fields are ints, so they go through the Int32 overload and must be read
            // with ReadInt32, not ReadSingle.
            writer.Write(particleFXCast.SpawnZone.X);
            writer.Write(particleFXCast.SpawnZone.Y);
            writer.Write(particleFXCast.SpawnZone.Width);
            writer.Write(particleFXCast.SpawnZone.Height);
            writer.Write(particleFXCast.Speed.X);
            writer.Write(particleFXCast.Speed.Y);
            BinaryContentManager.Singleton.Save(writer, particleFXCast.StartAnimation);
        }

        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(ParticleFXCastReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }

#endregion
#region: Paris.Engine.Cutscenes.TextureCutsceneCast
    /// <summary>
    /// Adds a wrap flag, a position and a texture path to the shared cast fields.
    /// </summary>
    public class TextureCutsceneCastReadWriter : CutsceneCastReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.TextureCutsceneCast";
        }

        public override int VERSION
        {
            get
            {
                return 212780079;
            }
        }

        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Cutscenes.TextureCutsceneCast();

            base.Read(reader, ref obj);
            var textureCutsceneCast = ((Paris.Engine.Cutscenes.TextureCutsceneCast)(obj));
            // Read order is IsWrapped, Position, TexturePath, matching Write exactly.
            textureCutsceneCast.IsWrapped = reader.ReadBoolean();
            float _Position_X = reader.ReadSingle();
            float _Position_Y = reader.ReadSingle();
            textureCutsceneCast.Position = new Vector2(_Position_X, _Position_Y);
            textureCutsceneCast.TexturePath = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var textureCutsceneCast = ((Paris.Engine.Cutscenes.TextureCutsceneCast)(obj));
            writer.Write(textureCutsceneCast.IsWrapped);
            writer.Write(textureCutsceneCast.Position.X);
            writer.Write(textureCutsceneCast.Position.Y);
            // A null TexturePath is stored as an empty string and comes back as "".
            writer.Write(textureCutsceneCast.TexturePath == null ? "" : textureCutsceneCast.TexturePath);
        }

        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(TextureCutsceneCastReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }

#endregion
#region: Paris.Engine.Cutscenes.TextCutsceneCast
    /// <summary>
    /// Adds text rendering settings to the shared cast fields: alignment, shadow flag, font,
    /// outline and text colors, position, scale and the localised text key.
    /// </summary>
    public class TextCutsceneCastReadWriter : CutsceneCastReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.TextCutsceneCast";
        }

        public override int VERSION
        {
            get
            {
                return 1412182447;
            }
        }

        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Cutscenes.TextCutsceneCast();

            base.Read(reader, ref obj);
            var textCutsceneCast = ((Paris.Engine.Cutscenes.TextCutsceneCast)(obj));
            // Alignment is stored as its Int32 value. A C# cast from int to an enum does no range
            // check, so any number read here becomes an Alignment without error.
            textCutsceneCast.Alignment = ((Paris.Engine.Graphics.Renderer.Alignment)reader.ReadInt32());
            textCutsceneCast.DropShadow = reader.ReadBoolean();
            // The font is decoded by the content manager and cast to FontID; it must mirror the
            // Save call placed between DropShadow and OutlineColor.
            textCutsceneCast.Font = ((Paris.Engine.Graphics.Font.FontID)(BinaryContentManager.Singleton.Read(reader)));
            // Colors are four bytes in R, G, B, A order; for example, (255, 128, 0, 255) is the
            // bytes FF 80 00 FF. The struct starts at all zeros and each channel is then set from
            // the stream.
            Color _OutlineColor = new Color();
            _OutlineColor.R = reader.ReadByte();
            _OutlineColor.G = reader.ReadByte();
            _OutlineColor.B = reader.ReadByte();
            _OutlineColor.A = reader.ReadByte();
            textCutsceneCast.OutlineColor = _OutlineColor;
            float _Position_X = reader.ReadSingle();
            float _Position_Y = reader.ReadSingle();
            textCutsceneCast.Position = new Vector2(_Position_X, _Position_Y);
            textCutsceneCast.Scale = reader.ReadSingle();
            Color _TextColor = new Color();
            _TextColor.R = reader.ReadByte();
            _TextColor.G = reader.ReadByte();
            _TextColor.B = reader.ReadByte();
            _TextColor.A = reader.ReadByte();
            textCutsceneCast.TextColor = _TextColor;
            // TextID is rebuilt by passing the stored ID string to the LocID constructor.
            textCutsceneCast.TextID = new LocID(reader.ReadString());
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var textCutsceneCast = ((Paris.Engine.Cutscenes.TextCutsceneCast)(obj));
            // The int cast picks the Int32 overload, 4 bytes, which the ReadInt32 in Read expects.
            writer.Write(((int)textCutsceneCast.Alignment));
            writer.Write(textCutsceneCast.DropShadow);
            BinaryContentManager.Singleton.Save(writer, textCutsceneCast.Font);
            writer.Write(textCutsceneCast.OutlineColor.R);
            writer.Write(textCutsceneCast.OutlineColor.G);
            writer.Write(textCutsceneCast.OutlineColor.B);
            writer.Write(textCutsceneCast.OutlineColor.A);
            writer.Write(textCutsceneCast.Position.X);
            writer.Write(textCutsceneCast.Position.Y);
            writer.Write(textCutsceneCast.Scale);
            writer.Write(textCutsceneCast.TextColor.R);
            writer.Write(textCutsceneCast.TextColor.G);
            writer.Write(textCutsceneCast.TextColor.B);
            writer.Write(textCutsceneCast.TextColor.A);
            // Only the ID string of TextID is written; it is the value the LocID constructor
            // receives on read.
            writer.Write(textCutsceneCast.TextID.ID);
        }

        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(TextCutsceneCastReadWriter).AssemblyQualifiedName);
            // Besides the reader type, the Alignment enum type is also listed. It is the only
            // field type added to a dependency list in this file.
            toRet.Add(typeof(Paris.Engine.Graphics.Renderer.Alignment).AssemblyQualifiedName);

            return toRet;
        }
    }

#endregion
#region: Paris.Engine.Cutscenes.CreditsCutsceneCast
    /// <summary>
    /// Adds a font and two positions to the shared cast fields.
    /// </summary>
    public class CreditsCutsceneCastReadWriter : CutsceneCastReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.CreditsCutsceneCast";
        }

        public override int VERSION
        {
            get
            {
                return -817731094;
            }
        }

        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Cutscenes.CreditsCutsceneCast();

            base.Read(reader, ref obj);
            var creditsCutsceneCast = ((Paris.Engine.Cutscenes.CreditsCutsceneCast)(obj));
            // Read order is Font, then LastPosition, then Position, with each position made of two
            // floats.
            creditsCutsceneCast.Font = ((Paris.Engine.Graphics.Font.FontID)(BinaryContentManager.Singleton.Read(reader)));
            float _LastPosition_X = reader.ReadSingle();
            float _LastPosition_Y = reader.ReadSingle();
            creditsCutsceneCast.LastPosition = new Vector2(_LastPosition_X, _LastPosition_Y);
            float _Position_X = reader.ReadSingle();
            float _Position_Y = reader.ReadSingle();
            creditsCutsceneCast.Position = new Vector2(_Position_X, _Position_Y);
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var creditsCutsceneCast = ((Paris.Engine.Cutscenes.CreditsCutsceneCast)(obj));
            // The font is saved first, matching the content manager Read call that opens this
            // class's part of the record.
            BinaryContentManager.Singleton.Save(writer, creditsCutsceneCast.Font);
            writer.Write(creditsCutsceneCast.LastPosition.X);
            writer.Write(creditsCutsceneCast.LastPosition.Y);
            writer.Write(creditsCutsceneCast.Position.X);
            writer.Write(creditsCutsceneCast.Position.Y);
        }

        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(CreditsCutsceneCastReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }

#endregion
#region: Paris.Engine.Cutscenes.DialogCutsceneCast
    /// <summary>
    /// Adds dialog box layout, colors, font, sound and text speed to the shared cast fields.
    /// </summary>
    public class DialogCutsceneCastReadWriter : CutsceneCastReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Cutscenes.DialogCutsceneCast";
        }

        public override int VERSION
        {
            get
            {
                return 1736522682;
            }
        }

        /// <summary>
        /// Reads fifteen properties after the shared fields, in the same alphabetical order Write
        /// uses. They include two length-prefixed path strings, two 4-byte colors and two content
        /// manager values.
        /// </summary>
        public override void Read(BinaryReader reader, ref System.Object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Cutscenes.DialogCutsceneCast();

            base.Read(reader, ref obj);
            var dialogCutsceneCast = ((Paris.Engine.Cutscenes.DialogCutsceneCast)(obj));
            float _BoxSize_X = reader.ReadSingle();
            float _BoxSize_Y = reader.ReadSingle();
            // BoxSize is two floats, width-like X then Y, in the same layout as the other Vector2
            // fields.
            dialogCutsceneCast.BoxSize = new Vector2(_BoxSize_X, _BoxSize_Y);
            dialogCutsceneCast.BoxTexturePath = reader.ReadString();
            dialogCutsceneCast.CenterText = reader.ReadBoolean();
            Color _DropShadowColor = new Color();
            _DropShadowColor.R = reader.ReadByte();
            _DropShadowColor.G = reader.ReadByte();
            _DropShadowColor.B = reader.ReadByte();
            _DropShadowColor.A = reader.ReadByte();
            // DropShadowColor uses the same R, G, B, A byte layout as TextColor below.
            dialogCutsceneCast.DropShadowColor = _DropShadowColor;
            float _DropShadowOffset_X = reader.ReadSingle();
            float _DropShadowOffset_Y = reader.ReadSingle();
            dialogCutsceneCast.DropShadowOffset = new Vector2(_DropShadowOffset_X, _DropShadowOffset_Y);
            dialogCutsceneCast.IsInteractive = reader.ReadBoolean();
            float _LineOffset_X = reader.ReadSingle();
            float _LineOffset_Y = reader.ReadSingle();
            dialogCutsceneCast.LineOffset = new Vector2(_LineOffset_X, _LineOffset_Y);
            dialogCutsceneCast.MoreArrowPath = reader.ReadString();
            float _Position_X = reader.ReadSingle();
            float _Position_Y = reader.ReadSingle();
            dialogCutsceneCast.Position = new Vector2(_Position_X, _Position_Y);
            Color _TextColor = new Color();
            _TextColor.R = reader.ReadByte();
            _TextColor.G = reader.ReadByte();
            _TextColor.B = reader.ReadByte();
            _TextColor.A = reader.ReadByte();
            dialogCutsceneCast.TextColor = _TextColor;
            // TextFont is decoded by the content manager between TextColor and TextOffset, in the
            // same position as its Save in Write.
            dialogCutsceneCast.TextFont = ((Paris.Engine.Graphics.Font.FontID)(BinaryContentManager.Singleton.Read(reader)));
            float _TextOffset_X = reader.ReadSingle();
            float _TextOffset_Y = reader.ReadSingle();
            dialogCutsceneCast.TextOffset = new Vector2(_TextOffset_X, _TextOffset_Y);
            // TextSound is decoded by the content manager and cast to SoundID. It sits between
            // TextOffset and TextSoundEnabled in both directions.
            dialogCutsceneCast.TextSound = ((Paris.Engine.Audio.SoundID)(BinaryContentManager.Singleton.Read(reader)));
            dialogCutsceneCast.TextSoundEnabled = reader.ReadBoolean();
            // TextSpeed is the last value of the record, a 4-byte float.
            dialogCutsceneCast.TextSpeed = reader.ReadSingle();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            var dialogCutsceneCast = ((Paris.Engine.Cutscenes.DialogCutsceneCast)(obj));
            writer.Write(dialogCutsceneCast.BoxSize.X);
            writer.Write(dialogCutsceneCast.BoxSize.Y);
            // A null BoxTexturePath is stored as "".
            writer.Write(dialogCutsceneCast.BoxTexturePath == null ? "" : dialogCutsceneCast.BoxTexturePath);
            writer.Write(dialogCutsceneCast.CenterText);
            writer.Write(dialogCutsceneCast.DropShadowColor.R);
            writer.Write(dialogCutsceneCast.DropShadowColor.G);
            writer.Write(dialogCutsceneCast.DropShadowColor.B);
            writer.Write(dialogCutsceneCast.DropShadowColor.A);
            writer.Write(dialogCutsceneCast.DropShadowOffset.X);
            writer.Write(dialogCutsceneCast.DropShadowOffset.Y);
            writer.Write(dialogCutsceneCast.IsInteractive);
            writer.Write(dialogCutsceneCast.LineOffset.X);
            writer.Write(dialogCutsceneCast.LineOffset.Y);
            // A null MoreArrowPath is stored as "", so it reads back as an empty string.
            writer.Write(dialogCutsceneCast.MoreArrowPath == null ? "" : dialogCutsceneCast.MoreArrowPath);
            writer.Write(dialogCutsceneCast.Position.X);
            writer.Write(dialogCutsceneCast.Position.Y);
            writer.Write(dialogCutsceneCast.TextColor.R);
            writer.Write(dialogCutsceneCast.TextColor.G);
            writer.Write(dialogCutsceneCast.TextColor.B);
            writer.Write(dialogCutsceneCast.TextColor.A);
            BinaryContentManager.Singleton.Save(writer, dialogCutsceneCast.TextFont);
            writer.Write(dialogCutsceneCast.TextOffset.X);
            writer.Write(dialogCutsceneCast.TextOffset.Y);
            // The content manager saves the sound at this exact point; the matching Read call must
            // consume the same bytes.
            BinaryContentManager.Singleton.Save(writer, dialogCutsceneCast.TextSound);
            writer.Write(dialogCutsceneCast.TextSoundEnabled);
            writer.Write(dialogCutsceneCast.TextSpeed);
        }

        /// <summary>
        /// Returns the base chain's names with this reader's name appended last.
        /// </summary>
        public override List<String> GetDependencies(object obj)
        {
            List<String> toRet = base.GetDependencies(obj);
            toRet.Add(typeof(DialogCutsceneCastReadWriter).AssemblyQualifiedName);

            return toRet;
        }
    }

#endregion
}
