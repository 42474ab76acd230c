/*
 * Serializes a playfield GameObjectData entry: a nested GameObject2d saved through the shared
 * BinaryContentManager, followed by a template name string. The class also overrides BeginWrite,
 * which hands the writer to the object's own BeginWrite after the base step.
 */
using System.Collections.Generic;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;


namespace ParisSerializer
{
	public class GameObjectDataReadWriter : Paris.Engine.BinaryReadWriter
	{

		public override string LinkedClass ()
		{
			return "Paris.Engine.Graphics.Playfield.GameObjectData";
		}
		
		public override int VERSION {
			get {
				return 1602104887;
			}
		}
		
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.Graphics.Playfield.GameObjectData();
			base.Read (reader, ref obj);
			global::Paris.Engine.Graphics.Playfield.GameObjectData objAsType = (global::Paris.Engine.Graphics.Playfield.GameObjectData)obj;
			
			// The nested object is read back through the content manager and cast to GameObject2d;
			// it must sit at the same position that Save gave it in Write.
			objAsType.GameObject = (global::Paris.Engine.GameObject2d)BinaryContentManager.Singleton.Read(reader);
			objAsType.GameObjectTemplate = reader.ReadString();
		
		}
		/// <summary>
		/// The base BeginWrite runs first, and only then does the object itself receive the writer.
		/// </summary>
		public override void BeginWrite (BinaryWriter writer, object obj)
		{
			base.BeginWrite (writer, obj);
			global::Paris.Engine.Graphics.Playfield.GameObjectData objAsType = (global::Paris.Engine.Graphics.Playfield.GameObjectData)obj;

			objAsType.BeginWrite(writer);
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.Graphics.Playfield.GameObjectData objAsType = (global::Paris.Engine.Graphics.Playfield.GameObjectData)obj;
			
			BinaryContentManager.Singleton.Save(writer, objAsType.GameObject , null);
			// A null template name is stored as an empty string, so it reads back as empty.
			writer.Write(objAsType.GameObjectTemplate==null ? "" : objAsType.GameObjectTemplate);
		}

		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.Graphics.Playfield.GameObjectData objAsType = 
				(global::Paris.Engine.Graphics.Playfield.GameObjectData)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(GameObjectDataReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public GameObjectDataReadWriter ()
			: base()
		{
		}
	}
}
