/*
 * Loads and saves a FloatTextControl in binary after its MenuObjectReadWriter base fields, only in
 * Common or Content scope. It keeps two text sources stored one after the other: a localisation ID
 * and a plain format string. It also stores three colours of four bytes each, two Vector2 values,
 * a float scale and two enums as Int32. The font goes through BinaryContentManager.Singleton, and
 * GetDependencies lists the two enum types alongside this class.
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
    public class FloatTextControlReadWriter
		: MenuObjectReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Menu.Control.FloatTextControl";
        }
        public override int VERSION
        {
            get { return -1046700848; }
        }

		public override void Read(BinaryReader reader, ref object obj)
        {	
            if (obj == null)
            {
                obj = new FloatTextControl();
            }
            
			// Base fields are stored ahead of this control's, so they are read first.
			base.Read(reader, ref obj);
            
			FloatTextControl	_object = (FloatTextControl)obj;

            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				// Case is stored as a 4-byte Int32 and cast back without range checking.
				_object.Case = (Paris.Engine.Menu.TextCase)reader.ReadInt32();
				{
					// Four single bytes, R then G then B then A, make up each colour; the same
					// pattern repeats for the outline and text colours below.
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
				// FormatLocID and FormatString are separate strings read back to back; the first
				// becomes a LocID, while the second stays plain text and is empty if it was null
				// when saved.
				_object.FormatLocID = new LocID(reader.ReadString());
				_object.FormatString = reader.ReadString();
				{
					int R = reader.ReadByte();
					int G = reader.ReadByte();
					int B = reader.ReadByte();
					int A = reader.ReadByte();
					_object.OutlineColor = new Color(R, G, B, A);
				}
				// Scale is a single 4-byte float, placed between the outline colour and the
				// alignment enum.
				_object.Scale = reader.ReadSingle();
				_object.TextAlignement = (Paris.Engine.Graphics.Renderer.Alignment)reader.ReadInt32();
				{
					int R = reader.ReadByte();
					int G = reader.ReadByte();
					int B = reader.ReadByte();
					int A = reader.ReadByte();
					_object.TextColor = new Color(R, G, B, A);
				}
				_object.TextFont = (Paris.Engine.Graphics.Font.FontID)BinaryContentManager.Singleton.Read(reader);
				{
					float x = reader.ReadSingle();
					float y = reader.ReadSingle();
					_object.TextOffset = new Vector2(x, y);
				}
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

			FloatTextControl	_object = (FloatTextControl)obj;
        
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
				// Only the ID string of the LocID is written, matching the LocID constructor call
				// in Read.
				writer.Write(_object.FormatLocID.ID);
				// A null format string is written as empty text because BinaryWriter rejects null.
				writer.Write(_object.FormatString != null ? _object.FormatString : "");
				writer.Write(_object.OutlineColor.R);
				writer.Write(_object.OutlineColor.G);
				writer.Write(_object.OutlineColor.B);
				writer.Write(_object.OutlineColor.A);
				writer.Write(_object.Scale);
				writer.Write((Int32)_object.TextAlignement);
				writer.Write(_object.TextColor.R);
				writer.Write(_object.TextColor.G);
				writer.Write(_object.TextColor.B);
				writer.Write(_object.TextColor.A);
				// The font is written between the text colour and the text offset, the slot Read
				// expects.
				BinaryContentManager.Singleton.Save(writer, _object.TextFont, null);
				writer.Write(_object.TextOffset.X);
				writer.Write(_object.TextOffset.Y);
			}
        }

        public override List<string> GetDependencies(object obj)
        {
            List<String> deps = base.GetDependencies(obj);

            deps.Add(typeof(FloatTextControlReadWriter).AssemblyQualifiedName);
			// Both enums this class stores as integers are listed with the read-writer.
			deps.Add(typeof(Paris.Engine.Menu.TextCase).AssemblyQualifiedName);
			deps.Add(typeof(Paris.Engine.Graphics.Renderer.Alignment).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
