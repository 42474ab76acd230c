/*
 * Binary handlers for font data: font list entries, whole fonts with their glyph tables, font
 * identifiers and font lists. Each Read creates the target when none is passed, lets its base read
 * the inherited fields, then reads its own fields in exactly the order its Write emits them after
 * its own base call. Glyph data is flattened into raw integers inline. List entries are handed to
 * BinaryContentManager.Singleton, so their bytes come from whatever handling the content manager
 * applies. GetDependencies extends the base list with the handler's own assembly-qualified name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Paris.Engine;
using Paris.Engine.Graphics.Font;

namespace ParisSerializer
{
    public class FontListItemReadWriter : BinaryReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.Font.FontListItem";
        }

        public override int VERSION
        {
            get { return -1201980922; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new FontListItem();
            }
            
            base.Read(reader, ref obj);
            FontListItem fontListItem = (FontListItem)obj;

            // Path is the only field this handler adds after the base fields. The matching Write
            // stores a null Path as "".
            fontListItem.Path = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            FontListItem fontListItem = (FontListItem)obj;

            // A null Path is written as an empty string, so it reads back as "" rather than null.
            writer.Write(fontListItem.Path == null ? "" : fontListItem.Path);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(FontListItemReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }

    public class GameFontReadWriter : BinaryReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.Font.GameFont";
        }

        public override int VERSION
        {
            get { return -2129138263; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new GameFont();
            }
            
            base.Read(reader, ref obj);
            GameFont gameFont = (GameFont)obj;

            // Fields come in alphabetical order by property name: spacing, size, glyph table,
            // outline texture, shader texture, space size, texture. Write uses the same order, and
            // moving any one field in only one method shifts every later read.
            gameFont.CharacterSpacing = reader.ReadInt32();

            gameFont.FontSize = reader.ReadInt32();

            // The glyph table is an int count followed by that many 56-byte entries: a 4-byte key,
            // a 4-byte OffsetY, then three rectangles of four 4-byte ints each. A font with 3
            // glyphs takes 4 + 3 × 56 = 172 bytes here. A count of zero skips the loop entirely.
            int dictCountglyphs = reader.ReadInt32();
            for (int i = 0; i < dictCountglyphs; i++)
            {
                int keyOfglyphs = 0;

                keyOfglyphs = reader.ReadInt32();

                FontGlyphInfo valueOfglyphs = new FontGlyphInfo();

                valueOfglyphs.OffsetY = reader.ReadInt32();

                // Each rectangle is stored as X, Y, Width, Height, which is the order Write emits
                // them in.
                int x_OutlineZone = reader.ReadInt32();
                int y_OutlineZone = reader.ReadInt32();
                int width_OutlineZone = reader.ReadInt32();
                int height_OutlineZone = reader.ReadInt32();
                valueOfglyphs.OutlineZone = new Microsoft.Xna.Framework.Rectangle(x_OutlineZone, y_OutlineZone, width_OutlineZone, height_OutlineZone);

                int x_ShaderZone = reader.ReadInt32();
                int y_ShaderZone = reader.ReadInt32();
                int width_ShaderZone = reader.ReadInt32();
                int height_ShaderZone = reader.ReadInt32();
                valueOfglyphs.ShaderZone = new Microsoft.Xna.Framework.Rectangle(x_ShaderZone, y_ShaderZone, width_ShaderZone, height_ShaderZone);

                int x_Zone = reader.ReadInt32();
                int y_Zone = reader.ReadInt32();
                int width_Zone = reader.ReadInt32();
                int height_Zone = reader.ReadInt32();
                valueOfglyphs.Zone = new Microsoft.Xna.Framework.Rectangle(x_Zone, y_Zone, width_Zone, height_Zone);

                // Entries are added to whatever Glyphs already holds. A GameFont passed in with
                // existing glyphs is not cleared first.
                gameFont.Glyphs.Add(keyOfglyphs, valueOfglyphs);
            }

            gameFont.OutlineTextureFilename = reader.ReadString();

            gameFont.ShaderTextureFilename = reader.ReadString();

            gameFont.SpaceSize = reader.ReadInt32();

            gameFont.TextureFilename = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            GameFont gameFont = (GameFont)obj;

            writer.Write(gameFont.CharacterSpacing);

            writer.Write(gameFont.FontSize);

            // The count is written first so Read knows how many entries to consume. It comes from
            // the same collection that is enumerated next, so the two agree.
            writer.Write(gameFont.Glyphs.Count);

            foreach (KeyValuePair<int, FontGlyphInfo> item in gameFont.Glyphs)
            {
                writer.Write(item.Key);

                writer.Write(item.Value.OffsetY);

                writer.Write(item.Value.OutlineZone.X);
                writer.Write(item.Value.OutlineZone.Y);
                writer.Write(item.Value.OutlineZone.Width);
                writer.Write(item.Value.OutlineZone.Height);

                writer.Write(item.Value.ShaderZone.X);
                writer.Write(item.Value.ShaderZone.Y);
                writer.Write(item.Value.ShaderZone.Width);
                writer.Write(item.Value.ShaderZone.Height);

                writer.Write(item.Value.Zone.X);
                writer.Write(item.Value.Zone.Y);
                writer.Write(item.Value.Zone.Width);
                writer.Write(item.Value.Zone.Height);
            }

            // Null filenames are written as empty strings, so they read back as "" rather than
            // null.
            writer.Write(gameFont.OutlineTextureFilename == null ? "" : gameFont.OutlineTextureFilename);

            writer.Write(gameFont.ShaderTextureFilename == null ? "" : gameFont.ShaderTextureFilename);

            // SpaceSize is an int written between the two string fields. Its position matches the
            // ReadInt32 in Read.
            writer.Write(gameFont.SpaceSize);

            writer.Write(gameFont.TextureFilename == null ? "" : gameFont.TextureFilename);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(GameFontReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }

    public class FontIDReadWriter : CollectionIDReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.Font.FontID";
        }

        public override int VERSION
        {
            get { return -1345427714; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new FontID();
            }
            
            // The fields of CollectionIDReadWriter come first in the stream, then the ID string.
            base.Read(reader, ref obj);
            FontID fontID = (FontID)obj;

            fontID.ID = reader.ReadString();
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            FontID fontID = (FontID)obj;

            // A null ID is saved as "", so a round trip turns null into an empty string.
            writer.Write(fontID.ID == null ? "" : fontID.ID);
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(FontIDReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }

    public class FontListReadWriter : BinaryReadWriter
    {
        #region BinaryReadWriter Members
        public override string LinkedClass()
        {
            return "Paris.Engine.Graphics.Font.FontList";
        }

        public override int VERSION
        {
            get { return -812735892; }
        }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                obj = new FontList();
            }
            
            base.Read(reader, ref obj);
            FontList fontList = (FontList)obj;

            // The items are an int count followed by that many objects, each read by the content
            // manager. Each is appended to Items without clearing it first. The cast throws
            // InvalidCastException if the stored object is not a FontListItem.
            int listCountitems = reader.ReadInt32();
            for (int i = 0; i < listCountitems; i++)
            {
                FontListItem listItemitems = (FontListItem)BinaryContentManager.Singleton.Read(reader);

                fontList.Items.Add((FontListItem)listItemitems);
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);

            FontList fontList = (FontList)obj;

            writer.Write(fontList.Items.Count);

            for (int i = 0; i < fontList.Items.Count; i++)
            {
                // Each item is saved through the content manager rather than by writing Path
                // inline. The item's bytes are therefore whatever the content manager produces,
                // and Read must use the manager's Read to consume them.
                BinaryContentManager.Singleton.Save(writer, fontList.Items[i]);
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(FontListReadWriter).AssemblyQualifiedName);
            return dependencies;
        }
        #endregion
    }
}
