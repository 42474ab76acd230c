/*
 * Serializes a BorderedGroupControl by extending the GroupControl format with a border colour and
 * four border widths. On both paths the base fields are handled first. The border fields then
 * follow in a fixed order that Read and Write must share, and only when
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
	public class BorderedGroupControlReadWriter : ParisSerializer.GroupControlReadWriter
	{

		public override string LinkedClass ()
		{
			return "Paris.Engine.Menu.Control.BorderedGroupControl";
		}
		
		public override int VERSION {
			get {
				return -1268458780;
			}
		}
		
		/// <summary>
		/// Creating the instance before base.Read lets every level of the hierarchy fill the same
		/// object.
		/// </summary>
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.Menu.Control.BorderedGroupControl();
			base.Read (reader, ref obj);
			global::Paris.Engine.Menu.Control.BorderedGroupControl objAsType = (global::Paris.Engine.Menu.Control.BorderedGroupControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				// The order here is bottom, colour, left, right, top, matching Write; reordering
				// either side without the other shifts every later value.
				objAsType.BorderBottom = reader.ReadInt32();
				// The colour is four bytes, R then G then B then A, rebuilt through the int Color
				// constructor.
				byte BorderColorR = reader.ReadByte();
				byte BorderColorG = reader.ReadByte();
				byte BorderColorB = reader.ReadByte();
				byte BorderColorA = reader.ReadByte();
				objAsType.BorderColor = new global::Microsoft.Xna.Framework.Color((int)BorderColorR, (int)BorderColorG, (int)BorderColorB, (int)BorderColorA);
				objAsType.BorderLeft = reader.ReadInt32();
				objAsType.BorderRight = reader.ReadInt32();
				objAsType.BorderTop = reader.ReadInt32();
			}
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.Menu.Control.BorderedGroupControl objAsType = (global::Paris.Engine.Menu.Control.BorderedGroupControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				// The whole block is 20 bytes: four Int32 widths of four bytes each plus the four
				// colour bytes.
				writer.Write(objAsType.BorderBottom);
				writer.Write(objAsType.BorderColor.R);
				writer.Write(objAsType.BorderColor.G);
				writer.Write(objAsType.BorderColor.B);
				writer.Write(objAsType.BorderColor.A);
				writer.Write(objAsType.BorderLeft);
				writer.Write(objAsType.BorderRight);
				writer.Write(objAsType.BorderTop);
			}
		}

		/// <summary>
		/// Appends this class's name after the names collected by GroupControlReadWriter and its
		/// bases.
		/// </summary>
		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.Menu.Control.BorderedGroupControl objAsType = (global::Paris.Engine.Menu.Control.BorderedGroupControl)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(BorderedGroupControlReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public BorderedGroupControlReadWriter ()
			: base()
		{
		}
	}
}
