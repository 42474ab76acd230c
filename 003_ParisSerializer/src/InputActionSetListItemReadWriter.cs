/*
 * Serializes an InputActionSetListItem as the BinaryReadWriter base's data followed by its Path
 * string. Read consumes exactly what Write produces, in the same order.
 */
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.System.Input;

namespace ParisSerializer
{
	public class InputActionSetListItemReadWriter : BinaryReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(InputActionSetListItem).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return -1201980922;
			}
		}

		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			// A new item is made only when none is supplied; otherwise the given object is filled
			// in place.
			if( obj == null )
			{
				obj = new InputActionSetListItem();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			InputActionSetListItem _InputActionSetListItem = (InputActionSetListItem)obj;
			// Path is read as a length-prefixed string, which matches BinaryWriter.Write(string)
			// in Write.
			_InputActionSetListItem.Path = reader.ReadString(); 
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			InputActionSetListItem _InputActionSetListItem = (InputActionSetListItem)obj;
			// A null Path is stored as "", so it reads back as an empty string, not null.
			writer.Write(_InputActionSetListItem.Path == null ? "" : _InputActionSetListItem.Path); 
		}

		/// <summary>
		/// Extends the base dependency list with this read-writer's assembly-qualified name.
		/// </summary>
		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read InputActionSetListItem Dependencies
			dependencies.Add(typeof(InputActionSetListItemReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
