/*
 * Serializes a ColoredBoxControl, adding a fill colour and a rectangle to the MenuObjectReadWriter
 * format. Both directions handle the base fields first, then the colour, then the rectangle. The
 * extra fields are skipped unless ParisObject.SerializingScope is Engine or All.
 */
using System.Collections.Generic;
using System.Linq;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;


namespace ParisSerializer
{
	public class ColoredBoxControlReadWriter : ParisSerializer.MenuObjectReadWriter
	{

		public override string LinkedClass ()
		{
			return "Paris.Engine.Menu.Control.ColoredBoxControl";
		}
		
		public override int VERSION {
			get {
				return 777045996;
			}
		}
		
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.Menu.Control.ColoredBoxControl();
			base.Read (reader, ref obj);
			global::Paris.Engine.Menu.Control.ColoredBoxControl objAsType = (global::Paris.Engine.Menu.Control.ColoredBoxControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				// Colour bytes come in R, G, B, A order, one byte each, matching the four byte
				// writes in Write.
				byte ColorR = reader.ReadByte();
				byte ColorG = reader.ReadByte();
				byte ColorB = reader.ReadByte();
				byte ColorA = reader.ReadByte();
				objAsType.Color = new global::Microsoft.Xna.Framework.Color((int)ColorR, (int)ColorG, (int)ColorB, (int)ColorA);
				// The rectangle is four Int32 values: X, Y, Width, Height. A box at (10, 20) sized
				// 100 by 50 is stored as 10, 20, 100, 50, which is sixteen bytes in all.
				int DimensionsX = reader.ReadInt32();
				int DimensionsY = reader.ReadInt32();
				int DimensionsWidth = reader.ReadInt32();
				int DimensionsHeight = reader.ReadInt32();
				objAsType.Dimensions = new global::Microsoft.Xna.Framework.Rectangle(DimensionsX, DimensionsY, DimensionsWidth, DimensionsHeight);
			}
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.Menu.Control.ColoredBoxControl objAsType = (global::Paris.Engine.Menu.Control.ColoredBoxControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				// Together, the colour and rectangle take 4 + 16 = 20 bytes after the base fields.
				writer.Write(objAsType.Color.R);
				writer.Write(objAsType.Color.G);
				writer.Write(objAsType.Color.B);
				writer.Write(objAsType.Color.A);
				writer.Write(objAsType.Dimensions.X);
				writer.Write(objAsType.Dimensions.Y);
				writer.Write(objAsType.Dimensions.Width);
				writer.Write(objAsType.Dimensions.Height);
			}
		}

		/// <summary>
		/// Adds this read-writer's assembly-qualified name after the base list.
		/// </summary>
		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.Menu.Control.ColoredBoxControl objAsType = (global::Paris.Engine.Menu.Control.ColoredBoxControl)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(ColoredBoxControlReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public ColoredBoxControlReadWriter ()
			: base()
		{
		}
	}
}
