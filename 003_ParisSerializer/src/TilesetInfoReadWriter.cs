/*
 * Serializes a TilesetInfo: a collision array, the image size and path, a list of tile animations
 * and a tile size. Both collections are stored as an Int32 count followed by that many entries,
 * and Read and Write walk the fields in the same order. There is no scope check here, so every
 * field is always read and written.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Paris;
using System.IO;
using Paris.Engine;
using Paris.Engine.System;


namespace ParisSerializer
{
	public class TilesetInfoReadWriter : Paris.Engine.BinaryReadWriter
	{

		public override string LinkedClass ()
		{
			return "Paris.Engine.Graphics.Playfield.TilesetInfo";
		}
		
		public override int VERSION {
			get {
				return 1420212944;
			}
		}
		
		public override void Read (BinaryReader reader, ref object obj)
		{
			if (obj == null)
				obj = new Paris.Engine.Graphics.Playfield.TilesetInfo();
			base.Read (reader, ref obj);
			global::Paris.Engine.Graphics.Playfield.TilesetInfo objAsType = (global::Paris.Engine.Graphics.Playfield.TilesetInfo)obj;
			
			// A count of 3 followed by 1, 0, 2 yields a new three-element Collisions array, and a
			// count of 0 gives an empty array.
			int knownTypesCount = reader.ReadInt32();
			objAsType.Collisions = new global::System.Int32[knownTypesCount];
			for (int i = 0; i < knownTypesCount; i++)
			{
				global::System.Int32 instanceReadType = 0;
				instanceReadType = reader.ReadInt32();
				objAsType.Collisions[i] = instanceReadType;
			}
			objAsType.ImageHeight = reader.ReadInt32();
			objAsType.ImagePath = reader.ReadString();
			objAsType.ImageWidth = reader.ReadInt32();
			// The same count variable is reused for the animation list.
			knownTypesCount = reader.ReadInt32();
			for (int i = 0; i < knownTypesCount; i++)
			{
				// Each animation entry holds the delay, frame count, name, size X and Y, and tile
				// index, read in that order.
				global::Paris.Engine.Graphics.Playfield.TileAnimationInfo instanceReadType = new global::Paris.Engine.Graphics.Playfield.TileAnimationInfo();
				instanceReadType.Delay = reader.ReadSingle();
				instanceReadType.FrameCount = reader.ReadInt32();
				instanceReadType.Name = reader.ReadString();
				int SizeX = reader.ReadInt32();
				int SizeY = reader.ReadInt32();
				instanceReadType.Size = new global::Microsoft.Xna.Framework.Point(SizeX, SizeY);
				instanceReadType.TileIndex = reader.ReadInt32();
				// Entries are appended with Add to the list the object already holds; the list
				// itself is not replaced.
				objAsType.TileAnimations.Add(instanceReadType);
			}
			objAsType.TileSize = reader.ReadInt32();
		
		}

		public override void Write (BinaryWriter writer, object obj, bool writeType)
		{
			base.Write (writer, obj, writeType);
			global::Paris.Engine.Graphics.Playfield.TilesetInfo objAsType = (global::Paris.Engine.Graphics.Playfield.TilesetInfo)obj;
			
			// Collisions.Length is read here, so Collisions must be non-null when writing.
			writer.Write(objAsType.Collisions.Length);
			for (int i = 0; i < objAsType.Collisions.Length; i++)
			{
				writer.Write(objAsType.Collisions[i]);
			}
			writer.Write(objAsType.ImageHeight);
			writer.Write(objAsType.ImagePath==null ? "" : objAsType.ImagePath);
			writer.Write(objAsType.ImageWidth);
			// Each animation is a float, an Int32, a length-prefixed name, two Int32 values for
			// size and an Int32 tile index.
			writer.Write(objAsType.TileAnimations.Count);
			for (int i = 0; i < objAsType.TileAnimations.Count; i++)
			{
				writer.Write(objAsType.TileAnimations[i].Delay);
				writer.Write(objAsType.TileAnimations[i].FrameCount);
				// A null animation name is stored as an empty string.
				writer.Write(objAsType.TileAnimations[i].Name==null ? "" : objAsType.TileAnimations[i].Name);
				writer.Write(objAsType.TileAnimations[i].Size.X);
				writer.Write(objAsType.TileAnimations[i].Size.Y);
				writer.Write(objAsType.TileAnimations[i].TileIndex);
			}
			// The tile size is the final value, written after all animation entries.
			writer.Write(objAsType.TileSize);
		}

		public override List<string> GetDependencies (object obj)
		{
			global::Paris.Engine.Graphics.Playfield.TilesetInfo objAsType = 
				(global::Paris.Engine.Graphics.Playfield.TilesetInfo)obj;
			List<string> ret = base.GetDependencies (obj);
			ret.Add (typeof(TilesetInfoReadWriter).AssemblyQualifiedName);
			return ret;
		}

		public TilesetInfoReadWriter ()
			: base()
		{
		}
	}
}
