/*
 * Serializes a DialogControl's layout, text styling and text sound into a binary stream, after the
 * MenuObjectReadWriter fields. Both directions run only in Common or Content scope and walk the
 * same nineteen properties in one order. That order is the only thing tying a written byte to its
 * property on load. Vectors are pairs of floats, colours four bytes and enums Int32, while paths
 * are plain strings with null turned into empty text. The font and sound IDs are delegated to
 * BinaryContentManager.Singleton.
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
    public class DialogControlReadWriter
		: MenuObjectReadWriter
    {
        public override string LinkedClass()
        {
            return "Paris.Engine.Menu.Control.DialogControl";
        }
        public override int VERSION
        {
            get { return -517748683; }
        }

		public override void Read(BinaryReader reader, ref object obj)
        {	
            if (obj == null)
            {
                obj = new DialogControl();
            }
            
			// The dialog's own fields follow the base fields, so the base must read first.
			base.Read(reader, ref obj);
            
			DialogControl	_object = (DialogControl)obj;

            // Scope check shared with Write; outside Common and Content, the stream holds only
            // base fields for this object.
            if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				{
					// Vector2 values come back as two 4-byte floats, X before Y, so BoxSize takes
					// 8 bytes.
					float x = reader.ReadSingle();
					float y = reader.ReadSingle();
					_object.BoxSize = new Vector2(x, y);
				}
				// A path that was null when saved loads as "", not null.
				_object.BoxTexturePath = reader.ReadString();
				_object.Case = (Paris.Engine.Menu.TextCase)reader.ReadInt32();
				_object.CenterText = reader.ReadBoolean();
				_object.CenterTextVertical = reader.ReadBoolean();
				{
					// The drop shadow colour is rebuilt from four single bytes, so each int local
					// stays within 0 to 255 before reaching the Color constructor.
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
				_object.IsInteractive = reader.ReadBoolean();
				{
					float x = reader.ReadSingle();
					float y = reader.ReadSingle();
					_object.LineOffset = new Vector2(x, y);
				}
				_object.MoreArrowPath = reader.ReadString();
				{
					float x = reader.ReadSingle();
					float y = reader.ReadSingle();
					_object.MoreArrowPos = new Vector2(x, y);
				}
				{
					float x = reader.ReadSingle();
					float y = reader.ReadSingle();
					_object.Offset = new Vector2(x, y);
				}
				// Text is restored from its stored ID string only.
				_object.Text = new LocID(reader.ReadString());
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
				// The sound ID is read through the content manager and cast, in the same slot
				// where Write saved it.
				_object.TextSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
				_object.TextSoundEnabled = reader.ReadBoolean();
				_object.TextSpeed = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
			base.Write(writer, obj, writeType);

			DialogControl	_object = (DialogControl)obj;
        
			if (ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Common 
                || ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Content)
            {
				writer.Write(_object.BoxSize.X);
				writer.Write(_object.BoxSize.Y);
				// BinaryWriter rejects null strings, so a missing texture path is written as empty
				// text.
				writer.Write(_object.BoxTexturePath != null ? _object.BoxTexturePath : "");
				writer.Write((Int32)_object.Case);
				writer.Write(_object.CenterText);
				writer.Write(_object.CenterTextVertical);
				writer.Write(_object.DropShadowColor.R);
				writer.Write(_object.DropShadowColor.G);
				writer.Write(_object.DropShadowColor.B);
				writer.Write(_object.DropShadowColor.A);
				writer.Write(_object.DropShadowOffset.X);
				writer.Write(_object.DropShadowOffset.Y);
				writer.Write(_object.IsInteractive);
				writer.Write(_object.LineOffset.X);
				writer.Write(_object.LineOffset.Y);
				writer.Write(_object.MoreArrowPath != null ? _object.MoreArrowPath : "");
				writer.Write(_object.MoreArrowPos.X);
				writer.Write(_object.MoreArrowPos.Y);
				writer.Write(_object.Offset.X);
				writer.Write(_object.Offset.Y);
				writer.Write(_object.Text.ID);
				writer.Write(_object.TextColor.R);
				writer.Write(_object.TextColor.G);
				writer.Write(_object.TextColor.B);
				writer.Write(_object.TextColor.A);
				BinaryContentManager.Singleton.Save(writer, _object.TextFont, null);
				writer.Write(_object.TextOffset.X);
				writer.Write(_object.TextOffset.Y);
				// Sound is saved between TextOffset and TextSoundEnabled; moving it here would
				// require the same move in Read.
				BinaryContentManager.Singleton.Save(writer, _object.TextSound, null);
				writer.Write(_object.TextSoundEnabled);
				writer.Write(_object.TextSpeed);
			}
        }

        public override List<string> GetDependencies(object obj)
        {
            List<String> deps = base.GetDependencies(obj);

            deps.Add(typeof(DialogControlReadWriter).AssemblyQualifiedName);
			// Case is the only enum stored as an integer here, so it is the one extra type listed.
			deps.Add(typeof(Paris.Engine.Menu.TextCase).AssemblyQualifiedName);
            
            return deps;
        }
    }
}
