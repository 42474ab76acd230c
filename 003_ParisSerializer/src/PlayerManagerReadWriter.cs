/*
 * Serializes a PlayerManager by deferring wholly to ParisObjectReadWriter. This class reads and
 * writes no fields of its own, so the stream for a PlayerManager is exactly what the base
 * produces.
 */
using System.IO;
using System.Collections.Generic;
using Paris.Engine;
using Paris.Engine.System;

namespace ParisSerializer
{
	public class PlayerManagerReadWriter : ParisObjectReadWriter
	{
		public override string LinkedClass ()
		{
			return typeof(PlayerManager).ToString();
		}
		
		public override int VERSION
		{
			get
			{
				return -1278358915;
			}
		}

		/// <summary>
		/// A new PlayerManager is created only when none is passed in, so base.Read has an instance
		/// of this type to fill.
		/// </summary>
		public override void Read(System.IO.BinaryReader reader,  ref object obj )
		{	
			if( obj == null )
			{
				obj = new PlayerManager();
			}

			//Read All Parent Class Members 
			base.Read(reader, ref obj);

			PlayerManager _PlayerManager = (PlayerManager)obj;
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			//Write all Parent Class Members 
			base.Write(writer, obj, writeType);

			PlayerManager _PlayerManager = (PlayerManager)obj;
		}

		/// <summary>
		/// Returns the base list with this read-writer's assembly-qualified name appended.
		/// </summary>
		public override List<string> GetDependencies(object obj)
		{
			List<string> dependencies = base.GetDependencies(obj);			
			//Read PlayerManager Dependencies
			dependencies.Add(typeof(PlayerManagerReadWriter).AssemblyQualifiedName);	
			return dependencies;
		}
	}
}
