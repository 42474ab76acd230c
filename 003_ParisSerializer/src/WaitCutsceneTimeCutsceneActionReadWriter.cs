/*
 * Serializes WaitCutsceneTimeCutsceneAction as the base record followed by CutsceneTime, a single
 * 4-byte float.
 */
namespace ParisSerializer
{
	public class WaitCutsceneTimeCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.WaitCutsceneTimeCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return 443285007;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				// A null obj is replaced with a new action so base.Read fills the concrete type.
				obj = new Paris.Engine.Cutscenes.WaitCutsceneTimeCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.WaitCutsceneTimeCutsceneAction waitcutscenetimecutsceneaction = (Paris.Engine.Cutscenes.WaitCutsceneTimeCutsceneAction)obj;
			// The float is taken as stored; negative or zero values are not rejected here.
			waitcutscenetimecutsceneaction.CutsceneTime = reader.ReadSingle();
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			Paris.Engine.Cutscenes.WaitCutsceneTimeCutsceneAction waitcutscenetimecutsceneaction = (Paris.Engine.Cutscenes.WaitCutsceneTimeCutsceneAction)obj;
			// CutsceneTime goes right after the base fields, at the position Read expects.
			writer.Write(waitcutscenetimecutsceneaction.CutsceneTime);
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.WaitCutsceneTimeCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public WaitCutsceneTimeCutsceneActionReadWriter()
		{
		}
	}
}
