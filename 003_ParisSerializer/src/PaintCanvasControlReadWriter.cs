/*
 * Serializes a PaintCanvasControl: canvas size and pixel scale, three colours, a grid line size
 * and three sound IDs, all appended after the MenuObjectReadWriter fields. Read and Write walk
 * these fields in the same order, which is alphabetical by property name, and both skip them
 * unless ParisObject.SerializingScope is Engine or All. Plain values go straight through
 * BinaryReader and BinaryWriter, while sound IDs go through BinaryContentManager.Singleton. The
 * stream therefore interleaves fixed-size values with whatever the content manager writes for each
 * sound.
 */
using System.Collections.Generic;
using System.Linq;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;


namespace ParisSerializer
{
	public class PaintCanvasControlReadWriter : ParisSerializer.MenuObjectReadWriter
	{

		public override string LinkedClass ()
		{
			return "Paris.Engine.Menu.Control.PaintCanvasControl";
		}
		
		public override int VERSION {
			get {
				return -1573862375;
			}
		}
		
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.Menu.Control.PaintCanvasControl();
			base.Read (reader, ref obj);
			global::Paris.Engine.Menu.Control.PaintCanvasControl objAsType = (global::Paris.Engine.Menu.Control.PaintCanvasControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				// Height is read before width because the fields follow name order; swapping the
				// two here without changing Write would exchange the dimensions.
				objAsType.CanvasHeight = reader.ReadInt32();
				objAsType.CanvasPixelScale = reader.ReadInt32();
				objAsType.CanvasWidth = reader.ReadInt32();
				// Each colour is four bytes, R, G, B, A, so the three colours take twelve bytes in
				// total.
				byte ClearCellColorR = reader.ReadByte();
				byte ClearCellColorG = reader.ReadByte();
				byte ClearCellColorB = reader.ReadByte();
				byte ClearCellColorA = reader.ReadByte();
				objAsType.ClearCellColor = new global::Microsoft.Xna.Framework.Color((int)ClearCellColorR, (int)ClearCellColorG, (int)ClearCellColorB, (int)ClearCellColorA);
				byte CursorColorR = reader.ReadByte();
				byte CursorColorG = reader.ReadByte();
				byte CursorColorB = reader.ReadByte();
				byte CursorColorA = reader.ReadByte();
				objAsType.CursorColor = new global::Microsoft.Xna.Framework.Color((int)CursorColorR, (int)CursorColorG, (int)CursorColorB, (int)CursorColorA);
				// The erase sound sits between the cursor and grid colours, so its content-manager
				// record must be consumed before the grid colour bytes.
				objAsType.EraseSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
				byte GridColorR = reader.ReadByte();
				byte GridColorG = reader.ReadByte();
				byte GridColorB = reader.ReadByte();
				byte GridColorA = reader.ReadByte();
				objAsType.GridColor = new global::Microsoft.Xna.Framework.Color((int)GridColorR, (int)GridColorG, (int)GridColorB, (int)GridColorA);
				// GridLineSize is a four-byte Int32.
				objAsType.GridLineSize = reader.ReadInt32();
				// The move sound is read before the paint sound, matching the two Save calls at
				// the end of Write.
				objAsType.MoveSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
				objAsType.PaintSound = (global::Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
			}
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.Menu.Control.PaintCanvasControl objAsType = (global::Paris.Engine.Menu.Control.PaintCanvasControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				writer.Write(objAsType.CanvasHeight);
				writer.Write(objAsType.CanvasPixelScale);
				writer.Write(objAsType.CanvasWidth);
				writer.Write(objAsType.ClearCellColor.R);
				writer.Write(objAsType.ClearCellColor.G);
				writer.Write(objAsType.ClearCellColor.B);
				writer.Write(objAsType.ClearCellColor.A);
				writer.Write(objAsType.CursorColor.R);
				writer.Write(objAsType.CursorColor.G);
				writer.Write(objAsType.CursorColor.B);
				writer.Write(objAsType.CursorColor.A);
				// Sound IDs are saved with a null third argument, the same form every
				// content-manager save in these read-writers uses.
				BinaryContentManager.Singleton.Save(writer, objAsType.EraseSound , null);
				writer.Write(objAsType.GridColor.R);
				writer.Write(objAsType.GridColor.G);
				writer.Write(objAsType.GridColor.B);
				writer.Write(objAsType.GridColor.A);
				writer.Write(objAsType.GridLineSize);
				BinaryContentManager.Singleton.Save(writer, objAsType.MoveSound , null);
				BinaryContentManager.Singleton.Save(writer, objAsType.PaintSound , null);
			}
		}

		/// <summary>
		/// Appends this read-writer's name after the MenuObject dependencies.
		/// </summary>
		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.Menu.Control.PaintCanvasControl objAsType = (global::Paris.Engine.Menu.Control.PaintCanvasControl)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(PaintCanvasControlReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public PaintCanvasControlReadWriter ()
			: base()
		{
		}
	}
}
