/*
 * Serializes SetFlashColorCutsceneAction as the base record followed by TargetColor as four bytes
 * in R, G, B, A order. The Read and Write methods mirror each other byte for byte.
 */
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
	public class SetFlashColorCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.SetFlashColorCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return 549363780;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				// A null obj is replaced with a new action so base.Read works on the concrete
				// type.
				obj = new Paris.Engine.Cutscenes.SetFlashColorCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.SetFlashColorCutsceneAction setflashcolorcutsceneaction = (Paris.Engine.Cutscenes.SetFlashColorCutsceneAction)obj;
			// Each channel is one unsigned byte; opaque blue, for example, is read as 0, 0, 255,
			// 255.
			byte r =  reader.ReadByte();
			byte g =  reader.ReadByte();
			byte b =  reader.ReadByte();
			byte a =  reader.ReadByte();
			// Widening to int only selects the int constructor; each value is already within 0 to
			// 255.
			setflashcolorcutsceneaction.TargetColor = new Microsoft.Xna.Framework.Color((int)r,(int)g,(int)b,(int)a);
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.SetFlashColorCutsceneAction setflashcolorcutsceneaction = (Paris.Engine.Cutscenes.SetFlashColorCutsceneAction)obj;
			// R, G, B, A order here must match the four ReadByte calls in Read.
			writer.Write(setflashcolorcutsceneaction.TargetColor.R);
			writer.Write(setflashcolorcutsceneaction.TargetColor.G);
			writer.Write(setflashcolorcutsceneaction.TargetColor.B);
			writer.Write(setflashcolorcutsceneaction.TargetColor.A);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.SetFlashColorCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public SetFlashColorCutsceneActionReadWriter()
		{
		}
	}
}
