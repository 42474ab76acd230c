/*
 * Serializes a PointMenuControl, storing three animation IDs, an animation path, two offsets, an
 * arrow flag and a maximum value after the MenuObjectReadWriter fields. Animation IDs go through
 * BinaryContentManager.Singleton, and the rest go through BinaryReader and BinaryWriter, in one
 * order that both methods share. These fields are read or written only when
 * ParisObject.SerializingScope is Engine or All.
 */
using System.Collections.Generic;
using System.Linq;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;


namespace ParisSerializer
{
	public class PointMenuControlReadWriter : ParisSerializer.MenuObjectReadWriter
	{

		public override string LinkedClass ()
		{
			return "Paris.Engine.Menu.Control.PointMenuControl";
		}
		
		public override int VERSION {
			get {
				return 1220513277;
			}
		}
		
		/// <summary>
		/// A supplied obj is filled in place, while a null obj becomes a new PointMenuControl
		/// before the base runs.
		/// </summary>
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.Menu.Control.PointMenuControl();
			base.Read (reader, ref obj);
			global::Paris.Engine.Menu.Control.PointMenuControl objAsType = (global::Paris.Engine.Menu.Control.PointMenuControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				// The sequence is active animation, path, arrow animation, arrow offset, draw
				// flag, grayed animation, max value, point offset. Write uses the same sequence,
				// so any change must be made in both methods.
				objAsType.ActiveAnimation = (global::Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				objAsType.AnimationPath = reader.ReadString();
				objAsType.ArrowAnimation = (global::Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				objAsType.ArrowOffset = reader.ReadInt32();
				objAsType.DrawArrow = reader.ReadBoolean();
				objAsType.GrayedAnimation = (global::Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				objAsType.MaxValue = reader.ReadInt32();
				objAsType.PointOffset = reader.ReadInt32();
			}
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.Menu.Control.PointMenuControl objAsType = (global::Paris.Engine.Menu.Control.PointMenuControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				BinaryContentManager.Singleton.Save(writer, objAsType.ActiveAnimation , null);
				// A null path becomes an empty string, so reading yields empty instead of null.
				writer.Write(objAsType.AnimationPath==null ? "" : objAsType.AnimationPath);
				BinaryContentManager.Singleton.Save(writer, objAsType.ArrowAnimation , null);
				writer.Write(objAsType.ArrowOffset);
				writer.Write(objAsType.DrawArrow);
				BinaryContentManager.Singleton.Save(writer, objAsType.GrayedAnimation , null);
				writer.Write(objAsType.MaxValue);
				writer.Write(objAsType.PointOffset);
			}
		}

		/// <summary>
		/// Returns the base dependencies plus this class's assembly-qualified name.
		/// </summary>
		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.Menu.Control.PointMenuControl objAsType = (global::Paris.Engine.Menu.Control.PointMenuControl)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(PointMenuControlReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public PointMenuControlReadWriter ()
			: base()
		{
		}
	}
}
