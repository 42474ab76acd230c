/*
 * Serializes a CollectionID as a single string after whatever the base BinaryReadWriter writes.
 * BinaryWriter prefixes the string with its length, and ReadString consumes that same prefix on
 * the way back.
 */
using System.Collections.Generic;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;


namespace ParisSerializer
{
	public class CollectionIDReadWriter : Paris.Engine.BinaryReadWriter
	{

		public override string LinkedClass ()
		{
			return "Paris.Engine.System.CollectionID";
		}
		
		public override int VERSION {
			get {
				return -1345427714;
			}
		}
		
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.System.CollectionID();
			base.Read (reader, ref obj);
			global::Paris.Engine.System.CollectionID objAsType = (global::Paris.Engine.System.CollectionID)obj;
			
			objAsType.ID = reader.ReadString();
		
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.System.CollectionID objAsType = (global::Paris.Engine.System.CollectionID)obj;
			
			// A null ID is written as an empty string, so a round trip turns null into empty.
			writer.Write(objAsType.ID==null ? "" : objAsType.ID);
		}

		/// <summary>
		/// Returns the base dependency list with this read-writer's assembly-qualified name added
		/// at the end.
		/// </summary>
		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.System.CollectionID objAsType = 
				(global::Paris.Engine.System.CollectionID)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(CollectionIDReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public CollectionIDReadWriter ()
			: base()
		{
		}
	}
}
