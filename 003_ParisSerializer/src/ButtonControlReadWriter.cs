/*
 * Reads and writes a ButtonControl's fields in binary, after the MenuObjectReadWriter base fields
 * and only when the serializing scope is Common or Content. Enums are stored as Int32, the drop
 * shadow offset as two floats, and the text as its localisation ID string. The colour takes four
 * bytes and the font goes through the content manager.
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
    public class ButtonControlReadWriter
		: MenuObjectReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Menu.Control.ButtonControl";
        }
        public override int VERSION
        {
            get { return 1895154679; }
        }

		public override void Read(BinaryReader reader, ref object obj)
        {	
            if (obj == null)
            {
                obj = new ButtonControl();
            }
            
			// Base fields precede the button's own in the stream, so they must be consumed first.
			base.Read(reader, ref obj);
            
			ButtonControl	_object = (ButtonControl)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				// The three enums are stored as raw Int32 values; casting an int to an enum in C#
				// does not check that the value is defined.
				_object.Action = (Paris.System.Input.MenuAction)reader.ReadInt32();
				_object.Alignement = (Paris.Engine.Graphics.Renderer.Alignment)reader.ReadInt32();
				_object.Case = (Paris.Engine.Menu.TextCase)reader.ReadInt32();
				{
					float x = reader.ReadSingle();
					float y = reader.ReadSingle();
					_object.DropShadowOffset = new Vector2(x, y);
				}
				// Only the localisation ID string is stored; the LocID is rebuilt from it on load.
				_object.Text = new LocID(reader.ReadString());
				{
					// Each channel is one byte, so a colour takes four bytes in R, G, B, A order;
					// for example (255, 128, 0, 255) round-trips unchanged.
					int R = reader.ReadByte();
					int G = reader.ReadByte();
					int B = reader.ReadByte();
					int A = reader.ReadByte();
					_object.TextColor = new Color(R, G, B, A);
				}
				_object.TextFont = (Paris.Engine.Graphics.Font.FontID)BinaryContentManager.Singleton.Read(reader);
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

			ButtonControl	_object = (ButtonControl)obj;
        
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				writer.Write((Int32)_object.Action);
				writer.Write((Int32)_object.Alignement);
				writer.Write((Int32)_object.Case);
				writer.Write(_object.DropShadowOffset.X);
				writer.Write(_object.DropShadowOffset.Y);
				writer.Write(_object.Text.ID);
				// Color channels are bytes, so these overloads write one byte each, matching the
				// ReadByte calls in Read.
				writer.Write(_object.TextColor.R);
				writer.Write(_object.TextColor.G);
				writer.Write(_object.TextColor.B);
				writer.Write(_object.TextColor.A);
				BinaryContentManager.Singleton.Save(writer, _object.TextFont, null);
			}
        }

        public override List<string> GetDependencies(object obj)
        {
            List<String> deps = base.GetDependencies(obj);

            deps.Add(typeof(ButtonControlReadWriter).AssemblyQualifiedName);
			// The enum types this class stores as integers are listed alongside the read-writer
			// itself.
			deps.Add(typeof(Paris.System.Input.MenuAction).AssemblyQualifiedName);
			deps.Add(typeof(Paris.Engine.Graphics.Renderer.Alignment).AssemblyQualifiedName);
			deps.Add(typeof(Paris.Engine.Menu.TextCase).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
