/*
 * Serializes the cheat manager's two font settings on top of the GameMenuReadWriter format. Unlike
 * the menu controls, these two values are read and written whatever ParisObject.SerializingScope
 * holds.
 */
using System.Collections.Generic;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;

namespace ParisSerializer
{
	public class CheatManagerReadWriter : GameMenuReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.CheatManager";
		}
		public override int VERSION
		{
			get
			{
				return -2116256847;
			}
		}

		public override void Read(BinaryReader reader, ref object obj)
		{
			if(obj == null)
				obj = new global::Paris.CheatManager();

			// The base fields are read first, so the two font values must follow them in the
			// stream, which is also where Write places them.
			base.Read(reader, ref obj);
			global::Paris.CheatManager objAsType = (global::Paris.CheatManager)obj;

			// Each font is stored as a plain Int32, with the heading font before the main font.
			objAsType.CheatMenuHeadingFont=reader.ReadInt32();
			objAsType.CheatMenuMainFont=reader.ReadInt32();
		}

		public override void Write(BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			global::Paris.CheatManager objAsType = (global::Paris.CheatManager)obj;

			writer.Write(objAsType.CheatMenuHeadingFont);
			writer.Write(objAsType.CheatMenuMainFont);
		}

		public override List<string> GetDependencies(object obj)
		{
			List<string> ret = base.GetDependencies(obj);
			
			ret.Add(typeof(CheatManagerReadWriter).AssemblyQualifiedName);
			return ret;
		}
		
		public CheatManagerReadWriter()
			: base()
		{
		}
	}
}
