/*
 * Serializes a TickerControl's message spacing, speed, text colour and font after the
 * MenuObjectReadWriter fields. Read and Write share one order and handle these fields only when
 * ParisObject.SerializingScope is Engine or All.
 */
using System.Collections.Generic;
using System.Linq;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;


namespace ParisSerializer
{
	public class TickerControlReadWriter : ParisSerializer.MenuObjectReadWriter
	{

		public override string LinkedClass ()
		{
			return "Paris.Engine.Menu.Control.TickerControl";
		}
		
		public override int VERSION {
			get {
				return -278967462;
			}
		}
		
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.Menu.Control.TickerControl();
			base.Read (reader, ref obj);
			global::Paris.Engine.Menu.Control.TickerControl objAsType = (global::Paris.Engine.Menu.Control.TickerControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				// The offset between messages and the speed are four-byte floats, in that order.
				objAsType.OffsetBetweenMessages = reader.ReadSingle();
				objAsType.Speed = reader.ReadSingle();
				// The text colour is four bytes, R, G, B, A; for example, white at half alpha is
				// 255, 255, 255, 128.
				byte TextColorR = reader.ReadByte();
				byte TextColorG = reader.ReadByte();
				byte TextColorB = reader.ReadByte();
				byte TextColorA = reader.ReadByte();
				objAsType.TextColor = new global::Microsoft.Xna.Framework.Color((int)TextColorR, (int)TextColorG, (int)TextColorB, (int)TextColorA);
				// The font comes last and goes through the content manager, so its record closes
				// this control's block.
				objAsType.TextFont = (global::Paris.Engine.Graphics.Font.FontID)BinaryContentManager.Singleton.Read(reader);
			}
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.Menu.Control.TickerControl objAsType = (global::Paris.Engine.Menu.Control.TickerControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				// Writes the same four groups that Read expects: offset, speed, colour bytes,
				// font.
				writer.Write(objAsType.OffsetBetweenMessages);
				writer.Write(objAsType.Speed);
				writer.Write(objAsType.TextColor.R);
				writer.Write(objAsType.TextColor.G);
				writer.Write(objAsType.TextColor.B);
				writer.Write(objAsType.TextColor.A);
				BinaryContentManager.Singleton.Save(writer, objAsType.TextFont , null);
			}
		}

		/// <summary>
		/// Returns the base list with this read-writer's assembly-qualified name appended.
		/// </summary>
		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.Menu.Control.TickerControl objAsType = (global::Paris.Engine.Menu.Control.TickerControl)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(TickerControlReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public TickerControlReadWriter ()
			: base()
		{
		}
	}
}
