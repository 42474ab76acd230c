/*
 * Serializes a TextEditControl after the MenuObjectReadWriter fields: sounds for adding, deleting
 * and moving, cursor offset and size, a character limit, the text font and colour, and a watermark
 * with its colour. Read and Write share one field order and touch these fields only when
 * ParisObject.SerializingScope is Engine or All. The sound and font IDs go through
 * BinaryContentManager.Singleton, while vectors, colours and the watermark text are split into
 * primitive values.
 */
using System.Collections.Generic;
using System.Linq;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;


namespace ParisSerializer
{
	public class TextEditControlReadWriter : ParisSerializer.MenuObjectReadWriter
	{

		public override string LinkedClass ()
		{
			return "Paris.Engine.Menu.Control.TextEditControl";
		}
		
		public override int VERSION {
			get {
				return 348521153;
			}
		}
		
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.Menu.Control.TextEditControl();
			base.Read (reader, ref obj);
			global::Paris.Engine.Menu.Control.TextEditControl objAsType = (global::Paris.Engine.Menu.Control.TextEditControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				objAsType.AddSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
				objAsType.AllowSpaces = reader.ReadBoolean();
				// Each Vector2 is stored as two four-byte floats, X then Y, so the offset and size
				// take sixteen bytes together.
				float CursorOffsetX = reader.ReadSingle();
				float CursorOffsetY = reader.ReadSingle();
				objAsType.CursorOffset = new global::Microsoft.Xna.Framework.Vector2(CursorOffsetX, CursorOffsetY);
				float CursorSizeX = reader.ReadSingle();
				float CursorSizeY = reader.ReadSingle();
				objAsType.CursorSize = new global::Microsoft.Xna.Framework.Vector2(CursorSizeX, CursorSizeY);
				objAsType.DeleteSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
				// MaxCharacters is a single Int32, stored between the delete and move sounds.
				objAsType.MaxCharacters = reader.ReadInt32();
				objAsType.MoveSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
				byte TextColorR = reader.ReadByte();
				byte TextColorG = reader.ReadByte();
				byte TextColorB = reader.ReadByte();
				byte TextColorA = reader.ReadByte();
				objAsType.TextColor = new global::Microsoft.Xna.Framework.Color((int)TextColorR, (int)TextColorG, (int)TextColorB, (int)TextColorA);
				// The font ID is read through the content manager, mirroring the Save call in
				// Write.
				objAsType.TextFont = (global::Paris.Engine.Graphics.Font.FontID)BinaryContentManager.Singleton.Read(reader);
				// The watermark is rebuilt by passing the stored string to the LocID constructor.
				// Write stores the ID of the watermark cast to CollectionID, so the two sides must
				// stay matched.
				objAsType.Watermark = new global::Paris.Engine.System.Localisation.LocID(reader.ReadString());
				// The watermark colour is the last four bytes of this block, in R, G, B, A order.
				byte WatermarkColorR = reader.ReadByte();
				byte WatermarkColorG = reader.ReadByte();
				byte WatermarkColorB = reader.ReadByte();
				byte WatermarkColorA = reader.ReadByte();
				objAsType.WatermarkColor = new global::Microsoft.Xna.Framework.Color((int)WatermarkColorR, (int)WatermarkColorG, (int)WatermarkColorB, (int)WatermarkColorA);
			}
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.Menu.Control.TextEditControl objAsType = (global::Paris.Engine.Menu.Control.TextEditControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				BinaryContentManager.Singleton.Save(writer, objAsType.AddSound , null);
				writer.Write(objAsType.AllowSpaces);
				// Vector components are written as floats, X before Y, with the offset before the
				// size.
				writer.Write(objAsType.CursorOffset.X);
				writer.Write(objAsType.CursorOffset.Y);
				writer.Write(objAsType.CursorSize.X);
				writer.Write(objAsType.CursorSize.Y);
				BinaryContentManager.Singleton.Save(writer, objAsType.DeleteSound , null);
				writer.Write(objAsType.MaxCharacters);
				BinaryContentManager.Singleton.Save(writer, objAsType.MoveSound , null);
				writer.Write(objAsType.TextColor.R);
				writer.Write(objAsType.TextColor.G);
				writer.Write(objAsType.TextColor.B);
				writer.Write(objAsType.TextColor.A);
				BinaryContentManager.Singleton.Save(writer, objAsType.TextFont , null);
				// Only the watermark's ID string is stored, using BinaryWriter's length-prefixed
				// string format.
				writer.Write(((global::Paris.Engine.System.CollectionID)objAsType.Watermark).ID);
				writer.Write(objAsType.WatermarkColor.R);
				writer.Write(objAsType.WatermarkColor.G);
				writer.Write(objAsType.WatermarkColor.B);
				writer.Write(objAsType.WatermarkColor.A);
			}
		}

		/// <summary>
		/// Appends this class's name after the MenuObject dependencies.
		/// </summary>
		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.Menu.Control.TextEditControl objAsType = (global::Paris.Engine.Menu.Control.TextEditControl)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(TextEditControlReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public TextEditControlReadWriter ()
			: base()
		{
		}
	}
}
