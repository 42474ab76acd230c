/*
 * Serializes WaitAnimationFinishCutsceneAction with no fields of its own, so its record is exactly
 * what the base read-writer reads and writes. Adding a field later means changing Read and Write
 * together, after their base calls.
 */
namespace ParisSerializer
{
	public class WaitAnimationFinishCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.WaitAnimationFinishCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return 585008034;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			if (obj == null)
			{
				// A null obj is replaced with a new action before base.Read runs.
				obj = new Paris.Engine.Cutscenes.WaitAnimationFinishCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.WaitAnimationFinishCutsceneAction waitanimationfinishcutsceneaction = (Paris.Engine.Cutscenes.WaitAnimationFinishCutsceneAction)obj;
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			// The cast adds no bytes, but it throws InvalidCastException if obj is some other
			// type.
			Paris.Engine.Cutscenes.WaitAnimationFinishCutsceneAction waitanimationfinishcutsceneaction = (Paris.Engine.Cutscenes.WaitAnimationFinishCutsceneAction)obj;
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.WaitAnimationFinishCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public WaitAnimationFinishCutsceneActionReadWriter()
		{
		}
	}
}
