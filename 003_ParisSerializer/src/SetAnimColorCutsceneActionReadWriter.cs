/*
 * Serializes SetAnimColorCutsceneAction as the base record followed by TargetColor as four bytes
 * in R, G, B, A order. Read and Write must agree on that channel order, since the four bytes carry
 * no labels.
 */
using Microsoft.Xna.Framework;

namespace ParisSerializer
{
	public class SetAnimColorCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.SetAnimColorCutsceneAction";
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
				// A null obj is replaced with a new action so base.Read gets the concrete type.
				obj = new Paris.Engine.Cutscenes.SetAnimColorCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.SetAnimColorCutsceneAction setanimcolorcutsceneaction = (Paris.Engine.Cutscenes.SetAnimColorCutsceneAction)obj;
			// Each channel takes one byte, so semi-transparent white is stored as 255, 255, 255,
			// 128.
			byte r =  reader.ReadByte();
			byte g =  reader.ReadByte();
			byte b =  reader.ReadByte();
			byte a =  reader.ReadByte();
			// The int constructor is called with values already within 0 to 255.
			setanimcolorcutsceneaction.TargetColor = new Microsoft.Xna.Framework.Color((int)r,(int)g,(int)b,(int)a);
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.SetAnimColorCutsceneAction setanimcolorcutsceneaction = (Paris.Engine.Cutscenes.SetAnimColorCutsceneAction)obj;
			// Channels are written in the order Read consumes them.
			writer.Write(setanimcolorcutsceneaction.TargetColor.R);
			writer.Write(setanimcolorcutsceneaction.TargetColor.G);
			writer.Write(setanimcolorcutsceneaction.TargetColor.B);
			writer.Write(setanimcolorcutsceneaction.TargetColor.A);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.SetAnimColorCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public SetAnimColorCutsceneActionReadWriter()
		{
		}
	}
}
