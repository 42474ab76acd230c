/*
 * Serializes SwitchVibrationSettings after the BinaryReadWriter base's data. Its Vibrations string
 * list is stored as an int count followed by one length-prefixed string per entry, in list order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.System.Input;

namespace ParisSerializer
{
	public class SwitchVibrationSettingsReadWriter : BinaryReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(SwitchVibrationSettings).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return -314021356;
			}
		}

		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new SwitchVibrationSettings();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			SwitchVibrationSettings _SwitchVibrationSettings = (SwitchVibrationSettings)obj;
			// The count tells Read how many strings to consume; a count of 0 reads nothing
			// further.
			int _SwitchVibrationSettingsVibrationsCount = reader.ReadInt32();
			for( int a = 0; a < _SwitchVibrationSettingsVibrationsCount; a++ )
            {
				System.String _SwitchVibrationSettingsVibrationsItem = reader.ReadString(); 
				// Entries are appended, so a settings object passed in keeps any vibrations it
				// already had ahead of the loaded ones.
				_SwitchVibrationSettings.Vibrations.Add(_SwitchVibrationSettingsVibrationsItem);
			}
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			SwitchVibrationSettings _SwitchVibrationSettings = (SwitchVibrationSettings)obj;
			// The count comes from Vibrations.Count, and the loop writes that many strings, so the
			// two stay in step.
			writer.Write(_SwitchVibrationSettings.Vibrations.Count); 
			for( int a = 0; a < _SwitchVibrationSettings.Vibrations.Count; a++ )
			{
				// Null entries are written as "", so they reload as empty strings rather than
				// null.
				writer.Write(_SwitchVibrationSettings.Vibrations[a] == null ? "" : _SwitchVibrationSettings.Vibrations[a]); 
			}
		}

		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read SwitchVibrationSettings Dependencies
			dependencies.Add(typeof(SwitchVibrationSettingsReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
