/*
 * Serializes an AnimatedObjectControl menu control to and from a binary stream, building on the
 * MenuObjectReadWriter format. Read and Write each run the base class first, so the base fields
 * come before this control's fields in the stream. The control's own fields then follow in one
 * fixed order, which both methods must keep identical. Those fields are read or written only when
 * the shared static ParisObject.SerializingScope is Engine or All, so the scope must be the same
 * when reading as when writing.
 */
using System.Collections.Generic;
using System.Linq;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;


namespace ParisSerializer
{
	public class AnimatedObjectControlReadWriter : ParisSerializer.MenuObjectReadWriter
	{

		/// <summary>
		/// Returns the full name of the engine class whose instances this read-writer handles.
		/// </summary>
		public override string LinkedClass ()
		{
			return "Paris.Engine.Menu.Control.AnimatedObjectControl";
		}
		
		public override int VERSION {
			get {
				return -1617165768;
			}
		}
		
		/// <summary>
		/// When obj is null, a new control is created before the base call, so the base Read fills
		/// that same instance through the ref parameter.
		/// </summary>
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.Menu.Control.AnimatedObjectControl();
			base.Read (reader, ref obj);
			global::Paris.Engine.Menu.Control.AnimatedObjectControl objAsType = (global::Paris.Engine.Menu.Control.AnimatedObjectControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				objAsType.AnimationPath = reader.ReadString();
				objAsType.LeftRight = reader.ReadBoolean();
				objAsType.Scale = reader.ReadSingle();
				objAsType.StartAnim = (global::Paris.Engine.Graphics.Animations.AnimationID)BinaryContentManager.Singleton.Read(reader);
				// A Color is stored as four single bytes in R, G, B, A order; for example, opaque
				// red is the bytes 255, 0, 0, 255.
				byte StartAnimColorR = reader.ReadByte();
				byte StartAnimColorG = reader.ReadByte();
				byte StartAnimColorB = reader.ReadByte();
				byte StartAnimColorA = reader.ReadByte();
				objAsType.StartAnimColor = new global::Microsoft.Xna.Framework.Color((int)StartAnimColorR, (int)StartAnimColorG, (int)StartAnimColorB, (int)StartAnimColorA);
				objAsType.StartAnimFrame = reader.ReadInt32();
				objAsType.StartHorizontalFlipped = reader.ReadBoolean();
			}
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.Menu.Control.AnimatedObjectControl objAsType = (global::Paris.Engine.Menu.Control.AnimatedObjectControl)obj;
			if (ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.Engine || ParisObject.SerializingScope == global::Paris.Engine.GameObjectAttributes.PropertyScope.All)
			{
				// A null AnimationPath is written as an empty string, so it reads back as empty
				// rather than null.
				writer.Write(objAsType.AnimationPath==null ? "" : objAsType.AnimationPath);
				writer.Write(objAsType.LeftRight);
				writer.Write(objAsType.Scale);
				// The animation ID goes through the shared content manager, and Read pulls it back
				// with BinaryContentManager.Singleton.Read at the same position in the stream.
				BinaryContentManager.Singleton.Save(writer, objAsType.StartAnim , null);
				writer.Write(objAsType.StartAnimColor.R);
				writer.Write(objAsType.StartAnimColor.G);
				writer.Write(objAsType.StartAnimColor.B);
				writer.Write(objAsType.StartAnimColor.A);
				writer.Write(objAsType.StartAnimFrame);
				writer.Write(objAsType.StartHorizontalFlipped);
			}
		}

		/// <summary>
		/// Returns the base list with this class's assembly-qualified name appended, so the last
		/// entry names the most derived read-writer.
		/// </summary>
		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.Menu.Control.AnimatedObjectControl objAsType = (global::Paris.Engine.Menu.Control.AnimatedObjectControl)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(AnimatedObjectControlReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public AnimatedObjectControlReadWriter ()
			: base()
		{
		}
	}
}
