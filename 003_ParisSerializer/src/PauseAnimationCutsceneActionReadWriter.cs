/*
 * Serializes PauseAnimationCutsceneAction with no fields of its own, so its record is exactly what
 * the base CutsceneActionReadWriter reads and writes. The class still supplies the linked type
 * name, a VERSION constant and its own dependency entry.
 */
namespace ParisSerializer
{
	public class PauseAnimationCutsceneActionReadWriter : ParisSerializer.CutsceneActionReadWriter
	{
		public override string LinkedClass()
		{
			return "Paris.Engine.Cutscenes.PauseAnimationCutsceneAction";
		}
		
		public override int VERSION
		{
			get
			{
				return -56932567;
			}
		}
		
		public override void Read(System.IO.BinaryReader reader, ref object obj)
		{
			// A null obj yields a new action, so base.Read always works on a
			// PauseAnimationCutsceneAction.
			if (obj == null)
			{
				obj = new Paris.Engine.Cutscenes.PauseAnimationCutsceneAction();
			}
			base.Read(reader, ref obj);
			Paris.Engine.Cutscenes.PauseAnimationCutsceneAction pauseanimationcutsceneaction = (Paris.Engine.Cutscenes.PauseAnimationCutsceneAction)obj;
		}
		
		public override void Write(System.IO.BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			// The cast adds no data, but it throws InvalidCastException if obj is some other type.
			Paris.Engine.Cutscenes.PauseAnimationCutsceneAction pauseanimationcutsceneaction = (Paris.Engine.Cutscenes.PauseAnimationCutsceneAction)obj;
		}
		
		public override System.Collections.Generic.List<string> GetDependencies(object obj)
		{
			System.Collections.Generic.List<string> list = base.GetDependencies(obj);
			list.Add(typeof(ParisSerializer.PauseAnimationCutsceneActionReadWriter).AssemblyQualifiedName);
			return list;
		}
		
		public PauseAnimationCutsceneActionReadWriter()
		{
		}
	}
}
