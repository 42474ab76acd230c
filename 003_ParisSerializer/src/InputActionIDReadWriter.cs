/*
 * Round-trips an InputActionID through binary. CollectionIDReadWriter writes and reads the
 * inherited part, and the ID then follows as one length-prefixed string.
 */
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.System;
using Paris.System.Input;

namespace ParisSerializer
{
	public class InputActionIDReadWriter : CollectionIDReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(InputActionID).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return -1345427714;
			}
		}

		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new InputActionID();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			InputActionID _InputActionID = (InputActionID)obj;
			// The string read here is the last item for this object, matching the single write in
			// Write.
			_InputActionID.ID = reader.ReadString(); 
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			InputActionID _InputActionID = (InputActionID)obj;
			// A null ID is written as an empty string, so after a round trip the ID comes back as
			// "" rather than null.
			writer.Write(_InputActionID.ID == null ? "" : _InputActionID.ID); 
		}

		/// <summary>
		/// Returns the base class's dependency list with this read-writer's assembly-qualified name
		/// appended.
		/// </summary>
		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read InputActionID Dependencies
			dependencies.Add(typeof(InputActionIDReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
