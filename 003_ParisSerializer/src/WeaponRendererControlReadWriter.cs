/*
 * Serializes a Paris.Game.Menu.Control.WeaponRendererControl on top of MenuObjectReadWriter. Its
 * five own fields follow the inherited ones and are handled only under the SerializeAll or
 * LevelData scope. They are two booleans, two alignment enums stored as Int32 values, and a
 * WeaponID encoded by BinaryContentManager. GetDependencies lists both enum types alongside this
 * class.
 */
using System.Collections.Generic;
using System.IO;

using ParisSerializer;

namespace ParisSerializer
{
    public class WeaponRendererControlReadWriter : MenuObjectReadWriter
    {
        public override string LinkedClass() { return "Paris.Game.Menu.Control.WeaponRendererControl"; }

        public override int VERSION { get { return 1939389885; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
            {
                // The control is created only when no object is passed in; otherwise the given one
                // is filled in place.
                obj = new Paris.Game.Menu.Control.WeaponRendererControl();
            }
            base.Read(reader, ref obj);
            Paris.Game.Menu.Control.WeaponRendererControl casted = ((Paris.Game.Menu.Control.WeaponRendererControl)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LevelData)))
            {
                // Booleans and enums alternate in property-name order: flag, horizontal alignment,
                // flag, vertical alignment, then weapon ID. Write keeps the same sequence.
                casted.EnableAlignedRendering = reader.ReadBoolean();
                // Casting the stored Int32 back to an enum does not check it against the defined
                // members, so a value from a renumbered enum loads without error.
                casted.HorizontalAlignment = ((Paris.Engine.Graphics.Renderer.Alignment)(reader.ReadInt32()));
                casted.Sideways = reader.ReadBoolean();
                casted.VerticalAlignment = ((Paris.Engine.Graphics.Renderer.VerticalAlignment)(reader.ReadInt32()));
                casted.WeaponID = ((Paris.Game.System.WeaponID)(Paris.Engine.BinaryContentManager.Singleton.Read(reader)));    
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            base.Write(writer, obj, writeType);
            Paris.Game.Menu.Control.WeaponRendererControl casted = ((Paris.Game.Menu.Control.WeaponRendererControl)(obj));
            if (((Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.SerializeAll) 
                        || (Paris.Engine.ParisObject.SerializingScope == Paris.Engine.GameObjectAttributes.PropertyScope.LevelData)))
            {
                writer.Write(casted.EnableAlignedRendering);
                writer.Write(((int)(casted.HorizontalAlignment)));
                writer.Write(casted.Sideways);
                writer.Write(((int)(casted.VerticalAlignment)));
                // The weapon ID is saved last, so it must stay the last value Read decodes within
                // this block.
                Paris.Engine.BinaryContentManager.Singleton.Save(writer, casted.WeaponID, null);
            }
        }

        public override System.Collections.Generic.List<string> GetDependencies(object obj)
        {
            System.Collections.Generic.List<string> dependencies = base.GetDependencies(obj);
            dependencies.Add(typeof(WeaponRendererControlReadWriter).AssemblyQualifiedName);
            // Enum 'Alignment'
            dependencies.Add(typeof(Paris.Engine.Graphics.Renderer.Alignment).AssemblyQualifiedName);
            // Enum 'VerticalAlignment'
            dependencies.Add(typeof(Paris.Engine.Graphics.Renderer.VerticalAlignment).AssemblyQualifiedName);
            return dependencies;
        }
    }
}
