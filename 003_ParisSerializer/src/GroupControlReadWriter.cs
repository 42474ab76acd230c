/*
 * Maps GroupControl to the MenuObjectReadWriter format without adding fields of its own. Read and
 * Write only pass through to the base, so a GroupControl's stream holds exactly the MenuObject
 * fields. BorderedGroupControlReadWriter builds on this class.
 */
using System.Collections.Generic;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;


namespace ParisSerializer
{
	public class GroupControlReadWriter : ParisSerializer.MenuObjectReadWriter
	{

		public override string LinkedClass ()
		{
			return "Paris.Engine.Menu.Control.GroupControl";
		}
		
		public override int VERSION {
			get {
				return 653227728;
			}
		}
		
		/// <summary>
		/// Creates the instance only when none is supplied, so an instance created by a derived
		/// reader passes straight through to the base.
		/// </summary>
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.Menu.Control.GroupControl();
			base.Read (reader, ref obj);
			global::Paris.Engine.Menu.Control.GroupControl objAsType = (global::Paris.Engine.Menu.Control.GroupControl)obj;
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.Menu.Control.GroupControl objAsType = (global::Paris.Engine.Menu.Control.GroupControl)obj;
		}

		/// <summary>
		/// Adds this class's name, so derived read-writers inherit it in their dependency list.
		/// </summary>
		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.Menu.Control.GroupControl objAsType = (global::Paris.Engine.Menu.Control.GroupControl)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(GroupControlReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public GroupControlReadWriter ()
			: base()
		{
		}
	}
}
