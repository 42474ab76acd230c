/*
 * Serializes an InputDirectionAction by letting BaseInputActionReadWriter handle the inherited
 * members. The Actions string array then follows as an int length and that many length-prefixed
 * strings.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.System.Input;

namespace ParisSerializer
{
	public class InputDirectionActionReadWriter : BaseInputActionReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(InputDirectionAction).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return -1027926570;
			}
		}

		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new InputDirectionAction();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			InputDirectionAction _InputDirectionAction = (InputDirectionAction)obj;
			int _InputDirectionActionActionsCount = reader.ReadInt32();
			// The array is sized to exactly the stored count and replaces any array the object
			// had. A count of 0 yields an empty array, not null.
			_InputDirectionAction.Actions = new System.String[_InputDirectionActionActionsCount];
			for( int a = 0; a < _InputDirectionActionActionsCount; a++ )
            {
				// Each element is read in index order, matching the loop in Write.
				System.String _InputDirectionActionActionsItem = reader.ReadString(); 
				_InputDirectionAction.Actions[a] = _InputDirectionActionActionsItem;
			}
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			InputDirectionAction _InputDirectionAction = (InputDirectionAction)obj;
			// Write takes Actions.Length, so Actions must be non-null here.
			writer.Write(_InputDirectionAction.Actions.Length); 
			for( int a = 0; a < _InputDirectionAction.Actions.Length; a++ )
			{
				// Null elements are stored as "", so after reloading they are empty strings rather
				// than null.
				writer.Write(_InputDirectionAction.Actions[a] == null ? "" : _InputDirectionAction.Actions[a]); 
			}
		}

		/// <summary>
		/// Appends this read-writer's assembly-qualified name to the base list.
		/// </summary>
		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read InputDirectionAction Dependencies
			dependencies.Add(typeof(InputDirectionActionReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
