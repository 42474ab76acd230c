/*
 * Stores a Range as two floats after the BinaryReadWriter base's data. The using alias pins the
 * name Range to Paris.Engine.Types.Range, so it cannot clash with any other Range the imported
 * namespaces bring in.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.Types;
using Range = Paris.Engine.Types.Range;

namespace ParisSerializer
{
	public class RangeReadWriter : BinaryReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(Range).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return -2092389629;
			}
		}

		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new Range();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			Range _Range = (Range)obj;
			// Max is read before Min, matching Write. For example, the range 1 to 5 is stored as
			// 5.0f then 1.0f.
			_Range.Max = reader.ReadSingle(); 
			_Range.Min = reader.ReadSingle(); 
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			Range _Range = (Range)obj;
			// If only one side's order changes, the bounds come back swapped on reload.
			writer.Write(_Range.Max); 
			writer.Write(_Range.Min); 
		}

		/// <summary>
		/// Extends the base dependency list with this read-writer's assembly-qualified name.
		/// </summary>
		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read Range Dependencies
			dependencies.Add(typeof(RangeReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
