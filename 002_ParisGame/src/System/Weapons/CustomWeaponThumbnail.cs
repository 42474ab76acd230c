/*
 * Stores a weapon thumbnail as a width, a height and a flat array of colours, and converts it to
 * and from a binary record. The record holds a version number, the width, the height, and four
 * bytes per pixel in R, G, B, A order. The reader checks the dimensions and the available data
 * before it allocates or fills anything.
 */
using System.Collections.Concurrent;
using System.IO;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Game.System;
using Paris.System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Paris.Engine.Context;
using Microsoft.Xna.Framework.Audio;
using Paris.Game.Data;

namespace Paris.Game.System.Weapons
{
	public class CustomWeaponThumbnail
	{
		public int Width;
		public int Height;
		public Color[] ColorData;
	}

	public class CustomWeaponThumbnailReadWriter : BinaryReadWriter
	{
		private const int CURRENT_VERSION = 1;
		private const int BYTES_PER_PIXEL = 4;

		/// <summary>
		/// Unlike the weapon reader, this one does not call the base reader and reads the record
		/// from its first byte. The leading version number is read and skipped.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			reader.ReadInt32();
			int width = reader.ReadInt32();
			int height = reader.ReadInt32();
			if (width < 0 || height < 0)
			{
				throw new InvalidDataException("Invalid thumbnail dimensions.");
			}
			// Computed in long so that large dimensions cannot overflow; anything above
			// int.MaxValue bytes is rejected, since ReadBytes takes an int count.
			long byteCount = (long)width * height * BYTES_PER_PIXEL;
			if (byteCount > int.MaxValue)
			{
				throw new InvalidDataException("Invalid thumbnail dimensions.");
			}
			Stream baseStream = reader.BaseStream;
			if (baseStream.CanSeek && byteCount > baseStream.Length - baseStream.Position)
			{
				throw new EndOfStreamException("Thumbnail color data is truncated.");
			}
			byte[] colorData = reader.ReadBytes((int)byteCount);
			// Covers streams that cannot seek, where the length check above is skipped and a short
			// read is the only sign of missing data.
			if (colorData.Length != byteCount)
			{
				throw new EndOfStreamException("Thumbnail color data is truncated.");
			}

			if (obj == null)
			{
				obj = new CustomWeaponThumbnail();
			}
			CustomWeaponThumbnail thumbnail = (CustomWeaponThumbnail)obj;

			thumbnail.Width = width;
			thumbnail.Height = height;
			Color[] cols = new Color[width * height];
			thumbnail.ColorData = cols;
			int offset = 0;
			for (int i = 0; i < cols.Length; i++)
			{
				cols[i] = new Color(colorData[offset], colorData[offset + 1], colorData[offset + 2], colorData[offset + 3]);
				offset += BYTES_PER_PIXEL;
			}
		}
		/// <summary>
		/// The byte buffer is sized from Width and Height, while the loop runs over the colour
		/// array, so the two must agree.
		/// </summary>
		public override void Write(BinaryWriter writer, object obj, bool writeType)
		{
			CustomWeaponThumbnail thumbnail = (CustomWeaponThumbnail)obj;
			Color[] cols = thumbnail.ColorData;
			byte[] colorData = new byte[thumbnail.Width * thumbnail.Height * BYTES_PER_PIXEL];
			int offset = 0;
			for (int i = 0; i < cols.Length; i++)
			{
				Color col = cols[i];
				colorData[offset++] = col.R;
				colorData[offset++] = col.G;
				colorData[offset++] = col.B;
				colorData[offset++] = col.A;
			}

			writer.Write(CURRENT_VERSION);
			writer.Write(thumbnail.Width);
			writer.Write(thumbnail.Height);
			writer.Write(colorData);
		}
	}
}
