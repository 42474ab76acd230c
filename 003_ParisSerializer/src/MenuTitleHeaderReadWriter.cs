/*
 * Serializes a Paris.Game.Menu.Control.MenuTitleHeader on top of MenuObjectReadWriter. After the
 * base fields it stores an alignment, two flags, the title's localisation ID, the title offset and
 * an override string. These are stored only when ParisObject.SerializingScope is SerializeAll or
 * LevelData, a different pair from the spell readers. GetDependencies also lists the Alignment
 * enum, whose values are stored as raw integers.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

using Microsoft.Xna.Framework;

namespace ParisSerializer
{
    public class MenuTitleHeaderReadWriter : MenuObjectReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Menu.Control.MenuTitleHeader"; }

        public override int VERSION { get { return -145590186; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // A header is created only when the caller passes null; otherwise the given object
                // is filled in place.
                obj = new Paris.Game.Menu.Control.MenuTitleHeader();
            }
            base.Read(reader, ref obj);
            Paris.Game.Menu.Control.MenuTitleHeader casted = ((Paris.Game.Menu.Control.MenuTitleHeader)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LevelData)))
            {
                // The enum is stored as its Int32 value, so renumbering Alignment members changes
                // how existing data loads. An unknown number still casts without error.
                casted.Alignment = ((Paris.Engine.Graphics.Renderer.Alignment)(reader.ReadInt32()));
                casted.ShowGrid = reader.ReadBoolean();
                casted.StartWithIntro = reader.ReadBoolean();
                string titleString = reader.ReadString();
                // Only the ID string of the LocID is stored, and Read rebuilds the LocID from that
                // string.
                casted.Title = new Paris.Engine.System.Localisation.LocID(titleString);
                // The Vector2 is split into X and then Y floats, 8 bytes in all, and reassembled
                // here.
                float TitleOffsetX = reader.ReadSingle();
                float TitleOffsetY = reader.ReadSingle();
                casted.TitleOffset = new Vector2(TitleOffsetX, TitleOffsetY);
                string titleOverrideString = reader.ReadString();
                casted.TitleOverride = titleOverrideString;   
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Menu.Control.MenuTitleHeader casted = ((Paris.Game.Menu.Control.MenuTitleHeader)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LevelData)))
            {
                writer.Write(((int)(casted.Alignment)));
                writer.Write(casted.ShowGrid);
                writer.Write(casted.StartWithIntro);
                writer.Write(casted.Title.ID);
                writer.Write(casted.TitleOffset.X);
                writer.Write(casted.TitleOffset.Y);
                // A null override is stored as an empty string, so it reads back as "" rather than
                // null.
                string titleOverrideString = ((casted.TitleOverride == null) ? "" : casted.TitleOverride);
                writer.Write(titleOverrideString);
            }
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(MenuTitleHeaderReadWriter).AssemblyQualifiedName);
            // Enum 'Alignment'
            dependencies.Add(typeof(Paris.Engine.Graphics.Renderer.Alignment).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
