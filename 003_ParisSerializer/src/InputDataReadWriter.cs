/*
 * Serializes InputData as a fixed sequence of scalar fields after the BinaryReadWriter base's
 * data. Each enum is stored as its Int32 value, Deadzone as a float and SwapAandB as one boolean
 * byte. The record is the same length for every InputData. Read and Write list the fields in the
 * same order, which is the only thing that ties each value to its field.
 */
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.System.Input;

namespace ParisSerializer
{
	public class InputDataReadWriter : BinaryReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(InputData).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return 47572377;
			}
		}

		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new InputData();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			InputData _InputData = (InputData)obj;
			// Enums are cast back from raw ints, so renumbering an enum's members changes what
			// previously written data reads back as.
			_InputData.ComboGroupIndex = (InputData.ComboGroup)reader.ReadInt32(); 
			_InputData.Deadzone = reader.ReadSingle(); 
			_InputData.DefaultAxisLeftJoycon = (InputData.GamepadAxis)reader.ReadInt32(); 
			_InputData.DefaultAxisRightJoycon = (InputData.GamepadAxis)reader.ReadInt32(); 
			_InputData.DefaultButtonLeftJoycon = (InputData.GamepadButton)reader.ReadInt32(); 
			_InputData.DefaultButtonRightJoycon = (InputData.GamepadButton)reader.ReadInt32(); 
			_InputData.DeviceIndex = (InputData.Device)reader.ReadInt32(); 
			_InputData.InputID = reader.ReadInt32(); 
			_InputData.Source = (InputSource)reader.ReadInt32(); 
			// After the parent data, nine 4-byte values (36 bytes) plus this one boolean byte make
			// a 37-byte record.
			_InputData.SwapAandB = reader.ReadBoolean(); 
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			InputData _InputData = (InputData)obj;
			 // This order must mirror Read exactly. Inserting or moving a field on one side only
			 // shifts every later value.
			 writer.Write((int)_InputData.ComboGroupIndex); 
			writer.Write(_InputData.Deadzone); 
			 writer.Write((int)_InputData.DefaultAxisLeftJoycon); 
			 writer.Write((int)_InputData.DefaultAxisRightJoycon); 
			 writer.Write((int)_InputData.DefaultButtonLeftJoycon); 
			 writer.Write((int)_InputData.DefaultButtonRightJoycon); 
			 writer.Write((int)_InputData.DeviceIndex); 
			writer.Write(_InputData.InputID); 
			 writer.Write((int)_InputData.Source); 
			writer.Write(_InputData.SwapAandB); 
		}

		/// <summary>
		/// Besides this read-writer's own name, this adds the assembly-qualified names of the five
		/// enum types whose values are stored as ints.
		/// </summary>
		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read InputData Dependencies
			dependencies.Add(typeof(InputDataReadWriter).AssemblyQualifiedName);	
			dependencies.Add(typeof(InputData.ComboGroup).AssemblyQualifiedName);
			dependencies.Add(typeof(InputData.GamepadAxis).AssemblyQualifiedName);
			dependencies.Add(typeof(InputData.GamepadButton).AssemblyQualifiedName);
			dependencies.Add(typeof(InputData.Device).AssemblyQualifiedName);
			dependencies.Add(typeof(InputSource).AssemblyQualifiedName);//enum field
			return dependencies;
		}
	}
}
