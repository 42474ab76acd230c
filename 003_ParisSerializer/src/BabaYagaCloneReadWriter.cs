/*
 * Serializes a BabaYagaClone by deferring entirely to EnemyReadWriter. Read creates the instance
 * if it is null and lets the base fill it, and Write forwards to the base. No bytes beyond the
 * base layout are read or written. GetDependencies appends this class's assembly-qualified name.
 */
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Game.Actor;
using Paris.Engine.Audio;
using System.IO;
using System.Collections.Generic;

namespace ParisSerializer
{
	public class BabaYagaCloneReadWriter : EnemyReadWriter
	{
		public override string LinkedClass() { return typeof (BabaYagaClone).ToString(); }
		public override int VERSION { get { return -201865138; } }

		public override void Read(BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				obj = new BabaYagaClone();
			}
	
			base.Read(reader, ref obj);

			BabaYagaClone o = (BabaYagaClone)obj;

		}
		public override void Write(BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);

			BabaYagaClone o = (BabaYagaClone)obj;

		}

		public override List<string> GetDependencies(object obj)
		{
			List<string> list = base.GetDependencies(obj);

			list.Add(typeof(BabaYagaCloneReadWriter).AssemblyQualifiedName);

			return list;

		}
	}
}
