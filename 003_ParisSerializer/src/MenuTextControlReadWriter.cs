/*
 * Serializes a MenuTextControl's styling and text after the MenuObjectReadWriter base fields, only
 * when the scope is Common or Content. Read and Write share one field order: text case and then
 * drop shadow colour and offset. The outline colour, override string, scale, localisation ID,
 * alignment, text colour and font follow. Colours are four bytes and enums Int32, and the font is
 * handled by BinaryContentManager.Singleton.
 */
using System;
using Paris;
using Paris.System;
using Paris.Engine;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Paris.Engine.System.Localisation;

namespace ParisSerializer
{
    public class MenuTextControlReadWriter
		: MenuObjectReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Menu.Control.MenuTextControl";
        }
        public override int VERSION
        {
            get { return 1287419556; }
        }

		public override void Read(BinaryReader reader, ref object obj)
        {	
            if (obj == null)
            {
                obj = new MenuTextControl();
            }
            
			// The base portion sits first in the stream, so it must be consumed before the text
			// fields.
			base.Read(reader, ref obj);
            
			MenuTextControl	_object = (MenuTextControl)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				// Case is a raw Int32 cast back to TextCase.
				_object.Case = (Paris.Engine.Menu.TextCase)reader.ReadInt32();
				{
					int R = reader.ReadByte();
					int G = reader.ReadByte();
					int B = reader.ReadByte();
					int A = reader.ReadByte();
					_object.DropShadowColor = new Color(R, G, B, A);
				}
				{
					float x = reader.ReadSingle();
					float y = reader.ReadSingle();
					_object.DropShadowOffset = new Vector2(x, y);
				}
				{
					// The outline colour uses the same four-byte R, G, B, A layout as the drop
					// shadow colour just before it.
					int R = reader.ReadByte();
					int G = reader.ReadByte();
					int B = reader.ReadByte();
					int A = reader.ReadByte();
					_object.OutlineColor = new Color(R, G, B, A);
				}
				// The override string is plain text and comes back empty, not null, if it was null
				// when written.
				_object.OverrideString = reader.ReadString();
				_object.Scale = reader.ReadSingle();
				// Text is rebuilt from its localisation ID string, read right after the 4-byte
				// scale.
				_object.Text = new LocID(reader.ReadString());
				// Alignment is stored as an Int32 between the text ID and the text colour.
				_object.TextAlignement = (Paris.Engine.Graphics.Renderer.Alignment)reader.ReadInt32();
				{
					int R = reader.ReadByte();
					int G = reader.ReadByte();
					int B = reader.ReadByte();
					int A = reader.ReadByte();
					_object.TextColor = new Color(R, G, B, A);
				}
				// The font ID is read through the content manager and cast, as the last field in
				// this block.
				_object.TextFont = (Paris.Engine.Graphics.Font.FontID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

			MenuTextControl	_object = (MenuTextControl)obj;
        
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				writer.Write((Int32)_object.Case);
				writer.Write(_object.DropShadowColor.R);
				writer.Write(_object.DropShadowColor.G);
				writer.Write(_object.DropShadowColor.B);
				writer.Write(_object.DropShadowColor.A);
				writer.Write(_object.DropShadowOffset.X);
				writer.Write(_object.DropShadowOffset.Y);
				writer.Write(_object.OutlineColor.R);
				writer.Write(_object.OutlineColor.G);
				writer.Write(_object.OutlineColor.B);
				writer.Write(_object.OutlineColor.A);
				// Null is replaced by empty text because BinaryWriter rejects a null string.
				writer.Write(_object.OverrideString != null ? _object.OverrideString : "");
				writer.Write(_object.Scale);
				writer.Write(_object.Text.ID);
				writer.Write((Int32)_object.TextAlignement);
				writer.Write(_object.TextColor.R);
				writer.Write(_object.TextColor.G);
				writer.Write(_object.TextColor.B);
				writer.Write(_object.TextColor.A);
				// The font is saved last, matching the final read in Read.
				BinaryContentManager.Singleton.Save(writer, _object.TextFont, null);
			}
        }

        public override List<string> GetDependencies(object obj)
        {
            List<String> deps = base.GetDependencies(obj);

            deps.Add(typeof(MenuTextControlReadWriter).AssemblyQualifiedName);
			// The two enum types stored as integers here are added to the dependency list.
			deps.Add(typeof(Paris.Engine.Menu.TextCase).AssemblyQualifiedName);
			deps.Add(typeof(Paris.Engine.Graphics.Renderer.Alignment).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
