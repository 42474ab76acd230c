/*
 * Serializes an InputActionSetList as an int count followed by each InputActionSetListItem. The
 * bytes of each element are produced and consumed by the shared BinaryContentManager, not by this
 * class. The base BinaryReadWriter runs first on both paths. The count must come before the
 * elements so that Read knows how many to pull.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.System.Input;

namespace ParisSerializer
{
	public class InputActionSetListReadWriter : BinaryReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(InputActionSetList).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return -812735892;
			}
		}

		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new InputActionSetList();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			InputActionSetList _InputActionSetList = (InputActionSetList)obj;
			// A count of zero adds nothing. Each element read is appended, so an object passed in
			// with items keeps them ahead of the new ones.
			int _InputActionSetListItemsCount = reader.ReadInt32();
			for (int a = 0; a < _InputActionSetListItemsCount; a++)
			{
				// The manager returns object, and the cast throws if the stream holds something
				// other than an InputActionSetListItem at this point.
				InputActionSetListItem _InputActionSetListItemsItem = (InputActionSetListItem)Paris.Engine.BinaryContentManager.Singleton.Read(reader);
				_InputActionSetList.Items.Add(_InputActionSetListItemsItem);
			}
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			InputActionSetList _InputActionSetList = (InputActionSetList)obj;
			// The count is written from Items.Count and then the same number of elements is saved,
			// so the two always agree.
			writer.Write(_InputActionSetList.Items.Count); 
			for (int a = 0; a < _InputActionSetList.Items.Count; a++)
			{
				Paris.Engine.BinaryContentManager.Singleton.Save(writer, _InputActionSetList.Items[a]); 
			}
		}

		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read InputActionSetList Dependencies
			dependencies.Add(typeof(InputActionSetListReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
