/*
 * Serializes ColorFadeCutsceneAction as the base record, then a 4-byte float duration, then the
 * target color as four bytes in R, G, B, A order. That adds 8 bytes past the base fields. Read
 * consumes these fields in the same order Write produces them.
 */
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
	public class ColorFadeCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.ColorFadeCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return 2045907022;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				obj = new Paris.Engine.Cutscenes.ColorFadeCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.ColorFadeCutsceneAction colorfadecutsceneaction = (Paris.Engine.Cutscenes.ColorFadeCutsceneAction)obj;
			// Duration precedes the color; swapping the two would read a float out of color bytes.
			colorfadecutsceneaction.Duration = reader.ReadSingle();
			byte r =  reader.ReadByte();
			byte g =  reader.ReadByte();
			byte b =  reader.ReadByte();
			byte a =  reader.ReadByte();
			// Example: a two-second fade to opaque black is stored as the float 2.0 followed by
			// the bytes 0, 0, 0, 255.
			colorfadecutsceneaction.TargetColor = new Microsoft.Xna.Framework.Color((int)r,(int)g,(int)b,(int)a);
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.ColorFadeCutsceneAction colorfadecutsceneaction = (Paris.Engine.Cutscenes.ColorFadeCutsceneAction)obj;
			// The order must mirror Read: duration first, then the four channels.
			writer.Write(colorfadecutsceneaction.Duration);
			writer.Write(colorfadecutsceneaction.TargetColor.R);
			writer.Write(colorfadecutsceneaction.TargetColor.G);
			writer.Write(colorfadecutsceneaction.TargetColor.B);
			writer.Write(colorfadecutsceneaction.TargetColor.A);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.ColorFadeCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public ColorFadeCutsceneActionReadWriter()
		{
		}
	}
}
