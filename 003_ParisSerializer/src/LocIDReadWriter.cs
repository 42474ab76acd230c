/*
 * Reads and writes a LocID after the CollectionIDReadWriter base's data, storing its ID as one
 * length-prefixed string.
 */
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.System;
using Paris.Engine.System.Localisation;

namespace ParisSerializer
{
	public class LocIDReadWriter : CollectionIDReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(LocID).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return -2111924903;
			}
		}

		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new LocID();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			LocID _LocID = (LocID)obj;
		// A fresh LocID is built from the stored string.
		_LocID = new LocID(reader.ReadString());
		// Assigning through the ref parameter hands this new instance back to the caller instead
		// of the one base.Read filled.
		obj = _LocID;
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			LocID _LocID = (LocID)obj;
		// The ID string is the only data written after the base, matching the single ReadString in
		// Read.
		writer.Write(_LocID.ID); 
		}

		public override List<string> GetDependencies(object obj)
		{
			LocID _LocID = (LocID)obj;

			List<string> dependencies = base.GetDependencies(obj);			
			//Read LocID Dependencies
			dependencies.Add(typeof(LocIDReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
