/*
 * Serializes ScreenFadeCutsceneAction as the base record followed by a 4-byte float duration, four
 * color bytes in R, G, B, A order, and a 4-byte Int32 fade type. That is 12 bytes beyond the base
 * fields. Read and Write walk these fields in identical order.
 */
using Paris.Engine.Cutscenes;
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
	public class ScreenFadeCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.ScreenFadeCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return -1071403626;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				obj = new ScreenFadeCutsceneAction();
			}
			base.Read(reader, ref obj);
			var action = (ScreenFadeCutsceneAction)obj;
			// Duration comes first, then the color, and the fade type comes last.
			action.Duration = reader.ReadSingle();
			byte r =  reader.ReadByte();
			byte g =  reader.ReadByte();
			byte b =  reader.ReadByte();
			byte a =  reader.ReadByte();
			action.FadeColor = new Microsoft.Xna.Framework.Color((int)r,(int)g,(int)b,(int)a);
			// The raw Int32 is cast without a range check, so values that name no member pass
			// through unchanged.
			action.FadeType = (FadeType)reader.ReadInt32();
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			var action = (ScreenFadeCutsceneAction)obj;
			writer.Write(action.Duration);
			writer.Write(action.FadeColor.R);
			writer.Write(action.FadeColor.G);
			writer.Write(action.FadeColor.B);
			writer.Write(action.FadeColor.A);
			// The enum is written as its underlying int, matching the ReadInt32 in Read.
			writer.Write((int)action.FadeType);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			var deps = base.GetDependencies(obj);
			deps.Add(typeof(ParisSerializer.ScreenFadeCutsceneActionReadWriter).AssemblyQualifiedName);
			// FadeType is listed beside this read-writer because the record carries one of its
			// values.
			deps.Add(typeof(Paris.Engine.Cutscenes.FadeType).AssemblyQualifiedName);
			return deps;
		}
		
		public ScreenFadeCutsceneActionReadWriter()
		{
		}
	}
}
