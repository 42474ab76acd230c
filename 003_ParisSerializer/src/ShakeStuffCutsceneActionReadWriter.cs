/*
 * Serializes ShakeStuffCutsceneAction. It starts with the same fields as the plain shake layout:
 * duration, then MaxShake and MinShake as float pairs. Then comes a SecondCast Guid as a
 * length-prefixed string, and finally ShakeTime. The string has variable length, so where
 * ShakeTime sits depends on the Guid text, and Read must consume every field strictly in Write's
 * order.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
	public class ShakeStuffCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.ShakeStuffCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return 1588717551;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				// A null obj is replaced with a new action so base.Read gets the concrete type.
				obj = new Paris.Engine.Cutscenes.ShakeStuffCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.ShakeStuffCutsceneAction shakestuffcutsceneaction = (Paris.Engine.Cutscenes.ShakeStuffCutsceneAction)obj;
			shakestuffcutsceneaction.Duration = reader.ReadSingle();
			float x =  reader.ReadSingle();
			float y =  reader.ReadSingle();
			shakestuffcutsceneaction.MaxShake = new Microsoft.Xna.Framework.Vector2(x,y);
			// The second pair is MinShake; Max always precedes Min in this record.
			float minX =  reader.ReadSingle();
			float minY =  reader.ReadSingle();
			shakestuffcutsceneaction.MinShake = new Microsoft.Xna.Framework.Vector2(minX,minY);
			// new Guid throws FormatException on malformed text, after the preceding floats have
			// already been set on the object.
			shakestuffcutsceneaction.SecondCast = new System.Guid(reader.ReadString());
			shakestuffcutsceneaction.ShakeTime = reader.ReadSingle();
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.ShakeStuffCutsceneAction shakestuffcutsceneaction = (Paris.Engine.Cutscenes.ShakeStuffCutsceneAction)obj;
			writer.Write(shakestuffcutsceneaction.Duration);
			writer.Write(shakestuffcutsceneaction.MaxShake.X);
			writer.Write(shakestuffcutsceneaction.MaxShake.Y);
			writer.Write(shakestuffcutsceneaction.MinShake.X);
			writer.Write(shakestuffcutsceneaction.MinShake.Y);
			// Default Guid text is 36 ASCII characters, so with its one-byte length prefix it
			// takes 37 bytes.
			writer.Write(shakestuffcutsceneaction.SecondCast.ToString());
			// ShakeTime follows the Guid string, unlike the plain shake record, where it directly
			// follows MinShake.
			writer.Write(shakestuffcutsceneaction.ShakeTime);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.ShakeStuffCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public ShakeStuffCutsceneActionReadWriter()
		{
		}
	}
}
