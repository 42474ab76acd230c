/*
 * Serializes a HeldInputAction to and from a binary stream. The InputActionReadWriter base handles
 * the inherited members first, and this class then adds its two delays. The stream carries no
 * field names, so Read and Write must keep the same field order.
 */
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.System.Input;

namespace ParisSerializer
{
	public class HeldInputActionReadWriter : InputActionReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(HeldInputAction).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return 795616723;
			}
		}

		/// <summary>
		/// Creates a HeldInputAction only when the caller passes none, so an existing object can be
		/// filled in place.
		/// </summary>
		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new HeldInputAction();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			HeldInputAction _HeldInputAction = (HeldInputAction)obj;
			// Two 4-byte floats follow the parent data, InitialDelay then RepeatDelay, in the same
			// order Write emits them.
			_HeldInputAction.InitialDelay = reader.ReadSingle(); 
			_HeldInputAction.RepeatDelay = reader.ReadSingle(); 
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			HeldInputAction _HeldInputAction = (HeldInputAction)obj;
			// If these two writes are swapped without also swapping the reads, the two delays come
			// back exchanged.
			writer.Write(_HeldInputAction.InitialDelay); 
			writer.Write(_HeldInputAction.RepeatDelay); 
		}

		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read HeldInputAction Dependencies
			dependencies.Add(typeof(HeldInputActionReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
