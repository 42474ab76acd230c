/*
 * Serializes an InputDirectionActionID entirely through CollectionIDReadWriter. Read and Write
 * call the base and add no bytes of their own, so the stream holds only what the base writes.
 */
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.System;
using Paris.System.Input;

namespace ParisSerializer
{
	public class InputDirectionActionIDReadWriter : CollectionIDReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(InputDirectionActionID).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return 102179134;
			}
		}

		/// <summary>
		/// A new InputDirectionActionID is created only when none is supplied, giving base.Read an
		/// instance of the right type to fill.
		/// </summary>
		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new InputDirectionActionID();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			InputDirectionActionID _InputDirectionActionID = (InputDirectionActionID)obj;
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			InputDirectionActionID _InputDirectionActionID = (InputDirectionActionID)obj;
		}

		/// <summary>
		/// Returns the base dependency list plus this read-writer's assembly-qualified name.
		/// </summary>
		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read InputDirectionActionID Dependencies
			dependencies.Add(typeof(InputDirectionActionIDReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
