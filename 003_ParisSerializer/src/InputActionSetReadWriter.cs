/*
 * Serializes an InputActionSet in three sections after the BinaryReadWriter base's data. The first
 * is the JsonActions list and the second is the JsonDirectionActions list; each is written as an
 * int count plus elements saved through BinaryContentManager. The third is the Name string. Read
 * walks the same sections in the same order, and each count tells it where one list ends and the
 * next section begins.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.System.Input;

namespace ParisSerializer
{
	public class InputActionSetReadWriter : BinaryReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(InputActionSet).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return 1700791109;
			}
		}

		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new InputActionSet();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			InputActionSet _InputActionSet = (InputActionSet)obj;
			// Elements are appended to JsonActions, so a reused object keeps any actions it
			// already held.
			int _InputActionSetJsonActionsCount = reader.ReadInt32();
			for (int a = 0; a < _InputActionSetJsonActionsCount; a++)
			{
				InputAction _InputActionSetJsonActionsItem;
				// The cast to InputAction throws if the manager returns a different type at this
				// position.
				_InputActionSetJsonActionsItem = (InputAction)Paris.Engine.BinaryContentManager.Singleton.Read(reader); 
				_InputActionSet.JsonActions.Add(_InputActionSetJsonActionsItem);
			}
			// This second count is only reached after every JsonActions element has been consumed.
			// Misreading one element shifts everything that follows.
			int _InputActionSetJsonDirectionActionsCount = reader.ReadInt32();
			for (int a = 0; a < _InputActionSetJsonDirectionActionsCount; a++)
			{
				InputDirectionAction _InputActionSetJsonDirectionActionsItem;
				_InputActionSetJsonDirectionActionsItem = (InputDirectionAction)Paris.Engine.BinaryContentManager.Singleton.Read(reader); 
				_InputActionSet.JsonDirectionActions.Add(_InputActionSetJsonDirectionActionsItem);
			}
			// Name is the last item of an InputActionSet, after both lists.
			_InputActionSet.Name = reader.ReadString(); 
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			InputActionSet _InputActionSet = (InputActionSet)obj;
			// For example, a set with two actions, one direction action and the Name "Menu" is
			// written as int 2, two saved actions, int 1, one saved direction action, and then the
			// length-prefixed "Menu".
			writer.Write(_InputActionSet.JsonActions.Count); 
			for (int a = 0; a < _InputActionSet.JsonActions.Count; a++)
			{
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, _InputActionSet.JsonActions[a]); 
			}
			writer.Write(_InputActionSet.JsonDirectionActions.Count); 
			for (int a = 0; a < _InputActionSet.JsonDirectionActions.Count; a++)
			{
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, _InputActionSet.JsonDirectionActions[a]); 
			}
			// A null Name is written as "", so it reads back as an empty string.
			writer.Write(_InputActionSet.Name == null ? "" : _InputActionSet.Name); 
		}

		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read InputActionSet Dependencies
			dependencies.Add(typeof(InputActionSetReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
